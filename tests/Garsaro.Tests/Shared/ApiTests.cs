using System.IO;
using System.Linq;
using System.Text;
using garsaro.shared.GraphQL.Tools;
using garsaro.shared.Model.Attributes;
using garsaro.shared.System;
using garsaro.shared.Tools;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garsaro.Tests.Shared
{
    [ApiAccess(ApiTypes.Frontend)]
    public class ApiThing
    {
        [ApiAccess(ApiTypes.Mobile)]
        public string ForMobile { get; set; }
        [ApiAccess(ApiTypes.Admin)]
        public string ForAdmin { get; set; }
        public string Never { get; set; }
    }

    public class S5_ApiAccess
    {
        [Fact]
        public void S5_PropertiesAndClassesByApiType()
        {
            var thing = new ApiThing();
            Assert.Equal(new[] { "ForMobile" }, thing.GetApiProperties(ApiType.Mobile).Select(p => p.Name));
            // Debug is part of both Mobile (5) and Admin (9)
            Assert.Equal(new[] { "ForMobile", "ForAdmin" }, ApiAccessAttribute.GetProperties(typeof(ApiThing), ApiType.Debug).Select(p => p.Name));
            Assert.True(thing.IsApiSupported(ApiType.Frontend));
            Assert.False(ApiAccessAttribute.IsSupported(typeof(ApiThing), ApiType.External));
            Assert.False(ApiAccessAttribute.IsSupported(typeof(S5_ApiAccess), ApiType.Debug));
        }

        [Fact]
        public void S5_ApiTypeExtension()
        {
            Assert.Equal(ApiTypes.AdminNoDebug, ApiType.Admin.AsApiTypes());
            Assert.True(ApiTypes.Admin.SupportsApi(ApiType.Debug));
            Assert.True(ApiTypes.All.SupportsApi(ApiType.External));
            Assert.False(ApiTypes.Internal.SupportsApi(ApiType.External));
            Assert.Equal(7, ApiTypeExtension.ApiTypeList().Distinct().Count());
        }
    }

    public class S6_TypeBinding
    {
        [Fact]
        public void S6_BindsNamesIntoTheModelNamespace()
        {
            var binder = new CustomBinder(typeof(ApiThing));
            binder.BindToName(typeof(ApiThing), out var asm, out var name);
            Assert.Equal("Garsaro.Tests", asm);
            Assert.Equal("Garsaro.Tests.Shared.ApiThing", name);
            Assert.Equal(typeof(ApiThing), binder.BindToType(null, "QApiThing"));
            Assert.Equal(typeof(ApiThing), binder.BindToType(null, "ApiThing"));
            Assert.Null(new CustomBinder(typeof(ApiThing).Assembly, "Other").BindToType(null, "ApiThing"));
        }
    }

    public class S7_GraphQLJson
    {
        public class Item
        {
            public ObjectId Id { get; set; }
            public string DisplayName { get; set; }
            public string Missing { get; set; }
            public Item Child { get; set; }
        }

        [Fact]
        public void S7_ToGraphQLJsonLowerCamelCaseObjectIdAsString()
        {
            var id = ObjectId.GenerateNewId();
            var json = new Item { Id = id, DisplayName = "Tag", Child = new Item { DisplayName = "c" } }.ToGraphQLJson();
            Assert.Equal("{id:\"" + id + "\",displayName:\"Tag\",child:{id:\"000000000000000000000000\",displayName:\"c\"}}", json);
        }

        [Fact]
        public void S7_TypeNamesSwapAndApplyLevel()
        {
            var j = JObject.Parse("{ '$type': 'Gate', inner: { someValue: 1, __typename: 'X' } }");
            Assert.Equal("{__typename:\"Gate\",inner:{someValue:1,__typename:\"X\"}}", j.ToGraphQLJson());
            Assert.Equal("{$type:\"Gate\",Inner:{SomeValue:1,$type:\"X\"}}", j.FromGraphQLJson());
            Assert.Equal("{$type:\"Gate\",inner:{SomeValue:1,$type:\"X\"}}", j.FromGraphQLJson(1));

            var ms = new MemoryStream();
            JObject.Parse("{ a: 1 }").FromGraphQLJson(ms);
            Assert.Equal("{\"A\":1}", Encoding.UTF8.GetString(ms.ToArray()));
        }
    }

    public class S8_GraphQLEnums
    {
        public enum Mode { ActiveNow, Off }

        public class Holder
        {
            [JsonConverter(typeof(GraphQLEnumJsonConverter))]
            public Mode Mode { get; set; }
            [JsonConverter(typeof(GraphQLEnumJsonConverter))]
            public Mode? Maybe { get; set; }
        }

        [Fact]
        public void S8_WritesUpperSnakeAndReadsEitherForm()
        {
            var json = JsonConvert.SerializeObject(new Holder { Mode = Mode.ActiveNow });
            Assert.Equal("{\"Mode\":\"ACTIVE_NOW\",\"Maybe\":null}", json);
            Assert.Equal(Mode.ActiveNow, JsonConvert.DeserializeObject<Holder>(json).Mode);
            Assert.Equal(Mode.Off, JsonConvert.DeserializeObject<Holder>("{\"Mode\":\"Off\",\"Maybe\":\"OFF\"}").Maybe);
            Assert.Equal("DETECTOR_INFO_GPS_GATE", GraphQLEnumJsonConverter.GraphQLEnumName("DetectorInfoGPSGate"));
        }

        [Fact]
        public void S8_NullAndBadValues()
        {
            Assert.Null(JsonConvert.DeserializeObject<Holder>("{\"Maybe\":null}").Maybe);
            Assert.Contains("null", Assert.ThrowsAny<System.Exception>(() => JsonConvert.DeserializeObject<Holder>("{\"Mode\":null}")).Message);
            Assert.Contains("parse enum value", Assert.ThrowsAny<System.Exception>(() => JsonConvert.DeserializeObject<Holder>("{\"Mode\":\"NOPE\"}")).Message);
            Assert.Contains("Unexception token", Assert.ThrowsAny<System.Exception>(() => JsonConvert.DeserializeObject<Holder>("{\"Mode\":3}")).Message);
        }
    }
}
