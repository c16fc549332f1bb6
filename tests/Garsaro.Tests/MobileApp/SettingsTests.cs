using System;
using System.Collections.Generic;
using System.Globalization;
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.MobileApp.Shared;
using Garsaro.Model;
using Newtonsoft.Json;
using Xunit;

namespace Garsaro.Tests.MobileApp
{
    public class M1_SettingsStore
    {
        class AppSettings
        {
            readonly ISettingsWrapper _s;
            public AppSettings(ISettingsWrapper s) => _s = s;
            public int Interval { get => _s.Get(5); set => _s.Set(value); }
            public string Name { get => _s.Get("none"); set => _s.Set(value); }
        }

        [Fact]
        public void M1_EveryValueTypeRoundTripsThroughJson()
        {
            var s = new SettingsWrapper();
            var g = Guid.NewGuid();
            var d = new DateTime(2026, 12, 10, 8, 30, 0);
            Assert.True(s.AddOrUpdateValue("b", true));
            Assert.False(s.AddOrUpdateValue("b", false));
            s.AddOrUpdateValue("i", 42);
            s.AddOrUpdateValue("l", 1L << 40);
            s.AddOrUpdateValue("dbl", 2.5);
            s.AddOrUpdateValue("f", 1.5f);
            s.AddOrUpdateValue("m", 9.99m);
            s.AddOrUpdateValue("g", g);
            s.AddOrUpdateValue("d", d);
            s.AddOrUpdateValue("s", "text");

            var back = new SettingsWrapper(s.GetSettingsData());
            Assert.False(back.GetValueOrDefault("b", true));
            Assert.Equal(42, back.GetValueOrDefault("i", 0));
            Assert.Equal(1L << 40, back.GetValueOrDefault("l", 0L));
            Assert.Equal(2.5, back.GetValueOrDefault("dbl", 0.0));
            Assert.Equal(1.5f, back.GetValueOrDefault("f", 0f));
            Assert.Equal(9.99m, back.GetValueOrDefault("m", 0m));
            Assert.Equal(g, back.GetValueOrDefault("g", Guid.Empty));
            Assert.Equal(d, back.GetValueOrDefault("d", DateTime.MinValue));
            Assert.Equal("text", back.GetValueOrDefault("s", (string)null));
            Assert.Equal(7, back.GetValueOrDefault("missing", 7));

            back.Remove("s");
            back.AddOrUpdateValue("i", (string)null);
            Assert.Equal("fallback", back.GetValueOrDefault("s", "fallback"));
            Assert.Equal(0, back.GetValueOrDefault("i", 0));
            Assert.Equal("", new SettingsWrapper("{\"list\":[]}").GetValueOrDefault("list", "x"));
            Assert.ThrowsAny<FormatException>(() => new SettingsWrapper("{\"n\":\"abc\"}").GetValueOrDefault("n", 0));

            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("da-DK");
                s.AddOrUpdateValue("dbl", 57.0488);
                s.AddOrUpdateValue("m", 129.95m);
                CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
                s.AddOrUpdateValue("i", -87);
                back = new SettingsWrapper(s.GetSettingsData());
                Assert.Equal(57.0488, back.GetValueOrDefault("dbl", 0.0));
                Assert.Equal(129.95m, back.GetValueOrDefault("m", 0m));
                Assert.Equal(-87, back.GetValueOrDefault("i", 0));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void M1_ExtensionsByMemberNameAndNullableBool()
        {
            var s = new SettingsWrapper();
            var app = new AppSettings(s);
            Assert.Equal(5, app.Interval);
            app.Interval = 30;
            app.Name = "phone";
            Assert.Equal(30, s.GetValueOrDefault("Interval", 0));
            Assert.Equal("phone", app.Name);
            Assert.False(s.Set(new object(), "obj"));

            Assert.Null(s.GetValueOrDefault("knox", (bool?)true));
            s.AddOrUpdateValue("knox", (bool?)true);
            Assert.True(s.GetValueOrDefault<bool?>("knox"));
            s.AddOrUpdateValue<bool?>("knox", null);
            Assert.Null(s.GetValueOrDefault<bool?>("knox"));
            Assert.Equal(3L, s.GetValueOrDefault<long>("nolong", 3L));
        }
    }

    public class M2_ConfigKeys
    {
        public M2_ConfigKeys() => Platform.Ensure();

