/*
 * Models drawing objects placed on a worksheet and converts them to and from a table of numeric
 * property ids and int values. XLShape holds position, line, fill, rotation and option state. Its
 * ParseProperties reads such a table into those fields, and CreateProperties writes back only
 * values that differ from the constructor defaults, so a shape read and rewritten keeps the same
 * non-default entries. XLOpaqueShape keeps the whole table as it was read, while XLPictureShape
 * adds image, crop, brightness, contrast and view handling on top of the base properties.
 * ShapeCollection stores shapes for one sheet, identifies them by Id and assigns its sheet to each
 * shape it inserts.
 */
using System;
using System.Collections;

using System.Drawing;

namespace C1.C1Excel
{
   /// <summary>
   /// Base for sheet shapes; derived classes supply ShapeType, AnchorType, IsClientTextbox and
   /// IsEmpty, which the option flag defaults and the collection's insert logic depend on.
   /// </summary>
   internal abstract class XLShape: System.ICloneable
   {
      // object/shape parameters
      internal XLSheet _sheet;
      /// <summary>
      /// Starts at -1 from the constructor; ShapeCollection finds, checks and removes shapes by
      /// this value, so shapes sharing an Id are treated as one.
      /// </summary>
      internal int _id;
      internal int _row, _col;
      /// <summary>
      /// _start and _end are two opposite corners in either order; Rectangle normalizes them, so
      /// _start need not be the top-left.
      /// </summary>
      private Point _start;
      private Point _end;
      private object _tag; // internal use (controls)
      private float _rotation;
      private string _hyperlink;
      private ShapeFlags _options;
      private float _lineWidth;
      private Color _lineColor;
      private XLShapeLineStyleEnum _lineStyle;
      private XLShapeDashedLineStyleEnum _dashedLineStyle;
      private Color _foreColor;
      private Color _fillColor;
      /// <summary>
      /// Kept in the range 0 to 65536 by FillOpacity; 65536 is the value CreateProperties treats as
      /// default and does not write.
      /// </summary>
      private int _fillOpacity;
      private string _name;
      private string _description;
      private OpaqueRecord _link;
      private byte[] _childAnchorData;
      private ObjectOptionFlags _objOptionFlags;
      /// <summary>
      /// -1 means unset, in which case the getter derives a value from the shape and anchor types.
      /// </summary>
      private long _objOptionExFlags;
        
      /// <summary>
      /// These defaults are the baseline CreateProperties compares against: transparent fore and
      /// fill, black line, opacity 65536, so a fresh shape writes none of those entries.
      /// </summary>
      internal XLShape()
      {
         _objOptionFlags = ObjectOptionFlags.Locked | ObjectOptionFlags.Printable | ObjectOptionFlags.AutoFill | ObjectOptionFlags.AutoLine;
         _foreColor = Color.Transparent;
         _fillColor = Color.Transparent;
         _lineColor = Color.Black;
         _fillOpacity = 1 << 16;
         _objOptionExFlags = -1;
         _id = -1;
      }

      internal XLShape(XLSheet sheet)
         : this()
      {
         _sheet = sheet;
      }

      #region System.ICloneable Members

      /// <summary>
      /// Explicit interface implementation forwards to the virtual Clone, so overrides in derived
      /// classes also apply through ICloneable.
      /// </summary>
      object System.ICloneable.Clone()
      {
         return Clone();
      }

      #endregion

      #region Public members
       public int Id
		{
			get { return _id; }
		}

      public int Row
      {
         get{return _row;}
      }

      public int Column
      {
         get{return _col;}
      }
      public XLSheet Sheet
      {
         get { return _sheet; }
      }

      public C1XLBook Workbook
      {
         // Null when the shape is not attached to a sheet, as after Clone.
         get { return _sheet == null ? null : _sheet.Book; }
      }

