using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.App.Admin;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.OS;
using Garsaro.Droid.Shared.Helpers;
using Garsaro.Helpers;
using Xunit;
using AddOnState = Garsaro.Helpers.AddOnState;

namespace Garsaro.Tests.Droid
{
    static class Device
    {
        public const string Addon = "com.garsaro.addon";

        public static T Service<T>(this Context ctx, string name) => (T)ctx.GetSystemService(name);

        /// Installs a package that asks for these permissions, granting those marked with a leading '+'.
        public static PackageInfo Install(this Context ctx, string package, params string[] permissions)
        {
            var p = new PackageInfo { PackageName = package, RequestedPermissions = permissions.Select(n => n.TrimStart('+')).ToList() };
            foreach (var n in permissions.Where(n => n.StartsWith("+")))
                p.Granted.Add(n.Substring(1));
            ctx.PackageManager.Packages[package] = p;
            return p;
        }

        public static void Define(this Context ctx, string name, string group, Protection level = Protection.Dangerous) =>
            ctx.PackageManager.Permissions[name] = new PermissionInfo { Name = name, Group = group, ProtectionLevel = level };
    }

    public class D5_DeviceReport
    {
        Context ctx;

        public D5_DeviceReport()
        {
            Platform.Ensure();
            Platform.ResetSettings();
            ctx = Platform.NewDevice();
            Build.VERSION.SdkInt = BuildVersionCodes.Q;
        }

