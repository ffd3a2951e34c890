using System;
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
	/// <summary>
	/// Compresses what is written to it into a zlib stream (RFC 1950) on the base stream: a two-byte
	/// header, the deflate data, and the Adler-32 of the uncompressed data, written on Close.
	/// </summary>
	/// <remarks>
	/// The framework's DeflateStream cannot flush its pending data, so Flush ends the zlib stream
	/// there (data and checksum), and what has been written can be read back. A later Write reopens
	/// it: the data so far is read back from the base stream (which must then be seekable and
	/// readable) and compressed again together with what follows.
	/// </remarks>
	internal class C1ZStreamWriter : Stream
	{
		private Stream _baseStream;
		private DeflateStream _deflater;
		private CompressionLevel _level;
		private Adler32 _adler = new Adler32();
		private long _checksum = 1;
		private long _length;
		private bool _ownsBaseStream = true;
		private bool _closed;
		// Position of the deflate data in the base stream, and whether the stream ends there now.
		private long _dataStart = -1;
		private bool _finished;

		public C1ZStreamWriter(Stream baseStream)
			: this(baseStream, CompressionLevelEnum.DefaultCompression)
		{
		}

		public C1ZStreamWriter(Stream baseStream, CompressionLevelEnum level)
		{
			_baseStream = baseStream;
			// CMF 0x78: deflate with a 32K window; FLG carries the level and makes CMF*256+FLG a
			// multiple of 31.
			int flevel;
			switch (level)
			{
				case CompressionLevelEnum.NoCompression:
				case CompressionLevelEnum.BestSpeed:
					flevel = 0;
					break;
				case CompressionLevelEnum.BestCompression:
					flevel = 3;
					break;
				default:
					flevel = 2;
					break;
			}
			int flg = flevel << 6;
			flg += 31 - ((0x78 * 256 + flg) % 31);
			_baseStream.WriteByte(0x78);
			_baseStream.WriteByte((byte)flg);
			if (_baseStream.CanSeek)
				_dataStart = _baseStream.Position;
			_level = GetLevel(level);
		}

		/// <summary>
		/// An empty deflate stream: one final stored block of no bytes.
		/// </summary>
		internal static readonly byte[] EmptyDeflate = { 0x03, 0x00 };

		/// <summary>
		/// The framework's level closest to a zlib level.
		/// </summary>
		internal static CompressionLevel GetLevel(CompressionLevelEnum level)
		{
			switch (level)
			{
				case CompressionLevelEnum.NoCompression:
					return CompressionLevel.NoCompression;
				case CompressionLevelEnum.BestSpeed:
					return CompressionLevel.Fastest;
				default:
					return CompressionLevel.Optimal;
			}
		}

		/// <summary>
		/// Whether Close also closes the base stream (true by default).
		/// </summary>
		public bool OwnsBaseStream
		{
			get { return _ownsBaseStream; }
			set { _ownsBaseStream = value; }
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return !_closed; }
		}

		/// <summary>
		/// Number of uncompressed bytes written so far.
		/// </summary>
		public override long Length
		{
			get { return _length; }
		}

		public override long Position
		{
			get { return _length; }
			set { throw new NotSupportedException(); }
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (_closed)
				throw new ObjectDisposedException(GetType().Name);
			if (_finished)
				Reopen();
			_checksum = _adler.ComputeChecksum(_checksum, buffer, offset, count);
			_length += count;
			// Made on the first write, so that no data gives the same empty block on every platform.
			if (_deflater == null)
				_deflater = new DeflateStream(_baseStream, _level, true);
			_deflater.Write(buffer, offset, count);
		}

		public override void Flush()
		{
			if (_closed)
				return;
			if (_deflater != null && !_finished)
				Finish();
			_baseStream.Flush();
		}

		/// <summary>
		/// Ends the deflate data, then writes the Adler-32, most significant byte first.
		/// </summary>
		private void Finish()
		{
			if (_deflater != null)
				_deflater.Dispose();
			else
				_baseStream.Write(EmptyDeflate, 0, EmptyDeflate.Length);
			_deflater = null;
			uint adler = (uint)_checksum;
			_baseStream.WriteByte((byte)(adler >> 24));
			_baseStream.WriteByte((byte)(adler >> 16));
			_baseStream.WriteByte((byte)(adler >> 8));
			_baseStream.WriteByte((byte)adler);
			_finished = true;
		}

		/// <summary>
		/// Undoes Finish: takes the data back out of the base stream and compresses it again, so
		/// that writing can go on. The checksum already covers that data.
		/// </summary>
		private void Reopen()
		{
			if (_dataStart < 0 || !_baseStream.CanRead)
				throw new NotSupportedException("Cannot write after Flush to a stream that cannot be read back.");
			MemoryStream data = new MemoryStream();
			_baseStream.Position = _dataStart;
			using (DeflateStream inflater = new DeflateStream(_baseStream, CompressionMode.Decompress, true))
				inflater.CopyTo(data);
			_baseStream.SetLength(_dataStart);
			_baseStream.Position = _dataStart;
			_finished = false;
			_deflater = new DeflateStream(_baseStream, _level, true);
			data.WriteTo(_deflater);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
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
					if (!_finished)
						Finish();
					_baseStream.Flush();
					if (_ownsBaseStream)
						_baseStream.Close();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
