using Android.App;
using Android.Content;
using Android.OS;

namespace Garsaro.Droid.Shared.Helpers
{
    public enum ServiceConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
