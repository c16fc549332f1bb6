/*
 * An Exception subclass whose only constructor passes a message to its base.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class ApnPushResponseException : Exception
    {
        public ApnPushResponseException(string message) : base(message)
        {
        }
    }

}
