/*
 * CellStyle holds one cell format in two forms: readable properties (font, colours, alignment,
 * format code, borders) and packed fields in the order that WriteTo emits an ExtendedFormat
 * record. The BiffReader and raw-value constructors fill the packed fields, then DecodeRecord
 * unpacks them, resolving font and format code through the workbook's FormatRecords and
 * FormatCodes. Before WriteTo, RegisterIn finds or adds the matching font and format entries in
 * the workbook and repacks the alignment and colour bits. Border properties read and write
 * borderData and colorData directly. Static helpers convert between .NET format strings and
 * spreadsheet format codes, ignoring quoted text, and map colours to and from palette indexes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

internal class CellStyle : ICloneable
{
    /// <summary>
    /// Builds an empty style for a workbook. It throws when book is null. The defaults are locked,
    /// transparent colours and unset alignments, so RegisterIn leaves those groups out. The
    /// alignment setters also clear the Diagonal attribute bit.
    /// </summary>
    public CellStyle(Workbook book)
    {
        if (book == null)
        {
            string message = "Invalid parameter in XLStyle ctor ('book' must be non-null).";
            throw new ArgumentException(ResourceLocalizer.GetLocalizedText(message));
        }
        this.book = book;
        this.IsLocked = true;
        this.BackgroundColor = Color.Transparent;
        this.PatternColor = Color.Transparent;
        this.VerticalAlignment = LineStyle.Unknown;
        this.HorizontalAlignment = ResizeMode.Unset;
    }

    /// <summary>
    /// Reads the packed fields in the same order WriteTo writes them, so both must change together.
    /// DecodeRecord then needs a non-null book, because it indexes the workbook's tables.
    /// </summary>
    internal CellStyle(Workbook book, BiffReader reader)
    {
        this.book = book;
        this.fontIndex = reader.o();
        this.formatIndex = reader.o();
        this.flags = reader.o();
        this.alignmentFlags = reader.k();
        this.rotation = reader.k();
        this.indent = reader.k();
        this.attributeFlags = reader.k();
        this.borderData = reader.d();
        this.colorData = reader.d();
        this.colorIndexes = reader.o();
        this.DecodeRecord();
    }

    /// <summary>
    /// Arguments are truncated by the short and byte casts. alignmentFlags 32 puts 2 in bits 4-5.
    /// In colorIndexes 0x20C0, bits 0-6 hold 64 and bits 7-13 hold 65, which ColorFromIndex reads
    /// back as SystemColors.WindowFrame and SystemColors.Window.
    /// </summary>
    internal CellStyle(Workbook book, int fontIndex, int formatIndex, int flags, int attributeFlags)
    {
        this.book = book;
        this.fontIndex = (short)fontIndex;
        this.formatIndex = (short)formatIndex;
        this.flags = (short)flags;
        this.alignmentFlags = 32;
        this.rotation = 0;
        this.indent = 0;
        this.attributeFlags = (byte)attributeFlags;
        this.borderData = 0;
        this.colorData = 0;
        this.colorIndexes = 0x20C0;
        this.DecodeRecord();
    }

    /// <summary>
    /// Bit 2 (value 4) of flags. DecodeRecord uses it to decide whether to invert attributeFlags.
    /// </summary>
    internal bool IsHidden
    {
        get
        {
            return ((this.flags & 4) != 0);
        }
    }

    /// <summary>
    /// Clearing ANDs with the complement of the flag's low byte, so only the named bits change and
    /// the result stays within a byte.
    /// </summary>
    internal void SetAttribute(BorderFlags flag, bool value)
    {
        if (value)
        {
            this.attributeFlags = (byte)(this.attributeFlags | (byte)flag);
        }
        else
        {
            this.attributeFlags = (byte)(this.attributeFlags & (byte)(~((byte)flag & 0xff)));
        }
    }

    internal bool HasAttribute(BorderFlags flag)
    {
        return ((this.attributeFlags & (byte)flag) != 0);
    }

    /// <summary>
    /// Writes fields in the order the BiffReader constructor reads them. The stored rotation goes
    /// out as 0 whenever horizontal alignment is Four or Six, while the field itself keeps its
    /// value.
    /// </summary>
    internal void WriteTo(RecordWriter writer)
    {
        writer.a(ExcelRecordType.ExtendedFormat);
        writer.a(this.fontIndex);
        writer.a(this.formatIndex);
        writer.a(this.flags);
        writer.a(this.alignmentFlags);
        writer.a((this.HorizontalAlignment == ResizeMode.Four || this.HorizontalAlignment == ResizeMode.Six) ? ((byte)0) : this.rotation);
        writer.a(this.indent);
        writer.a(this.attributeFlags);
        writer.a(this.borderData);
        writer.a(this.colorData);
        writer.a(this.colorIndexes);
        writer.a();
    }

    /// <summary>
    /// Unpacks colorIndexes (bits 0-6 background, 7-13 pattern) and alignmentFlags (bits 0-2
    /// horizontal, bit 3 wrap, bits 4-5 vertical). It then resolves the font and format code from
    /// the workbook tables. Afterwards it blanks every property group whose attribute bit is off,
    /// so RegisterIn later treats that group as unset.
    /// </summary>
    private void DecodeRecord()
    {
        this.backColor = ColorFromIndex(this.colorIndexes & 0x7f);
        this.patternColor = ColorFromIndex((this.colorIndexes & 0x3f80) >> 7);
        this.horizontalAlignment = (ResizeMode)(this.alignmentFlags & 7);
        this.verticalAlignment = (LineStyle)((this.alignmentFlags & 0x30) >> 4);
        this.wrapText = (this.alignmentFlags & 8) != 0;
        // The 'as' cast leaves font and fontColor untouched when the entry is not a FontEntry.
        FontEntry entry = this.book.FormatRecords[this.fontIndex] as FontEntry;
        if (entry != null)
        {
            this.font = entry.a();
            this.fontColor = ColorFromIndex(entry.b());
        }
        // A non-string entry leaves formatCode null, and FormatCode then reports an empty string.
        this.formatCode = this.book.FormatCodes[this.formatIndex] as string;
        // A code counts as a date when it has no '0' or '#' outside quotes but at least one date
        // or time letter outside them. "yyyy-mm-dd" gives true; "0.00" and "\"d\"0" give false.
        this.isDateFormat = (IndexOfOutsideQuotes(this.FormatCode, CellStyle.numberChars) < 0) && (IndexOfOutsideQuotes(this.FormatCode, CellStyle.dateTimeChars) > -1);
        if (this.IsHidden || (this.attributeFlags == 0))
        {
            this.attributeFlags = (byte)(~this.attributeFlags & 0xff);
        }
        this.attributeFlags = (byte)(this.attributeFlags & 0xfc);
        // The background is kept only with the Empty attribute and a fill pattern. BackgroundColor
        // set to Transparent also writes FillPattern None into colorData.
        if (!this.HasAttribute(BorderFlags.Empty) || (this.FillPattern == FillKind.None))
        {
            this.BackgroundColor = Color.Transparent;
            this.PatternColor = Color.Transparent;
        }
        if (!this.HasAttribute(BorderFlags.Bottom))
        {
            this.Font = null;
            this.FontColor = Color.Transparent;
        }
        // Going through the alignment setters clears the Diagonal bit again, which stays
        // consistent with the check.
        if (!this.HasAttribute(BorderFlags.Diagonal))
        {
            this.HorizontalAlignment = ResizeMode.Unset;
            this.VerticalAlignment = LineStyle.Unknown;
        }
    }

    /// <summary>
    /// Turns on all attribute bits through AllSides, then recomputes each group: format code, font,
    /// alignment, fill colours, and black defaults for borders without a colour. It changes the
    /// workbook's tables, so it must run before WriteTo.
    /// </summary>
    internal void RegisterIn(Workbook book)
    {
        this.SetAttribute(BorderFlags.AllSides, true);
        this.formatIndex = -1;
        this.SetAttribute(BorderFlags.Top, false);

        if ((this.FormatCode != null) && (this.FormatCode.Length > 0))
        {
            this.SetAttribute(BorderFlags.Top, true);
            string code = this.FormatCode;
            short maxIndex = 0;
            // Scans every key to find the highest index. Existing codes are compared only from
            // index 176 upward, unless the UI culture name equals "en-us" ignoring case, in which
            // case every code is compared.
            foreach (short index in book.FormatCodes.Keys)
            {
                maxIndex = (short)Math.Max((int)index, (int)maxIndex);
                if (index >= 176 || string.Equals(CultureInfo.CurrentUICulture.Name, "en-us", StringComparison.OrdinalIgnoreCase))
                {
                    string existing = (string)book.FormatCodes[index];
                    if (existing.Equals(code))
                    {
                        this.formatIndex = index;
                        break;
                    }
                }
            }
            if (this.formatIndex < 0)
            {
                // A new code gets the larger of 176 and one past the highest key. Keys up to 49
                // give 176; keys up to 180 give 181.
                int newIndex = Math.Max(176, (int)(maxIndex + 1));
                this.formatIndex = (short)newIndex;
                book.FormatCodes[this.formatIndex] = code;
            }
        }
        // With no format code, index 0 is used.
        if (this.formatIndex < 0)
        {
            this.formatIndex = 0;
        }

        this.fontIndex = -1;
        this.SetAttribute(BorderFlags.Bottom, false);

        // The FontColor getter turns an unassigned (Empty) colour into WindowText, so a style
        // built by the public constructor also takes this branch unless its colour was set to a
        // transparent value.
        if ((this.Font != null) || (this.FontColor != Color.Transparent))
        {
            this.SetAttribute(BorderFlags.Bottom, true);
            Font styleFont = this.Font;
            Color color = this.FontColor;
            if (styleFont == null)
            {
                styleFont = book.CurrentFont;
            }
            if (color == Color.Transparent)
            {
                // When no font colour is set, WindowText is used.
                color = SystemColors.WindowText;
            }
            // WindowText maps to 32767, so it matches only font entries that store that same
            // index.
            int colorIndex = CellStyle.IndexFromColor(color);
            short fontPosition = 0;
            // Linear search for an entry with an equal Font and the same colour index. Each entry
            // is hard-cast to FontEntry.
            while (fontPosition < book.FormatRecords.Count)
            {
                FontEntry entry = (FontEntry)book.FormatRecords[fontPosition];
                if (entry.a().Equals(styleFont) && (entry.b() == colorIndex))
                {
                    this.fontIndex = fontPosition;
                    break;
                }
                fontPosition++;
            }
            if (this.fontIndex < 0)
            {
                // The appended entry's position becomes the index, which is Count - 1 after the
                // Add.
                FontEntry newEntry = new FontEntry(styleFont, color);
                book.FormatRecords.Add(newEntry);
                this.fontIndex = (short)(book.FormatRecords.Count - 1);
            }
        }

        // No font or colour set, so index 0 is used.
        if (this.fontIndex < 0)
        {
            this.fontIndex = 0;
        }

        // 0x20 is the same default the raw-value constructor uses. It is replaced only when an
        // alignment is set or WrapText is true. Setting WrapText to false alone keeps the default.
        this.alignmentFlags = 0x20;
        this.SetAttribute(BorderFlags.Diagonal, false);

        if (this.HorizontalAlignment != ResizeMode.Unset || this.VerticalAlignment != LineStyle.Unknown || this.WrapText)
        {
            this.SetAttribute(BorderFlags.Diagonal, true);
            this.alignmentFlags = (byte)(this.WrapText ? 8 : 0);
            // An unset horizontal value falls back to Zero, and an unknown vertical one falls back
            // to Two. They are masked into bits 0-2 and 4-5 beside the wrap bit 3.
            ResizeMode horizontal = (this.HorizontalAlignment != ResizeMode.Unset ? this.HorizontalAlignment : ResizeMode.Zero);
            this.alignmentFlags = (byte)(this.alignmentFlags | ((byte)horizontal & 7));
            LineStyle vertical = (this.VerticalAlignment != LineStyle.Unknown ? this.VerticalAlignment : LineStyle.Two);
            this.alignmentFlags = (byte)(this.alignmentFlags | (((byte)((byte)vertical << 4))) & 0x30);
        }
        // Resets to the constructor default, whose two fields decode to 64 and 65. With a
        // background set, its index goes in bits 0-6 and the pattern index in bits 7-13. A
        // transparent pattern colour gives 65, and 65 << 7 is 0x2080.
        this.colorIndexes = 0x20C0;
        this.SetAttribute(BorderFlags.Empty, false);
        if (this.BackgroundColor != Color.Transparent)
        {
            this.SetAttribute(BorderFlags.Empty, true);
            int backIndex = CellStyle.IndexFromColor(this.BackgroundColor);
            int patternIndex = CellStyle.IndexFromColor(this.PatternColor);
            this.colorIndexes = (short)(backIndex & 0x7f | patternIndex << 7 & 0x3f80);
        }

        // A side with a style but colour index 0 reads back as transparent, so it gets black. The
        // diagonal gets black only when both its direction and its style are non-zero.
        if ((byte)this.TopBorderStyle != 0 && CellStyle.IsTransparent(this.TopBorderColor))
        {
            this.TopBorderColor = Color.Black;
        }
        if ((byte)this.BottomBorderStyle != 0 && CellStyle.IsTransparent(this.BottomBorderColor))
        {
            this.BottomBorderColor = Color.Black;
        }
        if ((byte)this.LeftBorderStyle != 0 && CellStyle.IsTransparent(this.LeftBorderColor))
        {
            this.LeftBorderColor = Color.Black;
        }
        if ((byte)this.RightBorderStyle != 0 && CellStyle.IsTransparent(this.RightBorderColor))
        {
            this.RightBorderColor = Color.Black;
        }
        if ((byte)this.DiagonalDirection != 0 && (byte)this.DiagonalStyle != 0 && CellStyle.IsTransparent(this.DiagonalColor))
        {
            this.DiagonalColor = Color.Black;
        }
    }

    /// <summary>
    /// MemberwiseClone copies the packed fields and decoded values. The Font reference and the
    /// workbook are shared with the original.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }

    public Font Font
    {
        get
        {
            return this.font;
        }
        set
        {
            this.font = value;
        }
    }

    /// <summary>
    /// The getter shows an unassigned colour as WindowText. The setter stores any zero-alpha
    /// colour, Color.Empty included, as Color.Transparent.
    /// </summary>
    public Color FontColor
    {
        get
        {
            if (this.fontColor == Color.Empty)
            {
                return SystemColors.WindowText;
            }
            return this.fontColor;
        }
        set
        {
            this.fontColor = CellStyle.IsTransparent(value) ? Color.Transparent : value;
        }
    }

    /// <summary>
    /// Also drives FillPattern: transparent or SystemColors.Window gives None, and any other colour
    /// gives Solid. Assigning a background therefore rewrites the top bits of colorData.
    /// </summary>
    public Color BackgroundColor
    {
        get
        {
            return this.backColor;
        }
        set
        {
            if (CellStyle.IsTransparent(value) || value == SystemColors.Window)
            {
                this.backColor = Color.Transparent;
                this.FillPattern = FillKind.None;
            }
            else
            {
                this.backColor = value;
                this.FillPattern = FillKind.Solid;
            }
        }
    }

    /// <summary>
    /// The pattern lives in bits 26-31 of colorData. The setter keeps the low 26 bits and ORs in
    /// the value shifted by 26, so a pattern value of 1 becomes 0x04000000.
    /// </summary>
    public FillKind FillPattern
    {
        get
        {
            return ((FillKind)(this.colorData >> 0x1a));
        }
        set
        {
            long bits = ((long)this.colorData) & 0x3ffffffL;
            this.colorData = (int)(bits | ((int)value << 0x1a));
        }
    }

    public Color PatternColor
    {
        get
        {
            return this.patternColor;
        }
        set
        {
            this.patternColor = CellStyle.IsTransparent(value) ? Color.Transparent : value;
        }
    }

    /// <summary>
    /// A null code reads as empty. The setter recomputes isDateFormat through this getter, so null
    /// gives false.
    /// </summary>
    public string FormatCode
    {
        get
        {
            if (this.formatCode == null)
            {
                return string.Empty;
            }
            return this.formatCode;
        }
        set
        {
            this.formatCode = value;
            this.isDateFormat = (IndexOfOutsideQuotes(this.FormatCode, CellStyle.numberChars) < 0) && (IndexOfOutsideQuotes(this.FormatCode, CellStyle.dateTimeChars) > -1);
        }
    }

    /// <summary>
    /// The Diagonal bit follows only the latest alignment assignment. Setting Unset clears it even
    /// if vertical alignment is set; RegisterIn later recomputes it from all alignment values.
    /// </summary>
    public ResizeMode HorizontalAlignment
    {
        get
        {
            return this.horizontalAlignment;
        }
        set
        {
            this.horizontalAlignment = value;
            this.SetAttribute(BorderFlags.Diagonal, value != ResizeMode.Unset);
        }
    }

    public LineStyle VerticalAlignment
    {
        get
        {
            return this.verticalAlignment;
        }
        set
        {
            this.verticalAlignment = value;
            this.SetAttribute(BorderFlags.Diagonal, value != LineStyle.Unknown);
        }
    }

    /// <summary>
    /// Either value sets the Diagonal bit, so assigning false still marks alignment as present
    /// until RegisterIn recomputes it.
    /// </summary>
    public bool WrapText
    {
        get
        {
            return this.wrapText;
        }
        set
        {
            this.wrapText = value;
            this.SetAttribute(BorderFlags.Diagonal, true);
        }
    }

    /// <summary>
    /// Accepts 0-180 or 255; any other value is stored as 0. For example, 200 and -5 become 0,
    /// while 255 is kept.
    /// </summary>
    public int Rotation
    {
        get
        {
            return this.rotation;
        }
        set
        {
            if ((value < 0) || ((value > 180) && (value != 0xff)))
            {
                value = 0;
            }
            this.rotation = (byte)value;
            this.SetAttribute(BorderFlags.Diagonal, true);
        }
    }

    /// <summary>
    /// Bit 0 of flags. Masking with -2 (every bit but 0) clears it before the new value is ORed in.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return ((this.flags & 1) != 0);
        }
        set
        {
            int bits = this.flags & -2;
            if (value)
            {
                bits |= 1;
            }
            this.flags = (short)bits;
        }
    }

    /// <summary>
    /// Each side setter reruns UpdateBorderFlag, so the Outline bit ends up reflecting all four
    /// styles.
    /// </summary>
    public void SetAllBorderStyles(BorderStyle style)
    {
        this.LeftBorderStyle = style;
        this.TopBorderStyle = style;
        this.RightBorderStyle = style;
        this.BottomBorderStyle = style;
    }

    public void SetAllBorderColors(Color color)
    {
        this.LeftBorderColor = color;
        this.TopBorderColor = color;
        this.RightBorderColor = color;
        this.BottomBorderColor = color;
    }

    /// <summary>
    /// borderData holds the left, right, top and bottom styles in 4-bit fields at bits 0, 4, 8 and
    /// 12, the left and right colours in 7-bit fields at bits 16 and 23, and the diagonal direction
    /// in bits 30-31.
    /// </summary>
    public BorderStyle LeftBorderStyle
    {
        get
        {
            return (BorderStyle)(((byte)(this.borderData & 15)));
        }
        set
        {
            this.borderData &= -16;
            this.borderData |= (byte)value;
            this.UpdateBorderFlag();
        }
    }

    public BorderStyle RightBorderStyle
    {
        get
        {
            return (BorderStyle)(((byte)((this.borderData & 240) >> 4)));
        }
        set
        {
            this.borderData &= unchecked((int)0xffffff0f);
            this.borderData |= ((byte)value << 4);
            this.UpdateBorderFlag();
        }
    }

    public BorderStyle TopBorderStyle
    {
        get
        {
            return (BorderStyle)(((byte)((this.borderData & 0xf00) >> 8)));
        }
        set
        {
            this.borderData &= unchecked((int)0xfffff0ff);
            this.borderData |= ((byte)value << 8);
            this.UpdateBorderFlag();
        }
    }

    public BorderStyle BottomBorderStyle
    {
        get
        {
            return (BorderStyle)(((byte)((this.borderData & 0xf000) >> 12)));
        }
        set
        {
            this.borderData &= unchecked((int)0xffff0fff);
            this.borderData |= ((byte)value << 12);
            this.UpdateBorderFlag();
        }
    }

    /// <summary>
    /// Outline is set when any of the four sides has a non-zero style. The diagonal style is not
    /// counted.
    /// </summary>
    private void UpdateBorderFlag()
    {
        bool hasBorder = true;
        if (((byte)this.LeftBorderStyle == 0) && ((byte)this.RightBorderStyle == 0) && ((byte)this.TopBorderStyle == 0) && ((byte)this.BottomBorderStyle == 0))
        {
            hasBorder = false;
        }
        this.SetAttribute(BorderFlags.Outline, hasBorder);
    }

    /// <summary>
    /// A transparent value leaves index 0, which reads back as Color.Transparent. The index is
    /// masked to 7 bits, so WindowText's 32767 becomes 127, which lies past the palette's last
    /// index and reads back as Color.Black.
    /// </summary>
    public Color LeftBorderColor
    {
        get
        {
            return CellStyle.ColorFromIndex((this.borderData & 0x7f0000) >> 16);
        }
        set
        {
            this.borderData &= unchecked((int)0xff80ffff);
            if (!CellStyle.IsTransparent(value))
            {
                this.borderData |= (CellStyle.IndexFromColor(value) & 0x7f) << 16;
            }
        }
    }

    public Color RightBorderColor
    {
        get
        {
            return CellStyle.ColorFromIndex((this.borderData & 0x3f800000) >> 0x17);
        }
        set
        {
            this.borderData &= unchecked((int)0xc07fffff);
            if (!CellStyle.IsTransparent(value))
            {
                this.borderData |= (CellStyle.IndexFromColor(value) & 0x7f) << 0x17;
            }
        }
    }

    /// <summary>
    /// colorData holds the top colour in bits 0-6, the bottom colour in bits 7-13, the diagonal
    /// colour in bits 14-20, the diagonal style in bits 21-24 and the fill pattern in bits 26-31.
    /// </summary>
    public Color TopBorderColor
    {
        get
        {
            return CellStyle.ColorFromIndex(this.colorData & 0x7f);
        }
        set
        {
            this.colorData &= unchecked((int)0xffffff80);
            if (!CellStyle.IsTransparent(value))
            {
                this.colorData |= (ushort)CellStyle.IndexFromColor(value) & 0x7f;
            }
        }
    }

    public Color BottomBorderColor
    {
        get
        {
            return CellStyle.ColorFromIndex((this.colorData & 0x3f80) >> 7);
        }
        set
        {
            this.colorData &= unchecked((int)0xffffc07f);
            if (!CellStyle.IsTransparent(value))
            {
                this.colorData |= (CellStyle.IndexFromColor(value) & 0x7f) << 7;
            }
        }
    }

    /// <summary>
    /// The long mask keeps the shifted result between 0 and 3, even though bit 31 makes the int
    /// negative.
    /// </summary>
    public HorizontalAlign DiagonalDirection
    {
        get
        {
            return (HorizontalAlign)(((byte)((this.borderData & 0xC0000000L) >> 30)));
        }
        set
        {
            this.borderData &= 0x3fffffff;
            this.borderData |= ((byte)value << 30);
        }
    }

    public BorderStyle DiagonalStyle
    {
        get
        {
            return (BorderStyle)(((byte)((this.colorData & 0x1e00000) >> 0x15)));
        }
        set
        {
            this.colorData &= unchecked((int)0xfe1fffff);
            this.colorData |= ((byte)value << 0x15);
        }
    }

    public Color DiagonalColor
    {
        get
        {
            return CellStyle.ColorFromIndex((this.colorData & 0x1fc000) >> 14);
        }
        set
        {
            this.colorData &= unchecked((int)0xffe03fff);
            if (!CellStyle.IsTransparent(value))
            {
                this.colorData |= (CellStyle.IndexFromColor(value) & 0x7f) << 14;
            }
        }
    }

    /// <summary>
    /// The LCID check is cached in a static field, and a failed read leaves 0. When that LCID is
    /// 1041 (411 in hexadecimal), the prefix is added. The "$-" check stops a second prefix when
    /// ConvertToExcelFormat has already added one from the current culture.
    /// </summary>
    public static string LocalizeFormat(string format, Type type)
    {
        format = CellStyle.ConvertToExcelFormat(format, type);
        if ((((object)type == (object)typeof(DateTime))) && format.IndexOf("$-") < 0)
        {
            if (cultureLcid < 0)
            {
                try
                {
                    cultureLcid = System.Windows.Forms.Application.CurrentCulture.LCID;
                }
                catch
                {
                    cultureLcid = 0;
                }
            }
            if (cultureLcid == 1041)
            {
                format = "[$-411]" + format;
            }
        }
        return format;
    }

    /// <summary>
    /// Passing a null type leaves dateCapable true, so date letters are translated.
    /// </summary>
    public static string NormalizeFormat(string format)
    {
        return CellStyle.ConvertToExcelFormat(format, null);
    }

    /// <summary>
    /// The reverse direction: a spreadsheet format code becomes a .NET format string.
    /// </summary>
    public static string SimplifyFormat(string format)
    {
        return CellStyle.ConvertToNetFormat(format);
    }

    /// <summary>
    /// Null or empty input gives "" or, for DateTime, a bare "d" returned without expansion.
    /// Otherwise the numeric standard letters c, n, p, e and x map to fixed codes. d, f and g
    /// become digit codes for non-date types and culture date patterns for date-capable ones.
    /// Date-capable results then have their letters rewritten.
    /// </summary>
    private static string ConvertToExcelFormat(string format, Type type)
    {
        if (format == null || ((format.Length == 0)))
        {
            if (((object)type != (object)typeof(DateTime)))
            {
                return string.Empty;
            }
            return "d";
        }

        // Only a null type, object or DateTime allows date interpretation. Any other type treats
        // d, f and g as numeric.
        bool dateCapable = (type == null || ((object)type == (object)typeof(object)) || ((object)type == (object)typeof(DateTime)));

        NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
        DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
        int digits = numberFormat.NumberDecimalDigits;
        bool hasPrecision = false;

        if (format.StartsWith("c") || format.StartsWith("C"))
        {
            digits = numberFormat.CurrencyDecimalDigits;
        }
        // A letter followed by digits, such as "N3", sets digits to 3, shortens the format to "N"
        // and turns off date handling. Without a precision, digits stays the culture default.
        if (standardFormatRegex.Match(format).Success && int.TryParse(format.Substring(1), out digits))
        {
            format = format.Substring(0, 1);
            dateCapable = false;
            hasPrecision = true;
        }
        string decimals = string.Empty;
        // With 2 digits, decimals is ".00"; with 0 it stays empty.
        if (digits > 0)
        {
            decimals = "." + new string('0', digits);
        }

        switch (format)
        {
            case "c":
            case "C":
                return CellStyle.BuildCurrencyFormat(numberFormat, decimals);

            case "n":
            case "N":
                // "N2" gives "#,##0.00" and "P1" gives "0.0%".
                return string.Format("#,##0{0}", decimals);

            case "p":
            case "P":
                return string.Format("0{0}%", decimals);

            case "e":
            case "E":
                // With no decimals, as with "E0", a fixed six-zero mantissa is used instead.
                if (decimals.Length > 0)
                {
                    return string.Format("0{0}E+000", decimals);
                }
                return "000000E+000";

            case "x":
            case "X":
                return string.Empty;

            default:
                // With a precision, "D5" gives "00000"; without one, "d" gives "0". "F2" gives
                // "0.00", and g or G give an empty code.
                if (!dateCapable)
                {
                    switch (format)
                    {
                        case "D":
                            return new string('0', hasPrecision ? Math.Max(1, digits) : 1);
                        case "d":
                            return new string('0', hasPrecision ? Math.Max(1, digits) : 1);
                        case "f":
                            return string.Format("0{0}", decimals);
                        case "F":
                            return string.Format("0{0}", decimals);
                        case "g":
                            return string.Empty;
                        case "G":
                            return string.Empty;
                    }
                }

                if (dateCapable)
                {
                    switch (format)
                    {
                        case "D":
                            format = dateFormat.LongDatePattern;
                            break;
                        case "d":
                            format = dateFormat.ShortDatePattern;
                            break;
                        case "t":
                            format = dateFormat.ShortTimePattern;
                            break;
                        case "T":
                            format = dateFormat.LongTimePattern;
                            break;
                        case "f":
                            format = string.Format("{0} {1}", dateFormat.LongDatePattern, dateFormat.ShortTimePattern);
                            break;
                        case "F":
                            format = string.Format("{0} {1}", dateFormat.LongDatePattern, dateFormat.LongTimePattern);
                            break;
                        case "g":
                            format = string.Format("{0} {1}", dateFormat.ShortDatePattern, dateFormat.ShortTimePattern);
                            break;
                        case "G":
                            format = string.Format("{0} {1}", dateFormat.ShortDatePattern, dateFormat.LongTimePattern);
                            break;
                        case "m":
                            format = dateFormat.MonthDayPattern;
                            break;
                        case "M":
                            format = dateFormat.MonthDayPattern;
                            break;
                        case "r":
                            format = dateFormat.RFC1123Pattern;
                            break;
                        case "R":
                            format = dateFormat.RFC1123Pattern;
                            break;
                        case "s":
                            format = dateFormat.SortableDateTimePattern;
                            break;
                        case "u":
                            format = dateFormat.UniversalSortableDateTimePattern;
                            break;
                        case "U":
                            format = dateFormat.FullDateTimePattern;
                            break;
                        case "y":
                            format = dateFormat.YearMonthPattern;
                            break;
                        case "Y":
                            format = dateFormat.YearMonthPattern;
                            break;
                    }
                }
                // Also runs for custom strings. A time marker (s, a or ':') turns .NET fraction
                // digits into zeros. A date marker (d, y or '/') swaps month and day or year
                // letter case. Example: "dd/MM/yyyy" becomes "DD/mm/YYYY".
                if (dateCapable)
                {
                    string lower = format.ToLower();
                    if (CellStyle.IndexOfOutsideQuotes(lower, CellStyle.timeChars) > -1)
                    {
                        format = CellStyle.ReplaceOutsideQuotes(format, ".ff", ".00");
                        format = CellStyle.ReplaceOutsideQuotes(format, ".f", ".0");
                        if (format.IndexOf('t') > -1)
                        {
                            format = CellStyle.ReplaceOutsideQuotes(format, "h", "H");
                        }
                    }
                    if (CellStyle.IndexOfOutsideQuotes(lower, CellStyle.dateSeparatorChars) > -1)
                    {
                        format = CellStyle.ReplaceOutsideQuotes(format, "M", "m");
                        format = CellStyle.ReplaceOutsideQuotes(format, "d", "D");
                        format = CellStyle.ReplaceOutsideQuotes(format, "y", "Y");
                    }
                    // "tt" must be replaced before "t". Otherwise each t would become A/P
                    // separately.
                    format = CellStyle.ReplaceOutsideQuotes(format, "tt", "AM/PM");
                    format = CellStyle.ReplaceOutsideQuotes(format, "t", "A/P");
                    if (CultureInfo.CurrentCulture.LCID == 1041)
                    {
                        format = "[$-411]" + format;
                    }
                }
                // Single-quoted literal text becomes double-quoted text in the result.
                format = format.Replace("'", "\"");
                return format;
        }
    }

    /// <summary>
    /// Builds a positive and a negative section joined by ';', with "$" as a placeholder for the
    /// symbol. The two switches choose positions from the culture's currency patterns, and unlisted
    /// values fall to the defaults. For example, positive pattern 3, negative pattern 8, symbol
    /// "kr" and ".00" give "#,##0.00 \"kr\";-#,##0.00 \"kr\"".
    /// </summary>
    private static string BuildCurrencyFormat(NumberFormatInfo info, string decimals)
    {
        string result = string.Empty;
        // A thousands separator appears only when the first currency group size is positive.
        string number = ((info.CurrencyGroupSizes.Length > 0) && (info.CurrencyGroupSizes[0] > 0)) ? "#,##0" : "0";
        number = number + decimals;
        int positivePattern = info.CurrencyPositivePattern;
        switch (positivePattern)
        {
            case 1:
                result = number + "$;";
                break;

            case 2:
                result = "$ " + number + ";";
                break;

            case 3:
                result = number + " $;";
                break;

            default:
                result = "$" + number + ";";
                break;
        }
        switch (info.CurrencyNegativePattern)
        {
            case 1:
                result = result + "-$" + number;
                break;

            case 2:
                result = result + "$-" + number;
                break;

            case 3:
                result = result + "$" + number + "-";
                break;

            case 4:
                result = result + "(" + number + "$)";
                break;

            case 5:
                result = result + "-" + number + "$";
                break;

            case 6:
                result = result + number + "-$";
                break;

            case 7:
                result = result + number + "$-";
                break;

            case 8:
                result = result + "-" + number + " $";
                break;

            case 9:
                result = result + "-$ " + number;
                break;

            case 10:
                result = result + number + " $-";
                break;

            case 11:
                result = result + "$ " + number + "-";
                break;

            case 12:
                result = result + "$ -" + number;
                break;

            case 13:
                result = result + number + "- $";
                break;

            case 14:
                result = result + "($ " + number + ")";
                break;

            case 15:
                result = result + "(" + number + " $)";
                break;

            default:
                result = result + "($" + number + ")";
                break;
        }
        // A "$" symbol stays unquoted; any other symbol is wrapped in double quotes wherever the
        // placeholder appears.
        if (info.CurrencySymbol != "$")
        {
            result = result.Replace("$", "\"" + info.CurrencySymbol + "\"");
        }
        return result;
    }

    /// <summary>
    /// Null or empty input is returned unchanged. Locale tags keep only their symbol: "[$kr]"
    /// becomes "'kr'". Other bracket sections are removed, a trailing fraction such as " ?/8"
    /// becomes ".####", and padding and text markers are dropped before date and time letters are
    /// recased.
    /// </summary>
    private static string ConvertToNetFormat(string format)
    {
        if ((format == null) || ((format.Length == 0)))
        {
            return format;
        }
        format = CellStyle.localeRegex.Replace(format, "'$1'");
        format = CellStyle.bracketRegex.Replace(format, string.Empty);
        format = CellStyle.fractionRegex.Replace(format, ".####");
        format = CellStyle.ReplaceOutsideQuotes(format, "*", string.Empty);
        format = CellStyle.ReplaceOutsideQuotes(format, @"\", string.Empty);
        // The two-character padding markers are removed before the single '_'. The '*' and '\'
        // passes remove only the marker character itself.
        format = CellStyle.ReplaceOutsideQuotes(format, "_(", string.Empty);
        format = CellStyle.ReplaceOutsideQuotes(format, "_)", string.Empty);
        format = CellStyle.ReplaceOutsideQuotes(format, "_-", string.Empty);
        format = CellStyle.ReplaceOutsideQuotes(format, "_", string.Empty);
        format = CellStyle.ReplaceOutsideQuotes(format, "@", string.Empty);
        // Taken before the time rewrites, so both branches below test the text as it was after the
        // marker removal.
        string lower = format.ToLower();
        int timeIndex = CellStyle.IndexOfOutsideQuotes(lower, CellStyle.timeChars);
        // Trace for "yyyy-mm-dd hh:mm": this branch gives "yyyy-mm-dd HH:mm". The date branch then
        // uppercases m, giving "yyyy-MM-dd HH:MM", and restores ":mm", giving "yyyy-MM-dd HH:mm".
        if (timeIndex > -1)
        {
            format = CellStyle.ReplaceOutsideQuotes(format, "h", "H");
            format = CellStyle.ReplaceOutsideQuotes(format, "S", "s");
            format = CellStyle.ReplaceOutsideQuotes(format, ".00", ".ff");
            format = CellStyle.ReplaceOutsideQuotes(format, ".0", ".f");
            // With a date present, only the minutes after a colon are lowercased, so month letters
            // stay intact. Without a date, every M is treated as minutes.
            if (CellStyle.IndexOfOutsideQuotes(lower, CellStyle.dateSeparatorChars) > -1)
            {
                format = CellStyle.ReplaceOutsideQuotes(format, ":MM", ":mm");
                format = CellStyle.ReplaceOutsideQuotes(format, ":M", ":m");
            }
            else {
                format = CellStyle.ReplaceOutsideQuotes(format, "M", "m");
            }
            format = CellStyle.ReplaceOutsideQuotes(format, "am/pm", "tt", true);
            format = CellStyle.ReplaceOutsideQuotes(format, "a/p", "t", true);
            if (format.IndexOf('t') > -1)
            {
                format = CellStyle.ReplaceOutsideQuotes(format, "H", "h");
            }
            // Only the first section is kept, because a .NET date or time format has no sections.
            int sectionEnd = format.IndexOf(';');
            if (sectionEnd > -1)
            {
                format = format.Substring(0, sectionEnd);
            }
        }
        if (CellStyle.IndexOfOutsideQuotes(lower, CellStyle.dateSeparatorChars) > -1)
        {
            format = CellStyle.ReplaceOutsideQuotes(format, "m", "M");
            format = CellStyle.ReplaceOutsideQuotes(format, "D", "d");
            format = CellStyle.ReplaceOutsideQuotes(format, "Y", "y");
            if (CellStyle.IndexOfOutsideQuotes(lower, CellStyle.timeChars) > -1)
            {
                format = CellStyle.ReplaceOutsideQuotes(format, ":MM", ":mm");
                format = CellStyle.ReplaceOutsideQuotes(format, ":M", ":m");
            }
            int sectionEnd = format.IndexOf(';');
            if (sectionEnd > -1)
            {
                format = format.Substring(0, sectionEnd);
            }
        }
        // Double-quoted literals become single-quoted for .NET.
        format = format.Replace("\"", "'");
        return format;
    }

    internal static string ReplaceOutsideQuotes(string text, string oldValue, string newValue)
    {
        return CellStyle.ReplaceOutsideQuotes(text, oldValue, newValue, false);
    }

    /// <summary>
    /// Copies text character by character and replaces oldValue only outside single or double
    /// quotes and not directly after an unescaped backslash. Matched text is skipped whole, so it
    /// never toggles quote state. The case-sensitive early return gives back the same string when
    /// oldValue does not occur at all.
    /// </summary>
    internal static string ReplaceOutsideQuotes(string text, string oldValue, string newValue, bool ignoreCase)
    {
        if (!ignoreCase && (text.IndexOf(oldValue) < 0))
        {
            return text;
        }
        bool inDoubleQuotes = false;
        bool inSingleQuotes = false;
        bool escaped = false;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            bool outside = ((!inDoubleQuotes && !inSingleQuotes) && !escaped);
            int length = oldValue.Length;
            if ((outside && string.Compare(text, i, oldValue, 0, length, ignoreCase) == 0))
            {
                i += length - 1;
                builder.Append(newValue);
            }
            else {
                builder.Append(c);
                // A backslash escapes only the next character; a doubled backslash ends the
                // escape.
                escaped = !escaped && (c == '\\');
                if (c == '\'' && !inDoubleQuotes)
                {
                    inSingleQuotes = !inSingleQuotes;
                }
                if (c == '"' && !inSingleQuotes)
                {
                    inDoubleQuotes = !inDoubleQuotes;
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Returns the first index of any listed character that is outside quotes and not escaped,
    /// using the same quote rules as ReplaceOutsideQuotes, or -1 when there is none. In "\"d\"0"
    /// with date letters, the quoted d is skipped.
    /// </summary>
    internal static int IndexOfOutsideQuotes(string text, params char[] chars)
    {
        bool inDoubleQuotes = false;
        bool inSingleQuotes = false;
        bool escaped = false;
        int index;
        for (index = 0; index < text.Length; index++)
        {
            char c = text[index];
            bool outside = ((!inDoubleQuotes && !inSingleQuotes) && !escaped);
            if (outside)
            {
                foreach (char candidate in chars)
                {
                    if (c == candidate)
                    {
                        return index;
                    }
                }
            }
            escaped = !escaped && (c == '\\');
            if (c == '\'' && !inDoubleQuotes)
            {
                inSingleQuotes = !inSingleQuotes;
            }
            if (c == '"' && !inSingleQuotes)
            {
                inDoubleQuotes = !inDoubleQuotes;
            }
        }
        return -1;
    }

    /// <summary>
    /// Any zero-alpha colour counts, Color.Empty included.
    /// </summary>
    private static bool IsTransparent(Color color)
    {
        return (color.A == 0);
    }

    /// <summary>
    /// Compares the decoded properties, not the packed fields, so the format and font indexes and
    /// indent are not checked. Font equality uses Font.Equals, and FontColor goes through its
    /// getter, so an unassigned colour equals WindowText.
    /// </summary>
    public bool Equals2(object obj)
    {
        CellStyle other = obj as CellStyle;
        if (other == null)
        {
            return false;
        }
        if (other.Font == null && this.Font != null)
        {
            return false;
        }
        if (other.Font != null && this.Font == null)
        {
            return false;
        }
        if ((other.Font != null) && (!other.Font.Equals(this.Font)))
        {
            return false;
        }
        if (other.FontColor != this.FontColor)
        {
            return false;
        }
        if (other.BackgroundColor != this.BackgroundColor)
        {
            return false;
        }
        if (other.FormatCode != this.FormatCode)
        {
            return false;
        }
        if (other.HorizontalAlignment != this.HorizontalAlignment)
        {
            return false;
        }
        if (other.VerticalAlignment != this.VerticalAlignment)
        {
            return false;
        }
        if (other.WrapText != this.WrapText)
        {
            return false;
        }
        if (other.Rotation != this.Rotation)
        {
            return false;
        }
        if (other.LeftBorderStyle != this.LeftBorderStyle)
        {
            return false;
        }
        if (other.TopBorderStyle != this.TopBorderStyle)
        {
            return false;
        }
        if (other.RightBorderStyle != this.RightBorderStyle)
        {
            return false;
        }
        if (other.BottomBorderStyle != this.BottomBorderStyle)
        {
            return false;
        }
        if (other.LeftBorderColor != this.LeftBorderColor)
        {
            return false;
        }
        if (other.TopBorderColor != this.TopBorderColor)
        {
            return false;
        }
        if (other.RightBorderColor != this.RightBorderColor)
        {
            return false;
        }
        if (other.BottomBorderColor != this.BottomBorderColor)
        {
            return false;
        }
        if (other.DiagonalDirection != this.DiagonalDirection)
        {
            return false;
        }
        if (other.DiagonalStyle != this.DiagonalStyle)
        {
            return false;
        }
        if (other.DiagonalColor != this.DiagonalColor)
        {
            return false;
        }
        if (other.FillPattern != this.FillPattern)
        {
            return false;
        }
        if (other.PatternColor != this.PatternColor)
        {
            return false;
        }
        if (other.IsLocked != this.IsLocked)
        {
            return false;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Raw record fields, in WriteTo order.
    /// </summary>
    internal short fontIndex;
    internal short formatIndex;
    internal short flags;
    internal byte alignmentFlags;
    internal byte rotation;
    internal byte indent;
    internal byte attributeFlags;
    internal int borderData;
    internal int colorData;
    internal short colorIndexes;

    /// <summary>
    /// These equal the special indexes that ColorFromIndex and IndexFromColor check as literals.
    /// </summary>
    private const int WindowFrameIndex = 64;
    private const int WindowIndex = 65;
    private const int WindowTextIndex = 0x7fff;
    private Workbook book;
    private Font font;
    private Color fontColor;
    private Color backColor;
    private Color patternColor;
    private string formatCode;
    private ResizeMode horizontalAlignment;
    private LineStyle verticalAlignment;
    private bool wrapText;
    /// <summary>
    /// Set by DecodeRecord and by the FormatCode setter.
    /// </summary>
    internal bool isDateFormat;
    /// <summary>
    /// Packed RGB values indexed by colour index, unpacked by ColorFromIndex with red in the low
    /// byte.
    /// </summary>
    private static int[] palette = new int[] {
                0, 16777215, 255, 65280, 16711680, 65535, 16711935, 16776960,
                0, 16777215, 255, 65280, 16711680, 65535, 16711935, 16776960,
                132, 34304, 8650752, 34436, 8650884, 8685056, 13027270, 8685188,
                16752284, 6498460, 13565951, 16777166, 6488163, 8685311, 13525248, 16764878,
                8650752, 16711935, 65535, 16776960, 8650884, 132, 8685056, 16711680,
                16764672, 16777166, 13565902, 10289151, 16764828, 13541119, 16752334, 10276863,
                16736561, 13553457, 53148, 53247, 40703, 25087, 10248547, 9737876,
                6498304, 6528561, 10240, 10289, 75932, 6498460, 10233905, 3221553,
                16777215, 16777215, 0, 14609903, 0, 16777215, 10070188, 12937777,
                0, 13160660, 0, 16777215, 0, 0, 16777215, 0 };
    private static char[] dateTimeChars = new char[] {
                'd', 'm', 'y', 's', 'D', 'M', 'Y', 'S'};
    private static char[] numberChars = new char[] {
                '0', '#'};
    /// <summary>
    /// -1 means the application culture has not been read yet.
    /// </summary>
    private static int cultureLcid = -1;
    /// <summary>
    /// Searched in lowercased text, so 'a' also catches "AM/PM".
    /// </summary>
    private static char[] timeChars = new char[] {
                's', 'a', ':'};
    private static char[] dateSeparatorChars = new char[] {
                'd', 'y', '/'};
    /// <summary>
    /// Captures the characters after "[$" up to the first '-' or ']', which is the currency or
    /// locale symbol.
    /// </summary>
    private static Regex localeRegex = new Regex(@"\[\$([^\-\]]+)[^\]]*\]", RegexOptions.Compiled);
    /// <summary>
    /// Matches a standard format letter followed by a precision, such as "N3".
    /// </summary>
    private static Regex standardFormatRegex = new Regex(@"^[A-Za-z][0-9]+$", RegexOptions.Compiled);
    private static Regex bracketRegex = new Regex(@"\[[^\]]*\]", RegexOptions.Compiled);
    /// <summary>
    /// Matches a trailing fraction section such as " ??/??" or " ?/8".
    /// </summary>
    private static Regex fractionRegex = new Regex(@" \?+/[0-9\?]+$", RegexOptions.Compiled);

    /// <summary>
    /// Indexes 64, 65 and 32767 give system colours, 0 gives Transparent, and anything past the
    /// palette gives Black. Other values unpack the palette entry: a value of 0x102030 gives red
    /// 0x30, green 0x20 and blue 0x10.
    /// </summary>
    internal static System.Drawing.Color ColorFromIndex(int index)
    {
        if (index == 65)
        {
            return SystemColors.Window;
        }
        if (index == 64)
        {
            return SystemColors.WindowFrame;
        }
        if (index == 32767)
        {
            return SystemColors.WindowText;
        }
        if (index == 0)
        {
            return Color.Transparent;
        }
        if (index > CellStyle.palette.Length - 1)
        {
            return Color.Black;
        }
        int rgb = CellStyle.palette[index];
        return Color.FromArgb(rgb & 0xff, (rgb & 0xff00) >> 8, (rgb & 0xff0000) >> 16);
    }

    /// <summary>
    /// System colours get their special indexes, and any transparent colour gets 65. Color equality
    /// in System.Drawing also compares the known-colour identity, so a plain ARGB colour matching a
    /// system colour's channels goes on to the search.
    /// </summary>
    internal static short IndexFromColor(System.Drawing.Color color)
    {
        if (color == SystemColors.Window)
        {
            return 65;
        }
        else if (color == SystemColors.WindowFrame)
        {
            return 64;
        }
        else if (color == SystemColors.WindowText)
        {
            return 32767;
        }
        else if (CellStyle.IsTransparent(color))
        {
            return 65;
        }
        // Searches indexes 8-63 for the smallest squared RGB distance, ignoring alpha, and stops
        // at an exact match. The first candidate always beats int.MaxValue, so the result is never
        // below 8. On a tie, the lower index is kept.
        int best = 0;
        int bestDistance = int.MaxValue;
        int end = 64;
        int start = 8;
        for (int i = start; i < end && bestDistance > 0; i++)
        {
            System.Drawing.Color candidate = CellStyle.ColorFromIndex(i);
            int dr = color.R - candidate.R;
            int dg = color.G - candidate.G;
            int db = color.B - candidate.B;
            int distance = dr * dr + dg * dg + db * db;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = i;
            }
        }
        return (short)best;
    }

}
