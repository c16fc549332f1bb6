// Stand-in for Android (Xamarin.Android's Mono.Android), which can't be had or run here: Java.Lang.Object
// and Android.Runtime, as far as Garsaro.Droid.Shared uses them. Not the real Android.
using System;

namespace Java.Lang
{
    /// Base of the Java peers.
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// Marks a parameter whose Java int is bound as an enum.
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}
