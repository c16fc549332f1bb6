/*
 * Keeps settings in memory as a string-to-string map that serializes to and from JSON. Each typed
 * AddOrUpdateValue turns its value into an invariant-culture string and writes it through the
 * private indexer. Each GetValueOrDefault parses the string back through
 * InternalGetValueOrDefault. Writing null through the indexer deletes the key rather than storing
 * null. AddOrUpdateValue returns true only when the key was absent before the write.
 * GetSettingsData produces JSON that the string constructor reads back.
 */
using Garsaro.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;


namespace Garsaro.MobileApp.Shared
{
    public class SettingsWrapper : ISettingsWrapper
    {
        /// <summary>
        /// All values are stored as text. A map built from JSON may hold null values, which is why
        /// readers check for null.
        /// </summary>
        Dictionary<string, string> _values;

        /// <summary>
        /// A missing key reads as null. Writing null removes the key, and writing null to a missing
        /// key does nothing.
        /// </summary>
        private string this[string key]
        {
            get
            {
                if (_values.ContainsKey(key))
                    return _values[key];
                return null;
            }
            set
            {
                if (_values.ContainsKey(key))
                {
                    if (value == null)
                        _values.Remove(key);
                    else
                        _values[key] = value;
                }
                else
                {
                    if (value != null)
                        _values.Add(key, value);
                }
            }
        }

        public SettingsWrapper()
        {
            _values = new Dictionary<string, string>();
        }

        public SettingsWrapper(string json)
        {
            // Empty JSON arrays become empty strings so that they fit a string-valued dictionary.
            // For example, {"a":[]} becomes {"a":""}. json must be non-null.
            json = json.Replace(":[]", ":\"\"");
            _values = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            // ret is computed before the write. The first write of "x" returns true, and every
            // later write returns false.
            bool ret = !_values.ContainsKey(key);
            // bool.ToString gives "True" or "False", which Convert.ChangeType parses back when the
            // value is read.
            this[key] = value.ToString();
            return ret;
        }

        public bool AddOrUpdateValue(string key, double value)
        {
            bool ret = !_values.ContainsKey(key);
            // Invariant culture writes "1.5" rather than "1,5" on any device locale. Reading uses
            // the same culture, so the text round-trips.
            this[key] = value.ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        public bool AddOrUpdateValue(string key, Guid value)
        {
            bool ret = !_values.ContainsKey(key);
            // The default Guid format is written, and reads parse it back with Guid.Parse.
            this[key] = value.ToString();
            return ret;
        }

        public bool AddOrUpdateValue(string key, DateTime value)
        {
            bool ret = !_values.ContainsKey(key);
            // Ticks are stored with a negative sign marking UTC. For example, a UTC value of 100
            // ticks is stored as "-100" and read back as DateTime(100, Utc). Local and Unspecified
            // values come back as Unspecified, and so does a zero-tick UTC value.
            this[key] = (value.Kind == DateTimeKind.Utc ? -value.Ticks : value.Ticks).ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        public bool AddOrUpdateValue(string key, float value)
        {
            bool ret = !_values.ContainsKey(key);
            this[key] = value.ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            bool ret = !_values.ContainsKey(key);
            this[key] = value.ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        /// <summary>
        /// A null value removes the key. ret is still true if the key was absent.
        /// </summary>
        public bool AddOrUpdateValue(string key, string value)
        {
            bool ret = !_values.ContainsKey(key);
            this[key] = value;
            return ret;

        }

        public bool AddOrUpdateValue(string key, long value)
        {
            bool ret = !_values.ContainsKey(key);
            this[key] = value.ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        public bool AddOrUpdateValue(string key, decimal value)
        {
            bool ret = !_values.ContainsKey(key);
            this[key] = value.ToString(CultureInfo.InvariantCulture);
            return ret;
        }

        public string GetSettingsData()
        {
            return JsonConvert.SerializeObject(_values);
        }

        /// <summary>
        /// A missing key or a null stored value returns defaultValue. Text that fails to parse
        /// makes Convert.ChangeType or Guid.Parse throw rather than fall back.
        /// </summary>
        private T InternalGetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            T retVal = defaultValue;

            if (_values.ContainsKey(key))
            {
                if (_values[key] != null)
                {
                    if (typeof(T) == typeof(DateTime))
                    {
                        // A negative number carries the UTC marker written by
                        // AddOrUpdateValue(DateTime).
                        long l = (long)Convert.ChangeType(_values[key], typeof(long), CultureInfo.InvariantCulture);
                        object o;
                        if (l >= 0)
                            o = new DateTime(l);
                        else
                            o = new DateTime(-l, DateTimeKind.Utc);
                        retVal = (T)o;
                    }
                    else if (typeof(T) == typeof(Guid))
                        retVal = (T)(object)Guid.Parse(_values[key]);
                    else
                        retVal = (T)Convert.ChangeType(_values[key], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            return retVal;
        }

        public decimal GetValueOrDefault(string key, decimal defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public Guid GetValueOrDefault(string key, Guid defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public float GetValueOrDefault(string key, float defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public long GetValueOrDefault(string key, long defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        public double GetValueOrDefault(string key, double defaultValue)
        {
            return InternalGetValueOrDefault(key, defaultValue);
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void Remove(string key)
        {
            if (_values.ContainsKey(key))
                _values.Remove(key);
        }
    }
}
