/*
 * Converts enums and nullable enums to and from GraphQL-style names. These are built by splitting
 * the member name with ToWords and joining the upper-cased words with underscores. Writing always
 * emits that form, while reading accepts either that form or the plain member name. Computed names
 * are cached in a static concurrent map shared by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json;

namespace garsaro.shared.Tools
{
    public class GraphQLEnumJsonConverter : JsonConverter
    {
        static ConcurrentDictionary<string, string> _nameMap = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// GetOrAdd keeps one result per distinct name for the life of the process; under
        /// contention the factory may run more than once, but only one result is stored.
        /// </summary>
        public static string GraphQLEnumName(string v) => _nameMap.GetOrAdd(v, n => string.Join("_", n.ToWords().Select(w=>w.ToUpperInvariant())));

        public static T ConvertEnum<T>(string enumText) => (T)ConvertEnum(typeof(T), enumText);
        public static object ConvertEnum(Type enumType, string enumText)
        {
            // If neither form matches, foundKey is null and Enum.Parse throws.
            var foundKey = enumType.GetEnumNames().Where(n => 
                        GraphQLEnumName(n) == enumText || 
                        n == enumText).FirstOrDefault();
            return Enum.Parse(enumType, foundKey);
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts plain enum types and Nullable<T> where T is an enum.
            return (!objectType.IsConstructedGenericType
                        || objectType.GetGenericTypeDefinition() != typeof(Nullable<>)
                        ? objectType.IsEnum
                        : Nullable.GetUnderlyingType(objectType).IsEnum);            
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var nullable = objectType.IsConstructedGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>);

            if (reader.TokenType == JsonToken.Null)
            {
                if (!nullable)
                    throw new Exception("Cannot assign null to non-nullable enum");
                return null;
            }
            var type = nullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            try
            {
                // Only string tokens are parsed; numbers and other tokens fall through to the
                // final exception. Parse failures are wrapped in an outer exception.
                if (reader.TokenType == JsonToken.String)
                {
                    var val = reader.Value.ToString();
                    return ConvertEnum(type, val);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error trying to parse enum value", ex);
            }

            throw new Exception("Unexception token trying to parse enum");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var e = (Enum)value;
            writer.WriteValue(GraphQLEnumName(e.ToString()));
        }

    }
}
