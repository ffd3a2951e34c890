using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace C1.FenleVel
{
	/// <summary>
	/// Reads the TrueType data of one font (the table directory, head, hhea, maxp, hmtx, OS/2, name,
	/// cmap, loca and glyf tables) and writes a subset of it that keeps only the glyphs in use.
	/// Glyph ids are kept: unused glyphs get empty outlines, so text encoded with the original
	/// glyph ids stays valid for the subset.
	/// </summary>
	internal abstract class FontSubSetBase : IComparer
	{
		#region ** fields

		protected string _familyName;
		protected string _fontName;

		/// <summary>Glyphs are embedded: text is written as glyph ids.</summary>
		internal bool _embedded;
		/// <summary>The font has been used for text in the plain (single-byte) encoding.</summary>
		internal bool _used;
		/// <summary>Text holds characters beyond ASCII, so it is written as two-byte glyph ids.</summary>
		internal bool _dbcs;
		/// <summary>The font data could not be read as a TrueType font.</summary>
		internal bool _invalid;

		/// <summary>Glyph id to { glyph id, width in 1/1000 em, first Unicode code }.</summary>
		internal SortedList _tags;
		/// <summary>Every glyph id the subset must hold, composite parts included.</summary>
		internal Hashtable _glyphsUsed;
		/// <summary>The glyph ids in the order they were added.</summary>
		internal ArrayList _glyphsInList;

		private byte[] _buffer;

		// table directory of the font: tag to offset/length in FontData
		private Dictionary<string, TableEntry> _tables;
		private int _fontOffset;
		private int _unitsPerEm;
		private int _numGlyphs;
		private int _numberOfHMetrics;
		private int _indexToLocFormat;
		private ushort _fsType;
		private bool _bold;
		private bool _italic;
		private bool _symbol;
		private int[] _advanceWidths;

		// Unicode code to glyph id, read from the chosen cmap subtable
		private Dictionary<int, int> _cmap;
		private int _cmapSubtable;

		// loca of the source font and the new loca/glyf of the subset
		private int[] _loca;
		private int[] _newLoca;
		private byte[] _newGlyf;

		// tables written to a subset; the others (layout, hinting device tables, signature) are
		// dropped because they either depend on glyphs that are gone or are not needed to render
		private static readonly string[] s_subsetTables = { "OS/2", "cmap", "cvt ", "fpgm", "gasp", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "name", "post", "prep" };

		private class TableEntry
		{
			public int Offset;
			public int Length;
		}

		#endregion

		#region ** ctor

		protected FontSubSetBase()
		{
			_tags = new SortedList();
			_glyphsUsed = new Hashtable();
			_glyphsInList = new ArrayList();
		}

		#endregion

		#region ** abstract members

		/// <summary>The whole TrueType font file (or collection).</summary>
		internal abstract byte[] FontData { get; }

		/// <summary>The font file to embed: the subset or, when subsetting is not allowed, the whole font.</summary>
		internal abstract byte[] OutputBuffer { get; }

		#endregion

		#region ** properties

		/// <summary>The subset written by <see cref="WriteBuffer"/>; null until then.</summary>
		internal byte[] Buffer
		{
			get { return _buffer; }
			set { _buffer = value; }
		}

		public string Name
		{
			get { return _fontName; }
		}

		public string FamilyName
		{
			get { return _familyName; }
		}

		public bool IsInvalid
		{
			get { return _invalid; }
		}

		public bool IsBold
		{
			get { return _bold; }
		}

		public bool IsItalic
		{
			get { return _italic; }
		}

		/// <summary>
		/// The font has a symbol cmap (platform 3, encoding 0), so its characters are not Unicode text.
		/// </summary>
		public bool IsFontSpecific
		{
			get { return _symbol; }
		}

		// The OS/2 fsType bits: 0x0002 restricted licence, 0x0004 preview and print, 0x0008
		// editable, 0x0100 no subsetting, 0x0200 bitmap embedding only.
		public bool CanEmbed
		{
			// Only 0x0002 alone forbids embedding; the bitmap-only bit forbids it as well.
			get { return !_invalid && _fsType != 0x0002 && (_fsType & 0x0200) == 0; }
		}

		public bool CanSubset
		{
			get { return (_fsType & 0x0100) == 0; }
		}

		public bool MustObfuscate
		{
			get { return (_fsType & 0x030C) != 0; }
		}

		public bool MustRestrict
		{
			get { return (_fsType & 0x0004) != 0; }
		}

		#endregion

		#region ** reading the font

		/// <summary>
		/// Reads the table directory and the tables that describe the font. With cmap true the
		/// Unicode cmap subtable is located too, so that <see cref="ReadCMap"/> can read it.
		/// A font that cannot be read is marked invalid.
		/// </summary>
		protected virtual void Init(bool cmap)
		{
			_tags = new SortedList();
			_glyphsUsed = new Hashtable();
			_glyphsInList = new ArrayList();
			_buffer = null;
			_loca = null;
			_newLoca = null;
			_newGlyf = null;
			_cmap = null;
			_cmapSubtable = -1;
			_symbol = false;
			_invalid = false;

			try
			{
				byte[] data = FontData;
				if (data == null || data.Length < 12)
					throw new InvalidDataException();

				// A collection holds several fonts: the one named as this font is read, else the first.
				_fontOffset = 0;
				if (GetTag(data, 0) == "ttcf")
				{
					int numFonts = (int)ReadUInt32(data, 8);
					for (int i = numFonts - 1; i >= 0; i--)
					{
						_fontOffset = (int)ReadUInt32(data, 12 + i * 4);
						ReadTableDirectory(data);
						string family, full;
						GetNames(data, out family, out full);
						if (IsNamed(family) || IsNamed(full))
							break;
					}
				}
				ReadTableDirectory(data);

				TableEntry head = GetTable("head");
				TableEntry hhea = GetTable("hhea");
				TableEntry maxp = GetTable("maxp");
				if (head == null || hhea == null || maxp == null)
					throw new InvalidDataException();

				_unitsPerEm = ReadUInt16(data, head.Offset + 18);
				if (_unitsPerEm == 0)
					_unitsPerEm = 1000;
				ushort macStyle = ReadUInt16(data, head.Offset + 44);
				_indexToLocFormat = ReadInt16(data, head.Offset + 50);
				_numberOfHMetrics = ReadUInt16(data, hhea.Offset + 34);
				_numGlyphs = ReadUInt16(data, maxp.Offset + 4);

				_bold = (macStyle & 0x01) != 0;
				_italic = (macStyle & 0x02) != 0;
				_fsType = 0;
				TableEntry os2 = GetTable("OS/2");
				if (os2 != null && os2.Length >= 64)
				{
					_fsType = ReadUInt16(data, os2.Offset + 8);
					ushort fsSelection = ReadUInt16(data, os2.Offset + 62);
					_italic = (fsSelection & 0x0001) != 0;
					_bold = (fsSelection & 0x0020) != 0;
				}

				_advanceWidths = new int[Math.Max(_numberOfHMetrics, 1)];
				TableEntry hmtx = GetTable("hmtx");
				if (hmtx != null)
				{
					for (int i = 0; i < _numberOfHMetrics && i * 4 + 2 <= hmtx.Length; i++)
						_advanceWidths[i] = ReadUInt16(data, hmtx.Offset + i * 4);
				}

				ReadNames(data);

				if (cmap)
					_cmapSubtable = FindCMapSubtable(data);
			}
			catch (Exception ex)
			{
				if (!(ex is InvalidDataException || ex is IndexOutOfRangeException || ex is ArgumentException))
					throw;
				_invalid = true;
			}
		}

		/// <summary>
		/// Reads the Unicode to glyph map of the subtable located by <see cref="Init"/>: format 4
		/// (segments), 12 (groups of 32-bit codes), 0 (bytes) or 6 (trimmed table).
		/// </summary>
		protected void ReadCMap()
		{
			_cmap = new Dictionary<int, int>();
			if (_invalid || _cmapSubtable < 0)
				return;

			byte[] data = FontData;
			int sub = _cmapSubtable;
			try
			{
				switch (ReadUInt16(data, sub))
				{
					case 0:
						for (int code = 0; code < 256; code++)
						{
							int glyph = data[sub + 6 + code];
							if (glyph != 0)
								_cmap[code] = glyph;
						}
						break;
					case 4:
						{
							int segCount = ReadUInt16(data, sub + 6) / 2;
							int endCodes = sub + 14;
							int startCodes = endCodes + segCount * 2 + 2;
							int idDeltas = startCodes + segCount * 2;
							int idRangeOffsets = idDeltas + segCount * 2;
							for (int s = 0; s < segCount; s++)
							{
								int end = ReadUInt16(data, endCodes + s * 2);
								int start = ReadUInt16(data, startCodes + s * 2);
								int delta = ReadInt16(data, idDeltas + s * 2);
								int rangeOffsetPos = idRangeOffsets + s * 2;
								int rangeOffset = ReadUInt16(data, rangeOffsetPos);
								for (int code = start; code <= end && code != 0xFFFF; code++)
								{
									int glyph;
									if (rangeOffset == 0)
										glyph = (code + delta) & 0xFFFF;
									else
									{
										// idRangeOffset is a byte offset from its own position into glyphIdArray.
										int pos = rangeOffsetPos + rangeOffset + (code - start) * 2;
										glyph = ReadUInt16(data, pos);
										if (glyph != 0)
											glyph = (glyph + delta) & 0xFFFF;
									}
									if (glyph != 0)
										_cmap[code] = glyph;
								}
							}
						}
						break;
					case 6:
						{
							int first = ReadUInt16(data, sub + 6);
							int count = ReadUInt16(data, sub + 8);
							for (int i = 0; i < count; i++)
							{
								int glyph = ReadUInt16(data, sub + 10 + i * 2);
								if (glyph != 0)
									_cmap[first + i] = glyph;
							}
						}
						break;
					case 12:
						{
							int groups = (int)ReadUInt32(data, sub + 12);
							for (int g = 0; g < groups; g++)
							{
								int rec = sub + 16 + g * 12;
								int start = (int)ReadUInt32(data, rec);
								int end = (int)ReadUInt32(data, rec + 4);
								int glyph = (int)ReadUInt32(data, rec + 8);
								for (int code = start; code <= end && code <= 0x10FFFF; code++)
									_cmap[code] = glyph + (code - start);
							}
						}
						break;
				}
			}
			catch (IndexOutOfRangeException)
			{
				_invalid = true;
			}
		}

		/// <summary>
		/// Reads the glyph offsets of the loca table (short offsets are stored halved).
		/// </summary>
		protected void ReadLoca()
		{
			byte[] data = FontData;
			TableEntry loca = GetTable("loca");
			_loca = new int[_numGlyphs + 1];
			if (loca == null)
				return;
			for (int i = 0; i <= _numGlyphs; i++)
			{
				if (_indexToLocFormat == 0)
					_loca[i] = (i * 2 + 2 <= loca.Length) ? ReadUInt16(data, loca.Offset + i * 2) * 2 : _loca[Math.Max(i - 1, 0)];
				else
					_loca[i] = (i * 4 + 4 <= loca.Length) ? (int)ReadUInt32(data, loca.Offset + i * 4) : _loca[Math.Max(i - 1, 0)];
			}
		}

		/// <summary>
		/// Adds the components of every composite glyph in use, and glyph 0 (.notdef), to the glyphs
		/// in use, so the subset holds every outline the used glyphs draw.
		/// </summary>
		protected void FlatGlyphs()
		{
			if (_loca == null)
				ReadLoca();
			AddGlyphUsed(0);

			byte[] data = FontData;
			TableEntry glyf = GetTable("glyf");
			if (glyf == null)
				return;

			// _glyphsInList grows while it is walked, so components of components are reached too.
			for (int i = 0; i < _glyphsInList.Count; i++)
			{
				int glyph = (int)_glyphsInList[i];
				if (glyph < 0 || glyph >= _numGlyphs)
					continue;
				int start = _loca[glyph];
				int length = _loca[glyph + 1] - start;
				if (length < 10)
					continue;
				int pos = glyf.Offset + start;
				if (ReadInt16(data, pos) >= 0)
					continue;

				// composite glyph: a list of component records after the 10-byte header
				pos += 10;
				int flags;
				do
				{
					flags = ReadUInt16(data, pos);
					AddGlyphUsed(ReadUInt16(data, pos + 2));
					pos += 4;
					pos += (flags & 0x0001) != 0 ? 4 : 2;		// ARG_1_AND_2_ARE_WORDS
					if ((flags & 0x0008) != 0)					// WE_HAVE_A_SCALE
						pos += 2;
					else if ((flags & 0x0040) != 0)				// WE_HAVE_AN_X_AND_Y_SCALE
						pos += 4;
					else if ((flags & 0x0080) != 0)				// WE_HAVE_A_TWO_BY_TWO
						pos += 8;
				}
				while ((flags & 0x0020) != 0 && pos < glyf.Offset + start + length);	// MORE_COMPONENTS
			}
		}

		/// <summary>
		/// Builds the glyf table of the subset, holding only the outlines in use, and its loca in
		/// long format. Glyph ids do not change; unused glyphs are empty.
		/// </summary>
		protected void NewLocaGlyphTables()
		{
			if (_loca == null)
				ReadLoca();
			byte[] data = FontData;
			TableEntry glyf = GetTable("glyf");
			_newLoca = new int[_numGlyphs + 1];
			using (MemoryStream ms = new MemoryStream())
			{
				for (int glyph = 0; glyph < _numGlyphs; glyph++)
				{
					_newLoca[glyph] = (int)ms.Length;
					if (glyf == null || !_glyphsUsed.ContainsKey(glyph))
						continue;
					int start = _loca[glyph];
					int length = _loca[glyph + 1] - start;
					if (length <= 0 || start + length > glyf.Length)
						continue;
					ms.Write(data, glyf.Offset + start, length);
					// outlines start on 4-byte boundaries
					while ((ms.Length & 3) != 0)
						ms.WriteByte(0);
				}
				_newLoca[_numGlyphs] = (int)ms.Length;
				_newGlyf = ms.ToArray();
			}
		}

		/// <summary>
		/// Writes the subset font file into <see cref="Buffer"/>: the kept tables, with the new
		/// glyf and loca, and head changed to long loca offsets and a new checksum adjustment.
		/// </summary>
		protected void WriteBuffer()
		{
			if (_newGlyf == null)
				NewLocaGlyphTables();
			byte[] data = FontData;

			List<string> tags = new List<string>();
			foreach (string tag in s_subsetTables)
			{
				if (tag == "glyf" || tag == "loca" || _tables.ContainsKey(tag))
					tags.Add(tag);
			}
			tags.Sort(string.CompareOrdinal);

			List<byte[]> contents = new List<byte[]>(tags.Count);
			int headIndex = -1;
			foreach (string tag in tags)
			{
				byte[] table;
				if (tag == "glyf")
					table = _newGlyf;
				else if (tag == "loca")
				{
					table = new byte[_newLoca.Length * 4];
					for (int i = 0; i < _newLoca.Length; i++)
						WriteUInt32(table, i * 4, (uint)_newLoca[i]);
				}
				else
				{
					TableEntry te = _tables[tag];
					table = new byte[te.Length];
					Array.Copy(data, te.Offset, table, 0, te.Length);
					if (tag == "head")
					{
						headIndex = contents.Count;
						WriteUInt32(table, 8, 0);			// checkSumAdjustment, set below
						WriteUInt16(table, 50, 1);			// indexToLocFormat: long offsets
					}
				}
				contents.Add(table);
			}

			int numTables = tags.Count;
			int entrySelector = 0;
			while ((2 << entrySelector) <= numTables)
				entrySelector++;
			int searchRange = (1 << entrySelector) * 16;

			int headerLength = 12 + numTables * 16;
			int total = headerLength;
			foreach (byte[] table in contents)
				total += (table.Length + 3) & ~3;

			byte[] result = new byte[total];
			WriteUInt32(result, 0, 0x00010000);
			WriteUInt16(result, 4, numTables);
			WriteUInt16(result, 6, searchRange);
			WriteUInt16(result, 8, entrySelector);
			WriteUInt16(result, 10, numTables * 16 - searchRange);

			int offset = headerLength;
			int headOffset = 0;
			for (int i = 0; i < numTables; i++)
			{
				byte[] table = contents[i];
				int rec = 12 + i * 16;
				Encoding.ASCII.GetBytes(tags[i], 0, 4, result, rec);
				WriteUInt32(result, rec + 4, CheckSum(table, 0, table.Length));
				WriteUInt32(result, rec + 8, (uint)offset);
				WriteUInt32(result, rec + 12, (uint)table.Length);
				Array.Copy(table, 0, result, offset, table.Length);
				if (i == headIndex)
					headOffset = offset;
				offset += (table.Length + 3) & ~3;
			}

			if (headIndex >= 0)
				WriteUInt32(result, headOffset + 8, unchecked(0xB1B0AFBA - CheckSum(result, 0, result.Length)));

			_buffer = result;
		}

		#endregion

		#region ** glyphs and metrics

		/// <summary>
		/// Returns { glyph id, advance width in 1/1000 em } for a Unicode code, or null when the
		/// font has no glyph for it. A symbol font also maps codes through its 0xF000 page.
		/// </summary>
		internal int[] GetMetrics(int ch)
		{
			if (_invalid || _cmap == null)
				return null;
			int glyph;
			if (!_cmap.TryGetValue(ch, out glyph))
			{
				if (!_symbol || ch > 0xFF || !_cmap.TryGetValue(0xF000 | ch, out glyph))
					return null;
			}
			if (glyph == 0)
				return null;
			return new int[] { glyph, GetGlyphWidth(glyph) };
		}

		private int GetGlyphWidth(int glyph)
		{
			int index = Math.Min(glyph, _advanceWidths.Length - 1);
			return (int)Math.Round(_advanceWidths[index] * 1000.0 / _unitsPerEm);
		}

		/// <summary>
		/// The glyph ids as two-byte big-endian codes, as text in glyph mode is written.
		/// </summary>
		internal byte[] GetBytes(char[] glyphs)
		{
			byte[] result = new byte[glyphs.Length * 2];
			for (int i = 0; i < glyphs.Length; i++)
			{
				result[i * 2] = (byte)(glyphs[i] >> 8);
				result[i * 2 + 1] = (byte)glyphs[i];
			}
			return result;
		}

		/// <summary>
		/// Splits the text into parts that alternate between characters this font has glyphs for
		/// (even indexes) and characters it lacks (odd indexes). The first part may be empty; text
		/// the font renders whole gives one part. Control characters and spaces need no glyph.
		/// </summary>
		internal string[] SplitByMetrics(string s)
		{
			List<string> parts = new List<string>();
			int partStart = 0;
			bool inMissing = false;
			int i = 0;
			while (i < s.Length)
			{
				int len = (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) ? 2 : 1;
				bool missing = !HasGlyph(s, i);
				if (missing != inMissing)
				{
					parts.Add(s.Substring(partStart, i - partStart));
					partStart = i;
					inMissing = missing;
				}
				i += len;
			}
			parts.Add(s.Substring(partStart));
			return parts.ToArray();
		}

		private bool HasGlyph(string s, int index)
		{
			char ch = s[index];
			if (ch < ' ' || ch == ' ' || ch == '\u00A0')
				return true;
			int code = ch;
			if (char.IsHighSurrogate(ch) && index + 1 < s.Length && char.IsLowSurrogate(s[index + 1]))
				code = char.ConvertToUtf32(ch, s[index + 1]);
			return GetMetrics(code) != null;
		}

		private void AddGlyphUsed(int glyph)
		{
			if (!_glyphsUsed.ContainsKey(glyph))
			{
				_glyphsUsed.Add(glyph, null);
				_glyphsInList.Add(glyph);
			}
		}

		/// <summary>
		/// Orders the { glyph id, width, unicode } records of <see cref="_tags"/> by glyph id.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			int[] a = (int[])x;
			int[] b = (int[])y;
			return a[0].CompareTo(b[0]);
		}

		#endregion

		#region ** alternative fonts

		/// <summary>
		/// Returns the index of the first usable font (not invalid, not the source font itself) that
		/// has glyphs for all of the text, or -1 when none has.
		/// </summary>
		internal static int GetAlternativeIndex(string text, FontSubSetBase fss, FontSubSetBase[] fonts)
		{
			for (int i = 0; i < fonts.Length; i++)
			{
				FontSubSetBase f = fonts[i];
				if (f == null || f.IsInvalid || ReferenceEquals(f, fss) ||
					(fss != null && string.Equals(f.Name, fss.Name, StringComparison.OrdinalIgnoreCase) && f.IsBold == fss.IsBold && f.IsItalic == fss.IsItalic))
					continue;
				string[] parts = f.SplitByMetrics(text);
				if (parts.Length == 1)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// The face names Windows links to a font for characters the font lacks (the FontLink
		/// SystemLink list), after the name's own substitute (FontSubstitutes). Empty where the
		/// registry has no entries for it.
		/// </summary>
		internal static string[] GetFontSubstitutions(string fontName, bool bold, bool italic)
		{
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(fontName))
				return result.ToArray();
			try
			{
				using (Microsoft.Win32.RegistryKey subst = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontSubstitutes"))
				{
					string name = (subst != null) ? subst.GetValue(fontName) as string : null;
					if (!string.IsNullOrEmpty(name))
						AddFaceName(result, name.Split(',')[0]);
				}
				using (Microsoft.Win32.RegistryKey link = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontLink\SystemLink"))
				{
					// Each entry is "FILE.TTF,Face Name[,scaling]"; an entry with a file only names no face.
					string[] entries = (link != null) ? link.GetValue(fontName) as string[] : null;
					if (entries != null)
					{
						foreach (string entry in entries)
						{
							string[] fields = entry.Split(',');
							if (fields.Length >= 2)
								AddFaceName(result, fields[1]);
						}
					}
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			// A face of the same family with the other style is no substitute.
			result.RemoveAll(n => string.Equals(n, fontName, StringComparison.OrdinalIgnoreCase));
			return result.ToArray();
		}

		private static void AddFaceName(List<string> names, string name)
		{
			name = name.Trim();
			if (name.Length > 0 && !names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
				names.Add(name);
		}

		#endregion

		#region ** shaping

		// Arabic letters U+0621..U+064A: number of presentation forms (isolated, final, initial,
		// medial) in the Presentation Forms-B block; 0 for codes that are not letters there.
		// Letters with 2 forms join only to the preceding letter, letters with 4 join both ways.
		private static readonly byte[] s_arabicForms =
		{
			1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2,		// 0621..0630
			2, 2, 4, 4, 4, 4, 4, 4, 4, 4,						// 0631..063A
			0, 0, 0, 0, 0, 0,									// 063B..0640
			4, 4, 4, 4, 4, 4, 4, 2, 2, 4,						// 0641..064A
		};
		private static readonly int[] s_arabicFormBase = BuildArabicFormBase();

		private static int[] BuildArabicFormBase()
		{
			int[] result = new int[s_arabicForms.Length];
			int code = 0xFE80;
			for (int i = 0; i < s_arabicForms.Length; i++)
			{
				result[i] = code;
				code += s_arabicForms[i];
			}
			return result;
		}

		private static int ArabicForms(char ch)
		{
			int i = ch - 0x0621;
			return (i >= 0 && i < s_arabicForms.Length) ? s_arabicForms[i] : 0;
		}

		// tatweel and harakat are transparent for joining: they are skipped when looking for the
		// neighbouring letters; tatweel itself joins both ways
		private static bool IsTransparent(char ch)
		{
			return ch >= 0x064B && ch <= 0x0652;
		}

		private static bool JoinsToNext(char ch)
		{
			return ArabicForms(ch) == 4 || ch == 0x0640;
		}

		private static bool JoinsToPrevious(char ch)
		{
			return ArabicForms(ch) >= 2 || ch == 0x0640;
		}

		/// <summary>
		/// Replaces the Arabic letters of the text by their contextual presentation forms
		/// (isolated, final, initial or medial), the glyphs a font draws for them.
		/// </summary>
		internal static char[] Shaping(string text)
		{
			char[] result = text.ToCharArray();
			for (int i = 0; i < text.Length; i++)
			{
				int forms = ArabicForms(text[i]);
				if (forms == 0)
					continue;

				int p = i - 1;
				while (p >= 0 && IsTransparent(text[p]))
					p--;
				int n = i + 1;
				while (n < text.Length && IsTransparent(text[n]))
					n++;

				bool joinPrev = forms >= 2 && p >= 0 && JoinsToNext(text[p]);
				bool joinNext = forms == 4 && n < text.Length && JoinsToPrevious(text[n]);

				int form = 0;									// isolated
				if (joinPrev && joinNext)
					form = 3;									// medial
				else if (joinPrev)
					form = 1;									// final
				else if (joinNext)
					form = 2;									// initial
				result[i] = (char)(s_arabicFormBase[text[i] - 0x0621] + form);
			}
			return result;
		}

		#endregion

		#region ** private helpers

		private TableEntry GetTable(string tag)
		{
			TableEntry te;
			if (_tables != null && _tables.TryGetValue(tag, out te))
				return te;
			return null;
		}

		/// <summary>
		/// Locates the best Unicode cmap subtable: Windows full Unicode (3,10) of format 12, Windows
		/// BMP (3,1), Windows symbol (3,0), then any Unicode platform (0,x) and Mac Roman (1,0).
		/// Returns its offset in FontData, or -1.
		/// </summary>
		private int FindCMapSubtable(byte[] data)
		{
			TableEntry cmap = GetTable("cmap");
			if (cmap == null)
				return -1;
			int count = ReadUInt16(data, cmap.Offset + 2);
			int best = -1, bestRank = int.MaxValue;
			bool bestSymbol = false;
			for (int i = 0; i < count; i++)
			{
				int rec = cmap.Offset + 4 + i * 8;
				int platform = ReadUInt16(data, rec);
				int encoding = ReadUInt16(data, rec + 2);
				int offset = cmap.Offset + (int)ReadUInt32(data, rec + 4);
				int format = ReadUInt16(data, offset);
				if (format != 0 && format != 4 && format != 6 && format != 12)
					continue;
				int rank;
				if (platform == 3 && encoding == 10 && format == 12)
					rank = 0;
				else if (platform == 3 && encoding == 1)
					rank = 1;
				else if (platform == 3 && encoding == 0)
					rank = 2;
				else if (platform == 0)
					rank = 3;
				else if (platform == 1 && encoding == 0)
					rank = 4;
				else
					continue;
				if (rank < bestRank)
				{
					bestRank = rank;
					best = offset;
					bestSymbol = (rank == 2);
				}
			}
			_symbol = bestSymbol;
			return best;
		}

		/// <summary>
		/// Reads the family (name id 1) and full name (name id 4), preferring Windows Unicode
		/// records. Names already given by the constructor are kept.
		/// </summary>
		private void ReadNames(byte[] data)
		{
			string family, full;
			GetNames(data, out family, out full);
			if (string.IsNullOrEmpty(_familyName))
				_familyName = family;
			if (string.IsNullOrEmpty(_fontName))
				_fontName = full ?? family;
		}

		private bool IsNamed(string name)
		{
			return name != null && (string.Equals(name, _fontName, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, _familyName, StringComparison.OrdinalIgnoreCase));
		}

		private void ReadTableDirectory(byte[] data)
		{
			int numTables = ReadUInt16(data, _fontOffset + 4);
			_tables = new Dictionary<string, TableEntry>(numTables);
			for (int i = 0; i < numTables; i++)
			{
				int rec = _fontOffset + 12 + i * 16;
				TableEntry te = new TableEntry();
				te.Offset = (int)ReadUInt32(data, rec + 8);
				te.Length = (int)ReadUInt32(data, rec + 12);
				if (te.Offset < 0 || te.Length < 0 || te.Offset + te.Length > data.Length)
					throw new InvalidDataException();
				_tables[GetTag(data, rec)] = te;
			}
		}

		private void GetNames(byte[] data, out string family, out string full)
		{
			family = null;
			full = null;
			TableEntry name = GetTable("name");
			if (name == null)
				return;
			int count = ReadUInt16(data, name.Offset + 2);
			int storage = name.Offset + ReadUInt16(data, name.Offset + 4);
			for (int i = 0; i < count; i++)
			{
				int rec = name.Offset + 6 + i * 12;
				int platform = ReadUInt16(data, rec);
				int nameId = ReadUInt16(data, rec + 6);
				int length = ReadUInt16(data, rec + 8);
				int offset = storage + ReadUInt16(data, rec + 10);
				if ((nameId != 1 && nameId != 4) || offset + length > data.Length)
					continue;
				string s;
				if (platform == 3 || platform == 0)
					s = Encoding.BigEndianUnicode.GetString(data, offset, length);
				else if (platform == 1)
					s = Encoding.ASCII.GetString(data, offset, length);
				else
					continue;
				// a Windows record wins over the others
				if (nameId == 1 && (family == null || platform == 3))
					family = s;
				else if (nameId == 4 && (full == null || platform == 3))
					full = s;
			}
		}

		private static uint CheckSum(byte[] data, int offset, int length)
		{
			uint sum = 0;
			int end = offset + length;
			for (int i = offset; i < end; i += 4)
			{
				uint v = 0;
				for (int j = 0; j < 4; j++)
					v = (v << 8) | (i + j < end ? data[i + j] : (byte)0);
				sum = unchecked(sum + v);
			}
			return sum;
		}

		private static string GetTag(byte[] data, int offset)
		{
			return Encoding.ASCII.GetString(data, offset, 4);
		}

		private static ushort ReadUInt16(byte[] data, int offset)
		{
			return (ushort)((data[offset] << 8) | data[offset + 1]);
		}

		private static short ReadInt16(byte[] data, int offset)
		{
			return (short)ReadUInt16(data, offset);
		}

		private static uint ReadUInt32(byte[] data, int offset)
		{
			return ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteUInt16(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 8);
			data[offset + 1] = (byte)value;
		}

		private static void WriteUInt32(byte[] data, int offset, uint value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}

		#endregion
	}
}
