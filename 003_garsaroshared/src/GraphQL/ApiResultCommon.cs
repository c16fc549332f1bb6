/*
 * Defines the envelope types the API returns, and builds MongoDB aggregation stages as JSON-like
 * strings for sorting and paging. ResultAggregation yields the stages from SortAggregation first,
 * then the stages from ApiResultAggregation. The result is one document that holds the total count
 * and one page of results. SetResult lets a caller fill the typed Result through the untyped base
 * class.
 */
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using garsaro.server.ServerExceptions;

namespace garsaro.shared.GraphQL
{
	/// <summary>
	/// Base class for all API results
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(DefaultNamingStrategy))]
	public class ApiResult
	{
		public int GroupVersion { get; set; }
		public ExceptionTransport[] Errors { get; set; }
		[JsonIgnore]
		public string CacheMD5 { get; set; }

		public static IEnumerable<string> ResultAggregation(int? limit, int? page, IEnumerable<SortKey> keys, string sortPrefix = null)
		{
			foreach (var s in SortAggregation(keys, sortPrefix))
				yield return s;
			foreach (var ra in ApiResultAggregation(page, limit))
				yield return ra;
		}

		public static IEnumerable<string> SortAggregation(IEnumerable<SortKey> keys, string sortPrefix = null)
		{
			// create aggregation for alpha sort
			StringBuilder alphaSort = null;
			StringBuilder sort = null;

			// A prefix addresses fields inside a nested document: prefix "item" with field "name"
			// gives "item.name". A null prefix adds nothing.
			sortPrefix = sortPrefix != null ? sortPrefix+"." : "";

			// The method is an iterator, so this check runs on enumeration; null keys yield no
			// stage at all.
			if (keys == null)
				yield break;

			foreach (var k in keys)
			{
				if (sort == null)
				{
					sort = new StringBuilder();
					sort.Append("{ $sort: {");
				}
				else
				{
					sort.Append(",");
				}

				// An alpha-sorted key adds an upper-cased copy named "a" plus the field, and the
				// sort uses that copy so case is ignored. Example: field "name", descending,
				// prefix "item" adds "aname": { $toUpper: "$item.name" } and sorts on "aname": -1.
				if (k.AlphaSort)
				{
					if (alphaSort == null)
					{
						alphaSort = new StringBuilder();
						alphaSort.Append("{ $addFields: {");
					}
					else
					{
						alphaSort.Append(",");
					}
					// JsonConvert.ToString quotes and escapes the name, so it is a valid string
					// literal in the stage.
					alphaSort.Append(JsonConvert.ToString("a" + k.Field));
					alphaSort.Append(": { $toUpper: ");
					alphaSort.Append(JsonConvert.ToString("$" + sortPrefix + k.Field));
					alphaSort.Append("}");

					sort.Append(JsonConvert.ToString("a" + k.Field));
					sort.Append(": ");
					// A null IsDescending counts as ascending.
					sort.Append(k.IsDescending ?? false ? "-1" : "1");
				}
				else
				{
					sort.Append(JsonConvert.ToString(sortPrefix + k.Field));
					sort.Append(": ");
					sort.Append(k.IsDescending ?? false ? "-1" : "1");
				}

			}

			// $addFields is yielded before $sort because the sort reads the fields it adds.
			if (alphaSort != null)
			{
				alphaSort.Append("}}");
				yield return alphaSort.ToString();
			}

			if (sort != null)
			{
				sort.Append("}}");
				yield return sort.ToString();
			}
		}

		public static IEnumerable<string> ApiResultAggregation(int? page, int? limit)
		{
			// Pages start at 1, and null means the first page. Because this is an iterator, the
			// throw happens when enumeration starts, not at the call.
			if (page.HasValue && page <= 0)
				throw new Exception("Page should always be >0");

			// Collapses all documents into one with the count in total and the documents in
			// results, so the total is counted before slicing.
			yield return @"
                {
                  $group: {
                    _id: null,
                    total: {
                      $sum: 1
                    },
                    results: {
                      $push: '$$ROOT'
                    }
                  }
                }";

			// Without a limit, every result is kept and page has no effect. Example: page 3, limit
			// 20 gives $slice: ["$results", 40, 20].
			if (limit != null)
			{
				yield return string.Format(@"
                    {{
                      $project: {{
                        total: 1,
                        results: {{
                          $slice: [""$results"", {0}, {1}]
                        }}
                      }}
                    }}", ((page ?? 1) - 1) * limit, limit);
			}
		}

		/// <summary>
		/// Does nothing here; the typed subclasses override it to store the value.
		/// </summary>
		public virtual void SetResult(object result)
		{
		}
	}

	/// <summary>
	/// Typed API result
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ApiResult<T> : ApiResult
	{
		public T Result { get; set; }

		public override void SetResult(object result)
		{
			// The cast throws when result is not a T.
			Result = (T)result;
		}
	}

	/// <summary>
	/// Typed API result with log items
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ApiResultLog<T> : ApiResult
	{
		public T Result { get; set; }
		public override void SetResult(object result)
		{
			Result = (T)result;
		}

		public string Log { get; set; }
	}


	public class ApiResultList<T> : ApiResult
	{
		public int Total { get; set; }
		public List<T> Result { get; set; }
	}


	public class ApiResultListWithVersion<T> : ApiResultList<T>
	{
		public int Version { get; set; }
	}

	/// <summary>
	/// Defines a sort key
	/// </summary>
	public class SortKey
	{
		public string Field { get; set; }

		public bool? IsDescending { get; set; }

		/// <summary>
		/// Not read from or written to JSON, so only server code can ask for case-insensitive
		/// sorting.
		/// </summary>
		[JsonIgnore]
		public bool AlphaSort { get; set; }

		/// <summary>
		/// Gives one ascending key with no alpha sort.
		/// </summary>
		public static IEnumerable<SortKey> DefaultSort(string key)
		{
			yield return new SortKey() { Field = key };

		}
	}
}
