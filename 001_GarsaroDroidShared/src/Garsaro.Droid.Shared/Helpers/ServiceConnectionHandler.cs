/*
 * Binds to a service in another package, named by package and class, and tracks the link as
 * Disconnected, Connecting or Connected, with each change published through
 * ConnectionStatusChanged. Connect and the ServiceConnection callbacks are all posted to the
 * ICrossLooper queue, so the state and ActiveConnection change only from that queue. Run ties the
 * lifetime to a CancellationToken: on cancellation it queues an unbind and then quits the queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Garsaro.MobileApp.Shared.Interfaces;

namespace Garsaro.Droid.Shared.Helpers
{
    public class ServiceConnectionHandler
    {
        ServiceConnectionState _state;

        protected ServiceConnection ActiveConnection { get; private set; }
        protected Context Context { get; private set; }
        protected ICrossLooper Queue { get; private set; }
        protected ServiceConnectionState State
        {
            get => _state;
            // The event fires only on a real change, so setting the same state again is silent.
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    OnConnectionStatusChanged(_state);
                }
            }
        }

        public Messenger Messenger => ActiveConnection?.Messenger;
        public string AppName { get; private set; }
        public string ServiceClass { get; private set; }

        public event EventHandler<ServiceConnectionState> ConnectionStatusChanged;

        public ServiceConnectionHandler(Context ctx, ICrossLooper looper, string appName, string serviceClass)
        {
            AppName = appName;
            ServiceClass = serviceClass;
            Context = ctx;
            Queue = looper;
        }

        protected void InternalConnect()
        {
            // This guard means repeated Connect calls while connecting or connected start no
            // second binding.
            if (State == ServiceConnectionState.Disconnected)
            {
                State = ServiceConnectionState.Connecting;
                ActiveConnection = new ServiceConnection();
                ActiveConnection.ConnectionStatusChanged += InternalConnectionStatusChanged;
                var intent = new Intent();
                var comp = new ComponentName(AppName, ServiceClass);
                intent.SetComponent(comp);
                // AutoCreate starts the service if it is not running. A false result means the
                // bind failed, so the handler goes straight back to Disconnected.
                if (!Context.BindService(intent, ActiveConnection, Bind.AutoCreate))
                {
                    DropConnection();
                }
            }
        }
        /// <summary>
        /// Disposes the connection wrapper, clears it and sets the state to Disconnected. It
        /// expects ActiveConnection to be non-null.
        /// </summary>
        void DropConnection()
        {
            ActiveConnection.Dispose();
            ActiveConnection = null;
            State = ServiceConnectionState.Disconnected;
        }
        protected virtual void OnConnectionStatusChanged(ServiceConnectionState e)
        {
            ConnectionStatusChanged?.Invoke(this, e);
        }
        void InternalConnectionStatusChanged(object sender, bool e)
        {
            // Binder callbacks are moved onto the queue so that state changes happen in the same
            // place as Connect.
            Queue.InvokeAsync(() =>
            {
                if (e)
                {
                    State = ServiceConnectionState.Connected;
                }
                else
                {
                    // The binding is released with the system before the wrapper is disposed.
                    Context.UnbindService(ActiveConnection);
                    DropConnection();
                }
            });
        }
        public void Connect()
        {
            Queue.InvokeAsync(InternalConnect);
        }
        public void Run(CancellationToken tok)
        {
            // The cleanup is queued before Quit is called.
            tok.Register(() =>
            {
                Queue.InvokeAsync(() =>
                {
                    if (ActiveConnection != null)
                    {
                        Context.UnbindService(ActiveConnection);
                        DropConnection();
                    }
                });
                Queue.Quit();
            });
        }
    }
}
