/*
 * An Exception subclass with a parameterless constructor and no added members.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class CustomerNotFoundException : Exception
    {
        public CustomerNotFoundException() { }
    }
}
