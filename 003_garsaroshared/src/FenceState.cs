/*
 * Fence status and status-reason values, both explicitly numbered from zero.
 */
namespace garsaro.shared
{
    public enum FenceState
    {
        Deaactivated = 0,
        Unlocked = 1,
        Locked = 2,
        InWarning = 3,
        InAlarm = 4,
        Updating = 5
    }
    public enum FenceStateReason
    {
        None = 0,
        Missing = 1,
        OutOfRange = 2,
        InRange = 3,
        GateDisconnected = 4
    }
}
