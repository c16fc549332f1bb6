using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.Tools
{
    /// Helper class to convert List<BASE> to List<IF> where IF is an interface of BASE
    public class ListCast<BASE, IF> : IReadOnlyList<IF> where BASE : IF
    {
        /// List to cast to a list of interfaces.
        public List<BASE> List { get; set; }

        public IF this[int index] => (IF)(object)List[index];

        public int Count => List.Count;

        public IEnumerator<IF> GetEnumerator() => List?.Select(n => (IF)(object)n)?.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => List?.Select(n => (IF)(object)n)?.GetEnumerator();
    }

    /// Helper class to show Dictionary<K, V> as IReadOnlyDictionary<K, IV> where IV is an interface of V
    public class DictionaryCast<K, V, IV> : IReadOnlyDictionary<K, IV> where V : IV
    {
        /// Dictionary to cast to a dictionary of interfaces.
        public Dictionary<K, V> Dictionary { get; set; }

        public IV this[K key] => Dictionary[key];

        public IEnumerable<K> Keys => Dictionary.Keys;

        public IEnumerable<IV> Values => Dictionary.Values.Select(n => (IV)n);

        public int Count => Dictionary.Count;

        public bool ContainsKey(K key) => Dictionary.ContainsKey(key);

        public bool TryGetValue(K key, out IV value)
        {
            var found = Dictionary.TryGetValue(key, out V v);
            value = v;
            return found;
        }

        public IEnumerator<KeyValuePair<K, IV>> GetEnumerator() => Dictionary?.Select(n => new KeyValuePair<K, IV>(n.Key, n.Value))?.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
