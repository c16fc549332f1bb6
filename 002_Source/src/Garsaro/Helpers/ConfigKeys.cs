/*
 * Reads and writes the app's persisted settings through the settings store in ConfigKeys.Current,
 * and holds the server-supplied settings dictionary. Most properties map one store key to a typed
 * getter and setter. Server settings arrive through UpdateSettings, which raises SettingChanged
 * for each key that was added or changed. GetSetting reads a server value, coerces its numeric
 * type, and copies it into the store so the value is still there when no server settings are
 * loaded. ConfigKeysInitializer must assign Current before any store-backed property is used.
 */
using Newtonsoft.Json;
using Garsaro.Attributes;
using Garsaro.Helpers;
using Garsaro.Model;
using Xamarin.Forms;
using Garsaro.MobileApp.Shared;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text;
using Xamarin.Forms.Internals;
using Garsaro.Interfaces;
using System.Runtime.CompilerServices;
using garsaro.shared;

namespace Garsaro.Helpers
{
    /// <summary>
    /// Assigns the process-wide settings store once at construction.
    /// </summary>
    public class ConfigKeysInitializer
    {
        /// <summary>
        /// The factory runs here, so the store exists before anything reads ConfigKeys through this
        /// path; most properties below call Current directly and throw a NullReferenceException if
        /// it is still null.
        /// </summary>
        public ConfigKeysInitializer(Func<ISettingsWrapper> getSettings)
        {
            ConfigKeys.Current = getSettings();
        }
    }

    public static class ConfigKeys
    {
        /// <summary>
        /// Backing store for every persisted property and for GetSetting's fallback reads;
        /// GetSetting tolerates null here, the direct getters and setters do not.
        /// </summary>
        public static ISettingsWrapper Current { get; set; }

        public static string GoogleGCMPushProjectKey
        {
            // Until a value is stored, the placeholder default text is returned, not null.
            get { return Current.GetValueOrDefault<string>("GoogleGCMPushProjectKey", "YOUR_GCM_SENDER_ID"); }
            set { Current.AddOrUpdateValue("GoogleGCMPushProjectKey", value); }
        }

        public static bool? KnoxLicenseActivated
        {
            // Nullable, so a null result means no value has been stored, as distinct from an
            // explicit false.
            get { return Current.GetValueOrDefault<bool?>("KnoxLicenseActivated"); }
            set { Current.AddOrUpdateValue("KnoxLicenseActivated", value); }
        }

        public static bool KnoxEnabled
        {
            get
            {
                // Because LockForceShutdown defaults to true, this is true unless the server or
                // store supplies false for that key, even when the other two locks are off.
                return LockForceShutdown || LockUninstall || LockGPS;
            }
        }
        public static bool LockForceShutdown { get { return GetSetting<bool>(ConfigKeys.KnoxLockForceShutdown, true); } }
        public static bool LockUninstall { get { return GetSetting<bool>(ConfigKeys.KnoxLockUninstall, false); } }
        public static bool LockGPS { get { return GetSetting<bool>(ConfigKeys.KnoxLockGPS, false); } }
        /// <summary>
        /// Not part of KnoxEnabled, so enabling only this option leaves KnoxEnabled false.
        /// </summary>
        public static bool DisablePowersave { get { return GetSetting<bool>(ConfigKeys.KnoxLockDisablePowersave, false); } }
        public static iOSGPSAccuracy iOSGPSAccuracy
        {
            // Stored as an int and cast straight to the enum, so any integer is accepted even if
            // the enum does not name it; the default is 1.
            get { return (iOSGPSAccuracy)GetSetting<int>(ConfigKeys.HardwareAppleGpsAccuracy, 1); }
        }

        public static string MobileBag
        {
            // Raw JSON text; CustomerID and DetectorId are parsed from it on first use.
            get { return Current.GetValueOrDefault<string>("mobilebag"); }
            set { Current.AddOrUpdateValue("mobilebag", value); }
        }

