/*
 * Concrete ServiceHelperBase singleton. NewTcpClient calls Instance.CreateTcpClient on every read,
 * and ConnectedToWifi asks the scanner.
 */
using Garsaro.Helpers;
using Garsaro.Interfaces;
using garsaro.shared;

namespace Garsaro.Shared.Internal
{
    public class ServiceHelper : ServiceHelperBase<ServiceHelper>
    {
        public static ICrossTcpClient NewTcpClient
        {
            get { return Instance.CreateTcpClient(); }
        }

        public override bool ConnectedToWifi()
        {
            return GetScanner().ConnectedToWifi();
        }
    }
}
