/*
 * An Exception subclass that only passes its message on to the base class.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class CommandResultMalFormat : Exception
    {
        public CommandResultMalFormat(String message) : base(message) { }
    }
}
