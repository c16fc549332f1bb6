/*
 * Maps a reference record to the References collection and serves as the base of User and
 * Location. It holds a group id, version, category ids, attached documents, service data, an
 * optional GarsaRo and Fence, keywords and a description, and it saves itself through the customer
 * context. External keys and the external bag are stored but kept out of JSON.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using System;
using System.Collections.Generic;
using JsonConverter = Newtonsoft.Json.JsonConverter;

namespace garsaro.shared
{
    [MongoCollectionName("References")]
    public class Reference : MongoObjectBase, IMongoObjectVersionized, IMongoExternalKeys
    {
        [Newtonsoft.Json.JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId GroupId { get; set; }
        public long Version { get; set; }
        protected override object InternalSave(CustomerContextBase ctx)
        {
            return ctx.SaveObject(this);
        }
        public string PasswordCheck { get; set; }
        public List<ObjectId> CategoryIds { get; set; }
        /// <summary>
        /// Starts the three lists empty, so callers can add to them without a null check.
        /// </summary>
        public Reference()
        {
            this.CategoryIds = new List<ObjectId>();
            this.Documents = new List<Document>();
            this.ServiceData = new List<ServiceData>();
        }
        public List<Document> Documents { get; set; }

        /// <summary>
        /// Optional, used if this reference is used as a location with an attached garsaro that records the reference's location.
        /// </summary>
        public GarsaRo GarsaRo { get; set; }
        public List<ServiceData> ServiceData { get; set; }
        public Fence Fence { get; set; }

        /// <summary>
        /// Excluded from storage, so it is only ever a runtime value.
        /// </summary>
        [MongoDB.Bson.Serialization.Attributes.BsonIgnore]
        public bool HasImage { get; set; }



        public string KeyWords { get; set; }

        public string Description { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public List<string> ExternalKeys { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ExternalBag { get; set; }

    }
}
