/*
 * Presents a typed Dictionary<string, T> through IDictionary<string, JToken>, converting values on
 * every access instead of storing tokens. Writes turn tokens into T with ToObject, and reads turn
 * T back into tokens with FromObject. Each get therefore returns a new token, and edits to it do
 * not reach the stored value. A default T is reported as a null token, and a null token is stored
 * as default T.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace garsaro.shared.Tools
{
    public class JsonDictionary<T> : IDictionary<string, JToken>
    {
        /// <summary>
        /// Backing store for all members; JsonIgnore keeps it from being serialized as its own
        /// property.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, T> Values;

        public JsonDictionary(Dictionary<string, T> dic) => Values = dic;

        public JsonDictionary() => Values = new Dictionary<string, T>();


        public ICollection<string> Keys {
            get { return Values.Keys; }
        }

        /// <summary>
        /// Builds a new converted list on each call, so the result is a snapshot.
        /// </summary>
        ICollection<JToken> IDictionary<string, JToken>.Values {
            get { return Values.Values.Select(n => ToJToken(n)).ToList(); }
        }

        public int Count {
            get { return Values.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public JToken this[string key]
        {
            get { return ToJToken(Values[key]); }
            set { Values[key] = ToT(value); }
        }

        public bool ContainsKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public void Add(string key, JToken value) {
            Values.Add(key, ToT(value));
        }

        public bool Remove(string key)
        {
            return Values.Remove(key);
        }

        public bool TryGetValue(string key, out JToken value)
        {
            T v;
            var result = Values.TryGetValue(key, out v);
            // A missing key leaves v at default, so value comes back null together with false.
            value = ToJToken(v);
            return result;
        }

        public void Add(KeyValuePair<string, JToken> item)
        {
            ((ICollection<KeyValuePair<string, T>>)Values).Add(KVT(item));
        }

        public void Clear()
        {
            Values.Clear();
        }

        public bool Contains(KeyValuePair<string, JToken> item)
        {
            // Converts the token to T, then looks for an equal key-value pair among the stored
            // entries.
            return Values.Contains(KVT(item));
        }

        public void CopyTo(KeyValuePair<string, JToken>[] array, int arrayIndex)
        {
            Values.Select(n => KVJToken(n)).ToArray().CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, JToken> item)
        {
            return ((ICollection<KeyValuePair<string, T>>)Values).Remove(KVT(item));
        }

        public IEnumerator<KeyValuePair<string, JToken>> GetEnumerator()
        {
            foreach (var kv in Values)
                yield return KVJToken(kv);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var kv in Values)
                yield return KVJToken(kv);
        }

        T ToT(JToken t) => (t==null) ? default(T) : t.ToObject<T>();
        KeyValuePair<string, T> KVT(KeyValuePair<string, JToken> kv) => new KeyValuePair<string, T>(kv.Key, ToT(kv.Value));

        /// <summary>
        /// For value types a zero-like value, such as 0 for int, maps to null; ToT turns null back
        /// into 0, so the round trip still holds.
        /// </summary>
        JToken ToJToken(T o) => (o == null || o.Equals(default(T))) ? null : JToken.FromObject(o);
        KeyValuePair<string, JToken> KVJToken(KeyValuePair<string, T> kv) => new KeyValuePair<string, JToken>(kv.Key, ToJToken(kv.Value));
    }
}
