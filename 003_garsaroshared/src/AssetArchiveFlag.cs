/*
 * Combinable archive-criteria flags, where AllFlags (0x1f) is all five single bits, 1 through 16,
 * OR-ed together.
 */
using System;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace garsaro.shared
{
    [Flags]
    public enum AssetArchiveFlag
    {
        ByNone = 0,
        ByGPS = 1,
        ByPerson = 2,
        ByLocation = 4,
        ByAsset = 8,
        ByManual = 16,
        AllFlags = 0x1f
    }
}
