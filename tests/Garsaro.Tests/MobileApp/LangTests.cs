using System;
using System.IO;
using System.Linq;
using Garsaro.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garsaro.Tests.MobileApp
{
    public class M3_Language
    {
        public M3_Language()
        {
            Platform.Ensure();
            Platform.ResetSettings();
            var cache = Path.Combine(CrossFileSystem.CacheFolder, "text.json");
            if (File.Exists(cache))
                File.Delete(cache);
            Lang.Instance.Init();
        }

        [Fact]
        public void M3_InitLoadsTheEmbeddedEnglish()
        {
            Assert.Equal("Yes", Lang.Yes());
            Assert.Equal("No", Lang.No());
            Assert.Equal("Cancel", Lang.Cancel());
            Assert.Equal("*NA*:app.nothing", Lang.Get("app.nothing"));
            Assert.Null(Lang.GetIfExists("common.phonecountrycodes"));
            Assert.Equal(new[] { "+45", "+46", "+47" }, Lang.PhonePrefixes);
            Assert.Equal("1 minute ago", Lang.GetIfExists("app.culture.oneminuteago"));
            Assert.Equal("https://www.garsaro.com/activate", Lang.ActivateUrl());
            Lang.OverrideActivation("https://example.test/a");
            Assert.Equal("https://example.test/a", Lang.ActivateUrl());
            Lang.OverrideActivation("");
            var addons = JObject.Parse(Lang.Instance.GetAddOnKeys());
            Assert.Equal("Open Garsaro", (string)addons["addons"]["buddy"]["opengarsarobutton"]);
            Assert.Equal(7, ((JObject)addons["addons"]["buddy"]).Count);
        }

        [Fact]
        public void M3_PrettyDates()
        {
            var now = DateTime.Now;
            Assert.Equal("Just now", Lang.GetPrettyDate(now.AddMinutes(1)));
            if (now.TimeOfDay > TimeSpan.FromHours(3))
            {
                Assert.Equal("Just now", Lang.GetPrettyDate(DateTime.Now));
                Assert.Matches("^3[0-9] seconds ago$", Lang.GetPrettyDate(DateTime.Now.AddSeconds(-30)));
                Assert.Equal("1 minute ago", Lang.GetPrettyDate(now.AddSeconds(-90)));
                Assert.Equal("5 minutes ago", Lang.GetPrettyDate(now.AddMinutes(-5.5)));
                Assert.Equal("1 hour ago", Lang.GetPrettyDate(now.AddMinutes(-61)));
                Assert.Equal("2 hours ago", Lang.GetPrettyDate(now.AddMinutes(-150)));
            }
            Assert.Equal("3 days ago", Lang.GetPrettyDate(now.AddDays(-3)));
        }

        [Fact]
        public void M3_ChosenLanguageFromTheServerIsCachedAndUsed()
        {
            try
            {
                Assert.True(Lang.CheckCacheFromServer().Result);
                ConfigKeys.UserAppLanguage = new LanguageItem { LanguageCode = "da" };
                Lang.Instance.Init();
                Assert.Equal("Yes", Lang.Yes());
                Assert.True(Lang.CheckCacheFromServer().Result);
                Assert.Equal("Ja", Lang.Yes());
                Assert.False(Lang.CheckCacheFromServer().Result);
                Lang.Instance.Init();
                Assert.Equal("Nej", Lang.No());

                Assert.False(Lang.CheckCacheFromServer(new LanguageItem { LanguageCode = "xx" }).Result);
                ConfigKeys.LanguageServerAddress = "http://127.0.0.1:" + Platform.FreePort();
                Assert.False(Lang.CheckCacheFromServer(new LanguageItem { LanguageCode = "en" }).Result);
                Assert.Equal("Ja", Lang.Yes());
            }
            finally
            {
                Platform.ResetSettings();
            }
        }

        [Fact]
        public void M3_LanguageListFromTheServer()
        {
            var items = Lang.LoadLanguageItems().Result;
            Assert.Equal(new[] { "en", "da" }, items.Select(i => i.LanguageCode));
            Assert.Equal("Dansk", items[1].LanguageFriendlyNameLocal);
            Assert.Equal(new[] { "da-DK" }, items[1].Bcp47list);
            ConfigKeys.LanguageServerAddress = "http://127.0.0.1:" + Platform.FreePort();
            Assert.ThrowsAny<Exception>(() => Lang.LoadLanguageItems().Result);
        }
    }
}
