using System;
using System.Collections.Generic;
using System.Linq;
using garsaro.shared.GraphQL;
using garsaro.shared.Tools;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S1_TreeHelpers
    {
        class N
        {
            public string Name;
            public List<N> Kids = new List<N>();
            public N(string name, params N[] kids) { Name = name; Kids.AddRange(kids); }
        }

        static N Tree() => new N("root", new N("a", new N("a1"), new N("a2")), new N("b"));

        [Fact]
        public void S1_TraverseVisitsEveryNodeDepthFirst()
        {
            var names = Tree().Traverse(n => n.Kids).Select(n => n.Name).ToList();
            Assert.Equal(new[] { "root", "b", "a", "a2", "a1" }, names);
        }

        [Fact]
        public void S1_TraverseWithParentGivesParentAndLevel()
        {
            var nodes = Tree().TraverseWithParent(n => n.Kids).ToList();
            var a2 = nodes.Single(n => n.Data.Name == "a2");
            Assert.Equal("a", a2.Parent.Name);
            Assert.Equal(2, a2.Level);
            Assert.Null(nodes[0].Parent);

            var listNodes = Tree().Kids.TraverseListWithParent(n => n.Kids).ToList();
            Assert.Equal(new[] { "a", "a1", "a2", "b" }, listNodes.Select(n => n.Data.Name));
            Assert.Equal(new[] { 0, 1, 1, 0 }, listNodes.Select(n => n.Level));
            Assert.Equal("a", listNodes[1].Parent.Name);
        }

        [Fact]
        public void S1_FindPathLeadsFromRootToMatchOrIsEmpty()
        {
            var path = Tree().FindPath(n => n.Name == "a2", n => n.Kids).Select(n => n.Name);
            Assert.Equal(new[] { "root", "a", "a2" }, path);
            Assert.Empty(Tree().FindPath(n => n.Name == "zz", n => n.Kids));
        }

        [Fact]
        public void S1_FlattenTreeAndJObjectUseDottedKeys()
        {
            var tree = new Dictionary<string, object> { { "x", new Dictionary<string, object> { { "y", 1 } } } };
            var flat = ((object)tree).Flatten(o => (o as Dictionary<string, object>)?.Select(kv => kv), "r").Select(kv => kv.Key).ToList();
            Assert.Equal(new[] { "r", "r.x", "r.x.y" }, flat);

            var j = JObject.Parse("{ a: { b: 1, c: { d: 'x' } }, e: true }");
            Assert.Equal(new[] { "a.b", "a.c.d", "e" }, j.Flatten().Select(t => t.Path));
        }

        [Fact]
        public void S1_EnumerateAndMakeList()
        {
            Assert.Equal(new[] { 1, 2, 3 }, 1.Enumerate(2, 3));
            Assert.Equal(new[] { 1 }, 1.Enumerate((IEnumerable<int>)null));
            Assert.Equal(new[] { "a", "c" }, Utility.MakeList("a", null, "c"));
        }
    }

    public class S4_PagingAndSorting
    {
        [Fact]
        public void S4_ResultAggregationSortsThenPages()
        {
            var keys = new[] { new SortKey { Field = "Name", AlphaSort = true }, new SortKey { Field = "Date", IsDescending = true } };
            var stages = ApiResult.ResultAggregation(10, 3, keys, "doc").ToList();
            Assert.Equal(4, stages.Count);
            Assert.Equal("{ $addFields: {\"aName\": { $toUpper: \"$doc.Name\"}}}", stages[0]);
            Assert.Equal("{ $sort: {\"aName\": 1,\"doc.Date\": -1}}", stages[1]);
            Assert.Contains("$group", stages[2]);
            Assert.Contains("$slice: [\"$results\", 20, 10]", stages[3]);
        }

        [Fact]
        public void S4_NoKeysNoLimitAndBadPage()
        {
            Assert.Empty(ApiResult.SortAggregation(null));
            Assert.Equal("{ $sort: {\"F\": 1}}", ApiResult.SortAggregation(SortKey.DefaultSort("F")).Single());
            Assert.Single(ApiResult.ApiResultAggregation(null, null));
            Assert.Contains("$slice: [\"$results\", 0, 10]", ApiResult.ApiResultAggregation(null, 10).Last());
            Assert.Throws<Exception>(() => ApiResult.ApiResultAggregation(0, 10).ToList());
        }

        [Fact]
        public void S4_SetResultTypesTheResult()
        {
            ApiResult r = new ApiResult<List<int>>();
            r.SetResult(new List<int> { 4 });
            Assert.Equal(4, ((ApiResult<List<int>>)r).Result[0]);
            Assert.Throws<InvalidCastException>(() => r.SetResult("x"));
        }
    }
}
