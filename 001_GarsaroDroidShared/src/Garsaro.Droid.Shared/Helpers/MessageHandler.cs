/*
 * An Android Handler that hands each message to a settable callback first; the base Handler
 * processes it only when the callback is missing or returns false.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Garsaro.Droid.Shared.Helpers
{
    public class MessageHandler : Handler
    {
        public Func<Message, bool> OnHandleMessage { get; set; }

        public override void HandleMessage(Message msg)
        {
            if (OnHandleMessage == null || !OnHandleMessage(msg))
            {
                base.HandleMessage(msg);
            }
        }
    }
}
