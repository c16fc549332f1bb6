// Stand-in for Android (Xamarin.Android's Mono.Android), which can't be had or run here: Android.OS with a
// real message loop (Looper, Handler, Messenger) and the device's Build and power state. Not the real Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        Q = 29
    }

    /// The device's build values, as the device under test has them.
    public static class Build
    {
        public static string Device { get; set; }
        public static string Model { get; set; }
        public static string Product { get; set; }
        public static string Brand { get; set; }
        public static string Manufacturer { get; set; }

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
            public static string Release { get; set; }
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        /// Packages that the user excluded from battery optimisation.
        public ISet<string> IgnoringBatteryOptimizations { get; } = new HashSet<string>();
        public bool IsDeviceIdleMode { get; set; }
        public bool IsPowerSaveMode { get; set; }

        public bool IsIgnoringBatteryOptimizations(string packageName) => IgnoringBatteryOptimizations.Contains(packageName);
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
    }

    public interface IBinder
    {
    }

    /// A thread's message queue: Prepare on the thread, then Loop until QuitSafely.
    public class Looper : Java.Lang.Object
    {
        static readonly ThreadLocal<Looper> _current = new ThreadLocal<Looper>();
        static readonly Lazy<Looper> _main = new Lazy<Looper>(StartMainLooper);

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Thread Thread { get; private set; }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == Thread;

        /// The app's main thread.
        public static Looper MainLooper => _main.Value;

        static Looper StartMainLooper()
        {
            Looper looper = null;
            var ready = new ManualResetEventSlim(false);
            var t = new System.Threading.Thread(() =>
            {
                Prepare();
                looper = MyLooper();
                ready.Set();
                Loop();
            }) { IsBackground = true, Name = "main" };
            t.Start();
            ready.Wait();
            return looper;
        }

        public static void Prepare()
        {
            if (_current.Value != null)
                throw new InvalidOperationException("This thread has a looper already");
            _current.Value = new Looper() { Thread = System.Threading.Thread.CurrentThread };
        }

        public static Looper MyLooper() => _current.Value;

        /// Runs the queue of this thread's looper until it quits.
        public static void Loop()
        {
            var me = MyLooper() ?? throw new InvalidOperationException("No looper on this thread");
            foreach (var action in me._queue.GetConsumingEnumerable())
                action();
        }

        internal bool Enqueue(Action action)
        {
            try
            {
                _queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// Runs what is queued, then stops.
        public void QuitSafely() => _queue.CompleteAdding();
    }

    public class Handler : Java.Lang.Object
    {
        public Looper Looper { get; }

        /// A handler on the calling thread's looper.
        public Handler() : this(Looper.MyLooper() ?? throw new InvalidOperationException("No looper on this thread"))
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper;
        }

        public bool Post(Action action) => Looper.Enqueue(action);

        public bool SendMessage(Message msg) => Looper.Enqueue(() => DispatchMessage(msg));

        public void DispatchMessage(Message msg) => HandleMessage(msg);

        /// Messages that no subclass handled end here; the stand-in counts them.
        public virtual void HandleMessage(Message msg)
        {
            Interlocked.Increment(ref _unhandled);
        }

        int _unhandled;

        public int UnhandledMessages => _unhandled;
    }

    /// Sends messages to a handler, also across a service binding through its Binder.
    public class Messenger : Java.Lang.Object
    {
        class MessengerBinder : Java.Lang.Object, IBinder
        {
            public Handler Target;
        }

        readonly MessengerBinder _binder;

        public Messenger(Handler target)
        {
            _binder = new MessengerBinder() { Target = target };
        }

        public Messenger(IBinder target)
        {
            _binder = target as MessengerBinder ?? throw new ArgumentException("Not a Messenger's binder");
        }

        public IBinder Binder => _binder;

        public void Send(Message message)
        {
            if (IsDisposed || !_binder.Target.SendMessage(message))
                throw new RemoteException("Target is gone");
        }
    }

    public class RemoteException : Exception
    {
        public RemoteException(string message) : base(message)
        {
        }
    }
}
