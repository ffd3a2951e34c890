using System;
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
	/// <summary>
	/// Stream that a new zip entry is written into. The data is compressed into a buffer (memory,
	/// or a temporary file for large sources) and, on Close, appended to the zip file with its local
	/// header, encrypted when the zip file has a password; the central directory is then rewritten.
	/// After Abort, Close writes nothing.
	/// </summary>
	internal class EntryWriteStream : Stream
	{
		private C1ZipFile _archive;
		private C1ZipEntry _entry;
		private Stream _buffer;
		private DeflateStream _deflater;
		private Crc32 _crc32 = new Crc32();
		private long _crc;
		private long _length;
		private bool _aborted;
		private bool _closed;

		/// <param name="archive">Zip file the entry is added to.</param>
		/// <param name="sourceFileName">Disk file the data comes from (for its date and attributes), or null.</param>
		/// <param name="entryName">Name of the new entry.</param>
		/// <param name="preserveFile">True to buffer the compressed data in memory, false to use a temporary file.</param>
		public EntryWriteStream(C1ZipFile archive, string sourceFileName, string entryName, bool preserveFile)
		{
			_archive = archive;
			_entry = new C1ZipEntry(archive);
			_entry.Initialize(sourceFileName, entryName);
			if (preserveFile)
			{
				_buffer = new MemoryStream();
			}
			else
			{
				string folder = archive.TempFolder;
				if (folder == null || folder.Length == 0)
					folder = Path.GetTempPath();
				_buffer = new FileStream(Path.Combine(folder, Path.GetRandomFileName()), FileMode.CreateNew,
					FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
			}
		}

		/// <summary>
		/// Drops the entry: Close then adds nothing to the zip file.
		/// </summary>
		public void Abort()
		{
			_aborted = true;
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
			_crc = _crc32.ComputeChecksum(_crc, buffer, offset, count);
			_length += count;
			// Made on the first write, so that no data gives the same empty block on every platform.
			if (_deflater == null)
				_deflater = new DeflateStream(_buffer, C1ZStreamWriter.GetLevel(_archive.CompressionLevel), true);
			_deflater.Write(buffer, offset, count);
		}

		public override void Flush()
		{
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
					if (_deflater != null)
						_deflater.Dispose();
					else
						_buffer.Write(C1ZStreamWriter.EmptyDeflate, 0, C1ZStreamWriter.EmptyDeflate.Length);
					try
					{
						if (!_aborted)
							WriteEntry();
					}
					finally
					{
						_buffer.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void WriteEntry()
		{
			if (_length > uint.MaxValue || _buffer.Length + ZipCryptoStream.HeaderLength > uint.MaxValue)
			{
				string errMsg = C1.Util.Localization.C1Localizer.GetString("Entry '{0}' exceeds the 4G Zip size limit.");
				throw new ZipException(string.Format(errMsg, _entry.FileName), _entry.FileName);
			}
			bool encrypted = _entry.IsEncrypted();

			_entry.Crc32 = (int)_crc;
			_entry.UncompressedSize = (int)_length;
			_entry.CompressedSize = (int)(_buffer.Length + (encrypted ? ZipCryptoStream.HeaderLength : 0));

			Stream writer = null;
			try
			{
				writer = _archive.OpenFileStream(_archive.FileName);
				// The new entry takes the place of the old central directory, which is written
				// again after it.
				writer.SetLength(_archive.BytesBeforeZip + _archive.CentralDirOffset);
				writer.Seek(0, SeekOrigin.End);
				_entry.LocalHeaderOffset = (uint)(writer.Position - _archive.BytesBeforeZip);
				_entry.WriteLocalHeader(writer);

				_buffer.Position = 0;
				if (encrypted)
				{
					ZipCryptoStream crypt = new ZipCryptoStream(_entry, writer);
					byte[] header = new byte[ZipCryptoStream.HeaderLength];
					// With a data descriptor the last header byte checks the high byte of the
					// time, otherwise that of the CRC (as ZipCryptoStream.CheckPassword reads it).
					long check = _entry.HasDataDescriptor() ? ((long)(ushort)_entry.ModifiedTime << 16) : (long)(uint)_entry.Crc32;
					crypt.WriteHeader(check, header);
					writer.Write(header, 0, header.Length);
					C1ZipFile.CopyBytes(crypt, _buffer, (uint)_buffer.Length);
				}
				else
				{
					C1ZipFile.CopyBytes(writer, _buffer, (uint)_buffer.Length);
				}

				if (_entry.HasDataDescriptor())
				{
					BinaryWriter bw = new BinaryWriter(writer);
					bw.Write(0x08074b50);
					bw.Write(_entry.Crc32);
					bw.Write(_entry.CompressedSize);
					bw.Write(_entry.UncompressedSize);
				}

				_archive.EntryList.Add(_entry);
				_archive.WriteArchive(writer);
			}
			finally
			{
				_archive.CloseStreamIfOwned(writer);
			}
		}
	}
}
