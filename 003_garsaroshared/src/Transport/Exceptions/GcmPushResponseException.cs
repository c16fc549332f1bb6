/*
 * An Exception subclass whose single constructor passes a message to its base.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class GcmPushResponseException : Exception
    {
        public GcmPushResponseException(string message) : base(message)
        {
        }
    }
}