        public static LanguageItem UserAppLanguage
        {
            // Stored as JSON text, so reading deserializes a new LanguageItem each time, and
            // assigning serializes the whole object.
            get { return JsonConvert.DeserializeObject<LanguageItem>(Current.GetValueOrDefault<string>("UserAppLanguage", "")); }
            set { Current.AddOrUpdateValue<string>("UserAppLanguage", JsonConvert.SerializeObject(value)); }
        }

        public static bool FirstRun
        {
            get { return Current.GetValueOrDefault<bool>("FirstRun", false); }
            set { Current.AddOrUpdateValue("FirstRun", value); }
        }

        public static bool PostWarnings
        {
            get { return Current.GetValueOrDefault<bool>("PostWarnings", false); }
            set { Current.AddOrUpdateValue("PostWarnings", value); }
        }

        public static bool HuaweiProtectedAppsActivated
        {
            get { return Current.GetValueOrDefault<bool>("HuaweiProtectedAppsActivated", false); }
            set { Current.AddOrUpdateValue("HuaweiProtectedAppsActivated", value); }
        }

        public static bool BackGroundConfigHasRun
        {
            get { return Current.GetValueOrDefault<bool>("BackGroundConfigHasRun", false); }
            set { Current.AddOrUpdateValue("BackGroundConfigHasRun", value); }
        }

        public static string ServerAddress
        {
            get { return Current.GetValueOrDefault<string>("serveraddress"); }
            set { Current.AddOrUpdateValue("serveraddress", value); }
        }

        public static string LanguageServerAddress
        {
            get { return Current.GetValueOrDefault<string>("languageserveraddress", "https://language.example"); }
            set { Current.AddOrUpdateValue("languageserveraddress", value); }
        }

        public static string PushRegistrationID
        {
            get { return Current.GetValueOrDefault<string>("pushregistrationid"); }
            set { Current.AddOrUpdateValue("pushregistrationid", value); }
        }
        public static string PushRegistrationDevice
        {
            // With nothing stored, the platform name reported by ServiceHelperBase.OS is returned.
            get { return Current.GetValueOrDefault<string>("pushregistrationdevice", ServiceHelperBase.OS); }
            set { Current.AddOrUpdateValue("pushregistrationdevice", value); }
        }
        public static DateTime PushRegistrationDate
        {
            // The default is computed on each read, so an unset date always appears to be two
            // months before the current local time.
            get { return Current.GetValueOrDefault<DateTime>("pushregistrationdate", DateTime.Now.AddMonths(-2)); }
            set { Current.AddOrUpdateValue("pushregistrationdate", value); }
        }

        /// <summary>
        /// Server setting key names, passed as ids to GetSetting; they are mutable static fields,
        /// not constants.
        /// </summary>
        public static string BackgroundScanningInterval = "app.background.scanning.interval";
        public static string BackgroundScanningDuration = "app.background.scanning.duration";
        public static string BackgroundScanningLapDuration = "app.background.scanning.lapduration";
        public static string BackgroundUploadThrottle = "app.background.upload.uploadthrottle";
        public static string BackgroundUploadTimeout = "app.background.upload.timeout";
        public static string HardwareAppleGpsAccuracy = "app.hardware.apple.gps.accuracy";


