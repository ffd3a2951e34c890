namespace C1.C1Zip
{
	/// <summary>
	/// CRC-32 of zip entries (polynomial 0xEDB88320, as in PKZIP and zlib). The checksum of a
	/// buffer is continued from the value passed in, so data can be processed in chunks starting
	/// from 0.
	/// </summary>
	internal class Crc32 : IChecksumCalculator
	{
		/// <summary>
		/// Table of the CRC of each byte value; the PKZIP cipher updates its keys with it too.
		/// </summary>
		internal static readonly uint[] CrcTable = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				}
				table[n] = c;
			}
			return table;
		}

		public long ComputeChecksum(long checksum, byte[] buffer, int offset, int count)
		{
			uint c = ~(uint)checksum;
			for (int i = 0; i < count; i++)
			{
				c = CrcTable[(c ^ buffer[offset + i]) & 0xff] ^ (c >> 8);
			}
			return ~c;
		}
	}
}
