using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Garsaro.Attributes;
using Garsaro.Droid.Implementation;
using Garsaro.Droid.Shared.Helpers;
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Shared;
using Garsaro.MobileApp.Shared.Interfaces;
using Garsaro.Model;
using Garsaro.ServerStandIn;
using Garsaro.Shared.Internal;
using garsaro.shared;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Garsaro.Tests
{
    /// The app as the tests run it: an Android stand-in device, settings, the real PlatformResolver
    /// handed to ServiceHelper, and the server stand-in on a free loopback port.
    public static class Platform
    {
        static readonly object _lock = new object();
        static bool _ready;

        public static GarsaroServer Server { get; private set; }
        public static PlatformResolver Resolver { get; private set; }
        public static MobileBag Bag { get; } = new MobileBag { C = ObjectId.GenerateNewId().ToString(), P = ObjectId.GenerateNewId().ToString() };

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Ensure()
        {
            lock (_lock)
            {
                if (_ready)
                    return;
                var home = Path.Combine(Path.GetTempPath(), "garsaro-tests-" + Guid.NewGuid().ToString("N"));
                // The app's files folder, as Android's Personal folder
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                Environment.SetEnvironmentVariable("HOME", home);

                NewDevice();
                Server = new GarsaroServer(FreePort());
                Server.Start();
                new ConfigKeysInitializer(() => new SettingsWrapper());
                ResetSettings();
                Resolver = new PlatformResolver("Android");
                ServiceHelper.Initialize(Resolver);
                _ready = true;
            }
        }

        public static void ResetSettings()
        {
            ConfigKeys.Current = new SettingsWrapper();
            ConfigKeys.ServerAddress = Server.Address;
            ConfigKeys.LanguageServerAddress = Server.Address;
            ConfigKeys.MobileBag = JsonConvert.SerializeObject(Bag);
            ConfigKeys.UpdateSettings(null);
        }

        /// A phone with the Garsaro app installed and nothing switched on.
        public static Context NewDevice()
        {
            var pm = new PackageManager();
            pm.Packages["com.garsaro.app"] = new PackageInfo { PackageName = "com.garsaro.app" };
            var ctx = new Context("com.garsaro.app", pm);
            Application.Context = ctx;
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter = null;
            return ctx;
        }
    }

    /// The app's platform scanner, registered as the app registers its own.
    [NanoPlatformImplementation(typeof(IBTLEScanner))]
    public class TestScanner : IBTLEScanner
    {
        public static bool Wifi;
        public static int Created;

        public TestScanner() => Created++;

        public DetectorInfo CreateInfo(LocationInfo location)
        {
            var info = SysInfo.CreateDetectorInfo();
            info.Location = location;
            return info;
        }

        public bool ConnectedToWifi() => Wifi;
    }

    [NanoPlatformImplementation(typeof(IPermissionStatus))]
    public class TestPermissionStatus : IPermissionStatus
    {
        public static bool Foreground = true, Background;
        public static int MainThreadReads;

        bool OnMain(bool v)
        {
            if (!Xamarin.Forms.Device.IsInvokeRequired)
                MainThreadReads++;
            return v;
        }

        public bool CamaraAllowed => OnMain(true);
        public bool LocationAllowed => OnMain(Foreground);
        public bool LocationAllowedBackground => OnMain(Background);
        public bool PushAllowed => OnMain(false);
        public bool StorageAllowed => OnMain(true);
        public bool GpsEnabled => OnMain(true);
        public bool GpsSupported => OnMain(true);
        public bool BluetoothSupported => OnMain(true);
        public bool BluetoothEnabled => OnMain(false);
        public bool BackgroundRefreshAllowed => OnMain(true);
    }
}
