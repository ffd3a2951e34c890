/*
 * Reads and rewrites a Zip archive kept in a disk file or in a stream supplied by the caller.
 * Opening an archive scans backwards from the end for the end-of-central-directory record and
 * copies its fields into the instance. It then parses the central-directory headers into
 * EntryList. Edits such as removing entries or changing comments first truncate the file at the
 * central directory. They shift entry data where needed and then write a fresh central directory
 * and end record through WriteArchive. While BaseStream is set, OpenFile hands that stream back
 * instead of reopening the file, and CloseStreamIfOwned leaves it open, so every edit works on
 * that one stream.
 */
#region Using directives

using System;

using System.IO;
using System.Text;
using System.Collections;
using C1.Util.Localization;

#endregion

namespace C1.C1Zip
{

internal class C1ZipFile : IDisposable
{
    #region Static Fields
    /// <summary>
    /// The four-byte marker of the end record. FindStartOfCentralDirectory searches for it,
    /// ReadCentralDirectory checks it again, and SaveEndOfCentralRecord writes it first.
    /// </summary>
    internal static byte[] EndSignature = { 0x50, 0x4b, 0x05, 0x06 };

    /// <summary>
    /// Chunk size for CopyBuffer, for the buffer in CopyBytes and for each backward read in
    /// FindStartOfCentralDirectory.
    /// </summary>
    internal const int DefaultBufferSize = 32768;
    /// <summary>
    /// Fixed size of the end record: 4 signature bytes + 2+2+2+2+4+4+2 field bytes = 22.
    /// IsValidStream rejects shorter streams, and the backward search adds the 65535-byte maximum
    /// comment to it.
    /// </summary>
    internal const int MinArchiveSize = 22;
    internal const int EndRecordFixedSize = 20;
    internal const char PathSeparator = '/';
    #endregion

    #region Instance Fields
    /// <summary>
    /// These fields mirror the end record in the order it stores them. ReadCentralDirectory fills
    /// them and SaveEndOfCentralRecord writes them back.
    /// </summary>
    internal ushort DiskNumber;
    internal ushort DiskWithCentralDir;
    internal ushort EntriesOnDisk;
    internal ushort TotalEntryCount;
    internal uint CentralDirSize;
    /// <summary>
    /// Counted from the start of the Zip data, so every seek adds BytesBeforeZip.
    /// SaveCentralDirectory recomputes it from the stream position on each write.
    /// </summary>
    internal uint CentralDirOffset;
    /// <summary>
    /// ReadCentralDirectory throws unless this is zero, so after a successful load it is 0. It is
    /// still added to every offset.
    /// </summary>
    internal uint BytesBeforeZip;
    /// <summary>
    /// Holds the comment's character count when set through Comment, but SaveEndOfCentralRecord
    /// writes the encoded byte count instead.
    /// </summary>
    internal short CommentLength;
    internal string ArchivePath = string.Empty;
    internal string ArchiveComment = string.Empty;
    internal string UserPassword = string.Empty;
    internal ArrayList EntryList = new ArrayList();

    /// <summary>
    /// Shared by CopyEntryData and RemoveEntryData, so these must not run at the same time on one
    /// instance.
    /// </summary>
    internal byte[] CopyBuffer = new byte[DefaultBufferSize];

    /// <summary>
    /// ExtractEntry consults these three flags only when the destination file already exists and
    /// carries the matching attribute.
    /// </summary>
    internal bool ReadOnlyOverwriteAllowed = false;
    internal bool HiddenOverwriteAllowed = false;
    internal bool SystemOverwriteAllowed = false;

    internal CompressionLevelEnum CompressionKind = CompressionLevelEnum.DefaultCompression;

    internal C1ZipEntryCollection EntryCollectionStore;

    /// <summary>
    /// When non-null, OpenFile returns this stream untouched and CloseStreamIfOwned closes nothing,
    /// so all edits go through it.
    /// </summary>
    internal Stream BaseStream = null;
    /// <summary>
    /// True when BaseStream was opened here (ReopenForUpdate) and not handed in by the caller.
    /// </summary>
    internal bool BaseStreamOwned = false;

    /// <summary>
    /// 512 * 1024 = 524288 bytes. AddStream passes preserveFile as true for a source below this
    /// length, e.g. true for 100000 bytes and false for 600000.
    /// </summary>
    internal int EntryLengthLimit = 512 * 1024;
    internal string TempFolderPath = null;
    #endregion

    #region constructors
    public C1ZipFile()
    {
        // Binds the entry collection to this instance before any overload opens or creates an
        // archive.
        this.EntryCollectionStore = new C1ZipEntryCollection(this);
    }

    public C1ZipFile(string fileName, bool allowWrite)
        : this()
    {
        // Create truncates any existing file to an empty archive. The other path goes through
        // Open, which also creates the file when it is missing.
        if (allowWrite)
        {
            this.Create(fileName);
            return;
        }
        this.Open(fileName);
    }

    public C1ZipFile(string fileName)
        : this(fileName, false)
    {
    }

    public C1ZipFile(Stream fileStream, bool allowWrite)
        : this()
    {
        // Writing mode puts an empty archive at the stream's current position and keeps the stream
        // as BaseStream without owning it.
        if (allowWrite)
        {
            this.SaveTo(fileStream);
            return;
        }
        this.OpenStream(fileStream);
    }

    public C1ZipFile(Stream fileStream)
        : this(fileStream, false)
    {
    }

    #endregion