        public static string Debug = "app.debug";
        public static string FindOnMapEnable = "app.findonmap.enable";
        public static string FindAssetEnable = "app.findasset.enable";
        public static string UsersEnable = "app.users.enable";
        public static string LocationsEnable = "app.locations.enable";
        public static string FindNearByEnable = "app.findnearby.enable";
        public static string BrowseImagesEnable = "app.browseimages.enable";
        public static string GateConfigEnable = "app.gateconfiguration.enable";
        public static string QRBarCodeEnable = "app.assets.qrbarcode.enable";
        public static string ManualRegistration = "app.assets.manualregistration.enable";
        public static string ServiceEnable = "app.service.enable";
        public static string ServiceCanEdit = "app.service.canedit";
        public static string FindNearByScanMaxItems = "app.findnearby.scan.maxitems";
        public static string KnoxLockUninstall = "app.hardware.samsung.knox.lock.uninstall";
        public static string KnoxLockGPS = "app.hardware.samsung.knox.lock.gps";
        public static string KnoxLockForceShutdown = "app.hardware.samsung.knox.lock.forceshutdown";
        public static string KnoxLockDisablePowersave = "app.hardware.samsung.knox.lock.powersave";

        public static string SystemGeneralGpsTimeoutFilter = "system.general_gps_timeout_filter";

        /// <summary>
        /// Static field initializers run in textual order, so the key fields above must stay
        /// declared before this map; otherwise their entries would be null keys and type
        /// initialization would fail. The map holds the key strings as they were at initialization.
        /// </summary>
        public static Dictionary<string, string> KeyPropertyMap = new Dictionary<string, string>()
        {
                {BackgroundScanningInterval, "BackgroundScanningInterval" },
                {BackgroundScanningDuration, "BackgroundScanningDuration" },
                {BackgroundScanningLapDuration, "BackgroundScanningLapDuration" },
                {BackgroundUploadTimeout, "BackgroundUploadTimeout" },
                {BackgroundUploadThrottle, "BackgroundUploadThrottle" },
                {HardwareAppleGpsAccuracy, "HardwareAppleGpsAccuracy" },
                {Debug, "Debug" },
                {FindOnMapEnable, "FindOnMapEnable" },
                {FindAssetEnable, "FindAssetEnable" },
                {FindNearByEnable, "FindNearByEnable" },
                {UsersEnable, "UsersEnable" },
                {BrowseImagesEnable, "BrowseImagesEnable" },
                {GateConfigEnable, "GateConfigEnable" },
                {ServiceEnable, "ServiceEnable" },
                {ServiceCanEdit, "ServiceCanEdit" },
                {FindNearByScanMaxItems, "FindNearByScanMaxItems" },
    };

        /// <summary>
        /// Built from the two properties below, which are computed, not fields, so declaration
        /// order does not matter; for example "4.03" and 73 give "4.03.73".
        /// </summary>
        public static string AppFullVersion = string.Format("{0}.{1}", VersionName, VersionCode);
        /// <summary>
        /// Created on first access to LocalState by SettingsWrapper's parameterless constructor,
        /// with thread-safe initialization, and separate from Current.
        /// </summary>
        private static Lazy<SettingsWrapper> _local = new Lazy<SettingsWrapper>(true);
        public static ISettingsWrapper LocalState { get { return _local.Value; } }
        /// <summary>
        /// Each ObjectSettting stores its object as JSON in Current under the given key.
        /// </summary>
        public static ObjectSettting<DetectorReference> GroupReference { get; set; } = new ObjectSettting<DetectorReference>("GroupReference");
        public static ObjectSettting<KnoxLicenseInfo> KnoxLicenseInfo { get; set; } = new ObjectSettting<KnoxLicenseInfo>("KnoxLicenseInfo");
        public static int VersionCode { get { return 73; } }
        public static string VersionName { get { return "4.03"; } }
        /// <summary>
        /// Plain in-memory values; unlike the store-backed properties, they are lost when the
        /// process ends.
        /// </summary>
        public static garsaro.shared.Mobile.AppVersions ServerVersion { get; set; }
        public static string AndroidAddOnVersion { get; set; }

        public static string CountryCode
        {
            get { return Current.GetValueOrDefault<string>("CountryCode"); }
            set { Current.AddOrUpdateValue("CountryCode", value); }
        }

        public static string ReferenceId
        {
            get { return Current.GetValueOrDefault<string>("ReferenceId"); }
            set { Current.AddOrUpdateValue("ReferenceId", value); }
        }

