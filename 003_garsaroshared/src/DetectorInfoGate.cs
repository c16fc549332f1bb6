/*
 * Extends the detector snapshot for a gate device with location, Bluetooth and Wi-Fi MAC
 * addresses, network state, a throttle flag, a request interval and app version fields. Unlike the
 * mobile snapshot, its flags are plain bools, so an unset value reads as false. It keeps the base
 * GarsaRoId.
 */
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
    [MongoStrongTyped]
    public class DetectorInfoGate : DetectorInfoBase
    {

        public GPSLocationInfo Location { get; set; }
        public string BluetoothMac { get; set; }
        public string WifiMac { get; set; }

        public bool NetworkAvailable { get; set; }

        public bool Throttle { get; set; }

        public int RequestInterval { get; set; }
        public string NetworkType { get; set; }
        public string GateDevice { get; set; }
        public string VersionName { get; set; }

        public int VersionCode { get; set; }



        public DetectorInfoGate()
        {
        }
    }
}
