/*
 * Forwards URL encoding to WebUtility.UrlEncode, which turns spaces into '+'.
 */
using System.Net;

namespace Garsaro.Helpers.Webhelpers
{
    public abstract class HttpUtillity
    {
        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text);
        }
    }
}