        public static string PhoneNumber
        {
            get { return Current.GetValueOrDefault<string>("PhoneNumber"); }
            set { Current.AddOrUpdateValue("PhoneNumber", value); }
        }

        public static string VerificationCode
        {
            get { return Current.GetValueOrDefault<string>("VerificationCode"); }
            set { Current.AddOrUpdateValue("VerificationCode", value); }
        }

        public static string LatestVerificationErrorMessage
        {
            get { return Current.GetValueOrDefault<string>("LatestVerificationErrorMessage"); }
            set { Current.AddOrUpdateValue("LatestVerificationErrorMessage", value); }
        }

        public static string LastErrorMessage
        {
            get { return Current.GetValueOrDefault<string>("LastErrorMessage"); }
            set { Current.AddOrUpdateValue("LastErrorMessage", value); }
        }

        public static int GeneralGpsTimeout { get { return GetSetting<int>(SystemGeneralGpsTimeoutFilter, 60); } }

        public static bool DebugEnabled { get { return GetSetting<bool>(Debug, false); } }

        public static byte[] NanoBTIdentifier
        {
            get
            {
                // If PhoneNumber is null, non-numeric or out of range for Int64, the parse throws,
                // and Int64.MaxValue is used instead.
                long phone = Int64.MaxValue;
                try
                {
                    phone = Int64.Parse(PhoneNumber);
                }
                catch { }
                // BitConverter writes the eight bytes in the platform's byte order, and the first
                // two of them are then overwritten with fixed values.
                var ret = BitConverter.GetBytes(phone);
                ret[0] = 0x8C;
                ret[1] = 0x02;
                return ret;
            }
        }
        public static long Version { get; set; }

        /// <summary>
        /// Null until the first UpdateSettings call; GetSetting treats null as having no server
        /// values.
        /// </summary>
        public static Dictionary<string, object> Settings { get { return _settings; } }

        /// <summary>
        /// Keys listed here are not written to the store by GetSetting; UpdateSettings removes each
        /// changed key so that its new value is persisted on the next read.
        /// </summary>
        public static List<string> PersistetList = new List<string>();

        static Dictionary<string, object> _settings = null;

        /// <summary>
        /// Replaces the whole server dictionary; a key missing from the new dictionary raises no
        /// event and simply stops being found by GetSetting.
        /// </summary>
        public static void UpdateSettings(Dictionary<string, object> settings)
        {
            var orgSettings = _settings;
            // Swapped before any event fires, so handlers calling GetSetting see the new values.
            _settings = settings;
            // Change detection runs only when there is a subscriber and the new dictionary is not
            // null; passing null clears the settings without notifying anyone.
            if (SettingChanged != null && settings != null)
            {
                List<KeyValuePair<string, object>> changed;
                if (orgSettings != null)
                {
                    // Find keynames that has either been added or value changed
                    changed = _settings.Where(n =>
                    {
                        // Values are compared with object.Equals on boxed values, so a key whose
                        // value changes type counts as changed: a boxed 5L and a boxed int 5 are
                        // not equal. A null on both sides counts as unchanged.
                        if (!orgSettings.ContainsKey(n.Key) ||
                            (
                                ((orgSettings[n.Key] != null && n.Value != null && !n.Value.Equals(orgSettings[n.Key])) ||
                                (orgSettings[n.Key] == null && n.Value != null) ||
                                (orgSettings[n.Key] != null && n.Value == null)
                                )))
                        {
                            return true;
                        }
                        return false;
                    }).ToList();
                }
                else
                {
                    // With no previous dictionary, every key counts as new.
                    changed = settings.ToList();
                }
                foreach (var i in changed)
                {
                    // Unlisting the key comes first, so a handler that reads the setting also
                    // stores the new value.
                    PersistetList.Remove(i.Key);
                    SettingChanged(i.Key);
                }
            }
        }