    #region IDisposable
    void IDisposable.Dispose()
    {
        // A stream handed in by the caller stays open for the caller.
        if (this.BaseStreamOwned)
        {
            this.CloseStream();
        }
        // Cleared in both cases, so later OpenFile calls open the file by name instead of reusing
        // a closed or caller-owned stream.
        this.BaseStream = null;
    }
    #endregion

    #region Public instance methods
    /// <summary>
    /// With BaseStream already set, OpenFile returns it without reading anything, so the call
    /// changes no state in that case.
    /// </summary>
    public void Open(string zipFileName)
    {
        // A missing file is not an error here; it becomes a new empty archive.
        if (!System.IO.File.Exists(zipFileName))
        {
            this.Create(zipFileName);
            return;
        }
        Stream s = null;
        try
        {
            // Read-only access is enough, because the stream is only used to load the directory
            // and is closed again unless it is BaseStream.
            s = this.OpenFile(zipFileName, true, true);
        }
        finally
        {
            this.CloseStreamIfOwned(s);
        }
    }

    public void Create(string zipFileName)
    {
        // ResetState clears ArchivePath, so the path is stored again only after the write has
        // succeeded.
        this.ResetState();
        using (FileStream fStream = new FileStream(zipFileName, FileMode.Create))
        {
            // With no entries, SaveCentralDirectory writes nothing and the comment is empty after
            // the reset, so the new file is exactly the 22-byte end record.
            this.WriteArchive(fStream);
        }
        this.ArchivePath = zipFileName;
    }

    public void OpenStream(Stream stream)
    {
        this.ResetState();
        // Any earlier BaseStream is closed even if the caller owns it. The new stream becomes
        // BaseStream only after ReadCentralDirectory succeeds, so a failed read leaves BaseStream
        // null.
        this.CloseStream();
        this.ReadCentralDirectory(stream, true);
        this.BaseStream = stream;
        this.BaseStreamOwned = false;
    }

    public void SaveTo(Stream stream)
    {
        this.ResetState();
        this.CloseStream();
        // The empty archive is written at the stream's current position, not at offset zero.
        this.WriteArchive(stream);
        this.BaseStream = stream;
        this.BaseStreamOwned = false;
    }

    public void ResetState()
    {
        // BaseStream, the overwrite flags, the compression level and the entry collection object
        // are left as they are.
        this.DiskNumber = 0;
        this.DiskWithCentralDir = 0;
        this.EntriesOnDisk = 0;
        this.TotalEntryCount = 0;
        this.CentralDirSize = 0;
        this.CentralDirOffset = 0;
        this.BytesBeforeZip = 0;
        this.CommentLength = 0;
        this.ArchivePath = string.Empty;
        this.ArchiveComment = string.Empty;
        this.UserPassword = string.Empty;
        this.EntryList.Clear();
    }

    public void Reopen()
    {
        this.Open(this.ArchivePath);
    }

    public string FileName
    {
        get { return this.ArchivePath; }
    }

    public string Password
    {
        get { return this.UserPassword; }
        // Null becomes empty, which OpenEntryStream treats as no password.
        set { this.UserPassword = value != null ? value : string.Empty; }
    }

    /// <summary>
    /// Zip comment.
    /// </summary>
    public string Comment
    {
        get { return this.ArchiveComment; }
        set
        {
            Stream writer = null;
            try
            {
                writer = this.OpenFileStream(this.FileName);
                // Cutting at the central directory start drops the old directory and end record
                // but keeps all entry data. WriteArchive then appends both again with the new
                // comment.
                writer.SetLength(this.BytesBeforeZip + this.CentralDirOffset);
                string text = value;
                if (text == null)
                {
                    text = string.Empty;
                }
                this.ArchiveComment = text;
                this.CommentLength = (short)this.ArchiveComment.Length;
                this.WriteArchive(writer);
            }
            finally
            {
                this.CloseStreamIfOwned(writer);
            }
        }
    }

    public CompressionLevelEnum CompressionLevel
    {
        get { return this.CompressionKind; }
        set { this.CompressionKind = value; }
    }

    /// <summary>
    /// Zip entries.
    /// </summary>
    public C1ZipEntryCollection Entries
    {
        get { return this.EntryCollectionStore; }
    }

