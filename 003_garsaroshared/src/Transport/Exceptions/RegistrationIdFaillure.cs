/*
 * An Exception subclass with no message or data beyond its own type.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class RegistrationIdFaillure : Exception
    {
        public RegistrationIdFaillure() { }
    }
}
