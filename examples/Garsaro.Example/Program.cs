using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.OS;
using Garsaro.Droid.Implementation;
using Garsaro.Droid.Shared.Helpers;
using Garsaro.Helpers;
using Garsaro.MobileApp.Shared;
using Garsaro.Model;
using Garsaro.Shared.Internal;
using garsaro.shared;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Garsaro.Example
{
    /// The phone app's part, on the Android stand-in: settings, language, a device report with
    /// the GarsaRos it found, sent in the background to the server, whose answer is printed.
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";

            // The phone: its files folder, the Garsaro app, Bluetooth, GPS and Wi-Fi on
            var home = Path.Combine(Path.GetTempPath(), "garsaro-example-phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            var packages = new PackageManager();
            packages.Packages["com.garsaro.app"] = new PackageInfo { PackageName = "com.garsaro.app" };
            Application.Context = new Context("com.garsaro.app", packages);
            BluetoothAdapter.DefaultAdapter = new BluetoothAdapter { IsEnabled = true };
            ((LocationManager)Application.Context.GetSystemService(Context.LocationService)).EnabledProviders.Add(LocationManager.GpsProvider);
            ((ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo = new NetworkInfo { Type = ConnectivityType.Wifi, IsConnected = true };
            Build.Manufacturer = "Google";
            Build.Model = "Pixel 4";
            Build.VERSION.Release = "10";
            try
            {
                return Run(server);
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        static int Run(string server)
        {

            ServiceHelper.Initialize(new PlatformResolver("Android"));
            new ConfigKeysInitializer(() => new SettingsWrapper());
            ConfigKeys.ServerAddress = server;
            ConfigKeys.LanguageServerAddress = server;
            ConfigKeys.MobileBag = JsonConvert.SerializeObject(new MobileBag { C = ObjectId.GenerateNewId().ToString(), P = ObjectId.GenerateNewId().ToString() });

            Lang.Instance.Init();
            Console.WriteLine("Language: " + Lang.Get("app.buddy.body"));

            var report = SysInfo.CreateDetectorInfo();
            report.Location = new LocationInfo(DateTime.UtcNow, 12.5683, 55.6761, 8f, 0f, 0f, 14f);
            report.AddOrUpdateAsset(new Model.AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:01", -61));
            report.AddOrUpdateAsset(new Model.AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:02", -74));
            report.AddOrUpdateAsset(new Model.AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:03", -80));
            Console.WriteLine($"Report: {report.PhoneManufacturer} {report.PhoneModel}, {report.NetworkType}, {report.GarsaRosFound} GarsaRos found");

            var answer = new TaskCompletionSource<string>();
            ServiceHelper.Instance.Resolver.UploadResult += (s, data) => answer.TrySetResult(Encoding.UTF8.GetString(data));
            ServiceHelper.Uploader.BackgroundUpload(report, ok =>
            {
                if (!ok)
                    answer.TrySetResult(null);
            }, () => true);

            if (!answer.Task.Wait(TimeSpan.FromSeconds(30)) || answer.Task.Result == null)
            {
                Console.WriteLine("Upload to " + server + " failed");
                return 1;
            }
            Console.WriteLine("Server answered: " + answer.Task.Result);
            return 0;
        }
    }
}
