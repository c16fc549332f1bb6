/*
 * Maps a GarsaRo to the GarsaRos collection with its MAC, VID, tag type and five last-known
 * AssetRecord slots: one overall, plus one each by person, gate, manual and asset.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;

namespace garsaro.shared
{
    [MongoCollectionName("GarsaRos")]
    public class GarsaRo : MongoObjectBase
    {
        public GarsaRo()
        {
        }

        public AssetRecord LastKnownAssetRecords { get; set; }
        public AssetRecord LastKnownAssetRecordsByPerson { get; set; }
        public AssetRecord LastKnownAssetRecordsByGate { get; set; }
        public AssetRecord LastKnownAssetRecordsByManual { get; set; }
        public AssetRecord LastKnownAssetRecordsByAsset { get; set; }

        public string Mac { get; set; }

        public string VID { get; set; }

        /// <summary>
        /// JsonIgnore only keeps TagType out of JSON; with no BsonIgnore it is still stored in
        /// Mongo.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public TagType TagType { get; set; }
    }
}
