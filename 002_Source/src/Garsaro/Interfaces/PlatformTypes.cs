using System;
using System.Collections.Generic;
using System.IO;
using Garsaro.Interfaces;

namespace Garsaro.Interfaces
{
    public enum PlatformResolveType
    {
        Singleton,
        ResolveGlobalInstance = Singleton,
        ResolveNewInstance
    }

    public enum NanoAppState
    {
        Foreground,
        Background
    }

    /// A Stream over an ICrossStream.
    public class CrossStreamWrapper : Stream
    {
        readonly ICrossStream _stream;

        public CrossStreamWrapper(ICrossStream stream)
        {
            _stream = stream;
        }

        public override bool CanRead => _stream.CanRead;
        public override bool CanSeek => _stream.CanSeek;
        public override bool CanWrite => _stream.CanWrite;
        public override long Length => _stream.Length;
        public override long Position { get => _stream.Position; set => _stream.Position = value; }
        public override void Flush() => _stream.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _stream.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _stream.Seek(offset, origin);
        public override void SetLength(long value) => _stream.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _stream.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Garsaro.Attributes
{
    /// Marks the class that implements Intf on this platform; the platform resolver creates it.
    [AttributeUsage(AttributeTargets.Class)]
    public class NanoPlatformImplementationAttribute : Attribute
    {
        public Type Intf { get; }

        public NanoPlatformImplementationAttribute(Type intf)
        {
            Intf = intf;
        }
    }
}

namespace Garsaro.Model
{
    /// A position fix of the phone; the server reads it as a GPSLocationInfo.
    public class LocationInfo : garsaro.shared.GPSLocationInfo
    {
        public LocationInfo(DateTime date, double longitude, double latitude, float accuracy, float speed, float bearing, float altitude)
        {
            Date = date;
            Longitude = longitude;
            Latitude = latitude;
            Accuracy = accuracy;
            Speed = speed;
            Bearing = bearing;
            Altitude = altitude;
        }
    }
}

namespace Garsaro.Helpers
{
    public delegate void SettingChanged(string key);

    public enum iOSGPSAccuracy
    {
        Best,
        NearestTenMeters,
        HundredMeters,
        Kilometer,
        ThreeKilometers
    }

    /// Add-on state; the server reads the number as garsaro.shared.AddOnState.
    public enum AddOnState
    {
        NotInstalled = 0,
        PermissionRequired = 1,
        Active = 20,
        Installed = 20
    }

    /// Passes the app's calls on to the platform's resolver.
    public class PlatformResolverWrapper
    {
        IPlatformResolver _resolver;
        IBTLEScanner _scanner;

        public static PlatformResolverWrapper Instance { get; private set; }

        public static bool IsInitialized => Instance != null;

        public event EventHandler<byte[]> UploadResult;

        public static void SetResolver(IPlatformResolver resolver)
        {
            if (Instance == null)
                Instance = new PlatformResolverWrapper();
            lock (Instance)
            {
                Instance._resolver = resolver;
                Instance._scanner = null;
            }
        }

        public T Create<T>(PlatformResolveType type = PlatformResolveType.Singleton) => _resolver.Create<T>(type);

        public string OS => _resolver.OS;

        public string Platform => _resolver.Platform;

        public bool HttpAutomaticUnzip => _resolver.HttpAutomaticUnzip;

        public bool InBackground => _resolver.InBackground;

        public void RegisterExtraAssembly(System.Reflection.Assembly asm) => _resolver.RegisterExtraAssembly(asm);

        public ICrossTcpClient CreateTcpClient() => Create<ICrossTcpClientManager>()?.Create();

        public void OnUploadResult(byte[] data) => UploadResult?.Invoke(this, data);

        public IBTLEScanner GetScanner(out bool created)
        {
            lock (this)
            {
                created = false;
                if (_scanner == null)
                {
                    _scanner = Create<IBTLEScanner>();
                    created = _scanner != null;
                }
                return _scanner;
            }
        }
    }
}

namespace Garsaro.Helpers.Icons
{
    /// The icon fonts and the glyph of each icon name.
    public static class IconsText
    {
        public const string MDFont = "materialdesignicons-webfont";
        public const string NLFont = "garsaro-icons";

        public static readonly Dictionary<string, char> MD = new Dictionary<string, char>()
        {
            { "bluetooth", '\uF0AF' },
            { "map-marker", '\uF34E' },
        };

        public static readonly Dictionary<string, char> NL = new Dictionary<string, char>()
        {
            { "garsaro", '\uE900' },
        };
    }
}
