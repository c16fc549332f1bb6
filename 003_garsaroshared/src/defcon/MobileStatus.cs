/*
 * Flags for mobile device conditions, where bit 16384 marks Android and iOS conditions use only
 * low bits, so DeviceiOS is 0. Android conditions are that marker OR a low bit, e.g. Droid_Gps_Off
 * = 16384|2 = 16386, which shares bit 2 with iOS_Gps_Off.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.Tools;
using System.Collections.Concurrent;

namespace garsaro.shared.defcon
{
    [Flags]
    public enum MobileStatus
    {
        DeviceiOS = 0,
        iOS_Bt_Off = 1,
        iOS_Gps_Off = 2,
        iOS_Old_App = 4,
        DeviceDroid = 16384,
        Droid_Bt_Failure = DeviceDroid | 1,
        Droid_Gps_Off = DeviceDroid | 2,
        Droid_Old_App = DeviceDroid | 4,
        Droid_Is_PowerSaving = DeviceDroid | 8,
        Droid_Is_BatteryOptimizing = DeviceDroid | 16,
        Droid_Is_IdleMode = DeviceDroid | 32,
        Droid_Device_Admin_Missing = DeviceDroid | 64,
        Droid_Samsung_Knox_Missing = DeviceDroid | 128,
        Droid_Addon_Missing = DeviceDroid | 256,
        Droid_Addon_Permissions = DeviceDroid | 512
    }
}
