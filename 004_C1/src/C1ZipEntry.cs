using System;
using System.Text;
using System.IO;
using C1.Util.Localization;

namespace C1.C1Zip
{

// ************************************************
// *** Single entry inside a zip file           ***
// ************************************************

internal class C1ZipEntry
{
	internal const int CentralHeaderFixedSize = 46;					// Size central directory
	internal const int LocalHeaderFixedSize = 30;					// Size local directory

	internal static byte[] CentralHeaderSignature = new byte[] { 80, 75, 1, 2 };
	internal static byte[] LocalHeaderSignature = new byte[] { 80, 75, 3, 4 };

	internal C1ZipFile Archive;								// Reference to our ZipFile object

	// Arrays for storing the directory infromation of an entry
	internal short VersionMadeBy;
	internal short VersionNeeded;
	internal short GeneralPurposeFlags;
	internal short CompressionMethod;
	internal short ModifiedTime;
	internal short ModifiedDate;
	internal int Crc32;
	internal int UncompressedSize;
	internal int CompressedSize;
	internal short FileNameLength;
	internal short ExtraFieldLength;
	internal short CommentLength;
	internal short DiskNumberStart;
	internal short InternalAttributes;
	internal int ExternalAttributes;
	internal uint LocalHeaderOffset;

	// Some strings for the entry
	internal string FileName;									// FileName
	internal byte[] Extra;										// Extra
	internal string Comment;									// Comment

	internal C1ZipEntry(C1ZipFile archive)
	{
		this.Archive = archive;									// Reference to our ZipFile object
	}

	// The name of the entry
	public string GetFileName()
	{
		return this.FileName;
	}

	// The compressed size of this entry
	public int GetCompressedSize()
	{
		return CompressedSize;
	}

	// The uncompressed size of this entry
	public int GetUncompressedSize()
	{
		return UncompressedSize;
	}

	// The crc checksum
	public int GetCrc32()
	{
		return Crc32;
	}

	// The mod date as DateTime this might fail
	public DateTime GetModifiedDateTime()
	{
		return DosToDateTime(ModifiedDate, ModifiedTime);
	}

	// Entry comment
	public string GetComment()
	{
		return Comment;
	}

	public void Rename(string newName)
	{
		Archive.RenameEntry(GetFileName(), newName);
	}

	// Entryfile attribute (i.e. file, directory, ...)
	public FileAttributes Attributes
	{
		get { return (FileAttributes)ExternalAttributes; }
	}

	// Is Item encrypted?
	public bool IsEncrypted()
	{
		return ((GeneralPurposeFlags & 1) == 0) ? false : true;
	}

	public bool CheckCrc()
	{
		long l_crc = 0;
		Stream l_istream = null;

		try
		{
			// Get the file inside the zip
			l_istream = this.OpenReader();

			// Create crc32 object
			Crc32 l_crc32 = new Crc32();

			// Our length of stream to read and decrypt 
			int l_len = this.UncompressedSize;

			// Iterate the stream
			byte[] l_buf = new byte[32768];
			while (l_len > 0)
			{
				int l_size = Math.Min(l_buf.Length, l_len);
				int l_rd = l_istream.Read(l_buf, 0, l_size);
				if (l_rd == 0)
					break;

				l_len -= l_rd;
				l_crc = l_crc32.ComputeChecksum(l_crc, l_buf, 0, l_rd);
			}
		}
		finally // At last close the inputstream
		{
			if (l_istream != null)
				l_istream.Close();
		}

		// Return the result
		return ((int)l_crc == this.Crc32);
	}

	public bool IsStreamAvailable()
	{
		return Archive.VerifyPassword(this);
	}

	// Extract this entry to a stream
	public Stream OpenReader()
	{
		return Archive.OpenEntryStream(this);
	}

	// Extract to externel file
	public void ExtractTo(string path)
	{
		Archive.ExtractEntry(this, path);
	}

	// Extract to default file
	public void Extract()
	{
		Archive.Entries.Extract(Archive.Entries.IndexOfEntry(this));
	}

