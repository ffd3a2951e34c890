/*
 * Reads and writes Excel BIFF records. BiffReader takes records either from a raw stream, where
 * each is a little-endian 16-bit code and 16-bit length followed by the body, or from an
 * OpaqueRecordList; each Read replaces the current record. The typed read methods call Read again
 * when the current body runs out, which joins data split into CONTINUE records. BiffWriter buffers
 * one record body between Open and Close, then emits header and body, and splits long strings into
 * CONTINUE records.
 */
using System;
using System.Text;
using System.IO;

namespace C1.C1Excel
{
	#region BIFF Excel file reader classes

	// Low-level tools for reading and writing records in Excel (BIFF) format.

	internal class BiffReader
	{
		// ** fields
		static System.Text.Encoding _encoding;
		internal Stream _mainStream,
			_stream;
		internal ushort _code;
		internal short _size;
		internal byte[] _buf;
		internal OpaqueRecordList _opaqueTable;

		// ** ctors
		static BiffReader()
		{
			try
			{
				// Code page 1252 is used for 8-bit text, falling back to the system default
				// encoding when it can't be loaded.
				_encoding = System.Text.Encoding.GetEncoding(1252);
			}
			catch
			{
				_encoding = System.Text.Encoding.Default;
			}
		}

		internal BiffReader(Stream stream)
		{
			_mainStream = _stream = stream;
		}

		internal BiffReader(Stream stream, BiffCode code)
		{
			// ** initialize
			_stream = stream;
			_code = (ushort)code;
			_size = (short)stream.Length;
		}

		internal BiffReader(Stream stream, OpaqueRecordList opaqueTable)
		{
			_stream = stream;
			_opaqueTable = opaqueTable;
			_code = (ushort)opaqueTable.CurrentRecord.Code;
			_size = (short)stream.Length;
		}

		// ** object model

		internal void Read()
		{
			if (_opaqueTable != null)
			{
				OpaqueRecord cr = _opaqueTable.NextRecord();
				_code = (ushort)cr.Code;
				// For code 0x866 the first 14 bytes of the stored buffer are skipped, so Size and
				// the body stream cover only the rest.
				if (_code == 0x866)
				{
					// ** get size of actual data (ignore length of other record data) 
					_size = (short)(cr.Buffer.Length - 14);
					_buf = new byte[_size];
					Array.Copy(cr.Buffer, 14, _buf, 0, _size);
				}
				else
				{
					_buf = cr.Buffer;
					_size = (short)_buf.Length;
				}
				_stream = new MemoryStream(_buf, 0, _size);
			}
			else
			{
				// The body buffer is reused when large enough, so Size, not the buffer length,
				// bounds the body stream.
				_code = (ushort)(_mainStream.ReadByte() + (_mainStream.ReadByte() << 8));
				_size = (short)(_mainStream.ReadByte() + (_mainStream.ReadByte() << 8));
				if (_size > 0)
				{
					if (_buf == null || _buf.Length < _size)
						_buf = new byte[_size];
					_mainStream.Read(_buf, 0, _size);
					_stream = new MemoryStream(_buf, 0, _size);
				}
			}
		}

		// Create a copy of the current buffer. (used internally by some proxy objects)
		internal byte[] CopyBuffer()
		{
			byte[] result = new byte[_size];
			Array.Copy(_buf, result, result.Length);
			return result;
		}

		// Peek the code of the next record, without reading it.
		internal BiffCode PeekCode()
		{
			// The list index is saved and restored around NextRecord so nothing is consumed, and
			// BOF is reported when no record follows; stream mode reads two bytes and seeks back,
			// so the main stream must be seekable.
			if (_opaqueTable != null)
			{
				int i = _opaqueTable._currentIndex;
				OpaqueRecord cr = _opaqueTable.NextRecord();
				_opaqueTable._currentIndex = i;
				return cr == null ? BiffCode.BOF : cr.Code;
			}
			else
			{
				BiffCode code = (BiffCode)(ushort)(_mainStream.ReadByte() + (_mainStream.ReadByte() << 8));
				_mainStream.Position -= 2;
				return code;
			}
		}

		// ** object model
		internal BiffCode Code
		{
			get { return (BiffCode)_code; }
		}

		internal short Size
		{
			get { return _size; }
		}

