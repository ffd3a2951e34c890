/*
 * Declares internal enums in the global namespace for cell styles, borders, print and view
 * options, protection, saving, export and related settings. The [Flags] ones are bit sets to be
 * combined with | and tested with &. The others are plain codes, and several of them have a -1
 * member for an unset or automatic case.
 */
using System;

/// <summary>
/// No member uses the 8, 32 or 64 bits.
/// </summary>
[Flags]
internal enum CellStyleFlags : short
{
	Visible = 1,
	Hidden = 2,
	Locked = 4,
	Selected = 16,
	Italic = 128,
	Underline = 256,
	Strikethrough = 512,
	Wrapped = 1024,
}

internal enum DataState
{
	None = 0,
	SheetScope = 1,
	WorkbookScope = 2,
}

internal enum AlignmentMode
{
	Start = 0,
	Center = 1,
	End = 2,
}

[Flags]
internal enum BorderFlags : byte
{
	Left = 4,
	Right = 8,
	Top = 16,
	Bottom = 32,
	Diagonal = 64,
	Outline = 128,
	Empty = 0,
	/// <summary>
	/// AllSides is 4+8+16+32+64+128 = 252, which covers every named side bit, including Diagonal
	/// and Outline; bits 1 and 2 stay unused.
	/// </summary>
	AllSides = 252,
}

[Flags]
internal enum PrintFlags : short
{
	Plain = 0,
	Bold = 1,
	Italic = 2,
	Underline = 4,
	Shadow = 8,
	Outlined = 16,
	Hidden = 32,
	Embossed = 4096,
}

[Flags]
internal enum ViewFlags : ushort
{
	Grid = 1,
	Headers = 2,
	Formulas = 8,
}

internal enum ChartKind : byte
{
	Default = 0,
	Visible = 1,
	Disabled = 2,
}

internal enum LineStyle
{
	Unknown = -1,
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
}

internal enum SheetKind
{
	None = 0,
	Single = 1,
	Full = 9,
	Auto = -1,
}

[Flags]
internal enum ProtectionFlags : byte
{
	Read = 1,
	Write = 2,
	Delete = 4,
	Admin = 16,
}

internal enum BorderStyle2 : short
{
	None = 0,
	Level4 = 4,
	Level5 = 5,
	Level6 = 6,
	Level7 = 7,
	Level8 = 8,
	Level9 = 9,
	Level10 = 10,
	Level11 = 11,
	Level12 = 12,
	Level13 = 13,
	Level14 = 14,
	Level15 = 15,
	Level16 = 16,
	Level17 = 17,
	Level18 = 18,
	Level19 = 19,
	Level20 = 20,
	Level21 = 21,
}

[Flags]
internal enum SaveOptions
{
	None = 0,
	Append = 1,
	Overwrite = 2,
	/// <summary>
	/// Both is Append | Overwrite, that is 1 + 2 = 3.
	/// </summary>
	Both = 3,
}

[Flags]
internal enum HorizontalAlign : byte
{
	None = 0,
	Left = 1,
	Right = 2,
}

internal enum SortDirection2
{
	None = 0,
	Ascending = 1,
	Descending = 2,
}

internal enum ScrollMode : byte
{
	Low = 0,
	Medium = 1,
	High = 2,
}

internal enum ResizeMode
{
	Unset = -1,
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
	Four = 4,
	Five = 5,
	Six = 6,
}

[Flags]
internal enum CellFlags : short
{
	/// <summary>
	/// Plain is the 1 bit rather than zero, so it can be set alongside the other flags.
	/// </summary>
	Plain = 1,
	Marked = 16,
	Sealed = 8192,
	Locked = 16384,
}

internal enum ExportFormat
{
	Csv = 0,
	Tsv = 1,
	Xls = 2,
	Xlsx = 3,
}

internal enum CellState
{
	Solid = 5,
	Pattern = 6,
	Gradient = 16,
	Hatched = 32,
	Textured = 64,
	Tinted = 256,
}

internal enum DataType
{
	Text = 0,
	Number = 1,
	Logical = 2,
}

internal enum Visibility
{
	Hidden = 0,
	Visible = 1,
}
