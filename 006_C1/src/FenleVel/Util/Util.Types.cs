/*
 * Text layout helpers: break opportunity kinds, UTF-16 surrogate kinds, and an inline object that
 * can be sized and drawn at four separate corner points.
 */
using System.Drawing;

namespace C1.FenleVel.Util
{
	internal enum C1BreakOpportunityEnum : byte
	{
		Prohibited,
		Indirect,
		Direct,
	}

	internal enum C1SurrogateTypeEnum : byte
	{
		None,
		High,
		Low,
	}

	internal interface IC1TextInlineObject
	{
		SizeD GetSize();
		void Draw(Graphics graphics, PointD topLeft, PointD topRight, PointD bottomRight, PointD bottomLeft);
	}
}
