/*
 * Holds the app's UI text as a flat key-to-string table built from a nested JSON document and
 * serves it through static lookups. Init blocks the caller while LoadLanguage picks the cached
 * download when a user language is set, and otherwise the embedded English resource; on any error
 * it falls back to the embedded text. ParseJsonToDict swaps in a new table and phone prefix list,
 * then raises LanguageChanged. CheckCacheFromServer downloads newer text, writes it to the cache
 * file and reloads, and LoadLanguageItems fetches the list of offered languages. Missing keys come
 * back as a marked placeholder rather than an exception.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Garsaro.Helpers;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Garsaro.Helpers
{
    public class Lang
    {
        /// <summary>
        /// The table is replaced as a whole on each parse rather than edited, so readers see either
        /// the old table or the new one.
        /// </summary>
        private volatile Dictionary<string, string> internaldict = new Dictionary<string, string>();
        private volatile string rawJsonText = "";

        /// <summary>
        /// Static members read through this instance; because it has a public setter, the lookups
        /// follow whichever instance is assigned.
        /// </summary>
        public static Lang Instance  { get; set;  } = new Lang();
        

        /// <summary>
        /// Set by OverrideActivation; when it is non-empty, ActivateUrl returns it instead of the
        /// text table entry.
        /// </summary>
        static string _activateurl = "";

        internal static async Task<string> ReadEmbeddedLanguage()
        {
            // A missing resource gives null here, which is turned into an exception below.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Garsaro.MobileApp.Shared.language-en.json");
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }
            else
            {
                throw new Exception("No language embedded in application");
            }
        }
        internal static async Task<string> ReadCachedLanguage()
        {
            // SaveToCache writes to the same path; null is returned when nothing has been cached
            // yet.
            var filename = System.IO.Path.Combine(CrossFileSystem.CacheFolder, "text.json");

            if (CrossFileSystem.FileExists(filename))
            {
                return await CrossFileSystem.ReadAllStringAsync(filename);
            }

            return null;
        }

        /// <summary>
        /// Initialize thread waiting
        /// </summary>
        public void Init()
        {
            ManualResetEvent ev = new ManualResetEvent(false);
            Exception exc = null;

            // LoadLanguage runs on a pool thread. The event is set in finally, so the wait below
            // ends even when loading throws, and the captured exception is rethrown on the
            // caller's thread.
            Task.Run(async() => { try { await LoadLanguage(); } catch (Exception ex) { exc = ex; }finally { ev.Set(); } });
            ev.WaitOne();
            if (exc != null) throw exc;
        }

        public bool HandleFilter(JToken token)
        {
            // The phone country code list is an array rather than a string, so it is kept out of
            // the string table and read separately into phonePrefixes.
            if (token.Path == "common.phonecountrycodes") return true;
            return false;
        }
        //Buddy json date format
        //{
        //    "buddy": {
        //      "mainbody":"Main body",
        //      "opengarsarobutton":"Open app button",
        //      "startuptitle":"Start up title",
        //      "startupbody":"Start up body",
        //      "onlinetitle":"Online title",
        //      "offlinetitle":"Offline title",
        //      "body":"Body"
        //    }
        //  } 
        public string GetAddOnKeys()
        {
            // Builds {"addons":{"buddy":{...}}} from seven app.buddy keys; absent keys serialize
            // as their "*NA*:" placeholder.
            var addons = new
            {
                addons = new
                {
                    buddy = new
                    {
                        mainbody = Lang.Get("app.buddy.mainbody"),
                        opengarsarobutton = Lang.Get("app.buddy.opengarsarobutton"),
                        startuptitle = Lang.Get("app.buddy.startuptitle"),
                        startupbody = Lang.Get("app.buddy.startupbody"),
                        onlinetitle = Lang.Get("app.buddy.onlinetitle"),
                        offlinetitle = Lang.Get("app.buddy.offlinetitle"),
                        body = Lang.Get("app.buddy.body")
                    }
                }
            };

            return JsonConvert.SerializeObject(addons);
        }
        
        public static event Action LanguageChanged;

        public string RawJsonText
        {
            get { return rawJsonText; }
            private set
            {
                rawJsonText = value;
            }
        }
        
        public void ParseJsonToDict(string completerawlanguagetext)
        {
            JObject json = JsonConvert.DeserializeObject<JObject>(completerawlanguagetext);

            // Leaf tokens are keyed by dotted path, so {"app":{"common":{"yes":"Yes"}}} yields
            // "app.common.yes"; the list is materialized because it is scanned twice.
            var tokens = json.Flatten().ToList();
            // ToDictionary throws on a repeated path and ToObject<string> throws on a leaf that
            // can't become a string; either way the previous table stays in place.
            internaldict = tokens.Where(n => !HandleFilter(n)).ToDictionary(n => n.Path, n => n.ToObject<string>());
            // Null when the document has no phone code list.
            phonePrefixes = tokens.FirstOrDefault(HandleFilter)?.ToObject<List<string>>();

            RawJsonText = completerawlanguagetext;
            // Raised after both the table and the raw text are updated, so handlers read the new
            // language.
            if (LanguageChanged != null) LanguageChanged();
        }
        
        private async Task LoadLanguage()
        {
            string lngjson = null;
            try
            {
                // The cache is read only when the user has chosen a language; otherwise the
                // embedded text is used even if a download was cached.
                if (ConfigKeys.UserAppLanguage!=null)
                {
                    lngjson = await ReadCachedLanguage();
                    if (lngjson != null)
                    {
                        ParseJsonToDict(lngjson);
                    }
                    else
                    {
                        lngjson = await ReadEmbeddedLanguage();
                        ParseJsonToDict(lngjson);
                    }
                }
                else
                {
                    lngjson = await ReadEmbeddedLanguage();
                    ParseJsonToDict(lngjson);
                }
            }
            catch (Exception exc)
            {
                // Any failure reading or parsing the chosen text falls back to the embedded
                // resource; if that also fails, the exception leaves this method.
                lngjson = await ReadEmbeddedLanguage();
                ParseJsonToDict(lngjson);
            }
        }
        public static string Get(string key)
        {
            if (Instance.dict.TryGetValue(key, out string val))
                return val;
            // Example: Get("app.x") for a missing key returns "*NA*:app.x", which keeps the key
            // visible in the UI.
            return $"*NA*:{key}";
        }

        /// <summary>
        /// Returns null rather than a placeholder when the key is missing.
        /// </summary>
        public static string GetIfExists(string key)
        {
            Instance.dict.TryGetValue(key, out string val);

            return val;
        }

        public static void OverrideActivation(string value)
        {
            _activateurl = value;
        }
        public static string ActivateUrl()
        {
            if (!string.IsNullOrEmpty(_activateurl))
                return _activateurl;
            return Get("app.activation.url");
        }

        public static string Yes()
        {
            return Get("app.common.yes");
        }
        public static string No()
        {
            return Get("app.common.no");
        }
        public static string Cancel()
        {
            return Get("app.common.cancel");
        }

        private Dictionary<string, string> dict => internaldict;
    
        private volatile IReadOnlyList<String> phonePrefixes;
        public static IReadOnlyList<String> PhonePrefixes => Instance.phonePrefixes;

        /// <summary>
        /// Sent to the server as the tag of the loaded text; it is "default" when the text has no
        /// md5 entry.
        /// </summary>
        private string MD5
        {
            get
            {
                if (!dict.ContainsKey("md5")) return "default";
                return Lang.Get("md5");
            }
        }

        /// <summary>
        /// Write failures are swallowed and reported as false, which keeps CheckCacheFromServer
        /// from reloading.
        /// </summary>
        private async Task<bool> SaveToCache(string json)
        {
            bool retVal = false;
            try
            {
                await CrossFileSystem.WriteAllStringAsync(System.IO.Path.Combine(CrossFileSystem.CacheFolder, "text.json"), json);
                retVal = true;
            }
            catch
            {
                retVal = false;
                //ignore
            }
            return retVal;
        }

        /// <summary>
        /// Checks if there is new language cache on server
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> CheckCacheFromServer(LanguageItem langitem = null)
        {
            bool retVal = false;

            try
            {
                
                // With no explicit language, the user's choice is used, or an English item when
                // none is set, because the throw is caught just below.
                if (langitem == null)
                {
                    try
                    {
                        langitem = ConfigKeys.UserAppLanguage ?? throw new InvalidOperationException("No language chosen");
                    }
                    catch
                    {
                        langitem = new LanguageItem()
                        {
                            LanguageCode = "en",
                            LanguageFriendlyNameInEnglish ="English",
                            LanguageFriendlyNameLocal = "English"                             
                        };
                    }
                }
                using (HttpClient client = new HttpClient())
                {
                    var md5 = Instance.MD5;

                    if (string.IsNullOrEmpty(Instance.MD5))
                    {
                        md5 = "default";
                    }


                    // The query carries the app version, the current text's md5 and the language
                    // code.
                    string uri = $"{ConfigKeys.LanguageServerAddress}/getlang.ashx?v={ConfigKeys.VersionName}&md5={md5}&c={langitem.LanguageCode}";

                    HttpResponseMessage response = await client.GetAsync(uri);
                    response.EnsureSuccessStatusCode();

                    string completerawlanguagetext = await response.Content.ReadAsStringAsync();

                    // A body of exactly "{}" or one starting with an HTML doctype is not stored;
                    // only a body that is cached successfully triggers a reload.
                    if (completerawlanguagetext != "{}")
                    {
                        if (completerawlanguagetext.StartsWith("<!DOCTYPE html>") == false)
                        {
                            if (await Instance.SaveToCache(completerawlanguagetext) != false)
                            {
                                // The reload goes through LoadLanguage, which reads the cache only
                                // when ConfigKeys.UserAppLanguage is set.
                                await Instance.LoadLanguage();
                                retVal = true;
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
            // True only when new text was cached and reloaded; any network, HTTP status or parse
            // error yields false.
            return retVal;
        }

        /// <summary>
        /// Returns a relative, human readable description of the date
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static string GetPrettyDate(DateTime d)
        {
            // 1.
            // Get time span elapsed since the date.
            TimeSpan s = DateTime.Now.Subtract(d);

            // A date in the future counts as just now.
            if (s.TotalSeconds < 0)
            {
                return Lang.Get("app.culture.justnow");
            }

            // 2.
            // Get total number of seconds elapsed.
            int secDiff = (int)s.TotalSeconds;

            // 3.
            // Handle same-day times.
            if (DateTime.Now.Date.Subtract(d.Date).TotalDays < 1)
            {
                // Thresholds in seconds are: under 2 just now, under 60 seconds, under 120 one
                // minute, under 3600 whole minutes, under 7200 one hour, and under 86400 whole
                // hours. For example, 150 s gives minutes with 2, and 9000 s gives hours with 2.
                if (secDiff < 60)
                {
                    if (secDiff < 2)
                        return Lang.Get("app.culture.justnow");
                    else
                        return string.Format(Lang.Get("app.culture.secondsago"), secDiff); 
                }
                if (secDiff < 120)
                {
                    return Lang.Get("app.culture.oneminuteago");
                }
                if (secDiff < 3600)
                {
                    return string.Format(Lang.Get("app.culture.minutesago"), Math.Floor((double)secDiff / 60));
                }
                if (secDiff < 7200)
                {
                    return Lang.Get("app.culture.onehourago");
                }
                if (secDiff < 86400)
                {
                    return string.Format(Lang.Get("app.culture.hoursago"), Math.Floor((double)secDiff / 3600));
                }
            }
            // Counts calendar days, not elapsed hours, so 23:59 yesterday seen at 00:01 today
            // gives 1.
            return string.Format(Lang.Get("app.culture.daysago"), DateTime.Now.Date.Subtract(d.Date).TotalDays); 
        }

        /// <summary>
        /// NOTE: Internet is needed to load this list.
        /// </summary>
        /// <returns></returns>
        public static async Task<ObservableCollection<LanguageItem>> LoadLanguageItems()
        {
            
            ObservableCollection<LanguageItem> items = new ObservableCollection<LanguageItem>();

            using (HttpClient client = new HttpClient())
            {
                string uri = $"{ConfigKeys.LanguageServerAddress}/{ConfigKeys.VersionName}/languagelist.json";

                // Network and HTTP status errors propagate to the caller, and nothing is cached.
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var json = await response.Content.ReadAsStringAsync();

                JArray arr = JsonConvert.DeserializeObject<JArray>(json);
                // Each element is an object whose first property name is the language code, such
                // as {"en":{"languagefriendlyen":...,"languagefriendly":...,"bcp47list":[...]}};
                // any further properties are ignored.
                foreach (var item in arr)
                {
                    JObject o = (JObject)item;
                    //first item - do not really care about the name
                    String key = "";
                    foreach (var x in o)
                    {
                        key = x.Key;
                        break;
                    }
                    LanguageItem language = new LanguageItem();
                    language.LanguageCode = key;
                    language.LanguageFriendlyNameInEnglish = o[key]["languagefriendlyen"].ToString();
                    language.LanguageFriendlyNameLocal = o[key]["languagefriendly"].ToString();
                    language.Bcp47list = o[key]["bcp47list"].ToObject<string[]>();

                    items.Add(language);
                }
            }
            
            return items;
        }
    }
}
