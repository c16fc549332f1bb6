/*
 * Extension methods for walking tree-shaped data given as a children function: depth-first
 * enumeration, flattening into dotted-key pairs, flattening a JSON object to its leaf tokens, and
 * finding the path to a matching node. Every method except ArrayEquals is a lazy iterator, so the
 * children function runs only as the result is enumerated. ArrayEquals compares two arrays as
 * multisets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
namespace Garsaro.Helpers
{
    public static class Utility
    {
        public static IEnumerable<T> Traverse<T>(this T item, Func<T, IEnumerable<T>> children)
        {
            // The explicit stack gives pre-order depth-first order. Children are pushed in order,
            // so the last one is visited first: A with children B and C yields A, C, then B. A
            // null from children marks a leaf.
            var stack = new Stack<T>();
            stack.Push(item);
            while (stack.Any())
            {
                var next = stack.Pop();
                yield return next;
                var c = children(next);
                if (c != null)
                {
                    foreach (var child in c)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        public static IEnumerable<KeyValuePair<string, T>> Flatten<T>(this T item, Func<T, IEnumerable<KeyValuePair<string, T>>> children, string rootKey)
        {
            // Example: root key "" with a child "a" that has a child "b" gives the keys "", "a"
            // and "a.b", with no leading dot at the top.
            string keyPrefix = string.IsNullOrEmpty(rootKey) ? "" : rootKey + ".";
            var ch = children(item);
            yield return new KeyValuePair<string, T>(rootKey, item);
            if (ch != null)
            {
                foreach (var child in ch)
                {
                    var indchildren = Flatten(child.Value, children, keyPrefix + child.Key);
                    foreach (var indchild in indchildren)
                    {
                        yield return indchild;
                    }
                }
            }
        }

        public static IEnumerable<JToken> Flatten(this JObject obj)
        {
            foreach (var o in obj)
            {
                // Nested objects are descended into but not returned themselves; arrays and scalar
                // values come back whole, and an empty nested object contributes nothing.
                if (o.Value is JObject child)
                {
                    var ochildren = Flatten(child);
                    foreach (var ch in ochildren)
                    {
                        yield return ch;
                    }
                }
                else
                {
                    yield return o.Value;
                }
            }
        }
        /// <summary>
        /// Tries to find a path from <paramref name="item"/> to an item that matches the specified predicate
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <param name="match"></param>
        /// <param name="children"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindPath<T>(this T item, Func<T, bool> match, Func<T, IEnumerable<T>> children)
        {
            // The path includes both ends. For A with children B (which has child D) and C,
            // searching for D gives A, B, D. The first match in child order wins, and no match
            // yields nothing.
            if (match(item))
            {
                yield return item;
                yield break;
            }
            else if (children(item) != null)
            {
                foreach (var child in children(item))
                {
                    var cres = FindPath(child, match, children);
                    // Lazy: the child search runs here and again when it is enumerated below.
                    if (cres.Any())
                    {
                        yield return item;
                        foreach (var e in cres)
                        {
                            yield return e;
                        }
                        yield break;
                    }
                }
            }
        }

        public static bool ArrayEquals<T>(this T[] n1, T[] n2)
        {
            if (n1 == n2) return true;
            if (n1 == null || n2 == null) return false;
            if (n1.Length != n2.Length) return false;
            // Order does not matter: each distinct value in n1 must occur equally often in n2, so
            // [1,2,2] equals [2,1,2] but not [1,1,2].
            return n1.GroupBy(n => n).All(g => n2.Count(n => Equals(n, g.Key)) == g.Count());
        }

    }
     
}
