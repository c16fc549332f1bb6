/*
 * Extends Reference with a person's phone, name and email fields, a runtime SuperAdmin flag and a
 * composed FullName.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using JsonConverter = Newtonsoft.Json.JsonConverter;

namespace garsaro.shared
{
    [MongoStrongTyped]
    public class User : Reference
    {
        public string MobilePhoneNumber { get; set; }
        public string MobileCountryCode { get; set; }

        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Neither stored nor serialized, so it holds only what is set at runtime; plan factories
        /// then record ObjectId.Empty as the user.
        /// </summary>
        [BsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool SuperAdmin { get; set; }

        /// <summary>
        /// Skips empty parts: "A", null and "C" give "A C". An empty FirstName still leaves a
        /// leading space.
        /// </summary>
        [BsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string FullName => FirstName + (string.IsNullOrEmpty(MiddleName) ? "" : " " + MiddleName) + (string.IsNullOrEmpty(LastName) ? "" : " " + LastName);
    }
}
