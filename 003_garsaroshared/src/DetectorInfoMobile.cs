/*
 * Extends the detector snapshot for a mobile device with OS, clock, license, Bluetooth, GPS,
 * network, battery, phone identity, app version, registration, IP, language and add-on state
 * fields. Almost every value-typed field is nullable, so a field that was never set stays null
 * rather than reading as false or zero. GarsaRoId is not overridden, so it is the ReferenceId as
 * text.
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
    [MongoStrongTyped]
    public class DetectorInfoMobile : DetectorInfoBase
    {
        public OSType? OS { get; set; }
        public double? TimeOffset { get; set; }

        [JsonConverter(typeof(DateTimeOffsetConverter))]
        public DateTimeOffset? LocalDeviceTime { get; set; }
        /// <summary>
        /// KnoxLicenseActivated is only the flag; KnoxLicenseInfo carries the detailed integer
        /// codes and can be null independently of it.
        /// </summary>
        public bool? KnoxLicenseActivated { get; set; }

        public KnoxLicenseInfo KnoxLicenseInfo { get; set; }

        public bool? IsDeviceAdmin { get; set; }

        public bool? BluetoothEnabled { get; set; }
        public bool? BluetoothSupported { get; set; }
        public bool? BluetoothFailure { get; set; }

        public bool? GpsEnabled { get; set; }
        /// <summary>
        /// Location and LastKnownLocation are separate slots, so a snapshot can carry a current fix
        /// and an older one, and either can be null.
        /// </summary>
        public GPSLocationInfo Location { get; set; }
        public GPSLocationInfo LastKnownLocation { get; set; }

        public bool? NetworkAvailable { get; set; }
        public string NetworkType { get; set; }

        public MobileBag MobileBag { get; set; }

        public string PhoneDevice { get; set; }
        public string PhoneModel { get; set; }
        public string PhoneBrand { get; set; }
        public string PhoneProduct { get; set; }
        public string PhoneManufacturer { get; set; }
        public string PhoneReleaseVersion { get; set; }

        public bool? BatteryOptimized { get; set; }

        public string VersionName { get; set; }

        public int? VersionCode { get; set; }



        public string RegistrationId { get; set; }

        public DateTime? RegistrationDate { get; set; }

        public bool? PowerSaveMode { get; set; }
        public bool? DeviceIdleMode { get; set; }

        public AddOnState? AddOnState { get; set; }

        public string Ip { get; set; }
        public string Language { get; set; }

        public DetectorInfoMobile()
        {
        }
    }
}
