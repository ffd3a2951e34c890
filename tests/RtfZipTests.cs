/*
 * Writes zip archives and zlib streams through the C1Zip classes and reads them back, checking
 * entry contents, sizes, CRCs, password protection and the rejection of data in other formats.
 * AddText copies a UTF-8 string into a new entry through a memory stream, and ReadEntry decodes an
 * entry's reader stream back into a string.
 */
using System;
using System.IO;
using System.Text;
using C1.C1Zip;
using Xunit;

namespace C1.Tests
{
	public class RtfZipTests
	{
		static string ReadEntry(C1ZipEntry entry)
		{
			using (Stream s = entry.OpenReader())
			using (StreamReader r = new StreamReader(s, Encoding.UTF8))
				return r.ReadToEnd();
		}

		static void AddText(C1ZipFile zip, string name, string text)
		{
			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
				zip.Entries.Add(ms, name);
		}

		[Fact]
		public void ZipWithSeveralEntriesIsWrittenAndReadBack()
		{
			// The 100,000 repeated characters have to compress below the 1000-byte bound checked
			// later, and the trailing "end" makes a lost tail show up in the content comparison.
			string big = new string('x', 100000) + "end";
			MemoryStream ms = new MemoryStream();
			using (C1ZipFile zip = new C1ZipFile(ms, true))
			{
				AddText(zip, "a.txt", "first entry");
				AddText(zip, "docs/b.xml", "<b>second</b>");
				AddText(zip, "big.txt", big);
			}
			// The caller's stream stays open after the zip file is disposed.
			ms.Position = 0;
			using (C1ZipFile zip = new C1ZipFile(ms, false))
			{
				Assert.Equal(3, zip.Entries.Count);
				Assert.Equal("first entry", ReadEntry(zip.Entries["a.txt"]));
				// Lookup by name ignores case: "DOCS/B.XML" finds the entry that was added as
				// "docs/b.xml".
				Assert.Equal("<b>second</b>", ReadEntry(zip.Entries["DOCS/B.XML"]));
				Assert.Equal(big, ReadEntry(zip.Entries["big.txt"]));
				Assert.Equal(big.Length, zip.Entries["big.txt"].GetUncompressedSize());
				Assert.True(zip.Entries["big.txt"].GetCompressedSize() < 1000);
				Assert.True(zip.Entries.GetEntry(2).CheckCrc());
				// An unknown name gives null rather than an exception.
				Assert.Null(zip.Entries["missing"]);
			}
		}

		[Fact]
		public void EncryptedEntryNeedsTheRightPassword()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
			try
			{
				C1ZipFile zip = new C1ZipFile(path, true);
				zip.Password = "secret";
				AddText(zip, "s.txt", "hidden text");

				// A new instance opened on the same path has no password set, so the first read
				// throws, and a wrong password throws as well.
				zip = new C1ZipFile(path);
				Assert.Throws<ZipException>(() => zip.Entries["s.txt"].OpenReader());
				zip.Password = "wrong";
				Assert.Throws<ZipException>(() => zip.Entries["s.txt"].OpenReader());
				zip.Password = "secret";
				Assert.Equal("hidden text", ReadEntry(zip.Entries["s.txt"]));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ZlibStreamIsReadableAfterFlushAndOtherDataIsRejected()
		{
			byte[] data = Encoding.ASCII.GetBytes(new string('a', 5000) + "b");
			MemoryStream ms = new MemoryStream();
			C1ZStreamWriter w = new C1ZStreamWriter(ms, CompressionLevelEnum.BestCompression);
			// With OwnsBaseStream off, closing the writer leaves ms open, so Decompress can still
			// read it after Close.
			w.OwnsBaseStream = false;
			w.Write(data, 0, data.Length);
			// Flush alone must make every byte written so far decompressible; the one byte written
			// after it, followed by Close, then gives data.Length + 1 bytes.
			w.Flush();
			Assert.Equal(data, ms.Decompress().ToArray());
			w.Write(data, 0, 1);
			w.Close();
			Assert.Equal(data.Length + 1, ms.Decompress().Length);
			// Four bytes that are no zlib stream make Decompress throw ZStreamException.
			Assert.Throws<C1.C1Zip.ZLib.ZStreamException>(() => new MemoryStream(new byte[] { 0x89, 0x50, 0x4e, 0x47 }).Decompress());

			// a file that is no zip archive is refused and not left open
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, data);
			Assert.False(C1ZipFile.IsValidFile(path));
			// Opening the file with FileShare.None would fail if IsValidFile had left its handle
			// open.
			new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			File.Delete(path);
		}
	}
}
