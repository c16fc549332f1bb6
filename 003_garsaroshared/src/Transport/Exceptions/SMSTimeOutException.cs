/*
 * An Exception subclass with only a parameterless constructor that calls its base.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class SMSTimeOutException : Exception
    {
        public SMSTimeOutException() : base() { }
    }
}
