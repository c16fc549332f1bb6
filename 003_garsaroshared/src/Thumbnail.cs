/*
 * Maps a thumbnail to the Thumbnails collection with an ObjectId, a size string and the thumbnail
 * data as a string.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;

namespace garsaro.shared
{
    [MongoCollectionName("Thumbnails")]
    public class Thumbnail : MongoObjectBase
    {
        public ObjectId ObjectId { get; set; }

        public string ThumbSize { get; set; }

        public string Thumb { get; set; }
    }
}
