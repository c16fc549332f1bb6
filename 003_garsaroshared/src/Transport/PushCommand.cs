/*
 * Defines a marker attribute for fields and properties, and a command record holding a command
 * type, a JSON response and an ObjectId id.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;
using garsaro.shared.BaseClasses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garsaro.shared.Transport.Exceptions;

namespace garsaro.shared.Transport
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class PushIgnoreAttribute : Attribute
    {
    }

    public class PushCommand
    {
        public PushCommand()
        {
        }

        /// <summary>
        /// The id is written through ObjectIdConverter and can be set only from inside the class.
        /// </summary>
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; private set; }

        public CommandType CommandType { get; set; }
        public JObject Response { get; set; }
    }
}