    public static bool IsValidFile(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return false;
        }
        try
        {
            // File.Exists is checked first because Open would otherwise create the missing file.
            // The temporary instance has no BaseStream, so Open closes its stream again.
            C1ZipFile archive = new C1ZipFile();
            archive.Open(fileName);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static bool IsValidStream(Stream stream)
    {
        if (stream == null || stream.Length < MinArchiveSize)
        {
            return false;
        }
        // Opening seeks through the stream, so the caller's position is restored in the finally
        // block whatever the outcome. The temporary instance does not close the stream.
        long position = stream.Position;
        try
        {
            C1ZipFile archive = new C1ZipFile();
            archive.OpenStream(stream);
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            stream.Position = position;
        }
    }

    public bool AllowReadOnlyOverwrite
    {
        get { return this.ReadOnlyOverwriteAllowed; }
        set { this.ReadOnlyOverwriteAllowed = value; }
    }

    public bool AllowHiddenOverwrite
    {
        get { return this.HiddenOverwriteAllowed; }
        set { this.HiddenOverwriteAllowed = value; }
    }

    public bool AllowSystemOverwrite
    {
        get { return this.SystemOverwriteAllowed; }
        set { this.SystemOverwriteAllowed = value; }
    }

    public void ReopenForUpdate()
    {
        // Any current BaseStream is closed first. The file is then reopened, read/write where
        // possible, and its entries are reloaded. It is marked as owned, so Dispose closes it.
        this.CloseStream();
        this.BaseStream = this.OpenFileStream(this.FileName);
        this.BaseStreamOwned = true;
    }

    public void CloseStream()
    {
        // Closes the stream regardless of who owns it.
        if (this.BaseStream != null)
        {
            this.BaseStream.Close();
            this.BaseStream = null;
        }
    }

    public int SizeThreshold
    {
        get { return this.EntryLengthLimit; }
        set { this.EntryLengthLimit = value; }
    }

    public string TempFolder
    {
        get { return this.TempFolderPath; }
        set { this.TempFolderPath = value; }
    }

    /// <summary>
    /// Adds a new entry to the Zip archive.
    /// </summary>
    /// <param name="fileName">
    /// Full path or path relative to the current directory of the disk file to be added.
    /// </param>
    /// <param name="entryName">
    /// Name of the entry to be created.
    /// </param>
    internal void AddFile(string fileName, string entryName)
    {
        if (File.Exists(fileName))
        {
            // FileShare.ReadWrite lets the source be read while another process holds it open for
            // writing.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                this.AddStream(fileStream, entryName);
            }
        }
        else
        {
            if (Directory.Exists(fileName))
            {
                // A directory is added as an entry stream that is opened and closed at once with
                // no data written.
                Stream src = this.CreateEntryStream(fileName, entryName, true);
                src.Close();
                return;
            }
            else
            {
                string errMsg = C1Localizer.GetString("File not found: '{0}'.");
                errMsg = string.Format(errMsg, fileName);
                throw new FileNotFoundException(errMsg);
            }
        }
    }

    /// <summary>
    /// Adds a new entry to the Zip archive.
    /// </summary>
    /// <param name="sourceStream">
    /// Stream to add to the archive.
    /// </param>
    /// <param name="entryName">
    /// Name of the entry to be created.
    /// </param>
    internal void AddStream(Stream sourceStream, string entryName)
    {
        // TotalEntryCount is a ushort, so a count of 65535 already rejects another entry.
        if (this.Entries.Count >= 65535)
        {
            string errMsg = C1Localizer.GetString("Number of entries exceeds the 64K Zip limit.");
            throw new ArgumentException(errMsg);
        }

        // 4294967295 is uint.MaxValue, the largest size the copy below can pass as a uint.
        if (sourceStream.Length > 4294967295)
        {
            string errMsg = C1Localizer.GetString("Entry '{0}' exceeds the 4G Zip size limit.");
            errMsg = string.Format(errMsg, entryName);
            throw new ArgumentException(errMsg);
        }
        // Either an archive path or a BaseStream is required, because the entry stream writes
        // through one of them.
        if (this.FileName == null || this.FileName.Length == 0)
        {
            if (this.BaseStream == null)
            {
                string errMsg = C1Localizer.GetString("Zip file is not open.");
                throw new ArgumentException(errMsg);
            }
        }

        string fileName = null;
        // Only a FileStream source passes its path on; any other stream passes null.
        FileStream realFileStream = sourceStream as FileStream;
        if (realFileStream != null)
        {
            fileName = realFileStream.Name;
        }

        bool preserveFile = (sourceStream.Length < this.EntryLengthLimit);
        Stream writer = this.CreateEntryStream(fileName, entryName, preserveFile);

        // Copying starts at the source's current position, while the size check above uses the
        // full Length.
        long totalBytesToCopy = sourceStream.Length - sourceStream.Position;
        bool result = this.CopyEntryData(writer, sourceStream,
                                    (uint)totalBytesToCopy, entryName);

        if (result == false)
        {
            EntryWriteStream zw = writer as EntryWriteStream;
            zw.Abort();
        }
        // Closing the writer ends the entry whatever the copy returned.
        writer.Close();
    }

    internal void RemoveEntry(C1ZipEntry entry)
    {
        this.RemoveEntry(this.EntryCollectionStore.IndexOfEntry(entry));
    }

    /// <summary>
    /// Removes an entry from Zip archive file.
    /// </summary>
    /// <param name="index">
    /// Entry index.
    /// </param>
    internal void RemoveEntry(int index)
    {
        // Requires either a file path or a BaseStream to write through.
        if (this.FileName == null || this.FileName.Length == 0)
        {
            if (this.BaseStream == null)
            {
                string errMsg = C1Localizer.GetString("Zip file is not open.");
                throw new ArgumentException(errMsg);
            }
        }

        if (index < 0 || index >= this.Entries.Count)
        {
            string errMsg = C1Localizer.GetString("Invalid index or entry name.");
            throw new IndexOutOfRangeException(errMsg);
        }

        Stream writer = null;

        try
        {
            // Without BaseStream, this reopens the file and reloads EntryList from disk. The index
            // therefore refers to the entries as currently stored.
            writer = this.OpenFileStream(this.FileName);
            // Truncation drops the old central directory and end record, so the stream ends right
            // after the last entry's data.
            writer.SetLength(this.BytesBeforeZip + this.CentralDirOffset);

            // Returns how many bytes were cut out. It is 0 for the last entry, which is removed by
            // plain truncation.
            int deltaBytes = this.RemoveEntryData(writer, index);
            this.EntryList.RemoveAt(index);

            C1ZipEntryCollection entries = this.Entries;
            // Every entry that followed moved down by deltaBytes. For example, with entries at
            // offsets 0, 100 and 250, removing index 1 gives a delta of 150, and the third entry
            // moves to 100.
            for (int i = index; i < entries.Count; i++)
            {
                entries.GetEntry(i).LocalHeaderOffset -= (uint)deltaBytes;
            }

            // The new directory is written after the remaining entry data.
            this.WriteArchive(writer);
        }
        finally
        {
            this.CloseStreamIfOwned(writer);
        }
    }

