using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace C1.C1Zip
{

internal class ZipCryptoStream : Stream
{
	internal const int HeaderLength = 12;											// Length of header data

	private Stream innerStream;														// The inner stream.
	private C1ZipFile archive;														// Reference to the zip object.
	private C1ZipEntry entry;															// Reference to entry in zip file.
	private string password;														// The password.
	private uint[] keys;															// Key array.
	private long crc;																// CRC32 accumulator.
	private IChecksumCalculator checksum;

	internal ZipCryptoStream(C1ZipEntry entry, Stream stream)
	{
		keys = new uint[3];															// Entschluesselungstabelle initalisieren

		this.innerStream = stream;													// Inner stream
		this.entry = entry;															// Reference to entry
		this.archive = entry.Archive;												// Reference to zip file object
		this.password = this.archive.UserPassword;												// Password 
		this.checksum = new Crc32();												// Create crc32 object
	}

	// Allow reads, if the inner stream also allows reads
	public override bool CanRead
	{
		get { return this.innerStream.CanRead; }
	}

	public override bool CanWrite
	{
		get { return this.innerStream.CanWrite; }
	}

	public override bool CanSeek
	{
		get { return this.innerStream.CanSeek; }
	}

	// Return length of the inner stream
	public override long Length
	{
		get { return this.innerStream.Length; }
	}

	// Return Position of the inner stream
	public override long Position
	{
		get { return this.innerStream.Position; }
		set { this.innerStream.Position = value; }
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		return this.innerStream.Seek(offset, origin);
	}

	public override void SetLength(long value)
	{
		this.innerStream.SetLength(value);
	}

	// Flush of the inner stream
	public override void Flush()
	{
		this.innerStream.Flush();
	}

	// Close of the inner stream
	public override void Close()
	{
		this.innerStream.Close();
	}

	// Read, but decrypt first
	public override int Read(byte[] buffer, int offset, int count)
	{
		// Only the bytes actually read are decrypted, because the inner stream may return fewer
		// than requested.
		count = this.innerStream.Read(buffer, offset, count);

		DecryptBuffer(buffer, offset, count);

		return count;
	}

	// Write, but encrypt first
	public override void Write(byte[] buffer, int offset, int count)
	{
		EncryptBuffer(buffer, offset, count);

		crc = this.checksum.ComputeChecksum(crc, buffer, offset, count);

		this.innerStream.Write(buffer, offset, count);
	}

	// Read header and check 12th header byte. 
	// Needed for checking correct password when extracting a zip entry
	internal bool CheckPassword()
	{
		// This consumes the twelve header bytes and leaves the keys advanced, so later reads
		// decrypt the entry data in step.
		InitKeys();														// Decipher header
		return CheckHeader();											// Check 12th header byte
	}

	//****************** begin of the encryption methods *******************/

	// iterate Entschluesselungsliste
	internal void DecryptBuffer(byte[] buffer, int offset, int count)
	{
		for (int i = 0; i < count; i++)
		{
			buffer[offset + i] = DecryptByte(buffer[offset + i]);
		}
	}

	// The encryption 
	internal byte EncryptByte(byte value)
	{
		// The key byte is taken before the keys advance, and the keys advance with the plain byte;
		// DecryptByte keeps the same order.
		byte l_entry = NextKeyByte();									// Encrypt next byte first.

		this.UpdateKeys((char)value);									// Update internal key table
		value ^= l_entry;												// ... add encrypted nex byte

		return (value);
	}

	// 	Iterate Encryptlist
	internal void EncryptBuffer(byte[] buffer, int offset, int count)
	{
		for (int i = 0; i < count; i++)
		{
			buffer[offset + i] = this.EncryptByte(buffer[offset + i]);
		}
	}

	// generate header
	internal void WriteHeader(long crcValue, byte[] header)
	{
		// The keys restart for each header, and entry data written afterwards continues this key
		// stream.
		this.InitKeys();

		byte l_entry;
		byte[] l_rnd = new byte[10];
		using (RandomNumberGenerator l_rng = RandomNumberGenerator.Create())
		{
			l_rng.GetBytes(l_rnd);
		}

		for (int i = 0; i < 10; i++)
		{
			l_entry = l_rnd[i];
			header[i] = EncryptByte(l_entry);
		}

		// The last two header bytes are the top bytes of the CRC; for 0xAABBCCDD they are 0xBB
		// then 0xAA.
		l_entry = (byte)((crcValue >> 16) & 0xff);
		header[10] = EncryptByte(l_entry);
		l_entry = (byte)((crcValue >> 24) & 0xff);
		header[11] = EncryptByte(l_entry);
	}

	// Init encryption table
	private void InitKeys()
	{
		// Fixed starting keys let writer and reader derive the same stream from the same password.
		keys[0] = 305419896;
		keys[1] = 591751049;
		keys[2] = 878082192;

		for (int i = 0; i < password.Length; i++)
		{
			UpdateKeys(password[i]);
		}
	}

	// update key table
	private void UpdateKeys(char value)
	{
		keys[0] = UpdateCrc(keys[0], value);
		// Only the low byte of keys[0] is added, and uint arithmetic wraps modulo 2^32.
		keys[1] += (byte)keys[0];
		keys[1] = keys[1] * 134775813 + 1;
		value = (char)(keys[1] >> 24);
		keys[2] = UpdateCrc(keys[2], value);
	}

	private static uint UpdateCrc(uint crcValue, char value)
	{
		// Only the low 8 bits of a character take part, so characters above 0xFF count by their
		// low byte.
		return Crc32.CrcTable[((crcValue ^ value) & 0xff)] ^ (crcValue >> 8);
	}

	// Check the 12th header byte
	private bool CheckHeader()
	{
		// Init 
		byte l_td = 0;

		// Allocate buffer
		byte[] l_buf = new byte[32768];

		// Read crypt header from inner stream
		this.innerStream.Read(l_buf, 0, HeaderLength);

		// Decrypt the header and get the 12th byte
		for (int i = 0; i < HeaderLength; i++)
		{
			l_td = this.DecryptByte(l_buf[i]);
		}

		// Check 12th byte
		if (!entry.HasDataDescriptor())
		{
			// With a data descriptor the CRC is not known when the header is written, so the check
			// byte comes from the modification time.
			return ((byte)(entry.Crc32 >> 24) == l_td);
		}
		return ((byte)(entry.ModifiedTime >> 8) == l_td);
	}

	// Decipher 
	private byte NextKeyByte()
	{
		// With low 16 bits 0 the value is 2, 2*3 = 6, and 6 >> 8 gives key byte 0.
		uint l_hdr = (keys[2] & 0xffff) | 2;
		return (byte)(((l_hdr * (l_hdr ^ 1)) >> 8) & 0xff);
	}

	// The decryption
	private byte DecryptByte(byte value)
	{
		value ^= this.NextKeyByte();								// Decipher value
		this.UpdateKeys((char)value);								// Update key table with deciphered byte
		return (value); 											// Return entry
	}
}
}
