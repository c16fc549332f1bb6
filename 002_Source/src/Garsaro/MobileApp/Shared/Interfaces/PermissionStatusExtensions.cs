/*
 * Reads IPermissionStatus flags on the Xamarin.Forms main thread. Each *Safe member blocks its
 * caller until the main thread has run the getter. Each *Async member instead returns a task that
 * the main thread completes. When the caller is already on the main thread, both kinds run the
 * getter inline. IsLocationAllowed reads the properties directly and chooses between foreground
 * and background location permission based on ServiceHelper.InBackground.
 */
using Garsaro.Helpers;
using Garsaro.Shared.Internal;
using System;
using Xamarin.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace Garsaro.MobileApp.Shared.Interfaces
{
    public static class PermissionStatusExtensions
    {
        /// <summary>
        /// For example, if GPS is unsupported the result is false whatever the permissions. If the
        /// app is in the background with only foreground permission, the result is also false.
        /// </summary>
        public static bool IsLocationAllowed(this IPermissionStatus status)
        {
            if (!status.GpsSupported)
                return false;
            if (ServiceHelper.InBackground)
                return status.LocationAllowedBackground;
            // If not running or asking location in background we want foreground location permissions
            return status.LocationAllowed;
        }

        /// <summary>
        /// Device.IsInvokeRequired decides whether to marshal. Off the main thread, the getter is
        /// posted and this thread waits on the event until the main thread has run it.
        /// </summary>
        static bool GetOnMainThread(this IPermissionStatus permissionStatus, Func<IPermissionStatus, bool> getter)
        {
            // The closure captures retVal and the main thread writes it. Setting the event and
            // returning from Wait order that write before the read at the end.
            var retVal = false;
            if (Device.IsInvokeRequired)
            {
                var ev = new ManualResetEventSlim(false);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The finally block sets the event even when the getter throws, so the waiting
                    // thread wakes and returns retVal as false. The exception itself surfaces on
                    // the main thread.
                    try
                    {
                        retVal = getter(permissionStatus);
                    }
                    finally
                    {
                        ev.Set();
                    }
                });
                ev.Wait();
            }
            else
            {
                retVal = getter(permissionStatus);
            }

            return retVal;
        }
        /// <summary>
        /// This is the non-blocking counterpart of GetOnMainThread. The caller gets a task that
        /// completes when the main thread has run the getter.
        /// </summary>
        static Task<bool> GetOnMainThreadAsync(this IPermissionStatus permissionStatus, Func<IPermissionStatus, bool> getter)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    tcs.SetResult(getter(permissionStatus));
                });
            }
            else
            {
                // When already on the main thread, the returned task is completed before this
                // method returns.
                tcs.SetResult(getter(permissionStatus));
            }

            return tcs.Task;
        }

        #region Permissions
        /// <summary>
        /// The Safe members below each block the calling thread until the main thread has read the
        /// named flag.
        /// </summary>
        public static bool CamaraAllowedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.CamaraAllowed);
        }
        public static bool LocationAllowedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.LocationAllowed);
        }
        public static bool LocationAllowedBackgroundSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.LocationAllowedBackground);
        }
        public static bool PushAllowedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.PushAllowed);
        }
        public static bool StorageAllowedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.StorageAllowed);
        }
        public static bool GpsEnabledSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.GpsEnabled);
        }
        public static bool GpsSupportedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.GpsSupported);
        }
        public static bool BluetoothSupportedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.BluetoothSupported);
        }
        public static bool BluetoothEnabledSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.BluetoothEnabled);
        }
        public static bool BackgroundRefreshAllowedSafe(this IPermissionStatus st)
        {
            return st.GetOnMainThread(s => s.BackgroundRefreshAllowed);
        }
        /// <summary>
        /// The Async members below each return a task with the flag read on the main thread,
        /// without blocking the caller.
        /// </summary>
        public static Task<bool> CamaraAllowedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.CamaraAllowed);
        }
        public static Task<bool> LocationAllowedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.LocationAllowed);
        }
        public static Task<bool> LocationAllowedBackgroundAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.LocationAllowedBackground);
        }
        public static Task<bool> PushAllowedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.PushAllowed);
        }
        public static Task<bool> StorageAllowedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.StorageAllowed);
        }
        public static Task<bool> GpsEnabledAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.GpsEnabled);
        }
        public static Task<bool> GpsSupportedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.GpsSupported);
        }
        public static Task<bool> BluetoothSupportedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.BluetoothSupported);
        }
        public static Task<bool> BluetoothEnabledAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.BluetoothEnabled);
        }
        public static Task<bool> BackgroundRefreshAllowedAsync(this IPermissionStatus st)
        {
            return st.GetOnMainThreadAsync(s => s.BackgroundRefreshAllowed);
        }
        #endregion
    }
}
