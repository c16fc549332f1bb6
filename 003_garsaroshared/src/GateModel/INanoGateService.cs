/*
 * Describes the gate device's GATT service, short UUID 0x4C4E, as an interface whose properties
 * each map to a characteristic UUID from 0x3A00 to 0x3A0A. Getter-only properties can only be read
 * through the interface, and setter-only Unlock can only be written.
 * GattServiceAttribute.FindImplementor can locate this interface from an implementing type by the
 * Guid form of 0x4C4E.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.Attributes;

namespace garsaro.shared.GateModel
{
    [GattService(0x4C4E)]
    public interface INanoGateService
    {
#region garsaro.gate device definitions
        [GattCharacteristic(0x3A00,Description="Model")]
        string Model{ get;  }
        [GattCharacteristic(0x3A01, Description = "Version")]
        string Version{ get; }
        [GattCharacteristic(0x3A02, Description = "MaxValueLength")]
        ushort MaxValueLength{ get;set; }
        /// <summary>
        /// Settings and Status, the two complex-typed characteristics, name JsonByteConverter as
        /// their byte converter; the string, number and byte-array ones name none.
        /// </summary>
        [GattCharacteristic(0x3A04, Description = "Settings",Locked =GattProperty.write | GattProperty.read)]
        [ByteConverter(typeof(JsonByteConverter))]
        GateSettings Settings{ get;set; }
        [GattCharacteristic(0x3A05,Locked=GattProperty.read|GattProperty.write)]
        bool Debug{ get;set; }
        /// <summary>
        /// Notify is set only on CommandResult, CommandRequest and Status.
        /// </summary>
        [GattCharacteristic(0x3A06, Description = "CommandResult",Notify=true, Locked = GattProperty.write | GattProperty.read)]
        byte[] CommandResult{ get; }
        [GattCharacteristic(0x3A07, Description = "Command", Notify = true, Locked = GattProperty.write | GattProperty.read | GattProperty.notify)]
        string CommandRequest{ get;set; }
        [GattCharacteristic(0x3A08)]
        byte[] ConnectionID{ get; }
        [GattCharacteristic(0x3A09)]
        byte[] Unlock{ set; }
        [GattCharacteristic(0x3A0A, Description = "Status",Notify =true,Locked =GattProperty.read)]
        [ByteConverter(typeof(JsonByteConverter))]
        GateStatus Status{ get; }
#endregion
    }
}
