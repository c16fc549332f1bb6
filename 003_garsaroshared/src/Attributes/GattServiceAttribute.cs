/*
 * Tags an interface or class with a GATT service UUID, given as a 16-bit number or a 128-bit
 * string, and finds which type in a hierarchy carries a given UUID. FindImplementor checks the
 * type's own attributes first. It then recurses up the base-class chain, then into each
 * implemented interface in order, and returns the first match or null.
 */
using System;
using System.Linq;
using System.Reflection;
using garsaro.shared.GateModel;

namespace garsaro.shared.Attributes
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class GattServiceAttribute : Attribute
    {
        public IUUID UUID { get; }

        public GattServiceAttribute (ushort uuid)
        {
            UUID = new UUID16(uuid);
        }

        public GattServiceAttribute(string uuid)
        {
            UUID = new UUID128(uuid);
        }

        public static TypeInfo FindImplementor(TypeInfo info,Guid uuid)
        {
            TypeInfo outp = null;
            // Several attributes may sit on one type, and any match counts; comparison is by Guid,
            // so short and long forms match whenever their ToGuid values are equal.
            if (info.GetCustomAttributes<GattServiceAttribute>().Any(attr => attr.UUID.ToGuid() == uuid))
            {
                outp = info;
            }
            else
            {
                // The base-class path wins over interfaces; for an interface BaseType is null, so
                // the search goes straight to its inherited interfaces.
                if (info.BaseType != null)
                {
                    outp = FindImplementor(info.BaseType.GetTypeInfo(), uuid);
                }
                if (outp == null)
                {
                    foreach (var typ in info.ImplementedInterfaces)
                    {
                        outp = FindImplementor(typ.GetTypeInfo(), uuid);
                        if (outp != null) break;
                    }
                }
            }
            return outp;
        }
    }
}