		internal long Position
		{
			get { return _stream.Position; }
			set { _stream.Position = value; }
		}
		internal byte ReadByte()
		{
			// When the body is used up, the next record is loaded first, so a byte at the boundary
			// comes from the following record.
			if (Size - Position < 1)
				Read();
			return (byte)_stream.ReadByte();
		}
		internal byte[] ReadBytes(int count)
		{
			return ReadBytes(count, true);
		}
		internal byte[] ReadBytes(int count, bool readContinue)
		{
			using (MemoryStream ms = new MemoryStream(count))
			{
				byte[] buf = new byte[Math.Min(count, C1XLBook.MAXBIFFLEN)];
				while (true)
				{
					// Takes what is left in the current body, up to count; if more is needed and
					// readContinue is true, the next record is loaded and the loop goes on.
					// Example: count 10 with 4 bytes left gives 4 bytes, a Read, then 6 from the
					// next record.
					int n = Math.Min(count, _size - (int)Position);
					_stream.Read(buf, 0, n);
					ms.Write(buf, 0, n);
					count -= n;
					if (count > 0 && readContinue)
						Read();
					else
						break;
				}
				return ms.ToArray();
			}
		}
		internal short ReadInt16()
		{
			using (MemoryStream ms = new MemoryStream(ReadBytes(2)))
			using (BinaryReader bmsr = new BinaryReader(ms))
				return bmsr.ReadInt16();
		}
		internal int ReadInt32()
		{
			using (MemoryStream ms = new MemoryStream(ReadBytes(4)))
			using (BinaryReader bmsr = new BinaryReader(ms))
				return bmsr.ReadInt32();
		}
		internal ushort ReadUInt16()
		{
			using (MemoryStream ms = new MemoryStream(ReadBytes(2)))
			using (BinaryReader bmsr = new BinaryReader(ms))
				return bmsr.ReadUInt16();
		}
		internal uint ReadUInt32()
		{
			using (MemoryStream ms = new MemoryStream(ReadBytes(4)))
			using (BinaryReader bmsr = new BinaryReader(ms))
				return bmsr.ReadUInt32();
		}
		internal double ReadDouble()
		{
			using (MemoryStream ms = new MemoryStream(ReadBytes(8)))
			using (BinaryReader bmsr = new BinaryReader(ms))
				return bmsr.ReadDouble();
		}
		internal double ReadRK()
		{
			int rk = ReadInt32();
			return ToRK(rk);
		}
		internal string ReadString()
		{
			return ReadString(false, -1);
		}
		internal string ReadString(bool byteLength)
		{
			return ReadString(true, -1);
		}
		internal string ReadString(int len)
		{
			return ReadString(false, len);
		}

		internal ushort ReadIXFE()
		{
			return ReadUInt16();
		}

		/// <summary>
		/// The length is a character count, read as one byte or 16 bits unless given. Flag bit 0
		/// selects UTF-16, bit 3 a 16-bit formatting-run count, bit 2 a 4-byte extension length.
		/// Text is read without crossing records; if fewer characters came back, the next record is
		/// loaded and the rest is read recursively, starting with that record's own flags byte. Run
		/// and extension bytes are skipped.
		/// </summary>
		private string ReadString(bool bytesNeeded, int len)
		{
			if (Size == 0)
				return string.Empty;

			if (len < 0)
				len = bytesNeeded ? ReadByte() : ReadInt16();

			byte flags = ReadByte();
			bool unicode = (flags & 0x01) != 0;
			bool exTags = (flags & 0x04) != 0;
			bool formattings = (flags & 0x08) != 0;
			int formattingRuns = formattings ? ReadInt16() : 0;
			int exTagsLen = exTags ? ReadInt32() : 0;

			string s = ReadText(unicode, len);
			if (s.Length < len)
			{
				Read();
				s += ReadString(bytesNeeded, len - s.Length);
			}

			if (formattingRuns > 0)
				ReadBytes(4 * formattingRuns);
			if (exTagsLen > 0)
				ReadBytes(exTagsLen);

			return s;
		}
		internal string ReadText(bool unicode, int len)
		{
			byte[] buf = ReadBytes(unicode ? (2 * len) : len, false);

			if (!unicode)
				return _encoding.GetString(buf);
			else
				return System.Text.Encoding.Unicode.GetString(buf);
		}
		internal static double ToRK(int rk)
		{
			double value = 0;
			// Bit 1 set: the integer in the upper 30 bits, the arithmetic shift keeping the sign,
			// so 0x0F gives 3. Otherwise those 30 bits become the high word of a double with a
			// zero low word, so 0x3FF00000 gives 1.0. Bit 0 divides by 100, so 0x0F yields 0.03.
			if ((rk & 0x02) != 0)
			{
				value = rk >> 2;
			}
			else
			{
				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);
				bw.Write((int)0);
				bw.Write((uint)(rk & 0xfffffffc));
				ms.Position = 0;
				BinaryReader br = new BinaryReader(ms);
				value = br.ReadDouble();

			}
			if ((rk & 0x01) != 0)
				value = value / 100;

