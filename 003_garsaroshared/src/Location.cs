/*
 * Models a named place as a Reference with a Nominatim address container, an optional fixed GPS
 * position and an optional parent reference id.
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

namespace garsaro.shared
{
    [MongoStrongTyped]
    public class Location : Reference
    {

        public string Name { get; set;  }
        public ViewModel.NominatimContainer Address { get; set; }



        public GPSLocationInfo FixedGPSPosition { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ParentReferenceId { get; set; }

        /// <summary>
        /// Read from the timestamp embedded in the ObjectId, so it is never stored and has only
        /// second precision.
        /// </summary>
        [BsonIgnore]
        public DateTime CreatedDate => Id.CreationTime;
    }
}
