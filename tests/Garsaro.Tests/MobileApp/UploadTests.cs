using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Background;
using Garsaro.Model;
using Garsaro.Shared.Internal;
using OSType = garsaro.shared.OSType;
using AssetRecord = Garsaro.Model.AssetRecord;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garsaro.Tests.MobileApp
{
    public class M4_Files
    {
        public M4_Files() => Platform.Ensure();

        [Fact]
        public async Task M4_FilesThroughTheRegisteredFileSystem()
        {
            Assert.IsType<Garsaro.Droid.CrossPlatform.CrossFileSystem>(CrossFileSystem.FileSystem);
            var dir = Path.Combine(CrossFileSystem.CacheFolder, "m4");
            CrossFileSystem.CreateDir(dir);
            var f = Path.Combine(dir, "a.bin");
            CrossFileSystem.WriteAll(f, new byte[] { 1, 2, 3 });
            Assert.True(CrossFileSystem.FileExists(f));
            Assert.Equal(new byte[] { 1, 2, 3 }, CrossFileSystem.ReadAll(f));
            Assert.Equal(3, CrossFileSystem.FileLength(f));
            using (var s = CrossFileSystem.OpenWrite(f, true))
                s.WriteAll(new byte[] { 4 });
            Assert.Equal(4, (await CrossFileSystem.OpenReadAsync(f)).ReadAll().Length);

            var t = Path.Combine(dir, "t.txt");
            await CrossFileSystem.WriteAllStringAsync(t, "hej");
            Assert.Equal("hej", CrossFileSystem.ReadAllString(t));
            Assert.Equal("hej", await CrossFileSystem.ReadAllStringAsync(t));
            Assert.Equal(new[] { "a.bin", "t.txt" }, CrossFileSystem.ListFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains(dir, CrossFileSystem.ListDirectories(CrossFileSystem.CacheFolder));
            Assert.Equal('/', CrossFileSystem.PathDelimiter());
            await CrossFileSystem.DeleteFileAsync(t);
            CrossFileSystem.DeleteFile(f);
            Assert.Empty(CrossFileSystem.ListFiles(dir));
        }

        [Fact]
        public void M4_MissingFileRetriesThenThrows()
        {
            var missing = Path.Combine(CrossFileSystem.CacheFolder, "none.bin");
            Assert.Throws<FileNotFoundException>(() => CrossFileSystem.OpenRead(missing, 2, 10));
            Assert.Throws<FileNotFoundException>(() => CrossFileSystem.OpenRead(missing));
        }
    }

    public class M5_CrashReports
    {
        public M5_CrashReports() { Platform.Ensure(); Platform.ResetSettings(); }

        static Exception Thrown()
        {
            try
            {
                try { throw new InvalidOperationException("inner \"quoted\"\n</tag>"); }
                catch (Exception e) { throw new Exception("outer", e); }
            }
            catch (Exception e) { return e; }
        }

        [Fact]
        public void M5_SerializedExceptionIsJsonWithTheInnerOne()
        {
            var json = JObject.Parse(ExceptionSerializer.SerializeException(Thrown()));
            Assert.Equal("outer", (string)json["Message"]);
            Assert.Equal("inner \"quoted\"\n</tag>", (string)json["InnerException"]["Message"]);
            Assert.Contains("Thrown", (string)json["StackTrace"]);
            Assert.Contains("<\\/tag>", ExceptionSerializer.SerializeException(new Exception("</tag>")));
            Assert.Equal("{\"Message\":\"plain\"}", ExceptionSerializer.SerializeException(new Exception("plain")));
        }

        [Fact]
        public void M5_SendCrashReachesTheServer()
        {
            int before = Platform.Server.Crashes.Count;
            ServiceHelper.Instance.SendCrash(Thrown());
            Assert.Equal("outer", (string)JObject.Parse(Platform.Server.Crashes[before])["Message"]);
        }
    }

    public class M6_ScanDataUpload
    {
        public M6_ScanDataUpload() { Platform.Ensure(); Platform.ResetSettings(); }

        static LocationInfo Here => new LocationInfo(DateTime.UtcNow, 12.5, 55.7, 5f, 0f, 0f, 10f);

        [Fact]
        public void M6_PackageHoldsBagThenReports()
        {
            var ms = new MemoryStream();
            new ScanDataQueue().PackageTransmission(ms, () => new[] { Encoding.UTF8.GetBytes("{\"a\":1}"), Encoding.UTF8.GetBytes("{\"b\":2}") }, out var total);
            var data = ms.ToArray();
            Assert.Equal(48, BitConverter.ToUInt16(data, 0));
            Assert.Equal(Platform.Bag.C + Platform.Bag.P, Encoding.UTF8.GetString(data, 2, 48));
            Assert.Equal("[{\"a\":1},{\"b\":2}]", Encoding.UTF8.GetString(data, 50, data.Length - 50));
            Assert.Equal(2 + 48 + 2 + 14, total);

            ms = new MemoryStream();
            new ScanDataQueue().PackageTransmission(ms, null, out total, false);
            Assert.Equal(50, ms.Length);

            var direct = new ScanDataQueue().PackageDirect(new[] { new AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:09", -50) }, Here, true);
            var plain = new MemoryStream();
            new DeflateStream(new MemoryStream(direct), CompressionMode.Decompress).CopyTo(plain);
            var report = (JObject)JArray.Parse(Encoding.UTF8.GetString(plain.ToArray(), 50, (int)plain.Length - 50)).Single();
            Assert.Equal("8C:02:00:00:00:09", (string)report["GarsaRos"][0]["M"]);
            Assert.Equal(55.7, (double)report["Location"]["Latitude"]);
        }

        [Fact]
        public async Task M6_UploadsReachTheServer()
        {
            var uploader = ServiceHelper.Uploader;
            Assert.IsType<ScanDataQueue>(uploader);
            int before = Platform.Server.Reports.Count;
            byte[] posted = null;
            EventHandler<byte[]> onResult = (s, d) => posted = d;
            ServiceHelper.Instance.Resolver.UploadResult += onResult;
            try
            {
                var r = await uploader.UploadDirect(new[] { new AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:01", -60) }, Here, CancellationToken.None);
                Assert.Null(r.Error);
                Assert.Equal(1, (int)JObject.Parse(Encoding.UTF8.GetString(r.Result))["garsaros"]);
                Assert.Equal(r.Result, posted);

                Assert.Null(await uploader.UploadManualRegistration(new AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:02", -40), Here, CancellationToken.None));
                var sent = await uploader.SendDirect(new DetectorInfo { CreatedDate = DateTime.UtcNow, MobileBag = ConfigKeys.MobileBag });
                Assert.Null(sent.Error);
                Assert.True(sent.Ratio > 0);
            }
            finally
            {
                ServiceHelper.Instance.Resolver.UploadResult -= onResult;
            }
            var stored = Platform.Server.Reports.Skip(before).ToList();
            Assert.Equal(3, stored.Count);
            Assert.Equal(Platform.Bag.P, stored[0].DetectorId.ToString());
            Assert.Equal(55.7, stored[1].Location.Latitude);
            Assert.Equal(0, stored[2].GarsaRosFound);
        }

        [Fact]
        public async Task M6_FailedUploadComesBackAsError()
        {
            ConfigKeys.ServerAddress = "http://127.0.0.1:" + Platform.FreePort();
            var uploader = new ScanDataQueue();
            var r = await uploader.Upload(new byte[] { 1 });
            Assert.NotNull(r.Error);
            Assert.Null(r.Result);
            Assert.NotNull(await uploader.UploadManualRegistration(new AssetRecord(DateTime.UtcNow, "m", -1), Here, CancellationToken.None));
            Assert.IsType<System.Net.Http.HttpRequestException>((await new ScanDataQueue().Upload(new byte[] { 1 }, Platform.Server.Address + "/nothing?x=1")).Error);
        }
    }

    public class M7_BackgroundUpload
    {
        public M7_BackgroundUpload()
        {
            Platform.Ensure();
            Platform.ResetSettings();
            Platform.NewDevice();
            new ScanDataQueue().ClearTransmissionFiles();
        }

        static List<string> Files() => CrossFileSystem.ListFiles(CrossFileSystem.CacheFolder).Where(f => Path.GetFileName(f).StartsWith("detector")).ToList();

        static bool Run(IScanDataUploader q, DetectorInfo info, bool wifi)
        {
            var done = new TaskCompletionSource<bool>();
            Task.Run(() => q.BackgroundUpload(info, done.SetResult, () => wifi));
            return done.Task.Wait(10000) && done.Task.Result;
        }

        [Fact]
        public void M7_ReportsAreKeptThrottledSentAndCommitted()
        {
            ConfigKeys.UpdateSettings(new Dictionary<string, object> { { ConfigKeys.BackgroundUploadThrottle, 3L } });
            int before = Platform.Server.Reports.Count;
            var answers = new List<byte[]>();
            EventHandler<byte[]> onResult = (s, d) => answers.Add(d);
            ServiceHelper.Instance.Resolver.UploadResult += onResult;
            try
            {
                var info = new DetectorInfo { CreatedDate = DateTime.UtcNow, MobileBag = ConfigKeys.MobileBag };
                info.AddOrUpdateAsset(new AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:01", -60));
                Assert.True(Run(ServiceHelper.Uploader, info, false));
                Assert.Empty(Files());
                Assert.Single(answers);

                Assert.True(Run(ServiceHelper.Uploader, info, false));
                Assert.True(Run(ServiceHelper.Uploader, info, false));
                Assert.Equal(2, Files().Count);
                Assert.Single(answers);
                Assert.True(Run(ServiceHelper.Uploader, info, false));
                Assert.Empty(Files());
                Assert.Equal(3, (int)JObject.Parse(Encoding.UTF8.GetString(answers[1]))["stored"]);

                Assert.True(Run(ServiceHelper.Uploader, info, true));
                Assert.Equal(3, answers.Count);
            }
            finally
            {
                ServiceHelper.Instance.Resolver.UploadResult -= onResult;
            }
            Assert.Equal(5, Platform.Server.Reports.Count - before);
        }

        [Fact]
        public void M7_FailedSendKeepsTheFilesUntilCleared()
        {
            ConfigKeys.ServerAddress = "http://127.0.0.1:" + Platform.FreePort();
            var q = new ScanDataQueue();
            Assert.False(Run(q, new DetectorInfo(), false));
            Assert.Single(Files());
            q.ClearTransmissionFiles();
            Assert.Empty(Files());
        }

        [Fact]
        public void M7_DirectReportComesFromTheRegisteredScanner()
        {
            Android.App.Application.Context.PackageManager.Packages.Clear();
            var bytes = new ScanDataQueue().PackageDirect(new AssetRecord[0], new LocationInfo(DateTime.UtcNow, 0, 1, 0, 0, 0, 0), false);
            var plain = new MemoryStream();
            new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress).CopyTo(plain);
            var report = JObject.Parse(Encoding.UTF8.GetString(plain.ToArray(), 50, (int)plain.Length - 50));
            Assert.Equal((int)OSType.Android, (int)report["OS"]);
            Assert.Equal((int)AddOnState.NotInstalled, (int)report["AddOnState"]);
            Assert.Equal(1.0, (double)report["Location"]["Latitude"]);
        }
    }

    public class M14_ServiceHelper
    {
        public M14_ServiceHelper() => Platform.Ensure();

        [Fact]
        public void M14_HelperRunsOverThePlatformResolver()
        {
            Assert.True(ServiceHelper.IsInitialized);
            Assert.Equal("Android", ServiceHelper.OS);
            Assert.Equal("Android", ServiceHelper.Platform);
            Assert.False(ServiceHelper.HttpAutomaticUnzip);
            Assert.IsType<Garsaro.Helpers.NetStandard.CrossPlatform.CrossCryptation>(ServiceHelper.Get<ICrossCryptation>());
            Assert.Null(ServiceHelper.Get<IDisposable>());
            Assert.IsType<TestPermissionStatus>(ServiceHelper.PermissionStatus);

            Platform.Resolver.OnStateChange(NanoAppState.Background);
            Assert.True(ServiceHelper.InBackground);
            Platform.Resolver.OnStateChange(NanoAppState.Foreground);
            Assert.False(ServiceHelper.InBackground);

            byte[] got = null;
            EventHandler<byte[]> h = (s, d) => got = d;
            ServiceHelper.Instance.Resolver.UploadResult += h;
            ServiceHelper.Instance.PostUploadResult(new byte[] { 7 });
            ServiceHelper.Instance.Resolver.UploadResult -= h;
            Assert.Equal(new byte[] { 7 }, got);

            var scanner = ServiceHelper.Instance.GetScanner();
            Assert.IsType<TestScanner>(scanner);
            Assert.Same(scanner, ServiceHelper.Instance.GetScanner());
            TestScanner.Wifi = true;
            Assert.True(ServiceHelper.Instance.ConnectedToWifi());
            TestScanner.Wifi = false;
            Assert.False(ServiceHelper.Instance.ConnectedToWifi());
            ServiceHelper.RegisterExtraAssembly(typeof(M14_ServiceHelper).Assembly);
        }

        class Helper : ServiceHelperBase<Helper>
        {
            public List<IBTLEScanner> Initialized = new List<IBTLEScanner>();
            protected override void OnScannerInitialized(IBTLEScanner scanner) => Initialized.Add(scanner);
        }

        [Fact]
        public void M14_ScannerInitialisedOnceAfterANewResolver()
        {
            try
            {
                PlatformResolverWrapper.SetResolver(Platform.Resolver);
                Helper.Instance.GetScanner();
                Helper.Instance.GetScanner();
                Assert.Single(Helper.Instance.Initialized);
                Assert.False(new Helper().ConnectedToWifi());
            }
            finally
            {
                ServiceHelper.Instance.GetScanner();
            }
        }
    }
}
