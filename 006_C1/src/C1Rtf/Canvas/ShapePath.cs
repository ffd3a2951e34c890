/*
 * Defines the concrete canvas shape kinds, each deriving from FilledShape and reporting its kind
 * through the ShapeType and AnchorType overrides. PictureShape holds an image and sizes it in
 * twips from its pixel size and resolution. It can also fit the image into a cell by stretching,
 * scaling or clipping and then aligning it. The ribbon and text-effect shapes store only a start
 * point and an end point. TextBoxShape stores a rectangle or paragraph content, plus a link to a
 * following text box. Throughout, the public overloads pass a null container down to one
 * container-taking constructor, which is the only one that calls the base constructor.
 */
#region Using directives

using System;
using System.Drawing;

#endregion

namespace C1.C1Rtf.Canvas
{
    /// <summary>
    /// Image shape whose rectangle is given in twips; besides the image it carries display settings
    /// (view type, brightness, contrast), four clip amounts and a file name, and it is the only
    /// shape here that reports the Picture anchor type.
    /// </summary>
    internal class PictureShape : FilledShape
    {
        private Image                           _img;
        private PictureViewType                 _view;
        /// <summary>
        /// Brightness and contrast start at 0.5 in the internal constructor and are kept within 0
        /// to 1 by their setters.
        /// </summary>
        private float                           _brightness;
        private float                           _contrast;
        /// <summary>
        /// Clip amounts stay 0 unless set; the cell constructor fills them in the same twip units
        /// as the rectangle, giving how much of the placed image lies outside the cell on each
        /// side.
        /// </summary>
        private float                           _leftClip;
        private float                           _topClip;
        private float                           _rightClip;
        private float                           _bottomClip;
        /// <summary>
        /// Left null until assigned; the FileName getter turns null into an empty string.
        /// </summary>
        private string                          _fileName;

        /// <summary>
        /// With no image the chained constructor cannot measure a size, so the rectangle ends up as
        /// (0, 0, -1, -1).
        /// </summary>
        public PictureShape() : this(null, null, 0, 0, -1, -1)
        {
        }

        /// <summary>
        /// Places the image at the origin at its natural size in twips, because -1 width and height
        /// mean "take it from the image".
        /// </summary>
        public PictureShape(Image img) : this(null, img, 0, 0, -1, -1)
        {
        }

        public PictureShape(Image img, int x, int y) : this(null, img, x, y, -1, -1)
        {
        }

        /// <summary>
        /// A negative width or height is replaced by the image's natural size on that axis, so only
        /// one dimension needs to be given.
        /// </summary>
        public PictureShape(Image img, int x, int y, int width, int height) : this(null, img, x, y, width, height)
        {
        }

        public PictureShape(Image img, Rectangle rc) : this(null, img, rc.X, rc.Y, rc.Width, rc.Height)
        {
        }