	// Read the entry from the local directory header
	internal bool ReadLocalHeader(Stream stream)
	{
		stream.Position = (Archive.BytesBeforeZip + LocalHeaderOffset);								// Central dir hdr offset + offset of the entry from the start

		BinaryReader l_r = new BinaryReader(stream);									// Create BinaryReader on the stream
		byte[] l_data = l_r.ReadBytes(LocalHeaderSignature.Length);						// Read the header of the entry

		if (l_data.Length != LocalHeaderSignature.Length || !C1ZipFile.MatchSignature(l_data, LocalHeaderSignature, 0))		// Check the header
			return false;										// Wrong header, return

		// Read all data about the entry
		VersionNeeded = l_r.ReadInt16();
		GeneralPurposeFlags = l_r.ReadInt16();
		CompressionMethod = l_r.ReadInt16();
		ModifiedTime = l_r.ReadInt16();
		ModifiedDate = l_r.ReadInt16();
		int l_tcrc = l_r.ReadInt32();
		int l_tcos = l_r.ReadInt32();
		int l_tufz = l_r.ReadInt32();
		FileNameLength = l_r.ReadInt16();
		ExtraFieldLength = l_r.ReadInt16();

		// When local header present try to override the infos
		if (!HasDataDescriptor() && l_tcrc != 0 && l_tcos > 0 && l_tufz > 0)
		{
			Crc32 = l_tcrc;
			CompressedSize = l_tcos;
			UncompressedSize = l_tufz;
		}

		return true;
	}

	// Read the entry infos from centralheader
	internal bool ReadCentralHeader(Stream stream)
	{
		Encoding l_enc = EntryEncoding.GetEncoding();

		// Read the complete header from the stream
		BinaryReader l_r = new BinaryReader(stream);
		byte[] l_data = l_r.ReadBytes(CentralHeaderSignature.Length);
		if (l_data.Length != CentralHeaderSignature.Length || !C1ZipFile.MatchSignature(l_data, CentralHeaderSignature, 0))
			return false;

		// The href infos 
		VersionMadeBy = l_r.ReadInt16();
		VersionNeeded = l_r.ReadInt16();
		GeneralPurposeFlags = l_r.ReadInt16();
		CompressionMethod = l_r.ReadInt16();
		ModifiedTime = l_r.ReadInt16();
		ModifiedDate = l_r.ReadInt16();
		Crc32 = l_r.ReadInt32();
		CompressedSize = l_r.ReadInt32();
		UncompressedSize = l_r.ReadInt32();
		FileNameLength = l_r.ReadInt16();
		ExtraFieldLength = l_r.ReadInt16();
		CommentLength = l_r.ReadInt16();
		DiskNumberStart = l_r.ReadInt16();
		InternalAttributes = l_r.ReadInt16();
		ExternalAttributes = l_r.ReadInt32();
		LocalHeaderOffset = l_r.ReadUInt32();

		// The infolength at the end of each entry
		byte[] l_buf = l_r.ReadBytes(FileNameLength);
		if (l_buf.Length != FileNameLength)
		{
			string l_Msg = C1Localizer.GetString("Zip file is corrupted (wrong entry name size).");
			throw new ZipException(l_Msg, this.GetFileName());
		}

		// Convert into strings
		this.FileName = l_enc.GetString(l_buf, 0, l_buf.Length);

		// Extra information
		this.Extra = null;
		if (ExtraFieldLength > 0)
			this.Extra = l_r.ReadBytes(ExtraFieldLength);

		// Some comment for this entry?
		this.Comment = string.Empty;
		if (CommentLength > 0)
		{
			l_buf = l_r.ReadBytes(CommentLength);
			if (l_buf.Length != CommentLength)
			{
				string l_Msg = C1Localizer.GetString("Zip file is corrupted (wrong entry comment size).");
				throw new ZipException(l_Msg, this.GetFileName());
			}
			this.Comment = l_enc.GetString(l_buf, 0, l_buf.Length);
		}
		return true;
	}

	// Write a central directory header
	internal int WriteCentralHeader(Stream stream)
	{
		Encoding l_enc = EntryEncoding.GetEncoding();

		// Convert strings into byte arrays for writing
		byte[] l_name = l_enc.GetBytes(FileName);
		byte[] l_comm = l_enc.GetBytes(Comment);

		FileNameLength = (short)l_name.Length;
		CommentLength = (short)l_comm.Length;

		// Create Binary writer
		BinaryWriter l_writer = new BinaryWriter(stream);

		// Write the whole directory to the stream
		l_writer.Write(CentralHeaderSignature);
		l_writer.Write(VersionMadeBy);
		l_writer.Write(VersionNeeded);
		l_writer.Write(GeneralPurposeFlags);
		l_writer.Write(CompressionMethod);
		l_writer.Write(ModifiedTime);
		l_writer.Write(ModifiedDate);
		l_writer.Write(Crc32);
		l_writer.Write(CompressedSize);
		l_writer.Write(UncompressedSize);
		l_writer.Write(FileNameLength);
		l_writer.Write(ExtraFieldLength);
		l_writer.Write(CommentLength);
		l_writer.Write(DiskNumberStart);
		l_writer.Write(InternalAttributes);
		l_writer.Write(ExternalAttributes);
		l_writer.Write(LocalHeaderOffset);
		l_writer.Write(l_name);
		if (ExtraFieldLength > 0)
			l_writer.Write(Extra);
		l_writer.Write(l_comm);

		// Return total written bytes (46 bytes + length of filename, extra field and comment)
		return (CentralHeaderFixedSize + FileNameLength + ExtraFieldLength + CommentLength);
	}

