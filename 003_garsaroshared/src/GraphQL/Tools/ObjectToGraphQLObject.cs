/*
 * Serializes objects to JSON whose property names are rewritten for GraphQL. ToGraphQLJson writes
 * lower camel case with unquoted names, and the FromGraphQLJson overloads write upper camel case.
 * The renaming is done by GraphQLJsonWriter, which intercepts every WritePropertyName overload, so
 * it applies to every name the serializer emits.
 */
using MongoDB.Bson;
using garsaro.shared.BaseClasses;
using garsaro.shared.Tools;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace garsaro.shared.GraphQL.Tools
{
    public static class ObjectToGraphQLObject
    {
        public class GraphQLJsonWriter : JsonTextWriter
        {
            public int? ApplyLevel { get; set; }

            public Func<string, string> TypeConverter { get; private set; }

            private bool _upperCamelCase;

            public GraphQLJsonWriter(TextWriter textWriter, bool upperCamelCase = false, int? applyLevel = null) : base(textWriter)
            {
                // Names are written without quotes, as in a GraphQL input literal, unless a caller
                // sets QuoteName back to true.
                QuoteName = false;
                _upperCamelCase = upperCamelCase;
                ApplyLevel = applyLevel;
            }

            /// <summary>
            /// The type marker is swapped between __typename and $type according to direction and
            /// returned without case conversion. Every other name goes through the case extension
            /// for that direction.
            /// </summary>
            private string Convert(string name)
            {
                if(_upperCamelCase && name == "__typename")
                {
                    return "$type";
                }

                if (!_upperCamelCase && name == "$type")
                {
                    return "__typename";
                }

                if (_upperCamelCase)
                {
                    return name.ToUpperCamelCase();
                }
                else
                {
                    return name.ToLowerCamelCase();
                }
            }

            public override void WritePropertyName(string name)
            {
                // Top is the depth of open containers, which is 1 inside the root object. With
                // ApplyLevel 1 the root object's names keep their spelling and only nested names
                // are converted; with no ApplyLevel every name is converted.
                if (!ApplyLevel.HasValue || Top > ApplyLevel.Value)
                {
                    name = Convert(name);
                }


                base.WritePropertyName(name);
            }


            public override void WritePropertyName(string name, bool escape)
            {
                if (!ApplyLevel.HasValue || Top > ApplyLevel.Value)
                {
                    name = Convert(name);
                }

                base.WritePropertyName(name, escape);
            }

            public override Task WritePropertyNameAsync(string name, bool escape, CancellationToken cancellationToken = new CancellationToken())
            {
                if (!ApplyLevel.HasValue || Top > ApplyLevel.Value)
                {
                    name = Convert(name);
                }

                return base.WritePropertyNameAsync(name, escape, cancellationToken);
            }

            public override Task WritePropertyNameAsync(string name, CancellationToken cancellationToken = new CancellationToken())
            {
                if (!ApplyLevel.HasValue || Top > ApplyLevel.Value)
                {
                    name = Convert(name);
                }

                return base.WritePropertyNameAsync(name, cancellationToken);
            }
        }

        public static string ToGraphQLJson<T>(this T obj)
        {
            // Nulls are skipped and ObjectIdConverter is registered only here. The FromGraphQLJson
            // overloads use a default serializer, which writes nulls.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Converters = { new ObjectIdConverter() }
            });

            var writer = new StringWriter();
            using (JsonTextWriter jsonWriter = new GraphQLJsonWriter(writer))
            {
                serializer.Serialize(jsonWriter, obj, typeof(T));
            }

            // Read after the using block, so the disposed JSON writer has flushed everything into
            // the StringWriter.
            return writer.ToString();
        }

        public static string FromGraphQLJson<T>(this T obj, int? applyLevel = null)
        {
            var serializer = JsonSerializer.Create();

            var writer = new StringWriter();
            using (JsonTextWriter jsonWriter = new GraphQLJsonWriter(writer, true, applyLevel))
            {
                serializer.Serialize(jsonWriter, obj, typeof(T));
            }

            return writer.ToString();
        }

        public static void FromGraphQLJson(this object obj, Stream output, int? applyLevel = null)
        {
            var serializer = JsonSerializer.Create();

            // Disposing the StreamWriter closes the caller's stream, so it cannot be written to
            // after this returns. Names are quoted here, unlike in the string overloads.
            using (StreamWriter sw = new StreamWriter(output))
            using (JsonTextWriter jw = new GraphQLJsonWriter(sw, true, applyLevel) { QuoteName = true })
            {
                serializer.Serialize(jw, obj);
            }
        }
    }
}