    internal void RemoveEntries(int[] indexes)
    {
        // The caller's array is cloned so that sorting does not reorder it.
        int[] indexesCopy = (int[])indexes.Clone();

        Array.Sort(indexesCopy);

        Stream writer = null;

        try
        {
            writer = this.OpenFileStream(this.FileName);
            writer.SetLength(this.BytesBeforeZip + this.CentralDirOffset);

            int prevIndex = -1;
            C1ZipEntryCollection entries = this.Entries;

            // Walking from the highest index down means each removal only shifts entries that have
            // already been handled. For example, {3,1,3} sorts to {1,3,3}: 3 is removed, the
            // second 3 is skipped through prevIndex, then 1 is removed.
            for (int i = indexesCopy.Length - 1; i >= 0; i--)
            {
                int index = indexesCopy[i];

                // After sorting, duplicates sit next to each other, so comparing with the previous
                // index is enough to skip them. Bounds are checked against the shrinking count.
                if ((index < 0) || (index >= entries.Count) || (index == prevIndex))
                {
                    // ignore invalid indexes and duplicate indexes
                    continue;
                }

                prevIndex = index;

                int deltaBytes = this.RemoveEntryData(writer, index);
                this.EntryList.RemoveAt(index);

                for (int j = index; j < entries.Count; j++)
                {
                    // Same offset shift as in RemoveEntry, applied after each single removal.
                    entries.GetEntry(j).LocalHeaderOffset -= (uint)deltaBytes;
                }
            }

            this.WriteArchive(writer);
        }
        finally
        {
            this.CloseStreamIfOwned(writer);
        }
    }

    internal void ExtractEntry(int index, string destination)
    {
        this.ExtractEntry(this.Entries.GetEntry(index), destination);
    }

    /// <summary>
    /// Use this method to extract contents of a Zip file.
    /// </summary>
    /// <param name="entry">
    /// Zip archive entry instance.
    /// </param>
    /// <param name="destination">
    /// Destination file path.
    /// </param>
    internal void ExtractEntry(C1ZipEntry entry, string destination)
    {
        string destFolder = Path.GetDirectoryName(destination);
        // The destination folder must already exist, because it is not created here. A bare file
        // name gives an empty folder string, which means the current directory.
        if (destFolder.Length > 0 && !Directory.Exists(destFolder))
        {
            string errMsg = C1Localizer.GetString("Invalid destination folder: ") + destFolder;
            throw new DirectoryNotFoundException(errMsg);
        }

        // Entries whose external attributes carry the Directory bit produce no file.
        if ((entry.ExternalAttributes & (int)FileAttributes.Directory) != 0)
        {
            return;
        }

        string destFile = Path.GetFileName(destination);
        // A destination ending in a separator takes the entry's own file name. For example,
        // destination out/ with entry docs/a.txt writes a.txt inside out.
        if (destFile.Length == 0)
        {
            destination = Path.Combine(destFolder, Path.GetFileName(entry.GetFileName()));
        }

        // check the attributes in the destination file, throw an exception if can't overwrite
        if (File.Exists(destination))
        {
            FileInfo fileInfo = new FileInfo(destination);
            FileAttributes existingAttributes = fileInfo.Attributes;

            // Each attribute is checked on its own, so a file that is both hidden and read-only
            // needs both overwrite flags.
            bool readOnly = ((existingAttributes & FileAttributes.ReadOnly) != 0);
            bool hidden = ((existingAttributes & FileAttributes.Hidden) != 0);
            bool system = ((existingAttributes & FileAttributes.System) != 0);

            if (readOnly && !this.AllowReadOnlyOverwrite)
            {
                string errMsg = C1Localizer.GetString("Cannot overwrite read-only file.");
                throw new UnauthorizedAccessException(errMsg);
            }
            if (hidden && !this.AllowHiddenOverwrite)
            {
                string errMsg = C1Localizer.GetString("Cannot overwrite hidden file.");
                throw new UnauthorizedAccessException(errMsg);
            }
            if (system && !this.AllowSystemOverwrite)
            {
                string errMsg = C1Localizer.GetString("Cannot overwrite system file.");
                throw new UnauthorizedAccessException(errMsg);
            }

            // if from here, the existing file can be overwritten -> reset attributes:
            if (readOnly)
                existingAttributes &= ~FileAttributes.ReadOnly;
            if (hidden)
                existingAttributes &= ~FileAttributes.Hidden;
            if (system)
                existingAttributes &= ~FileAttributes.System;

            // Attributes are written back only if one of the three flags was actually cleared.
            if (fileInfo.Attributes != existingAttributes)
            {
                try
                {
                    fileInfo.Attributes = existingAttributes;
                }
                catch { } // not important if we can't reset attributes 
            }
        }

        Stream sr = null;
        Stream destStream = null;
        try
        {
            // FileMode.Create truncates an existing destination before any entry data is read.
            destStream = new FileStream(destination, FileMode.Create, FileAccess.Write);
            sr = this.OpenEntryStream(entry);
            // Copies the entry's uncompressed size. CopyEntryData stops early if the decompressing
            // stream ends first.
            bool result = this.CopyEntryData(destStream, sr, (uint)entry.GetUncompressedSize(), destination);
            if (result == false)
            {
                destStream.Close();
                File.Delete(destination);
            }
        }
        finally
        {
            if (sr != null)
            {
                sr.Close();
            }
            if (destStream != null)
            {
                destStream.Close();
            }
        }
        // The timestamp and attributes are applied only after both streams are closed, and a
        // failure is ignored so that the extracted data is kept.
        if (File.Exists(destination))
        {
            FileInfo fileInfo = new FileInfo(destination);

            // Entries carrying DateTime.MinValue keep the time at which the file was written.
            if (entry.GetModifiedDateTime() != DateTime.MinValue)
            {
                try
                {
                    fileInfo.LastWriteTime = entry.GetModifiedDateTime();
                }
                catch { } // ignore all exceptions here...user might not have correct permissions
            }

            if (fileInfo.Attributes != entry.Attributes)
            {
                try
                {
                    fileInfo.Attributes = entry.Attributes;
                }
                catch { } // ignore all exceptions here...user might be trying to change directory to read-only
            }
        }
    }

