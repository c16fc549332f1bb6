/*
 * Optional capabilities for Mongo-stored objects: external keys and a string bag, both hidden from
 * JSON, and a numeric version.
 */
using System;
using System.Collections.Generic;

namespace garsaro.shared.BaseClasses
{
    public interface IMongoExternalKeys
    {
        [Newtonsoft.Json.JsonIgnore]
        List<string> ExternalKeys { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        String ExternalBag { get; set; }
    }
    public interface IMongoObjectVersionized
    {
        long Version { get; set; }
    }
}
