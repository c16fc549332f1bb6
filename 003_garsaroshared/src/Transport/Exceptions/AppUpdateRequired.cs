/*
 * An Exception subclass with only a parameterless constructor and no extra data.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class AppUpdateRequired : Exception
    {
        public AppUpdateRequired() : base() { }
    }
}
