using System;

namespace C1.C1Excel
{
	/// <summary>
	/// Specifies the file format used to load and save workbooks.
	/// </summary>
	internal enum FileFormat
	{
		/// <summary>Excel 97-2003 binary format (.xls).</summary>
		Biff8,
		/// <summary>Office Open XML format (.xlsx).</summary>
		OpenXml
	}

	/// <summary>
	/// Specifies the limits on sheet size and number of styles that the workbook enforces.
	/// </summary>
	internal enum CompatibilityMode
	{
		/// <summary>65,536 rows, 256 columns and 4,050 styles.</summary>
		Excel2003,
		/// <summary>1,048,576 rows, 18,278 columns and 65,536 styles.</summary>
		Excel2007,
		/// <summary>No limits.</summary>
		NoLimits
	}

	/// <summary>
	/// The substream type stored in a BOF record.
	/// </summary>
	internal enum StreamType : short
	{
		GLOBALS = 0x0005,
		WORKSHEET = 0x0010
	}

	/// <summary>
	/// Horizontal alignment of cell content (the values stored in the XF record).
	/// </summary>
	internal enum XLAlignHorzEnum
	{
		General = 0,
		Left = 1,
		Center = 2,
		Right = 3,
		Fill = 4,
		Justify = 5,
		/// <summary>Centered across the selection.</summary>
		Selection = 6,
		/// <summary>No alignment set: the style leaves the alignment attribute unused.</summary>
		Undefined = 255
	}

	/// <summary>
	/// Vertical alignment of cell content (the values stored in the XF record).
	/// </summary>
	internal enum XLAlignVertEnum
	{
		Top = 0,
		Center = 1,
		Bottom = 2,
		/// <summary>No alignment set: the style leaves the alignment attribute unused.</summary>
		Undefined = 255
	}

	/// <summary>
	/// Cell border line styles (the values stored in the XF record).
	/// </summary>
	internal enum XLLineStyleEnum
	{
		None = 0,
		Thin = 1,
		Medium = 2,
		Thick = 5
	}

	/// <summary>
	/// Cell background fill patterns (the values stored in the XF record).
	/// </summary>
	internal enum XLPatternEnum
	{
		None = 0,
		Solid = 1
	}

	/// <summary>
	/// The attribute groups a cell XF defines (the used-attribute bits of the XF record).
	/// </summary>
	[Flags]
	internal enum AttributeFlags : byte
	{
		Format = 0x04,
		Font = 0x08,
		Align = 0x10,
		Border = 0x20,
		Background = 0x40,
		Protection = 0x80
	}

	/// <summary>
	/// Drawing shape types (the shape type stored in the shape record).
	/// </summary>
	internal enum ShapeType
	{
		None = 0,
		Rectangle = 1,
		RoundRectangle = 2,
		PictureFrame = 75,
		HostControl = 201,
		TextBox = 202
	}

	/// <summary>
	/// Options of a drawing shape record.
	/// </summary>
	[Flags]
	internal enum ShapeFlags
	{
	}

	/// <summary>
	/// Object types stored in the common object data of an OBJ record.
	/// </summary>
	internal enum ObjectType
	{
		TextBox = 0x06,
		Picture = 0x08,
		PictureFrame = 0x08,
		Note = 0x19,
		OpaqueObject = 0x1E
	}

	/// <summary>
	/// Sub-record types of an OBJ record.
	/// </summary>
	internal enum ObjectSubType : short
	{
		End = 0x00,
		Macro = 0x04,
		Button = 0x05,
		GroupMarker = 0x06,
		/// <summary>Clipboard format of a picture.</summary>
		Image = 0x07,
		/// <summary>Picture option flags.</summary>
		PictFormat = 0x08,
		CheckBox = 0x0A,
		RadioButton = 0x0B,
		ScrollBar = 0x0C,
		Note = 0x0D,
		ScrollBarFormula = 0x0E,
		GroupBoxData = 0x0F,
		EditControlData = 0x10,
		RadioButtonData = 0x11,
		CheckBoxData = 0x12,
		ListBoxData = 0x13,
		CheckBoxFormula = 0x14,
		CommonObjectData = 0x15
	}

	/// <summary>
	/// Option flags of the common object data of an OBJ record.
	/// </summary>
	[Flags]
	internal enum ObjectOptionFlags : short
	{
		Locked = 0x0001,
		Printable = 0x0010,
		AutoFill = 0x2000,
		AutoLine = 0x4000
	}

	/// <summary>
	/// Drawing (Escher) record types.
	/// </summary>
	internal enum DrawingRecord : ushort
	{
		DggContainer = 0xF000,
		BstoreContainer = 0xF001,
		DgContainer = 0xF002,
		SpgrContainer = 0xF003,
		SpContainer = 0xF004,
		Dgg = 0xF006,
		Bse = 0xF007,
		Dg = 0xF008,
		Spgr = 0xF009,
		Fsp = 0xF00A,
		Opt = 0xF00B,
		ClientTextbox = 0xF00D,
		ClientAnchor = 0xF010,
		ClientData = 0xF011,
		SplitMenuColors = 0xF11E
	}

	/// <summary>
	/// Option flags of a FORMULA record.
	/// </summary>
	[Flags]
	internal enum FormulaFlags : ushort
	{
	}

	/// <summary>
	/// Line styles of a drawing shape.
	/// </summary>
	internal enum XLShapeLineStyleEnum
	{
	}

	/// <summary>
	/// Dash styles of a drawing shape's line.
	/// </summary>
	internal enum XLShapeDashedLineStyleEnum
	{
	}

	/// <summary>
	/// How a picture is rendered: in color, in shades of gray or in black and white.
	/// </summary>
	internal enum XLPictureViewType
	{
		Auto,
		GrayScale,
		BlackAndWhite
	}

	/// <summary>
	/// How an image is fitted into a cell.
	/// </summary>
	internal enum ImageScaling
	{
		/// <summary>The image keeps its size and is clipped to the cell.</summary>
		Clip,
		/// <summary>The image is stretched to fill the cell.</summary>
		Stretch,
		/// <summary>The image is scaled to fit the cell, keeping its aspect ratio.</summary>
		Scale
	}
}
