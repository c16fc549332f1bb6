using System;
using System.Linq;
using Android.App;
using Android.App.Admin;
using Android.Bluetooth;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.OS;

namespace Garsaro.Droid.Shared.Helpers
{
    public static class SysInfo
    {
        public static Context AppContext { get => Application.Context; }
        public static LocationManager LocationManager { get => AppContext.GetSystemService(Context.LocationService) as LocationManager; }
        public static ConnectivityManager ConnectivityManager { get => AppContext.GetSystemService(Context.ConnectivityService) as ConnectivityManager; }
        public static PowerManager PowerManager { get => AppContext.GetSystemService(Context.PowerService) as PowerManager; }

        public static bool? IsBatteryOptimized()
        {
            if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return !PowerManager.IsIgnoringBatteryOptimizations(DroidConsts.ForegroundApp);
            }
            return null;
        }

        public static bool? IsIdleMode()
        {
            if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                return PowerManager.IsDeviceIdleMode;
            }
            return null;
        }

        public static bool? IsPowerSaveMode()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                return PowerManager.IsPowerSaveMode;
            }
            return null;
        }

        public static bool IsDeviceAdministrator()
        {
            var dpm = AppContext.GetSystemService(Context.DevicePolicyService) as DevicePolicyManager;
            if (dpm.ActiveAdmins != null)
            {
                return dpm.ActiveAdmins.Where(n => n.ClassName == DroidConsts.NanoDeviceAdminReceiverClassName).Count() > 0;
            }
            else
            {
                return false;
            }
        }

        public static void BluetoothState(out bool enabled, out bool supported)
        {
            try
            {
                enabled = BluetoothAdapter.DefaultAdapter.IsEnabled;
                supported = true;
            }
            catch(Exception)
            {
                enabled = false;
                supported = false;
            }
        }

        public static void GpsState(out bool enabled, out bool supported)
        {
            try
            {
                enabled = LocationManager.IsProviderEnabled(LocationManager.GpsProvider);
                supported = true;
            }
            catch(Exception)
            {
                enabled = false;
                supported = false;
            }
        }

        public static bool KnoxActivated()
        {
            return (Garsaro.Helpers.ConfigKeys.KnoxLicenseActivated.HasValue && Garsaro.Helpers.ConfigKeys.KnoxLicenseActivated.Value);
        }

        public static string getNetworkClass(Android.Net.NetworkInfo info)
        {
            if (info == null || !info.IsConnected)
                return "-";  // not connected
            if (info.Type == ConnectivityType.Wifi)
                return "WIFI";
            if (info.Type == ConnectivityType.Mobile)
            {
                return info.SubtypeName;
            }
            return "?";
        }

        public static Garsaro.Model.DetectorInfo CreateDetectorInfo()
        {
            Garsaro.Model.DetectorInfo model = new Garsaro.Model.DetectorInfo();
            try
            {
                model.KnoxLicenseActivated = Garsaro.Helpers.ConfigKeys.KnoxLicenseActivated;
            }
            catch (Exception) { }

            try
            {
                model.KnoxLicenseInfo = Garsaro.Helpers.ConfigKeys.KnoxLicenseInfo.Value;
            }
            catch { }

            model.OS = garsaro.shared.OSType.Android;

            try
            {
                model.BluetoothEnabled = BluetoothAdapter.DefaultAdapter.IsEnabled;
                model.BluetoothSupported = true;
            }
            catch (Exception)
            {
                model.BluetoothSupported = false;
            }

            try
            {
                model.GpsEnabled = LocationManager.IsProviderEnabled(LocationManager.GpsProvider);
                model.GpsSupported = true;
            }
            catch (Exception)
            {
                model.GpsSupported = false;
            }

            model.CreatedDate = DateTime.UtcNow;

            try
            {
                model.NetworkAvailable = ConnectivityManager.ActiveNetworkInfo != null;
            }
            catch (Exception)
            {
                model.NetworkAvailable = false;
            }

            try
            {
                if (model.NetworkAvailable.HasValue)
                {
                    model.NetworkType = getNetworkClass(ConnectivityManager.ActiveNetworkInfo);
                }
            }
            catch (Exception) { }

            try
            {
                model.PhoneDevice = Build.Device;
                model.PhoneModel = Build.Model;
                model.PhoneProduct = Build.Product;
                model.PhoneBrand = Build.Brand;
                model.PhoneReleaseVersion = Build.VERSION.Release;
                model.PhoneManufacturer = Build.Manufacturer;
            }
            catch (Exception) { }

            try
            {
                model.VersionCode = Garsaro.Helpers.ConfigKeys.VersionCode;
                model.VersionName = Garsaro.Helpers.ConfigKeys.VersionName;
                model.MobileBag = Garsaro.Helpers.ConfigKeys.MobileBag;
                model.RegistrationId = Garsaro.Helpers.ConfigKeys.PushRegistrationID;
            }
            catch(Exception) {}

            try
            {
                model.RegistrationDate = Garsaro.Helpers.ConfigKeys.PushRegistrationDate;
            }
            catch(Exception) { }

            try
            {
                model.BatteryOptimized = IsBatteryOptimized();
            }
            catch(Exception) { }

            try
            {
                model.DeviceIdleMode = IsIdleMode();
            }
            catch(Exception) { }

            try
            {
                model.IsDeviceAdmin = IsDeviceAdministrator();
            }
            catch(Exception) { }

            try
            {
                model.PowerSaveMode = IsPowerSaveMode();
            }
            catch(Exception) { }

            model.AddOnState = GetAddOnState();
            return model;
        }

        public static bool IsAddOnInstalled()
        {
            try
            {
                var pm = AppContext.PackageManager;
                pm.GetPackageGids(DroidConsts.BackgroundApp);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static Garsaro.Helpers.AddOnState GetAddOnState()
        {
            try
            {
                if (!IsAddOnInstalled())
                {
                    return Garsaro.Helpers.AddOnState.NotInstalled;
                }

                if (PackageHelpers.PermissionGroupsInfo(AppContext, DroidConsts.BackgroundApp).All(p => p.Granted))
                {
                    return Garsaro.Helpers.AddOnState.Active;
                }
                else
                {
                    return Garsaro.Helpers.AddOnState.PermissionRequired;
                }
            }
            catch
            {
                return Garsaro.Helpers.AddOnState.NotInstalled;
            }
        }
    }
}
