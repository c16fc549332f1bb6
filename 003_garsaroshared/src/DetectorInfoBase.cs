/*
 * Stores detector status snapshots in the DetectorArchive collection. Each snapshot holds GarsaRo
 * and tag counts, a creation time, optional GPS support, and the owning reference and detector
 * ids. Subclasses add fields for each device kind. GarsaRoId gives each kind's identifier; here it
 * is ReferenceId as text unless a subclass overrides it.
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
    [MongoCollectionName("DetectorArchive")]
    public class DetectorInfoBase : MongoObjectBase
    {
        public DetectorInfoBase()
        {

        }

        public int GarsaRosFound { get; set; }

        public int AllTagsFound { get; set; }

        public DateTime CreatedDate { get; set; }

        public Nullable<bool> GpsSupported { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId ReferenceId { get; set; }

        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DetectorId { get; set; }


        protected override object InternalSave(CustomerContextBase ctx)
        {
            return ctx.SaveObject(this);
        }

        public virtual string GarsaRoId => this.ReferenceId.ToString();
    }
}
