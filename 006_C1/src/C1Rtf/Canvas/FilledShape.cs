/*
 * Base for shapes that hold text content and can be filled, plus four action-button shapes built
 * on it. FilledShape adds a paragraph content object, a fill color and a fill object made only on
 * demand, and keeps its text fitting and wrapping switches as bits in the inherited Options flags.
 * Each button class only funnels its constructors into the container overload, which sets the two
 * corner points.
 */
using System;
using C1.C1Rtf.Object;
using System.Drawing;

namespace C1.C1Rtf.Canvas
{
	internal abstract class FilledShape : DrawingShape
	{
		/// <summary>
		/// Created in the container constructor, so every FilledShape starts with a content object;
		/// the internal setter can replace it.
		/// </summary>
		private RtfParagraphContent _content;
        private Color _fillColor = Color.Transparent;
        /// <summary>
        /// Stays null until IsFilled is set to true; Fill exposes it read-only.
        /// </summary>
        private DrawingFill _fill;

		#region Constructor
		/// <summary>
		/// Chains to the container overload with null so the content object is still created.
		/// </summary>
		internal FilledShape() : this(null)
		{
			
		}

		internal FilledShape(IShapeContainer container) : base(container)
		{
			_content = new RtfParagraphContent(null);
		}
		#endregion

		#region FilledShape Members

		public C1.C1Rtf.Object.RtfParagraphContent Content
		{
			get
			{
				return _content;
			}
			internal set
			{
				_content = value;
			}
		}

		internal Color FillColor
		{
			get
			{
				return _fillColor;
			}
			set
			{
				_fillColor = value;
			}
		}

        public bool IsFilled
        {
            get
            {
                return _fill != null;
            }
            set
            {
                // Acts only on a change: setting true again keeps the current fill and its
                // settings, while setting false drops the object, so a later true starts from a
                // fresh DrawingFill.
                if (value != IsFilled)
                {
                    _fill = value ? new DrawingFill(this) : null;
                }
            }
        }

        /// <summary>
        /// Null whenever IsFilled is false; with no setter, the fill is made only through IsFilled.
        /// </summary>
        public DrawingFill Fill
        {
            get
            {
                return _fill;
            }
        }

        /// <summary>
        /// Gets or sets wheteher the shape fit the shape to text.
        /// </summary>
        public bool IsFitShapeToText
		{
			get
			{
				// Reads just the fAutoTextMargin bit of Options; other bits do not affect the
				// result.
				return (Options & ShapeFlags.fAutoTextMargin) != 0;
			}
			set
			{
				if (value)
				{
					Options |= ShapeFlags.fAutoTextMargin;
				}
				else
				{
					// Clears only this bit; for example, Options holding fAutoTextMargin and
					// fWrapText keeps fWrapText.
					Options &= ~ShapeFlags.fAutoTextMargin;
				}
			}
		}

        /// <summary>
        /// Gets or sets wheteher the shape fit text to shape.
        /// </summary>
        public bool IsFitTextToShape
		{
			get 
			{ 
				return (Options & ShapeFlags.fFitTextToShape) != 0; 
			}
			set
			{
				if (value)
				{
					Options |= ShapeFlags.fFitTextToShape;
				}
				else
				{
					Options &= ~ShapeFlags.fFitTextToShape;
				}
			}
		}

        /// <summary>
        /// Gets or sets wheteher the text of a shape will wrap around shape bounds.
        /// </summary>
        public bool IsWrapText
		{
			get 
			{
				return (Options & ShapeFlags.fWrapText) != 0;
			}
			set
			{
				if (value)
				{
					Options |= ShapeFlags.fWrapText;
				}
				else
				{
					Options &= ~ShapeFlags.fWrapText;
				}
			}
		}
	
		#endregion
	}


	internal class ActionButtonBlankShape : FilledShape
	{
		/// <summary>
		/// Start (0,0) and end (-1,-1) give Left and Top of -1 and a Width and Height of 1.
		/// </summary>
		public ActionButtonBlankShape()
			: this(null, 0, 0, -1, -1) 
		{
		}

