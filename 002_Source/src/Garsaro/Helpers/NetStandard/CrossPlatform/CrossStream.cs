/*
 * Adapts a Stream to ICrossStream by forwarding each member to it. When isCompressed is set, the
 * stream is wrapped for deflate decompression, so reads return inflated bytes.
 */
using Garsaro.Interfaces;
using System.IO;
using System.IO.Compression;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
	public class CrossStream : ICrossStream
	{
		Stream _stream;
		public CrossStream(Stream stream, bool isCompressed = false)
		{
			_stream = stream;

			// In decompress mode DeflateStream does not support Length, Position, Seek, SetLength
			// or Write, so these throw NotSupportedException.
			if (isCompressed)
				_stream = new DeflateStream (stream, CompressionMode.Decompress);
		}

		public bool CanRead { get { return _stream.CanRead; } }

		public bool CanSeek { get { return _stream.CanSeek; } }

		public bool CanWrite { get { return _stream.CanWrite; } }

		public long Length { get { return _stream.Length; } }

		public long Position { get { return _stream.Position; } set { _stream.Position = value; } }

		public void Flush()
		{
			_stream.Flush ();
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			return _stream.Read (buffer, offset, count);
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			return _stream.Seek (offset, origin);
		}

		public void SetLength(long value)
		{
			_stream.SetLength (value);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write (buffer, offset, count);
		}

		/// <summary>
		/// Disposing a DeflateStream also disposes the stream it wraps. Afterwards _stream is null,
		/// so the other members must not be called.
		/// </summary>
		public void Dispose()
		{
			if (_stream != null) {
				_stream.Dispose ();
				_stream = null;
			}
		}
	}
}
