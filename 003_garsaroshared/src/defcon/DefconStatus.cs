/*
 * Incident kinds and processing states for device-health incidents. Both enums are implicitly
 * numbered from 0, so inserting a member shifts every later value. Each MobileStatus condition
 * name other than the two device markers also appears in IncidentType, but the numeric values
 * differ.
 */
namespace garsaro.shared.defcon
{
    public enum IncidentType {
        Offline_iOS_Hearbeat,
        Offline_iOS_Gps_Off,
        Offline_Droid_Hearbeat,
        Offline_Droid_Is_PowerSaving,
        Offline_Droid_Is_BatteryOptimizing,
        Offline_Droid_Is_IdleMode,
        iOS_Bt_Off,
        iOS_Gps_Off,
        iOS_Old_App,
        Droid_Bt_Failure,
        Droid_Gps_Off,
        Droid_Old_App,
        Droid_Is_PowerSaving,
        Droid_Is_BatteryOptimizing,
        Droid_Is_IdleMode,
        App_Is_Missing,
        Push_Reset,
        DebugOn,
        Droid_Device_Admin_Missing,
        Droid_Samsung_Knox_Missing,
        Droid_Addon_Missing,
        Droid_Addon_Permissions
    }

    /// <summary>
    /// States fall into push, transport, action, resolution, waiting and cancellation groups; blank
    /// lines separate the groups only visually.
    /// </summary>
    public enum DefconStatus {
        Init,

        Push_Failure,
        Push_Resetting,
        Push_Working,

        Transport_Failure,
        Transport_Resetting,
        Transport_Working,

        PushAction,
        PushUserAction,
        SendMail,
        SendSMS,
        NotifyAdmin,

        Resolved,

        AppUpdateRequired,

        TimeOut,
        WaitForWorkingHours,
        WarmUp,

        Cancelled,
        TransportUserAction,
        TransportAction,
        WaitingForUser,

        Wait
    }
}