			return value;
		}
	}

	internal class BiffWriter
	{
		static System.Text.Encoding _encoding;
		internal Stream _stream;
		internal BinaryWriter _bw;
		internal ushort _code;

		// ** ctors
		static BiffWriter()
		{
			try
			{
				_encoding = System.Text.Encoding.GetEncoding(1252);
			}
			catch
			{
				_encoding = System.Text.Encoding.Default;
			}
		}
		internal BiffWriter(Stream stream)
		{
			_stream = stream;
		}

		// ** object model
		internal void Open(BiffCode code)
		{
			// Write calls need Open first, since they go to this in-memory body until Close writes
			// the record.
			MemoryStream ms = new MemoryStream();
			_bw = new BinaryWriter(ms);
			_code = (ushort)code;
		}
		internal void Close()
		{
			MemoryStream ms = _bw.BaseStream as MemoryStream;
			byte[] buf = ms.ToArray();
			// Code and body length go out as 16-bit values before the body; the underlying stream
			// stays open for the next record.
			using (BinaryWriter bw = new BinaryWriter(_stream, System.Text.Encoding.UTF8, true))
			{
				bw.Write(_code);
				bw.Write((short)buf.Length);
			}
			_stream.Write(buf, 0, buf.Length);
			_bw = null;
			ms.Close();
		}
		internal void Write(byte value)
		{
			_bw.Write(value);
		}
		internal void Write(byte[] value)
		{
			_bw.Write(value);
		}
		internal void Write(byte[] value, int index, int count)
		{
			_bw.Write(value, index, count);
		}
		internal void Write(short value)
		{
			_bw.Write(value);
		}
		internal void Write(int value)
		{
			_bw.Write(value);
		}
		internal void Write(ushort value)
		{
			_bw.Write(value);
		}
		internal void Write(uint value)
		{
			_bw.Write(value);
		}
		internal void Write(double value)
		{
			_bw.Write(value);
		}
		internal void Write(string value)
		{
			WriteString(value, false);
		}

		internal void WriteShortString(string value)
		{
			WriteString(value, true);
		}

		private void WriteString(string value, bool byteLength)
		{
			// ** write a string

			if (value.Length > 32767)
				value = value.Substring(0, 32767);

			bool ascii = false;
			byte[] buf = GetTextData(value, false, out ascii);
			// len counts text bytes, flags byte and length field; if that would take the body past
			// 8214 bytes, the string starts a new CONTINUE record.
			int len = buf.Length + 1 + (byteLength ? 1 : 2);
			int left = (int)_bw.BaseStream.Length + len;
			if (left > 8214)
			{
				// NOTE: need to split into continue records.
				Close();
				Open(BiffCode.CONTINUE);
			}

			// NOTE: write full length, continue magic happens by itself.
			if (byteLength)
				_bw.Write((byte)value.Length);
			else
				_bw.Write((ushort)value.Length);

			int chunkSize = 8214;
			// Each chunk of up to 8214 bytes gets its own flags byte, 0 for 8-bit and 1 for
			// UTF-16, and every chunk after the first goes into a new CONTINUE record. Example:
			// 10000 8-bit characters give 8214 bytes here and 1786 in a CONTINUE record.
			for (int i = 0; i < buf.Length; i += chunkSize)
			{
				// NOTE: break into record.
				if (i > 0)
				{
					Close();
					Open(BiffCode.CONTINUE);
				}

				// ** write the data
				int n = Math.Min(chunkSize, buf.Length - i);
				_bw.Write(ascii ? (byte)0 : (byte)1);
				_bw.Write(buf, i, n);
			}
		}

		private static byte[] GetTextData(string text, bool unicode, out bool ascii)
		{
			// The 8-bit form is used only when unicode is false and every character encodes to one
			// byte equal to the low byte of its UTF-16 unit with a zero high byte. Example: "AB"
			// gives 41 00 42 00 and 41 42, so the two bytes 41 42 are returned.
			byte[] buf = System.Text.Encoding.Unicode.GetBytes(text);
			byte[] ascBuf = _encoding.GetBytes(text);

			ascii = false;
			if (!unicode && buf.Length == 2 * ascBuf.Length)
			{
				ascii = true;
				for (int i = 0; i < ascBuf.Length; i++)
				{
					if (buf[2 * i] != ascBuf[i] || buf[2 * i + 1] != 0)
					{
						ascii = false;
						break;
					}
				}
			}

			return ascii ? ascBuf : buf;
		}

		internal static bool IsUnicode(string text)
		{
			bool ascii;
			GetTextData(text, false, out ascii);
			return !ascii;
		}

		internal void WriteText(string text, bool unicode)
		{
			bool ascii;
			byte[] buf = GetTextData(text, unicode, out ascii);
			_bw.Write(buf, 0, buf.Length);
		}
	}

	#endregion
}