      public Rectangle Rectangle
      {
         get
         {
            // Taking the min of each coordinate and the absolute differences makes the result
            // independent of corner order: start (100,50) and end (20,10) give X 20, Y 10, width
            // 80, height 40.
            Point pt = new Point(Math.Min(_start.X, _end.X), Math.Min(_start.Y, _end.Y));
            int height = Math.Abs(_start.Y - _end.Y);
            int width = Math.Abs(_start.X - _end.X);
            return new Rectangle(pt.X, pt.Y, width, height);
         }
         set
         {
            // Skipping an equal rectangle keeps the corner order already stored in _start and
            // _end; otherwise start becomes the top-left and end the bottom-right.
            if (value != Rectangle)
            {
               _start = value.Location;
               _end = new Point(value.Right, value.Bottom);
            }
         }
      }
      public float Rotation
      {
         get
         {
            return _rotation;
         }

         set
         {
            _rotation = value;
         }
      }
      public float LineWidth
      {
         get
         {
            return _lineWidth;
         }
         set
         {
            _lineWidth = value;
         }
      }
      public Color LineColor
      {
         get
         {
            return _lineColor;
         }
         set
         {
            _lineColor = value;
         }
      }
      public XLShapeLineStyleEnum LineStyle
      {
         get
         {
            return _lineStyle;
         }
         set
         {
            _lineStyle = value;
         }
      }
      public XLShapeDashedLineStyleEnum DashedLineStyle
      {
         get
         {
            return _dashedLineStyle;
         }
         set
         {
            _dashedLineStyle = value;
         }
      }
      internal Color ForeColor
      {
         get{return _foreColor;}
         set{_foreColor = value;}
      }
      internal Color FillColor
      {
         get{return _fillColor;}
         set{_fillColor = value;}
      }
      internal int FillOpacity
      {
         get{return _fillOpacity;}
         // Clamps to 0..65536: 70000 stores 65536 and -5 stores 0.
         set{_fillOpacity = Math.Max(0, Math.Min(value, 1 << 16));}
      }
      public string Hyperlink
      {
         // Null is reported as an empty string, as with Name and Description.
         get{return _hyperlink==null?string.Empty:_hyperlink;}
         set{_hyperlink = value;}
      }
      internal object Tag
      {
         get{return _tag;}
         set{_tag = value;}
      }

      internal Point StartPoint
      {
         get{return _start;}
         set{_start = value;}
      }

      internal Point EndPoint
      {
         get{return _end;}
         set{_end = value;}
      }

      internal string Name
      {
         get{return _name==null?string.Empty:_name;}
         set{_name = value;}
      }

      internal string Description
      {
         get{return _description==null?string.Empty:_description;}
         set{_description = value;}
      }

      internal ShapeFlags Options
      {
         get { return _options; }
         set { _options = value; }
      }

      internal OpaqueRecord LinkRecord
      {
         get { return _link; }
         set { _link = value; }
      }

      internal byte[] ChildAnchorData
      {
         get { return _childAnchorData; }
         set { _childAnchorData = value; }
      }

      internal ObjectOptionFlags ObjectOptionFlags
      {
         get { return _objOptionFlags; }
         set { _objOptionFlags = value; }
      }

      internal long ObjectOptionExFlags
      {
         get
         {
            // An explicitly set or parsed value wins; the constants below are only returned when
            // none was assigned.
            if (_objOptionExFlags != -1)
               return _objOptionExFlags;

            switch (ShapeType)
            {
               case ShapeType.TextBox:
               case ShapeType.Rectangle:
               case ShapeType.RoundRectangle:
                  // For TextBox, Rectangle and RoundRectangle the default depends on whether
                  // AnchorType is Comment.
                  if (AnchorType == AnchorType.Comment)
                     return 386220295615153888;
                  else
                     return 96906900442913604;
               case ShapeType.PictureFrame:
                  return 19860828;
               default:
                  return 19859168;
            }
         }
         set{_objOptionExFlags = value;}
      }
      #endregion

