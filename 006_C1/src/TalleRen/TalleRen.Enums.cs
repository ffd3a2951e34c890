/*
 * Public enums of the report engine. Several of them match enums in the FenleVel namespaces member
 * for member and value for value: page layout, page mode, field alignment, border style, back
 * style, keep-together and sort. Their integer values therefore line up for casts between the
 * pairs.
 */
using System;
using System.ComponentModel;

namespace C1.TalleRen
{
	public enum AnchorEnum
	{
		Top,
		Bottom,
		TopAndBottom,
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum BackStyleEnum
	{
		Transparent,
		Opaque,
	}

	public enum BarCodeEnum
	{
		None,
		Code39,
		Code93,
		Code128,
		CodeI2of5,
		Codabar,
		PostNet,
		Ean13,
		Ean8,
		UpcA,
	}

	public enum BorderStyleEnum
	{
		Transparent,
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot,
	}

	public enum CheckBoxEnum
	{
		NoCheckBox,
		CheckBox,
		CrossBox,
		RadioButton,
	}

	public enum ColumnLayoutEnum
	{
		Down,
		Across,
		Labels,
	}

	public enum FieldAlignEnum
	{
		/// <summary>
		/// General is -1; LeftTop through JustMiddle run from 0 to 11, the same numbering as the
		/// Excel export's field alignment.
		/// </summary>
		General = -1,
		LeftTop,
		CenterTop,
		RightTop,
		LeftBottom,
		CenterBottom,
		RightBottom,
		LeftMiddle,
		CenterMiddle,
		RightMiddle,
		JustTop,
		JustBottom,
		JustMiddle,
	}

	public enum FileFormatEnum
	{
		HTML,
		HTMLPaged,
		HTMLDrillDown,
		PDF,
		PDFEmbedFonts,
		Text,
		RTF,
		Excel,
		TIFF,
		PDFPrintUtil,
		PDFProtected,
		RTFLabels,
		TextSinglePage,
		Metafile,
		OpenXml,
	}

	public enum ForcePageBreakEnum
	{
		/// <summary>
		/// Before and After are bits 1 and 2, so BeforeAndAfter is 3; PageBefore (257) and
		/// PageAfter (258) add the 256 bit, which PageBreakFlags names ForcePage.
		/// </summary>
		None = 0,
		Before = 1,
		After = 2,
		BeforeAndAfter = 3,
		PageBefore = 257,
		PageAfter = 258,
	}

	public enum GrowShrinkModeEnum
	{
		TalleRen,
		Access,
	}

	public enum HdrFtrEnum
	{
		AllPages,
		NotWithReportHdr,
		NotWithReportFtr,
		NotWithReportHdrFtr,
	}

	public enum KeepTogetherEnum
	{
		KeepNothing,
		KeepWholeGroup,
		KeepFirstDetail,
	}

	public enum LineSlantEnum
	{
		NoLine,
		NoSlant,
		Down,
		Up,
	}

	public enum OrientationEnum
	{
		Auto,
		Portrait,
		Landscape,
	}

	[Flags]
	internal enum PageBreakFlags
	{
		Break = 1,
		ForcePage = 256,
		Post = 512,
	}

	public enum PageLayoutEnum
	{
		ViewerDefault,
		SinglePage,
		OneColumn,
		TwoColumnLeft,
		TwoColumnRight,
	}

	public enum PageModeEnum
	{
		Automatic,
		UseNone,
		UseOutlines,
		UseThumbs,
		FullScreen,
	}

	public enum PictureAlignEnum
	{
		LeftTop,
		CenterTop,
		RightTop,
		LeftBottom,
		CenterBottom,
		RightBottom,
		LeftMiddle,
		CenterMiddle,
		RightMiddle,
		Clip,
		Zoom,
		Stretch,
		Tile,
	}

	public enum PictureScaleEnum
	{
		Clip,
		Stretch,
		Scale,
		Tile,
		Hide,
	}

	public enum PictureShowEnum
	{
		NoPages,
		AllPages,
		FirstPage,
		AllButFirstPage,
	}

	public enum RtfTargetEnum
	{
		Portable,
		MSWord,
	}

	public enum RunningSumEnum
	{
		NoRunningSum,
		SumOverGroup,
		SumOverAll,
	}

	public enum SectionTypeEnum
	{
		/// <summary>
		/// Detail is 0 and GroupFooter4 is 12; unlike the internal FenleVel SectionTypeEnum, this
		/// one has no TopLevelControl member.
		/// </summary>
		Undefined = -1,
		Detail,
		Header,
		Footer,
		PageHeader,
		PageFooter,
		GroupHeader1,
		GroupFooter1,
		GroupHeader2,
		GroupFooter2,
		GroupHeader3,
		GroupFooter3,
		GroupHeader4,
		GroupFooter4,
	}

	public enum SortEnum
	{
		NoSort,
		Ascending,
		Descending,
	}

	public enum TextDirectionEnum
	{
		Normal,
		Up,
		Down,
	}
}
