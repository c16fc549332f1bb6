/*
 * An Exception subclass with an empty parameterless constructor and no fields.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class DetectorRemoved : Exception
    {
        public DetectorRemoved() { }
    }
}
