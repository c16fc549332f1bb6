/*
 * Maps a named report with a description, a route string and a version number to the Reports
 * collection.
 */
using MongoDB.Bson;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using System;

namespace garsaro.shared
{
    [MongoCollectionName("Reports")]
    public class Report : MongoObjectBase, IMongoObjectVersionized
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Route { get; set; }


        public long Version { get; set; }
    }
}
