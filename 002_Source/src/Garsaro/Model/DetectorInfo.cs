/*
 * Gathers device, OS, permission, network, location and version status, plus a set of AssetRecord
 * entries keyed by each record's M value. The records live in a private dictionary, so each M
 * appears at most once. GarsaRos exposes them as an array, GarsaRosFound counts them,
 * AddOrUpdateAsset inserts or replaces by M, and DeleteAsset removes by M.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garsaro.Model
{
    public class DetectorInfo
    {
        /// <summary>
        /// This map stays null until the first AddOrUpdateAsset call or a non-null GarsaRos
        /// assignment. GarsaRos reports null in that state, as distinct from empty.
        /// </summary>
        Dictionary<string, AssetRecord> _assetRecords = null;

        public garsaro.shared.OSType? OS { get; set; }
        public bool? KnoxLicenseActivated { get; set; }
        public garsaro.shared.KnoxLicenseInfo KnoxLicenseInfo { get; set; }
        public bool? IsDeviceAdmin { get; set; }
        public bool? BluetoothEnabled { get; set; }
        public bool? BluetoothSupported { get; set; }
        public bool? BluetoothFailure { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string LocalDeviceTime
        {
            get
            {
                // The value is recomputed on every read. It joins the local zone's standard name
                // to the round-trip "o" timestamp with "¤", and uses StandardName even during
                // daylight time.
                return TimeZoneInfo.Local.StandardName + "¤" + DateTime.Now.ToString("o");
            }
        }

        public bool? PowerSaveMode { get; set; }
        public bool? DeviceIdleMode { get; set; }

        public string Ip { get; set; }

        public int GarsaRosFound
        {
            get
            {
                if (_assetRecords != null)
                    return _assetRecords.Count;
                return 0;
            }
        }

        public bool? GpsEnabled { get; set; }
        public bool? GpsSupported { get; set; }

        public LocationInfo Location { get; set; }

        public bool? NetworkAvailable { get; set; }
        public string NetworkType { get; set; }

        public bool Processed { get; set; }

        public DateTime CreatedDate { get; set; }

        public string MobileBag { get; set; }
        public string PhoneDevice { get; set; }
        public string PhoneModel { get; set; }
        public string PhoneBrand { get; set; }
        public string PhoneProduct { get; set; }
        public string PhoneManufacturer { get; set; }
        public string PhoneReleaseVersion { get; set; }
        public string VersionName { get; set; }
        public int? VersionCode { get; set; }

        public string RegistrationId { get; set; }

        public bool? BatteryOptimized { get; set; }

        public AssetRecord[] GarsaRos
        {
            get
            {
                // Returns null if records were never set, and an empty array if an empty array was
                // assigned.
                if (_assetRecords == null)
                    return null;
                else
                    return _assetRecords.Values.ToArray();
            }
            set
            {
                if (value == null)
                {
                    _assetRecords  = null;
                    return;
                }
                // When M values repeat, the first record is kept. For example, [a1(M="x"),
                // a2(M="x")] keeps a1. A record with a null M makes Add throw.
                _assetRecords = new Dictionary<string, AssetRecord>();
                foreach (var asset in value)
                {
                    if (!_assetRecords.ContainsKey(asset.M))
                        _assetRecords.Add(asset.M, asset);
                }
            }
        }

        public Helpers.AddOnState? AddOnState { get; set; }

        /// <summary>
        /// Unlike the GarsaRos setter, the later record wins here when M repeats.
        /// </summary>
        public void AddOrUpdateAsset(AssetRecord r)
        {
            if (_assetRecords == null)
                _assetRecords = new Dictionary<string, AssetRecord>();
            if (_assetRecords.ContainsKey(r.M))
                _assetRecords[r.M] = r;
            else
                _assetRecords.Add(r.M, r);
        }

        /// <summary>
        /// Does nothing when the key is absent or no records were ever set.
        /// </summary>
        public void DeleteAsset(string k)
        {
            if (_assetRecords != null && _assetRecords.ContainsKey(k))
                _assetRecords.Remove(k);
        }
    }
}
