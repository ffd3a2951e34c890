using System.Windows.Media;

namespace C1.FenleVel
{
	/// <summary>
	/// Alignment of an image within its rectangle, each value with an optional expression.
	/// </summary>
	public interface IImageAlign
	{
		ImageAlignHorzEnum AlignHorz { get; set; }
		ImageAlignVertEnum AlignVert { get; set; }
		bool StretchHorz { get; set; }
		bool StretchVert { get; set; }
		bool KeepAspectRatio { get; set; }
		bool TileHorz { get; set; }
		bool TileVert { get; set; }
		bool BestFit { get; set; }
		string AlignHorzExpr { get; set; }
		string AlignVertExpr { get; set; }
		string StretchHorzExpr { get; set; }
		string StretchVertExpr { get; set; }
		string KeepAspectRatioExpr { get; set; }
		string TileHorzExpr { get; set; }
		string TileVertExpr { get; set; }
	}

	/// <summary>
	/// Offsets (spacing or padding) of the four sides, each with an optional expression.
	/// </summary>
	public interface IOffsets
	{
		Unit Left { get; set; }
		Unit Top { get; set; }
		Unit Right { get; set; }
		Unit Bottom { get; set; }
		/// <summary>Sets all four sides.</summary>
		Unit All { set; }
		string LeftExpr { get; set; }
		string TopExpr { get; set; }
		string RightExpr { get; set; }
		string BottomExpr { get; set; }
	}

	/// <summary>
	/// Borders of the four sides and the corner radii, each with an optional expression.
	/// </summary>
	public interface IBorders
	{
		LineDef Left { get; set; }
		LineDef Top { get; set; }
		LineDef Right { get; set; }
		LineDef Bottom { get; set; }
		/// <summary>Sets all four borders.</summary>
		LineDef All { set; }
		Unit RadiusX { get; set; }
		Unit RadiusY { get; set; }
		bool IsRound { get; }
		string LeftExpr { get; set; }
		string TopExpr { get; set; }
		string RightExpr { get; set; }
		string BottomExpr { get; set; }
		string RadiusXExpr { get; set; }
		string RadiusYExpr { get; set; }
	}

	/// <summary>
	/// Grid lines of a table: the outer lines and the inner vertical and horizontal lines, each
	/// with an optional expression.
	/// </summary>
	public interface IGridLines
	{
		LineDef Left { get; set; }
		LineDef Top { get; set; }
		LineDef Right { get; set; }
		LineDef Bottom { get; set; }
		LineDef Vert { get; set; }
		LineDef Horz { get; set; }
		/// <summary>Sets all six lines.</summary>
		LineDef All { set; }
		string LeftExpr { get; set; }
		string TopExpr { get; set; }
		string RightExpr { get; set; }
		string BottomExpr { get; set; }
		string VertExpr { get; set; }
		string HorzExpr { get; set; }
	}

	/// <summary>
	/// Shadow of an object, each value with an optional expression.
	/// </summary>
	public interface IShadow
	{
		float Transparency { get; set; }
		float Size { get; set; }
		Unit Distance { get; set; }
		float Angle { get; set; }
		Color Color { get; set; }
		string TransparencyExpr { get; set; }
		string SizeExpr { get; set; }
		string DistanceExpr { get; set; }
		string AngleExpr { get; set; }
		string ColorExpr { get; set; }
	}
}
