using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;

namespace C1.C1Excel
{
	/// <summary>Represents a compound document file or an embedded object that stores other objects.</summary>
	/// <remarks>This class wraps an IStorage and provides access to some of the interface's methods.</remarks>
	internal class C1OleStorage : System.IDisposable
	{
		internal const int STGM_DIRECT = 0x00000000;
		internal const int STGM_TRANSACTED = 0x00010000;
		internal const int STGM_SIMPLE = 0x08000000;
		internal const int STGM_READ = 0x00000000;
		internal const int STGM_WRITE = 0x00000001;
		internal const int STGM_READWRITE = 0x00000002;
		internal const int STGM_SHARE_DENY_NONE = 0x00000040;
		internal const int STGM_SHARE_DENY_READ = 0x00000030;
		internal const int STGM_SHARE_DENY_WRITE = 0x00000020;
		internal const int STGM_SHARE_EXCLUSIVE = 0x00000010;
		internal const int STGM_PRIORITY = 0x00040000;
		internal const int STGM_DELETEONRELEASE = 0x04000000;
		internal const int STGM_CREATE = 0x00001000;
		internal const int STGM_CONVERT = 0x00020000;
		internal const int STGM_FAILIFTHERE = 0x00000000;
		internal const int STGM_NOSNAPSHOT = 0x00200000;

		private UCOMIStorage _stg;

		[DllImport("OLE32.DLL")]
		private static extern int StgCreateDocfileOnILockBytes(ILockBytes plkbyt, int grfMode, int reserved, out UCOMIStorage storage);
		[DllImport("OLE32.DLL")]
		private static extern int StgOpenStorageOnILockBytes(ILockBytes plkbyt, UCOMIStorage pStgPriority, int grfMode, nint snbExclude, int reserved, out UCOMIStorage storage);
		[DllImport("OLE32.DLL")]
		private static extern int StgCreateDocfile([MarshalAs(UnmanagedType.LPWStr)] string wcsName, int grfMode, int reserved, out UCOMIStorage storage);
		[DllImport("OLE32.DLL")]
		private static extern int StgOpenStorage([MarshalAs(UnmanagedType.LPWStr)] string wcsName, nint pstgPriority, int grfMode, nint snbExclude, int reserved, out UCOMIStorage storage);

		private C1OleStorage(UCOMIStorage stg)
		{
			_stg = stg;
		}

		/// <summary>Open a compound document file with priviledge mode (writable even with errors)</summary>
		/// <param name="fileName">a string containing the path of the file to use to create or access the COM storage object.</param>
		/// <returns>Return a C1OleStorage object pointing on it</returns>
		internal static C1OleStorage Open(string fileName)
		{
			// Only the priority flag is set, and the read flag is zero, so no other access or
			// sharing flags are requested here.
			int mode = STGM_PRIORITY;  // open with priority: ignores possible errors in file
			UCOMIStorage rootIStorage = null!;
			int hr = StgOpenStorage(fileName, System.IntPtr.Zero, mode, System.IntPtr.Zero, 0, out rootIStorage);
			// A zero HRESULT alone is not trusted; a null storage is also treated as failure.
			if (hr != 0 || rootIStorage == null)
				throw new System.IO.IOException(C1.Util.Localization.C1Localizer.GetString("Failed to open storage file."));

			return new C1OleStorage(rootIStorage);
		}

		/// <summary>Create a new compound file</summary>
		/// <remarks>If the compund file exists, it is overwritted</remarks>
		/// <param name="fileName">a string containing the path of the file to use to create or access the COM storage object.</param>
		/// <returns>Return a C1OleStorage object pointing on it</returns>
		internal static C1OleStorage Create(string fileName)
		{
			// STGM_CREATE replaces any existing file of the same name, and exclusive sharing keeps
			// other openers out while it is in use.
			int mode = (STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE);
			UCOMIStorage rootIStorage = null!;
			int hr = StgCreateDocfile(fileName, mode, 0, out rootIStorage);
			if (hr != 0 || rootIStorage == null)
				throw new System.IO.IOException(C1.Util.Localization.C1Localizer.GetString("Failed to create storage file."));

			return new C1OleStorage(rootIStorage);
		}

