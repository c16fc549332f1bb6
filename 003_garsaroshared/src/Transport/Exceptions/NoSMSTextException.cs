/*
 * An Exception subclass with an empty constructor, so it carries only its type.
 */
using System;

namespace garsaro.shared.Transport.Exceptions
{
    public class NoSMSTextException : Exception
    {
        public NoSMSTextException()
        {
        }
    }
}
