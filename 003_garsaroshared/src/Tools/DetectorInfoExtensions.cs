/*
 * Builds a DetectorInfoMobile from a device's JSON report, and an asset record from a small JSON
 * object. Most fields are read in their own try block, so a bad value goes to parseErrors and
 * parsing continues. The location fields, the mobile bag and the plain string fields are not
 * guarded. A failure in one of those jumps to the outer catch, which reports it and returns the
 * object filled so far. Device timestamps are shifted by timeOffset seconds.
 */
using Newtonsoft.Json.Linq;
using MongoDB.Bson;
using System.Linq;
using System;
using Newtonsoft.Json;

namespace garsaro.shared.Tools
{
    public static class DetectorInfoExtensions
    {
        public static DetectorInfoMobile ParseDetectorInfoMobile(this JObject token, double timeOffset, Action<Exception> parseErrors)
        {
            DetectorInfoMobile detectorInfo = null;
            try
            {
                detectorInfo = new DetectorInfoMobile();
                // The offset is stored negated, while the dates below add it as given; an offset
                // of 30 gives a TimeOffset of -30 and turns a CreatedDate of 10:00:00 into
                // 10:00:30.
                detectorInfo.TimeOffset = timeOffset * -1;

                try
                {
                    // A missing key casts to null, while a value that cannot be converted throws
                    // and is reported.
                    detectorInfo.KnoxLicenseActivated = (bool?)token["KnoxLicenseActivated"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }


                try
                {
                    if (token["KnoxLicenseInfo"] != null)
                        detectorInfo.KnoxLicenseInfo = token["KnoxLicenseInfo"].ToObject<KnoxLicenseInfo>();
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.IsDeviceAdmin = (bool?)token["IsDeviceAdmin"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    // The integer is cast to the enum without checking that it names one of its
                    // members.
                    detectorInfo.OS = (OSType?)(int?)token["OS"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.AddOnState = (AddOnState?)(int?)token["AddOnState"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.BluetoothEnabled = (bool?)token["BluetoothEnabled"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.BluetoothFailure = (bool?)token["BluetoothFailure"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }
                try
                {
                    detectorInfo.BluetoothSupported = (bool?)token["BluetoothSupported"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }
                try
                {
                    detectorInfo.CreatedDate = ((DateTime)token["CreatedDate"]).AddSeconds(timeOffset);
                }
                catch (Exception e)
                {
                    // Falls back to the unshifted date; if the cast itself failed, this line
                    // throws again and ends parsing through the outer catch.
                    detectorInfo.CreatedDate = (DateTime)token["CreatedDate"];
                    parseErrors?.Invoke(e);
                }
                if (token["LocalDeviceTime"] != null)
                {
                    try
                    {
                        // Parses only the text after the first '¤'; a value without that character
                        // throws an index error, which is reported.
                        if (token["LocalDeviceTime"].ToString() != "")
                            detectorInfo.LocalDeviceTime = DateTimeOffset.Parse(token["LocalDeviceTime"].ToString().Split('¤')[1]);
                    }
                    catch (Exception e)
                    {
                        parseErrors?.Invoke(e);
                    }
                }

                try
                {
                    detectorInfo.GpsEnabled = (bool?)token["GpsEnabled"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.GpsSupported = (bool?)token["GpsSupported"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }


                // Gets a new id on every parse; no id is read from the token.
                detectorInfo.Id = ObjectId.GenerateNewId();

                var location = token["Location"]?.ToObject<JObject>();
                if (location != null)
                {
                    detectorInfo.Location = new GPSLocationInfo();
                    if (location["Date"] != null)
                    {
                        try
                        {
                            detectorInfo.Location.Date = ((DateTime)location["Date"]).AddSeconds(timeOffset);
                        }
                        catch (Exception e)
                        {
                            detectorInfo.Location.Date = (DateTime)location["Date"];
                            parseErrors?.Invoke(e);
                        }
                    }

                    // These casts are not guarded, so a non-numeric value ends parsing through the
                    // outer catch and skips every field after it.
                    if (location["Longitude"] != null)
                        detectorInfo.Location.Longitude = (double)location["Longitude"];

                    if (location["Latitude"] != null)
                        detectorInfo.Location.Latitude = (double)location["Latitude"];

                    if (location["Altitude"] != null)
                        detectorInfo.Location.Altitude = (double)location["Altitude"];

                    if (location["Speed"] != null)
                        detectorInfo.Location.Speed = (float)location["Speed"];

                    if (location["Bearing"] != null)
                        detectorInfo.Location.Bearing = (float)location["Bearing"];

                    if (location["Accuracy"] != null)
                        detectorInfo.Location.Accuracy = (float)location["Accuracy"];
                }

                // The bag arrives as a JSON string inside the report, so it is parsed a second
                // time; an invalid id in P makes ObjectId.Parse throw to the outer catch.
                if (token["MobileBag"] != null && !string.IsNullOrEmpty(token["MobileBag"].ToObject<string>()))
                {
                    var mobileBag = ((JObject)JsonConvert.DeserializeObject((string)token["MobileBag"])).ToObject<MobileBag>();
                    detectorInfo.MobileBag = mobileBag;
                    detectorInfo.DetectorId = ObjectId.Parse(detectorInfo.MobileBag.P);
                }

                // Counts the child tokens, which are array elements or object properties; a
                // missing key counts as 0.
                if (token["GarsaRos"] != null)
                    detectorInfo.GarsaRosFound = token["GarsaRos"].Count();
                else
                    detectorInfo.GarsaRosFound = 0;

                try
                {
                    detectorInfo.NetworkAvailable = (bool?)token["NetworkAvailable"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }
                // These reads are not guarded: a missing key gives null, but an object or array
                // value throws to the outer catch.
                detectorInfo.NetworkType = (string)token["NetworkType"];
                detectorInfo.PhoneBrand = (string)token["PhoneBrand"];
                detectorInfo.PhoneDevice = (string)token["PhoneDevice"];
                detectorInfo.PhoneManufacturer = (string)token["PhoneManufacturer"];
                detectorInfo.PhoneModel = (string)token["PhoneModel"];
                detectorInfo.PhoneProduct = (string)token["PhoneProduct"];
                detectorInfo.PhoneReleaseVersion = (string)token["PhoneReleaseVersion"];
                detectorInfo.RegistrationId = (string)token["RegistrationId"];
                try
                {
                    detectorInfo.VersionCode = (int?)token["VersionCode"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }
                detectorInfo.VersionName = (string)token["VersionName"];
                try
                {
                    detectorInfo.BatteryOptimized = (bool?)token["BatteryOptimized"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }
                try
                {
                    detectorInfo.DeviceIdleMode = (bool?)token["DeviceIdleMode"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    // The outer try covers the cast in this test, and the inner try retries
                    // without the offset, as CreatedDate does.
                    if (((DateTime?)token["RegistrationDate"]).HasValue)
                    {
                        try
                        {
                            detectorInfo.RegistrationDate = ((DateTime?)token["RegistrationDate"]).Value.AddSeconds(timeOffset);
                        }
                        catch (Exception e)
                        {
                            detectorInfo.RegistrationDate = ((DateTime?)token["RegistrationDate"]).Value;
                            parseErrors?.Invoke(e);
                        }
                    }
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    detectorInfo.PowerSaveMode = (bool?)token["PowerSaveMode"];
                }
                catch (Exception e)
                {
                    parseErrors?.Invoke(e);
                }

                try
                {
                    // A missing key causes a NullReferenceException that is swallowed without
                    // reaching parseErrors, so Language stays unset.
                    detectorInfo.Language = token["Language"].Value<string>();
                }
                catch { }
            }
            catch (Exception e)
            {
                parseErrors?.Invoke(e);
            }

            // Null only if creating the object failed; any later failure still returns a partly
            // filled object.
            return detectorInfo;
        }

        public static AssetRecord ParseAssetRecord(this JObject garsaRo)
        {
            // Has no error handling: a missing M, R or D key, or a value of the wrong type, throws
            // to the caller.
            return new AssetRecord()
            {
                M = garsaRo["M"].ToString(),
                R = (int)garsaRo["R"],
                D = (DateTime)(JValue)garsaRo["D"],
            };
        }
    }
}
