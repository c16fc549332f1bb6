/*
 * Serializes objects to and from BSON through Newtonsoft.Json, building a fresh serializer on each
 * call with automatic type names and an ObjectId converter. The stream overloads do the actual
 * work. The byte-array overloads wrap or collect the buffer in a MemoryStream and delegate to
 * them.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using garsaro.shared.BaseClasses;

namespace garsaro.shared.Tools
{
    public static class BsonConvert
    {
        /// <summary>
        /// Copies the whole stream no matter where its position was, and leaves Position at the end
        /// of the data read.
        /// </summary>
        public static byte[] GetBuffer(this MemoryStream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// GetSettings repeats these options for the JsonConvert-style API, so JSON and BSON output
        /// stay consistent only if both are edited together.
        /// </summary>
        public static JsonSerializer GetSerializer() => new JsonSerializer
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Converters = { new ObjectIdConverter() }
        };

        /// <summary>
        /// TypeNameHandling.Auto writes a $type entry only when the runtime type differs from the
        /// declared type, and honours that entry on reading.
        /// </summary>
        public static JsonSerializerSettings GetSettings() => new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Converters = { new ObjectIdConverter() }
        };

        public static void SerializeObject(object o, Type type, Stream output)
        {
            BsonWriter writer = new BsonWriter(output);
            GetSerializer().Serialize(writer, o, type);
        }

        public static byte[] SerializeObject(object o, Type type)
        {
            MemoryStream memoryStream = new MemoryStream();
            SerializeObject(o, type, memoryStream);
            memoryStream.Flush();
            // ToArray returns the full contents even though the position sits at the end after
            // writing.
            return memoryStream.ToArray();
        }

        /// <summary>
        /// Accepts any JsonReader, so a JSON text reader works here as well as a BSON one.
        /// </summary>
        public static object DeserializeObject(JsonReader reader, Type type) => GetSerializer().Deserialize(reader, type);
        public static object DeserializeObject(Stream input, Type type)
        {
            BsonReader reader = new BsonReader(input);
            return GetSerializer().Deserialize(reader, type);
        }

        public static T DeserializeObject<T>(Stream input)
        {
            BsonReader reader = new BsonReader(input);
            return GetSerializer().Deserialize<T>(reader);
        }

        public static object DeserializeObject(byte[] buffer, Type type) => DeserializeObject(new MemoryStream(buffer), type);
        public static T DeserializeObject<T>(byte[] buffer) => DeserializeObject<T>(new MemoryStream(buffer));
    }
}
