/*
 * Writes NanoException and derived types as an object with $type, Message and ErrorKey, and reads
 * such objects back.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace garsaro.shared.Tools
{
    public class NanoExceptionJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(NanoException).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var o = Newtonsoft.Json.Linq.JObject.Load(reader);
            // Always rebuilds a base NanoException from Message and ErrorKey and ignores $type, so
            // derived types come back as the base type.
            return new NanoException((string)o["Message"], (string)o["ErrorKey"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var exception = (Exception)value;
            writer.WriteStartObject();

            var type = value.GetType();
            // The type name is composed from the full type name followed by its namespace.
            var objectTypename = string.Format("{0}, {1}", type.FullName, type.Namespace);
            writer.WritePropertyName("$type");
            writer.WriteValue(objectTypename);

            writer.WritePropertyName("Message");
            writer.WriteValue(exception.Message);

            writer.WritePropertyName("ErrorKey");
            writer.WriteValue((value as NanoException).ErrorKey);

            writer.WriteEndObject();
        }
    }
}
