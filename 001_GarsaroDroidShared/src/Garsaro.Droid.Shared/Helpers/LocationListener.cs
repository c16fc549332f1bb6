/*
 * Adapts Android's ILocationListener callbacks to .NET events. The constructor takes the system
 * LocationManager from the application context, and each callback passes its arguments unchanged
 * to the matching event, doing nothing when no handler is attached. Nothing here registers the
 * listener, so a caller must hand it to LocationManager to get callbacks.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;

namespace Garsaro.Droid.Shared.Helpers
{
    public class LocationListener : Java.Lang.Object, ILocationListener
    {
        public LocationManager LocationManager { get; private set; }

        public event EventHandler<Location> LocationChanged;
        public event EventHandler<string> ProviderDisabled;
        public event EventHandler<string> ProviderEnabled;
        /// <summary>
        /// An Action is used instead of EventHandler because this callback carries three values:
        /// provider, availability and extras.
        /// </summary>
        public event Action<object, string, Availability, Bundle> StatusChanged;

        public LocationListener()
        {
            LocationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
        }

        public void OnLocationChanged(Location location)
        {
            LocationChanged?.Invoke(this, location);
        }

        public void OnProviderDisabled(string provider)
        {
            ProviderDisabled?.Invoke(this, provider);
        }

        public void OnProviderEnabled(string provider)
        {
            ProviderEnabled?.Invoke(this, provider);
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            StatusChanged?.Invoke(this, provider, status, extras);
        }
    }
}