        [Fact]
        public void D5_CreateDetectorInfoReportsThePhone()
        {
            ConfigKeys.KnoxLicenseActivated = true;
            ConfigKeys.PushRegistrationID = "push-1";
            Build.Model = "Pixel 4";
            Build.VERSION.Release = "10";
            BluetoothAdapter.DefaultAdapter = new BluetoothAdapter { IsEnabled = true };
            ctx.Service<LocationManager>(Context.LocationService).EnabledProviders.Add(LocationManager.GpsProvider);
            ctx.Service<ConnectivityManager>(Context.ConnectivityService).ActiveNetworkInfo = new NetworkInfo { Type = ConnectivityType.Mobile, SubtypeName = "LTE", IsConnected = true };
            ctx.Service<PowerManager>(Context.PowerService).IsPowerSaveMode = true;
            ctx.Service<DevicePolicyManager>(Context.DevicePolicyService).ActiveAdmins = new List<ComponentName> { new ComponentName("com.garsaro.app", Garsaro.Droid.DroidConsts.NanoDeviceAdminReceiverClassName) };

            var info = SysInfo.CreateDetectorInfo();
            Assert.Equal(garsaro.shared.OSType.Android, info.OS);
            Assert.True(info.KnoxLicenseActivated);
            Assert.True(info.BluetoothEnabled);
            Assert.True(info.BluetoothSupported);
            Assert.True(info.GpsEnabled);
            Assert.True(info.NetworkAvailable);
            Assert.Equal("LTE", info.NetworkType);
            Assert.True(info.PowerSaveMode);
            Assert.False(info.DeviceIdleMode);
            Assert.True(info.BatteryOptimized);
            Assert.True(info.IsDeviceAdmin);
            Assert.Equal("Pixel 4", info.PhoneModel);
            Assert.Equal("10", info.PhoneReleaseVersion);
            Assert.Equal(ConfigKeys.MobileBag, info.MobileBag);
            Assert.Equal(73, info.VersionCode);
            Assert.Equal("push-1", info.RegistrationId);
            Assert.Equal(AddOnState.NotInstalled, info.AddOnState);
            Assert.InRange(info.CreatedDate, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public void D5_SdkGatesAndMissingHardware()
        {
            var power = ctx.Service<PowerManager>(Context.PowerService);
            power.IgnoringBatteryOptimizations.Add(Garsaro.Droid.DroidConsts.ForegroundApp);
            power.IsDeviceIdleMode = true;
            Assert.False(SysInfo.IsBatteryOptimized());
            Assert.True(SysInfo.IsIdleMode());
            Build.VERSION.SdkInt = BuildVersionCodes.Lollipop;
            Assert.Null(SysInfo.IsBatteryOptimized());
            Assert.Null(SysInfo.IsIdleMode());
            Assert.False(SysInfo.IsPowerSaveMode());
            Build.VERSION.SdkInt = BuildVersionCodes.Kitkat;
            Assert.Null(SysInfo.IsIdleMode());
            Assert.Null(SysInfo.IsPowerSaveMode());

            SysInfo.BluetoothState(out var btOn, out var btThere);
            Assert.False(btOn || btThere);
            SysInfo.GpsState(out var gpsOn, out var gpsThere);
            Assert.False(gpsOn);
            Assert.True(gpsThere);
            ctx.SystemServices.Remove(Context.LocationService);
            SysInfo.GpsState(out gpsOn, out gpsThere);
            Assert.False(gpsThere);
            Assert.False(SysInfo.IsDeviceAdministrator());
            Assert.False(SysInfo.KnoxActivated());

            Assert.Equal("-", SysInfo.getNetworkClass(null));
            Assert.Equal("-", SysInfo.getNetworkClass(new NetworkInfo { Type = ConnectivityType.Wifi }));
            Assert.Equal("WIFI", SysInfo.getNetworkClass(new NetworkInfo { Type = ConnectivityType.Wifi, IsConnected = true }));
            Assert.Equal("?", SysInfo.getNetworkClass(new NetworkInfo { Type = (ConnectivityType)9, IsConnected = true }));
            var info = SysInfo.CreateDetectorInfo();
            Assert.False(info.NetworkAvailable);
            Assert.False(info.BluetoothSupported);
            Assert.False(info.GpsSupported);
        }

        [Fact]
        public void D5_AddOnInstalledAndItsPermissions()
        {
            Assert.False(SysInfo.IsAddOnInstalled());
            Assert.Equal(AddOnState.NotInstalled, SysInfo.GetAddOnState());
            ctx.Define("android.permission.ACCESS_FINE_LOCATION", "android.permission-group.LOCATION");
            ctx.Define("android.permission.BLUETOOTH", null, Protection.Normal);
            var addon = ctx.Install(Device.Addon, "+android.permission.ACCESS_FINE_LOCATION", "android.permission.BLUETOOTH");
            Assert.True(SysInfo.IsAddOnInstalled());
            Assert.Equal(AddOnState.PermissionRequired, SysInfo.GetAddOnState());
            addon.Granted.Add("android.permission.BLUETOOTH");
            Assert.Equal(AddOnState.Active, SysInfo.GetAddOnState());
            Assert.Equal((int)garsaro.shared.AddOnState.Installed, (int)SysInfo.GetAddOnState());
        }
    }

    public class D6_Permissions
    {
        Context ctx;

        public D6_Permissions()
        {
            ctx = Platform.NewDevice();
            ctx.Define("android.permission.ACCESS_FINE_LOCATION", "android.permission-group.LOCATION");
            ctx.Define("android.permission.ACCESS_BACKGROUND_LOCATION", "android.permission-group.LOCATION");
            ctx.Define("android.permission.CAMERA", "android.permission-group.CAMERA");
            ctx.Define("android.permission.INTERNET", null, Protection.Normal);
            ctx.Install("com.garsaro.app", "+android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_BACKGROUND_LOCATION",
                "+android.permission.INTERNET", "android.permission.sec.MDM", "com.other.permission.X", "android.permission.UNKNOWN");
            ctx.Install(Device.Addon, "+android.permission.CAMERA");
        }

        [Fact]
        public void D6_PermissionsAndGroupsOfAPackage()
        {
            var own = ctx.PermissionsInfo().ToDictionary(p => p.PermissionName, p => p.Granted);
            Assert.Equal(new[] { "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_BACKGROUND_LOCATION", "android.permission.INTERNET" }, own.Keys);
            Assert.False(own["android.permission.ACCESS_BACKGROUND_LOCATION"]);
            Assert.True(ctx.PermissionsInfo(Device.Addon).Single().Granted);
            Assert.False(ctx.IsPermissionsOk());
            Assert.True(ctx.IsPermissionsOk(Device.Addon));
            Assert.Empty(ctx.PermissionsInfo("com.not.installed"));

            var groups = ctx.PermissionGroupsInfo().ToList();
            Assert.Equal(new[] { "android.permission-group.OTHER", "android.permission-group.LOCATION" }, groups.Select(g => g.Name));
            Assert.True(groups[0].Granted);
            Assert.False(groups[0].Dangerous);
            Assert.False(groups[1].Granted);
            Assert.True(groups[1].Dangerous);
            Assert.Equal("com.garsaro.app", groups[1].PackageName);
            Assert.True(ctx.PermissionGroupsInfo(Device.Addon).Single().Granted);
            Assert.False(ctx.PermissionGroupAllowed("android.permission-group.LOCATION"));
            Assert.True(ctx.PermissionGroupAllowed("android.permission-group.SMS"));
        }

        [Fact]
        public void D6_RationaleAndGooglePlay()
        {
            var activity = new Activity("com.garsaro.app", ctx.PackageManager);
            activity.DeniedOnce.Add("android.permission.ACCESS_BACKGROUND_LOCATION");
            var groups = activity.PermissionGroupsInfo().ToList();
            Assert.True(groups[1].ShouldShowRequestPermissionRationale(activity));
            Assert.False(groups[0].ShouldShowRequestPermissionRationale(activity));
            Assert.True(groups[1].Permissions.Single(p => !p.Granted).ShouldShowRequestPermissionRationale(activity));

            Assert.Null(ctx.GetGooglePlayIntent(Device.Addon));
            ctx.OpenGooglePlay(Device.Addon);
            Assert.Empty(ctx.StartedActivities);
            ctx.PackageManager.Activities.Add(new ResolveInfo { Action = Intent.ActionView, Scheme = "market", ActivityInfo = new ActivityInfo { PackageName = "com.android.vending", Name = "com.android.vending.Store" } });
            var intent = ctx.GetGooglePlayIntent(Device.Addon);
            Assert.Equal("market://details?id=com.garsaro.addon", intent.Data.ToString());
            Assert.Equal("com.android.vending.Store", intent.Component.ClassName);
            Assert.True(intent.Flags.HasFlag(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ResetTaskIfNeeded));
            ctx.OpenGooglePlay(Device.Addon);
            Assert.Equal("com.android.vending", ctx.StartedActivities.Single().Component.PackageName);
        }
    }

    public class D7_Location
    {
        [Fact]
        public void D7_ListenerEventsAndLocationInfo()
        {
            var ctx = Platform.NewDevice();
            var l = new LocationListener();
            Assert.Same(ctx.GetSystemService("location"), l.LocationManager);
            var got = new List<string>();
            l.LocationChanged += (s, loc) => got.Add("loc " + loc.Latitude);
            l.ProviderEnabled += (s, p) => got.Add("on " + p);
            l.ProviderDisabled += (s, p) => got.Add("off " + p);
            l.StatusChanged += (s, p, a, b) => got.Add(p + " " + a);
            var fix = new Location { Time = 1765360800123, Latitude = 55.7, Longitude = 12.5, Altitude = 12.25, Accuracy = 4f, Speed = 1.5f, Bearing = 270f };
            l.OnLocationChanged(fix);
            l.OnProviderEnabled("gps");
            l.OnProviderDisabled("network");
            l.OnStatusChanged("gps", Availability.TemporarilyUnavailable, new Bundle());
            Assert.Equal(new[] { "loc 55.7", "on gps", "off network", "gps TemporarilyUnavailable" }, got);

            var info = fix.AsLocationInfo();
            Assert.Equal(new DateTime(2025, 12, 10, 10, 0, 0, DateTimeKind.Utc), info.Date);
            Assert.Equal(12.5, info.Longitude);
            Assert.Equal(12.25, info.Altitude);
            Assert.Equal(4f, info.Accuracy);
            Assert.Equal(270f, info.Bearing);
            Assert.Null(((Location)null).AsLocationInfo());
        }
    }

    public class D8_Messages
    {
        [Fact]
        public void D8_HandledOrPassedOn()
        {
            MessageHandler h = null;
            var made = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() => { h = new MessageHandler(); made.Set(); });
            Assert.True(made.Wait(5000));
            var handled = new List<int>();
            h.OnHandleMessage = m => { handled.Add(m.What); return m.What < 10; };
            h.SendMessage(new Message { What = 1 });
            h.SendMessage(new Message { What = 20 });
            Assert.True(SpinWait.SpinUntil(() => h.UnhandledMessages == 1, 5000));
            Assert.Equal(new[] { 1, 20 }, handled);
            h.OnHandleMessage = null;
            h.HandleMessage(new Message());
            Assert.Equal(2, h.UnhandledMessages);
        }
    }
}
