using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using C1.TalleRen.Util;
using C1.TalleRen.Design;
using C1.TalleRen.Util.ScriptEngine;
using C1.FenleVel;
using C1.FenleVel.Localization;
using C1.FenleVel.Util;
using C1.FenleVel.Import;
using C1.Win.C1BarCode;
using System.Runtime.InteropServices;
using Color = System.Windows.Media.Color;

namespace C1.TalleRen
{
	/// <summary>
	/// Represents a rectangular area displaying a value, an inline text string, a graphic, or an embedded report.
	/// </summary>
	[Guid("52719D76-860D-4e33-B879-1E875FEA97DF")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[DefaultProperty("Text")]
	public class Field : IFontOwner, ICloneable
	{
		#region Constants
		internal const double c_DefLineSpacing = 100.0;
		
		/// <summary>
		/// These glyphs are only meaningful in WingDings, which CheckFont assigns to check box
		/// fields.
		/// </summary>
		private const string CHKSTR_CHECKED = "\uF0FE";
		private const string CHKSTR_CROSSED = "\uF0FD";
		private const string CHKSTR_UNCHECKED = "\uF0A8";
		private const string CHKSTR_RADIOON = "\uF0A4";
		private const string CHKSTR_RADIOOFF = "\uF0A1";
		#endregion

		#region Fields
		internal string _name;
		internal SectionTypeEnum _section;
		internal string _text;
		internal bool _calculated;
		internal string _format;
		internal CheckBoxEnum _checkBox;
		internal BarCodeEnum _barCode;
		internal bool _rtf;
		internal double _left;
		internal double _top;
		internal double _width;
		internal double _height;
		internal int _zOrder;
		internal FieldAlignEnum _align;
		internal BorderStyleEnum _borderStyle;
		internal double _lineWidth;
		internal Color _backColor;
		internal Color _foreColor;
		internal Color _borderColor;
		internal LineSlantEnum _lineSlant;
		internal PictureHolder _pic;
		internal PictureAlignEnum _picAlign;
		internal PictureScaleEnum _picScale;
		internal double _marginLeft;
		internal double _marginTop;
		internal double _marginRight;
		internal double _marginBottom;
		internal bool _visible;
		internal bool _hideDuplicates;
		internal RunningSumEnum _runningSum;
		internal ForcePageBreakEnum _forcePageBreak;
		internal bool _wordWrap;
		internal double _lineSpacing;
		internal bool _canGrow;
		internal bool _canShrink;
		internal bool _keepTogether;
		internal bool _mustKeepTogether;
		internal string _linkTarget;
		internal string _linkValue;
		internal AnchorEnum _anchor;
		internal TextDirectionEnum _textDir;
		internal FontHolder _font;
		internal TalleRen _subreport;
		internal object _value;
		internal TalleRen _ownerReport;
		internal int _index;
		internal object _lastValue;
		internal double _heightCG;
		internal double _heightSR;
		internal double _topCG;
		internal bool _isDirty;
		internal string _expr;
		internal object _tag;
		private C1BarCode _barCodeHelper;
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Field"/> class.
		/// </summary>
		public Field()
			: this(null)
		{
		}

		internal Field(TalleRen r)
		{
			_ownerReport = r;
			_index = -1;
			_foreColor = System.Windows.Media.Colors.Black;
			_backColor = System.Windows.Media.Colors.Transparent;
			_borderColor = System.Windows.Media.Colors.Black;
			_lineSpacing = c_DefLineSpacing;
			_align = FieldAlignEnum.General;
			_section = SectionTypeEnum.Undefined;
			_anchor = AnchorEnum.Top;
			_textDir = TextDirectionEnum.Normal;
			_visible = true;
			_wordWrap = true;
		}

		#endregion Constructors

		#region Overridables

		protected virtual void GetRenderContent(ref string value, ref Image img, bool designTime)
		{
		}

		protected internal virtual void Load(XmlNodeList properties)
		{
		}

		protected internal virtual void Save(XmlWriter properties)
		{
		}

		public override string ToString()
		{
			return string.Format("Field [{0}]", Name);
		}

		#endregion Overridables

		#region Design-time rendering

		private void DrawBorder(Graphics g, Pen borderPen, Rectangle rc, int offset)
		{
			if (borderPen == null)
				return;

			if (offset > 0)
			{
				// The offset is halved with integer division before rounding. An odd offset loses
				// one more pixel on the right and bottom. For example, 3 gives an inset of 1 and
				// then a width and height 1 smaller.
				int half = Utils.Round((float)(offset / 2));
				rc.Inflate(-half, -half);
				if (offset % 2 != 0)
				{
					rc.Height -= 1;
					rc.Width -= 1;
				}
			}
			if (rc.Width > 0 && rc.Height > 0)
				g.DrawRectangle(borderPen, rc);
		}

		private void DrawFieldImage(Graphics g, Rectangle rc, Image img)
		{
			Style style = new Style();
			TalleRenUtils.PicturePropsToImageAlign(_picAlign, _picScale, style);
			ImageAlign imageAlign = style.GetImageAlign(null);
			GraphicsUtils.DrawImage(g, img, (RectangleF)rc, imageAlign, null, true);
		}

		private void DrawFieldTextRtf(Graphics g, Rectangle rc, string str)
		{
			IntPtr hdc = g.GetHdc();
			try
			{
				using (C1RichText rtf = new C1RichText())
				{
					rtf.Transparent = true;
					rtf.DetectUrls = true;
					rtf.SetRtf(str);
					rtf.Draw(hdc, hdc, rc, UnitTypeEnum.Pixel, 0, -1);
				}
			}
			finally
			{
				g.ReleaseHdc(hdc);
			}
		}

		private void TextDirectionToC1Text(TextDirectionEnum textDirection, C1TextBase c1Text)
		{
			switch (textDirection)
			{
				case TextDirectionEnum.Down:
					c1Text.Style.TextAngle = 90f;
					c1Text.LinesDirection = C1TextBase.LinesDirectionEnum.Horizontal;
					break;
				case TextDirectionEnum.Up:
					c1Text.Style.TextAngle = 270f;
					c1Text.LinesDirection = C1TextBase.LinesDirectionEnum.Horizontal;
					break;
				default:
					c1Text.Style.TextAngle = 0f;
					c1Text.LinesDirection = C1TextBase.LinesDirectionEnum.Vertical;
					break;
			}
		}

		private void DrawFieldTextPlain(Graphics g, Rectangle rc, string str)
		{
			using (C1Text c1Text = new C1Text())
			{
				Style style = new Style();
				style.Font = (System.Drawing.Font)_font;
				style.TextColor = _foreColor;
				style.LineSpacing = (float)_lineSpacing;
				c1Text.Style = style;
				c1Text.Context = null;
				TextDirectionToC1Text(_textDir, c1Text);
				AlignHorzEnum horz;
				AlignVertEnum vert;
				TalleRenUtils.GetTextAlignment(_align, str, out horz, out vert);
				c1Text.HorzAlign = horz;
				c1Text.VertAlign = vert;
				c1Text.IsNewParagraph = true;
				c1Text.TextIndent = 0;
				c1Text.ForceJustifyOfLastLine = false;
				c1Text.AddText((C1PrintDocument)null, str, style, (string)null, true);
				c1Text.Measure(g, g.DpiX, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, rc.Width, rc.Height, false, false);
				using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(g, true))
				{
					c1Text.Draw(dc, rc.X, rc.Y, true, rc);
				}
			}
		}

		private void DrawFieldText(Graphics g, Rectangle rc, string str)
		{
			if (str == null || str.Length <= 0 || rc.Width <= 0 || rc.Height <= 0)
				return;

			if (_rtf)
			{
				DrawFieldTextRtf(g, rc, str);
				return;
			}
			DrawFieldTextPlain(g, rc, str);
		}

		private void DrawField(Graphics g, Rectangle rc, string str, Image img, Pen borderPen, int borderOffset)
		{
			if (!GraphicsUtils.IsColorEmpty(_backColor))
			{
				using (SolidBrush brush = new SolidBrush(ColorUtil.ColorToWinColor(_backColor)))
				{
					g.FillRectangle(brush, rc);
				}
			}

			if (str != null || img != null)
			{
				Rectangle content = rc;
				if (borderPen != null)
					content.Inflate(-borderOffset, -borderOffset);

				int left = Utils.Round(Utils.ConvertUnits(_marginLeft, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 0f, GraphicsUtils.ScreenDpiX));
				int right = Utils.Round(Utils.ConvertUnits(_marginRight, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 0f, GraphicsUtils.ScreenDpiX));
				int top = Utils.Round(Utils.ConvertUnits(_marginTop, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 0f, GraphicsUtils.ScreenDpiY));
				int bottom = Utils.Round(Utils.ConvertUnits(_marginBottom, UnitTypeEnum.Twip, UnitTypeEnum.Pixel, 0f, GraphicsUtils.ScreenDpiY));
				// Margins are stored in twips and converted to screen pixels before the content is
				// inset.
				content = new Rectangle(content.Left + left, content.Top + top, content.Width - (left + right), content.Height - (top + bottom));

				if (content.Width > 0 && content.Height > 0)
				{
					if (img != null)
						DrawFieldImage(g, content, img);
					else
						DrawFieldText(g, content, str);
				}
			}
			DrawBorder(g, borderPen, rc, borderOffset);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Rectangle GetFieldDesignRect(Rectangle rc)
		{
			// Lines and borderless fields keep their exact rectangle.
			if (_borderStyle == BorderStyleEnum.Transparent || _lineSlant != LineSlantEnum.NoLine)
				return rc;

			// Twips are converted to screen pixels by truncation. For example, 30 twips at 96 dpi
			// gives 2 px, and the result is at least 1.
			int lineWidth = (int)(_lineWidth * GraphicsUtils.ScreenDpiY / 1440.0);
			lineWidth = Math.Max(1, lineWidth);
			// This grows the rectangle the same way Render does, so borders look the same in the
			// designer and in the output.
			rc.Inflate(lineWidth / 2, lineWidth / 2);
			rc.Width += 1;
			rc.Height += 1;
			if (rc.Width < lineWidth)
				rc.Width = lineWidth;
			if (rc.Height < lineWidth)
				rc.Height = lineWidth;
			return rc;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenderDesigner(Graphics g, Rectangle rc, string str)
		{
			Image img = (_pic != null && _pic._image != null) ? _pic._image : null;
			Pen borderPen = null;
			int lineWidth = (int)(_lineWidth * GraphicsUtils.ScreenDpiY / 1440.0);

			if (!GraphicsUtils.IsColorEmpty(_borderColor) && _borderStyle != BorderStyleEnum.Transparent)
			{
				borderPen = new Pen(ColorUtil.ColorToWinColor(_borderColor), Math.Max(1, lineWidth));
				switch (_borderStyle)
				{
					case BorderStyleEnum.Dash:
						borderPen.DashPattern = new float[] { 8, 8 };
						break;
					case BorderStyleEnum.DashDot:
						borderPen.DashPattern = new float[] { 8, 8, 1, 8 };
						break;
					case BorderStyleEnum.DashDotDot:
						borderPen.DashPattern = new float[] { 8, 8, 1, 8, 1, 8 };
						break;
					case BorderStyleEnum.Dot:
						borderPen.DashPattern = new float[] { 1, 6 };
						break;
				}
			}

			try
			{
				if (_subreport != null)
				{
					using (SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(90, SystemColors.ControlDark)))
					{
						g.FillRectangle(brush, rc);
					}
					str = "Subreport: [" + _subreport.ReportName + "]";
					using (StringFormat sf = new StringFormat())
					{
						sf.Alignment = StringAlignment.Center;
						sf.LineAlignment = StringAlignment.Center;
						g.DrawString(str, (System.Drawing.Font)Font, SystemBrushes.ControlText, rc, sf);
					}
					if (borderPen != null && _lineSlant == LineSlantEnum.NoLine)
						DrawBorder(g, borderPen, rc, 0);
					return;
				}

				if (_barCode != BarCodeEnum.None && str != null)
				{
					img = GetBarCodeImage(str, rc);
					str = null;
				}

				if (_checkBox != CheckBoxEnum.NoCheckBox)
				{
					switch (_checkBox)
					{
						case CheckBoxEnum.CheckBox:
							str = CHKSTR_CHECKED;
							break;
						case CheckBoxEnum.CrossBox:
							str = CHKSTR_CROSSED;
							break;
						case CheckBoxEnum.RadioButton:
							str = CHKSTR_RADIOON;
							break;
					}
				}

				// Derived classes can replace the text or image here. An image always wins over
				// text.
				GetRenderContent(ref str, ref img, true);
				if (img != null)
					str = null;

				if (borderPen != null && _lineSlant != LineSlantEnum.NoLine)
				{
					LineSlantEnum slant = _lineSlant;
					// A zero-size line that has been drawn 1 pixel thick is drawn straight, never
					// diagonally.
					if ((Height == 0 && rc.Height == 1) || (Width == 0 && rc.Width == 1))
						slant = LineSlantEnum.NoSlant;

					switch (slant)
					{
						case LineSlantEnum.Up:
							g.DrawLine(borderPen, rc.Left, rc.Bottom, rc.Right, rc.Top);
							break;
						case LineSlantEnum.Down:
							g.DrawLine(borderPen, rc.Left, rc.Top, rc.Right, rc.Bottom);
							break;
						case LineSlantEnum.NoSlant:
							if (rc.Width > rc.Height)
								g.DrawLine(borderPen, rc.Left, rc.Top, rc.Right, rc.Top);
							else
								g.DrawLine(borderPen, rc.Left, rc.Top, rc.Left, rc.Bottom);
							break;
					}
					return;
				}

				rc = GetFieldDesignRect(rc);
				DrawField(g, rc, str, img, borderPen, lineWidth);
				// Fields without a visible border get a faint outline so they can still be found
				// in the designer.
				if (borderPen == null || _borderStyle == BorderStyleEnum.Transparent)
					g.DrawRectangle(SystemPens.Control, rc);
			}
			finally
			{
				if (borderPen != null)
					borderPen.Dispose();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnFontChanged()
		{
			CheckFont(false);
			OnPropertyChanged();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnPropertyChanged()
		{
			if (_ownerReport != null)
				_ownerReport.IsDirty = true;
		}

		public void SetZOrder(bool front)
		{
			if (_ownerReport == null)
				return;

			int minZOrder, maxZOrder;
			minZOrder = maxZOrder = _zOrder;
			foreach (Field field in _ownerReport.Fields)
			{
				if (!field.Equals(this))
				{
					minZOrder = Math.Min(field._zOrder, minZOrder);
					maxZOrder = Math.Max(field._zOrder, maxZOrder);
				}
			}
			// The field goes one step beyond the current extremes among the other fields. For
			// example, with z-orders 2 to 7, front gives 8 and back gives 1.
			_zOrder = front ? maxZOrder + 1 : minZOrder - 1;
			_ownerReport.SortFields(true);
		}

		#endregion Design-time rendering

		#region Appearance properties

		/// <summary>
		/// Gets a <see cref="FontHolder"/> object that describes the typeface properties.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		public FontHolder Font
		{
			get
			{
				if (_font == null && _ownerReport != null)
					_font = new FontHolder(this, _ownerReport.Font._font);
				return _font;
			}
			set
			{
				if (value != null)
					_font = new FontHolder(this, value._font);
				else if (_ownerReport != null)
					_font = new FontHolder(this, _ownerReport.Font._font);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the background color of the field. 
		/// Use <see cref="ColorUtil.TransparentWinColor"/> property to specify a transparent color.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor 
		{
			get { return _backColor; }
			set 
			{
				if (_backColor != value)
				{
					_backColor = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text color of the field. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get { return _foreColor; }
			set 
			{
				if (_foreColor != value)
				{
					_foreColor = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the format string applied to the value.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[TypeConverter(typeof(FormatConverter))]
		[DefaultValue(null)]
		public string Format
		{
			get { return _format; }
			set 
			{
				if (_format != value)
				{
					_format = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the horizontal text alignment in a field. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[Editor(typeof(TextAlignEditor), typeof(UITypeEditor))]
		[DefaultValue(FieldAlignEnum.General)]
		public FieldAlignEnum Align 
		{
			get { return _align; }
			set 
			{
				if (_align != value)
				{
					_align = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to wrap the contents of a control to the next line 
		/// when the control reaches the right margin.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[DefaultValue(true)]
		public bool WordWrap 
		{
			get { return _wordWrap; }
			set 
			{
				if (_wordWrap != value)
				{
					_wordWrap = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the field's text direction. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[DefaultValue(TextDirectionEnum.Normal)]
		public TextDirectionEnum TextDirection 
		{
			get { return _textDir; }
			set 
			{
				if (_textDir != value)
				{
					_textDir = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the space between lines of text in a field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Appearance")]
		[DefaultValue(c_DefLineSpacing)]
		public double LineSpacing 
		{
			get 
			{
				return _lineSpacing; 
			}
			set 
			{
				if (_lineSpacing != value)
				{
					_lineSpacing = value;
					OnPropertyChanged();
				}
			}
		}

		#endregion

		#region Border properties

		/// <summary>
		/// Gets or sets the thickness (in twips) of a border line.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Border")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double LineWidth
		{
			get { return _lineWidth; }
			set
			{
				if (_lineWidth != value)
				{
					if (value < 0)
						value = 0;
					_lineWidth = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the border color.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Border")]
		[DefaultValue(typeof(Color), "Black")]
		public Color BorderColor 
		{
			get { return _borderColor; }
			set 
			{
				if (_borderColor != value)
				{
					_borderColor = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the border style. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Border")]
		[DefaultValue(BorderStyleEnum.Transparent)]
		public BorderStyleEnum BorderStyle 
		{
			get { return _borderStyle; }
			set 
			{
				if (_borderStyle != value) 
				{
					_borderStyle = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the field's line slant.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Border")]
		[DefaultValue(LineSlantEnum.NoLine)]
		public LineSlantEnum LineSlant
		{
			get { return _lineSlant; }
			set
			{
				if (_lineSlant != value)
				{
					_lineSlant = value;
					OnPropertyChanged();
				}
			}
		}

		#endregion Border properties

		#region Images

		/// <summary>
		/// Gets or sets the image associated with the field. 
		/// When set, this property overrides the value of <see cref="Text"/> property.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Image")]
		[Editor(typeof(PictureHolderEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		public object Picture 
		{
			get { return _pic; }
			set 
			{
				_pic = new PictureHolder(value);
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Gets or sets the alignment of an image in a field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Image")]
		[Editor(typeof(PictureAlignEditor), typeof(UITypeEditor))]
		[DefaultValue(PictureAlignEnum.LeftTop)]
		public PictureAlignEnum PictureAlign 
		{
			get { return _picAlign; }
			set 
			{
				if (_picAlign == value)
					return;
				// The fill modes of PictureAlign are stored as PictureScale with top-left
				// alignment, so the two properties never contradict each other.
				switch (value)
				{
					case PictureAlignEnum.Stretch:
						PictureScale = PictureScaleEnum.Stretch;
						_picAlign = PictureAlignEnum.LeftTop;
						break;
					case PictureAlignEnum.Zoom:
						PictureScale = PictureScaleEnum.Scale;
						_picAlign = PictureAlignEnum.LeftTop;
						break;
					case PictureAlignEnum.Tile:
						PictureScale = PictureScaleEnum.Tile;
						_picAlign = PictureAlignEnum.LeftTop;
						break;
					case PictureAlignEnum.Clip:
						PictureScale = PictureScaleEnum.Clip;
						_picAlign = PictureAlignEnum.LeftTop;
						break;
					default:
						_picAlign = value;
						break;
				}
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets how an image is scaled within a <see cref="Field"/>. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Image")]
		[DefaultValue(PictureScaleEnum.Clip)]
		public PictureScaleEnum PictureScale
		{
			get { return _picScale; }
			set
			{
				if (_picScale != value)
				{
					_picScale = value;
					OnPropertyChanged();
				}
			}
		}

		#endregion Images

		#region Layout properties

		/// <summary>
		/// Gets or sets the distance between the left edge of the field and the left edge of its container.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[TypeConverter(typeof(PageUnitConverter))]
		[DefaultValue(0.0)]
		public double Left 
		{
			get { return _left; }
			set 
			{ 
				if(_left != value)
				{
					_left = value;
					OnPropertyChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the distance between the upper edge of the field and the upper edge of its container.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[TypeConverter(typeof(PageUnitConverter))]
		[DefaultValue(0.0)]
		public double Top 
		{
			get { return _top; } 
			set
			{
				if (_top != value)
				{
					_top = value;
					OnPropertyChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the width of the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double Width 
		{
			get { return _width; }
			set 
			{
				if (_width != value)
				{
					_width = Math.Max(0, value);
					OnPropertyChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the height of the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double Height 
		{
			get { return _height; }
			set 
			{
				if (_height != value)
				{
					_height = Math.Max(0, value);
					// The render height stays equal to the designed height until a measured height
					// replaces it.
					_heightCG = _height;	// to be used before BestFit is called
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets how a page break is forced before or after a section is printed.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(ForcePageBreakEnum.None)]
		public ForcePageBreakEnum ForcePageBreak
		{
			get { return _forcePageBreak; }
			set
			{
				if (_forcePageBreak != value)
				{
					_forcePageBreak = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control can be enlarged to fit the text content.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(false)]
		public bool CanGrow 
		{
			get { return _canGrow; }
			set 
			{
				if (_canGrow != value)
				{
					_canGrow = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control can be shortened or if information can be suppressed 
		/// when the control would otherwise be larger than required.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(false)]
		public bool CanShrink 
		{
			get { return _canShrink; }
			set 
			{
				if (_canShrink != value)
				{
					_canShrink = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to keep all of a field's lines on the same page when the field does not fit
		/// entirely at the bottom of a page. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(false)]
		public bool KeepTogether
		{
			get { return _keepTogether; }
			set
			{
				if (_keepTogether != value)
				{
					_keepTogether = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets how a field is vertically anchored in relation to the section it belongs to.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(AnchorEnum.Top)]
		public AnchorEnum Anchor
		{
			get { return _anchor; }
			set
			{
				if (_anchor != value)
				{
					_anchor = value;
					OnPropertyChanged();
				}
			}
		}

		#region Internal layout properties

		/// <summary>
		/// Gets or sets the z-order of a field.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0)]
		public int ZOrder
		{
			get { return _zOrder; }
			set
			{
				if (_zOrder != value)
				{
					_zOrder = value;
					OnPropertyChanged();
					if (_ownerReport != null)
						_ownerReport.SortFields(false);
				}
			}
		}

		/// <summary>
		/// Gets the calculated top location of the field, in twips.
		/// Set after the field is rendered.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0.0)]
		public double RenderTop
		{
			get { return _topCG; }
		}

		/// <summary>
		/// Gets the calculated height of the field, in twips.
		/// Set after the field is rendered and its value is greater than or equal to the set Height property.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0.0)]
		public double RenderHeight
		{
			get { return _heightCG; }
		}

		#endregion Internal layout properties

		/// <summary>
		/// Gets a <see cref="RectangleF"/> that represents the dimensions of the rectangle that bounds this <see cref="Field"/> object.
		/// The values are in twips.
		/// </summary>
		[ComVisible(false)]
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RectangleF Bounds
		{
			get { return new RectangleF((float)Left, (float)Top, (float)Width, (float)Height); }
			set
			{
				Left = value.X;
				Top = value.Y;
				Width = value.Width;
				Height = value.Height;
			}
		}

		/// <summary>
		/// Gets a <see cref="SizeF"/> structure that represents the height and width of the field.
		/// The values are in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SizeF Size
		{
			get { return new SizeF((float)Width, (float)Height); }
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}

		/// <summary>
		/// Gets a <see cref="PointF"/> structure that represents the upper-left corner of the field.
		/// The values are in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PointF Location
		{
			get { return new PointF((float)Left, (float)Top); }
			set
			{
				Left = value.X;
				Top = value.Y;
			}
		}

		/// <summary>
		/// Gets or sets the left margin measured in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double MarginLeft 
		{
			get { return _marginLeft; }
			set
			{
				if (value < 0)
					throw new ArgumentException(TalleRenStrings.MarginsCannotBeNegative);

				if (_marginLeft != value)
				{
					_marginLeft = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the top margin measured in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double MarginTop
		{ 
			get { return _marginTop; } 
			set 
			{
				if (value < 0)
					throw new ArgumentException(TalleRenStrings.MarginsCannotBeNegative);
				if (_marginTop != value)
				{
					_marginTop = value;
					OnPropertyChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the right margin measured in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double MarginRight
		{
			get { return _marginRight; }
			set
			{
				if (value < 0)
					throw new ArgumentException(TalleRenStrings.MarginsCannotBeNegative);
				if (_marginRight != value)
				{
					_marginRight = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin measured in twips.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Layout")]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(PageUnitConverter))]
		public double MarginBottom
		{
			get { return _marginBottom; }
			set
			{
				if (value < 0)
					throw new ArgumentException(TalleRenStrings.MarginsCannotBeNegative);
				if (_marginBottom != value)
				{
					_marginBottom = value;
					OnPropertyChanged();
				}
			}
		}
		#endregion Layout properties

		#region Behavior properties
		/// <summary>
		/// Gets or sets the name of a control. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[DefaultValue(null)]
		[ParenthesizePropertyName(true)]
		[MergableProperty(false)]
		public string Name 
		{
			get { return _name; }
			set 
			{ 
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the field is visible.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return _visible; }
			set
			{
				if (_visible != value)
				{
					_visible = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets an object that contains data to associate with the <see cref="Field"/> object;
		/// not shown in TalleRen Designer.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[TypeConverter(typeof(StringConverter))]
		[DefaultValue(null)]
		public object Tag
		{
			get { return _tag; }
			set
			{
				if (_tag != value)
				{
					_tag = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the zero-based index number of the field within the <see cref="TalleRen.Sections"/>.<see cref="Section.Fields"/> collection.
		/// </summary>
		[Browsable(false)]
		public int Index
		{
			get { return _index; }
		}

		/// <summary>
		/// Gets or sets the report section type (header, body, or, footer) in which the field should be printed.
		/// </summary>
		[Browsable(false)]
		public SectionTypeEnum Section 
		{
			get { return _section; }
			set 
			{
				if (_section != value) 
				{
					_section = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets the report object to which this field belongs.
		/// </summary>
		[Browsable(false)]
		[Obsolete("This property is obsolete. Use the ParentReport property instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TalleRen Report
		{
			get { return _ownerReport; }
		}

		#endregion Behavior properties

		#region Data bound properties

		/// <summary>
		/// Gets a reference to the <see cref="TalleRen"/> object that contains the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TalleRen ParentReport
		{
			get { return _ownerReport; }
		}

		/// <summary>
		/// Gets a reference to the section that contains the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Design")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section ParentSection
		{
			get {return _ownerReport.Sections[Section];}
		}

		/// <summary>
		/// Gets or sets a string expression displayed in the control. 
		/// The string expression can contain static text, a value, or any combination of the two.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Data")]
		[DefaultValue(null)]
		[Editor(typeof(TextFieldEditor), typeof(UITypeEditor))]
		public string Text
		{
			get { return _text; } 
			set 
			{ 
				if (_text != value)
				{
					_text = value;
					UpdateExpression();
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text value is calculated.
		/// Use the property to control whether the content of the field should be evaluated as an expression.
		/// You can bind fields to numeric values, and text in a database, using the <see cref="Text"/> property, 
		/// which you can specify using elements of the TalleRen language.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Data")]
		[DefaultValue(false)]
		public bool Calculated
		{
			get { return _calculated; }
			set 
			{
				if (_calculated != value)
				{
					_calculated = value;
					UpdateExpression();
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text assigned to the field.
		/// The value of this property cannot be set via the Designer.
		/// The report designer uses the <see cref="Text"/> property to store text entered by a user.
		/// Use this property to set the text of a control by code when the <see cref="Calculated"/> property is set to false.
		/// </summary>
		[Browsable(false)]
		public Object Value
		{
			get 
			{
				if (_isDirty)
					Calculate();
				return _value; 
			}
			set 
			{ 
				Text = value.ToString();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to suppress repeated values in the control. 
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Data")]
		[DefaultValue(false)]
		public bool HideDuplicates
		{
			get { return _hideDuplicates; }
			set
			{
				if (_hideDuplicates != value)
				{
					_hideDuplicates = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of running sum calculation performed on the field.
		/// A running sum shows the result of a running total or count calculation. For example, a running sum of a number
		/// field, N, shows a new result for N for each record or group based on Sum of N in the ShowRunningSum group or record.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Data")]
		[DefaultValue(RunningSumEnum.NoRunningSum)]
		public RunningSumEnum RunningSum
		{
			get { return _runningSum; }
			set
			{
				if (_runningSum != value)
				{
					_runningSum = value;
					OnPropertyChanged();
				}
			}
		}

		[Browsable(false)]
		public bool SubreportHasData
		{
			get
			{
				if (_subreport == null)
					return false;

				string oldFilter = _subreport.DataSource.Filter;
				UpdateSubreportFilter();

				DataSource ds = _subreport.DataSource;
				ds.Open(true);
				ds.SortAndFilter(false);
				// In this getter hasData actually means "empty". BOF and EOF together mean the
				// filtered set has no rows.
				bool hasData = ds.BOF() && ds.EOF();
				if (!hasData)
				{
					ds.MoveFirst();
					int bs = ds.GetBookmark();
					ds.MoveNext();
					int fs = ds.GetBookmark();
					// If the bookmark doesn't move after MoveNext, the cursor couldn't advance,
					// and the set is also treated as empty.
					if (bs == fs)
						hasData = true;
				}

				ds.Close();
				// The subreport's filter is restored so that probing for data leaves it as it was.
				ds.Filter = oldFilter;
				// The flag is inverted: true means at least one row passed the filter.
				return !hasData;
			}
		}

		#endregion Data bound properties

		#region Special properties

		/// <summary>
		/// Gets or sets a value indicating how a control displays a check box.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Special")]
		[DefaultValue(CheckBoxEnum.NoCheckBox)]
		public CheckBoxEnum CheckBox 
		{
			get { return _checkBox; }
			set 
			{
				if (_checkBox == value)
					return;
				bool wasCheck = _checkBox != CheckBoxEnum.NoCheckBox;
				_checkBox = value;
				CheckFont(wasCheck);
				OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the text value is in RTF format.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Special")]
		[DefaultValue(false)]
		public bool RTF 
		{
			get { return _rtf; }
			set 
			{
				if (_rtf != value)
				{
					_rtf = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how a control displays a bar code.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Special")]
		[DefaultValue(BarCodeEnum.None)]
		public BarCodeEnum BarCode 
		{
			get { return _barCode; }
			set 
			{
				if (_barCode != value)
				{
					_barCode = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the hyperlink target for the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Special")]
		[DefaultValue("")]
		public string LinkTarget
		{
			get { return _linkTarget; }
			set 
			{
				if (_linkTarget != value)
				{
					_linkTarget = value;
					_isDirty = true;
					OnPropertyChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a reference to an embeded report associated with the field.
		/// </summary>
		[C1Category(typeof(TalleRenStrings), "Special")]
		[TypeConverter(typeof(SubreportFieldConverter))]
		[DefaultValue(null)]
		public TalleRen Subreport 
		{
			get { return _subreport; }
			set 
			{
				if (_subreport != value)
				{
					_subreport = value;
					OnPropertyChanged();
				}
			}
		}

		
		/// <summary>
		/// Gets the value of <see cref="LinkTarget"/> property.
		/// </summary>
		[Browsable(false)]
		public string LinkValue
		{
			get
			{
				if (_isDirty)
					Calculate();
				return _linkValue; 
			}
		}
		
		/// <summary>
		/// Gets or sets the background style.
		/// </summary>
		/// <remarks>
		/// <para>Use <see cref="BackColor"/> property to change the background color.</para>
		/// <para>This property is obsolete and is kept for backward compatibility only.
		/// Setting the property to <see cref="BackStyleEnum.Transparent"/> value is equivalent of setting <see cref="BackColor"/> to <see cref="Color.Transparent"/>.
		/// Setting the property to <see cref="BackStyleEnum.Opaque"/> value is equivalent of setting <see cref="BackColor"/> to <see cref="Color.White"/>.</para>
		/// </remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(BackStyleEnum.Transparent)]
		[Obsolete("This property is obsolete. Set the BackColor property to Color.Transparent instead.")]
		public BackStyleEnum BackStyle
		{
			get
			{
				if (BackColor != Utils.TransparentColor)
					return BackStyleEnum.Opaque;
				return BackStyleEnum.Transparent;
			}
			set
			{
				switch (value)
				{
					case BackStyleEnum.Transparent:
						BackColor = Utils.TransparentColor;
						break;
					case BackStyleEnum.Opaque:
						if (BackColor == Utils.TransparentColor)
							BackColor = Utils.WhiteColor;
						break;
				}
			}
		}

		#endregion Special properties

		#region Object/Clone

		/// <summary>
		/// Special clone method to clone <see cref="FontHolder"/> as well.
		/// </summary>
		public virtual object Clone()
		{
			Field obj = (Field)this.MemberwiseClone();
			// Font is read through the getter, which may create it from the report font. The clone
			// then gets its own FontHolder rather than sharing this one.
			if (Font != null)
				obj.Font = (FontHolder)Font._font;
			return obj;
		}
		#endregion


		#region Internal properties

		internal bool HasCustomFont
		{
			get
			{
				// A field counts as having a custom font only when its font text differs from the
				// report font.
				return _font != null && _font.ToString() != _ownerReport.Font.ToString();
			}
		}
		#endregion Internal properties

		#region Private utilities

		private Image GetBarCodeImage(string str, Rectangle rc)
		{
			if (_barCodeHelper == null)
			{
				_barCodeHelper = new C1BarCode();
				_barCodeHelper.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			}

			lock (_barCodeHelper)
			{
				// An out-of-range code type is assigned first, so the real type assigned next
				// always differs from the current one. Reusing the same helper with an unchanged
				// type still goes through the setter with a new value.
				_barCodeHelper.CodeType = (CodeTypeEnum)int.MinValue;
				// BarCodeEnum is offset by one from CodeTypeEnum because its first member is None.
				// Callers only get here when _barCode is not None.
				_barCodeHelper.CodeType = (CodeTypeEnum)((int)_barCode - 1);
				_barCodeHelper.Text = str;
				_barCodeHelper.Size = rc.Size;
				_barCodeHelper.ForeColor = Utils.FromWpfColor(ForeColor);

				switch (TextDirection)
				{
					case TextDirectionEnum.Normal:
						_barCodeHelper.BarDirection = BarDirectionEnum.Normal;
						break;
					case TextDirectionEnum.Up:
						_barCodeHelper.BarDirection = BarDirectionEnum.Up;
						break;
					case TextDirectionEnum.Down:
						_barCodeHelper.BarDirection = BarDirectionEnum.Down;
						break;
				}

				// Pure black is not passed to the helper as is. Any other ForeColor is passed
				// unchanged.
				if (ForeColor.Equals(System.Windows.Media.Colors.Black))
					_barCodeHelper.ForeColor = System.Drawing.Color.FromArgb(1, 1, 1);

				try
				{
					// The helper's metafile is disposed after conversion. The returned bitmap does
					// not depend on it.
					using (Metafile mf = _barCodeHelper.Image as Metafile)
					{
						if (mf != null && mf.Width > 0 && mf.Height > 0)
						{
							Bitmap bmp = null;
							MemoryStream ms = null;

							try
							{
								bmp = new Bitmap(mf);
								ms = new MemoryStream();
								// The metafile is rasterised and round-tripped through PNG, so the
								// returned bitmap is a plain raster image built from the stream.
								bmp.Save(ms, ImageFormat.Png);
								bmp.Dispose();
								// The stream is not disposed on success. A GDI+ Bitmap created
								// from a stream needs that stream open for the bitmap's lifetime.
								bmp = new Bitmap(ms);
								return bmp;
							}
							catch
							{
								if (bmp != null)
									bmp.Dispose();
								if (ms != null)
									ms.Dispose();
							}
						}
					}
				}
				catch
				{
				}
			}
			// Null means no barcode could be produced, for example for text the code type rejects
			// or an empty metafile. Callers then draw nothing for the field.
			return null;
		}

		private C1TextBase CreateC1Text(C1PrintDocument doc)
		{
			if (doc.UseGdiPlusTextRendering)
				return new C1GdiPlusText();
			return new C1Text();
		}

		private C1TextBase CreateC1TextForMeasure(C1PrintDocument doc, string str, int startIndex)
		{
			C1TextBase c1Text = CreateC1Text(doc);
			c1Text.Context = null;
			c1Text.Style = Style.CreateInlineStyle(TalleRenUtils.s_StyleOwner);
			c1Text.Style.Font = _font.Font;
			c1Text.Style.WordWrap = _wordWrap;
			c1Text.Style.LineSpacing = (float)_lineSpacing;
			TextDirectionToC1Text(_textDir, c1Text);
			AlignHorzEnum horz;
			AlignVertEnum vert;
			TalleRenUtils.GetTextAlignment(_align, str, out horz, out vert);
			c1Text.HorzAlign = horz;
			c1Text.VertAlign = vert;
			c1Text.IsNewParagraph = false;
			c1Text.TextIndent = 0;
			c1Text.ForceJustifyOfLastLine = false;
			// The measured text starts at startIndex, so continuation pages measure only the text
			// not yet drawn.
			c1Text.AddText(doc, str.Substring(startIndex), c1Text.Style, false);
			return c1Text;
		}

		private void GetMargins(out double left, out double top, out double right, out double bottom)
		{
			left = _marginLeft;
			top = _marginTop;
			right = _marginRight;
			bottom = _marginBottom;
			if (BorderStyle != BorderStyleEnum.Transparent)
			{
				// A visible border with no line width still reserves 1 twip per side. Otherwise
				// half the line width is reserved, for example 15 for a 30-twip line.
				if (_lineWidth <= 0)
				{
					left += 1;
					top += 1;
					right += 1;
					bottom += 1;
				}
				else
				{
					left += LineWidth / 2;
					top += LineWidth / 2;
					right += LineWidth / 2;
					bottom += LineWidth / 2;
				}
			}
		}

		// measures the fields (non-subreport)
		private double Measure(Layout layout, string str, Image image)
		{
			double left, top, right, bottom;
			GetMargins(out left, out top, out right, out bottom);

			if (image != null)
			{
				// Image height is converted from pixels to twips. For example, 96 px at 96 dpi
				// gives 1440 twips, plus the top and bottom margins. An image with no resolution
				// measures 0.
				if (image.VerticalResolution > 0)
					return image.Height * 1440.0 / image.VerticalResolution + top + bottom;
				return 0;
			}

			if (string.IsNullOrEmpty(str))
				return 0;

			using (Graphics g = Graphics.FromHdc(layout._refDC.Hdc))
			{
				// Text is only measured as RTF when it really starts with an RTF header. Otherwise
				// RTF fields are measured as plain text.
				if (RTF && str.StartsWith("{\\rtf1"))
				{
					using (C1RichText rtf = new C1RichText())
					{
						rtf.SetRtf(str);
						C1RichText.MeasureInfo measure = rtf.Measure(g, new RectangleD(0, 0, Width, 1000000), UnitTypeEnum.Twip, 0, -1);
						return measure.BoundsRect.Height + top + bottom;
					}
				}

				using (C1TextBase c1Text = CreateC1TextForMeasure(layout._doc, str, 0))
				{
					// Horizontal lines are measured by height for the given width. Rotated text is
					// measured by width for the given height.
					if (c1Text.LinesDirection == C1TextBase.LinesDirectionEnum.Vertical)
					{
						c1Text.Measure(layout._doc, Width - left - right, 0, false, true);
						return c1Text.FittedHeight + top + bottom;
					}

					c1Text.Measure(layout._doc, 0, Height - top - bottom, true, false);
					return c1Text.FittedWidth + left + right;
				}
			}
		}

		private void SetBorder(RenderObject renderObject, double lineWidthTw)
		{
			if (_borderStyle == BorderStyleEnum.Transparent)
				return;

			renderObject.Style.SetAllBorders(TalleRenUtils.BorderToLineDef(lineWidthTw, _borderColor, _borderStyle));
		}

		private void SetPadding(RenderObject renderObject)
		{
			if (_marginLeft > 0)
				renderObject.Style.SetPropValue(Style.c_propPaddingLeft, new LengthAbs(_marginLeft, UnitTypeEnum.Twip));

			if (_marginTop > 0)
				renderObject.Style.SetPropValue(Style.c_propPaddingTop, new LengthAbs(_marginTop, UnitTypeEnum.Twip));

			if (_marginRight > 0)
				renderObject.Style.SetPropValue(Style.c_propPaddingRight, new LengthAbs(_marginRight, UnitTypeEnum.Twip));

			if (_marginBottom > 0)
				renderObject.Style.SetPropValue(Style.c_propPaddingBottom, new LengthAbs(_marginBottom, UnitTypeEnum.Twip));
		}

		// Special processing of embeded reports.
		private double RenderAsSubreport(double x, double y, bool measure)
		{
			if (measure)
			{
				// this is the initial_value. 
				// The return value from this function
				// should be set by Section. 
				return Height;
			}

			// The filter is saved before UpdateSubreportFilter appends to it, and restored once
			// rendering finishes. Repeated renders would otherwise keep appending conditions.
			string oldFilter = _subreport.DataSource.Filter;
			UpdateSubreportFilter();

			// chance the subreport's render engine appropriately.

			_subreport._ownerReport = _ownerReport;
			Layout l = _subreport.GetLayout();

			// save subreport properties
			int savedCurrPage = l._currPage;
			int saveCurrCol = l._currCol;
			double saveWidth = l._width;
			double saveLeft = l._marginLeft;
			double saveCurrY = l._currY;
			int saveColumns = l._columns;
			ColumnLayoutEnum saveColumnLayout = l._columnLayout;
			SectionTypeEnum saveCurrSection = l._currSection;
			SectionTypeEnum saveNextSection = l._nextSection;

			if (l.Columns == 1) 
			{
				// section layout may
				// be overridden
				l.Width = _subreport.Layout._width;
				// With a single column the subreport is shifted to the field's left edge by moving
				// the layout margin. The original margin is saved in saveLeft.
				l._marginLeft = x + _left;
			
				// remember the margins of the subreports in layout
				if (l._marginsLeft == null)
					l._marginsLeft = new Dictionary<TalleRen, double>();
				if (!l._marginsLeft.ContainsKey(_subreport))
					l._marginsLeft.Add(_subreport, l._marginLeft);
			}
			l._currY = y + _topCG;
			l._currX = x + _left;
			if (l.Columns > 1)
				l._columnLayout = ColumnLayoutEnum.Down;

			if (l.Columns == 1 && _subreport.Layout.Columns > 1)
			{
				l.Columns = _subreport.Layout.Columns;
				// A single-column host with a multi-column subreport takes the subreport's column
				// count and lays its columns across.
				l.ColumnLayout = ColumnLayoutEnum.Across;
			}
				
			// assign right bound for the
			// section group. no growth past 
			// this point

			l._bottomSR = _canGrow ? 0 : l._currY + _height;
			
			// 1. Intergrate subreport as just
			// another report section group
			_subreport.RenderReport();
			
			// Does the subreport fall all in
			// the same page?
			bool samePage = (l._currPage == savedCurrPage);
			// In a multi-column host, moving to the same or a later column also counts as leaving
			// the original spot. The border is then not drawn.
			if (saveColumns > 1 && l._currCol >= saveCurrCol)
				samePage = false;

			_heightSR = _height;

			// We need to see if the original height of
			// the field is outgrown or outshrunk by the
			// actual space allocated for the subreport.
			if (_canGrow || _canShrink)
			{
				double heightSR = l._currY - (y + _topCG);
				// If the layout Y ended above the start, the subreport crossed pages. A usable
				// page height is added for each page. For example, start 9000, end 2000 and usable
				// height 14000 give 5000.
				while (heightSR < 0)
					heightSR += l._pageHeight - l._marginTop - l._marginBottom;

				if (_canGrow && heightSR > _height)
					_heightSR = heightSR;
				
				if (_canShrink && heightSR < _height)
					_heightSR = heightSR;
				
				if (_heightSR != _height)
				{
					Section section = _ownerReport.Sections[_section];
					// The section is recalculated because its height depends on this field's grown
					// or shrunk height.
					section.Calculate(true);
				}
			}

			if (samePage && BorderStyle != BorderStyleEnum.Transparent)
			{
				double lineWidthTw = GetLineWidthTw(l);
	
				RectangleD rect = new RectangleD(x + _left, y + _topCG, _width, _heightSR);
				// The border rectangle is inflated by half the line width so the stroke sits fully
				// outside the content.
				rect.Inflate(lineWidthTw / 2, lineWidthTw / 2);

				RenderArea renderArea = new RenderArea(l._doc);
				renderArea.SplitHorzBehavior = SplitBehaviorEnum.Never;
				renderArea.SplitVertBehavior = SplitBehaviorEnum.Never;

				renderArea.Style.SetAllBorders(TalleRenUtils.BorderToLineDef(lineWidthTw, _borderColor, _borderStyle));
				l.RenderDirect(rect.X, rect.Y, renderArea, rect.Width, rect.Height);
			}

			// restore our subreport properties
			l._width = saveWidth;
			l._marginLeft = saveLeft;
			// The current X is rebuilt from the saved margin and column width, because the
			// subreport may have left the layout in a different column.
			l._currX = saveLeft + (l._currCol - 1) * saveWidth;
			l._currSection = saveCurrSection;
			l._nextSection = saveNextSection;
	
			// assure the next section will not cancel
			l._bottomSR = 0;

			if (l._columns != saveColumns)
			{
				l._columns = saveColumns;
				l._columnLayout = saveColumnLayout;
				l._currCol = 1;
				l._currX = saveLeft;
				l._currY = saveCurrY;
			}

			if (l._columnLayout != saveColumnLayout)
			{
				l._columnLayout = saveColumnLayout;
			}

			_subreport.DataSource.Filter = oldFilter;

			// cancel the subreport if the main report cancels.
			if (_ownerReport.Cancel)
				_subreport.Cancel = true;
		
			// remember the margins of the subreports in layout
			if (l._marginsLeft != null)
				l._marginsLeft.Remove(_subreport);

			// The designed height is returned, not _heightSR. The grown or shrunk height reaches
			// the section through _heightSR and GetHeightCG.
			return _height;
		}

		// Updates the filter of the embedded report.
		private void UpdateSubreportFilter()
		{
			// calculate value before using it.
			_calculated = true;
			UpdateExpression();
			Calculate();

			string filter = _value as string;
			if (filter != null && filter.Length > 0)
			{
				// When the master data source is past its last row, an always-false filter is
				// used. The subreport then shows no rows rather than rows for a stale key.
				if (_ownerReport._dataSource.EOF())
					filter = "0 = 1";

				DataSource ds = _subreport.DataSource;
				string old = ds.Filter;
				// An existing subreport filter is AND-ed with the link filter rather than
				// replaced. For example, "Region='W'" and "ID=5" become "Region='W' And ID=5".
				if (old != null && old.Length > 0)
					ds.Filter = string.Format("{0} And {1}", old, filter);
				else
					ds.Filter = filter;
			}
		}

		// Calculates current value of the messages.
		internal void Calculate()
		{
			_isDirty = false;

			if (_linkTarget != null && _linkTarget.Length > 0)
			{
				_linkValue = _linkTarget;
				// A link target that doesn't evaluate to a string is kept as literal text.
				object temp = _ownerReport._script.Evaluate(_linkTarget);
				if (temp is string)
					_linkValue = (string)temp;
			}

			if (_pic != null && _pic._fieldName != null && _pic._fieldName.Length > 0)
			{
				object temp = _ownerReport._script.Evaluate(_pic._fieldName);
				// A picture bound to a field name is reloaded from the evaluated data on every
				// calculation.
				_pic.Load(temp);
			}
			
			// Text that is not calculated, empty, or has no owner report is used literally as the
			// value.
			if (!_calculated || _text == null || _text.Length == 0 || _ownerReport == null)
				_value = _text;
			else
				_value = _ownerReport._script.Evaluate(_expr);

			if (_runningSum != RunningSumEnum.NoRunningSum)
			{
				try
				{
					CultureInfo ci = CultureInfo.CurrentCulture;
					if (_lastValue == null)
						_lastValue = 0.0;
					// A running sum adds the previous total to the current value. For example, a
					// value of 5 with _lastValue 12 gives 17. A value that isn't numeric is kept
					// unchanged.
					_value = Convert.ToDouble(_value, ci) + Convert.ToDouble(_lastValue, ci);
				}
				catch
				{}
			}
			_isDirty = false;
		}

		// Sets font to Wingdings when needed.
		internal void CheckFont(bool wasCheck)
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			// The font name comparison ignores case and culture.
			bool wingdings = (string.Compare(Font.Name, "WingDings", true, ci) == 0);

			if (_checkBox != CheckBoxEnum.NoCheckBox)
			{
				// if the field is converted to a checkbox field
				if (!wingdings)
					Font.Name = "WingDings";
			}
			else
			{
				if (wasCheck)
				{
					// if the field is no longer a checkbox field
					// Return back (Wingdings -> Default font)

					if (wingdings)
					{
						string old = _ownerReport.Font.Name;
						if (string.Compare(Font.Name, old, true, ci) != 0)
						{
							Font.Name = old;
						}
					}
				}
			}
		}

		internal void UpdateExpression()
		{
			// A new expression restarts any running sum.
			_lastValue = null; // assure running sum is reset
			if (!_calculated || _text == null || _text.Length == 0)
			{
				_expr = _text;
				_value = _text;
				return;
			}

			_expr = _text.Trim();
			// A leading "=" is optional. For example, "= [Price]*2" becomes "[Price]*2".
			if (_expr.Length > 0 && _expr[0] == '=')
				_expr = _expr.Substring(1).Trim();

			// Expr Count( * ) to Expr Count( 1 )
			if (_expr.IndexOf('*') > -1 && _expr.ToLower().IndexOf("count") > -1)
				_expr = System.Text.RegularExpressions.Regex.Replace(_expr, @"count\s*\(\s*\*", "count(1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			
			// The value is marked stale, so Value, LinkValue and Render re-evaluate it on next
			// use.
			_isDirty = true;
		}

		// finds the space between this field's bottom edge and the top edge of the field 
		// "closest to us" in this same section
		internal double GetGrowShrinkSpacing(bool useCG)
		{
			if (_ownerReport == null)
				return 0;

			bool bFirst = false;
			double top = 0;
			bool useTalleRen = _ownerReport.GrowShrinkMode == GrowShrinkModeEnum.TalleRen;

			for(int i = 0 ; i < _ownerReport._fields.Count ; i++)
			{			
				Field obj = (Field)_ownerReport._fields[i];
				// Only fields in the same section that end at or above this field's top are
				// candidates.
				if (obj._section != _section || obj.Equals(this) || (obj._top + obj._height) > _top)
				{
					continue;
				}
				
				// In TalleRen mode a field only counts if it overlaps this one horizontally.
				// Fields entirely to the left or right are ignored.
				if (useTalleRen)
				{
					// first made sure that the 2 fields' width overlapped at all.
					if (((obj._left + obj._width) <= _left) ||
						(obj._left >= (_left + _width)))
					{
						continue;
					}
				}

				// Hidden fields count as height 0, so their full top-to-bottom area is treated as
				// spacing.
				double h = (obj._visible) ? obj._heightCG : 0;
				double sp = (useCG) ? (_topCG - (obj._topCG + h)) : (_top - (obj._top + obj._height));
				
				// The smallest gap wins, and 0 is returned when there is no candidate.
				if (!bFirst || sp < top)
				{
					top = sp;
					bFirst = true;
				}
			}

			return top;
		}

		internal double GetHeightCG()
		{
			if (!_canGrow && !_canShrink)
				return _height;

			if (!_visible && _canShrink)
				return 0;

			// A hidden duplicate keeps the designed height unless the field can shrink, in which
			// case it collapses to 0.
			if (_hideDuplicates && _lastValue != null && _value != null && _lastValue.ToString() == _value.ToString())
			{
				if (!_canShrink)
					return _height;
				return 0;
			}

			// A height set by a subreport render takes priority over measuring the text.
			if (_heightSR > 0)
			{
				return _heightSR;
			}

			// The content is measured, then applied only in the allowed direction: smaller only
			// with CanShrink, larger only with CanGrow.
			double height  = Render(0, 0, true);
			if (_canShrink && height < _height)
			{
				return height;
			}

			if (_canGrow && height > _height)
			{
				return height;
			}
			
			return _height;
		}

		internal bool HandlePageBreakBefore(double y)
		{
			if (_ownerReport == null)
				return false;

			Layout l = _ownerReport.GetLayout();
			// Bit 512 marks a break that was requested after a previous field, so it is masked off
			// here. Only the remaining break kind is combined with this field's own Before flag.
			int breakType = l._pendingPageBreak & ~512;
			if ((_forcePageBreak & ForcePageBreakEnum.Before) != ForcePageBreakEnum.None)
				breakType |= (int)_forcePageBreak;

			// go to next page if needed
			if (breakType == 0)
			{
				// Pictures, barcodes and check boxes are always kept whole. They are drawn as a
				// single image or glyph and can't be split across a page boundary.
				bool mustKeepTogether = _mustKeepTogether || _keepTogether;
				// if we have a bitmap in this field, we should advance to the next page not 
				// to divide bitmap between two pages
				if (_pic != null && _pic._image != null)
				{
					mustKeepTogether = true;
				}
				if (BarCode != BarCodeEnum.None)
				{
					mustKeepTogether = true;
				}
				if (_checkBox != CheckBoxEnum.NoCheckBox)
				{
					mustKeepTogether = true;
				}

				if (mustKeepTogether)
				{
					// This only applies when the field doesn't already start at the page top.
					// Otherwise a new page wouldn't give it more room and the break would repeat.
					if (y + _topCG > l._pageTop)
					{
						double amountOnNextPage = l._currY + l.GetSpaceLeft();
						double desiredBottom = y + _topCG + _heightCG;
						if(desiredBottom > amountOnNextPage)
						{
                            Section section = _ownerReport.Sections[_section];
                            // The part of the section left above the field on this page is added
                            // to _remainder. The section background can then be carried to the
                            // next page.
                            section._remainder += amountOnNextPage - y - Top;
							// A value of 1 is passed to NewPage as a plain break with no Before or
							// After flags.
							breakType = 1;
						}

					}
				}
			}

			if (breakType != 0)
			{
				l.NewPage(breakType);
				return true;
			}
			return false;
		}

		internal void HandlePageBreakAfter()
		{
			if (_ownerReport == null)
				return;

			Layout l = _ownerReport.GetLayout();

			if ((_forcePageBreak & ForcePageBreakEnum.After) != ForcePageBreakEnum.None)
				l.NewPage((int)_forcePageBreak | 512);
		}

		#region Render

		private double GetLineWidthTw(Layout layout)
		{
			// The line is at least one pixel at the document's creation dpi, so zero-width borders
			// stay visible.
			return Math.Max(_lineWidth, Utils.ConvertUnits(1, UnitTypeEnum.Pixel, UnitTypeEnum.Twip, layout._doc.CreationDpi, 0));
		}

		// render ungrouped line
		private void RenderLine(Layout layout, RectangleD bounds, double lineWidthTw)
		{
			RenderLine line = new RenderLine(layout._doc);
			line.SplitVertBehavior = SplitBehaviorEnum.Never;

			line.Style.ShapeLine = TalleRenUtils.BorderToLineDef(lineWidthTw, _borderColor, _borderStyle);

			switch (_lineSlant)
			{
				case LineSlantEnum.Up:
					line.Line.X1 = Unit.Empty;
					line.Line.Y1 = LengthRef.Predefined.SelfHeight;
					line.Line.X2 = LengthRef.Predefined.SelfWidth;
					line.Line.Y2 = Unit.Empty;
					break;

				case LineSlantEnum.Down:
					line.Line.X1 = Unit.Empty;
					line.Line.Y1 = Unit.Empty;
					line.Line.X2 = LengthRef.Predefined.SelfWidth;
					line.Line.Y2 = LengthRef.Predefined.SelfHeight;
					break;

				case LineSlantEnum.NoSlant:
					line.Line.X1 = Unit.Empty;
					line.Line.Y1 = Unit.Empty;
					if (bounds.Width > bounds.Height)
					{
						line.Line.X2 = LengthRef.Predefined.SelfWidth;
						line.Line.Y2 = Unit.Empty;
					}
					else
					{
						line.Line.X2 = Unit.Empty;
						line.Line.Y2 = LengthRef.Predefined.SelfHeight;
					}
					break;
			}
			layout.RenderDirect(bounds, line);
		}

		// render ungrouped image
		private void RenderImage(Layout layout, RectangleD bounds, Image img, double lineWidthTw)
		{
			RenderImage imageObject = new RenderImage(layout._doc);
			imageObject.SplitVertBehavior = SplitBehaviorEnum.Never;
			Metafile mf = img as Metafile;
			if (mf == null)
			{
				imageObject.Image = img;
			}
			else
			{
				imageObject.Metafile = mf;
			}
			imageObject.Style.BackColor = BackColor;

			if (!string.IsNullOrEmpty(_linkValue))
			{
				imageObject.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(_linkValue));
			}

			TalleRenUtils.PicturePropsToImageAlign(PictureAlign, PictureScale, imageObject.Style);

			SetBorder(imageObject, lineWidthTw);
			SetPadding(imageObject);

			layout.RenderDirect(bounds, imageObject);
		}

		// render ungrouped text
		private void RenderText(Layout layout, RectangleD bounds, string str, bool rtf, double lineWidthTw)
		{
			RenderObject ro;
		    if (rtf)
		    {
			    ro = new RenderRichText(layout._doc)
			             {
				             SplitVertBehavior = SplitBehaviorEnum.Never, 
				             Rtf = str
			             };
		    }
		    else
		    {
			    RenderText rt = new RenderText(layout._doc);
			    rt.SplitVertBehavior = SplitBehaviorEnum.Never;

			    rt.Text = str;

			    rt.Style.WordWrap = WordWrap;
			    rt.Style.Font = _font.Font;
			    rt.Style.TextColor = ForeColor;
			    rt.Style.LineSpacing = (float) LineSpacing;

			    AlignHorzEnum horz;
			    AlignVertEnum vert;
			    TalleRenUtils.GetTextAlignment(_align, str, out horz, out vert);
			    rt.Style.TextAlignHorz = horz;
			    rt.Style.TextAlignVert = vert;

			    TalleRenImporter.TextDirectionToTextAngle(rt.Style, TextDirection);
			    ro = rt;
		    }

			ro.Style.BackColor = BackColor;
			if (!string.IsNullOrEmpty(_linkValue))
			{
				C1HyperlinkTextAttrs infoAttrs = new C1HyperlinkTextAttrs(ro.Style.GetBackColor(null), ro.Style.GetTextColor(null), ro.Style.GetFontUnderline(null));
				ro.Style.VisitedHyperlinkAttrs = infoAttrs;
				ro.Style.HoverHyperlinkAttrs = infoAttrs;
				ro.Style.HyperlinkAttrs = infoAttrs;
				ro.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(_linkValue));
			}
			SetBorder(ro, lineWidthTw);
			SetPadding(ro);

			layout.RenderDirect(bounds, ro);
		}

		internal void Render(double x, double y)
		{
			Render(x, y, false);
		}

		internal double Render(double x, double y, bool measure)
		{
			if (_subreport != null)
				return RenderAsSubreport(x, y, measure);

			ExportFilter export = _ownerReport.GetExportFilter();
			Layout layout = _ownerReport.GetLayout();

			RectangleD rect = new RectangleD(x + _left, y + _topCG, _width, _heightCG);
			Rectangle pixels = layout.ToPixels(rect.X, rect.Y, rect.Width, rect.Height);

			//Check if it is cancelled while rendering subreports
			if (layout._bottomSR > 0 && 
				_section != SectionTypeEnum.PageHeader && _section != SectionTypeEnum.PageFooter)
			{
				// This check uses y without _topCG. A field whose section would run past the
				// subreport bound cancels the subreport instead of drawing.
				double fieldBottom = y + _heightCG;
				if (fieldBottom > layout._bottomSR )
				{
					_ownerReport._cancelSR = true;
					return rect.Height;
				}
			}

			if (!measure && _section != SectionTypeEnum.PageHeader && _section != SectionTypeEnum.PageFooter)
			{
				// _pageBrkBottom tracks the lowest point drawn on the page by body fields. Page
				// header and footer fields are excluded.
				layout._pageBrkBottom = Math.Max(y + _topCG + _heightCG, layout._pageBrkBottom);
			}

			if (_isDirty)
				Calculate();

			Image img = null;
			string str = null;
			if (_pic != null && _pic._image != null)
				img = _pic._image;

			if (img == null)
			{
				// A duplicate value that is hidden produces height 0, and nothing is drawn.
				if (_hideDuplicates && _value != null && _lastValue != null && _value.ToString() == _lastValue.ToString())
					return 0;
				
				str = (_calculated ? ScriptEngine.Format(_value, _format) : ((_value != null) ? _value.ToString() : null));
			}

			if (BarCode != BarCodeEnum.None)
			{
				if (str != null)
					img = GetBarCodeImage(str, pixels);
				str = null;
			}

			// Check
			if (_checkBox != CheckBoxEnum.NoCheckBox)
			{
				try
				{
					// A value that can't be converted to a number throws, and the catch leaves the
					// text as is. Any nonzero number counts as checked.
					bool chk = Convert.ToDouble(_value, CultureInfo.CurrentCulture) != 0;
					switch (_checkBox)
					{
						case CheckBoxEnum.CheckBox:
							str = (chk ? CHKSTR_CHECKED : CHKSTR_UNCHECKED);
							break;
						case CheckBoxEnum.CrossBox:
							str = (chk ? CHKSTR_CROSSED : CHKSTR_UNCHECKED);
							break;
						case CheckBoxEnum.RadioButton:
							str = chk ? CHKSTR_RADIOON : CHKSTR_RADIOOFF;
							break;
						default:
							break;
					}
				}
				catch
				{}
			}

			GetRenderContent(ref str, ref img, false);

			if (measure)
			{
				return Measure(layout, str, img);
			}

			// Text containing the page-count token can't be resolved yet. It is stored as an
			// overlay with the current page and position, to be filled in later.
			if (str != null && str.IndexOf("#\u0008Pages\u0008#") > -1)
			{
				if (export != null)
					export.RenderField(this, rect.ToRectangle(), str);
				FieldOverlay field = new FieldOverlay(this, str, layout._currPage, x, y);
				layout._fieldOverlays.Add(field);
				return rect.Height;
			}

			// Line
			double lineWidthTw = GetLineWidthTw(layout);
			if (_lineSlant != LineSlantEnum.NoLine && _borderStyle != BorderStyleEnum.Transparent)
			{
				RenderLine(layout, rect, lineWidthTw);
				if (export != null)
					export.RenderField(this, rect.ToRectangle(), string.Empty);
				return rect.Height;
			}

			// 2. Draw border
			if (_borderStyle != BorderStyleEnum.Transparent)
			{
				// The border enlarges the drawn rectangle by half a line on each side, plus 1
				// twip. It is never smaller than one line width. For example, a 30-twip line on a
				// 1000×200 field gives 1031×231.
				rect.Inflate(lineWidthTw / 2, lineWidthTw / 2);	// make field rect large enough to allow full width borders
				rect.Width += 1;
				rect.Height += 1;
				if (rect.Width < lineWidthTw)
					rect.Width = lineWidthTw;
				if (rect.Height < lineWidthTw)
					rect.Height = lineWidthTw;
			}

			// 3. Image field
			if (img != null)
			{
				if (export != null)
					export.RenderField(this, rect.ToRectangle(), string.Empty, img);
				if (export == null || export.UsesImages())
				{
					RenderImage(layout, rect, img, lineWidthTw);
				}
				return rect.Height;
			}

			// 4. Text field
			if (str == null)
				str = string.Empty;

			// Ungrouped text is drawn in one piece on the current page and never split by
			// RenderMultiPageText.
			bool ungrouped = _mustKeepTogether; // do not show ungrouped RTF in multi-page field
			if (RTF && export is RtfFilter && str.StartsWith("{\\rtf1"))
				ungrouped = true;

			// if the field is vertical, we render it in one
			// page only and clip that portion that doesn't fit

			if (TextDirection != TextDirectionEnum.Normal)
				ungrouped = true;

			if (ungrouped)
			{
				// buid new field without vertical/horizontal
				// alignment
				if (export != null)
					export.RenderField(this, rect.ToRectangle(), str);
				if (export == null || export.UsesImages())
				{
					RenderText(layout, rect, str, RTF && str.StartsWith("{\\rtf1"), lineWidthTw);
				}

				// Last section
				Section section = _ownerReport.Sections[_section];
				// Ungrouped text leaves no section background to carry to a following page.
				section._remainder = 0;
				return rect.Height;
			}

			// Support for n-pages 
			return RenderMultiPageText(rect, str, export);
		}

		private double RenderMultiPageText(RectangleD bounds, string str, ExportFilter export)
		{
			// RTF -> text for all exports except FenleVel and Rtf (including EMF)
			bool rtf = _rtf;
			// Exporters that don't draw images get RTF converted to plain text first. RTF
			// fragments split by character index couldn't be exported otherwise.
			if (export != null && !export.UsesImages() && _rtf && str.StartsWith("{\\rtf1"))
			{
				using (C1RichText c1rtf = new C1RichText())
				{
					c1rtf.SetRtf(str);
					str = c1rtf.GetText();
					rtf = false;
				}
			}

			return RenderMultiPageTextInternal(bounds, str, rtf, export);
		}

		private void MeasureText(Layout layout, bool rtf, string str, int startIndex, double maxWidth, double maxHeight, bool autoHeight,
			double leftOffset, double topOffset, double rightOffset, double bottomOffset,
			out double fittedHeight, out int fittedCharCount, out double maxLineHeight)
		{
			if (rtf)
			{
				using (C1RichText c1rtf = new C1RichText())
				{
					c1rtf.SetRtf(str);
					double maxRtfHeight;
					if (autoHeight)
					{
						maxRtfHeight = 1000000;
					}
					else
					{
						maxRtfHeight = maxHeight - topOffset - bottomOffset;
					}
					C1RichText.MeasureInfo info = c1rtf.Measure(layout._doc.CreationGraphics, new RectangleD(0, 0,
						maxWidth - leftOffset - rightOffset, maxRtfHeight),
						UnitTypeEnum.Twip, startIndex, -1);
					fittedHeight = info.BoundsRect.Height;
					fittedCharCount = info.FittedCharsCount;
					// RTF has no line height here, so any fitted height of at least 1 counts as a
					// line.
					maxLineHeight = 1;
				}
			}
			else
			{
				using (C1TextBase c1Text = CreateC1TextForMeasure(layout._doc, str, startIndex))
				{
					c1Text.Measure(
						layout._doc,
						maxWidth - leftOffset - rightOffset,
						maxHeight - topOffset - bottomOffset, 
						false, 
						autoHeight
						);
					fittedHeight = c1Text.FittedHeight + topOffset + bottomOffset;
					fittedCharCount = c1Text.FittedCharCount;
					maxLineHeight = c1Text.GetMaxLineHeight();
				}
			}
		}

		private void RenderText(Layout layout, RectangleD bounds, bool rtf, string str, int firstIndex, int length, double lineWidthTw)
		{
			string renderedStr;

			if(string.IsNullOrEmpty(str))
			{
				renderedStr = string.Empty;
			}
			else if (rtf)
			{
				using (C1RichText c1rtf = new C1RichText())
				{
					c1rtf.SetRtf(str);
					// RTF is cut by character selection so the fragment keeps its formatting.
					c1rtf.SetSelection(firstIndex, length);
					renderedStr = c1rtf.GetSelectedRtf();
				}
			}
			else
			{
				// A length of -1 means "to the end of the string".
				if (length == -1)
					length = str.Length - firstIndex;
				renderedStr = str.Substring(firstIndex, length);
			}

			RenderText(layout, bounds, renderedStr, rtf, lineWidthTw);
		}

		private double RenderMultiPageTextInternal(RectangleD bounds, string str, bool rtf, ExportFilter export)
		{
			Layout layout = _ownerReport.GetLayout();

			// effectiveBottom is the lowest Y available on this page. Page header and footer text
			// is never split, so it gets no limit.
			double effectiveBottom = layout._currY + layout.GetSpaceLeft();
			if (_section == SectionTypeEnum.PageHeader || _section == SectionTypeEnum.PageFooter)
			{
				effectiveBottom = double.MaxValue;
			}
			if (layout._isRenderingPageHdrFtr)
				effectiveBottom = double.MaxValue;
			double left, top, right, bottom;
			GetMargins(out left, out top, out right, out bottom);
			int startIndex = 0;
			bool first = true;
			Section section = _ownerReport.Sections[_section];
			double lineWidthTw = GetLineWidthTw(layout);

			while (true)
			{
				double fittedHeight;
				int fittedCharCount;
				double maxLineHeight;

				// If the rest of the text fits on this page, it is rendered in one piece and the
				// loop ends.
				if (bounds.Bottom <= effectiveBottom)
				{
					fittedHeight = 0;
					// This measures with the local rtf flag, which follows any plain-text
					// conversion.
					MeasureText(layout, rtf, str, startIndex, bounds.Width, 0, true,
						left, top, right, bottom,
						out fittedHeight,
						out fittedCharCount,
						out maxLineHeight);

					if (_canGrow && fittedHeight > bounds.Height)
						bounds.Height = fittedHeight;

					// On a continuation page, the section background is repainted behind the
					// remaining text so the section looks continuous.
					if (!first)
					{
						double secX, secY;
						layout.GetSectionPosition(section, out secX, out secY);
						secY = layout._currY;
						RectangleD sectionRect = section.GetRectangle(layout, secX, secY);
						double spaceLeft = layout.GetSpaceLeft();
						if (section._remainder > spaceLeft)
						{
							sectionRect.Height = spaceLeft;
						}
						else
						{
							sectionRect.Height = section._remainder;
						}
						if (sectionRect.Bottom < bounds.Bottom)
						{
							// The background is stretched to at least the text height so no text
							// stands on an unpainted area.
							sectionRect.Height = bounds.Bottom - bounds.Y;
						}
						RenderArea ra = new RenderArea(layout._doc);
						ra.Style.BackColor = section.BackColor;
						ra.SplitHorzBehavior = SplitBehaviorEnum.Never;
						layout.RenderDirect(sectionRect, ra);
					}

					layout._pageBrkBottom = Math.Max(bounds.Bottom, layout._pageBrkBottom);

					if (export != null)
						export.RenderField(this, bounds.ToRectangle(), str.Substring(startIndex));
					RenderText(layout, bounds, rtf, str, startIndex, -1, lineWidthTw);
					return bounds.Bottom;
				}

				RectangleD tempRect = bounds;
				tempRect.Height = effectiveBottom - bounds.Y;
				double backHeight = tempRect.Height;
				// A negative height means the field starts below the usable bottom. Only the first
				// portion is forced out, with a height of 1 twip.
				if (tempRect.Height < 0)
				{
					if (first)				// if this is the first portion, we must render it no matter what,
						tempRect.Height = 1;	// so we just leave as much as we can of the field on this page
					else
						return bounds.Bottom;		// we leave this field on this page 
				}

				MeasureText(layout, rtf, str, startIndex, tempRect.Width, tempRect.Height, false,
					left, top, right, bottom,
					out fittedHeight,
					out fittedCharCount,
					out maxLineHeight);

				tempRect.Height = fittedHeight;
				// If not even one line fits, nothing is drawn here and the whole rest moves to the
				// next page.
				if (tempRect.Height >= maxLineHeight)
				{
					if (export != null)
					{
						int len = fittedCharCount;
						// Exported text is only cut when the measured range lies within the
						// string.
						if (startIndex > -1 && len > -1 && startIndex + len <= str.Length)
						{
							string test = str.Substring(startIndex, len);
							export.RenderField(this, tempRect.ToRectangle(), test);
						}
					}

					if (!first)
					{
						double secX, secY;
						layout.GetSectionPosition(section, out secX, out secY);
						secY = layout._currY;
						RectangleD sectionRect = section.GetRectangle(layout, secX, secY);
						double spaceLeft = layout.GetSpaceLeft();
						if (section._remainder > spaceLeft)
						{
							sectionRect.Height = spaceLeft;
							// The background carried over is used up page by page. Whatever
							// doesn't fit here stays for the next page.
							section._remainder -= spaceLeft;
						}
						else
						{
							sectionRect.Height = section._remainder;
							section._remainder = 0;
						}
						if (sectionRect.Bottom < tempRect.Bottom)
						{
							sectionRect.Height = tempRect.Bottom - tempRect.Y;
						}
						RenderArea ra = new RenderArea(layout._doc);
						ra.Style.BackColor = section.BackColor;
						ra.SplitHorzBehavior = SplitBehaviorEnum.Never;
						layout.RenderDirect(sectionRect, ra);
					}
					if (fittedCharCount > 0)
						RenderText(layout, tempRect, rtf, str, startIndex, fittedCharCount, lineWidthTw);

					startIndex += fittedCharCount;
					// The part drawn is subtracted from the remaining height. For example, 3000
					// with 1200 fitted leaves 1800 for the next page.
					bounds.Height -= tempRect.Height;
				}

				layout._pageBrkBottom = Math.Max(tempRect.Bottom, layout._pageBrkBottom);
				
				first = false;
				layout.NewPage();

				effectiveBottom = layout._currY + layout.GetSpaceLeft();

				// If the field began below the page bottom, it keeps that offset on the new page
				// instead of starting at the top.
				bounds.Y = backHeight < 0 ? layout._currY - backHeight : layout._currY;
			}
		}

		#endregion Render

		internal static Regex _rxCount = new Regex(@"count *\( *\* *\)", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
		#endregion Private utilities
	}
}
