/*
 * An Exception subclass that carries only the message passed to its base constructor.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class SMSFailureException : Exception
    {
        public SMSFailureException(string message) : base(message)
        {
        }
    }
}
