using System;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace garsaro.shared.BaseClasses
{
    /// An ObjectId (or ObjectId?) as its string.
    public class ObjectIdConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObjectId) || objectType == typeof(ObjectId?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value?.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var str = (string)Newtonsoft.Json.Linq.JToken.Load(reader);
            if (string.IsNullOrEmpty(str))
                return objectType == typeof(ObjectId) ? ObjectId.Empty : (object)null;
            return new ObjectId(str);
        }
    }

    /// A DateTimeOffset (or DateTimeOffset?) as its round-trip string.
    public class DateTimeOffsetConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((DateTimeOffset?)value)?.ToString("o"));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.Value)
            {
                case DateTimeOffset o: return o;
                case DateTime d: return new DateTimeOffset(d);
                case string s: return DateTimeOffset.Parse(s, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            if (objectType == typeof(DateTimeOffset))
                throw new JsonSerializationException("Cannot assign null to DateTimeOffset");
            return null;
        }
    }
}