        /// <summary>
        /// Fits the image into a cell of the given size, with the shape rectangle relative to the
        /// cell's top-left corner. It first runs the general constructor, which sets a natural-size
        /// rectangle, then replaces that rectangle at the end. The image must be non-null, since
        /// its size is read on the first step.
        /// </summary>
        public PictureShape(Image img, Size cellSize, System.Drawing.ContentAlignment align, ImageScaling scale) : this(null, img, 0, 0, -1, -1)
        {
            SizeF image = GetImageSizeInTwips(img);
            // Shrinks the cell width with rounding before any sizing, for example 2000 becomes
            // (int)(1700 + 0.5) = 1700; since Size is a value type only this local copy changes,
            // and the reduced width is used for stretching, scaling, alignment and clipping alike.
            cellSize.Width = (int)(cellSize.Width * 0.85f + 0.5f);
            // Stretch takes the cell size outright and Scale keeps the aspect ratio; any other
            // scaling value keeps the natural image size, which may then overflow the cell.
            switch (scale)
            {
                case ImageScaling.Stretch:
                    image = cellSize;
                    break;
                case ImageScaling.Scale:
                {
                    // The smaller ratio makes the whole image fit, e.g. a 3400 x 1000 image in a
                    // 1700 x 1000 cell gives min(0.5, 1) = 0.5 and so 1700 x 500; the int width
                    // divided by a float width is float division.
                    float ratio = Math.Min(cellSize.Width / image.Width, cellSize.Height / image.Height);
                    image.Width *= ratio;
                    image.Height *= ratio;
                    break;
                }
            }

            // The placement starts at the cell's top-left, which is also the result for the Top
            // alignments since they get no vertical offset below.
            RectangleF rc = new RectangleF(PointF.Empty, image);

            // Vertical placement: Bottom alignments move the image down by the spare height and
            // Middle ones by half of it, e.g. 1000 - 500 leaves 250 for a middle alignment; when
            // the image is taller than the cell the offset becomes negative.
            switch (align)
            {
                case System.Drawing.ContentAlignment.BottomCenter:
                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.BottomRight:
                    rc.Offset(0, cellSize.Height - image.Height);
                    break;
                case System.Drawing.ContentAlignment.MiddleCenter:
                case System.Drawing.ContentAlignment.MiddleLeft:
                case System.Drawing.ContentAlignment.MiddleRight:
                    rc.Offset(0, (cellSize.Height - image.Height) / 2);
                    break;
            }

            // Horizontal placement: Center shifts by half the spare width and Right by all of it,
            // while Left stays at zero; as above, a wider image yields a negative offset.
            switch (align)
            {
                case System.Drawing.ContentAlignment.BottomCenter:
                case System.Drawing.ContentAlignment.MiddleCenter:
                case System.Drawing.ContentAlignment.TopCenter:
                    rc.Offset((cellSize.Width - image.Width) / 2, 0);
                    break;
                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.MiddleLeft:
                case System.Drawing.ContentAlignment.TopLeft:
                    break;
                case System.Drawing.ContentAlignment.BottomRight:
                case System.Drawing.ContentAlignment.MiddleRight:
                case System.Drawing.ContentAlignment.TopRight:
                    rc.Offset(cellSize.Width - image.Width, 0);
                    break;
            }

            // Only in Clip mode is the rectangle cut back to the cell, and the amount removed on
            // each side is recorded in the clip properties. In other modes the rectangle can
            // extend beyond the cell.
            if (scale == ImageScaling.Clip)
            {
                // A negative top means the image starts above the cell, so that part is recorded
                // as TopClip and the rectangle is shortened to begin at 0.
                if (rc.Y < 0)
                {
                    TopClip = -rc.Y;
                    rc.Height += rc.Y;
                    rc.Y = 0;
                }
                // Example: a 2000-wide image centred in a 1700-wide cell sits at X = -150, so
                // LeftClip becomes 150 and the width 1850 from X = 0.
                if (rc.X < 0)
                {
                    LeftClip = -rc.X;
                    rc.Width += rc.X;
                    rc.X = 0;
                }
                // The left edge is already at 0 or more here, so continuing the example Right =
                // 1850 > 1700 gives RightClip 150 and width 1700.
                if (rc.Right > cellSize.Width)
                {
                    RightClip = rc.Right - cellSize.Width;
                    rc.Width = cellSize.Width - rc.X;
                }
                // Same trimming for the bottom edge, which is measured after any top trim has
                // moved Y to 0.
                if (rc.Bottom > cellSize.Height)
                {
                    BottomClip = rc.Bottom - cellSize.Height;
                    rc.Height = cellSize.Height - rc.Y;
                }
            }

            // Rectangle.Round rounds each float coordinate and size to the nearest integer before
            // storing.
            Rectangle = Rectangle.Round(rc);

        }