      #region Public abstract/virtual members

      public abstract bool IsEmpty {get;}

      public virtual XLShape Clone()
      {
         // MemberwiseClone copies fields shallowly, so reference members such as images, byte
         // arrays and property tables are shared with the original; clearing _sheet lets the copy
         // be inserted into a collection without the duplicate check.
         XLShape sh = (XLShape)this.MemberwiseClone();
         sh._sheet = null;
         return sh;
      }
      #endregion



      #region Hidden members

      internal abstract ShapeType ShapeType { get;}
      internal abstract AnchorType AnchorType { get;}
      internal abstract bool IsClientTextbox { get;}

      /// <summary>
      /// Each value is cast to int, so every entry in the dictionary must be a boxed int; ids are
      /// masked with 0x3FFF so the two top bits don't affect matching, and unknown ids are ignored.
      /// </summary>
      protected internal virtual void ParseProperties(IDictionary properties)
      {
         foreach (ushort pid in properties.Keys)
         {
            int value = (int)properties[pid];
            switch (pid & 0x3FFF)
            {
               case 0x0004: // rotation
                  // Rotation is stored scaled by 65536: a value of 2949120 reads as 45.
                  _rotation = value/65536f;
                  break;
               case 0x0181: // fore color
                  // Only the low 16 bits are passed to the color index lookup.
                  _foreColor = XLStyle.ColorFromIndex(value & 0xffff);
                  break;
               case 0x0182: // fill opacity
                  this.FillOpacity = value & 0xffff;
                  break;
               case 0x0183: // fill color
                  _fillColor = XLStyle.ColorFromIndex(value & 0xffff);
                  break;
               case 0x01C0: // line color
                  _lineColor = XLStyle.ColorFromIndex(value & 0xffff);
                  break;
               case 0x01CB: // line width
                  // Width is stored scaled by 635: a value of 6350 reads as 10.
                  _lineWidth = value/635f;
                  break;
               case 0x01CD: // line style
                  _lineStyle = (XLShapeLineStyleEnum) value;
                  break;
               case 0x01CE: // line dashing
                  _dashedLineStyle = (XLShapeDashedLineStyleEnum) value;
                  break;
            }
         }
      }

      /// <summary>
      /// Writes only fields that differ from the constructor defaults, using the same ids and scale
      /// factors as ParseProperties; rotation 45 writes 2949120 and line width 10 writes 6350.
      /// </summary>
      protected internal virtual void CreateProperties(IDictionary properties)
      {
         if (_rotation != 0f)
            properties.Add((ushort) 0x0004, (int) Math.Round(_rotation*65536f, 0));
         if (_foreColor != Color.Transparent)
         {
            int index = XLStyle.IndexFromColor(_foreColor);
            // The index is combined with 0x08000000 before writing; ParseProperties drops the
            // upper bits again with its 0xffff mask.
            properties.Add((ushort) 0x0181, (int) (index|0x08000000));
         }
         if (_fillOpacity != 1 << 16)
         {
            int index = XLStyle.IndexFromColor(_fillColor);
            properties.Add((ushort) 0x0182, _fillOpacity);
         }
         if (_fillColor != Color.Transparent)
         {
            int index = XLStyle.IndexFromColor(_fillColor);
            properties.Add((ushort) 0x0183, (int) (index|0x08000000));
            // Whenever a fill color is written, a fixed 0x01BF entry is written alongside it.
            properties.Add((ushort) 0x01BF, (int) 0x00100010);
         }
         if (_lineColor != Color.Black)
         {
            int index = XLStyle.IndexFromColor(_lineColor);
            properties.Add((ushort) 0x01C0, (int) (index|0x08000000));
         }
         if (_lineWidth > 0)
            properties.Add((ushort) 0x01CB, (int) Math.Round(_lineWidth*635f, 0));

         // Line style and dashing are written only when a positive width is also written, so a
         // zero-width line writes neither.
         if (_lineWidth > 0 && _lineStyle != 0)
            properties.Add((ushort) 0x01CD, (int) _lineStyle);

         if (_lineWidth > 0)
            properties.Add((ushort) 0x01CE, (int) _dashedLineStyle);
      }
      #endregion
   }

