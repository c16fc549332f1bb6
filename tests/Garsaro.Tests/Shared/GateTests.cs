using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using garsaro.shared;
using garsaro.shared.Attributes;
using garsaro.shared.GateModel;
using Newtonsoft.Json;
using Xunit;

namespace Garsaro.Tests.Shared
{
    /// A gate's firmware side of the Garsaro GATT service.
    public class FirmwareGate : INanoGateService
    {
        public List<string> Commands = new List<string>();
        public byte[] Unlocked;

        public string Model => "NanoGate";
        public string Version => "1.0";
        public ushort MaxValueLength { get; set; } = 20;
        public GateSettings Settings { get; set; } = new GateSettings();
        public bool Debug { get; set; }
        public byte[] CommandResult => new byte[] { 1, 2 };
        public string CommandRequest { get; set; }
        public byte[] ConnectionID => new byte[] { 9 };
        public byte[] Unlock { set { Unlocked = value; } }
        public GateStatus Status => new GateStatus();

        [GattDescriptor(0x2901, 0x3A00)]
        public string ModelDescription => "Model name";

        [GattCharacteristicRead(0x3A01)]
        public string ReadVersion(string connection) => "v1-" + connection;

        [GattCharacteristicWrite(0x3A07)]
        public void WriteCommand(string connection, string command) => Commands.Add(connection + ":" + command);

        public bool ValidateMaxValueLength(string connection, ushort value) => value <= 512;
    }

    public class S10_GattModel
    {
        [GattService(0x1111), GattService(0x2222)]
        interface ITwoServices { }

        static readonly Guid ServiceGuid = new Guid("00004C4E-0000-1000-8000-00805F9B34FB");

        static Dictionary<string, PropertyInfo> Characteristics(TypeInfo service) =>
            GattCharacteristicAttribute.GetCharacteristics(service).ToDictionary(t => t.Item2.Name, t => t.Item2);

        [Fact]
        public void S10_FirmwareServesTheServiceThroughTheReflectionHelpers()
        {
            var gate = new FirmwareGate();
            var service = GattServiceAttribute.FindImplementor(typeof(FirmwareGate).GetTypeInfo(), ServiceGuid);
            Assert.Equal(typeof(INanoGateService).GetTypeInfo(), service);
            var ch = Characteristics(service);
            Assert.Equal(10, ch.Count);

            Assert.Equal("NanoGate", Encoding.UTF8.GetString(GattCharacteristicAttribute.GetReadFunc<string>(ch["Model"], gate)("c1")));
            Assert.Equal("v1-c1", Encoding.UTF8.GetString(GattCharacteristicAttribute.GetReadFunc<string>(ch["Version"], gate)("c1")));
            Assert.Equal(BitConverter.GetBytes((ushort)20), GattCharacteristicAttribute.GetReadFunc<string>(ch["MaxValueLength"], gate)("c1"));

            var settings = new GateSettings { wifi = new GateWifiSettings { ssid = "site", id = "wlan0" } };
            GattCharacteristicAttribute.GetWriteFunc<string>(ch["Settings"], gate)("c1", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(settings)));
            Assert.Equal("site", gate.Settings.wifi.ssid);
            Assert.Equal(JsonConvert.SerializeObject(settings), Encoding.UTF8.GetString(GattCharacteristicAttribute.GetReadFunc<string>(ch["Settings"], gate)("c1")));

            GattCharacteristicAttribute.GetWriteFunc<string>(ch["CommandRequest"], gate)("c1", Encoding.UTF8.GetBytes("reboot"));
            Assert.Equal(new[] { "c1:reboot" }, gate.Commands);
            Assert.Null(gate.CommandRequest);
            GattCharacteristicAttribute.GetWriteFunc<string>(ch["Debug"], gate)("c1", new byte[] { 1 });
            Assert.True(gate.Debug);
        }

        [Fact]
        public void S10_ReadOnlyWriteOnlyNullAndUnknownService()
        {
            var gate = new FirmwareGate();
            var ch = Characteristics(typeof(INanoGateService).GetTypeInfo());
            Assert.Null(GattCharacteristicAttribute.GetReadFunc<string>(ch["Unlock"], gate));
            Assert.Null(GattCharacteristicAttribute.GetWriteFunc<string>(ch["Model"], gate));
            GattCharacteristicAttribute.GetWriteFunc<string>(ch["Unlock"], gate)("c", new byte[] { 7 });
            Assert.Equal(new byte[] { 7 }, gate.Unlocked);
            gate.Settings = null;
            Assert.Empty(GattCharacteristicAttribute.GetReadFunc<string>(ch["Settings"], gate)("c"));
            Assert.Null(GattServiceAttribute.FindImplementor(typeof(FirmwareGate).GetTypeInfo(), Guid.NewGuid()));
            Assert.Equal(typeof(ITwoServices).GetTypeInfo(), GattServiceAttribute.FindImplementor(typeof(ITwoServices).GetTypeInfo(), new UUID16(0x2222).ToGuid()));
        }