        /// <summary>
        /// General constructor used by all public image overloads. A negative width or height asks
        /// for the image's own size on that axis, but only when an image is present. With a null
        /// image the given values are stored as they are, including negatives.
        /// </summary>
        public PictureShape(IShapeContainer container, Image img, int x, int y, int width, int height) : this(container, img)
        {
            if (img != null && (width < 0 || height < 0))
            {
                Size s = GetImageSizeInTwips(img);
                if (width < 0)
                {
                    width = s.Width;
                }
                if (height < 0)
                {
                    height = s.Height;
                }
            }
            Rectangle = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Sets the image and the default brightness and contrast only, leaving the rectangle to
        /// the caller; the clip fields and view type keep their zero defaults.
        /// </summary>
        internal PictureShape(IShapeContainer container, Image img) : base(container)
        {
            _brightness = 0.5f;
            _contrast = 0.5f;
            _img = img;
        }

        /// <summary>
        /// Public code can read the image but only code inside the assembly can replace it.
        /// </summary>
        public Image Image
        {
            get { return _img; }
            internal set { _img = value; }
        }

        public PictureViewType ViewType
        {
            get { return _view; }
            set { _view = value; }
        }

        /// <summary>
        /// Clamps to 0 to 1, e.g. 1.3 is stored as 1 and -0.2 as 0.
        /// </summary>
        public float Brightness
        {
            get { return _brightness; }
            set { _brightness = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// Clamped exactly like Brightness.
        /// </summary>
        public float Contrast
        {
            get { return _contrast; }
            set { _contrast = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// The clip setters store any value unchanged; only the cell constructor computes them.
        /// </summary>
        public float LeftClip
        {
            get { return _leftClip; }
            set { _leftClip = value; }
        }

        public float RightClip
        {
            get { return _rightClip; }
            set { _rightClip = value; }
        }

        public float TopClip
        {
            get { return _topClip; }
            set { _topClip = value; }
        }

        public float BottomClip
        {
            get { return _bottomClip; }
            set { _bottomClip = value; }
        }

        /// <summary>
        /// Never returns null: an unset or null-assigned name reads back as String.Empty.
        /// </summary>
        public string FileName
        {
            get { return _fileName == null ? String.Empty : _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// These two overrides are how code elsewhere tells a picture frame from the other shape
        /// kinds here, since the constructors share their base.
        /// </summary>
        internal override ShapeType ShapeType { get { return ShapeType.PictureFrame; } }
        internal override AnchorType AnchorType { get { return AnchorType.Picture; } }

        /// <summary>
        /// Converts pixel dimensions to twips, 1440 per inch, using the image's dots-per-inch. A
        /// resolution of zero is treated as 96 so the division cannot be by zero.
        /// </summary>
        internal static Size GetImageSizeInTwips(Image img)
        {
            float hResolution = img.HorizontalResolution;
            float vResolution = img.VerticalResolution;
            if (hResolution == 0.0f)
                hResolution = 96;
            if (vResolution == 0.0f)
                vResolution = 96;

            // The cast to float keeps the product from being integer arithmetic; e.g. a 100-pixel
            // width at 96 dpi gives 100 * 1440 / 96 = 1500 twips, and a 72 dpi image of the same
            // width gives 2000.
            int width = (int)Math.Round((float)img.Width * 1440 / hResolution);
            int height = (int)Math.Round((float)img.Height * 1440 / vResolution);

            return new Size(width, height);
        }
    }

    /// <summary>
    /// Ribbon shape defined by two corner points rather than a rectangle; like every point-based
    /// shape here it adds no state of its own beyond what FilledShape holds.
    /// </summary>
    internal class RibbonShape : FilledShape
    {
        /// <summary>
        /// The default places the start point at (0, 0) and the end point at (-1, -1).
        /// </summary>
        public RibbonShape() : this(null, 0, 0, -1, -1)
        {
        }

        public RibbonShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public RibbonShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        /// <summary>
        /// The single constructor that reaches the base; the point and coordinate overloads forward
        /// here with a null container.
        /// </summary>
        public RibbonShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        /// <summary>
        /// The reported kind distinguishes this class from Ribbon2Shape, which is otherwise
        /// identical.
        /// </summary>
        internal override ShapeType ShapeType { get { return ShapeType.Ribbon; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Second ribbon variant, built the same way from a start and an end point and differing only
    /// in its ShapeType.
    /// </summary>
    internal class Ribbon2Shape : FilledShape
    {
        public Ribbon2Shape() : this(null, 0, 0, -1, -1)
        {
        }

        public Ribbon2Shape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public Ribbon2Shape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        /// <summary>
        /// Stores the two points through the inherited StartPoint and EndPoint properties after the
        /// base constructor has run.
        /// </summary>
        public Ribbon2Shape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.Ribbon2; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Ellipse ribbon variant, defined by two points and otherwise identical to the plain ribbons.
    /// </summary>
    internal class EllipseRibbonShape : FilledShape
    {
        public EllipseRibbonShape() : this(null, 0, 0, -1, -1)
        {
        }

        public EllipseRibbonShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public EllipseRibbonShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public EllipseRibbonShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.EllipseRibbon; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Second ellipse ribbon variant; only its ShapeType value sets it apart.
    /// </summary>
    internal class EllipseRibbon2Shape : FilledShape
    {
        public EllipseRibbon2Shape() : this(null, 0, 0, -1, -1)
        {
        }

        public EllipseRibbon2Shape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public EllipseRibbon2Shape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public EllipseRibbon2Shape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.EllipseRibbon2; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text box shape positioned by a rectangle instead of two points, optionally chained to a
    /// following text box.
    /// </summary>
    internal class TextBoxShape : FilledShape
    {
        /// <summary>
        /// Reference to another text box; it starts as null and the setter accepts any value,
        /// including null.
        /// </summary>
        private TextBoxShape    _nextTextBox;

        /// <summary>
        /// The default rectangle is (0, 0, -1, -1), matching the other default constructors.
        /// </summary>
        public TextBoxShape() : this(null, null, 0, 0, -1, -1)
        {
        }

        public TextBoxShape(string text) : this(null, text, 0, 0, -1, -1)
        {
        }

        public TextBoxShape(string text, int x, int y) : this(null, text, x, y, -1, -1)
        {
        }

        public TextBoxShape(string text, int x, int y, int width, int height) : this(null, text, x, y, width, height)
        {
        }

        /// <summary>
        /// Sets only the rectangle from the given position and size, which are stored as given with
        /// no substitution for negatives.
        /// </summary>
        public TextBoxShape(IShapeContainer container, string text, int x, int y, int width, int height) : base(container)
        {
            Rectangle = new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Builds the text box around existing paragraph content and leaves the rectangle
        /// untouched, unlike the public constructors.
        /// </summary>
        internal TextBoxShape(IShapeContainer container, C1.C1Rtf.Object.RtfParagraphContent content) : base(container)
        {
            Content = content;
        }

        public TextBoxShape NextTextBox
        {
            get { return _nextTextBox; }
            set { _nextTextBox = value; }
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextBox; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// First of the text-effect shapes; all of them store a start and an end point and differ only
    /// in the ShapeType they return, with the Default anchor type.
    /// </summary>
    internal class TextSimpleShape : FilledShape
    {
        public TextSimpleShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextSimpleShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextSimpleShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        /// <summary>
        /// Same forwarding pattern as the ribbons: every public overload ends here with a null
        /// container.
        /// </summary>
        public TextSimpleShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextSimple; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextOctagon; construction is the same two-point pattern.
    /// </summary>
    internal class TextOctagonShape : FilledShape
    {
        public TextOctagonShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextOctagonShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextOctagonShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextOctagonShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextOctagon; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextHexagon.
    /// </summary>
    internal class TextHexagonShape : FilledShape
    {
        public TextHexagonShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextHexagonShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextHexagonShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextHexagonShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextHexagon; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextCurve.
    /// </summary>
    internal class TextCurveShape : FilledShape
    {
        public TextCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextWave.
    /// </summary>
    internal class TextWaveShape : FilledShape
    {
        public TextWaveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextWaveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextWaveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextWaveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextWave; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextRing.
    /// </summary>
    internal class TextRingShape : FilledShape
    {
        public TextRingShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextRingShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextRingShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextRingShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextRing; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextOnCurve.
    /// </summary>
    internal class TextOnCurveShape : FilledShape
    {
        public TextOnCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextOnCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextOnCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextOnCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextOnCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextOnRing.
    /// </summary>
    internal class TextOnRingShape : FilledShape
    {
        public TextOnRingShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextOnRingShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextOnRingShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextOnRingShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextOnRing; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextPlainText.
    /// </summary>
    internal class TextPlainTextShape : FilledShape
    {
        public TextPlainTextShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextPlainTextShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextPlainTextShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextPlainTextShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextPlainText; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextStop.
    /// </summary>
    internal class TextStopShape : FilledShape
    {
        public TextStopShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextStopShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextStopShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextStopShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextStop; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextTriangle; its counterpart below reports TextTriangleInverted.
    /// </summary>
    internal class TextTriangleShape : FilledShape
    {
        public TextTriangleShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextTriangleShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextTriangleShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextTriangleShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextTriangle; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Inverted triangle text effect, stored the same way as the upright one.
    /// </summary>
    internal class TextTriangleInvertedShape : FilledShape
    {
        public TextTriangleInvertedShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextTriangleInvertedShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextTriangleInvertedShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextTriangleInvertedShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextTriangleInverted; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextChevron.
    /// </summary>
    internal class TextChevronShape : FilledShape
    {
        public TextChevronShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextChevronShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextChevronShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextChevronShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextChevron; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Inverted chevron text effect.
    /// </summary>
    internal class TextChevronInvertedShape : FilledShape
    {
        public TextChevronInvertedShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextChevronInvertedShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextChevronInvertedShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextChevronInvertedShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextChevronInverted; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextRingInside; the next class reports TextRingOutside.
    /// </summary>
    internal class TextRingInsideShape : FilledShape
    {
        public TextRingInsideShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextRingInsideShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextRingInsideShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextRingInsideShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextRingInside; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextRingOutside.
    /// </summary>
    internal class TextRingOutsideShape : FilledShape
    {
        public TextRingOutsideShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextRingOutsideShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextRingOutsideShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextRingOutsideShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextRingOutside; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextArchUpCurve.
    /// </summary>
    internal class TextArchUpCurveShape : FilledShape
    {
        public TextArchUpCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextArchUpCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextArchUpCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextArchUpCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextArchUpCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextArchDownCurve.
    /// </summary>
    internal class TextArchDownCurveShape : FilledShape
    {
        public TextArchDownCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextArchDownCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextArchDownCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextArchDownCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextArchDownCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextCircleCurve.
    /// </summary>
    internal class TextCircleCurveShape : FilledShape
    {
        public TextCircleCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextCircleCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextCircleCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextCircleCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextCircleCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }

    /// <summary>
    /// Text effect reporting TextButtonCurve, the last of the two-point shapes.
    /// </summary>
    internal class TextButtonCurveShape : FilledShape
    {
        public TextButtonCurveShape() : this(null, 0, 0, -1, -1)
        {
        }

        public TextButtonCurveShape(Point pt1, Point pt2) : this(null, pt1.X, pt1.Y, pt2.X, pt2.Y)
        {
        }

        public TextButtonCurveShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2)
        {
        }

        public TextButtonCurveShape(IShapeContainer container, int x1, int y1, int x2, int y2) : base(container)
        {
            StartPoint = new Point(x1, y1);
            EndPoint = new Point(x2, y2);
        }

        internal override ShapeType ShapeType { get { return ShapeType.TextButtonCurve; } }
        internal override AnchorType AnchorType { get { return AnchorType.Default; } }
    }
}
