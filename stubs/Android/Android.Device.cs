// Stand-in for Android (Xamarin.Android's Mono.Android), which can't be had or run here: location, network
// and Bluetooth state of the device under test. Not the real Android.
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        /// UTC time of the fix in milliseconds since 1970.
        public long Time { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// The location providers that are switched on.
        public ISet<string> EnabledProviders { get; } = new HashSet<string>();

        public bool IsProviderEnabled(string provider) => EnabledProviders.Contains(provider);
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public ConnectivityType Type { get; set; }
        public string SubtypeName { get; set; }
        public bool IsConnected { get; set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// The active network; null when there is none.
        public NetworkInfo ActiveNetworkInfo { get; set; }
    }

    public class Uri : Java.Lang.Object
    {
        readonly string _text;

        public string Scheme { get; }

        Uri(string text)
        {
            _text = text;
            int colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        /// The device's adapter; null on a device without Bluetooth, as on Android.
        public static BluetoothAdapter DefaultAdapter { get; set; }

        public bool IsEnabled { get; set; }
    }
}
