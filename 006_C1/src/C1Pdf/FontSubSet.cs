using System;
using System.Collections;
using System.Text;
using C1.FenleVel;
using C1.Util;

namespace C1.C1Pdf
{
	/// <summary>
	/// The TrueType data of a PdfFont, with the glyphs the document's text uses. Text written in
	/// glyph mode (embedded or double-byte) goes out as two-byte glyph ids, and the font as a
	/// Type0 font over a CIDFontType2 with a subset font file and a ToUnicode map.
	/// </summary>
	internal class FontSubSet : FontSubSetBase
	{
		internal PdfFont _pdfFont;
		internal bool _eudc;

		internal FontSubSet(PdfFont font)
			: base()
		{
			_pdfFont = font;
			_familyName = _fontName = font._font.Name;
			Init(true);
		}

		protected override void Init(bool cmap)
		{
			base.Init(cmap);
			ReadCMap();
		}

		internal override byte[] FontData
		{
			get { return _pdfFont._fontData; }
		}

		/// <summary>
		/// The subset font file: the whole font when it may not be subset.
		/// </summary>
		internal override byte[] OutputBuffer
		{
			get
			{
				if (Buffer == null)
				{
					if (!CanSubset)
						return FontData;
					ReadLoca();
					FlatGlyphs();
					NewLocaGlyphTables();
					WriteBuffer();
				}
				return Buffer;
			}
		}

		/// <summary>
		/// How many characters of the text the font has glyphs for.
		/// </summary>
		internal int GetCountMetrics(string text)
		{
			int count = 0;
			foreach (char ch in text)
			{
				int[] m = GetMetrics(ch);
				if (m != null && m[0] != 0)
					count++;
			}
			return count;
		}

		/// <summary>
		/// Records the glyphs of the text and returns the bytes to show it. The first text decides
		/// the mode: glyph ids when embedding or when it holds characters beyond ASCII, else the
		/// ANSI code page.
		/// </summary>
		internal byte[] GetBytes(string text, int[] kerns, bool embed)
		{
			if (!_used)
			{
				_used = true;
				if (embed)
					_embedded = true;
				foreach (char ch in text)
				{
					if (ch > 126)
						_dbcs = true;
				}
			}
			if (!_embedded && !_dbcs)
			{
				foreach (char ch in text)
					AddGlyph(ch);
				return Encoding.Default.GetBytes(text);
			}
			byte[] bytes = new byte[2 * text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				int glyph = AddGlyph(text[i]);
				bytes[2 * i] = (byte)(glyph >> 8);
				bytes[2 * i + 1] = (byte)glyph;
			}
			return bytes;
		}

		// adds the glyph of a character to the subset; returns its id, 0 when missing
		int AddGlyph(char ch)
		{
			int[] m = GetMetrics(ch);
			if (m == null)
				return 0;
			int glyph = m[0];
			if (!_tags.ContainsKey(glyph))
			{
				// glyph id, width, unicode
				_tags.Add(glyph, new int[] { glyph, m[1], ch });
				_glyphsUsed.Add(glyph, null);
				_glyphsInList.Add(glyph);
			}
			return glyph;
		}