        [Fact]
        public void S10_ValidateUsesValidateMethodsElseTheConversion()
        {
            var gate = new FirmwareGate();
            var ch = Characteristics(typeof(INanoGateService).GetTypeInfo());
            var maxLen = GattCharacteristicAttribute.GetValidateFunc<string>(ch["MaxValueLength"], gate);
            Assert.True(maxLen("c", BitConverter.GetBytes((ushort)100)));
            Assert.False(maxLen("c", BitConverter.GetBytes((ushort)600)));
            Assert.False(maxLen("c", new byte[0]));
            var debug = GattCharacteristicAttribute.GetValidateFunc<string>(ch["Debug"], gate);
            Assert.True(debug("c", new byte[] { 0 }));
            Assert.False(debug("c", new byte[0]));
            Assert.False(GattCharacteristicAttribute.GetValidateFunc<string>(ch["Settings"], gate)("c", Encoding.UTF8.GetBytes("{bad")));
        }

        [Fact]
        public void S10_DescriptorsOfACharacteristic()
        {
            var d = GattDescriptorAttribute.GetDescriptors(typeof(FirmwareGate).GetTypeInfo(), new UUID16(0x3A00)).Single();
            Assert.Equal("ModelDescription", d.Item2.Name);
            Assert.Equal(new UUID16(0x2901), d.Item1.UUID);
            Assert.Empty(GattDescriptorAttribute.GetDescriptors(typeof(FirmwareGate).GetTypeInfo(), new UUID16(0x3A01)));
        }

        [Fact]
        public void S10_UuidConversionAndEquality()
        {
            Assert.Equal(ServiceGuid, new UUID16(0x4C4E).ToGuid());
            Assert.Equal(new UUID128(ServiceGuid), new UUID128(0x4C4E));
            Assert.Equal(new UUID128(ServiceGuid), new UUID128(ServiceGuid.ToByteArray()));
            Assert.Equal(new UUID128(ServiceGuid).Data.Length, new UUID128(ServiceGuid).Size);
            Assert.Equal("0x4C4E", new UUID16(0x4C4E).ToString());
            Assert.True(new UUID16(0x4C4E).Equals(0x4C4E));
            Assert.True(new UUID16(0x4C4E).Equals((object)(ushort)0x4C4E));
            Assert.False(new UUID16(0x4C4E).Equals(new UUID128(0x4C4E)));
            Assert.NotEqual(new UUID16(1).GetHashCode(), new UUID16(2).GetHashCode());
        }
    }

    public class S11_GateNetworkSettings
    {
        public class WithSecret
        {
            public string Name { get; set; }
            [ExcludeFromSettings]
            public string Secret { get; set; }
        }

        [Fact]
        public void S11_ToStringNamesTheInterfaceAndChangesAreRaised()
        {
            var wired = new GateWiredSettings { id = "eth0" };
            var wifi = new GateWifiSettings { id = "wlan0" };
            Assert.Equal("Wired eth0", wired.ToString());
            Assert.Equal("Wifi wlan0", wifi.ToString());
            Assert.Equal("interface x", new GateInterfaceSettings { id = "x" }.ToString());

            var changed = new List<string>();
            ((INotifyPropertyChanged)wifi).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            wifi.ssid = "site";
            wifi.psk = "key";
            wifi.dhcp = false;
            wired.vlanid = 4;
            Assert.Equal(new[] { "ssid", "psk", "dhcp" }, changed);
        }

        [Fact]
        public void S11_ExcludedMembersAreLeftOutBothWays()
        {
            var settings = new JsonSerializerSettings { ContractResolver = new IgnoreSettingContractResolver() };
            var json = JsonConvert.SerializeObject(new WithSecret { Name = "n", Secret = "s" }, settings);
            Assert.Equal("{\"Name\":\"n\"}", json);
            Assert.Null(JsonConvert.DeserializeObject<WithSecret>("{\"Name\":\"n\",\"Secret\":\"s\"}", settings).Secret);
        }
    }
}