	// Write record data directly follow each entry
	internal int WriteLocalHeader(Stream stream)
	{
		Encoding l_enc = EntryEncoding.GetEncoding();
		byte[] l_name = l_enc.GetBytes(FileName);
		FileNameLength = (short)l_name.Length;

		BinaryWriter l_writer = new BinaryWriter(stream);
		l_writer.Write(LocalHeaderSignature);
		l_writer.Write(VersionNeeded);
		l_writer.Write(GeneralPurposeFlags);
		l_writer.Write(CompressionMethod);
		l_writer.Write(ModifiedTime);
		l_writer.Write(ModifiedDate);
		l_writer.Write(Crc32);
		l_writer.Write(CompressedSize);
		l_writer.Write(UncompressedSize);
		l_writer.Write(FileNameLength);
		l_writer.Write(ExtraFieldLength);
		l_writer.Write(l_name);
		if (ExtraFieldLength > 0)
			l_writer.Write(Extra);

		return (LocalHeaderFixedSize + FileNameLength + ExtraFieldLength);
	}

	// Prepare the fileinfo
	internal void Initialize(string sourcePath, string entryName)
	{
		entryName = NormalizePath(entryName);

		this.FileName = entryName;
		this.FileNameLength = (short)this.FileName.Length;
		this.Comment = string.Empty;
		this.CommentLength = 0;
		CompressionMethod = 8;							//feststehend(deflate)
		VersionMadeBy = 20;								//Default
		VersionNeeded = 20;								//Default

		this.SetFlags();

		if (sourcePath != null)
		{
			if (System.IO.File.Exists(sourcePath) || System.IO.Directory.Exists(sourcePath))	// Wenn Datei oder Verzeichnies existiert,
			{															// Infos raussuchen
				this.SetModifiedDateTime(System.IO.File.GetLastWriteTime(sourcePath));

				System.IO.FileInfo l_info = new System.IO.FileInfo(sourcePath);
				ExternalAttributes = (int)l_info.Attributes;

				return;
			}
		}
		this.SetModifiedDateTime(System.DateTime.Now);
		ExternalAttributes = 32;								// Defaultattribut in Windows
	}

	// Is Flag?
	internal bool HasDataDescriptor()
	{
		return ((GeneralPurposeFlags & 8) == 0) ? false : true;
	}

	// Convert from dos format 
	private static DateTime DosToDateTime(int dosDate, int dosTime)
	{
		ushort l_dh = (ushort)dosTime;
		ushort l_dl = (ushort)dosDate;

		int l_sec = (int)((l_dh & 0x1f) << 1);
		int l_minute = (int)(l_dh >> 5) & 0x3f;
		int l_hour = (int)(l_dh >> 11) & 0x1f;


		int l_day = (int)(l_dl & 0x1f);
		int l_month = (int)(l_dl >> 5) & 0xf;
		int l_year = (int)(l_dl >> 9) & 0x7f;
		l_year += 1980;

		DateTime l_retVal = DateTime.MinValue;
		if (l_month > 0 && l_day > 0)
		{
			try
			{
				l_retVal = new DateTime(l_year, l_month, l_day, l_hour, l_minute, l_sec);
			}
			catch (Exception)
			{
			}
		}
		return l_retVal;
	}

	// Convert DateTime to dos date and time
	private void SetModifiedDateTime(DateTime value)
	{
		int l_yr = Math.Max((value.Year - 1980), 0);
		this.ModifiedDate = (short)(value.Day + (value.Month << 5) + (l_yr << 9));
		this.ModifiedTime = (short)((value.Second >> 1) + (value.Minute << 5) + (value.Hour << 11));
	}

	// Set bits in flags
	private void SetFlags()
	{
		this.GeneralPurposeFlags = 0;					// Zunaechst auf Store

		switch (Archive.CompressionKind)
		{
			case CompressionLevelEnum.NoCompression:
				this.GeneralPurposeFlags = 0x0006;
				break;

			case CompressionLevelEnum.BestSpeed:
				this.GeneralPurposeFlags = 0x0004;
				break;

			case CompressionLevelEnum.BestCompression:
				this.GeneralPurposeFlags |= 0x0002;
				break;
		}

		if (Archive.UserPassword.Length > 0)			    // Password vorhanden?
		{
			this.GeneralPurposeFlags = (short)(this.GeneralPurposeFlags | 0x0009);
		}
	}

	// Change the namespace of a filename
	private static string NormalizePath(string path)
	{
		path = path.Replace(Path.DirectorySeparatorChar, '/');
		return path.Replace(Path.AltDirectorySeparatorChar, '/');
	}
}
}
