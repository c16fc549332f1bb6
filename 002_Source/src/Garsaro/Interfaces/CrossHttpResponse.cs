/*
 * Holds an HTTP response body together with its headers, and exposes the headers as a read-only
 * map from each name to all of its values. The constructor copies the incoming header pairs into a
 * case-insensitive dictionary and merges repeated names into one array, keeping arrival order.
 * Every read member then delegates to that dictionary. ContentType reads the first Content-Type
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garsaro.Interfaces
{
    public class CrossHttpResponse : IReadOnlyDictionary<string, string[]>
    {
        Dictionary<string, string[]> _headers;

        public byte[] Data { get; private set; }
        public string ContentType
        {
            get
            {
                // When the header is absent the indexer returns null, and the null-conditional
                // operator skips FirstOrDefault, so the result is null.
                return this["Content-Type"]?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Unlike Dictionary's own indexer, a missing key yields null instead of throwing
        /// KeyNotFoundException.
        /// </summary>
        public string[] this[string key]
        {
            get
            {
                string[] res = null;
                _headers.TryGetValue(key, out res);
                return res;
            }
        }

        public int Count
        {
            get
            {
                return _headers.Count;
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                return _headers.Keys;
            }
        }

        public IEnumerable<string[]> Values
        {
            get
            {
                return _headers.Values;
            }
        }

        public bool ContainsKey(string key)
        {
            return _headers.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        public bool TryGetValue(string key, out string[] value)
        {
            return _headers.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _headers.GetEnumerator();
        }

        /// <summary>
        /// headers and each header's Value must be non-null, because the loop enumerates headers
        /// and calls ToArray or AddRange on each Value.
        /// </summary>
        public CrossHttpResponse(byte[] data, IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            Data = data;
            // OrdinalIgnoreCase puts "content-type" and "Content-Type" in one entry, so
            // ContentType finds the header whatever casing the server used.
            _headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

            foreach (var header in headers)
            {
                string[] arr;
                if (!_headers.TryGetValue(header.Key, out arr))
                {
                    _headers.Add(header.Key, header.Value.ToArray());
                }
                else
                {
                    // Arrays have a fixed size, so a repeated name is merged through a list. For
                    // example, Set-Cookie ["a"] followed by Set-Cookie ["b"] becomes ["a","b"].
                    var list = new List<string>(arr);
                    list.AddRange(header.Value);
                    _headers[header.Key] = list.ToArray();
                }
            }
        }
    }
}
