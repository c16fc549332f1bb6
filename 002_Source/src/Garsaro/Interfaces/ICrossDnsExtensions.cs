/*
 * Returns only the host part of a URI string from ICrossDns.UriSplit and discards the scheme and
 * port.
 */
namespace Garsaro.Interfaces
{
    public static class ICrossDnsExtensions
    {
        public static string GetHost(this ICrossDns self, string uri)
        {
            self.UriSplit(uri, out var scheme, out var host, out var port);
            return host;
        }
    }
}