        /// <summary>
        /// Coerces a server value to T only for long, int, double and float, parsing through
        /// ToString when needed. Values of any other type are returned unchanged, so the cast in
        /// GetSetting throws if they are not already T. A null value gives def, with converted left
        /// false.
        /// </summary>
        private static object CastSettingValue<T>(object v, T def, out bool converted)
        {
            object val = def;
            converted = false;
            if (v != null)
            {
                // A value that is already a T needs no conversion and keeps converted false.
                if (!(v is T))
                {
                    if (typeof(T) == typeof(long))
                    {
                        converted = true;
                        v = long.Parse(v.ToString());
                    }
                    else if (typeof(T) == typeof(int))
                    {
                        converted = true;
                        // A long value is narrowed by a direct cast, not parsed; for example 42L
                        // becomes 42. Other values, such as the string "42", go through int.Parse.
                        if (v is long)
                        {
                            v = (int)((long)v);
                        }
                        else
                        {
                            v = int.Parse(v.ToString());
                        }
                    }
                    else if (typeof(T) == typeof(double))
                    {
                        v = double.Parse(v.ToString());
                        converted = true;
                    }
                    else if (typeof(T) == typeof(float))
                    {
                        converted = true;
                        // A double is narrowed by a cast; anything else is parsed from its text.
                        if (v is double)
                        {
                            v = (float)((double)v);
                        }
                        else
                        {
                            v = float.Parse(v.ToString());
                        }
                    }
                }
                val = v;
            }
            return val;
        }

        /// <summary>
        /// Prefers the server value: it is coerced to T, cached back if converted, and mirrored
        /// into the store. When there is no server value, it falls back to the store, with def as
        /// the default. With persist false, the store is neither written nor read, so an id that is
        /// not present returns def.
        /// </summary>
        public static T GetSetting<T>(string id, T def, bool persist = true)
        {
            T val = def;
            if (_settings != null && _settings.TryGetValue(id, out var v))
            {
                bool converted;
                val = (T)CastSettingValue<T>(v, def, out converted);
                // Writing the coerced value back means later reads find a T and skip the parse.
                if (converted)
                {
                    _settings[id] = val;
                }
                // Store writes are skipped for ids in PersistetList and when Current is null.
                if (persist && !PersistetList.Contains(id))
                {
                    Current?.Set<T>(val, id);
                }
            }
            else
            {
                // Reached when no server settings are loaded or the id is absent.
                if (persist && Current != null)
                {
                    val = Current.Get<T>(def, id);
                }
            }
            return val;
        }
        /// <summary>
        /// Raised by UpdateSettings once per added or changed key, with that key as the argument.
        /// </summary>
        public static event SettingChanged SettingChanged;

        /// <summary>
        /// Raised only through NotifyConfigKeysChanged, never by UpdateSettings.
        /// </summary>
        public static event Action ConfigKeysChanged;
        public static void NotifyConfigKeysChanged()
        {
            ConfigKeysChanged?.Invoke();
        }

        static string _customerid = null;
        public static string CustomerID
        {
            get
            {
                // Parsed once from MobileBag and then cached for the life of the process; while
                // MobileBag is empty, null is returned and parsing is tried again on the next
                // read.
                if (_customerid == null && !string.IsNullOrWhiteSpace(MobileBag))
                {
                    _customerid = JsonConvert.DeserializeObject<MobileBag>(MobileBag).C;
                }
                return _customerid;
            }
        }
        static string _detectorid = null;
        public static string DetectorId
        {
            get
            {
                // Same lazy parse-and-cache as CustomerID, taking a different member of the parsed
                // bag.
                if (_detectorid == null && !string.IsNullOrWhiteSpace(MobileBag))
                {
                    _detectorid = JsonConvert.DeserializeObject<MobileBag>(MobileBag).P;
                }
                return _detectorid;
            }
        }
    }
}
