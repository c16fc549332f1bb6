/*
 * Holds fence settings embedded as a sub-object of a Reference: a list of GarsaRo identifier
 * strings, a preparation time in seconds, optional warning and alarm latencies, an optional RSSI
 * delta, and the fence type, state and the reason for that state.
 */
using System;
using System.Collections.Generic;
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
    public class Fence : MongoSubObjectBase
    {
        public List<string> Garsaros { get; set; }


        public int PrepareTimeInSeconds { get; set; }
        public TimeSpan? WarningLatency { get; set; }
        public TimeSpan? AlarmLatency { get; set; }
        public int? RSSIDelta { get; set; }
        public FenceType Type { get; set; }

        public FenceState State { get; set; }

        public FenceStateReason StateReason { get; set; }
    }
}