	/// <summary>
	/// Shape of a kind not handled by a typed class: it keeps the parsed property table as it was
	/// read and writes it back unchanged, with type and anchor set from outside through
	/// SetShapeType and SetAnchorType.
	/// </summary>
	internal class XLOpaqueShape : XLShape
	{
      private AnchorType _anchorType;
      private Hashtable _properties;
      private ShapeType _type;
      private Hashtable _subTypes;
      private byte[] _data;
      internal XLOpaqueShape()
         : this(null)
		{
		}
		
		internal XLOpaqueShape(XLSheet sheet): base(sheet)
		{
         _properties = new Hashtable();
         _anchorType = AnchorType.Default;
         _subTypes = new Hashtable();
         _type = ShapeType.None;
		}

      public override bool IsEmpty
      {
         // A shape with no stored properties is empty, and ShapeCollection.Insert refuses it.
         get{return _properties.Count == 0;}
      }

      internal Hashtable Properties
      {
         get { return _properties; }
      }

      internal override ShapeType ShapeType
      {
         get { return _type; }
      }

      internal override AnchorType AnchorType
      {
         get { return _anchorType; }
      }

      /// <summary>
      /// TextBox, Rectangle and RoundRectangle count as client textboxes, the same three types
      /// ObjectOptionExFlags groups together.
      /// </summary>
      internal override bool IsClientTextbox
      {
         get
         {
            switch (ShapeType)
            {
               case ShapeType.TextBox:
               case ShapeType.Rectangle:
               case ShapeType.RoundRectangle:
                  return true;
               default:
                  return false;
            }
         }
      }


      internal byte[] UDefPropData
      {
         get { return _data; }
         set { _data = value; }
      }

      internal Hashtable SubTypes
      {
         get { return _subTypes; }
      }

      #region Internal

      internal void SetShapeType(ShapeType type)
      {
         _type = type;
      }

      internal void SetAnchorType(AnchorType type)
      {
         _anchorType = type;
      }

      /// <summary>
      /// Replaces the stored table with every entry of the input and does not call the base parser,
      /// so typed base fields such as rotation and colors keep their defaults.
      /// </summary>
      protected internal override void ParseProperties(IDictionary properties)
      {
         _properties.Clear();
         foreach (ushort pid in properties.Keys)
         {
                _properties.Add(pid, properties[pid]);
         }
      }

      /// <summary>
      /// Copies every stored entry and skips the base writer, so the output mirrors what was
      /// parsed.
      /// </summary>
      protected internal override void CreateProperties(IDictionary properties)
      {
         foreach(ushort pid in _properties.Keys)
            properties.Add(pid, _properties[pid]);
      }
      #endregion
   }

	/// <summary>
	/// Picture shape: holds an image plus crop fractions, brightness, contrast, transparency and
	/// view type, sized in twips from the image's resolution when no size is given.
	/// </summary>
	internal class XLPictureShape : XLShape
	{
      internal Image _img;
      private XLPictureViewType _view;
      private string _fileName;
      private Color _transparent;
      private float _brightness;
      private float _contrast;
      /// <summary>
      /// The four clip fields are fractions of the native image size from 0 to 1; the
      /// LeftClip-style properties convert them to and from twips.
      /// </summary>
      internal float _leftClip;
      internal float _topClip;
      internal float _rightClip;
      internal float _bottomClip;

      /// <summary>
      /// A width or height of -1 means use the image's native size in twips.
      /// </summary>
      public XLPictureShape(Image img, int x, int y)
         : this(null, img, x, y, -1, -1)
		{
		}
		
