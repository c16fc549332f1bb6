/*
 * Supplies Json.NET converters for nullable ObjectIds and for generic dictionaries whose keys need
 * custom parsing, plus base classes for objects stored under an ObjectId key. MongoObjectBase.Save
 * stamps a version on versioned objects, then hands the object to the context through the
 * overridable InternalSave. MongoSubObjectBase assigns its own Id when it is first read.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.BaseClasses
{
    public class NullableObjectIdConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value?.ToString());
        }

        /// <summary>
        /// A JSON null gives null. Any other token is read as a string and parsed as an ObjectId,
        /// which throws if the text is not a valid ObjectId.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken t = JToken.Load(reader);
            if (t.ToObject(typeof(string)) != null)
                return new ObjectId(t.ToObject<String>());
            return null;
        }
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObjectId?);
        }
    }

    public class DictionaryObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsConstructedGenericType && objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>);
        }

        /// <summary>
        /// Returns null for any token that is not a JSON object. Keys go through the first
        /// registered converter that can read the key type, fed as a quoted JSON string, and
        /// otherwise through Convert.ChangeType. Values use JToken.ToObject without the caller's
        /// serializer, so its converters and settings do not apply to them.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type keyType = objectType.GenericTypeArguments[0];
            Type valueType = objectType.GenericTypeArguments[1];

            object retVal = null;
            JObject o = JToken.Load(reader) as JObject;
            if (o != null)
            {
                retVal = Activator.CreateInstance(objectType) as IDictionary;

                JsonConverter keyConverter = null;
                if(serializer.Converters != null)
                    keyConverter = serializer.Converters.Where(m => m.CanRead && m.CanConvert(keyType)).FirstOrDefault();

                foreach (var x in o)
                {
                    object outKey = null;
                    if(keyConverter != null)
                    {
                        outKey = keyConverter.ReadJson(new JsonTextReader(new global::System.IO.StringReader("\"" + x.Key + "\"")), keyType, null, serializer);
                    }
                    else
                    {
                        outKey = Convert.ChangeType(x.Key, keyType);
                    }

                    var outValue = x.Value.ToObject(valueType);
                    ((IDictionary)retVal).Add(outKey, outValue);
                }
            }

            return retVal;
        }


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Written with default JsonConvert settings and indentation, so the caller's
            // serializer settings do not apply.
            writer.WriteRawValue(JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented));
        }
    }

    public partial class MongoObjectBase
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        virtual public ObjectId Id { get; set; }

        [JsonIgnore]
        [BsonIgnore]
        public string IdStr { get => Id != ObjectId.Empty ? Id.ToString() : null; }

        [JsonIgnore]
        [BsonIgnore]
        public DateTime CreatedTime { get => Id.CreationTime; }

        [JsonIgnore]
        [BsonIgnore]
        public string CollectionName { get => this.MongoCollectionName(); }

        public MongoObjectBase()
        {
        }

        /// <summary>
        /// The version is assigned before InternalSave runs, so it is set on the object being saved
        /// even when a subclass overrides InternalSave.
        /// </summary>
        public object Save(CustomerContextBase ctx)
        {
            if (this is IMongoObjectVersionized)
                ((IMongoObjectVersionized)(object)this).Version = ctx.NewVersion();
            return InternalSave(ctx);
        }

        protected virtual object InternalSave(CustomerContextBase ctx)
        {
            return ctx.SaveObject(this);
        }

        public virtual bool PreSave()
        {
            return true;
        }
    } 

    public class MongoSubObjectBase : MongoObjectBase
    {
        /// <summary>
        /// Reading an empty Id generates and stores a new one. As a result, IdStr and CreatedTime
        /// also assign an Id on a sub-object, and serialization never writes the empty value.
        /// </summary>
        public override ObjectId Id { 
            get {
                if( base.Id == ObjectId.Empty)
                    base.Id = ObjectId.GenerateNewId();
                
                return base.Id;
            } 
            set {
                base.Id = value;
            } 
        }
    }
}