		/// <summary>Open a compound document file with priviledge mode (writable even with errors)</summary>
		/// <param name="stream">a System.IO.Stream for the file to use to create or access the COM storage object.</param>
		/// <returns>Return a C1OleStorage object pointing on it</returns>
		internal static C1OleStorage Open(System.IO.Stream stream)
		{
			int mode = STGM_PRIORITY;  // open with priority: ignores possible errors in file
			UCOMIStorage rootIStorage = null!;
			// The stream is wrapped so that OLE can treat it as a byte array; it must stay open
			// for as long as this storage is used.
			ILockBytes lockBytes = new LockByteStream(stream);
			// No priority storage is passed, and no elements are excluded when opening from a
			// stream.
			int hr = StgOpenStorageOnILockBytes(lockBytes, null!, mode, System.IntPtr.Zero, 0, out rootIStorage);
			if (hr != 0 || rootIStorage == null)
				throw new System.IO.IOException(C1.Util.Localization.C1Localizer.GetString("Failed to open storage file."));

			return new C1OleStorage(rootIStorage);
		}

		/// <summary>Create a new compound file</summary>
		/// <remarks>If the compund file exists, it is overwritted</remarks>
		/// <param name="stream">a System.IO.Stream for the file to use to create or access the COM storage object.</param>
		/// <returns>Return a C1OleStorage object pointing on it</returns>
		internal static C1OleStorage Create(System.IO.Stream stream)
		{
			int mode = (STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE);
			UCOMIStorage rootIStorage = null!;
			// The storage writes into the given stream through this wrapper, so that stream must
			// be writable, seekable and able to change its length.
			ILockBytes lockBytes = new LockByteStream(stream);
			int hr = StgCreateDocfileOnILockBytes(lockBytes, mode, 0, out rootIStorage);
			if (hr != 0 || rootIStorage == null)
				throw new System.IO.IOException(C1.Util.Localization.C1Localizer.GetString("Failed to create storage stream."));

			return new C1OleStorage(rootIStorage);
		}

		/// <summary>
		/// Finalize the usage of the C1OleStorage
		/// </summary>
		public void Dispose()
		{
			try
			{
				// Commit is attempted first so pending changes reach the container, and any
				// failure is swallowed so that the COM object is still released below.
				_stg.Commit(0);
			}
			catch
			{
			}
			// This drops every runtime reference to the storage at once, so the underlying file or
			// ILockBytes is let go here rather than whenever the garbage collector runs.
			Marshal.FinalReleaseComObject(_stg);
			// After this the instance cannot be used again; any later call will hit a null
			// reference.
			_stg = null!;
		}

		/// <summary>
		/// Create a new sub stream to the storage
		/// </summary>
		/// <remarks>Overwrite the stream if it already exists</remarks>
		/// <param name="streamName">the name of the stream</param>
		/// <returns>return the C1OleStream poiting on the new stream</returns>
		internal C1OleStream CreateStream(string streamName)
		{
			// Streams inside a compound file must be opened with exclusive sharing, and
			// STGM_CREATE replaces an existing stream of the same name.
			int mode = (STGM_CREATE | STGM_READWRITE | STGM_SHARE_EXCLUSIVE);
			IStream stream = null!;
			int hr = _stg.CreateStream(streamName, mode, 0, 0, out stream);
			if (hr != 0 || stream == null)
			{
				// The stream name is appended so the failing entry can be identified, for example
				// "Failed to create stream. (Workbook)." for a stream named Workbook.
				string error = System.String.Format("{0} ({1}).", C1.Util.Localization.C1Localizer.GetString("Failed to create stream."), streamName);
				throw new System.ArgumentException(error);
			}

			return new C1OleStream(stream);
		}

