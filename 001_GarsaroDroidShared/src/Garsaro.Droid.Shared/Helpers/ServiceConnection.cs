/*
 * Service connection for a bound service reached through a Messenger. On connect it wraps the
 * service binder in a Messenger and raises ConnectionStatusChanged with true. On disconnect it
 * disposes and clears the Messenger, then raises false.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Garsaro.Droid.Shared.Helpers
{
    public class ServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public Messenger Messenger { get; private set; }

        public event EventHandler<bool> ConnectionStatusChanged;

        /// <summary>
        /// JNI constructor that the Xamarin runtime uses when it wraps an existing Java instance.
        /// </summary>
        public ServiceConnection(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ServiceConnection()
        {
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            Messenger = new Messenger(service);
            ConnectionStatusChanged?.Invoke(this, true);
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Messenger.Dispose();
            Messenger = null;
            ConnectionStatusChanged?.Invoke(this, false);
        }
    }
}
