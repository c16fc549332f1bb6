using System;
using garsaro.shared.BaseClasses;

namespace garsaro.shared
{
    public class Customer : MongoObjectBase
    {
    }

    /// One sighting of a GarsaRo: its MAC, RSSI and time.
    public class AssetRecord
    {
        public string M { get; set; }
        public int R { get; set; }
        public DateTime D { get; set; }
    }

    public static class UnixTime
    {
        public static readonly DateTime Epoc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FromUnixTime(long seconds)
        {
            return Epoc.AddSeconds(seconds);
        }
    }
}

namespace garsaro.shared.ViewModel
{
    public class NominatimContainer
    {
    }
}

namespace garsaro.server.ServerExceptions
{
    /// An error as the API hands it to its caller.
    public class ExceptionTransport : garsaro.shared.ErrorObject
    {
    }
}
