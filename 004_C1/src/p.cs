using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// The COM IStorage interface, identified by its well-known IID. Under InterfaceIsIUnknown the
/// vtable order must match the native interface, so methods cannot be reordered, removed or have
/// their signatures changed.
/// </summary>
[ComImport]
[Guid("0000000b-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IStorageContainer
{
	/// <summary>
	/// Returns an HRESULT rather than throwing, so callers must check the result for failure.
	/// </summary>
	int CreateStream([MarshalAs(UnmanagedType.LPWStr)] string name, int mode, int reserved1, int reserved2, out IStream stream);

	int OpenStream([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr reserved1, int mode, int reserved2, out IStream stream);

	int CreateSubStorage([MarshalAs(UnmanagedType.LPWStr)] string name, int mode, int reserved1, int reserved2, out IStorageContainer storage);

	int OpenSubStorageAt([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr priority, int mode, IntPtr exclude, int reserved, out IStorageContainer storage);

	int CopyTo(int excludeCount, IntPtr excludeIds, IntPtr excludeNames, out IStorageContainer destination);

	int RenameElement([MarshalAs(UnmanagedType.LPWStr)] string name, IntPtr destination, [MarshalAs(UnmanagedType.LPWStr)] string newName, int flags);

	int Commit(int commitFlags);
}

/// <summary>
/// Takes a running checksum and returns the updated one, so a result can be passed back in to
/// process a buffer in chunks.
/// </summary>
internal interface IChecksumCalculator
{
	long ComputeChecksum(long checksum, byte[] buffer, int offset, int count);
}

internal interface IRefreshable
{
	void Refresh();
}

internal delegate void ItemChangedHandler(object sender, ItemEventArgs e);

internal delegate void ValueChangedHandler(object sender, ValueEventArgs e);

internal delegate void SelectionChangedHandler(object sender, SelectionEventArgs e);