		/// <summary>
		/// Open an existing sub stream to the storage in read-write mode
		/// </summary>
		/// <param name="streamName">the name of the stream</param>
		/// <returns>Return the C1OleStream pointing on the stream</returns>
		internal C1OleStream OpenStream(string streamName)
		{
			IStream stream = null!;
			// No access flag is combined with exclusive sharing here, and since STGM_READ is zero
			// the access comes only from that value.
			int hr = _stg.OpenStream(streamName, System.IntPtr.Zero, STGM_SHARE_EXCLUSIVE, 0, out stream);
			if (hr != 0 || stream == null)
			{
				string error = System.String.Format("{0} ({1}).", C1.Util.Localization.C1Localizer.GetString("Failed to open stream."), streamName);
				throw new System.ArgumentException(error);
			}

			return new C1OleStream(stream);
		}
	}

	/// <summary>Creates and manages streams and substorage objects within the context of a compound file.</summary>
	/// <remarks>Because a file is byte oriented, you cannot create a file within a file.
	/// However, a storage object enables you to create a file-like (stream) object and a folder-like (storage) object within a file.
	/// As for files, streams are bytes and storages are containers that can have the same type of access (read, write, and so on).
	/// Because a storage object can contain other storage objects, any storage can have 0 or more substorages.
	/// This derived version of Stream provide help to manipulate and use such a substorage container object.
	/// C1OleStream functions as the Stream object when you call CreateStream or OpenStream.
	/// </remarks>
	internal class C1OleStream : System.IO.Stream, System.IDisposable	
	{
		/// <summary>
		/// Origin of the move for the Seek "standard" method of .Net
		/// </summary>
		private const int STREAM_SEEK_SET = 0;
		/// <summary>
		/// Origin of the move for the Seek "standard" method of .Net
		/// </summary>
		private const int STREAM_SEEK_CUR = 1;
		/// <summary>
		/// Origin of the move for the Seek "standard" method of .Net
		/// </summary>
		private const int STREAM_SEEK_END = 2;

		private System.Runtime.InteropServices.ComTypes.IStream _stream;
		private long _position;

		internal C1OleStream(System.Runtime.InteropServices.ComTypes.IStream stream)
		{
			_stream = stream;
		}

		/// <summary>
		/// Finalize the usage of the C1OleStream
		/// </summary>
		public new void Dispose()
		{
			// The base class is disposed first, and then the COM stream is released and cleared,
			// so the instance cannot be used again.
			base.Dispose();
			Marshal.FinalReleaseComObject(_stream);
			_stream = null!;
		}

		// Overloaded abstract Stream Member that are not used in the current implementation

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override void Flush()
		{
		}

		// Overloaded abstract Stream Member that are not implemented
		public override long Length
		{
			get { return -1; }
		}

		public override long Position
		{
			get { return _position; }
			set
			{
				// The managed position is kept in step with the COM stream, because Seek with
				// SeekOrigin.Current adds to this cached value rather than asking the COM stream.
				_position = value;
				_stream.Seek(_position, C1OleStream.STREAM_SEEK_SET, System.IntPtr.Zero);
			}
		}

		public override int Read(byte[] buf, int offset, int count)
		{
			if (offset == 0)
			{
				return ReadCounted(buf, count);
			}

			// offset != 0 => copy in temporary buffer and then copy in buf. May be not very optimized to do it in managed... 
			byte[] tmpBuf = new byte[count];
			int read = ReadCounted(tmpBuf, count);
			for (int i = 0; i < read; ++i)
				buf[i + offset] = tmpBuf[i];
			return read;
		}

		private int ReadCounted(byte[] buf, int count)
		{
			System.IntPtr pcbRead = Marshal.AllocCoTaskMem(sizeof(int));
			try
			{
				_stream.Read(buf, count, pcbRead);
				int read = Marshal.ReadInt32(pcbRead);
				_position += read;
				return read;
			}
			finally
			{
				Marshal.FreeCoTaskMem(pcbRead);
			}
		}

		public override void Write(byte[] buf, int offset, int count)
		{
			if (offset == 0)
			{
				Write(buf, count);
				return;
			}

			// offset != 0 => copy from buf into a temporary buffer and then write it. May be not very optimized to do it in managed... 
			byte[] tmpBuf = new byte[count];
			for (int i = 0; i < count; ++i)
				tmpBuf[i] = buf[i + offset];
			Write(tmpBuf, count);
			return;
		}

