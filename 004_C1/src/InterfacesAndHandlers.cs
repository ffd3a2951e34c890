/*
 * Declares COM interop interfaces for a structured storage and the byte array beneath it. It also
 * declares small internal contracts for checksums and refresh, and three event delegates with
 * their argument types. The attributes bind the COM interfaces to native interfaces, so member
 * order and signatures decide which native calls are made.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Members map to native vtable slots by declaration order after the IUnknown methods, so inserting
/// or reordering them would call the wrong native method.
/// </summary>
[ComImport]
[Guid("0000000b-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface UCOMIStorage
{
	int CreateStream([MarshalAs(UnmanagedType.LPWStr)] string name, int mode, int reserved1, int reserved2, out IStream stream);

	int OpenStream([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr reserved1, int mode, int reserved2, out IStream stream);

	int CreateSubStorage([MarshalAs(UnmanagedType.LPWStr)] string name, int mode, int reserved1, int reserved2, out UCOMIStorage storage);

	int OpenSubStorageAt([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr priority, int mode, IntPtr exclude, int reserved, out UCOMIStorage storage);

	int CopyTo(int excludeCount, IntPtr excludeIds, IntPtr excludeNames, UCOMIStorage destination);

	int MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr destination, [MarshalAs(UnmanagedType.LPWStr)] string newName, int flags);

	int Commit(int commitFlags);
}

/// <summary>
/// The COM ILockBytes interface: the byte array under a compound file, here supplied by a .NET
/// stream. The vtable order must match the native interface.
/// </summary>
[ComImport]
[Guid("0000000a-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ILockBytes
{
	/// <summary>
	/// Fills the unmanaged buffer pv with up to cb bytes from ulOffset and reports in pcbRead how
	/// many bytes were actually read.
	/// </summary>
	void ReadAt(long ulOffset, IntPtr pv, int cb, out int pcbRead);

	void WriteAt(long ulOffset, IntPtr pv, int cb, out int pcbWritten);

	void Flush();

	void SetSize(long cb);

	void LockRegion(long libOffset, long cb, int dwLockType);

	void UnlockRegion(long libOffset, long cb, int dwLockType);

	void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag);
}

internal interface IChecksumCalculator
{
	/// <summary>
	/// The incoming checksum and the result share a type, so a result can be passed back in with
	/// the next buffer slice.
	/// </summary>
	long ComputeChecksum(long checksum, byte[] buffer, int offset, int count);
}

internal interface IRefreshable
{
	void Refresh();
}

internal delegate void ItemChangedHandler(object sender, ItemEventArgs e);

internal delegate void ValueChangedHandler(object sender, ValueEventArgs e);

internal delegate void SelectionChangedHandler(object sender, SelectionEventArgs e);

// The arguments of the handlers above.
internal class ItemEventArgs : EventArgs { }

/// <summary>
/// These argument types carry no data, so handlers learn only the sender.
/// </summary>
internal class ValueEventArgs : EventArgs { }

internal class SelectionEventArgs : EventArgs { }
