/*
 * Registered as ICrossTcpClientManager; each Create returns a new, unconnected CrossTcpClient.
 */
using Garsaro.Interfaces;
using Garsaro.Attributes;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
	[NanoPlatformImplementation(typeof(ICrossTcpClientManager))]
    public class CrossTcpClientManager : ICrossTcpClientManager
    {
        public ICrossTcpClient Create() { return new CrossTcpClient(); }
    }
}
