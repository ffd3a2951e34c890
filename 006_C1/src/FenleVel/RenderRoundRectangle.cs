using System;
using System.Windows;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.ComponentModel;
using C1.FenleVel.Serialization;
using C1.FenleVel.DataBinding;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using Size = System.Drawing.Size;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents the specified rectangle with rounded corners to be rendered on the report.
	/// </summary>
	public class RenderRoundRectangle : RenderRectangle 
	{
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		public RenderRoundRectangle() : this((C1PrintDocument)null) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		public RenderRoundRectangle(Unit width, Unit height) : this((C1PrintDocument)null, width, height) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		public RenderRoundRectangle(Unit width, Unit height, LineDef shapeLine) : this((C1PrintDocument)null, width, height, shapeLine) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillColor">The color used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit width, Unit height, LineDef shapeLine, Color shapeFillColor) : this((C1PrintDocument)null, width, height, shapeLine, shapeFillColor) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillBrush">The brush used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush) : this((C1PrintDocument)null, width, height, shapeLine, shapeFillBrush) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height) : this((C1PrintDocument)null, x, y, width, height) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine) : this((C1PrintDocument)null, x, y, width, height, shapeLine) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillColor">The color used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Color shapeFillColor) : this((C1PrintDocument)null, x, y, width, height, shapeLine, shapeFillColor) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillBrush">The brush used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush) : this((C1PrintDocument)null, x, y, width, height, shapeLine, shapeFillBrush) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="ellipseWidth">The x-axis diameter of the ellipse used to round the corners</param>
		/// <param name="ellipseHeight">The y-axis diameter of the ellipse used to round the corners.</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillColor">The color used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height, 
			Unit ellipseWidth, Unit ellipseHeight,
			LineDef shapeLine, Color shapeFillColor) : this((C1PrintDocument)null, x, y, width, height, ellipseWidth, ellipseHeight, shapeLine, shapeFillColor) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="width">The width of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the rectangle, in twips (1/1440 inch).</param>
		/// <param name="ellipseWidth">The x-axis diameter of the ellipse used to round the corners</param>
		/// <param name="ellipseHeight">The y-axis diameter of the ellipse used to round the corners.</param>
		/// <param name="shapeLine">The border of the rectangle.</param>
		/// <param name="shapeFillBrush">The brush used to fill the rectangle.</param>
		public RenderRoundRectangle(Unit x, Unit y, Unit width, Unit height, 
			Unit ellipseWidth, Unit ellipseHeight,
			LineDef shapeLine, Brush shapeFillBrush) : this((C1PrintDocument)null, x, y, width, height, ellipseWidth, ellipseHeight, shapeLine, shapeFillBrush) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document) : base(document) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit width, Unit height) : base(document, width, height) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine) : base(document, width, height, shapeLine) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillColor">Specifies the color used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine, Color shapeFillColor) : base(document, width, height, shapeLine, shapeFillColor) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillBrush">Specifies the brush used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush) : base(document, width, height, shapeLine, shapeFillBrush) {}
		

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height) : base(document, x, y, width, height) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine) : base(document, x, y, width, height, shapeLine) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillColor">Specifies the color used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Color shapeFillColor) : base(document, x, y, width, height, shapeLine, shapeFillColor) {}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillBrush">Specifies the brush used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, LineDef shapeLine, Brush shapeFillBrush) : base(document, x, y, width, height, shapeLine, shapeFillBrush) {}
		
		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="ellipseWidth">The x-axis diameter of the ellipse used to round the corners</param>
		/// <param name="ellipseHeight">The y-axis diameter of the ellipse used to round the corners.</param>
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillColor">Specifies the color used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, 
			Unit ellipseWidth, Unit ellipseHeight,
			LineDef shapeLine, Color shapeFillColor) : this(document, x, y, width, height, shapeLine, shapeFillColor) 
		{
			// Sets the corner ellipse after the chained constructor has built the shape props,
			// because RoundRectangle casts Shape and needs the props object made by CreateProps to
			// exist first.
			this.RoundRectangle.EllipseWidth = ellipseWidth;
			this.RoundRectangle.EllipseHeight = ellipseHeight;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="RenderRoundRectangle"/> class.
		/// </summary>
		/// <remarks>
		/// Use this constructor when creating a <see cref="RenderRoundRectangle"/> instance used
		/// as a preview page background decoration.
		/// </remarks>
		/// <param name="x">The x-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the object, in twips(1/1440 inch).</param>
		/// <param name="width">The width of the object, in twips (1/1440 inch).</param>
		/// <param name="height">The height of the object, in twips (1/1440 inch).</param> 
		/// <param name="ellipseWidth">The x-axis diameter of the ellipse used to round the corners.</param>
		/// <param name="ellipseHeight">The y-axis diameter of the ellipse used to round the corners.</param>
		/// <param name="shapeLine">The border of the object.</param>
		/// <param name="shapeFillBrush">Specifies the brush used to fill the rectangle.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RenderRoundRectangle(C1PrintDocument document, Unit x, Unit y, Unit width, Unit height, 
			Unit ellipseWidth, Unit ellipseHeight, 
			LineDef shapeLine, Brush shapeFillBrush) : base(document, x, y, width, height, shapeLine, shapeFillBrush) 
		{
			// Unlike the Color overload, this one chains straight to the base constructor, so the
			// corner ellipse is the only thing set here beyond what the base stores.
			this.RoundRectangle.EllipseWidth = ellipseWidth;
			this.RoundRectangle.EllipseHeight = ellipseHeight;
		}

		/// <summary>
		/// Creates a new shape props object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override ShapeProps CreateProps()
		{
			// Overridden so that Shape always holds a RoundRectangleProps; the cast in the
			// RoundRectangle property depends on this and would throw if a different props type
			// were created.
			return new RoundRectangleProps();
		}

		/// <summary>
		/// Gets an object that represents the shape properties of a <see cref="RenderRoundRectangle"/>.
		/// </summary>
		public RoundRectangleProps RoundRectangle 
		{
			// The cast holds only because CreateProps returns RoundRectangleProps; a subclass that
			// overrides CreateProps with another type breaks this getter.
			get { return (RoundRectangleProps) this.Shape; }
		}

		internal override RenderFragment InternalBuildFragment()
		{
			// A round rectangle gets its own fragment type, and its children are then processed
			// into that fragment before it is returned.
			RenderFragment fragment = new RenderRoundRectangleFragment(this);
			BuildMainFragmentProcessChildren(fragment);
			return fragment;
		}

		/// <summary>
		/// Draws the shape.
		/// </summary>
		/// <param name="g">The graphic surface of the fragment.</param>
		/// <param name="rectanglePx">The bounding rectangle.</param>
		/// <param name="shadowPenPx">The shadow line dimensions.</param>
		/// <param name="shadowFillPx">The shadow fill dimensions.</param>
		/// <param name="shapeParams">The shape parameters.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalDrawShape(Graphics g, Rectangle rectanglePx, Rectangle shadowPenPx, Rectangle shadowFillPx, RenderShapeBase.ShapeParams shapeParams)
		{
			// The shadow is drawn before the shape so that the fill and border paint over it and
			// only the offset part stays visible.
			if(shapeParams.ShadowVisible)
			{
				// With a fill, the shadow is a solid filled path; without one, only the outline is
				// shadowed, using the shape's own pen.
				if(this.Style.IsHasShapeFill(shapeParams.Context))
				{
					// Corner ellipse sizes are scaled by the shadow's size factor and converted
					// from resolved units to device pixels, then half the pen width is added so
					// the shadow corners follow the outside of the border. For example, a 100 px
					// ellipse with factor 1.1 and a 4 px pen gives 110 + 2 = 112 px.
					Size shadowFillSize = new Size(
						Document.FromRU(RoundRectangle.ResolvedEllipseWidth * shapeParams.ShadowParams.SizeKoef, g.DpiX, false) + (shapeParams.PenWidth / 2),
						Document.FromRU(RoundRectangle.ResolvedEllipseHeight * shapeParams.ShadowParams.SizeKoef, g.DpiY, false) + (shapeParams.PenWidth / 2)
						);

					using(System.Drawing.Drawing2D.GraphicsPath shadowPath = GraphicsUtils.CreateRoundRectPath(shadowFillPx, shadowFillSize))
					{
						using (SolidBrush shadowBrush = new SolidBrush(GraphicsUtils.ConvertColor(shapeParams.ShadowParams.Color)))
							g.FillPath(shadowBrush, shadowPath);
					}
				}
				else if (shapeParams.Pen != null)
				{
					// No half-pen padding here, because the shadow outline is stroked with the
					// same pen width and is centered on the path just as the border is.
					Size shadowPenSize = new Size(
						Document.FromRU(RoundRectangle.ResolvedEllipseWidth * shapeParams.ShadowParams.SizeKoef, g.DpiX, false),
						Document.FromRU(RoundRectangle.ResolvedEllipseHeight * shapeParams.ShadowParams.SizeKoef, g.DpiY, false)
						);
					
					using(System.Drawing.Drawing2D.GraphicsPath shadowPath = GraphicsUtils.CreateRoundRectPath(shadowPenPx, shadowPenSize))
					{
						// The shadow outline is drawn in the shadow color with a transparent
						// background color.
						shapeParams.Pen.DrawPath(g, shapeParams.PenWidth, shapeParams.ShadowParams.Color, RenderShapeBase.c_TransparentColor, shadowPath, true, true);
					}
				}
			}

			// The main shape uses the unscaled ellipse size, converted separately per axis so that
			// devices whose horizontal and vertical DPI differ still get correct corners.
			Size shapeSize = new Size(
				Document.FromRU(RoundRectangle.ResolvedEllipseWidth, g.DpiX, false),
				Document.FromRU(RoundRectangle.ResolvedEllipseHeight, g.DpiY, false)
				);
            
			using(System.Drawing.Drawing2D.GraphicsPath shapePath = GraphicsUtils.CreateRoundRectPath(rectanglePx, shapeSize))
			{
				// Draw the brush
				if(this.Style.IsHasShapeFill(shapeParams.Context))
				{
					// The current clip is saved so it can be restored after clipping to the
					// rounded path; the fill is drawn as a full rectangle and relies on the clip
					// to cut off the corners.
					Region prevRegion = g.Clip;
					try
					{
						g.SetClip(shapePath, System.Drawing.Drawing2D.CombineMode.Intersect);
						GraphicsUtils.FillRect(g, this.Style, shapeParams.Context, 
							52, 51,
							rectanglePx.X, rectanglePx.Y, rectanglePx.Width, rectanglePx.Height);
					}
					finally
					{
						// Restoring in finally keeps the caller's clip intact even if the fill
						// throws. Graphics.Clip returns a copy, so the saved region is disposed
						// here.
						g.SetClip(prevRegion, System.Drawing.Drawing2D.CombineMode.Replace);
						prevRegion.Dispose();
					}
				}
								
				// Draw the rectangle
				if (shapeParams.Pen != null)
				{
					// The border is stroked after the fill so that it stays on top of the fill and
					// is not covered by it.
					shapeParams.Pen.DrawPath(g, shapeParams.PenWidth, shapePath);
				}
			}
		}
	}
}
