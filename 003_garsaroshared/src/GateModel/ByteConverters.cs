using System;
using System.Reflection;
using System.Text;
using garsaro.shared.GateModel;
using Newtonsoft.Json;

namespace garsaro.shared.GateModel
{
    /// Names the IByteConverter that turns a GATT property into bytes and back.
    [AttributeUsage(AttributeTargets.Property)]
    public class ByteConverterAttribute : Attribute
    {
        public Type Converter { get; }

        public ByteConverterAttribute(Type converter)
        {
            Converter = converter;
        }
    }

    public class GateInterfaceId
    {
        public string id { get; set; }
    }

    public class GateSettings
    {
        public GateWiredSettings wired { get; set; }
        public GateWifiSettings wifi { get; set; }
    }

    public class GateStatus
    {
    }
}

namespace garsaro.shared
{
    /// A value as its JSON text in UTF-8.
    public class JsonByteConverter : IByteConverter
    {
        public byte[] ToBytes(object inp)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(inp));
        }

        public object FromBytes(byte[] inp, Type targetType, int idx)
        {
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(inp, idx, inp.Length - idx), targetType);
        }
    }

    /// Byte forms of GATT property values.
    public static class ByteConverters
    {
        public static readonly byte[] Empty = new byte[0];

        public static Func<object, byte[]> ToBytes(PropertyInfo info)
        {
            var cvt = Converter(info);
            if (cvt != null)
                return cvt.ToBytes;
            return ToBytes;
        }

        public static Func<byte[], object> FromBytes(PropertyInfo info)
        {
            var cvt = Converter(info);
            var type = info.PropertyType;
            if (cvt != null)
                return d => cvt.FromBytes(d, type, 0);
            return d => FromBytes(d, type);
        }

        static IByteConverter Converter(PropertyInfo info)
        {
            var attr = info.GetCustomAttribute<ByteConverterAttribute>();
            return attr != null ? (IByteConverter)Activator.CreateInstance(attr.Converter) : null;
        }

        public static byte[] ToBytes(object value)
        {
            switch (value)
            {
                case byte[] b: return b;
                case string s: return Encoding.UTF8.GetBytes(s);
                case bool b: return new[] { (byte)(b ? 1 : 0) };
                case byte b: return new[] { b };
                case short v: return BitConverter.GetBytes(v);
                case ushort v: return BitConverter.GetBytes(v);
                case int v: return BitConverter.GetBytes(v);
                case uint v: return BitConverter.GetBytes(v);
                case long v: return BitConverter.GetBytes(v);
                case ulong v: return BitConverter.GetBytes(v);
                case float v: return BitConverter.GetBytes(v);
                case double v: return BitConverter.GetBytes(v);
            }
            throw new NotSupportedException("No byte form for " + value.GetType().Name);
        }

        public static object FromBytes(byte[] data, Type type)
        {
            if (type == typeof(byte[])) return data;
            if (type == typeof(string)) return Encoding.UTF8.GetString(data);
            if (type == typeof(bool)) return data[0] != 0;
            if (type == typeof(byte)) return data[0];
            if (type == typeof(short)) return BitConverter.ToInt16(data, 0);
            if (type == typeof(ushort)) return BitConverter.ToUInt16(data, 0);
            if (type == typeof(int)) return BitConverter.ToInt32(data, 0);
            if (type == typeof(uint)) return BitConverter.ToUInt32(data, 0);
            if (type == typeof(long)) return BitConverter.ToInt64(data, 0);
            if (type == typeof(ulong)) return BitConverter.ToUInt64(data, 0);
            if (type == typeof(float)) return BitConverter.ToSingle(data, 0);
            if (type == typeof(double)) return BitConverter.ToDouble(data, 0);
            throw new NotSupportedException("No byte form for " + type.Name);
        }
    }
}
