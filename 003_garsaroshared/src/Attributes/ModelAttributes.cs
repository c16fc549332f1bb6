using System;
using garsaro.shared.GateModel;

namespace garsaro.shared.Attributes
{
    /// Name of the Mongo collection that a class and its subclasses are stored in.
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MongoCollectionNameAttribute : Attribute
    {
        public string Name { get; }

        public MongoCollectionNameAttribute(string name)
        {
            Name = name;
        }
    }

    /// Marks a class that is stored with its type name, so that it comes back as the same type.
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MongoStrongTypedAttribute : Attribute
    {
    }

    /// Title shown for a setting.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TitleAttribute : Attribute
    {
        public string Title { get; }

        public TitleAttribute(string title)
        {
            Title = title;
        }
    }

    /// Marks a method that stands in for the property of the characteristic with this UUID.
    [AttributeUsage(AttributeTargets.Method)]
    public abstract class GattCharacteristicMethodAttribute : Attribute
    {
        public IUUID UUID { get; }

        protected GattCharacteristicMethodAttribute(ushort uuid)
        {
            UUID = new UUID16(uuid);
        }

        protected GattCharacteristicMethodAttribute(string uuid)
        {
            UUID = new UUID128(uuid);
        }
    }

    /// Marks the method that reads the characteristic with this UUID in place of its property.
    public class GattCharacteristicReadAttribute : GattCharacteristicMethodAttribute
    {
        public GattCharacteristicReadAttribute(ushort uuid) : base(uuid) { }

        public GattCharacteristicReadAttribute(string uuid) : base(uuid) { }
    }

    /// Marks the method that writes the characteristic with this UUID in place of its property.
    public class GattCharacteristicWriteAttribute : GattCharacteristicMethodAttribute
    {
        public GattCharacteristicWriteAttribute(ushort uuid) : base(uuid) { }

        public GattCharacteristicWriteAttribute(string uuid) : base(uuid) { }
    }
}
