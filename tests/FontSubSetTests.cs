/*
 * Tests load a TrueType font from a fixed path, write a subset of its glyphs, and check the result
 * with a whole-file checksum and a reload. They also cover splitting text by glyph coverage, the
 * ranges of Arabic shaped forms, and the Unicode ranges of a culture.
 */
using System;
using System.Collections;
using System.IO;
using C1.FenleVel;
using Xunit;

namespace C1.Tests
{
	public class FontSubSetTests
	{
		const string c_Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		/// <summary>
		/// Adds the data as big-endian 32-bit words and lets the sum wrap around. Each step reads
		/// up to index i + 3, so the length must be a multiple of four or the loop reads past the
		/// end.
		/// </summary>
		static uint FileCheckSum(byte[] data)
		{
			uint sum = 0;
			for (int i = 0; i < data.Length; i += 4)
				sum = unchecked(sum + (uint)((data[i] << 24) | (data[i + 1] << 16) | (data[i + 2] << 8) | data[i + 3]));
			return sum;
		}

		[Fact]
		public void SubsetOfAFontFileKeepsGlyphIdsAndIsAValidSmallerFont()
		{
			C1FontSubSet font = new C1FontSubSet(c_Font);
			Assert.False(font.IsInvalid);
			Assert.True(font.CanEmbed && font.CanSubset);
			// The metrics of H are read before subsetting so they can be compared with the reread
			// subset below.
			int[] h = font.GetMetrics('H');
			Assert.NotNull(h);

			font.AddGlyphs("Hello");
			byte[] subset;
			using (MemoryStream ms = new MemoryStream())
			{
				Assert.True(font.Write(ms));
				subset = ms.ToArray();
			}
			// The subset holding five letters must be smaller than a quarter of the full file.
			Assert.True(subset.Length < new FileInfo(c_Font).Length / 4);
			// the head checksum adjustment makes the whole file sum to the magic number
			Assert.Equal(0xB1B0AFBAu, FileCheckSum(subset));

			string path = Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(path, subset);
				C1FontSubSet reread = new C1FontSubSet(path);
				Assert.False(reread.IsInvalid);
				// Equal metrics for H after the reread show that the subset kept the same data for
				// that glyph.
				Assert.Equal(h, reread.GetMetrics('H'));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TextSplitsIntoRunsTheFontHasAndRunsItLacks()
		{
			C1FontSubSet font = new C1FontSubSet(c_Font);
			// Runs alternate between text the font covers and text it lacks, starting with a
			// covered run. The CR LF joins the covered run that follows it.
			Assert.Equal(new[] { "ab ", "\u4E00\u4E01", "\r\ncd" }, font.SplitByMetrics("ab \u4E00\u4E01\r\ncd"));
			Assert.Equal(new[] { "abc" }, font.SplitByMetrics("abc"));
			// When the text starts with a missing glyph, the first run is empty, so covered runs
			// stay at the even indexes.
			Assert.Equal(new[] { "", "\u4E00", "a" }, font.SplitByMetrics("\u4E00a"));
		}

		[Fact]
		public void ArabicTextAddsTheGlyphRangesOfItsShapedForms()
		{
			// beh beh beh is drawn initial, medial, final: FE91 FE92 FE90, one range
			C1FontSubSet.CodeRange[] r = C1FontSubSet.CodeRange.GetRanges("\u0628\u0628\u0628", new ArrayList(), false);
			Assert.Single(r);
			Assert.Equal(0xFE90, r[0].First);
			Assert.Equal(0xFE92, r[0].Last);
			// alef joins only to the letter before it: beh alef beh is FE91 FE8E FE8F
			r = C1FontSubSet.CodeRange.GetRanges("\u0628\u0627\u0628", new ArrayList(), false);
			Assert.Equal(2, r.Length);
			// FE91 stands alone as the first range, while FE8E and FE8F are neighbours and merge
			// into the second.
			Assert.Equal(new[] { 0xFE91, 0xFE91, 0xFE8E, 0xFE8F }, new int[] { r[0].First, r[0].Last, r[1].First, r[1].Last });
		}

		[Fact]
		public void CultureRangesHoldTheScriptOfTheLanguage()
		{
			// hi-IN gives Basic Latin first, then Devanagari, and nothing else.
			Assert.Equal(new[] { "Basic Latin", "Devanagari" },
				Array.ConvertAll(UnicodeRange.GetRangesCulture("hi-IN"), range => range.Name));
		}
	}
}