		public XLPictureShape(Image img, int x, int y, int width, int height)
         : this(null, img, x, y, width, height)
		{
		}

      public XLPictureShape(Image img, Rectangle rc)
         : this(null, img, rc.X, rc.Y, rc.Width, rc.Height)
      {
      }


      public XLPictureShape(Image img)
         : this(null, img, 0, 0, -1, -1)
      {
      }

      /// <summary>
      /// Fits the image into a cell of cellSize twips: Stretch uses the cell size, Scale keeps the
      /// aspect ratio, Clip keeps the native size and crops what falls outside the cell.
      /// </summary>
      public XLPictureShape(Image img, Size cellSize, ContentAlignment align, ImageScaling scale):
         this(null, img, 0, 0, -1, -1)
      {
         Size sz = GetImageSizeInTwips(img);
         switch (scale)
         {
            case ImageScaling.Stretch:
               sz = cellSize;
               break;
            case ImageScaling.Scale:
               // The smaller ratio makes the image fit both dimensions: a 2880x1440 image in a
               // 1440x1440 cell gives ratio 0.5 and size 1440x720.
               float ratio = Math.Min((float)cellSize.Width/(float)sz.Width, (float)cellSize.Height/(float)sz.Height);
               sz.Width = (int)Math.Round(sz.Width * ratio);
               sz.Height = (int)Math.Round(sz.Height * ratio);
               break;
            case ImageScaling.Clip:
               break;
         }

         Rectangle rc = new Rectangle(Point.Empty, sz);

         // Vertical offset first, then horizontal; top and left alignments leave the offset at
         // zero. Continuing the example, MiddleCenter moves the 1440x720 image down by 360.
         switch (align)
         {
            case ContentAlignment.BottomLeft:
            case ContentAlignment.BottomCenter:
            case ContentAlignment.BottomRight:
               rc.Offset(0, cellSize.Height - sz.Height);
               break;
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.MiddleCenter:
            case ContentAlignment.MiddleRight:
               rc.Offset(0, (cellSize.Height - sz.Height)/ 2);
               break;
         }

         switch (align)
         {
            case ContentAlignment.TopRight:
            case ContentAlignment.MiddleRight:
            case ContentAlignment.BottomRight:
               rc.Offset(cellSize.Width - sz.Width, 0);
               break;
            case ContentAlignment.TopCenter:
            case ContentAlignment.MiddleCenter:
            case ContentAlignment.BottomCenter:
               rc.Offset((cellSize.Width - sz.Width)/2, 0);
               break;
         }
         // With Clip, negative offsets or overhang become crop amounts. Example: a 2880x1440 image
         // centered in a 1440x1440 cell starts at X -720, so LeftClip becomes 720 and width 2160;
         // then Right 2160 exceeds 1440, so RightClip becomes 720 and width 1440.
         if (scale == ImageScaling.Clip)
         {
            if (rc.Y < 0)
            {
               // The clip setters divide by ImageSize, which works here because the chained
               // constructor has already stored the image.
               this.TopClip = -rc.Y;
               rc.Height += rc.Y;
               rc.Y = 0;
            }
            if (rc.X < 0)
            {
               this.LeftClip = -rc.X;
               rc.Width += rc.X;
               rc.X = 0;
            }
            if (rc.Right > cellSize.Width)
            {
               this.RightClip = rc.Right - cellSize.Width;
               rc.Width = cellSize.Width - rc.X;
            }
            if (rc.Bottom > cellSize.Height)
            {
               this.BottomClip = rc.Bottom - cellSize.Height;
               rc.Height = cellSize.Height - rc.Y;
            }

         }
         Rectangle = rc;
      }

