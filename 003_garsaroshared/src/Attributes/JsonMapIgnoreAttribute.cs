/*
 * Property-only marker attribute carrying no data beyond its presence.
 */
using System;

namespace garsaro.shared.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonMapIgnoreAttribute : Attribute
    {
        public JsonMapIgnoreAttribute() { }
    }
}
