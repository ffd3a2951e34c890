namespace C1.C1Zip
{
	/// <summary>
	/// Adler-32 checksum of the uncompressed data, which closes a zlib stream (RFC 1950). Starts
	/// from 1 and is continued from the value passed in.
	/// </summary>
	internal class Adler32 : IChecksumCalculator
	{
		private const uint Base = 65521;
		// Largest n such that 255n(n+1)/2 + (n+1)(Base-1) stays below 2^32, so the sums can be
		// reduced once per block.
		private const int MaxBlock = 5552;

		public long ComputeChecksum(long checksum, byte[] buffer, int offset, int count)
		{
			uint s1 = (uint)checksum & 0xffff;
			uint s2 = ((uint)checksum >> 16) & 0xffff;
			while (count > 0)
			{
				int n = count < MaxBlock ? count : MaxBlock;
				count -= n;
				while (n-- > 0)
				{
					s1 += buffer[offset++];
					s2 += s1;
				}
				s1 %= Base;
				s2 %= Base;
			}
			return (long)((s2 << 16) | s1);
		}
	}
}
