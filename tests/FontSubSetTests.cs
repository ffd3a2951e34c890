using System.IO;
using C1.FenleVel;
using Xunit;

namespace C1.Tests
{
	public class FontSubSetTests
	{
		const string c_font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		static uint CheckSum(byte[] data)
		{
			uint sum = 0;
			for (int i = 0; i < data.Length; i += 4)
			{
				uint word = 0;
				for (int j = 0; j < 4; j++)
					word = (word << 8) | (uint)(i + j < data.Length ? data[i + j] : 0);
				sum += word;
			}
			return sum;
		}

		[Fact]
		public void SubsetKeepsOnlyTheGlyphsInUseAndStaysAValidFont()
		{
			C1FontSubSet font = new C1FontSubSet(c_font);
			Assert.False(font.IsInvalid);
			Assert.True(font.CanEmbed);
			Assert.Single(font.SplitByMetrics("Hello"));
			// a character the font lacks splits the text: covered, missing, covered
			Assert.Equal(new[] { "a", "\uE123", "b" }, font.SplitByMetrics("a\uE123b"));

			font.AddGlyphs("Hello");
			MemoryStream ms = new MemoryStream();
			Assert.True(font.Write(ms));
			byte[] subset = ms.ToArray();
			Assert.True(subset.Length < font.FontData.Length / 10);
			// the head table's checksum adjustment makes the whole file sum to the magic number
			Assert.Equal(0xB1B0AFBAu, CheckSum(subset));

			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(path, subset);
				C1FontSubSet copy = new C1FontSubSet(path);
				Assert.False(copy.IsInvalid);
				Assert.Single(copy.SplitByMetrics("Hello"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
