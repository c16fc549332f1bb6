/*
 * Extends the detector snapshot for a GPS gate with a location, PID, VID and BLEId, and makes PID
 * its GarsaRoId instead of the base ReferenceId. GPSGateAdditionalInfoBase is an empty class that
 * fills the AdditionalInfo slot.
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
    public class DetectorInfoGPSGate : DetectorInfoBase
    {

        public GPSLocationInfo Location { get; set; }
        public string PID { get; set; }

        public string VID { get; set; }

        public string BLEId { get; set; }

        public GPSGateAdditionalInfoBase AdditionalInfo { get; set; }

        public override string GarsaRoId => this.PID;

        public DetectorInfoGPSGate()
        {
        }
    }

    public class GPSGateAdditionalInfoBase
    {
        public GPSGateAdditionalInfoBase()
        {
        }

    }
}
