/*
 * Converts objects to bytes and back, decoding into a caller-given type at index idx.
 */
using System;

namespace garsaro.shared
{
    public interface IByteConverter
    {
        Byte[] ToBytes(object inp);
        object FromBytes(Byte[] inp, Type targetType, int idx);
    }
}
