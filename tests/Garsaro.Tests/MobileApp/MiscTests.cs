using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Garsaro.Droid.Shared.CrossPlatform;
using Garsaro.Helpers;
using Garsaro.Helpers.Icons;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Shared.Interfaces;
using Garsaro.Model;
using Garsaro.Shared.Internal;
using Xunit;

namespace Garsaro.Tests.MobileApp
{
    public class M15_Permissions
    {
        public M15_Permissions() => Platform.Ensure();

        [Fact]
        public void M15_LocationAllowedDependsOnForegroundOrBackground()
        {
            var status = ServiceHelper.PermissionStatus;
            TestPermissionStatus.Foreground = true;
            TestPermissionStatus.Background = false;
            try
            {
                Assert.True(status.IsLocationAllowed());
                Platform.Resolver.OnStateChange(NanoAppState.Background);
                Assert.False(status.IsLocationAllowed());
                TestPermissionStatus.Background = true;
                Assert.True(status.IsLocationAllowed());
            }
            finally
            {
                Platform.Resolver.OnStateChange(NanoAppState.Foreground);
            }
        }

        [Fact]
        public async Task M15_SafeAndAsyncReadOnTheMainThread()
        {
            var status = ServiceHelper.PermissionStatus;
            int before = TestPermissionStatus.MainThreadReads;
            Assert.True(Xamarin.Forms.Device.IsInvokeRequired);
            Assert.True(status.CamaraAllowedSafe());
            Assert.False(status.PushAllowedSafe());
            Assert.False(status.BluetoothEnabledSafe());
            Assert.True(status.GpsSupportedSafe() && status.StorageAllowedSafe() && status.GpsEnabledSafe() && status.BluetoothSupportedSafe() && status.BackgroundRefreshAllowedSafe());
            Assert.Equal(TestPermissionStatus.Foreground, status.LocationAllowedSafe());
            Assert.Equal(TestPermissionStatus.Background, status.LocationAllowedBackgroundSafe());
            Assert.True(await status.CamaraAllowedAsync());
            Assert.False(await status.PushAllowedAsync());
            Assert.True(await status.GpsSupportedAsync() && await status.GpsEnabledAsync() && await status.StorageAllowedAsync() && await status.BluetoothSupportedAsync() && await status.BackgroundRefreshAllowedAsync());
            Assert.False(await status.BluetoothEnabledAsync());
            Assert.Equal(TestPermissionStatus.Foreground, await status.LocationAllowedAsync());
            Assert.Equal(TestPermissionStatus.Background, await status.LocationAllowedBackgroundAsync());
            Assert.Equal(20, TestPermissionStatus.MainThreadReads - before);

            var onMain = new TaskCompletionSource<bool>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => onMain.SetResult(status.CamaraAllowedSafe() && !Xamarin.Forms.Device.IsInvokeRequired));
            Assert.True(await onMain.Task);
        }
    }

    public class ExtendedScanner : IBTLEScannerExtended, IBTLEScannerExtendedIOS
    {
        public List<string> Calls = new List<string>();
        public DetectorInfo CreateInfo(LocationInfo location) => new DetectorInfo { Location = location };
        public bool ConnectedToWifi() => true;
        public bool IsBatteryOptimized => true;
        public bool IsDeviceAdmin => false;
        public bool IsHuawei => true;
        public AddOnState AddOnState => AddOnState.PermissionRequired;
        public bool IsBackgroundingEnabled => false;
        public void RequestExcludeBatteryOptimization(BTLEPermissionGranted granted) => granted(false);
        public void RequestHuaweiProtectedApp() => Calls.Add("huawei");
        public void RequestDeviceAdmin(Action<bool> done) => done(false);
        public void ActivateKnoxLicense(Action<bool> done) => done(false);
        public void FixAddOn(Action<bool> done) => Calls.Add("fix");
        public void RequestEnableBackgrounding() => Calls.Add("backgrounding");
    }

    public class M16_ScannerExtras
    {
        /// Makes every request of IBTLEScannerExtension; the answers that come back.
        static List<bool> Requests(IBTLEScanner s)
        {
            var answers = new List<bool>();
            s.RequestExcludeBatteryOptimization(answers.Add);
            s.RequestDeviceAdmin(answers.Add);
            s.ActivateKnoxLicense(answers.Add);
            s.FixAddOn(answers.Add);
            s.ActivateHuaweiProtectedApps();
            s.RequestEnableBackgrounding();
            return answers;
        }

        [Fact]
        public void M16_PlainScannerGetsTheDefaultsExtendedOneAnswers()
        {
            IBTLEScanner plain = new TestScanner();
            Assert.False(plain.GetIsBatteryOptimized());
            Assert.True(plain.GetIsDeviceAdmin());
            Assert.False(plain.GetIsHuawei());
            Assert.True(plain.GetIsBackgroundingEnabled());
            Assert.Equal(AddOnState.Installed, plain.GetAddOnState());
            Assert.Equal(new[] { true, true, true }, Requests(plain));

            var ext = new ExtendedScanner();
            IBTLEScanner s = ext;
            Assert.True(s.GetIsBatteryOptimized());
            Assert.False(s.GetIsDeviceAdmin());
            Assert.True(s.GetIsHuawei());
            Assert.False(s.GetIsBackgroundingEnabled());
            Assert.Equal(AddOnState.PermissionRequired, s.GetAddOnState());
            Assert.Equal(new[] { false, false, false }, Requests(s));
            Assert.Equal(new[] { "fix", "huawei", "backgrounding" }, ext.Calls);
        }
    }

    public class M17_to_M21
    {
        public M17_to_M21() => Platform.Ensure();

        [Fact]
        public void M17_HostOfAUriThroughTheRegisteredDns()
        {
            var dns = ServiceHelper.Get<ICrossDns>();
            Assert.Equal("gate.garsaro.com", dns.GetHost("https://gate.garsaro.com:8443/api?x=1"));
            Assert.Equal("127.0.0.1", dns.GetHost(Platform.Server.Address));
            Assert.Throws<UriFormatException>(() => dns.GetHost("no uri"));
        }

        [Fact]
        public void M18_InvokeAsyncRunsOnTheLooper()
        {
            var looper = new CrossLooperHandler().CreateLooper();
            var ran = new TaskCompletionSource<int>();
            looper.InvokeAsync(() => ran.SetResult(Thread.CurrentThread.ManagedThreadId));
            Assert.True(ran.Task.Wait(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, ran.Task.Result);
            looper.Quit();
            ((ICrossLooper)null).InvokeAsync(() => throw new Exception("never"));
        }

        [Fact]
        public void M19_IconsComeFromIconsText()
        {
            IIconBase icons = new IconBase();
            Assert.Equal(IconsText.MDFont, icons.MDFont);
            Assert.Equal(IconsText.NLFont, icons.NLFont);
            Assert.Same(IconsText.MD, icons.MDKeys);
            Assert.Equal('\uE900', icons.NLKeys["garsaro"]);
        }

        [Fact]
        public void M20_ServerExceptionSerialisationRoundTrip()
        {
            var info = new SerializationInfo(typeof(NanoServerException), new FormatterConverter());
            info.AddValue("message", "Gate offline");
            info.AddValue("errorKey", "errors.gate");
            var e = new NanoServerException(info, new StreamingContext());
            Assert.Equal("Gate offline", e.Message);
            Assert.Equal("errors.gate", e.ErrorKey);

            var copy = new SerializationInfo(typeof(NanoServerException), new FormatterConverter());
#pragma warning disable SYSLIB0051
            e.GetObjectData(copy, new StreamingContext());
#pragma warning restore SYSLIB0051
            var back = new NanoServerException(copy, new StreamingContext());
            Assert.Equal("Gate offline", ((Exception)back).Message);
            Assert.Equal("errors.gate", back.ErrorKey);
            Assert.Equal("error_generic", new NanoServerException(null, new StreamingContext()).ErrorKey);
        }

        [Fact]
        public void M21_ReportKeepsOneRecordPerMac()
        {
            var info = new DetectorInfo();
            Assert.Null(info.GarsaRos);
            Assert.Equal(0, info.GarsaRosFound);
            info.AddOrUpdateAsset(new AssetRecord(DateTime.UtcNow, "A", -70));
            info.AddOrUpdateAsset(new AssetRecord(DateTime.UtcNow, "B", -60, "vid"));
            info.AddOrUpdateAsset(new AssetRecord(DateTime.UtcNow, "A", -40));
            Assert.Equal(2, info.GarsaRosFound);
            Assert.Equal(-40, info.GarsaRos.Single(r => r.M == "A").R);
            Assert.Equal("vid", info.GarsaRos.Single(r => r.M == "B").V);
            info.DeleteAsset("A");
            info.DeleteAsset("none");
            Assert.Equal(new[] { "B" }, info.GarsaRos.Select(r => r.M));
            info.GarsaRos = new[] { new AssetRecord(DateTime.UtcNow, "C", -1), new AssetRecord(DateTime.UtcNow, "C", -2) };
            Assert.Equal(-1, info.GarsaRos.Single().R);
            info.GarsaRos = null;
            Assert.Equal(0, info.GarsaRosFound);
            var parts = info.LocalDeviceTime.Split('¤');
            Assert.Equal(TimeZoneInfo.Local.StandardName, parts[0]);
            Assert.InRange(DateTimeOffset.Parse(parts[1]), DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now.AddMinutes(1));
            Assert.Equal("", new AssetRecord(DateTime.UtcNow, "D", 0).V);
        }
    }
}