		/// <summary>
		/// Writes the font in glyph mode: font file, descriptor, CID font, ToUnicode map and the
		/// Type0 font whose number the text refers to. False leaves the font to PdfFont's plain
		/// TrueType path.
		/// </summary>
		internal bool Write(C1PdfDocumentBase doc)
		{
			if (!CanEmbed || (!_embedded && !_dbcs))
				return false;

			// a subset gets a six-letter tag from the font's object list position
			string name = _pdfFont.GetBaseFontName().Substring(1);
			int tagSeed = doc._fonts.IndexOf(_pdfFont);
			StringBuilder tag = new StringBuilder();
			for (int i = 0; i < 6; i++)
			{
				tag.Append((char)('A' + tagSeed % 26));
				tagSeed = tagSeed / 26 + i + 1;
			}
			string baseFont = "/" + tag.ToString() + "+" + name;

			byte[] data = OutputBuffer;
			int fileID = doc.WriteStreamObj("Font file", data, string.Format("/Length1 {0}\r\n", data.Length));

			PdfFont.OUTLINETEXTMETRIC tm = _pdfFont._tm;
			int descriptor = doc.BeginObj("FontDescriptor");
			doc.BeginDict();
			doc.AddDictEntry("Type", "/FontDescriptor");
			doc.AddDictEntry("FontName", baseFont);
			doc.AddDictEntry("Flags", _pdfFont.GetFlags());
			doc.AddDictEntry("FontBBox", _pdfFont.GetFontBox());
			doc.AddDictEntry("ItalicAngle", _pdfFont._font.Italic ? tm.otmItalicAngle / 10 : 0);
			doc.AddDictEntry("Ascent", tm.otmAscent);
			doc.AddDictEntry("Descent", tm.otmDescent);
			doc.AddDictEntry("CapHeight", (int)tm.otmsCapEmHeight);
			doc.AddDictEntry("StemV", _pdfFont._font.Bold ? 144 : 72);
			doc.AddDictEntry("FontFile2", doc.FmtReference(fileID));
			doc.EndDict();
			doc.EndObj();

			// widths of the glyphs used, in glyph order
			ArrayList glyphs = new ArrayList(_tags.Keys);
			glyphs.Sort();
			StringBuilder w = new StringBuilder("[");
			foreach (int glyph in glyphs)
				w.AppendFormat(" {0} [{1}]", glyph, ((int[])_tags[glyph])[1]);
			w.Append(" ]");

			int cidFont = doc.BeginObj("CIDFont");
			doc.BeginDict();
			doc.AddDictEntry("Type", "/Font");
			doc.AddDictEntry("Subtype", "/CIDFontType2");
			doc.AddDictEntry("BaseFont", baseFont);
			doc.AddDictEntry("CIDSystemInfo", string.Format("<< /Registry {0} /Ordering {1} /Supplement 0 >>", doc.FmtText("Adobe"), doc.FmtText("Identity")));
			doc.AddDictEntry("FontDescriptor", doc.FmtReference(descriptor));
			doc.AddDictEntry("W", w.ToString());
			doc.AddDictEntry("CIDToGIDMap", "/Identity");
			doc.EndDict();
			doc.EndObj();

			// glyph ids back to unicode, for search and copy
			StringBuilder cmap = new StringBuilder();
			cmap.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
			cmap.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
			cmap.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
			cmap.Append("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n");
			for (int i = 0; i < glyphs.Count; i += 100)
			{
				int n = Math.Min(100, glyphs.Count - i);
				cmap.AppendFormat("{0} beginbfchar\n", n);
				for (int j = i; j < i + n; j++)
				{
					int[] t = (int[])_tags[glyphs[j]];
					cmap.AppendFormat("<{0:X4}> <{1:X4}>\n", t[0], t[2]);
				}
				cmap.Append("endbfchar\n");
			}
			cmap.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
			int toUnicode = doc.WriteStreamObj("ToUnicode", Encoding.ASCII.GetBytes(cmap.ToString()), null);

			_pdfFont._objID = doc.BeginObj("Font " + baseFont);
			doc.BeginDict();
			doc.AddDictEntry("Type", "/Font");
			doc.AddDictEntry("Subtype", "/Type0");
			doc.AddDictEntry("BaseFont", baseFont);
			doc.AddDictEntry("Encoding", "/Identity-H");
			doc.AddDictEntry("DescendantFonts", string.Format("[{0}]", doc.FmtReference(cidFont)));
			doc.AddDictEntry("ToUnicode", doc.FmtReference(toUnicode));
			doc.EndDict();
			doc.EndObj();
			return true;
		}
	}
}
