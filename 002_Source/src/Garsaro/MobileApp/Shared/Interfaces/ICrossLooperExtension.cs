/*
 * Posts a plain Action to an ICrossLooper by wrapping it in the delegate form the looper takes. A
 * null looper drops the action.
 */
using System;

namespace Garsaro.MobileApp.Shared.Interfaces
{
    public static class ICrossLooperExtension
    {
        public static void InvokeAsync(this ICrossLooper looper, Action a)
        {
            if (looper != null)
                looper.InvokeAsync((Action d) => { a(); }, null);
        }
    }
}
