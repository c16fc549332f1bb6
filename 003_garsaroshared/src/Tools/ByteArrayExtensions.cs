/*
 * Joins byte arrays in two ways. The Append extensions size one result from the total of the input
 * lengths and block-copy each input in order. ByteArrayBuilder instead collects appended data in
 * fixed-size chunks and joins them with Append only when ToArray is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.Tools
{
    public static class ByteArrayExtensions
    {
        static IEnumerable<byte[]> YieldList(this byte[] arr1, params byte[][] arrays)
        {
            yield return arr1;
            foreach (var i in arrays)
                yield return i;
        }
        public static byte[] Append(this byte[] arr1, params byte[][] arrays)
        {
            return Append(YieldList(arr1, arrays));
        }
        public static byte[] Append(this IEnumerable<byte[]> arrays)
        {
            // The sequence is enumerated twice, once here for the total and once for the copy; for
            // example, [1,2] and [3] give a length of 3, with copies at offsets 0 and 2.
            var a = new byte[arrays.Select(n => n.Length).Sum()];
            int i = 0;
            foreach (var arr in arrays)
            {
                Buffer.BlockCopy(arr, 0, a, i, arr.Length);
                i += arr.Length;
            }
            return a;
        }

        public static byte[] Append(this List<byte[]> arrays)
        {
            return Append((IEnumerable<byte[]>)arrays);
        }
    }

    public class ByteArrayBuilder
    {
        /// <summary>
        /// Every chunk before the last one is fully used, and curPos counts the bytes used in the
        /// last one.
        /// </summary>
        List<byte[]> _arrays;
        int _bufferSize;
        int curPos;
        public ByteArrayBuilder(int bufferSize = 1024)
        {
            _bufferSize = bufferSize;
            _arrays = new List<byte[]>();
        }
        public void Append(byte[] buffer)
        {

            int ofs = buffer.Length;
            // A buffer at least one chunk long is stored as its own chunk without being copied,
            // after the current chunk is trimmed to its used length, so later changes to that
            // array show up in ToArray.
            if (buffer.Length >= _bufferSize)
            {
                if (_arrays.Count > 0)
                    _arrays[_arrays.Count - 1] = _arrays[_arrays.Count - 1].Take(curPos).ToArray();
                _arrays.Add(buffer);
                curPos = buffer.Length;
            }
            else
                while (ofs > 0)
                {
                    var arr = _arrays.LastOrDefault();
                    if (arr == null)
                    {
                        _arrays.Add(arr = new byte[_bufferSize]);
                        curPos = 0;
                    }

                    // Free space left in the last chunk; it is 0 right after a large buffer, which
                    // makes the loop start a new chunk.
                    var copylen = arr.Length - curPos;

                    if (ofs <= copylen)
                    {
                        Buffer.BlockCopy(buffer, buffer.Length - ofs, arr, curPos, ofs);
                        curPos = curPos + ofs;
                        ofs = 0;
                        if (ofs == copylen)
                        {
                            _arrays.Add(arr = new byte[_bufferSize]);
                            curPos = 0;
                        }
                        break;
                    }
                    // Fills the rest of the chunk and moves to a new one. With a chunk size of 4,
                    // curPos 3 and a 3-byte buffer, one byte lands here, two go to offset 0 of the
                    // next chunk, and curPos ends at 2.
                    Buffer.BlockCopy(buffer, buffer.Length - ofs, arr, curPos, copylen);
                    ofs = ofs - copylen;
                    _arrays.Add(arr = new byte[_bufferSize]);
                    curPos = 0;
                }
        }
        public byte[] ToArray()
        {
            if (_arrays.Count == 0)
                return new byte[0];
            // Only the last chunk is trimmed, to curPos, because every earlier chunk is already
            // full.
            return _arrays.Take(_arrays.Count - 1).Concat(new[] { _arrays[_arrays.Count - 1].Take(curPos).ToArray() }).Append();
        }
    }
}
