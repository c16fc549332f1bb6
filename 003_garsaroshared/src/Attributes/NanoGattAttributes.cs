/*
 * Turns properties marked as GATT characteristics or descriptors into reflection-based delegates
 * that read, write and validate the property's value as bytes. A caller first enumerates marked
 * properties with GetCharacteristics or GetDescriptors. It then asks GetReadFunc, GetWriteFunc and
 * GetValidateFunc for delegates bound to one object instance. Byte converters come from
 * ByteConverters and are looked up once, when each delegate is built.
 */
using garsaro.shared;
using garsaro.shared.BaseClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace garsaro.shared.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class GattCharacteristicAttribute : Attribute
    {
        public GateModel.IUUID UUID { get; set; }
        public GateModel.GattProperty Properties { get; set; }
        public GateModel.GattProperty Secure { get; set; }
        public GateModel.GattProperty Locked { get; set; }
        public bool Notify { get; set; }
        public bool Indicate { get; set; }
        public string Description { get; set; }

        public GattCharacteristicAttribute(ushort uuid, string description= null, GateModel.GattProperty properties= GateModel.GattProperty.None,
            GateModel.GattProperty secure= GateModel.GattProperty.None, GateModel.GattProperty locked= GateModel.GattProperty.None, bool notify = false, bool indicate = false)
        {
            UUID = new GateModel.UUID16(uuid);
            Properties = properties;
            Secure = secure;
            Locked = locked;
            Notify = notify;
            Indicate =indicate;
            Description = description;
        }

        /// <summary>
        /// The string form parses its text with Guid.Parse when the attribute is instantiated, so a
        /// malformed string throws when reflection reads the attribute, not at compile time.
        /// </summary>
        public GattCharacteristicAttribute(string uuid, string description = null, GateModel.GattProperty properties = GateModel.GattProperty.None,
            GateModel.GattProperty secure = GateModel.GattProperty.None, GateModel.GattProperty locked= GateModel.GattProperty.None, bool notify = false, bool indicate = false)
        {
            UUID = new GateModel.UUID128(uuid);
            Properties = properties;
            Secure = secure;
            Locked = locked;
            Notify = notify;
            Indicate = indicate;
            Description = description;
        }

        /// <summary>
        /// Lazily yields each public property that carries the characteristic attribute directly,
        /// paired with its PropertyInfo; inherit is false, so an attribute declared only on an
        /// overridden base property is not seen.
        /// </summary>
        public static IEnumerable<Tuple<GattCharacteristicAttribute, PropertyInfo>> GetCharacteristics(TypeInfo info)
        {
            foreach (var i in info.GetProperties())
            {
                var attr = i.GetCustomAttribute<GattCharacteristicAttribute>(false);
                if (attr != null)
                    yield return new Tuple<GattCharacteristicAttribute, PropertyInfo>(attr, i);
            }
        }

        /// <summary>
        /// Returns null when the property has no public getter. Otherwise the returned delegate
        /// converts the fetched value with the property's ToBytes converter, and a null value
        /// becomes ByteConverters.Empty without being converted.
        /// </summary>
        public static Func<T, byte[]> GetReadFunc<T>(PropertyInfo info, object o)
        {
            MethodInfo getMethod;

            if (info.CanRead)
            {
                getMethod = info.GetMethod;
                if (getMethod.IsPublic)
                {
                    var cvt = ByteConverters.ToBytes(info);

                    var attr = info.GetCustomAttribute<GattCharacteristicAttribute>();

                    if (attr != null)
                    {
                        // Replaces the getter with the first public method on the object's runtime
                        // type whose read attribute UUID equals this characteristic's UUID; if
                        // several methods match, reflection's method order decides which one is
                        // used.
                        var m = o.GetType()
                            .GetTypeInfo()
                            .GetMethods()
                            .Where(n => n.GetCustomAttribute<GattCharacteristicReadAttribute>()?.UUID?.Equals(attr.UUID) == true)
                            .FirstOrDefault();

                        if (m != null)
                        {
                            // The read method is called with the caller's context as its only
                            // argument, so it must take one parameter compatible with T. Its
                            // result still goes through the property's converter.
                            return c =>
                            {
                                var val = m.Invoke(o, new object[] { c });
                                if (val != null)
                                    return cvt(val);
                                else
                                    return ByteConverters.Empty;
                            };
                        }
                    }

                    // Without a matching read method the context is ignored and the getter runs
                    // with no arguments. Exceptions it throws arrive wrapped in
                    // TargetInvocationException.
                    return c =>
                    {
                        var val = getMethod.Invoke(o, null);
                        if (val != null)
                            return cvt(val);
                        else
                            return ByteConverters.Empty;
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetReadFunc for writes. It returns null when there is no public setter.
        /// Otherwise it returns a delegate that decodes the bytes with the property's FromBytes
        /// converter before storing them, preferring a write method matched by UUID, which also
        /// receives the context.
        /// </summary>
        public static Action<T, byte[]> GetWriteFunc<T>(PropertyInfo info, object o)
        {
            MethodInfo setMethod;

            if (info.CanWrite)
            {
                setMethod = info.SetMethod;
                if (setMethod.IsPublic)
                {
                    var cvt = ByteConverters.FromBytes(info);

                    var attr = info.GetCustomAttribute<GattCharacteristicAttribute>();

                    if (attr != null)
                    {
                        var m = o.GetType()
                            .GetTypeInfo()
                            .GetMethods()
                            .Where(n => n.GetCustomAttribute<GattCharacteristicWriteAttribute>()?.UUID?.Equals(attr.UUID) == true)
                            .FirstOrDefault();

                        if (m != null)
                        {
                            return (c, d) =>
                            {
                                if (d != null)
                                    m.Invoke(o, new object[] { c, cvt(d) });
                                else
                                    m.Invoke(o, new object[] { c, null });
                            };
                        }
                    }

                    return (c, d) =>
                    {
                        // A one-element array holding null sets a reference-type property to null.
                        // For a value-type property the runtime passes a zero-initialized value
                        // instead.
                        if (d != null)
                            setMethod.Invoke(o, new object[] { cvt(d) });
                        else
                            setMethod.Invoke(o, new Object[1]);
                    };
                }
            }

            return null;
        }

        /// <summary>
        /// The delegate built here is never null. A public method named Validate plus the property
        /// name and taking (T, property type), such as ValidateName(T, string) for a property Name,
        /// decides the result. Without one, a value is valid when the converter can decode it. Any
        /// exception, whether from decoding or from the validator, yields false.
        /// </summary>
        public static Func<T, byte[], bool> GetValidateFunc<T>(PropertyInfo info, object o)
        {
            {
                var v = o.GetType().GetTypeInfo().GetMethod("Validate" + info.Name, new Type[] { typeof(T), info.PropertyType });
                if (v != null && v.IsPublic)
                {
                    var cvt = ByteConverters.FromBytes(info);
                    return (c, d) =>
                    {
                        try
                        {
                            return (bool)v.Invoke(o, new object[] { c, cvt(d) });
                        }
                        catch
                        {
                            return false;
                        }
                    };
                }
            }
            {
                var cvt = ByteConverters.FromBytes(info);
                return (c, d) =>
                {
                    try
                    {
                        // The decoded value is discarded; only whether decoding threw matters.
                        var v = cvt(d);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                };
            }
        }
    } 

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class GattDescriptorAttribute : Attribute
    {
        public GateModel.IUUID UUID { get; set; }
        public GateModel.IUUID CharacteristicUUID { get; set; }
        public GateModel.GattProperty Properties { get; set; }
        public GateModel.GattProperty Secure { get; set; }
        public GateModel.GattProperty Locked { get; set; }

        /// <summary>
        /// A number becomes a UUID16 and a string a UUID128, chosen separately for the descriptor
        /// and for its owning characteristic.
        /// </summary>
        public GattDescriptorAttribute(ushort uuid, ushort characteristicUUID, GateModel.GattProperty properties = GateModel.GattProperty.None,
            GateModel.GattProperty secure= GateModel.GattProperty.None, GateModel.GattProperty locked= GateModel.GattProperty.None)
        {
            UUID = new GateModel.UUID16(uuid);
            CharacteristicUUID = new GateModel.UUID16(characteristicUUID);
            Properties = properties;
            Secure = secure;
            Locked = locked;
        }

        public GattDescriptorAttribute(ushort uuid, string characteristicUUID, GateModel.GattProperty properties = GateModel.GattProperty.None,
            GateModel.GattProperty secure= GateModel.GattProperty.None, GateModel.GattProperty locked= GateModel.GattProperty.None)
        {
            UUID = new GateModel.UUID16(uuid);
            CharacteristicUUID = new GateModel.UUID128(characteristicUUID);
            Properties = properties;
            Secure = secure;
            Locked = locked;
        }

        /// <summary>
        /// The constructors taking a string descriptor UUID accept no locked flags, so Locked keeps
        /// its default there.
        /// </summary>
        public GattDescriptorAttribute(string uuid, ushort characteristicUUID, GateModel.GattProperty properties = GateModel.GattProperty.None,
            GateModel.GattProperty secure= GateModel.GattProperty.None)
        {
            UUID = new GateModel.UUID128(uuid);
            CharacteristicUUID = new GateModel.UUID16(characteristicUUID);
            Properties = properties;
            Secure = secure;
        }

        public GattDescriptorAttribute(string uuid, string characteristicUUID, GateModel.GattProperty properties = GateModel.GattProperty.None,
            GateModel.GattProperty secure= GateModel.GattProperty.None)
        {
            UUID = new GateModel.UUID128(uuid);
            CharacteristicUUID = new GateModel.UUID128(characteristicUUID);
            Properties = properties;
            Secure = secure;
        }

        /// <summary>
        /// Yields descriptors bound to one characteristic, including attributes inherited from
        /// overridden properties. UUID equality never matches a UUID16 with a UUID128, so a
        /// descriptor declared with a numeric characteristic UUID is not found when the
        /// characteristic is passed in 128-bit form.
        /// </summary>
        public static IEnumerable<Tuple<GattDescriptorAttribute, PropertyInfo>> GetDescriptors(TypeInfo info, GateModel.IUUID characteristic)
        {
            foreach (var i in info.GetProperties())
            {
                GattDescriptorAttribute attr = i.GetCustomAttribute<GattDescriptorAttribute>(true);
                if (attr != null && attr.CharacteristicUUID.Equals(characteristic))
                    yield return new Tuple<GattDescriptorAttribute, PropertyInfo>(attr, i);
            }
        }
    }
}
