/*
 * Lets callers query and request platform-specific scanner features through the base IBTLEScanner
 * by type-testing for IBTLEScannerExtended or IBTLEScannerExtendedIOS. If the scanner lacks the
 * matching interface, a getter returns a fixed fallback. A request method either reports true to
 * its callback or does nothing. The fallbacks differ by member, so a maintainer changing one
 * should check the others.
 */
using Garsaro.Helpers;
using System;

namespace Garsaro.Interfaces
{
    public static class IBTLEScannerExtension
    {
        public static bool GetIsBatteryOptimized(this IBTLEScanner scanner)
        {
            IBTLEScannerExtended s = scanner as IBTLEScannerExtended;
            if (s != null)
                return s.IsBatteryOptimized;
            else
                return false;
        }

        /// <summary>
        /// A scanner without the extended interface is reported as already having device admin.
        /// </summary>
        public static bool GetIsDeviceAdmin(this IBTLEScanner scanner)
        {
            IBTLEScannerExtended s = scanner as IBTLEScannerExtended;
            if (s != null)
                return s.IsDeviceAdmin;
            else
                return true;
        }

        /// <summary>
        /// Without the extended interface the callback receives true at once. granted may be null
        /// on that path.
        /// </summary>
        public static void RequestExcludeBatteryOptimization(this IBTLEScanner scanner, BTLEPermissionGranted granted)
        {
            if (scanner is IBTLEScannerExtended extended)
                extended.RequestExcludeBatteryOptimization(granted);
            else
                granted?.Invoke(true);
        }

        public static bool GetIsHuawei(this IBTLEScanner scanner)
        {
            if (scanner is IBTLEScannerExtended extended)
                return extended.IsHuawei;
            else
                return false;
        }

        /// <summary>
        /// A scanner without the extended interface gets no call, and there is no callback to
        /// notify.
        /// </summary>
        public static void ActivateHuaweiProtectedApps(this IBTLEScanner scanner)
        {
            (scanner as IBTLEScannerExtended)?.RequestHuaweiProtectedApp();
        }

        /// <summary>
        /// This checks the iOS-specific interface. Any other scanner counts as having backgrounding
        /// enabled.
        /// </summary>
        public static bool GetIsBackgroundingEnabled(this IBTLEScanner scanner)
        {
            IBTLEScannerExtendedIOS s = scanner as IBTLEScannerExtendedIOS;
            if (s != null)
                return s.IsBackgroundingEnabled;
            else
                return true;
        }

        public static void RequestEnableBackgrounding(this IBTLEScanner scanner)
        {
            (scanner as IBTLEScannerExtendedIOS)?.RequestEnableBackgrounding();
        }

        /// <summary>
        /// On the fallback path done is invoked directly, without a null check, so callers must
        /// pass a non-null delegate.
        /// </summary>
        public static void RequestDeviceAdmin(this IBTLEScanner scanner, Action<bool> done)
        {
            if (scanner is IBTLEScannerExtended extended)
            {
                extended.RequestDeviceAdmin(done);
            }
            else
                done(true);
        }

        public static void ActivateKnoxLicense(this IBTLEScanner scanner, Action<bool> done)
        {
            if (scanner is IBTLEScannerExtended extended)
            {
                extended.ActivateKnoxLicense(done);
            }
            else
                done(true);
        }

        /// <summary>
        /// A scanner without the extended interface reports AddOnState.Installed.
        /// </summary>
        public static AddOnState GetAddOnState(this IBTLEScanner scanner)
        {
            IBTLEScannerExtended s = scanner as IBTLEScannerExtended;
            if (s == null)
                return AddOnState.Installed;
            else
                return s.AddOnState;
        }
        /// <summary>
        /// done is invoked only by the extended implementation. A scanner without the extended
        /// interface never calls it.
        /// </summary>
        public static void FixAddOn(this IBTLEScanner scanner, Action<bool> done)
        {
            (scanner as IBTLEScannerExtended)?.FixAddOn(done);
        }
    }
}
