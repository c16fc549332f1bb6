/*
 * Converts an Android location fix into the app's LocationInfo, returning null when there is no
 * fix.
 */
using Android.Runtime;
using Garsaro.Model;

namespace Garsaro.Droid.Shared.Helpers
{
    public static class LocationExtensions
    {
        public static LocationInfo AsLocationInfo(this Android.Locations.Location location)
        {
            if( location == null )
            {
                return null;
            }

            // Location.Time is in milliseconds since the Unix epoch, so integer division by 1000
            // gives whole seconds (1500 ms becomes 1 s) for FromUnixTime; altitude is narrowed
            // from double to float.
            return new LocationInfo(garsaro.shared.UnixTime.FromUnixTime(location.Time / 1000), location.Longitude, location.Latitude, location.Accuracy, location.Speed, location.Bearing, (float)location.Altitude);
        }
    }
}
