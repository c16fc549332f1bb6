/*
 * Exposes a flat dictionary of dotted keys as a dynamic object, so a member chain such as
 * obj.app.common.yes is resolved one segment at a time against the same shared dictionary.
 * Constructors fill that dictionary from a JSON object's leaf paths or from key/value pairs, or
 * take an existing dictionary as it is. A missing segment yields a child view with a longer key
 * prefix instead of failing. Invoking a view with one string argument returns that argument. With
 * the useDefault flag, found values are wrapped in DynamicValue, so the same call form returns the
 * stored value.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Garsaro.Helpers
{
    public class DynamicDictionary<T> : DynamicObject
    {
        /// <summary>
        /// When true, found values are wrapped in DynamicValue so they answer a call the way a
        /// missing path does; it is set only through constructors and is passed on to child views.
        /// </summary>
        private bool _usedefault;

        /// <summary>
        /// Property may be used for debugging - not intended to like this
        /// </summary>
        public Dictionary<string, T> Nodes { get; private set; }

        /// <summary>
        /// Dotted path of the segments walked so far; it is empty at the root, so the first segment
        /// is used as the key without a leading dot.
        /// </summary>
        private string keyprefix = "";

        public DynamicDictionary()
        {
            Nodes = new Dictionary<string, T>();
        }

        public DynamicDictionary(bool useDefault)
        {
            _usedefault = useDefault;
            Nodes = new Dictionary<string, T>();
        }

        public DynamicDictionary(JObject obj, Func<JToken, bool> filter = null)
        {
            Nodes = new Dictionary<string, T>();
            // Leaf tokens are keyed by their JSON path, so {"a":{"b":1}} gives the key "a.b";
            // ToObject<T> throws if a leaf can't be converted to T.
            foreach (var item in obj.Flatten())
            {
                // Tokens the filter accepts are left out, so the filter names what to exclude.
                if ((filter == null) || (filter(item)==false))
                    Nodes.Add(item.Path, item.ToObject<T>());
            }
        }
        public DynamicDictionary(JObject obj, bool useDefault)
        {
            _usedefault = useDefault;
            Nodes = new Dictionary<string, T>();
            foreach (var item in obj.Flatten())
            {
                Nodes.Add(item.Path, item.ToObject<T>());
            }
        }
        public DynamicDictionary(IEnumerable<KeyValuePair<string, T>> nodes)
        {
            Nodes = new Dictionary<string, T>();
            foreach (var item in nodes)
            {
                Nodes.Add(item.Key, item.Value);
            }
        }
        public DynamicDictionary(IEnumerable<KeyValuePair<string, T>> nodes, bool useDefault)
        {
            _usedefault = useDefault;
            Nodes = new Dictionary<string, T>();
            foreach (var item in nodes)
            {
                Nodes.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// The given dictionary is shared, not copied, so later changes to it show through this
        /// object.
        /// </summary>
        public DynamicDictionary(Dictionary<string, T> nodes)
        {
            Nodes = nodes;
        }

        private DynamicDictionary(Dictionary<string, T> nodes, string prefix)
        {
            keyprefix = prefix;
            Nodes = nodes;
        }
        public DynamicDictionary(Dictionary<string, T> nodes, bool useDefault)
        {
            _usedefault = useDefault;
            Nodes = nodes;
        }

        /// <summary>
        /// Child views are built here by TryGetMember; they share the parent's dictionary and flag.
        /// </summary>
        private DynamicDictionary(Dictionary<string, T> nodes, string prefix,bool useDefault)
        {
            _usedefault = useDefault;
            keyprefix = prefix;
            Nodes = nodes;
        }

        /// <summary>
        /// Returns every full key of the shared dictionary, whatever this view's prefix is.
        /// </summary>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return Nodes.Keys;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Example: at prefix "app", the member common gives the key "app.common".
            var key = keyprefix == "" ? binder.Name : keyprefix + "." + binder.Name;

            if (Nodes.TryGetValue(key, out T value))
            {
                if (_usedefault)
                {
                    result = new DynamicValue<T>(value);
                }
                else
                {
                    result = value;
                }
            }
            else
            {
                // With no exact key, a deeper view is returned instead of a failure, so
                // obj.app.common.yes walks "app" and "app.common", then finds "app.common.yes".
                result = new DynamicDictionary<T>(Nodes, key, _usedefault);
            }

            // Always true, so no member access on this object fails at bind time.
            return true;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            if (binder.Type == typeof(string))
            {
                // A path that never reached a value converts to this placeholder string.
                result = "*NA*";
                return true;
            }

            return base.TryConvert(binder, out result);
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            if (args.Length == 1)
            {
                // A single null or string argument is returned unchanged and acts as the fallback
                // for a missing path; for example, obj.x.y("none") gives "none" when "x.y" is
                // absent.
                if (args[0] == null || args[0] is string)
                {
                    result = args[0];
                    return true;
                }
            }
            return base.TryInvoke(binder, args, out result);
        }
    }
}
