/*
 * Defines the 16-bit and 128-bit UUID types used as GATT identifiers, with a conversion from the
 * short form to a full GUID. Also defines plain holders for Wi-Fi scan results.
 */
using System;
using System.Text;

namespace garsaro.shared.GateModel
{
    public class UUID16 : IUUID, IEquatable<IUUID>
    {
        public ushort Value;

        public byte Size => 2;
        public byte[] Data => BitConverter.GetBytes(Value);

        public UUID16(ushort v)
        {
            Value = v;
        }
        public UUID16()
        {
            Value = 0;
        }
        /// <summary>
        /// Equality never crosses widths: a UUID16 equals only another UUID16, so it never equals
        /// the UUID128 built from the same number.
        /// </summary>
        public bool Equals(IUUID v)
        {

            return (v is UUID16 _v) && _v.Value == this.Value;
        }
        public override bool Equals(object obj)
        {
            // An int is cast to ushort before comparing, so only its low 16 bits count.
            if (obj is int l)
                return (ushort)l == Value;
            if (obj is ushort s)
                return s == Value;

            return Equals(obj as IUUID);
        }
        public override string ToString()
        {
            return string.Format("0x{0:X4}", Value);
        }
        public override int GetHashCode()
        {
            return Value;
        }

        public Guid ToGuid()
        {
            return UUID128.ToGuid(this);
        }
    }

    public class UUID128 : IUUID, IEquatable<IUUID>
    {
        public static readonly UUID128 BaseUUID = new UUID128("00000000-0000-1000-8000-00805F9B34FB");

        public Guid Value;

        public byte Size => 16;
        public byte[] Data => Value.ToByteArray();

        public UUID128(string uuid)
        {
            Value = Guid.Parse(uuid);
        }
        public UUID128(Guid uuid)
        {
            Value = uuid;
        }

        public UUID128(byte[] data)
        {
            Value = new Guid(data);
        }
        public UUID128()
        {
            Value = Guid.Empty;
        }

        public UUID128(ushort uuid)
        {
            Value = ToGuid(new UUID16(uuid));
        }

        public bool Equals(IUUID v)
        {
            return (v is UUID128 _v) && _v.Value == this.Value;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as IUUID);
        }
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Writes the short value into the first two bytes of a fresh copy of BaseUUID; ToByteArray
        /// returns a new array, so BaseUUID itself is unchanged. On a little-endian host 0x180F
        /// gives bytes 0F 18. Because Guid stores its first group little-endian, the result's first
        /// group reads 0000180F, followed by the rest of BaseUUID.
        /// </summary>
        public static Guid ToGuid(UUID16 uuid)
        {
            byte[] data = BaseUUID.Data;
            data[0] = uuid.Data[0];
            data[1] = uuid.Data[1];
            return new Guid(data);
        }

        public Guid ToGuid()
        {
            return Value;
        }
    }

    public class  WifiInfo
    {
        public string Address { get; set; }
        public string SSID { get; set; }
        public bool UseKey { get; set; }
        public string Quality { get; set; }
    }

    public class  WifiInfoReturn
    {
        public WifiInfo[] list { get; set; }
    }
}
