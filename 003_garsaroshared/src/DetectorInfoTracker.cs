/*
 * Extends the detector snapshot for a tracker with internal and external ids, a type and a
 * location, and uses TrackerId as its GarsaRoId.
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
    public class DetectorInfoTracker : DetectorInfoBase
    {

        public string TrackerInternalId { get; set; }
        public string TrackerId { get; set; }

        public string TrackerType { get; set; }

        public override string GarsaRoId => this.TrackerId;

        /// <summary>
        /// Derived from Location's Date and not stored; it is null when no Location is set.
        /// </summary>
        [BsonIgnore]
        public DateTime? LastUpdated => Location?.Date;
        public GPSLocationInfo Location { get; set; }
        public DetectorInfoTracker()
        {
        }
    }
}
