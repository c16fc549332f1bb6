/*
 * An Exception subclass carrying no message or data, only its type.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class DetectorInfoNeverReceived : Exception
    {
        public DetectorInfoNeverReceived() { }
    }
}
