using System;
using System.Collections;
using System.Drawing;
using C1.C1Rtf.Object;

namespace C1.C1Rtf
{
	/// <summary>
	/// Underline styles of text (RTF \ul..., Word's w:u values).
	/// </summary>
	internal enum RtfUnderlineEnum
	{
		None,
		Single,
		ByWord,
		Double,
		Dotted,
		DottedHeavy,
		Hidden,
		Thick,
		Dash,
		DashedHeavy,
		DashLong,
		DashLongHeavy,
		DotDash,
		DotDashHeavy,
		DotDotDash,
		DotDotDashHeavy,
		Wave,
		WavyDouble,
		WavyHeavy,
	}

	/// <summary>
	/// Shading patterns of paragraphs, cells and tables. Automatic means no shading. The PercentN
	/// names carry their percentage (with _ for the decimal point), which the writer reads from
	/// the name.
	/// </summary>
	internal enum RtfPatternTypeEnum
	{
		Automatic,
		Solid,
		Percent2_5,
		Percent5,
		Percent7_5,
		Percent10,
		Percent12_5,
		Percent15,
		Percent17_5,
		Percent20,
		Percent22_5,
		Percent25,
		Percent27_5,
		Percent30,
		Percent32_5,
		Percent35,
		Percent37_5,
		Percent40,
		Percent42_5,
		Percent45,
		Percent47_5,
		Percent50,
		Percent52_5,
		Percent55,
		Percent57_5,
		Percent60,
		Percent62_5,
		Percent65,
		Percent67_5,
		Percent70,
		Percent72_5,
		Percent75,
		Percent77_5,
		Percent80,
		Percent82_5,
		Percent85,
		Percent87_5,
		Percent90,
		Percent92_5,
		Percent95,
		Percent97_5,
		Horizontal,
		Vertical,
		ForwardDiagonal,
		BackwardDiagonal,
		Cross,
		DiagonalCross,
		DarkHorizontal,
		DarkVertical,
		DarkForwardDiagonal,
		DarkBackwardDiagonal,
		DarkCross,
		DarkDiagonalCross,
	}

	/// <summary>
	/// Direction of text in a shape or cell; the values are those of the txflTextFlow shape
	/// property.
	/// </summary>
	internal enum RtfTextFlowEnum
	{
		LeftToRight = 0,
		TopToBottom = 1,
		BottomToTop = 2,
	}

	/// <summary>
	/// What a drawing canvas is positioned against; the values are those of the posrelh and
	/// posrelv shape properties (2 is the column horizontally and the paragraph vertically).
	/// </summary>
	internal enum RtfCanvasRelationEnum
	{
		Margin = 0,
		Page = 1,
		Column = 2,
		Para = 3,
	}

	/// <summary>
	/// How text flows around a drawing canvas. Default is the shpwr value 3 (no wrapping); InText
	/// is written as Default together with the shpwrk flag.
	/// </summary>
	internal enum RtfCanvasFlowEnum
	{
		InText = 0,
		Default = 3,
	}

	/// <summary>
	/// Kind of section break; Auto (the RTF default, a new page) writes no control word.
	/// </summary>
	internal enum RtfSectionBreakEnum
	{
		Auto,
		None,
		Odd,
		Even,
	}

	/// <summary>
	/// Standard page sizes in points.
	/// </summary>
	internal static class RtfPageSize
	{
		/// <summary>
		/// A4, 210 x 297 mm.
		/// </summary>
		public static readonly SizeF A4 = new SizeF(595.3f, 841.9f);
	}

	/// <summary>
	/// Bitmap compression of a device-independent bitmap (BITMAPINFOHEADER.biCompression).
	/// </summary>
	internal enum BI
	{
		BI_RGB = 0,
	}

	/// <summary>
	/// Colour table usage of a device-independent bitmap.
	/// </summary>
	internal enum DIB
	{
		DIB_RGB_COLORS = 0,
	}

	/// <summary>
	/// Content that holds a sequence of RTF objects: a document, section, paragraph, header,
	/// footer or hyperlink; it may itself stand in a content.
	/// </summary>
	internal interface IRtfContent : IEnumerable, IContent
	{
		RtfObject Current { get; }
		int Count { get; }
		void Add(RtfObject obj);
	}

	/// <summary>
	/// Marks an object that may stand in a content (a section's or a cell's); what may stand at
	/// document level or inside a paragraph is one.
	/// </summary>
	internal interface IContent
	{
	}

	/// <summary>
	/// Marks an object that may stand inside a paragraph.
	/// </summary>
	internal interface IParagraphContent : IContent
	{
	}

	/// <summary>
	/// Marks an object that may stand at document (section) level.
	/// </summary>
	internal interface IDocumentContent : IContent
	{
	}

	/// <summary>
	/// Marks the list tables of a document (list templates and list overrides).
	/// </summary>
	internal interface IRtfList
	{
	}

	/// <summary>
	/// Data of the RtfPageAdded event: the content of the section that a page was added to.
	/// </summary>
	internal class RtfPageAddedArgs : EventArgs
	{
		private RtfInnerContent _content;

		public RtfPageAddedArgs(RtfInnerContent content)
		{
			_content = content;
		}

		public RtfInnerContent Content
		{
			get { return _content; }
		}
	}

	/// <summary>
	/// One point of a poly path being drawn; Curve marks the points of Bezier segments.
	/// </summary>
	internal struct RtfPolyPath
	{
		private float _x;
		private float _y;
		private bool _curve;

		public RtfPolyPath(float x, float y)
			: this(x, y, false)
		{
		}

		public RtfPolyPath(float x, float y, bool curve)
		{
			_x = x;
			_y = y;
			_curve = curve;
		}

		public float X
		{
			get { return _x; }
		}

		public float Y
		{
			get { return _y; }
		}

		public bool Curve
		{
			get { return _curve; }
		}
	}
}
