using System.Drawing;

namespace C1.C1Rtf.Canvas
{
	/// <summary>
	/// The ShapeType.Seal autoshape. The default constructor uses start (0,0) and end (-1,-1) with
	/// a null container.
	/// </summary>
	internal class SealShape : FilledShape
	{
		public SealShape() : this(null, 0, 0, -1 , -1)
		{
		}

		public SealShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
		{
			this.StartPoint = new Point(x1, y1);
			this.EndPoint = new Point(x2, y2);
		}

		internal override ShapeType ShapeType
		{
			get
			{
				return ShapeType.Seal;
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
