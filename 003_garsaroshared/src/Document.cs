/*
 * Describes a named document with a URL and creation date, the item type held in
 * Reference.Documents, and assigns it a fresh ObjectId at construction.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using System;

namespace garsaro.shared
{
    public class Document : MongoObjectBase
    {
        public Document()
        {
            Id = ObjectId.GenerateNewId();
        }

        public string Name { get; set; }

        public string Url { get; set; }


        public DateTime CreatedDate { get; set; }
    }
}