		public override long Seek(long offset, System.IO.SeekOrigin origin)
		{
			System.IO.SeekOrigin localOrigin = origin ;
			switch (localOrigin)
			{
				case System.IO.SeekOrigin.Begin :
					Position = offset ;
					break ;
				case System.IO.SeekOrigin.Current :
					// For example, a cached position of 100 and an offset of -20 gives a seek to
					// absolute 80.
					Position += offset ;
					break ;
				case System.IO.SeekOrigin.End :
					// Seeking from the end is refused because the length of the COM stream is not
					// tracked here.
					throw new System.NotSupportedException(C1.Util.Localization.C1Localizer.GetString("Cannot seek to end of stream."));
			}
			return Position;
		}

		public override void SetLength(long value)
		{
			//value parameter is not used anywhere in the implementation
			throw new System.NotSupportedException(C1.Util.Localization.C1Localizer.GetString("Cannot set stream length."));
		}


		// Specific Stream Members

		/// <summary>
		/// Read in the C1OleStream a count of byte store in the buf parameter. Offset is 0.
		/// </summary>
		internal void Read(byte[] buf, int count)
		{
			_stream.Read(buf, count, System.IntPtr.Zero);
			// The position advances by the requested count, not by the number of bytes the COM
			// stream reports.
			_position += count;
		}

		/// <summary>
		/// Write in the current C1OleStream a count of bytes store in the buf parameter. Offset is 0.
		/// </summary>
		internal void Write(byte[] buf, int count)
		{
			_stream.Write(buf, count, System.IntPtr.Zero);
			_position += count;
		}
	}

	/// <summary>
	/// Marshalling between .Net Stream and OLE ILockBytes object
	/// This class encapsulates a .Net System.IO.Stream so that methods can be called through an ILockBytes interface. 
	/// This interface is defined in Ole32.dll and is unusual because the regular Windows Interop feature of the .NET Framework does not provide it. 
	/// If you apply the functions to a non-null Stream provides as argument, they should work well.
	/// </summary>
	internal class LockByteStream : ILockBytes
	{
		private System.IO.Stream _stream;

		internal LockByteStream(System.IO.Stream stream)
		{
			_stream = stream;
		}

		void ILockBytes.ReadAt(long ulOffset, System.IntPtr pv, int cb, out int pcbRead)
		{
			// The storage engine reads at arbitrary offsets, so the wrapped stream must be
			// seekable and is repositioned before every read.
			_stream.Position = ulOffset;
			byte[] managedbuffer = new byte[cb];

			pcbRead = _stream.Read(managedbuffer, 0, cb);

			// Only the bytes actually read are copied to the unmanaged buffer, so a short read
			// near the end of the stream leaves the rest of pv untouched.
			Marshal.Copy(managedbuffer, 0, pv, pcbRead);
		}

		void ILockBytes.WriteAt(long ulOffset, System.IntPtr pv, int cb, out int pcbWritten)
		{
			// Writes also come at arbitrary offsets; writing past the current end grows the
			// wrapped stream.
			_stream.Position = ulOffset;
			byte[] managedbuffer = new byte[cb];

			// The unmanaged data is copied into a managed array because System.IO.Stream cannot
			// write directly from a pointer.
			Marshal.Copy(pv, managedbuffer, 0, cb);
			_stream.Write(managedbuffer, 0, cb);
			pcbWritten = cb;
		}

		void ILockBytes.Flush()
		{
			_stream.Flush();
		}

		void ILockBytes.SetSize(long cb)
		{
			// The wrapped stream must support SetLength for the storage to resize its container.
			_stream.SetLength(cb);
		}

		void ILockBytes.LockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		void ILockBytes.UnlockRegion(long libOffset, long cb, int dwLockType)
		{
		}

		void ILockBytes.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG statstg, int grfStatFlag)
		{
			statstg = new System.Runtime.InteropServices.ComTypes.STATSTG();
			// Only the stream length is filled in; every other field stays at its default value.
			statstg.cbSize = _stream.Length;
		}
	}
}
