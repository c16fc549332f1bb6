/*
 * Combinable GATT characteristic property bits, using the Bluetooth property bit values; bit 0x1
 * is not defined here.
 */
using System;
using System.Collections.Concurrent;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace garsaro.shared.GateModel
{
    [Flags]
    public enum GattProperty
    {
        None = 0x0,
        read = 0x2,
        writeWithoutResponse = 0x4,
        write = 0x8,
        notify = 0x10,
        indicate = 0x20
    }
}
