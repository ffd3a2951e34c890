using System;
using System.IO;
using System.IO.Compression;
using C1.C1Zip.ZLib;

namespace C1.C1Zip
{
	/// <summary>
	/// Decompresses a zlib stream (RFC 1950) read from the base stream, or, for a zip entry, the
	/// entry's data as it follows the local header: raw deflate data (method 8) or stored data
	/// (method 0) of a known compressed size.
	/// </summary>
	internal class C1ZStreamReader : Stream
	{
		private Stream _baseStream;
		private Stream _source;
		private bool _ownsBaseStream;
		private long _position;
		private bool _closed;

		/// <summary>
		/// Reads a zlib stream from the base stream's current position; throws
		/// <see cref="ZStreamException"/> when the data does not start with a zlib header.
		/// </summary>
		public C1ZStreamReader(Stream baseStream)
			: this(baseStream, false, -1, 8)
		{
		}

		/// <param name="baseStream">Stream holding the compressed data at its current position.</param>
		/// <param name="zip">True for zip entry data (no zlib header), false for a zlib stream.</param>
		/// <param name="sizeCompressed">Number of compressed bytes to read, or -1 to read to the end.</param>
		/// <param name="method">Zip compression method: 8 deflate, 0 stored.</param>
		public C1ZStreamReader(Stream baseStream, bool zip, int sizeCompressed, int method)
		{
			_baseStream = baseStream;
			Stream input = sizeCompressed >= 0 ? new LimitedStream(baseStream, sizeCompressed) : baseStream;
			if (!zip)
			{
				int cmf = input.ReadByte();
				int flg = input.ReadByte();
				// Deflate method, a window of at most 32K, a valid check value and no preset
				// dictionary.
				if (cmf < 0 || flg < 0 || (cmf & 0x0f) != 8 || (cmf >> 4) > 7 || ((cmf << 8) | flg) % 31 != 0 || (flg & 0x20) != 0)
					throw new ZStreamException("Invalid zlib stream header.");
			}
			switch (method)
			{
				case 8:
					_source = new DeflateStream(input, CompressionMode.Decompress, true);
					break;
				case 0:
					_source = input;
					break;
				default:
					throw new ZStreamException(string.Format("Unsupported compression method {0}.", method));
			}
		}

		/// <summary>
		/// Whether Close also closes the base stream (false by default).
		/// </summary>
		public bool OwnsBaseStream
		{
			get { return _ownsBaseStream; }
			set { _ownsBaseStream = value; }
		}

		public override bool CanRead
		{
			get { return !_closed; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Number of uncompressed bytes read so far.
		/// </summary>
		public override long Position
		{
			get { return _position; }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (_closed)
				throw new ObjectDisposedException(GetType().Name);
			int read;
			try
			{
				read = _source.Read(buffer, offset, count);
			}
			catch (InvalidDataException ex)
			{
				throw new ZStreamException("Compressed data is corrupted.", ex);
			}
			_position += read;
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && !_closed)
				{
					_closed = true;
					if (_source != _baseStream && !(_source is LimitedStream))
						_source.Dispose();
					if (_ownsBaseStream)
						_baseStream.Close();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Reads at most a given number of bytes from a stream. On a seekable stream every read
		/// starts where the previous one ended, even if the stream was moved in between (the zip
		/// file's stream is shared by its entries).
		/// </summary>
		private class LimitedStream : Stream
		{
			private Stream _stream;
			private long _start;
			private long _remaining;

			public LimitedStream(Stream stream, long size)
			{
				_stream = stream;
				_remaining = size;
				if (stream.CanSeek)
					_start = stream.Position;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (count > _remaining)
					count = (int)_remaining;
				if (count <= 0)
					return 0;
				if (_stream.CanSeek)
					_stream.Position = _start;
				int read = _stream.Read(buffer, offset, count);
				_start += read;
				_remaining -= read;
				return read;
			}

			public override bool CanRead
			{
				get { return true; }
			}

			public override bool CanSeek
			{
				get { return false; }
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override long Length
			{
				get { throw new NotSupportedException(); }
			}

			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public override void Flush()
			{
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				throw new NotSupportedException();
			}

			public override void SetLength(long value)
			{
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				throw new NotSupportedException();
			}
		}
	}
}