      /// <summary>
      /// A negative width or height is replaced by the image's native size in twips; with no image
      /// both stay as passed.
      /// </summary>
      public XLPictureShape(XLSheet sheet, Image img, int x, int y, int width, int height): this(sheet, img)
		{
         if (img != null)
         {
            if (width < 0 || height < 0)
            {
               Size imgSize = GetImageSizeInTwips(img);
               if (width < 0)
                  width = imgSize.Width;
               if (height < 0)
                  height = imgSize.Height;
            }
         }

         Rectangle = new Rectangle(x, y, width, height);
		}

      /// <summary>
      /// Brightness and contrast default to 0.5, the values CreateProperties treats as unset;
      /// Color.Empty means no transparent color.
      /// </summary>
      internal XLPictureShape(XLSheet sheet, Image img): base(sheet)
      {
         _transparent = Color.Empty;
         _brightness = .5f;
         _contrast = .5f;
         _img = img;
      }


      public override bool IsEmpty
      {
         get{return _img == null;}
      }

      #region Public properties

      public Image Image
		{
			get { return _img; }
		}
		
		public XLPictureViewType ViewType
		{
			get { return _view; }
			set { _view = value; }
		}

      public float Brightness
      {
         get{return _brightness;}
         set{_brightness = value;}
      }

      public float Contrast
      {
         get{return _contrast;}
         set{_contrast = value;}
      }

      public Color Transparent
      {
         get{return _transparent;}
         set{_transparent = value;}
      }
      /// <summary>
      /// Returns number of twips clipped from the left edge of image.
      /// </summary>
      public int LeftClip
      {
         get { return (int)Math.Round(_leftClip*ImageSize.Width); }
         // Stores the clip as a fraction of native width capped at 1: 720 twips on a 2880-twip
         // image stores 0.25 and reads back 720.
         set { _leftClip = (float)Math.Min(1, value/(float)ImageSize.Width); }
      }

      /// <summary>
      /// Returns number of twips clipped from the right edge of image.
      /// </summary>
      public int RightClip
      {
         get { return (int)Math.Round(_rightClip*ImageSize.Width); }
         set { _rightClip = (float)Math.Min(1, value/(float)ImageSize.Width); }
      }

      /// <summary>
      /// Returns number of twips clipped from the top edge of image
      /// </summary>
      public int TopClip
      {
         get { return (int)Math.Round(_topClip*ImageSize.Height); }
         set { _topClip = (float)Math.Min(1, value/(float)ImageSize.Height); }
      }

      /// <summary>
      /// Returns number of twips clipped from the bottom edge of image.
      /// </summary>
      public int BottomClip
      {
         get { return (int)Math.Round(_bottomClip*ImageSize.Height); }
         set { _bottomClip = (float)Math.Min(1, value/(float)ImageSize.Height); }
      }

      /// <summary>
      /// Return the native image size in twips.
      /// </summary>
      public Size ImageSize
      {
         get
         {
            // Without an image the shape's own rectangle size serves as the native size, so clip
            // conversions still have a base.
            if (_img == null)
               return this.Rectangle.Size;
            else
               return GetImageSizeInTwips(_img);
         }
      }

      /// <summary>
      /// Gets or sets a file name that picture is loaded from.
      /// </summary>
      public string FileName
      {
         get{return _fileName == null ? string.Empty : _fileName;}
         set{_fileName = value;}
      }
      #endregion

      #region Hidden members

      internal override ShapeType ShapeType
      {
         get { return ShapeType.PictureFrame; }
      }

      internal override AnchorType AnchorType
      {
         get { return AnchorType.Picture; }
      }

      internal override bool IsClientTextbox
      {
         get { return false; }
      }

