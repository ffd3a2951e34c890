using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace C1.FenleVel
{
	/// <summary>
	/// Reads a TrueType font (its table directory, head, hhea, hmtx, maxp, OS/2, cmap, loca and glyf
	/// tables) and writes a subset of it that keeps only the glyphs in use. The glyph ids stay as
	/// they are: the glyphs not used are left empty. Derived classes supply the font data and
	/// record the glyphs in use in _tags, _glyphsUsed and _glyphsInList.
	/// </summary>
	internal abstract class FontSubSetBase : IComparer
	{
		protected internal string _familyName;
		protected internal string _fontName;

		/// <summary>glyph id -> int[] { glyph id, width (1/1000 em), first Unicode code }</summary>
		internal Hashtable _tags = new Hashtable();
		/// <summary>The glyph ids to keep (values unused).</summary>
		internal Hashtable _glyphsUsed = new Hashtable();
		/// <summary>The glyph ids in the order they were first used.</summary>
		internal ArrayList _glyphsInList = new ArrayList();

		internal bool _used;
		internal bool _embedded;
		internal bool _dbcs;
		internal bool _invalid;

		private byte[] _buffer;
		private Dictionary<string, int[]> _tables;
		private int _unitsPerEm;
		private int _indexToLocFormat;
		private int _numGlyphs;
		private int _numberOfHMetrics;
		private int _macStyle;
		private int _fsType;
		private int _fsSelection = -1;
		private Dictionary<int, int> _cmap;
		private bool _symbol;
		private int[] _loca;
		private byte[] _newLoca;
		private byte[] _newGlyf;

		protected FontSubSetBase()
		{
		}

		/// <summary>Gets the TrueType data of the whole font.</summary>
		internal abstract byte[] FontData { get; }

		/// <summary>Gets the font to embed: the subset, or the whole font where subsetting is not allowed.</summary>
		internal abstract byte[] OutputBuffer { get; }

		/// <summary>Gets the subset written by WriteBuffer, or null.</summary>
		protected byte[] Buffer
		{
			get { return _buffer; }
		}

		#region Properties

		public string Name
		{
			get { return _fontName; }
		}

		public string FamilyName
		{
			get { return _familyName; }
		}

		/// <summary>Gets whether the data is no TrueType font that can be read.</summary>
		public bool IsInvalid
		{
			get { return _invalid; }
		}

		public bool IsBold
		{
			get { return (_macStyle & 0x0001) != 0 || (_fsSelection != -1 && (_fsSelection & 0x0020) != 0); }
		}

		public bool IsItalic
		{
			get { return (_macStyle & 0x0002) != 0 || (_fsSelection != -1 && (_fsSelection & 0x0001) != 0); }
		}

		/// <summary>Gets whether the font is a symbol font (its characters are mapped from U+F000).</summary>
		public bool IsFontSpecific
		{
			get { return _symbol; }
		}

		/// <summary>Gets whether the font's licence (OS/2 fsType) allows embedding.</summary>
		public bool CanEmbed
		{
			get { return !_invalid && (_fsType & 0x000F) != 0x0002; }
		}

		/// <summary>Gets whether the licence allows embedding a subset.</summary>
		public bool CanSubset
		{
			get { return (_fsType & 0x0100) == 0; }
		}

		/// <summary>Gets whether the embedded font may only be used to view and print the document.</summary>
		public bool MustRestrict
		{
			get { return (_fsType & 0x0004) != 0; }
		}

		/// <summary>Gets whether the licence puts any restriction on embedding, so that the embedded copy must be obfuscated.</summary>
		public bool MustObfuscate
		{
			get { return (_fsType & 0x000E) != 0; }
		}

		#endregion

		#region Reading

		/// <summary>
		/// Reads the table directory and the font-wide tables. cmap tells that the derived class
		/// reads the character map next (ReadCMap). Data that is no TrueType font sets _invalid.
		/// </summary>
		protected virtual void Init(bool cmap)
		{
			_buffer = null;
			_loca = null;
			if (cmap)
				_cmap = null;
			try
			{
				byte[] data = FontData;
				int start = 0;
				if (data == null || data.Length < 12)
				{
					_invalid = true;
					return;
				}
				if (ReadTag(data, 0) == "ttcf")
					start = ReadInt32(data, 12);
				int numTables = ReadUInt16(data, start + 4);
				_tables = new Dictionary<string, int[]>();
				for (int i = 0; i < numTables; i++)
				{
					int entry = start + 12 + 16 * i;
					_tables[ReadTag(data, entry)] = new int[] { ReadInt32(data, entry + 8), ReadInt32(data, entry + 12) };
				}
				int head = GetTableOffset("head");
				int hhea = GetTableOffset("hhea");
				int maxp = GetTableOffset("maxp");
				if (head < 0 || hhea < 0 || maxp < 0 || GetTableOffset("hmtx") < 0)
				{
					_invalid = true;
					return;
				}
				_unitsPerEm = ReadUInt16(data, head + 18);
				_macStyle = ReadUInt16(data, head + 44);
				_indexToLocFormat = ReadInt16(data, head + 50);
				_numberOfHMetrics = ReadUInt16(data, hhea + 34);
				_numGlyphs = ReadUInt16(data, maxp + 4);
				int os2 = GetTableOffset("OS/2");
				if (os2 >= 0)
				{
					_fsType = ReadUInt16(data, os2 + 8);
					_fsSelection = ReadUInt16(data, os2 + 62);
				}
				if (_unitsPerEm == 0)
					_invalid = true;
			}
			catch (IndexOutOfRangeException)
			{
				_invalid = true;
			}
		}

		/// <summary>
		/// Reads the character map: the Windows Unicode subtable (format 4, or format 12 for the
		/// characters beyond U+FFFF), or the Windows symbol subtable.
		/// </summary>
		protected void ReadCMap()
		{
			_cmap = new Dictionary<int, int>();
			_symbol = false;
			if (_invalid)
				return;
			byte[] data = FontData;
			int cmap = GetTableOffset("cmap");
			if (cmap < 0)
				return;
			try
			{
				int count = ReadUInt16(data, cmap + 2);
				int unicode = -1, full = -1, symbol = -1;
				for (int i = 0; i < count; i++)
				{
					int platform = ReadUInt16(data, cmap + 4 + 8 * i);
					int encoding = ReadUInt16(data, cmap + 6 + 8 * i);
					int offset = cmap + ReadInt32(data, cmap + 8 + 8 * i);
					int format = ReadUInt16(data, offset);
					if (platform == 3 && encoding == 1 && format == 4)
						unicode = offset;
					else if (platform == 3 && encoding == 10 && format == 12)
						full = offset;
					else if (platform == 3 && encoding == 0 && format == 4)
						symbol = offset;
				}
				if (unicode >= 0)
					ReadCMapFormat4(data, unicode);
				else if (symbol >= 0)
				{
					ReadCMapFormat4(data, symbol);
					_symbol = true;
				}
				if (full >= 0)
					ReadCMapFormat12(data, full);
			}
			catch (IndexOutOfRangeException)
			{
				_invalid = true;
			}
		}

		private void ReadCMapFormat4(byte[] data, int offset)
		{
			int segCount = ReadUInt16(data, offset + 6) / 2;
			int endCodes = offset + 14;
			int startCodes = endCodes + 2 * segCount + 2;
			int deltas = startCodes + 2 * segCount;
			int rangeOffsets = deltas + 2 * segCount;
			for (int i = 0; i < segCount; i++)
			{
				int end = ReadUInt16(data, endCodes + 2 * i);
				int startCode = ReadUInt16(data, startCodes + 2 * i);
				int delta = ReadInt16(data, deltas + 2 * i);
				int rangeOffset = ReadUInt16(data, rangeOffsets + 2 * i);
				for (int c = startCode; c <= end && c != 0xFFFF; c++)
				{
					int glyph;
					if (rangeOffset == 0)
						glyph = (c + delta) & 0xFFFF;
					else
					{
						int address = rangeOffsets + 2 * i + rangeOffset + 2 * (c - startCode);
						glyph = ReadUInt16(data, address);
						if (glyph != 0)
							glyph = (glyph + delta) & 0xFFFF;
					}
					if (glyph != 0 && glyph < _numGlyphs)
						_cmap[c] = glyph;
				}
			}
		}

		private void ReadCMapFormat12(byte[] data, int offset)
		{
			int groups = ReadInt32(data, offset + 12);
			for (int i = 0; i < groups; i++)
			{
				int group = offset + 16 + 12 * i;
				int startChar = ReadInt32(data, group);
				int endChar = ReadInt32(data, group + 4);
				int startGlyph = ReadInt32(data, group + 8);
				for (int c = startChar; c <= endChar; c++)
				{
					int glyph = startGlyph + (c - startChar);
					if (glyph != 0 && glyph < _numGlyphs && !_cmap.ContainsKey(c))
						_cmap[c] = glyph;
				}
			}
		}

		/// <summary>
		/// Reads the glyph offsets of the loca table.
		/// </summary>
		protected void ReadLoca()
		{
			byte[] data = FontData;
			int loca = GetTableOffset("loca");
			_loca = new int[_numGlyphs + 1];
			if (loca < 0)
				return;
			for (int i = 0; i <= _numGlyphs; i++)
				_loca[i] = _indexToLocFormat == 0 ? 2 * ReadUInt16(data, loca + 2 * i) : ReadInt32(data, loca + 4 * i);
		}

		/// <summary>
		/// Gets the glyph id and the advance width (in 1/1000 em) of a character, or null when the
		/// font has no glyph for it. Symbol fonts also find a character at U+F000 plus its code.
		/// </summary>
		protected int[] GetMetrics(int ch)
		{
			if (_invalid || _cmap == null)
				return null;
			int glyph;
			if (!_cmap.TryGetValue(ch, out glyph) && !(_symbol && ch < 0x100 && _cmap.TryGetValue(0xF000 + ch, out glyph)))
				return null;
			return new int[] { glyph, GetGlyphWidth(glyph) };
		}

		private int GetGlyphWidth(int glyph)
		{
			byte[] data = FontData;
			int hmtx = GetTableOffset("hmtx");
			int index = Math.Min(glyph, _numberOfHMetrics - 1);
			int advance = ReadUInt16(data, hmtx + 4 * index);
			return (int)Math.Round(advance * 1000.0 / _unitsPerEm);
		}

		#endregion

		#region Subsetting

		/// <summary>
		/// Adds glyph 0 (the missing glyph) and the components of the composite glyphs in use to
		/// the glyphs kept.
		/// </summary>
		protected void FlatGlyphs()
		{
			if (_loca == null)
				ReadLoca();
			if (!_glyphsUsed.ContainsKey(0))
				_glyphsUsed.Add(0, null);
			byte[] data = FontData;
			int glyf = GetTableOffset("glyf");
			if (glyf < 0)
				return;
			Stack<int> pending = new Stack<int>();
			foreach (int glyph in new ArrayList(_glyphsUsed.Keys))
				pending.Push(glyph);
			while (pending.Count > 0)
			{
				int glyph = pending.Pop();
				if (glyph < 0 || glyph >= _numGlyphs || _loca[glyph] == _loca[glyph + 1])
					continue;
				int offset = glyf + _loca[glyph];
				if (ReadInt16(data, offset) >= 0)
					continue;
				// a composite glyph: the components follow the 10-byte glyph header
				int p = offset + 10;
				while (true)
				{
					int flags = ReadUInt16(data, p);
					int component = ReadUInt16(data, p + 2);
					if (!_glyphsUsed.ContainsKey(component))
					{
						_glyphsUsed.Add(component, null);
						pending.Push(component);
					}
					p += 4 + ((flags & 0x0001) != 0 ? 4 : 2);
					if ((flags & 0x0008) != 0)
						p += 2;
					else if ((flags & 0x0040) != 0)
						p += 4;
					else if ((flags & 0x0080) != 0)
						p += 8;
					if ((flags & 0x0020) == 0)
						break;
				}
			}
		}

		/// <summary>
		/// Builds the new glyf table, with the data of the glyphs kept and nothing for the others,
		/// and its loca table (long offsets).
		/// </summary>
		protected void NewLocaGlyphTables()
		{
			if (_loca == null)
				ReadLoca();
			byte[] data = FontData;
			int glyf = GetTableOffset("glyf");
			MemoryStream glyphs = new MemoryStream();
			_newLoca = new byte[4 * (_numGlyphs + 1)];
			for (int i = 0; i < _numGlyphs; i++)
			{
				WriteInt32(_newLoca, 4 * i, (int)glyphs.Length);
				int length = _loca[i + 1] - _loca[i];
				if (glyf >= 0 && length > 0 && _glyphsUsed.ContainsKey(i))
				{
					glyphs.Write(data, glyf + _loca[i], length);
					// glyph data stays 4-byte aligned
					while (glyphs.Length % 4 != 0)
						glyphs.WriteByte(0);
				}
			}
			WriteInt32(_newLoca, 4 * _numGlyphs, (int)glyphs.Length);
			_newGlyf = glyphs.ToArray();
		}

		/// <summary>
		/// The tables a subset keeps: those needed to render and measure its glyphs.
		/// </summary>
		private static readonly string[] s_subsetTables = { "cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "name", "OS/2", "post", "prep" };

		/// <summary>
		/// Writes the subset font into Buffer: the tables needed to render the glyphs, with the new
		/// glyf and loca tables, head set to long loca offsets and its checksum adjustment
		/// recomputed, and post reduced to its header (format 3, no glyph names). Layout tables
		/// (GSUB, GPOS, kern ...) and the digital signature are dropped.
		/// </summary>
		protected void WriteBuffer()
		{
			byte[] data = FontData;
			List<string> tags = new List<string>();
			foreach (string tag in _tables.Keys)
				if (Array.IndexOf(s_subsetTables, tag) >= 0)
					tags.Add(tag);
			tags.Sort(string.CompareOrdinal);
			Dictionary<string, byte[]> tables = new Dictionary<string, byte[]>();
			foreach (string tag in tags)
			{
				byte[] table;
				if (tag == "glyf" && _newGlyf != null)
					table = _newGlyf;
				else if (tag == "loca" && _newLoca != null)
					table = _newLoca;
				else
				{
					int[] entry = _tables[tag];
					table = new byte[entry[1]];
					Array.Copy(data, entry[0], table, 0, entry[1]);
					if (tag == "head")
					{
						WriteInt32(table, 8, 0);
						if (_newLoca != null)
							WriteInt16(table, 50, 1);
					}
					else if (tag == "post" && table.Length > 32)
					{
						byte[] header = new byte[32];
						Array.Copy(table, header, 32);
						WriteInt32(header, 0, 0x00030000);
						table = header;
					}
				}
				tables[tag] = table;
			}

			int numTables = tags.Count;
			int searchRange = 1, entrySelector = 0;
			while (searchRange * 2 <= numTables)
			{
				searchRange *= 2;
				entrySelector++;
			}
			searchRange *= 16;
			int size = 12 + 16 * numTables;
			foreach (byte[] table in tables.Values)
				size += (table.Length + 3) & ~3;
			byte[] output = new byte[size];
			WriteInt32(output, 0, 0x00010000);
			WriteInt16(output, 4, numTables);
			WriteInt16(output, 6, searchRange);
			WriteInt16(output, 8, entrySelector);
			WriteInt16(output, 10, numTables * 16 - searchRange);
			int offset = 12 + 16 * numTables;
			int headOffset = -1;
			for (int i = 0; i < numTables; i++)
			{
				byte[] table = tables[tags[i]];
				int entry = 12 + 16 * i;
				Encoding.ASCII.GetBytes(tags[i], 0, 4, output, entry);
				WriteInt32(output, entry + 4, (int)CheckSum(table, 0, table.Length));
				WriteInt32(output, entry + 8, offset);
				WriteInt32(output, entry + 12, table.Length);
				Array.Copy(table, 0, output, offset, table.Length);
				if (tags[i] == "head")
					headOffset = offset;
				offset += (table.Length + 3) & ~3;
			}
			if (headOffset >= 0)
				WriteInt32(output, headOffset + 8, (int)(0xB1B0AFBA - CheckSum(output, 0, output.Length)));
			_buffer = output;
		}

		/// <summary>
		/// The glyph ids as two bytes each, high byte first (the text of a font with Identity-H
		/// encoding).
		/// </summary>
		protected byte[] GetBytes(char[] glyphs)
		{
			byte[] bytes = new byte[2 * glyphs.Length];
			for (int i = 0; i < glyphs.Length; i++)
			{
				bytes[2 * i] = (byte)(glyphs[i] >> 8);
				bytes[2 * i + 1] = (byte)glyphs[i];
			}
			return bytes;
		}

		/// <summary>
		/// Orders the entries of _tags by glyph id.
		/// </summary>
		public int Compare(object x, object y)
		{
			return ((int[])x)[0].CompareTo(((int[])y)[0]);
		}

		#endregion

		#region Splitting and substitution

		/// <summary>
		/// Splits s into runs of the characters this font has glyphs for and of those it has not,
		/// alternately and starting with a run it has (empty when the first character is missing).
		/// A string the font covers entirely gives one part.
		/// </summary>
		internal string[] SplitByMetrics(string s)
		{
			List<string> parts = new List<string>();
			StringBuilder run = new StringBuilder();
			bool present = true;
			foreach (char ch in s)
			{
				bool has = GetMetrics(ch) != null || char.IsControl(ch);
				if (has != present)
				{
					parts.Add(run.ToString());
					run.Length = 0;
					present = has;
				}
				run.Append(ch);
			}
			parts.Add(run.ToString());
			return parts.ToArray();
		}

		/// <summary>
		/// The characters to look glyphs up for. Text is not shaped (no contextual forms are
		/// chosen), so these are the characters of the text.
		/// </summary>
		internal static char[] Shaping(string text)
		{
			return text == null ? new char[0] : text.ToCharArray();
		}

		/// <summary>
		/// The fonts Windows links to fontName for the characters it lacks (the FontLink\SystemLink
		/// entries of the registry), followed by its font substitute. None where there is no such
		/// registry information.
		/// </summary>
		internal static string[] GetFontSubstitutions(string fontName, bool bold, bool italic)
		{
			List<string> names = new List<string>();
			try
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontLink\SystemLink"))
				{
					string[] links = key == null ? null : key.GetValue(fontName) as string[];
					if (links != null)
					{
						foreach (string link in links)
						{
							// each entry is "file,face[,scaling]"
							string[] parts = link.Split(',');
							if (parts.Length > 1 && !names.Contains(parts[1].Trim()))
								names.Add(parts[1].Trim());
						}
					}
				}
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontSubstitutes"))
				{
					string substitute = key == null ? null : key.GetValue(fontName) as string;
					if (!string.IsNullOrEmpty(substitute))
					{
						substitute = substitute.Split(',')[0].Trim();
						if (!names.Contains(substitute))
							names.Add(substitute);
					}
				}
			}
			catch (Exception)
			{
			}
			return names.ToArray();
		}

		/// <summary>
		/// Gets the index in fonts of the first valid font that has glyphs for every character of
		/// text, or -1.
		/// </summary>
		internal static int GetAlternativeIndex(string text, FontSubSetBase font, FontSubSetBase[] fonts)
		{
			for (int i = 0; i < fonts.Length; i++)
			{
				FontSubSetBase f = fonts[i];
				if (f == null || f == font || f.IsInvalid)
					continue;
				bool all = true;
				foreach (char ch in text)
				{
					if (!char.IsControl(ch) && f.GetMetrics(ch) == null)
					{
						all = false;
						break;
					}
				}
				if (all)
					return i;
			}
			return -1;
		}

		#endregion

		#region Binary helpers

		private int GetTableOffset(string tag)
		{
			int[] entry;
			if (_tables == null || !_tables.TryGetValue(tag, out entry))
				return -1;
			return entry[0];
		}

		private static string ReadTag(byte[] data, int offset)
		{
			return Encoding.ASCII.GetString(data, offset, 4);
		}

		private static int ReadUInt16(byte[] data, int offset)
		{
			return (data[offset] << 8) | data[offset + 1];
		}

		private static int ReadInt16(byte[] data, int offset)
		{
			return (short)ReadUInt16(data, offset);
		}

		private static int ReadInt32(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}

		private static void WriteInt16(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 8);
			data[offset + 1] = (byte)value;
		}

		private static void WriteInt32(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}

		private static uint CheckSum(byte[] data, int offset, int length)
		{
			uint sum = 0;
			for (int i = 0; i < length; i += 4)
			{
				uint word = 0;
				for (int j = 0; j < 4; j++)
					word = (word << 8) | (uint)(i + j < length ? data[offset + i + j] : 0);
				sum += word;
			}
			return sum;
		}

		#endregion
	}
}
