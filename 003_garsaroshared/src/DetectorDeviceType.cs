/*
 * Detector device kinds with explicit values 0 through 3.
 */
namespace garsaro.shared
{
    public enum DetectorDeviceType
    {
        MobileDetector = 0,
        GateDetector = 1,
        GPSGateDetector = 2,
        TrackerDetector = 3
    }
}
