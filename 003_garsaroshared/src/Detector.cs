/*
 * Maps a detector record to the Detectors collection with its device name, code, latest
 * DetectorInfoBase snapshot, reference id, version and DefconIncident. It is built either empty or
 * from client JSON, and it saves itself through the customer context.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using Newtonsoft.Json.Linq;
using garsaro.shared.BaseClasses;
using MongoDB.Bson;
using garsaro.shared.Tools;
using Newtonsoft.Json;
using System.Reflection.Emit;
using System.Runtime.Serialization.Formatters.Binary;
using System.Timers;
using garsaro.shared.defcon;

namespace garsaro.shared
{
    [MongoCollectionName("Detectors")]
    public class Detector : MongoObjectBase, IMongoObjectVersionized
    {
        /// <summary>
        /// Only the Id is taken from the JSON. A non-empty "Id" string is parsed as an ObjectId,
        /// and an empty one gets a freshly generated id. If the "Id" key is missing, the indexer
        /// yields null and ToString throws.
        /// </summary>
        public Detector(JToken clientdata)
        {
            if (clientdata["Id"].ToString() != "")
                Id = new ObjectId(clientdata["Id"].ToString());
            else
                Id = ObjectId.GenerateNewId();


        }
        public Detector()
        {
        }

        public string DeviceName { get; set; }
        public string Code { get; set; }
        public DetectorInfoBase LastDetectorInfo { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ReferenceId { get; set; }
        public long Version { get; set; }
        protected override object InternalSave(CustomerContextBase ctx)
        {
            return ctx.SaveObject(this);
        }

        public DefconIncident Defcon { get; set; }

    }
}
