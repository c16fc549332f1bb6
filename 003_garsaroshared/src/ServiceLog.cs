/*
 * Maps a service log entry to the ServiceLogs collection. It holds an event code written as its
 * name in JSON, a timestamp, the ServiceData and user ids, and a comment. ServiceData.LastLog
 * holds one such entry.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using Newtonsoft.Json.Converters;
using garsaro.shared.Tools;

namespace garsaro.shared
{
    [MongoCollectionName("ServiceLogs")]
    public class ServiceLog : MongoObjectBase
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ServiceLogEventCode EventCode { get; set; }
        public DateTime Stamp { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ServiceDataId { get; set; }
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }
        public string Comment { get; set; }
    }
}