    /// <summary>
    /// Sets the comment of an entry inside a Zip disk archive.
    /// </summary>
    /// <param name="entryName">
    /// Name of the entry to change comment.
    /// </param>
    /// <param name="comment">
    /// New entry comment. If null or empty then entry comment is removed.
    /// </param>
    internal void RenameEntry(string entryName, string comment)
    {
        // The central header holds entry comments, so only the directory is rewritten and the
        // entry data is not touched.
        if (comment == null)
        {
            comment = string.Empty;
        }

        Stream writer = null;
        try
        {
            writer = this.OpenFileStream(this.FileName);

            // The lookup runs after OpenFileStream has reloaded the entries. An unknown name
            // throws before SetLength, so the file stays intact.
            C1ZipEntry entryToChange = this.Entries.GetEntry(entryName);
            if (entryToChange == null)
            {
                string errMsg = C1Localizer.GetString("Cannot find entry '{0}'.");
                errMsg = string.Format(errMsg, entryName);
                throw new IndexOutOfRangeException(errMsg);
            }

            entryToChange.Comment = comment;
            // Stores the character count of the comment.
            entryToChange.CommentLength = (short)comment.Length;

            writer.SetLength(this.BytesBeforeZip + this.CentralDirOffset);
            this.WriteArchive(writer);
        }
        finally
        {
            this.CloseStreamIfOwned(writer);
        }
    }

    /// <summary>
    /// Gets a writer which allows to write an entry to the file.
    /// </summary>
    /// <remarks>
    /// Caller is responsible for flushing and closing the stream.
    /// </remarks>
    /// <param name="entryName">Entry name.</param>
    public Stream OpenWriter(string entryName, bool preserveFile)
    {
        // No source path is known for data written by the caller, so null is passed.
        return this.CreateEntryStream(null, entryName, preserveFile);
    }

    /// <summary>
    /// Creates a stream to write the data to be compressed into.
    /// </summary>
    /// <param name="entryName">Entry name.</param>
    internal Stream CreateEntryStream(string zipFileName, string entryName, bool preserveFile)
    {
        return new EntryWriteStream(this, zipFileName, entryName, preserveFile);
    }
    #endregion

    #region Private methods

