/*
 * Json.NET contract resolver that excludes every property carrying attribute T from both
 * serialization and deserialization, while other properties keep default behavior; the static
 * Instance can be shared.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace garsaro.shared.Attributes
{
    public class IgnoreContractResolver<T> : DefaultContractResolver where T : Attribute
    {
        public static readonly IgnoreContractResolver<T> Instance = new IgnoreContractResolver<T>();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);
            // Only an exact type match counts, so subclasses of T are not hidden, and inherit
            // false limits the check to attributes on the member itself.
            var p = prop.AttributeProvider.GetAttributes(false).Where(n => n.GetType() == typeof(T)).FirstOrDefault();
            if (p != null)
            {
                prop.ShouldSerialize = (instance) => false;
                prop.ShouldDeserialize = (instance) => false;
            }
            return prop;
        }
    }
}
