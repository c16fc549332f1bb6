/*
 * Contract for UUIDs of varying byte size that support equality and convert to Guid.
 */
using System;
using garsaro.shared.Attributes;

namespace garsaro.shared.GateModel
{
    public interface IUUID:IEquatable<IUUID>{
        Byte Size {  get; }
        Byte[] Data { get; }
        String ToString();
        Guid ToGuid ();
    }
}
