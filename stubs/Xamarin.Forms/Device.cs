// Stand-in for Xamarin.Forms (not served by NuGet here): Device's main-thread calls over one
// dispatcher thread that runs posted actions in order. Not the real Xamarin.Forms.
using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        /// False only on the main thread.
        public static bool IsInvokeRequired => !MainThreadDispatcher.Main.IsCurrentThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            MainThreadDispatcher.Main.Post(action);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    /// The app's main thread: one background thread that runs posted actions in order.
    public class MainThreadDispatcher
    {
        public static readonly MainThreadDispatcher Main = new MainThreadDispatcher();

        readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();
        readonly System.Threading.Thread _thread;

        MainThreadDispatcher()
        {
            _thread = new System.Threading.Thread(Run) { IsBackground = true, Name = "Main thread" };
            _thread.Start();
        }

        public bool IsCurrentThread => System.Threading.Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            _queue.Add(action);
        }

        void Run()
        {
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Main thread: " + e);
                }
            }
        }
    }
}
