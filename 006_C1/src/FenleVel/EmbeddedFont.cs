/*
 * Describes one font to be embedded in a document: its face name, GDI character set and a byte of
 * style and permission flags, plus either loaded font bytes or a list of code ranges to cut a
 * subset from. When no bytes are stored, GetFontData builds a GDI font from the name and flags and
 * lets C1FontSubSet emit data covering only the collected ranges; AddGlyphs fills those ranges and
 * keeps them merged. After deserialization the bytes are registered with GDI through one static,
 * lock-guarded, reference-counted collection keyed by font name, and Dispose or the finalizer
 * returns that share. GetFontFamily separately loads the bytes into a GDI+ private collection
 * owned by the instance.
 */
namespace C1.FenleVel
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;

    using C1.FenleVel.Forms;
    using C1.FenleVel.Serialization;
    using C1.FenleVel.Util;
    using C1.Util.Win;

    /// <summary>
    /// Each flag below is one bit of _flags, so all style and permission state is serialized as the
    /// single Flags attribute.
    /// </summary>
    [C1ClassSerialization(true)]
    public class EmbeddedFont : IC1SerializableObject, IDisposable
    {
        internal const byte c_flgBold = 0x01;
        internal const byte c_flgItalic = 0x02;
        internal const byte c_flgCanEmbed = 0x04;
        internal const byte c_flgMustObfuscate = 0x08;
        internal const byte c_flgCanSubset = 0x10;
        internal const byte c_flgMustRestrict = 0x20;
        internal const byte c_flgShouldObfuscate = 0x40;

        [XmlAttribute("FontName")]
        private string _fontName;
        [XmlAttribute("CharSet")]
        private byte _charSet;
        [DefaultValue(0)]
        [XmlAttribute("Flags")]
        private byte _flags;

        /// <summary>
        /// Raw font bytes set only by deserialization; while null or empty the font is described by
        /// name and code ranges alone, and GDI installation and GetFontFamily fall back or cannot
        /// proceed.
        /// </summary>
        private byte[] _fontData;

        /// <summary>
        /// Holds C1FontSubSet.CodeRange objects; AddGlyphs keeps them merged, and an empty list
        /// means the whole 0 to 0xFFFF range when data is generated.
        /// </summary>
        [C1TypeSerialization(C1TypeSerializationEnum.Content)]
        [XmlElement("Ranges")]
        private ArrayList _codeRanges = new ArrayList();

        /// <summary>
        /// Shared by every instance, so a font name is registered with GDI once no matter how many
        /// documents embed it.
        /// </summary>
        private static GdiPrivateFontCollection s_GdiFontCollection = new GdiPrivateFontCollection();
        /// <summary>
        /// Looks up FontFamily's non-public constructor that takes a native family handle, letting
        /// GetFontFamily wrap a handle cloned from a GDI+ private collection.
        /// </summary>
        private static ConstructorInfo s_FontFamilyConstructorInfo = typeof(FontFamily).GetConstructor(
            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
            null,
            new Type[] { typeof(IntPtr) },
            null);

        /// <summary>
        /// Created lazily by GetFontFamily and freed in Dispose; also drives the Initialized
        /// property.
        /// </summary>
        private IntPtr _gdipFontCollection = IntPtr.Zero;
        /// <summary>
        /// True only while this instance holds one of the shared collection's reference counts,
        /// which keeps UninstallFont from decrementing twice or for an instance that never took a
        /// share.
        /// </summary>
        private bool _installed;

        internal EmbeddedFont()
        {
        }
        internal EmbeddedFont(string fontName, byte charSet, bool bold, bool italic)
        {
            // Bold and Italic must be set before CreateC1FontSubSet, which reads them to build the
            // LOGFONT; afterwards they are overwritten with what the subset object reports for the
            // actual font.
            _fontName = fontName;
            _charSet = charSet;
            Bold = bold;
            Italic = italic;

            C1FontSubSet fontSubSet = CreateC1FontSubSet();
            CanEmbed = fontSubSet.CanEmbed;
            MustObfuscate = fontSubSet.MustObfuscate;
            CanSubset = fontSubSet.CanSubset;
            MustRestrict = fontSubSet.MustRestrict;
            ShouldObfuscate = fontSubSet.ShouldObfuscate;
            Bold = fontSubSet.IsBold;
            Italic = fontSubSet.IsItalic;
        }
        public EmbeddedFont(Font font)
        {
            _fontName = font.Name;
            _charSet = font.GdiCharSet;

            C1FontSubSet fontSubSet = new C1FontSubSet(font);
            Bold = fontSubSet.IsBold;
            Italic = fontSubSet.IsItalic;
            CanEmbed = fontSubSet.CanEmbed;
            MustObfuscate = fontSubSet.MustObfuscate;
            CanSubset = fontSubSet.CanSubset;
            MustRestrict = fontSubSet.MustRestrict;
            ShouldObfuscate = fontSubSet.ShouldObfuscate;
        }

        /// <summary>
        /// Returns the stored bytes when present; otherwise builds a fresh subset on every call, so
        /// repeated calls repeat the work.
        /// </summary>
        internal byte[] GetFontData()
        {
            byte[] result;

            if (_fontData == null || _fontData.Length <= 0)
            {
                C1FontSubSet fontSubSet = CreateC1FontSubSet();
                if (_codeRanges.Count <= 0)
                {
                    fontSubSet.AddCodeRange(new C1FontSubSet.CodeRange(0, 0xffff));
                }
                else
                {
                    foreach (C1FontSubSet.CodeRange range in _codeRanges)
                    {
                        fontSubSet.AddCodeRange(range);
                    }
                }
                result = fontSubSet.OutputBuffer;
                fontSubSet = null;
            }
            else
            {
                result = _fontData;
            }
            return result;
        }
        /// <summary>
        /// Writing this property during serialization calls GetFontData, so a font with no loaded
        /// bytes is subset at save time; reading decodes straight into _fontData without any
        /// install.
        /// </summary>
        [XmlElement("FontData")]
        [C1C1dOnlySerializable]
        private string SerializeFontData
        {
            get
            {
                return System.Convert.ToBase64String(GetFontData());
            }
            set
            {
                _fontData = System.Convert.FromBase64String(value);
            }
        }
        [C1OpenXmlSerialization(true, "embeddedfonts")]
        [C1OpenXmlOnlySerializable]
        private EmbeddedFontData OpenXmlFontData
        {
            get { return new EmbeddedFontData(GetFontData()); }
            set { _fontData = value.Data; }
        }

        /// <summary>
        /// Builds a temporary GDI font from name, charset and style: a negative lfHeight asks for a
        /// character height of 19 logical units, and weights 700 and 400 are the GDI bold and
        /// normal values. The handle is deleted as soon as the C1FontSubSet constructor returns, so
        /// that object cannot use it later.
        /// </summary>
        private C1FontSubSet CreateC1FontSubSet()
        {
            C1.Util.Win.Win32.LOGFONT logFont = new C1.Util.Win.Win32.LOGFONT();
            logFont.lfCharSet = _charSet;
            logFont.lfFaceName = _fontName;
            logFont.lfHeight = -19;
            logFont.lfWeight = Bold ? 700 : 400;
            logFont.lfItalic = Italic ? (byte)1 : (byte)0;
            IntPtr hFont = C1.Util.Win.Win32.CreateFontIndirect(logFont);
            try
            {
                return new C1FontSubSet(hFont);
            }
            finally
            {
                C1.Util.Win.Win32.DeleteObject(hFont);
            }
        }

        private void Error(string function, int errorCode)
        {
            throw new Exception(string.Format("{0} fails, error code: [{1}].", function, errorCode));
        }
        /// <summary>
        /// Merges ranges that overlap or touch, comparing each survivor with every later one.
        /// Example: [10,20] and [21,30] satisfy 10 &lt;= 31 and 21 &lt;= 21, so the first becomes
        /// [10,30] and the second is removed; [10,20] and [22,30] stay apart.
        /// </summary>
        private void PackCodeRanges()
        {
            int index = 0;
            while (index < _codeRanges.Count)
            {
                C1FontSubSet.CodeRange range = (C1FontSubSet.CodeRange)_codeRanges[index];
                // The inner loop advances x only when nothing was removed, because RemoveAt shifts
                // the next element into slot x.
                int x = index + 1;
                while (x < _codeRanges.Count)
                {
                    C1FontSubSet.CodeRange checkRange = (C1FontSubSet.CodeRange)_codeRanges[x];
                    if (range.First <= (checkRange.Last + 1) &&
                        checkRange.First <= (range.Last + 1))
                    {
                        // CodeRange must be a reference type for this to compile on a cast local,
                        // so the edits change the element still held in _codeRanges.
                        range.First = Math.Min(range.First, checkRange.First);
                        range.Last = Math.Max(range.Last, checkRange.Last);
                        _codeRanges.RemoveAt(x);
                    }
                    else
                    {
                        ++x;
                    }
                }
                ++index;
            }
        }
        /// <summary>
        /// Adds one code by widening the first range it touches by one at either end, else
        /// appending a single-code range; merging of ranges that now meet is left to
        /// PackCodeRanges.
        /// </summary>
        private void AddGlyph(ushort code)
        {
            //try to combine add new ranges from beginning for all ranges
            foreach (C1FontSubSet.CodeRange range in _codeRanges)
            {
                if (range.First <= code && range.Last >= code)
                {
                    //glyph already exists in range, leave
                    return;
                }
                else
                {
                    if (code == range.First - 1)
                    {
                        range.First = code;
                        return;
                    }
                    else if (code == range.Last + 1)
                    {
                        range.Last = code;
                        return;
                    }
                }
            }
            _codeRanges.Add(new C1FontSubSet.CodeRange(code, code));
        }
        private void AddGlyphRange(ushort first, ushort last)
        {
            _codeRanges.Add(new C1FontSubSet.CodeRange(first, last));
        }
        /// <summary>
        /// Sorted, duplicate-free list of ushort codes: each constructor uses the binary search in
        /// FastList to find the insertion point and skips values already present.
        /// </summary>
        private class UshortList : Util.FastList
        {
            public UshortList(string s)
            {
                for (int i = 0; i < s.Length; ++i)
                {
                    ushort c = s[i];
                    int index;

                    if (!FindObjectIndex(c, out index))
                    {
                        InnerList.Insert(index, c);
                    }
                }
            }
            public UshortList(ushort[] s)
            {
                for (int i = 0; i < s.Length; ++i)
                {
                    int index;

                    if (!FindObjectIndex(s[i], out index))
                    {
                        InnerList.Insert(index, s[i]);
                    }
                }
            }
            public UshortList(UnicodeRangeEnum[] s)
            {
                for (int i = 0; i < s.Length; ++i)
                {
                    // The enum value is stored as a ushort so ranges share the same sorted,
                    // distinct storage as character codes.
                    ushort c = (ushort)s[i];
                    int index;

                    if (!FindObjectIndex(c, out index))
                    {
                        InnerList.Insert(index, c);
                    }
                }
            }
            public ushort this[int index]
            {
                get
                {
                    return (ushort)InnerList[index];
                }
            }
            public int Count
            {
                get { return InnerList.Count; }
            }
        }
        /// <summary>
        /// One GDI registration of a font name; RefCount counts EmbeddedFont instances holding a
        /// share, and FontData is kept to compare against later installs of the same name.
        /// </summary>
        private class GdiPrivateFont : IDisposable
        {
            public string FontName;
            public IntPtr FontHandle; //for win98
            public string FontFileName; //for win9x and win98
            public int RefCount;
            public byte[] FontData;

            public void Dispose()
            {
                if (FontHandle != IntPtr.Zero)
                {
                    C1.Util.Win.Win32.RemoveFontMemResourceEx(FontHandle);
                    FontHandle = IntPtr.Zero;
                }
                if (FontFileName != null)
                {
                    C1.Util.Win.Win32.RemoveFontResource(FontFileName);
                    // The temporary file can only be deleted after RemoveFontResource releases it.
                    System.IO.File.Delete(FontFileName); //don't catch exceptions because we need to known which file locked 
                    FontFileName = null;
                }
                FontName = null;
            }
        }

        /// <summary>
        /// Name-keyed, reference-counted registry of fonts added to GDI; both entry points lock the
        /// collection, and lookup by name is a linear scan.
        /// </summary>
        private class GdiPrivateFontCollection : CollectionBase
        {
            private int IndexOf(string fontName)
            {
                int i = 0;

                for (i = 0; i < Count; ++i)
                {
                    if (this[i].FontName == fontName) //Avoid GetName calls
                    {
                        break;
                    }
                }
                if (i >= Count)
                {
                    i = -1;
                }
                return i;
            }

            public GdiPrivateFont InstallFont(EmbeddedFont embeddedFont)
            {
                lock (this)
                {
                    // An entry for this name already exists only when another instance has
                    // installed it.
                    GdiPrivateFont result = this[embeddedFont.FontName];
                    if (result == null)
                    {
                        //check system font collection
                        using (System.Drawing.Text.InstalledFontCollection fontCollection = new System.Drawing.Text.InstalledFontCollection())
                        {
                            // A family with the same name already installed on the system wins:
                            // nothing is registered, null is returned, and _installed stays false.
                            foreach (FontFamily ff in fontCollection.Families)
                            {
                                if (ff.Name == embeddedFont.FontName)
                                {
                                    return null;
                                }
                            }
                        }

                        IntPtr hFont = IntPtr.Zero;
                        string fontFileName = null;

                        // PlatformID values below 2 are the Win32s and Win32Windows platforms,
                        // which get a temporary file and AddFontResource; later platforms register
                        // the bytes from memory instead.
                        if ((int)System.Environment.OSVersion.Platform < 2)  // less than PlatformID.Win32NT
                        {
                            //windows 9x/windows98
                            fontFileName = System.IO.Path.GetTempFileName();
                            using (System.IO.FileStream fileStream = new System.IO.FileStream(fontFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                            {
                                fileStream.Write(embeddedFont._fontData, 0, embeddedFont._fontData.Length);
                            }
                            C1.Util.Win.Win32.AddFontResource(fontFileName);
                        }
                        else
                        {
                            int i = 0;

                            unsafe
                            {
                                // The byte array is pinned only for the call; the out count
                                // receives the number of fonts GDI added.
                                fixed (byte* numRef = embeddedFont._fontData)
                                {
                                    hFont = C1.Util.Win.Win32.AddFontMemResourceEx((IntPtr)numRef, embeddedFont._fontData.Length, IntPtr.Zero, ref i);
                                }
                            }

                            if (hFont == IntPtr.Zero)
                            {
                                throw new Exception("AddFontMemResourceEx fails.");
                            }
                        }
                        result = new GdiPrivateFont();
                        result.FontData = embeddedFont._fontData;
                        result.FontName = embeddedFont.FontName;
                        result.FontHandle = hFont;
                        result.FontFileName = fontFileName;
                        result.RefCount = 1;
                        embeddedFont._installed = true;
                        InnerList.Add(result);
                    }
                    else
                    {
                        // A second instance with the same name takes a share only when its bytes
                        // match byte for byte, checked length first.
                        if (result.FontData.Length == embeddedFont._fontData.Length)
                        {
                            int i = 0;
                            while (i < result.FontData.Length && result.FontData[i] == embeddedFont._fontData[i])
                            {
                                ++i;
                            }
                            if (i >= result.FontData.Length)
                            {
                                ++result.RefCount;
                                embeddedFont._installed = true;
                                return result;
                            }
                        }
                        // Bytes differ: the user is warned and the existing entry is returned
                        // without taking a share, so this instance's _installed stays false and
                        // its Dispose leaves the entry alone.
                        WarningForm.ShowWarning(
                            string.Format(Strings.EmbeddedFont.Errors.DuplicateFontNameWarning, embeddedFont.FontName),
                            "Software\\VelteNor\\C1PrintDocument\\DisableDuplicateFontWarning");
                    }
                    return result;
                }
            }

            /// <summary>
            /// Gives back this instance's share; the last one disposes the entry, removing the GDI
            /// resource and any temporary file, and drops it from the list.
            /// </summary>
            public void UninstallFont(EmbeddedFont embeddedFont)
            {
                lock (this)
                {
                    GdiPrivateFont gdiPrivateFont = this[embeddedFont.FontName];
                    if (gdiPrivateFont == null)
                    {
                        return;
                    }
                    if (!embeddedFont._installed)
                    {
                        return;
                    }
                    embeddedFont._installed = false;
                    --gdiPrivateFont.RefCount;
                    if (gdiPrivateFont.RefCount == 0)
                    {
                        gdiPrivateFont.Dispose();
                        InnerList.Remove(gdiPrivateFont);
                    }
                }
            }

            public GdiPrivateFont this[int index]
            {
                get
                {
                    return (GdiPrivateFont)InnerList[index];
                }
            }
            /// <summary>
            /// Returns null when the name is not registered, which InstallFont and UninstallFont
            /// both rely on.
            /// </summary>
            public GdiPrivateFont this[string fontName]
            {
                get
                {
                    int i = IndexOf(fontName);

                    if (i != -1)
                    {
                        return this[i];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        ~EmbeddedFont()
        {
            Dispose();
        }
        /// <summary>
        /// Decrements the shared GDI install and frees this instance's own GDI+ private collection.
        /// This can run more than once, for example explicitly and then as a finalizer; only an
        /// instance that holds the install gives up its share, and only once.
        /// </summary>
        public void Dispose()
        {
            //ReferenceCount - when no one use this font class member - uninstall it
            s_GdiFontCollection.UninstallFont(this);
            // This GDI+ collection belongs to the instance alone, unlike the shared GDI
            // registration released above.
            if (_gdipFontCollection != IntPtr.Zero)
            {
                C1.Util.Win.Win32.Gdip.GdipDeletePrivateFontCollection(out _gdipFontCollection);
                _gdipFontCollection = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Without loaded bytes the family is looked up by name among fonts Windows already knows.
        /// With bytes, the private collection is created and filled once, and every call clones the
        /// first family in it into a new FontFamily.
        /// </summary>
        public FontFamily GetFontFamily()
        {
            string familyName = _fontName;

            if (_fontData == null || _fontData.Length <= 0)
            {
                return new FontFamily(familyName);
            }

            int retval;
            if (_gdipFontCollection == IntPtr.Zero)
            {
                retval = C1.Util.Win.Win32.Gdip.GdipNewPrivateFontCollection(out _gdipFontCollection);
                if (retval != 0)
                {
                    // Error always throws, so a failing GDI+ call ends the method here.
                    Error("GdipNewPrivateFontCollection", retval);
                }
                unsafe
                {
                    fixed (byte* ptr = _fontData)
                    {
                        retval = C1.Util.Win.Win32.Gdip.GdipPrivateAddMemoryFont(
                            new HandleRef(this, _gdipFontCollection),
                            new HandleRef(null, (IntPtr)(void*)ptr), _fontData.Length);
                        if (retval != 0)
                        {
                            Error("GdipPrivateAddMemoryFont", retval);
                        }
                    }
                }
            }
            int cxam;
            retval = C1.Util.Win.Win32.Gdip.GdipGetFontCollectionFamilyCount(new HandleRef(this, _gdipFontCollection), out cxam);
            if (retval != 0)
            {
                Error("GdipGetFontCollectionFamilyCount", retval);
            }
            // The count call sizes the array, and the list call fills it and reports how many
            // entries it wrote.
            IntPtr[] aiam = new IntPtr[cxam];
            retval = C1.Util.Win.Win32.Gdip.GdipGetFontCollectionFamilyList(new HandleRef(this, _gdipFontCollection), cxam, aiam, out cxam);
            if (retval != 0)
            {
                Error("GdipGetFontCollectionFamilyList", retval);
            }
            IntPtr fntfmly;
            retval = C1.Util.Win.Win32.Gdip.GdipCloneFontFamily(new HandleRef(null, aiam[0]), out fntfmly);
            if (retval != 0)
            {
                Error("GdipCloneFontFamily", retval);
            }
            return (FontFamily)s_FontFamilyConstructorInfo.Invoke(new object[] { fntfmly });
        }

        public bool Initialized
        {
            get { return _gdipFontCollection != IntPtr.Zero; }
        }

        public string FontName
        {
            get
            {
                if (_fontName != null)
                {
                    return _fontName;
                }
                return string.Empty;
            }
        }
        public byte CharSet
        {
            get { return _charSet; }
        }
        public bool Bold
        {
            get { return Utils.GetFlag(_flags, c_flgBold); }
            internal set { Utils.SetFlag(ref _flags, c_flgBold, value); }
        }
        public bool Italic
        {
            get { return Utils.GetFlag(_flags, c_flgItalic); }
            internal set { Utils.SetFlag(ref _flags, c_flgItalic, value); }
        }
        public bool CanEmbed
        {
            get { return Utils.GetFlag(_flags, c_flgCanEmbed); }
            private set { Utils.SetFlag(ref _flags, c_flgCanEmbed, value); }
        }
        public bool MustObfuscate
        {
            get { return Utils.GetFlag(_flags, c_flgMustObfuscate); }
            private set { Utils.SetFlag(ref _flags, c_flgMustObfuscate, value); }
        }
        public bool CanSubset
        {
            get { return Utils.GetFlag(_flags, c_flgCanSubset); }
            private set { Utils.SetFlag(ref _flags, c_flgCanSubset, value); }
        }
        public bool MustRestrict
        {
            get { return Utils.GetFlag(_flags, c_flgMustRestrict); }
            private set { Utils.SetFlag(ref _flags, c_flgMustRestrict, value); }
        }
        public bool ShouldObfuscate
        {
            get { return Utils.GetFlag(_flags, c_flgShouldObfuscate); }
            private set { Utils.SetFlag(ref _flags, c_flgShouldObfuscate, value); }
        }

        /// <summary>
        /// Deserialization hook: once _fontData has been read, the font is registered with GDI so
        /// it can be drawn by name.
        /// </summary>
        void IC1SerializableObject.SetParent(object parent)
        { }
        void IC1SerializableObject.AfterDeserialization()
        {
            s_GdiFontCollection.InstallFont(this);
        }

        /// <summary>
        /// Collects the distinct characters of text in sorted order. With includeUnicodeRanges,
        /// each character is replaced by the full Unicode block containing it, each block once; for
        /// example "ab" gives one distinct range number and adds that block once. Otherwise each
        /// code is added singly. Ranges are merged at the end.
        /// </summary>
        public void AddGlyphs(string text, bool includeUnicodeRanges)
        {
            UshortList intList = new UshortList(text);

            if (includeUnicodeRanges)
            {
                // Characters outside every table entry are counted as Latin1Supplement by
                // GetUnicodeRangeForGlyph.
                UnicodeRangeEnum[] ranges = new UnicodeRangeEnum[intList.Count];

                for (int i = 0; i < ranges.Length; ++i)
                {
                    ranges[i] = GetUnicodeRangeForGlyph(intList[i]);
                }
                intList = new UshortList(ranges);

                for (int i = 0; i < intList.Count; ++i)
                {
                    UnicodeRange range = UnicodeRange.GetRangeByNumber((byte)intList[i]);
                    AddGlyphRange(range.First, range.Last);
                }
            }
            else
            {
                for (int i = 0; i < intList.Count; ++i)
                {
                    AddGlyph(intList[i]);
                }
            }
            PackCodeRanges();
        }
        public void AddGlyphs(string text)
        {
            AddGlyphs(text, false);
        }
        /// <summary>
        /// Both ends are inclusive and must lie in 0 to 0xFFFF with first &lt;= last, so (0x41,
        /// 0x5A) is accepted while (0x5A, 0x41) or (-1, 10) throws ArgumentException.
        /// </summary>
        public void AddGlyphs(int first, int last)
        {
            if (first < 0 || first > 0xffff || last < 0 || last > 0xffff || first > last)
            {
                throw new ArgumentException();
            }
            AddGlyphRange((ushort)first, (ushort)last);
            PackCodeRanges();
        }
        public void AddGlyphs(UnicodeRangeEnum unicodeRange)
        {
            UnicodeRange range = UnicodeRange.GetRangeByNumber((byte)unicodeRange);
            AddGlyphRange(range.First, range.Last);
            PackCodeRanges();
        }
        /// <summary>
        /// Scans the static range table in order and returns the first block whose bounds contain
        /// the code.
        /// </summary>
        private UnicodeRangeEnum GetUnicodeRangeForGlyph(ushort glyphCode)
        {
            foreach (UnicodeRange range in UnicodeRange.s_table)
            {
                if (glyphCode >= range.First && glyphCode <= range.Last)
                {
                    return (UnicodeRangeEnum)range.Number;
                }
            }
            return UnicodeRangeEnum.Latin1Supplement;
        }
    }

    /// <summary>
    /// Carries the font bytes for the Open XML serialization path, where they are stored as a
    /// separate embedded part.
    /// </summary>
    internal class EmbeddedFontData
    {
        public byte[] Data;

        public EmbeddedFontData(byte[] data)
        {
            Data = data;
        }
    }
}
