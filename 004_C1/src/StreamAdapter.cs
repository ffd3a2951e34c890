/*
 * Lets code that expects an ILockBytes byte array read, write, resize, flush and query the size of
 * a .NET Stream at absolute offsets. Each read and write first moves the shared stream position,
 * then copies through a temporary managed buffer between the stream and unmanaged memory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Represents System.IO.Stream based ILockBytes object
/// </summary>
internal class StreamAdapter : ILockBytes
{
    private Stream m_Stream;

    internal StreamAdapter(Stream stream)
    {
        m_Stream = stream;
    }

    void ILockBytes.ReadAt(long pos, IntPtr buf, int len, out int nRead)
    {
        // The position is set on every call because other calls may have moved it, so the stream
        // must support seeking.
        m_Stream.Position = pos;
        byte[] bytes = new byte[len];
        // Read can return fewer than len bytes near the end, and only those are copied; for
        // example, len 512 with 100 bytes left copies 100.
        nRead = m_Stream.Read(bytes, 0, len);
        Marshal.Copy(bytes, 0, buf, nRead);
    }

    void ILockBytes.WriteAt(long pos, IntPtr buf, int len, out int nWritten)
    {
        m_Stream.Position = pos;
        byte[] bytes = new byte[len];
        Marshal.Copy(buf, bytes, 0, len);
        m_Stream.Write(bytes, 0, len);
        nWritten = len;
    }

    void ILockBytes.Flush()
    {
        m_Stream.Flush();
    }
    void ILockBytes.SetSize(long value)
    {
        m_Stream.SetLength(value);
    }
    void ILockBytes.LockRegion(long libOffset, long cb, int dwLockType)
    {
    }
    void ILockBytes.UnlockRegion(long libOffset, long cb, int dwLockType)
    {
    }
    void ILockBytes.Stat(out System.Runtime.InteropServices.ComTypes.STATSTG stg, int flag)
    {
        stg = new System.Runtime.InteropServices.ComTypes.STATSTG();
        // Only the size is filled in, and every other STATSTG field keeps its default.
        stg.cbSize = m_Stream.Length;
    }
}
