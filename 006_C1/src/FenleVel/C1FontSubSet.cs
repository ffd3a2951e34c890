/*
 * Loads a font's raw bytes from a GDI font handle, a System.Drawing Font, a file, or a face name
 * with bold and italic flags, then reads its cmap. Callers register characters or Unicode ranges,
 * which are merged into code ranges. BuildGlyphs looks up each code in those ranges for a glyph
 * index and width and records them in the inherited tag and glyph tables. OutputBuffer or Write
 * then produces the subset. A shared 1x1 bitmap supplies the device context for GDI reads, and a
 * static cache keyed by name and style holds substitute fonts for GetAlternativeFont.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using C1.Util;
using C1.Util.Win;

namespace C1.FenleVel
{
    internal class C1FontSubSet : FontSubSetBase
    {
		private byte[] _fontData;
		/// <summary>
		/// Holds UnicodeRange entries, kept unique by Number in AddUnicodeRange; these are later
		/// merged into _codeRanges before glyphs are built. Init recreates both lists.
		/// </summary>
		private ArrayList _unicodeRanges;
		private ArrayList _codeRanges;

		#region ** static field and method

		[DllImport("GDI32.DLL", CharSet= CharSet.Auto)]
		private static extern IntPtr SelectObject(IntPtr hDC, IntPtr obj);
		[DllImport("GDI32.DLL", CharSet= CharSet.Auto)]
		private static extern int DeleteObject(IntPtr obj);

		[DllImport("GDI32.DLL", CharSet= CharSet.Auto)]
		private static extern int GetFontData(IntPtr hDC, int dwTable, int dwOffset,
			[In, Out, MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1)] byte[] buffer, 
			int cbData);
		#endregion

		#region ** Constructors

		public C1FontSubSet(IntPtr hfont) : base()
		{
			Load(hfont);
		}
		public C1FontSubSet(Font font) : base()
		{
			_familyName = _fontName = font.Name;
			var  hfont = IntPtr.Zero;
			try
			{
				// Load copies the font bytes out, so the handle is only needed during the call;
				// the finally block deletes it even when Load throws.
				hfont = font.ToHfont();
				Load(hfont);
			}
			finally
			{
				if (hfont != IntPtr.Zero) DeleteObject(hfont);
			}
		}
		public C1FontSubSet(string fileName) : base()
		{
			// The name includes the file extension, since it comes straight from the path.
			_familyName = _fontName = Path.GetFileName(fileName);
			using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				_fontData = new byte[fs.Length];
				fs.Read(_fontData, 0, (int)fs.Length);
			}
			Init(true);
		}

		public C1FontSubSet(string fontName, bool bold, bool italic) : base()
		{
			_familyName = _fontName = fontName;
			var lf = new Win32.LOGFONT();
			lf.lfFaceName = fontName;
			lf.lfOutPrecision = 7; //OUT_TT_ONLY_PRECIS
			lf.lfCharSet = 1; //DEFAULT_CHARSET
			// A negative height asks GDI for a character height rather than a cell height; 0x2BC
			// and 0x190 are the GDI bold and normal weights.
			lf.lfHeight = -19;
			lf.lfWeight = bold ? 0x000002BC : 0x00000190;
			lf.lfItalic = italic ? (byte)1 : (byte)0;

			var hfont = IntPtr.Zero;
			try
			{
				hfont = Win32.CreateFontIndirect(lf);
				Load(hfont);
			}
			finally
			{
				if (hfont != IntPtr.Zero) DeleteObject(hfont);
			}
		}

		public static void ResetFontsCache()
		{
			// Uses the same type lock as the cache lookup in GetAlternativeFont.
			lock (typeof(C1FontSubSet))
			{
				s_defaultFontsCache.Clear();
			}
		}
		#endregion

		void Load(IntPtr hfont)
		{
			// The bitmap and its HDC are static and shared, so the lock keeps threads from
			// selecting fonts into the same DC at once.
			lock (s_bmp)
			{
				using (var g = Graphics.FromImage(s_bmp))
				{
					var hdc = g.GetHdc();
					var oldobj = SelectObject(hdc, hfont);
					// Table 0 asks for the whole font file: the first call with a null buffer
					// returns its size, and the second copies it. The old object is reselected
					// before the DC is released.
					var length = GetFontData(hdc, 0, 0, null, 0);
					_fontData = new byte[length];
					GetFontData(hdc, 0, 0, _fontData, length);
					SelectObject(hdc, oldobj);
					g.ReleaseHdc(hdc);
				}
			}
			Init(true);
		}

		protected override void Init(bool cmap)
		{
			// The range lists are emptied before the base reads the font, and ReadCMap runs
			// afterwards.
			_codeRanges = new ArrayList();
			_unicodeRanges = new ArrayList();
			base.Init(cmap);
			ReadCMap();
		}

		internal override byte[] OutputBuffer
		{
			get
			{
				// Buffer is reused once built. A font that may be embedded but not subset is
				// returned whole.
				if (null == Buffer)
				{
					if (!CanEmbed)
					{
						throw new System.NotSupportedException("Embedding is not allowed for this font.");
					}
					else if (!CanSubset)
					{
						return FontData;
					}
					else
					{
						// We may choose not to embed font to save the size of the output.
						// But for those applications that allow editing, we must embed 
						// the used font whatever.
						if (!_embedded)
						{
							// When nothing was embedded and nothing is registered, an empty array
							// is returned without building Buffer, so later calls come back here.
							if (_codeRanges.Count > 0 || _unicodeRanges.Count > 0)
							{
								CodeRange.GetRanges(_codeRanges, _unicodeRanges);
								BuildGlyphs((CodeRange[])_codeRanges.ToArray(typeof(CodeRange)));
							}
							else
							{
								return new byte[] { };
							}
						}

						ReadLoca();
						FlatGlyphs();
						NewLocaGlyphTables();

						WriteBuffer();
					}
				}

				return Buffer;
			}
		}
        
		public bool ShouldObfuscate
		{
			get { return true; }
		}

		internal override byte[] FontData
		{
			get
			{
				return _fontData;
			}
		}

		/// <summary>
		/// Inclusive range of 16-bit codes. The setters keep First &lt;= Last by swapping.
		/// </summary>
		internal class CodeRange
		{
			ushort _first, _last;

			internal CodeRange()
			{
			}

			public CodeRange(ushort first, ushort last)
			{
				_first = first;
				_last = last;
			}

			public CodeRange(UnicodeRange ur)
			{
				_first = ur.First;
				_last = ur.Last;
			}

			public ushort First
			{
				get { return _first; }
				set
				{
					if (_first != value)
					{
						// If the new First is not below Last, the old Last becomes First: 10..20
						// with First = 25 becomes 20..25.
						if (value < _last)
						{
							_first = value;
						}
						else
						{
							_first = _last;
							_last = value;
						}
					}
				}
			}

			public ushort Last
			{
				get { return _last; }
				set
				{
					if (_last != value)
					{
						// With 10..20, setting Last = 5 gives 5..10.
						if (value > _first)
						{
							_last = value;
						}
						else
						{
							_last = _first;
							_first = value;
						}
					}
				}
			}

			/// <summary>
			/// Each Unicode range is tested against every code range. It is skipped if contained,
			/// and widens a range it touches on either side. For example, 0x20..0x7F followed by
			/// 0x80..0xFF gives 0x20..0xFF. Null entries are skipped. A range that only partly
			/// overlaps is added as a separate range.
			/// </summary>
			internal static void GetRanges(ArrayList crs, ArrayList urs)
			{
				for (int i = 0; i < urs.Count; i++)
				{
					bool good = false;
					var ur = (UnicodeRange)urs[i];
					if (ur != null)
					{
						for (int j = 0; j < crs.Count; j++)
						{
							var cr = (CodeRange)crs[j];
							if (cr.First <= ur.First && cr.Last >= ur.Last)
							{
								good = true;
							}
							else if (cr.Last == ur.First - 1)
							{
								cr.Last = ur.Last;
								good = true;
							}
							else if (cr.First == ur.Last + 1)
							{
								cr.First = ur.First;
								good = true;
							}
						}

						if (!good)
						{
							crs.Add(new CodeRange(ur));
						}
					}
				}
			}

			public static CodeRange[] GetRanges(string text, ArrayList urs, bool addUnicodeRanges)
			{
				return GetRanges(Shaping(text), urs, addUnicodeRanges);
			}

			/// <summary>
			/// Starts from the Unicode ranges. With addUnicodeRanges, each character pulls in its
			/// whole block from GetRangeByCode; otherwise ranges grow by single codes. For example,
			/// "abd" gives 97..98 and 100..100.
			/// </summary>
			public static CodeRange[] GetRanges(char[] chs, ArrayList urs, bool addUnicodeRanges)
			{
				var crs = new ArrayList();
				GetRanges(crs, urs);

				for (int i = 0; i < chs.Length; i++)
				{
					ushort ch = (ushort)chs[i];

					if (addUnicodeRanges)
					{
						var urs2 = new ArrayList();
						urs2.Add(UnicodeRange.GetRangeByCode(ch));
						GetRanges(crs, urs2);
					}
					else
					{

						bool good = false;
						for (int j = 0; j < crs.Count; j++)
						{
							var cr = (CodeRange)crs[j];
							if (cr.First <= ch && ch <= cr.Last)
							{
								good = true;
							}
							else if (ch == cr.Last + 1)
							{
								cr.Last = ch;
								good = true;
							}
							else if (ch == cr.First - 1)
							{
								cr.First = ch;
								good = true;
							}
						}

						if (!good)
						{
							crs.Add(new CodeRange(ch, ch));
						}
					}
				}
				return (CodeRange[])crs.ToArray(typeof(CodeRange));
			}
		}

		public void AddCodeRange(CodeRange cr)
		{
			_codeRanges.Add(cr);
		}

		public void AddCodeRange(CodeRange[] crs)
		{
			foreach (var cr in crs)
			{
				_codeRanges.Add(cr);
			}
		}

		public void AddGlyphs(string text)
		{
			_codeRanges.AddRange(CodeRange.GetRanges(text, _unicodeRanges, false));
		}

		public void AddGlyphs(string text, bool addUnicodeRanges)
		{
			_codeRanges.AddRange(CodeRange.GetRanges(text, _unicodeRanges, addUnicodeRanges));
		}

		public void AddUnicodeRange(UnicodeRange range)
		{
			foreach (UnicodeRange ur in _unicodeRanges)
			{
				// A range whose Number is already present is ignored.
				if (ur.Number == range.Number)
				{
					return;
				}
			}
			_unicodeRanges.Add(range);
		}

		public void AddUnicodeRanges(UnicodeRange[] ranges)
		{
			foreach (var r in ranges)
			{
				AddUnicodeRange(r);
			}
		}

		public bool Save(string path)
		{
			// FileMode.Create overwrites any existing file.
			using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
			{
				return Write(fs);
			}
		}

		public bool Write(Stream stream)
		{
			if (_codeRanges.Count > 0 || _unicodeRanges.Count > 0)
			{
				CodeRange.GetRanges(_codeRanges, _unicodeRanges);
				BuildGlyphs((CodeRange[])_codeRanges.ToArray(typeof(CodeRange)));
			}

			// Returns false without writing anything when the font may not be embedded or no glyph
			// was embedded.
			if (!CanEmbed || !_embedded)
			{
				return false;
			}

			var gids = new object[_tags.Count];
			_tags.Values.CopyTo(gids, 0);
			System.Array.Sort(gids, this);

			var output = OutputBuffer;
			stream.Write(output, 0, output.Length);
			return true;
		}

		internal byte[] GetBytes(string text, bool embed)
		{
			// Until _used is set, it tries to build glyph bytes for the text. The first time that
			// yields null, _used is set, and from then on it always falls back to Encoding.Default
			// bytes.
			if (!_used) //for mixed font
			{
				byte[] buffer;
				BuildGlyphs(CodeRange.GetRanges(text, new ArrayList(), false), embed, out buffer);
				if (buffer != null)
				{
					return buffer;
				}
				else
				{
					_used = true;
				}
			}
			return Encoding.Default.GetBytes(text);
		}
		private void BuildGlyphs(CodeRange[] crs)
		{
			byte[] buffer;
			BuildGlyphs(crs, true, out buffer);
		}
		private void BuildGlyphs(CodeRange[] crs, bool embed, out byte[] buffer)
		{
			buffer = null;
			var unicode = new ArrayList();
			for (int j = 0; j < crs.Length; j++)
			{
				int ch1 = crs[j].First, ch2 = crs[j].Last;
				for (int i = ch1; i <= ch2; i++)
				{
					// Any code above 126 seen before _used is set switches on _dbcs.
					if (!_used && i > 126) { _dbcs = true; }
					// r[0] is the glyph index and r[1] the width. A code without metrics
					// contributes glyph 0.
					int[] r = GetMetrics(i);
					int idx = 0;
					if (r != null)
					{
						idx = r[0]; // The glyph index
						// Each glyph index is recorded only once, keeping the first code that
						// mapped to it.
						if (!_tags.ContainsKey(idx))
						{
							_tags.Add(idx, new int[] { idx, r[1], i }); //idx, width, unicode
							_glyphsUsed.Add(idx, null); // current list
							_glyphsInList.Add(idx);
						}
					}

					// Collects distinct glyph indices, stored as chars, for GetBytes.
					if (!unicode.Contains((char)idx)) //The new version doesn't shape the text here.
					{
						unicode.Add((char)idx);
					}
				}
			}

			var chs = (char[])unicode.ToArray(typeof(char));
			// A buffer is produced only when glyphs are already embedded, embedding is requested,
			// or _dbcs is set. _embedded turns on only when embed is set and at least one tag
			// exists.
			if (_embedded || embed || _dbcs)
			{
				if (embed && _tags.Count > 0)
				{
					_embedded = true;
				}
				buffer = GetBytes(chs);
			}
		}

		/// <summary>
		/// Exists only to supply an HDC for GDI font reads.
		/// </summary>
		static Bitmap s_bmp = new Bitmap(1, 1);
		static Dictionary<string, C1FontSubSet> s_defaultFontsCache = new Dictionary<string,C1FontSubSet>();
		#region ** Alternative fonts methods
		internal static C1FontSubSet GetAlternativeFont(string text, C1FontSubSet fss, C1FontSubSet[] preferred, bool preferredOnly)
		{
			if (fss == null || fss.IsInvalid)
			{
				return null;
			}

			// Preferred fonts come first and their names are remembered. Unless preferredOnly is
			// set, substitutes not already named are appended. Each name, bold and italic
			// combination is built once and cached under the type lock. GetAlternativeIndex then
			// picks a candidate, and -1 yields null.
			var fontSubstitutes = new List<C1FontSubSet>();
			var setFonts = new StringCollection();
			if (preferred != null)
			{
				foreach (var f in preferred)
				{
					fontSubstitutes.Add(f);
					if (!setFonts.Contains(f.Name))
					{
						setFonts.Add(f.Name);
					}
				}
			}
			if (!preferredOnly)
			{
				var fontNames = GetFontSubstitutions(fss.Name, fss.IsBold, fss.IsItalic);
				foreach (var fname in fontNames)
				{
					if (!setFonts.Contains(fname))
					{
						var key = string.Format("{0},bold={1},italic={2}", fname, fss.IsBold, fss.IsItalic);
						C1FontSubSet f;
						lock (typeof(C1FontSubSet))
						{
							if (!s_defaultFontsCache.ContainsKey(key))
							{
								f = new C1FontSubSet(fname, fss.IsBold, fss.IsItalic);
								s_defaultFontsCache[key] = f;
							}
							else
							{
								f = s_defaultFontsCache[key];
							}
						}
						fontSubstitutes.Add(f);
					}
				}
			}

			int idx = GetAlternativeIndex(text, fss, fontSubstitutes.ToArray());
			return (idx == -1) ? null : fontSubstitutes[idx];
		}

		#endregion
	}
}
