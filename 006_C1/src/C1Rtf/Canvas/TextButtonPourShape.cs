/*
 * A filled canvas shape that reports ShapeType.TextButtonPour with default anchoring; every
 * constructor funnels into the container overload, which stores both corner points.
 */
using System.Drawing;

namespace C1.C1Rtf.Canvas
{
	internal class TextButtonPourShape : FilledShape
	{
		public TextButtonPourShape() : this(null, 0, 0, -1 , -1)
		{
		}

		public TextButtonPourShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}

		public TextButtonPourShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
		{
		}

		/// <summary>
		/// The container may be null, and the base constructor runs before StartPoint and EndPoint
		/// are assigned.
		/// </summary>
		public TextButtonPourShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
		{
			this.StartPoint = new Point(x1, y1);
			this.EndPoint = new Point(x2, y2);
		}

		internal override ShapeType ShapeType
		{
			get
			{
				return ShapeType.TextButtonPour;
			}
		}

		internal override AnchorType AnchorType
		{
			get
			{
				return AnchorType.Default;
			}
		}
	}
}