      /// <summary>
      /// Runs the base parsing first for rotation, colors and line values, then reads the
      /// picture-specific ids from the same table.
      /// </summary>
      protected internal override void ParseProperties(IDictionary properties)
      {
         base.ParseProperties(properties);
         foreach (ushort pid in properties.Keys)
         {
            int value = (int)properties[pid];
            switch (pid & 0x3fff)
            {
               case 0x100: // cropFromTop
                  // Crop values are fractions of 0xffff, capped at 1: 0x8000 gives about 0.5.
                  _topClip = (float)Math.Min(1, value/(float)0xffff);
                  break;
               case 0x101: // cropFromBottom
                  _bottomClip = (float)Math.Min(1, value/(float)0xffff);
                  break;
               case 0x102: // cropFromLeft
                  _leftClip = (float)Math.Min(1, value/(float)0xffff);
                  break;
               case 0x103: // cropFromRight
                  _rightClip = (float)Math.Min(1, value/(float)0xffff);
                  break;
               case 0x104: // pib
                  // The picture id is a 1-based index into the workbook's image list; values
                  // outside 1..Count are skipped and leave the image as it was.
                  if (value < 1 || value > this.Workbook._images.Count)
                     continue;
                  _img = (Image)this.Workbook._images[value - 0x01];
                  break;
               case 0x107: // pictureTransparent
                  _transparent = Color.FromArgb(value);
                  break;
               case 0x108: // pictureContrast
                  _contrast = GetContrast(value);
                  break;
               case 0x109: // pictureBrightness
                  // 0 maps to the 0.5 default; 16384 gives 0.75.
                  _brightness = 0.5f + value/65536f;
                  break;
               case 0x13F: // determine ViewType
                  // Only the low byte selects the view: 4 gray scale, 6 black and white, anything
                  // else Auto.
                  switch (value & 0xff)
                  {
                     case 0x4:
                        _view = XLPictureViewType.GrayScale;
                        break;
                     case 0x6:
                        _view = XLPictureViewType.BlackAndWhite;
                        break;
                     case 0x5:
                        _view = XLPictureViewType.Auto;
                        break;
                     default:
                        _view = XLPictureViewType.Auto;
                        break;
                  }
                  break;
               case 0x105:
               case 0x106:
                  break;
            }

         }
      }

      protected internal override void CreateProperties(IDictionary properties)
      {
         // The image position is written as 1 plus its index in the workbook list, matching the
         // 1-based index the parser reads.
         properties.Add((ushort)0x104, (int)(1 + this.Workbook._images.IndexOf(this._img)));
         if (_topClip > 0)
            properties.Add((ushort)0x100, (int)Math.Round(_topClip*0xFFFF));
         if (_bottomClip > 0)
            properties.Add((ushort)0x101, (int)Math.Round(_bottomClip*0xFFFF));
         if (_leftClip > 0)
            properties.Add((ushort)0x102, (int)Math.Round(_leftClip*0xFFFF));
         if (_rightClip > 0)
            properties.Add((ushort)0x103, (int)Math.Round(_rightClip*0xFFFF));
         if (_transparent != Color.Empty)
            properties.Add((ushort)0x107, _transparent.ToArgb());
         if (_contrast != 0.5f)
            properties.Add((ushort)0x108, GetContrast(_contrast));
         if (_brightness != 0.5f)
            properties.Add((ushort)0x109, (int)Math.Round((_brightness - 0.5f)*65536, 0));
         if (_view != XLPictureViewType.Auto)
         {
            int style = 0x00060000;
            if (_view == XLPictureViewType.GrayScale)
               style |= 0x04;
            else if (_view == XLPictureViewType.BlackAndWhite)
               style |= 0x06;
            properties.Add((ushort)0x13F, style);
         }
         // Base properties are added after the picture entries; the two sets use different ids.
         base.CreateProperties(properties);
      }

      #endregion

      #region Static helpers
      /// <summary>
      /// Converts pixels to twips at 1440 per inch using the image's resolution, falling back to 96
      /// dpi when a resolution is 0: 96x48 pixels at 96 dpi give 1440x720.
      /// </summary>
      internal static Size GetImageSizeInTwips(Image img)
      {
          float hres = img.HorizontalResolution;
          float vres = img.VerticalResolution;
          if (hres == 0)
              hres = 96;
          if (vres == 0)
              vres = 96;
          int width = (int)Math.Round(img.Width * 1440 / hres);

          int height = (int)Math.Round(img.Height * 1440 / vres);

          return new Size(width, height);
      }

