/*
 * An Exception subclass with an empty constructor and no members of its own.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class TimeOutException : Exception
    {
        public TimeOutException() { }
    }
}