		public ActionButtonBlankShape(System.Drawing.Point pt1, System.Drawing.Point pt2)
			: this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}

		public ActionButtonBlankShape(
			int x1,
			int y1,
			int x2,
			int y2) : this(null, x1, y1, x2, y2)
		{
		}

		/// <summary>
		/// All other constructors end here; bounds are derived from the two points with Min, Max
		/// and Abs, so either corner order works.
		/// </summary>
		public ActionButtonBlankShape(
			IShapeContainer container,
			int x1,
			int y1,
			int x2,
			int y2) : base(container)
		{
			StartPoint = new Point(x1, y1);
			EndPoint = new Point(x2, y2);
		}
		/// <summary>
		/// Differs per subclass and is what tells the button kinds apart.
		/// </summary>
		internal override ShapeType ShapeType
		{
			get 
			{ 
			  return C1.C1Rtf.Canvas.ShapeType.ActionButtonBlank;
			}
		}

		/// <summary>
		/// Same value in all four button shapes.
		/// </summary>
		internal override AnchorType AnchorType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.AnchorType.Default;
			}
		}
			
	}

	internal class ActionButtonHomeShape : FilledShape
	{
		public ActionButtonHomeShape()
			: this(null, 0, 0, -1, -1) 
		{
		}

		public ActionButtonHomeShape(System.Drawing.Point pt1, System.Drawing.Point pt2)
			: this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}

		public ActionButtonHomeShape(
			int x1,
			int y1,
			int x2,
			int y2) : this(null, x1, y1, x2, y2)
		{
		}

		public ActionButtonHomeShape(
			IShapeContainer container,
			int x1,
			int y1,
			int x2,
			int y2) : base(container)
		{
			StartPoint = new Point(x1, y1);
			EndPoint = new Point(x2, y2);
		}

		internal override ShapeType ShapeType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.ShapeType.ActionButtonHome;
			}
		}

		internal override AnchorType AnchorType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.AnchorType.Default;
			}
		}
	}

	internal class ActionButtonHelpShape : FilledShape
	{
		public ActionButtonHelpShape()
			: this(null, 0, 0, -1, -1) 
		{
		}

		public ActionButtonHelpShape(System.Drawing.Point pt1, System.Drawing.Point pt2)
			: this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}

		public ActionButtonHelpShape(
			int x1,
			int y1,
			int x2,
			int y2) : this(null, x1, y1, x2, y2)
		{
		}

		public ActionButtonHelpShape(
			IShapeContainer container,
			int x1,
			int y1,
			int x2,
			int y2) : base(container)
		{
			StartPoint = new Point(x1, y1);
			EndPoint = new Point(x2, y2);
		}
		internal override ShapeType ShapeType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.ShapeType.ActionButtonHelp;
			}
		}

		internal override AnchorType AnchorType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.AnchorType.Default;
			}
		}
	}

	internal class ActionButtonInformationShape : FilledShape
	{
		public ActionButtonInformationShape()
			: this(null, 0, 0, -1, -1) 
		{
		}

		public ActionButtonInformationShape(System.Drawing.Point pt1, System.Drawing.Point pt2)
			: this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
		{
		}

		public ActionButtonInformationShape(
			int x1,
			int y1,
			int x2,
			int y2) : this(null, x1, y1, x2, y2)
		{
		}

		public ActionButtonInformationShape(
			IShapeContainer container,
			int x1,
			int y1,
			int x2,
			int y2) : base(container)
		{
			StartPoint = new Point(x1, y1);
			EndPoint = new Point(x2, y2);
		}

		/// <summary>
		/// Only this returned ShapeType distinguishes the class from the other three buttons.
		/// </summary>
		internal override ShapeType ShapeType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.ShapeType.ActionButtonInformation;
			}
		}

		internal override AnchorType AnchorType
		{
			get 
			{ 
				return C1.C1Rtf.Canvas.AnchorType.Default;
			}
		}
	}
}
