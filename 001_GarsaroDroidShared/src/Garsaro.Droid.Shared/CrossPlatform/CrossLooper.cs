using System;
using System.Threading;
using Android.OS;
using Garsaro.Attributes;
using Garsaro.MobileApp.Shared.Interfaces;

namespace Garsaro.Droid.Shared.CrossPlatform
{
    public class CrossLooper : ICrossLooper
    {
        Handler _handler;

        public CrossLooper(Handler handler)
        {
            _handler = handler;
        }

        public void InvokeAsync(Action<Action> action, Action done)
        {
            _handler.Post(() => 
            {
                action?.Invoke(done);
            });
        }

        public void InvokeSync(Action action) 
        {
            if(_handler.Looper.IsCurrentThread)
            {
                action?.Invoke();
                return;
            }

            ManualResetEvent ev = new ManualResetEvent(false);
            _handler.Post(() =>
            {
                action?.Invoke();
                ev.Set();
            });
            ev.WaitOne();
        }

        public void Quit() => _handler.Looper.QuitSafely();
    }

    [NanoPlatformImplementation(typeof(ICrossLooperHandler))]
    public class CrossLooperHandler : ICrossLooperHandler
    {
        public bool InvokeRequiered => !Looper.MainLooper.IsCurrentThread;

        public ICrossLooper CreateLooper()
        {
            ICrossLooper retVal = null;
            ManualResetEvent ev = new ManualResetEvent(false);
            Thread t = new Thread(() =>
            {
                Looper.Prepare();
                retVal = new CrossLooper(new Handler(Looper.MyLooper()));
                ev.Set();
                Looper.Loop();
            });
            t.Start();
            ev.WaitOne();
            return retVal;
        }

        public ICrossLooper GetMainLooper() => new CrossLooper(new Handler(Looper.MainLooper));
    }
}