    /// <summary>
    /// The caller must keep offset + signature.Length within the buffer.
    /// FindStartOfCentralDirectory does this by starting at toRead - 4.
    /// </summary>
    internal static bool MatchSignature(byte[] buffer, byte[] signature, int offset)
    {
        for (int i = 0; i < signature.Length; i++)
        {
            if (buffer[offset + i] != signature[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Opens an existing Zip archive and loads its entries.
    /// </summary>
    /// <param name="zipFileName">
    /// Zip archive file name.
    /// </param>
    internal Stream OpenFileStream(string zipFileName)
    {
        // Asks for read/write access and reloads the entries, unless a BaseStream is set, in which
        // case that stream comes back unchanged.
        return this.OpenFile(zipFileName, false, true);
    }

    internal Stream OpenFile(string zipFileName, bool readOnly, bool loadEntries)
    {
        // The directory is not read again here, so callers work with whatever entries were last
        // loaded.
        if (this.BaseStream != null)
            return this.BaseStream;

        Stream src = null;

        // Exclusive read/write access is tried first and any failure is swallowed. If the
        // fallbacks succeed, a caller that wanted to write gets a read-only stream, and its first
        // attempt to change the length or write fails.
        if (!readOnly)
        {
            // try exclusive read/write access first
            try
            {
                src = new FileStream(zipFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch
            {
            }
        }

        // next try shared read access
        // should pass on read-only file system or for file with Windows read-only attribute set
        if (src == null)
        {
            try
            {
                src = new FileStream(zipFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch
            {
                // as last resort allow others to write to the file
                src = new FileStream(zipFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
        }

        try
        {
            this.ReadCentralDirectory(src, loadEntries);
        }
        catch
        {
            // a file that is no zip archive is not left open
            src.Close();
            throw;
        }
        // The path is recorded only after the directory has been read successfully.
        this.ArchivePath = zipFileName;
        return src;
    }

    internal Stream ReadCentralDirectory(Stream stream, bool loadEntries)
    {
        // Returns the position of the end record, not of the central directory itself.
        long startOfCentralDirectory = FindStartOfCentralDirectory(stream);
        stream.Seek(startOfCentralDirectory, SeekOrigin.Begin);

        BinaryReader br = new BinaryReader(stream);

        // The signature is checked again after seeking, and a short read at the end of the stream
        // is caught as well.
        byte[] bufCentralDirSignature = br.ReadBytes(EndSignature.Length);
        if (bufCentralDirSignature.Length != EndSignature.Length ||
            !MatchSignature(bufCentralDirSignature, EndSignature, 0))
        {
            string errMsg = C1Localizer.GetString("This is not a Zip file (wrong signature).");
            throw new ZipException(errMsg, this.FileName);
        }

        // These reads follow the end record layout: 2+2+2+2+4+4+2 bytes after the 4-byte
        // signature, 22 bytes in all.
        this.DiskNumber = br.ReadUInt16();
        this.DiskWithCentralDir = br.ReadUInt16();
        this.EntriesOnDisk = br.ReadUInt16();
        this.TotalEntryCount = br.ReadUInt16();
        this.CentralDirSize = br.ReadUInt32();
        this.CentralDirOffset = br.ReadUInt32();
        // Read as a signed value, so a stored length above 32767 becomes negative and no comment
        // is read.
        this.CommentLength = br.ReadInt16();

        Encoding encoding = EntryEncoding.GetEncoding();
        this.ArchiveComment = string.Empty;
        if (this.CommentLength > 0)
        {
            byte[] bufEndCentralDirComment = br.ReadBytes(this.CommentLength);
            if (bufEndCentralDirComment.Length != this.CommentLength)
            {
                string errMsg = C1Localizer.GetString("Zip file is corrupted (wrong comment size).");
                throw new ZipException(errMsg, this.FileName);
            }

            this.ArchiveComment = encoding.GetString(bufEndCentralDirComment, 0, bufEndCentralDirComment.Length);
        }

        // Only single-disk archives are accepted. Both disk numbers must be 0 and the two entry
        // counts must agree.
        if (this.DiskNumber != 0 ||
            this.DiskWithCentralDir != 0 ||
            this.EntriesOnDisk != this.TotalEntryCount)
        {
            string errMsg = C1Localizer.GetString("Disk spanning not supported.");
            throw new NotSupportedException(errMsg);
        }

        // 46 bytes is the fixed part of a central header, before its name, extra field and
        // comment. For example, 10 entries need at least 460 bytes.
        const int CentralDirEntryMinSize = 46;
        if (this.CentralDirSize < this.TotalEntryCount * CentralDirEntryMinSize)
        {
            string errMsg = C1Localizer.GetString("Zip file is corrupted (wrong header size).");
            throw new ZipException(errMsg, this.FileName);
        }
        // For example, an end record at 1000 with a directory size of 200 and an offset of 800
        // gives 0. If 100 bytes were prepended, the record sits at 1100 and gives 100, which is
        // rejected. A negative result wraps to a large uint and is rejected too.
        this.BytesBeforeZip = (uint)(startOfCentralDirectory - this.CentralDirSize - this.CentralDirOffset);

        if (this.BytesBeforeZip != 0)
        {
            string errMsg = C1Localizer.GetString("Zip file format unrecognized (bytesBeforeZip != 0).");
            throw new ZipException(errMsg, this.FileName);
        }

        // OpenEntryStream and VerifyPassword pass false, because they reuse the entries that are
        // already loaded.
        if (loadEntries)
        {
            this.LoadEntries(stream);
        }
        return stream;
    }

    /// <summary>
    /// Closes the stream unless it is the archive's own stream.
    /// </summary>
    /// <param name="writer">
    /// Stream to  close.
    /// </param>
    internal void CloseStreamIfOwned(Stream writer)
    {
        // With BaseStream set, OpenFile returned that very stream, so it must stay open. Only
        // streams opened by name are closed.
        if (this.BaseStream == null && writer != null)
        {
            writer.Close();
        }
    }

    /// <summary>
    /// Writes the central directory and the end record to the stream.
    /// </summary>
    /// <param name="writer">
    /// Stream to write to.
    /// </param>
    internal void WriteArchive(Stream writer)
    {
        // The order matters: SaveCentralDirectory records the offset and size that
        // SaveEndOfCentralRecord then writes.
        this.SaveCentralDirectory(writer);
        this.SaveEndOfCentralRecord(writer);
    }

    /// <summary>
    /// Used by Save() to save Zip file to a stream.
    /// </summary>
    internal bool CopyEntryData(Stream dest, Stream src, uint bytesToCopy, string entryName)
    {
        // Ends either when the count reaches zero or when the source runs dry. Running out early
        // raises no error.
        while (bytesToCopy > 0) // Zero-length files are okay
        {
            // For example, 100000 bytes are copied in blocks of 32768, 32768, 32768 and 1696.
            int blockSize = (int)Math.Min((long)this.CopyBuffer.Length, (long)bytesToCopy);
            int actuallyRead = src.Read(this.CopyBuffer, 0, blockSize);
            if (actuallyRead == 0)
            {
                break;
            }
            dest.Write(this.CopyBuffer, 0, actuallyRead);
            bytesToCopy -= (uint)actuallyRead;
        }
        dest.Flush();
        return true;
    }

    internal static void CopyBytes(Stream dest, Stream src, uint bytesToCopy)
    {
        // Uses its own buffer rather than CopyBuffer, so it shares no state with an instance.
        byte[] buffer = new byte[DefaultBufferSize];
        while (bytesToCopy > 0)
        {
            int toRead = (int)Math.Min((long)buffer.Length, (long)bytesToCopy);
            int actuallyRead = src.Read(buffer, 0, toRead);
            if (actuallyRead == 0)
            {
                break;
            }
            dest.Write(buffer, 0, actuallyRead);
            bytesToCopy -= (uint)actuallyRead;
        }
        dest.Flush();
    }

    /// <summary>
    /// Opens an entry for read.
    /// </summary>
    /// 
    /// <param name="entry">
    /// Zip entry to be read from.
    /// </param>
    /// 
    /// <returns>
    /// Returns Stream to read the entry contents from.
    /// Caller is responsible for closing the stream.
    /// </returns>
    internal Stream OpenEntryStream(C1ZipEntry entry)
    {
        C1ZStreamReader decWrapper = null;
        Stream overall = null;

        try
        {
            // Opened read-only without reloading entries, so the offsets stored in the entry are
            // used as they are.
            overall = this.OpenFile(this.FileName, true, false);
            entry.ReadLocalHeader(overall);

            // The local header has a fixed 30 bytes followed by the name and extra field. For
            // example, offset 1000 with an 8-byte name and no extra field puts the data at 1038.
            overall.Position = this.BytesBeforeZip + entry.LocalHeaderOffset + 30 + entry.FileNameLength + entry.ExtraFieldLength;

            if (entry.IsEncrypted())
            {
                if (this.UserPassword == null || this.UserPassword.Length == 0)
                {
                    string errMsg = C1Localizer.GetString("Password not set: can't decrypt data.");
                    throw new ZipException(errMsg);
                }

                // The crypto stream reads the encryption header from the current position.
                // CheckPassword then decides whether decryption can go on.
                ZipCryptoStream pGate = new ZipCryptoStream(entry, overall);
                if (!pGate.CheckPassword())
                {
                    string errMsg = C1Localizer.GetString("Invalid password: can't decrypt data.");
                    throw new ZipException(errMsg);
                }
                // The 12-byte encryption header is counted in the compressed size but is not
                // compressed data.
                int totalBytesToDecompress = entry.GetCompressedSize() - 12;
                decWrapper = new C1ZStreamReader(pGate, true, totalBytesToDecompress, (int)entry.CompressionMethod);
            }
            else
            {
                decWrapper = new C1ZStreamReader(overall, true, entry.GetCompressedSize(), (int)entry.CompressionMethod);
            }
        }
        catch (Exception ex)
        {
            // Any failure closes what was opened and is rethrown as a ZipException that keeps the
            // original exception as inner exception.
            this.CloseStreamIfOwned(overall);

            if (decWrapper != null)
            {
                decWrapper.Close();
            }
            string errMsg = C1Localizer.GetString("Error extracting entry from Zip file.");
            throw new ZipException(errMsg, entry.GetFileName(), ex);
        }

        // signal decompression stream to close main stream on exit
        if (decWrapper != null && this.BaseStream == null)
        {
            // When BaseStream is set, the reader leaves it open for later operations.
            decWrapper.OwnsBaseStream = true;
        }
        return decWrapper;
    }

    internal bool VerifyPassword(C1ZipEntry entry)
    {
        // Unencrypted entries pass without touching the file.
        if (!entry.IsEncrypted())
        {
            return true;
        }

        bool result = true;
        Stream overall = null;

        try
        {
            overall = this.OpenFile(this.FileName, true, false);
            entry.ReadLocalHeader(overall);

            // Same data offset as in OpenEntryStream: 30 bytes of fixed local header plus the name
            // and extra field.
            overall.Position = this.BytesBeforeZip + entry.LocalHeaderOffset
                                + 30 + entry.FileNameLength + entry.ExtraFieldLength;

            ZipCryptoStream pGate = new ZipCryptoStream(entry, overall);
            result = pGate.CheckPassword();
        }
        finally
        {
            this.CloseStreamIfOwned(overall);
        }
        return result;
    }

    /// <summary>
    /// Loads the Zip archive central directory into the entry list.
    /// </summary>
    private void LoadEntries(Stream stream)
    {
        // Cleared first, so a reload replaces the list instead of appending to it.
        this.EntryList.Clear();
        stream.Seek(this.CentralDirOffset + this.BytesBeforeZip, SeekOrigin.Begin);
        for (int i = 0; i < this.TotalEntryCount; i++)
        {
            C1ZipEntry entry = new C1ZipEntry(this);
            // Reads exactly TotalEntryCount headers one after another from the directory offset.
            // Any unreadable header fails the whole load.
            if (!entry.ReadCentralHeader(stream))
            {
                string errMsg = C1Localizer.GetString("Zip file is corrupted (wrong entry headers).");
                throw new ZipException(errMsg, this.FileName);
            }
            this.EntryList.Add(entry);
        }
    }

    private void SaveCentralDirectory(Stream stream)
    {
        C1ZipEntryCollection entries = this.Entries;
        this.TotalEntryCount = (ushort)entries.Count;
        this.EntriesOnDisk = this.TotalEntryCount;
        // The directory starts wherever the stream is now, which is right after the entry data
        // once the callers have truncated the stream.
        this.CentralDirOffset = (uint)(stream.Position - this.BytesBeforeZip);

        this.CentralDirSize = 0;
        // An empty archive gets a directory size of 0 and writes no headers.
        if (this.TotalEntryCount == 0)
            return;

        for (int i = 0; i < entries.Count; i++)
        {
            // The size is the sum of the byte counts returned by each header write.
            this.CentralDirSize += (uint)entries.GetEntry(i).WriteCentralHeader(stream);
        }
    }

    private void SaveEndOfCentralRecord(Stream stream)
    {
        Encoding encoding = EntryEncoding.GetEncoding();
        // The same encoding is used when reading the comment back in ReadCentralDirectory.
        byte[] bufZipComment = encoding.GetBytes(this.ArchiveComment);

        // The BinaryWriter writes little-endian values, as the Zip format requires, and is not
        // disposed, so the stream stays open.
        BinaryWriter bw = new BinaryWriter(stream);
        bw.Write(EndSignature);
        bw.Write(this.DiskNumber);//2
        bw.Write(this.DiskWithCentralDir);//2
        bw.Write(this.EntriesOnDisk);//2
        bw.Write(this.TotalEntryCount);//2
        bw.Write(this.CentralDirSize);//4
        bw.Write(this.CentralDirOffset);//4
        // The comment length written is the encoded byte count, not CommentLength.
        bw.Write((short)bufZipComment.Length);//2
        bw.Write(bufZipComment);
    }

    private int RemoveEntryData(Stream stream, int index)
    {
        C1ZipEntryCollection entries = this.Entries;
        // Removing the last entry only needs truncation at its header, and no later offsets
        // change, so 0 is returned.
        if (index == entries.Count - 1) // last entry?
        {
            long srcLength = entries.GetEntry(index).LocalHeaderOffset + this.BytesBeforeZip;
            stream.SetLength(srcLength);
            return 0;
        }

        long start = entries.GetEntry(index).LocalHeaderOffset + this.BytesBeforeZip;
        long end = entries.GetEntry(index + 1).LocalHeaderOffset + this.BytesBeforeZip;
        // The caller has already cut off the directory, so this is the length of the entry data
        // that follows the removed entry. For example, with start 100, end 250 and a length of
        // 1000, 750 bytes move down to 100, the length becomes 850 and 150 is returned.
        long srcLength2 = stream.Length - end;
        long totalBytesToWrite = srcLength2;

        long totalBytesCopied = 0;
        int actuallyRead = 0;

        byte[] buffer = this.CopyBuffer;

        {
            long toRead = srcLength2;
            if (toRead > buffer.Length)
            {
                toRead = buffer.Length;
            }
            // Each chunk is read at end plus the progress so far and written at start plus the
            // same progress. Because the target lies below the source, bytes not yet read are
            // never overwritten.
            do
            {
                stream.Seek(end + totalBytesCopied, SeekOrigin.Begin);
                actuallyRead = stream.Read(buffer, 0, (int)toRead);
                if (actuallyRead > 0)
                {
                    stream.Seek(start + totalBytesCopied, SeekOrigin.Begin);
                    stream.Write(buffer, 0, actuallyRead);
                }
                totalBytesCopied += actuallyRead;
            } while (actuallyRead == toRead);
            // A mismatch means some bytes could not be moved, and the data after start is then
            // inconsistent.
            if (totalBytesToWrite != totalBytesCopied)
            {
                string errMsg = C1Localizer.GetString("Error writing data to Zip file (file may be corrupted).");
                throw new IOException(errMsg);
            }
        }

        uint deltaBytes = (uint)(end - start);
        stream.SetLength(stream.Length - deltaBytes);
        return (int)deltaBytes;
    }

    /// <summary>
    /// Finds "End of Central Directory Record" and returns its starting position.
    /// </summary>
    /// 
    /// <param name="stream">
    /// Zip file stream.
    /// </param>
    /// 
    /// <returns>
    /// Returns the offset relative to the start of the stream.
    /// </returns>
    private static long FindStartOfCentralDirectory(Stream stream)
    {
        // The end record is 22 bytes plus a comment of at most 65535 bytes, so the search never
        // looks further back than 65557 bytes from the end.
        long totalLen = MinArchiveSize + 65535;

        long streamLen = stream.Length;
        if (totalLen > streamLen)
        {
            totalLen = streamLen;
        }

        long backReadLen = 0;
        long posFromEnd = 0;
        byte[] buffer = new Byte[DefaultBufferSize];

        // scan backwards in the stream for the end record signature
        while (backReadLen < totalLen)
        {
            // The first pass covers the last 32768 bytes. Each later pass reaches further back,
            // for example to 65533 and then to 65557.
            backReadLen = posFromEnd + DefaultBufferSize;
            if (backReadLen > totalLen)
            {
                backReadLen = totalLen;
            }

            int toRead = (int)(backReadLen - posFromEnd);
            // Reads toRead bytes that start backReadLen bytes before the end.
            stream.Seek(-(backReadLen), SeekOrigin.End);
            int actuallyRead = stream.Read(buffer, 0, toRead);

            if (actuallyRead != toRead)
            {
                string errMsg = C1Localizer.GetString("Error reading data from Zip file (file may be corrupted).");
                throw new IOException(errMsg);
            }

            // Scanning from the highest offset down finds the match closest to the end first.
            for (int i = toRead - 4; i >= 0; i--)
            {
                if (MatchSignature(buffer, EndSignature, i))
                {
                    // found it
                    return (streamLen - (backReadLen - i));
                }
            }
            // Moving back by 3 bytes less than were read lets the chunks overlap, so a signature
            // split across a chunk boundary is still found.
            posFromEnd = posFromEnd + toRead - 3;
        }
        string errMsg2 = C1Localizer.GetString("Central dir not found.");
        throw new ZipException(errMsg2);
    }

    #endregion
}
}