      /// <summary>
      /// Maps a stored contrast to the scale where 0.5 is the default: 65536 gives 0.5, and 32768
      /// gives 0.25.
      /// </summary>
      internal static float GetContrast(int value)
		{
			float contrast = value/65536f;
			if (contrast == 1f)
				contrast = 0.5f;	// default
			else if (contrast > 1f)
				contrast = 0.5f + contrast/(65536f*2);
			else if (contrast < 1f)
				contrast /= 2;
			return contrast;
		}

		/// <summary>
		/// Maps a contrast on that scale back to the stored form: 0.5 writes 65536, and values
		/// below 0.5 are doubled before scaling, so 0.25 writes 32768, reversing the other
		/// overload.
		/// </summary>
		internal static int GetContrast(float value)
		{
			float contrast = value;
			if (contrast == 0.5f)		// default
				contrast = 1f;	
			else if (contrast > 0.5f)
				contrast = (contrast-0.5f)*65536f*2;
			else if (contrast < 0.5f)
				contrast *= 2;

			return (int)Math.Round(contrast*65536f);		// in 1/65536% units
		}

      #endregion
	}

   /// <summary>
   /// List of the shapes of one sheet, identified by Id and searched linearly.
   /// </summary>
   internal class ShapeCollection: CollectionBase
   {
      XLSheet _sheet;
      internal ShapeCollection(XLSheet sheet)
      {
         _sheet = sheet;
      }

      private bool IsReadOnly
      {
         get{return false;}
      }

      public XLShape this[int index]
      {
         get{return (XLShape)List[index];}
      }

      public XLSheet Sheet
      {
         get{return _sheet;}
      }

      public bool Contains(XLShape shape)
      {
         return Contains(shape.Id);
      }


      public bool Contains(int id)
      {
         return IndexOf(id) != -1;
      }

      public int IndexOf(XLShape shape)
      {
         return IndexOf(shape.Id);
      }

      /// <summary>
      /// Linear scan returning the first position whose Id matches, or -1.
      /// </summary>
      public int IndexOf(int id)
      {
         for (int i = 0; i < Count; ++i)
            if (this[i].Id == id)
               return i;
         return -1;
      }


      public bool Remove(XLShape shape)
      {
         if(shape == null)
            return false;
         // Removal is by Id, so the first shape with the same Id as the argument is removed, not
         // necessarily the same instance.
         return Remove(shape.Id);
      }

      public bool Remove(int id)
      {
         int index = IndexOf(id);
         if(index < 0)
            return false;
         RemoveAt(index);
         return true;
      }

      public XLShape Add(XLShape shape)
      {
         return Insert(this.Count, shape);
      }

      public virtual XLShape Insert(int index, XLShape shape)
      {
         // Empty shapes are rejected by returning null rather than by throwing.
         if(shape.IsEmpty)
            return null;
         // The Id check only runs for shapes that already belong to a sheet; a detached shape,
         // such as a fresh clone, is inserted even if its Id is present.
         if (shape.Sheet != null && this.Contains(shape))
         {
             string msg = "Graphic canvas shape is already a member of this sheet.";

             throw new ArgumentException(msg);
         }

         // Inserting attaches the shape to this collection's sheet, which Workbook and the picture
         // property writer rely on.
         shape._sheet = _sheet;
         List.Insert(index, shape);
         return shape;
      }

      /// <summary>
      /// Each shape is cloned, which detaches it, and then added, which attaches it to the new
      /// sheet; empty shapes are dropped because Add returns null for them.
      /// </summary>
      internal ShapeCollection Clone(XLSheet sheet)
      {
         ShapeCollection c = new ShapeCollection(sheet);
         foreach(XLShape sh in this)
            c.Add(sh.Clone());
         return c;
      }
   }
}
