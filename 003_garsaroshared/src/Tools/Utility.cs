/*
 * Extension helpers that walk trees through a children function, flatten keyed trees and JSON
 * objects, find the path to a matching node, and build sequences from single items. They are lazy
 * iterators, so callbacks run only as the result is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garsaro.shared.System;

#nullable enable

namespace garsaro.shared.Tools
{
	public static class Utility
	{
		#region tree

		/// <summary>
		/// Depth-first with an explicit stack, so deep trees don't recurse. Children are pushed in
		/// order and popped in reverse: a root with children A and B yields root, B, then A.
		/// </summary>
		public static IEnumerable<T?> Traverse<T>(this T item, Func<T, IEnumerable<T?>?> children)
		{
			var stack = new Stack<T>();
			stack.Push(item);

			while (stack.Any())
			{
				var next = stack.Pop();
				yield return next;

				var cs = children(next);
				if (cs != null)
				{
					foreach (var child in cs)
					{
						stack.Push(child);
					}
				}
			}
		}

		public class Node<T>
		{
			public T? Data;
			public T? Parent;
			public int Level;
		}

		/// <summary>
		/// Pre-order recursion that calls children(item) twice per node, so it must return the same
		/// sequence both times. Parent is the enclosing node's data.
		/// </summary>
		private static IEnumerable<Node<T?>> TraverseWithParent<T>(this T? item,
			Func<T?, IEnumerable<T?>?> children, int curLevel,T? parent)
		{
			yield return new Node<T?>()
			{
				Data = item,
				Parent = parent,
				Level = curLevel
			};
			if (children(item) != null)
			{
				foreach (var child in children(item)!)
				{
					foreach (var k in child.TraverseWithParent(children,  curLevel + 1,item))
					{
						yield return k;
					}
				}
			}
		}

		public static IEnumerable<Node<T?>> TraverseWithParent<T>(this T? item, Func<T?, IEnumerable<T?>?> children)
		{
			// The root gets level 0 and a default parent.
			return TraverseWithParent(item, children, 0, default(T));
		}

		/// <summary>
		/// Starts from a list of roots at curLevel; a null list, such as a null children result,
		/// ends that branch.
		/// </summary>
		private static IEnumerable<Node<T>> TraverseListWithParent<T>(this IEnumerable<T>? list, Func<T, IEnumerable<T>?> children, int curLevel, T? parent) where T : notnull
		{
			if (list != null)
			{
				foreach (var c in list)
				{
					yield return new Node<T>()
					{
						Data = c,
						Level = curLevel,
						Parent = parent,
					};
					foreach (var t in children(c).TraverseListWithParent(children, curLevel + 1, c))
					{
						yield return t;
					}
				}
			}
		}

		public static IEnumerable<Node<T>> TraverseListWithParent<T>(this IEnumerable<T>? list, Func<T, IEnumerable<T>?> children) where T : notnull
		{
			return TraverseListWithParent(list, children, 0, default(T));
		}
	
		/// <summary>
		/// Null arguments are skipped; the returned sequence itself is never null.
		/// </summary>
		public static IEnumerable<T?>? MakeList<T>(params T?[] parms)
		{
			foreach (var p in parms)
				if (p != null)
					yield return p;
		}


		/// <summary>
		/// Keys become dotted paths: root key "a" with child key "b" gives "a.b". With an empty or
		/// null root key, children keep their own keys, and the root pair carries rootKey as given.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, T>> Flatten<T>(this T item, Func<T, IEnumerable<KeyValuePair<string, T>>?> children, string? rootKey)
		{
			string keyPrefix = !String.IsNullOrEmpty(rootKey) ? rootKey + "." : "";

			var ch = children(item);
			yield return new KeyValuePair<string, T>(rootKey!, item);

			if (ch != null)
			{
				foreach (var c in ch)
				{
					var res = c.Value.Flatten(children, keyPrefix + c.Key);
					foreach (var i in res)
						yield return i;
				}
			}
		}


		/// <summary>
		/// Returns only non-object values. Nested objects are descended into but not returned, and
		/// arrays come back as single tokens.
		/// </summary>
		public static IEnumerable<JToken> Flatten(this JObject obj)
		{
			foreach (var j in obj)
			{
				if(j.Value is JObject jj)
				{
					foreach (var jtoken in jj.Flatten())
					{
						yield return jtoken;
					}
					continue;
				}
				yield return j.Value;
			}
		}

		/// <summary>
		/// Yields the nodes from item down to the first match in depth-first order, or nothing. Any
		/// and the loop both enumerate cres, so callbacks can run more than once on that subtree.
		/// </summary>
		public static IEnumerable<T>? FindPath<T>(this T item, Func<T, bool> match, Func<T, IEnumerable<T>?> children)
		{
			if (match(item))
			{
				yield return item;
				yield break;
			}

			if (children(item) != null)
			{
				foreach (var c in children(item)!)
				{
					IEnumerable<T>? cres = c.FindPath(match, children);
					if (cres != null && cres.Any())
					{
						yield return item;
						foreach (var res in cres)
							yield return res;
						yield break;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// 1.Enumerate(2, 3) yields 1, 2, 3.
		/// </summary>
		public static IEnumerable<T> Enumerate<T>(this T first, params T[] parms)
		{
			yield return first;
			foreach (T p in parms)
				yield return p;
		}

		/// <summary>
		/// A null parms yields only first.
		/// </summary>
		public static IEnumerable<T> Enumerate<T>(this T first, IEnumerable<T>? parms)
		{
			yield return first;
			if (parms != null)
			{
				foreach (var p in parms)
					yield return p;
			}
		}
	}
}