        [Fact]
        public void M2_TypedSettingsLiveInTheWrappedStore()
        {
            var store = new SettingsWrapper();
            new ConfigKeysInitializer(() => store);
            try
            {
                ConfigKeys.ServerAddress = "http://127.0.0.1:1";
                ConfigKeys.FirstRun = true;
                ConfigKeys.KnoxLicenseActivated = true;
                ConfigKeys.PhoneNumber = "4512345678";
                ConfigKeys.GroupReference.Value = new DetectorReference { ReferenceId = "r1", Version = 3 };
                ConfigKeys.UserAppLanguage = new LanguageItem { LanguageCode = "da" };
                Assert.Equal("http://127.0.0.1:1", store.GetValueOrDefault("serveraddress", ""));
                Assert.True(store.GetValueOrDefault("FirstRun", false));
                Assert.True(ConfigKeys.KnoxLicenseActivated);
                Assert.Equal("r1", ConfigKeys.GroupReference.Value.ReferenceId);
                Assert.Equal("da", ConfigKeys.UserAppLanguage.LanguageCode);
                Assert.True(ConfigKeys.PushRegistrationDate < DateTime.Now.AddMonths(-1));
                Assert.Equal("Android", ConfigKeys.PushRegistrationDevice);
                Assert.Equal(iOSGPSAccuracy.NearestTenMeters, ConfigKeys.iOSGPSAccuracy);

                var id = ConfigKeys.NanoBTIdentifier;
                Assert.Equal(new byte[] { 0x8C, 0x02 }, new[] { id[0], id[1] });
                Assert.Equal(BitConverter.GetBytes(4512345678L)[2..], id[2..]);
                ConfigKeys.PhoneNumber = "not a number";
                Assert.Equal(BitConverter.GetBytes(long.MaxValue)[2..], ConfigKeys.NanoBTIdentifier[2..]);
                ConfigKeys.KnoxLicenseActivated = null;
                Assert.Null(ConfigKeys.KnoxLicenseActivated);
                ConfigKeys.GroupReference.Value = null;
                Assert.Null(ConfigKeys.GroupReference.Value);
            }
            finally
            {
                Platform.ResetSettings();
            }
        }

        [Fact]
        public void M2_UpdateSettingsRaisesAddedAndChangedKeysOnly()
        {
            var raised = new List<string>();
            SettingChanged handler = raised.Add;
            ConfigKeys.SettingChanged += handler;
            try
            {
                ConfigKeys.UpdateSettings(new Dictionary<string, object> { { "a", 1L }, { "b", "x" }, { "gone", true } });
                Assert.Equal(new[] { "a", "b", "gone" }, raised);
                raised.Clear();
                ConfigKeys.UpdateSettings(new Dictionary<string, object> { { "a", 1L }, { "b", "y" }, { "c", null }, { "d", 4L } });
                Assert.Equal(new[] { "b", "c", "d" }, raised);
                raised.Clear();
                ConfigKeys.UpdateSettings(new Dictionary<string, object> { { "a", null }, { "b", "y" }, { "c", 3L }, { "d", 4L } });
                Assert.Equal(new[] { "a", "c" }, raised);
            }
            finally
            {
                ConfigKeys.SettingChanged -= handler;
                Platform.ResetSettings();
            }
        }

        [Fact]
        public void M2_GetSettingCastsAndPersists()
        {
            try
            {
                ConfigKeys.UpdateSettings(new Dictionary<string, object>
                {
                    { ConfigKeys.BackgroundUploadThrottle, 3L }, { ConfigKeys.Debug, true }, { "ratio", "2.5" }, { "scale", 1.5 }, { "big", "12" },
                });
                Assert.Equal(3, ConfigKeys.GetSetting(ConfigKeys.BackgroundUploadThrottle, 6));
                Assert.IsType<int>(ConfigKeys.Settings[ConfigKeys.BackgroundUploadThrottle]);
                Assert.Equal(3, ConfigKeys.Current.GetValueOrDefault(ConfigKeys.BackgroundUploadThrottle, 0));
                Assert.True(ConfigKeys.DebugEnabled);
                Assert.Equal(2.5, ConfigKeys.GetSetting("ratio", 0.0, false));
                Assert.Equal(1.5f, ConfigKeys.GetSetting("scale", 0f));
                Assert.Equal(12L, ConfigKeys.GetSetting("big", 0L));
                Assert.Equal(0.0, ConfigKeys.Current.GetValueOrDefault("ratio", 0.0));

                ConfigKeys.UpdateSettings(new Dictionary<string, object>());
                Assert.Equal(3, ConfigKeys.GetSetting(ConfigKeys.BackgroundUploadThrottle, 6));
                Assert.Equal(6, ConfigKeys.GetSetting(ConfigKeys.BackgroundUploadThrottle, 6, false));
                ConfigKeys.UpdateSettings(new Dictionary<string, object> { { "bad", "x" } });
                Assert.Throws<FormatException>(() => ConfigKeys.GetSetting("bad", 0));
            }
            finally
            {
                Platform.ResetSettings();
            }
        }

        [Fact]
        public void M2_CustomerAndDetectorFromTheMobileBag()
        {
            Assert.Equal(Platform.Bag.C, ConfigKeys.CustomerID);
            Assert.Equal(Platform.Bag.P, ConfigKeys.DetectorId);
            Assert.Equal(JsonConvert.SerializeObject(Platform.Bag), ConfigKeys.MobileBag);
        }
    }
}
