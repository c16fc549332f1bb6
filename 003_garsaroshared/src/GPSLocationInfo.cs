/*
 * Records one position fix: time, longitude, latitude, altitude, speed, bearing and accuracy.
 * Detector snapshots and Location embed it, and DetectorInfoTracker reads its Date as the last
 * update time.
 */
using System;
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
    public class GPSLocationInfo
    {
        public GPSLocationInfo()
        {

        }

        public DateTime Date { get; set; }
        public double Longitude { get; set; }

        public double Latitude { get; set; }
        public double Altitude { get; set; }

        public float Speed { get; set; }
        public float Bearing { get; set; }

        public float Accuracy { get; set; }
    }
}
