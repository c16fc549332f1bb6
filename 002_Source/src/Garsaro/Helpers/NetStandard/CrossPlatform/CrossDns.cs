using System;
using Garsaro.Interfaces;
using Garsaro.Attributes;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
    [NanoPlatformImplementation(typeof(ICrossDns))]
    public class CrossDns : ICrossDns
    {
        public void UriSplit(string uri, out string scheme, out string host, out int port)
        {
            var u = new Uri(uri);
            scheme = u.Scheme;
            host = u.Host;
            port = u.Port;
        }
    }
}
