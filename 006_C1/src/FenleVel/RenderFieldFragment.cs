/*
 * Lays out, splits and draws one page part of a RenderField, choosing the work by the content type
 * the field resolved to: text and check boxes go to TextUtils, rich text to RichTextUtils, images
 * to ImageUtils, and anything else to the RenderFragment base. Layout of the field's children goes
 * to AreaUtils. The fragment's share of the field text is the range _firstCharIndex and _length.
 * That range, together with the tab positions, left indent and line orientation, is exposed
 * through explicit IRenderTextFragment and IRichRenderTextFragment members whose setters let code
 * holding the interface change it. Those interfaces and IAreaFragment also expose the base-class
 * split and layout steps, so code given this fragment can reach RenderFragment's behaviour without
 * going through the overrides here. Line orientation is worked out from the text angle when it is
 * first needed for drawing and is then kept. A field with a line slant draws that line in place of
 * its content on the Graphics path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using C1.FenleVel.Serialization;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a part of a <see cref="RenderField"/> on a page. Depending on the content the
	/// field resolved to, the fragment lays out and draws text (or a check box glyph), rich
	/// text, an image, or only its children (a sub-report); a field with a line slant draws the
	/// line instead of its content.
	/// </summary>
	[C1ClassSerialization(true)]
	public class RenderFieldFragment : RenderFragment, IRenderTextFragment, IRichRenderTextFragment, IAreaFragment
	{
		#region Constants and fields
		/// <summary>
		/// Bit values for the inherited flag storage, above those of the base class.
		/// </summary>
		internal const int c_flgIsNewParagraph = 64;
		/// <summary>
		/// IsLinesVertical keeps its value in this bit; the next bit records that the value has
		/// been set, so a stored false is not mistaken for "not yet computed".
		/// </summary>
		internal const int c_flgIsLinesVertical = 128;
		internal const int c_flgIsLinesVerticalCalculated = 256;

		/// <summary>
		/// A length of -1 means the fragment runs to the end of the field's text.
		/// </summary>
		internal const int c_DefLength = -1;

		/// <summary>
		/// Start of this fragment in the field's rendered text, or in the plain text of rich text;
		/// BuildC1Text clamps it to the text length.
		/// </summary>
		[XmlAttribute("FirstCharIndex")]
		[DefaultValue(0)]
		private int _firstCharIndex;

		[XmlAttribute("Length")]
		[DefaultValue(-1)]
		private int _length = c_DefLength;

		/// <summary>
		/// Resolved positions of the field's tab stops; BuildC1Text pairs entry i with
		/// RenderObject.TabPositions[i].
		/// </summary>
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("TabPositions")]
		private double[] _tabPositions;

		/// <summary>
		/// Passed to the text layout as TextIndent.
		/// </summary>
		[DefaultValue(0.0)]
		[XmlAttribute("LeftIndent")]
		private double _leftIndent;
		#endregion

		#region Constructors
		internal RenderFieldFragment()
			: base()
		{
		}

		internal RenderFieldFragment(RenderObject ro)
			: base(ro)
		{
		}
		#endregion

		#region Internal properties
		/// <summary>
		/// Gets the kind of content the field resolved to.
		/// </summary>
		internal RenderField.ContentTypeEnum ContentType
		{
			// The content type is read from the field on every call; the fragment does not store
			// its own copy.
			get { return RenderObject.ContentType; }
		}

		private bool IsTextContent
		{
			get
			{
				RenderField.ContentTypeEnum ct = ContentType;
				// A check box counts as text: it is laid out and drawn as a glyph using the symbol
				// font that GetTextStyle sets.
				return ct == RenderField.ContentTypeEnum.Text || ct == RenderField.ContentTypeEnum.CheckBox;
			}
		}

		private bool IsRtfContent
		{
			get { return ContentType == RenderField.ContentTypeEnum.Rtf; }
		}

		private bool HasLineSlant
		{
			// When true, GetDrawingFlags and the Graphics overload of InternalDraw deal only with
			// the line.
			get { return RenderObject.GetLineSlant() != null; }
		}

		internal int Length
		{
			get { return _length; }
			set { _length = value; }
		}

		/// <summary>
		/// Gets the index after the last character of the fragment: with a length of -1, the
		/// length of the text (or of the plain text of rich text) of the field.
		/// </summary>
		internal int LastCharIndex
		{
			get
			{
				// With an explicit length the end is first plus length; for example, 10 and 25
				// give 35. With -1 the end is the full text length, for example 80, whatever the
				// first index is. Content that is neither text nor rich text gives 0.
				if (_length != c_DefLength)
					return _firstCharIndex + _length;
				if (IsRtfContent)
					return RenderObject.GetRenderedRtfPlainLength(this);
				if (IsTextContent)
					return RenderObject.GetRenderedTextLength(this);
				return 0;
			}
		}

		internal bool IsNewParagraph
		{
			get { return GetFlag(c_flgIsNewParagraph); }
			set { SetFlag(c_flgIsNewParagraph, value); }
		}

		internal bool IsLinesVertical
		{
			get { return GetFlag(c_flgIsLinesVertical); }
			set
			{
				SetFlag(c_flgIsLinesVertical, value);
				// Any assignment, including one through IRenderTextFragment, also marks the value
				// as calculated, so EnsureIsLinesVerticalResolved will not overwrite it later.
				SetFlag(c_flgIsLinesVerticalCalculated, true);
			}
		}
		#endregion

		#region Text building
		private void EnsureIsLinesVerticalResolved()
		{
			// Computed only once; afterwards the stored flag is used.
			if (GetFlag(c_flgIsLinesVerticalCalculated))
				return;
			float textAngle = C1TextBase.GetRealTextAngle(RenderObject.Style.GetTextAngle(this), false);
			double textAngleRad = textAngle * Math.PI / 180;
			// Lines count as vertical when the cosine of the angle is at least the sine. For
			// example, 30° gives 0.87 ≥ 0.5, so true; 60° gives 0.5 < 0.87, so false; at 45° the
			// two are equal, so true.
			IsLinesVertical = Math.Abs(Math.Cos(textAngleRad)) >= Math.Abs(Math.Sin(textAngleRad));
		}

		/// <summary>
		/// Gets the style the text is drawn with: the field style, or for a check box a copy of it
		/// with the symbol font of the check glyphs.
		/// </summary>
		private Style GetTextStyle()
		{
			if (ContentType != RenderField.ContentTypeEnum.CheckBox)
				return RenderObject.Style;
			// The font name is set on this new inline style, filled from the field style, rather
			// than on RenderObject.Style.
			Style style = C1.FenleVel.Style.CreateInlineStyle(RenderObject);
			style.AssignNonInheritedFrom(RenderObject.Style);
			style.FontName = RenderField.s_WingDingsFontName;
			return style;
		}

		/// <summary>
		/// Builds the text layout of the part of the field text this fragment shows, aligned as
		/// the field says (by the data type of the value for general alignment).
		/// </summary>
		internal C1TextBase BuildC1Text(bool drawing)
		{
			C1TextBase c1Text;
			// The document chooses between GDI+ and GDI text; GetDrawingFlags makes the same
			// choice when it asks for text fragment bounds.
			if (Document.UseGdiPlusTextRendering)
				c1Text = new C1GdiPlusText();
			else
				c1Text = new C1Text();
			Style style = GetTextStyle();
			c1Text.Style = style;
			c1Text.Context = this;
			c1Text.VerticalText = false;
			AlignHorzEnum horzAlign;
			AlignVertEnum vertAlign;
			RenderObject.GetRenderedTextAlignment(this, out horzAlign, out vertAlign);
			c1Text.HorzAlign = horzAlign;
			c1Text.VertAlign = vertAlign;
			c1Text.LinesDirection = IsLinesVertical ? C1TextBase.LinesDirectionEnum.LinesVert : C1TextBase.LinesDirectionEnum.LinesHorz;
			// A fragment starts a paragraph if the field has no first fragment yet, if it is that
			// first fragment, or if its flag was set.
			c1Text.IsNewParagraph = RenderObject.FirstFragment == null || ReferenceEquals(RenderObject.FirstFragment, this) || IsNewParagraph;
			c1Text.TextIndent = _leftIndent;
			// Forcing justification of the last line applies only when the fragment was given an
			// explicit length rather than running to the end of the text.
			c1Text.ForceJustifyOfLastLine = _length != c_DefLength;
			if (RenderObject.HasTabPositions && _tabPositions != null)
			{
				// The loop stops at the shorter of the two lists, so unmatched entries on either
				// side are ignored; alignment and fill character come from the field's own stops.
				for (int i = 0; i < RenderObject.TabPositions.Count && i < _tabPositions.Length; ++i)
				{
					c1Text.TabPositions.Add(new C1TextBase.TabPosition(_tabPositions[i],
						RenderObject.TabPositions[i].Alignment, RenderObject.TabPositions[i].FillChar));
				}
			}

			string text = RenderObject.GetRenderedText(this);
			// Clamping keeps Substring in range. For example, with text of length 12 and first 20,
			// first becomes 12 and the fragment text is empty; with first 5 and length 10, Min(10,
			// 7) takes characters 5 to 11.
			int first = Math.Min(_firstCharIndex, text.Length);
			text = _length == c_DefLength ? text.Substring(first) : text.Substring(first, Math.Min(_length, text.Length - first));
			c1Text.AddText(Document, text, style, null, int.MinValue, RenderObject.Hyperlink, drawing);
			return c1Text;
		}

		/// <summary>
		/// Loads the rich text of the field into a new rich text control.
		/// </summary>
		internal C1RichText CreateC1RichText()
		{
			return RenderObject.GetRenderedC1RichText(this);
		}
		#endregion

		#region Layout overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override SplitParams CreateSplitParams()
		{
			// Split state is kept in the field-specific parameter class.
			return new FieldSplitParams();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoWidth(double height, ref double width)
		{
			// Rich text and other content have no width rule here and use the base width.
			if (IsTextContent)
				width = TextUtils.GetContentAutoWidth(this, height);
			else if (ContentType == RenderField.ContentTypeEnum.Image)
				width = ImageUtils.GetContentAutoWidth(this, RenderObject.GetRenderedImage(), height);
			else
				base.GetContentAutoWidth(height, ref width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoHeight(double width, ref double height)
		{
			if (IsTextContent)
				height = TextUtils.GetContentAutoHeight(this, width);
			else if (IsRtfContent)
				height = RichTextUtils.GetContentAutoHeight(this, width);
			else if (ContentType == RenderField.ContentTypeEnum.Image)
				height = ImageUtils.GetContentAutoHeight(this, RenderObject.GetRenderedImage(), width);
			else
				base.GetContentAutoHeight(width, ref height);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoSize(ref double width, ref double height)
		{
			if (IsTextContent)
				TextUtils.GetContentAutoSize(this, ref width, ref height);
			else if (IsRtfContent)
			{
				// For rich text the width comes from the base first, and the height is then
				// measured at that width, so the order of these two steps matters.
				base.GetContentAutoWidth(height, ref width);
				height = RichTextUtils.GetContentAutoHeight(this, width);
			}
			else if (ContentType == RenderField.ContentTypeEnum.Image)
				ImageUtils.GetContentAutoSize(this, RenderObject.GetRenderedImage(), ref width, ref height);
			else
				base.GetContentAutoSize(ref width, ref height);
		}

		/// <summary>
		/// A field with children (a sub-report) sizes itself to them as an area does.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void CalcLength(RefDim dim)
		{
			// This always goes to AreaUtils; IAreaFragment.BaseCalcLength gives it access to the
			// base calculation.
			AreaUtils.CalcLength(this, dim);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			if (HasChildren)
				AreaUtils.ResolveChildrenLayout(this, width, height);
			else
				base.ResolveChildrenLayout(width, height);
			// This runs after the children are laid out, whichever path was taken.
			if (IsTextContent)
				TextUtils.CheckTextPropsResolved(this);
		}
		#endregion

		#region Splitting overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindVertSplitPosContent(SplitParams p)
		{
			// Text is split by content only when TextUtils allows it; rich text is split by
			// content unless the range is empty (length 0).
			if (IsTextContent && TextUtils.IsSplitVertByContent(this))
				return TextUtils.FindVertSplitPosContent(this, p);
			if (IsRtfContent && _length != 0)
				return RichTextUtils.FindVertSplitPosContent(this, p);
			return base.FindVertSplitPosContent(p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindHorzSplitPosContent(SplitParams p)
		{
			if (IsTextContent && TextUtils.IsSplitHorzByContent(this))
				return TextUtils.FindHorzSplitPosContent(this, p);
			return base.FindHorzSplitPosContent(p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void GetVertSplits(List<double> splits)
		{
			// The line split positions of rich text are added before the base adds its own.
			if (IsRtfContent)
				RichTextUtils.GetVertSplits(this, splits);
			base.GetVertSplits(splits);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void SplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			if (IsTextContent)
				TextUtils.SplitHorzContent(this, newFragment, p);
			else if (IsRtfContent)
				RichTextUtils.SplitHorzContent(this, newFragment, p);
			else
				base.SplitHorzContent(newFragment, p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void SplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			if (IsTextContent)
				TextUtils.SplitVertContent(this, newFragment, p);
			else if (IsRtfContent)
				RichTextUtils.SplitVertContent(this, newFragment, p);
			else
				base.SplitVertContent(newFragment, p);
		}
		#endregion

		#region Drawing overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// A slant line asks only for the hyperlink, so no content-related flags are set.
			if (HasLineSlant)
				return DrawingFlagsEnum.BeginHyperlink;
			switch (ContentType)
			{
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					// Text fragment bounds are requested only when text is drawn with GDI.
					return DrawingFlagsEnum.BeginHyperlink | (Document.UseGdiPlusTextRendering ? 0 : DrawingFlagsEnum.UseRenderTextFragmentBounds);
				case RenderField.ContentTypeEnum.Rtf:
					// Rich text is drawn through the GDI device-context overload of InternalDraw.
					return DrawingFlagsEnum.UseGdiDrawing | DrawingFlagsEnum.BeginHyperlink;
				case RenderField.ContentTypeEnum.Image:
					// A field whose rendered image is null is reported as having empty content.
					return RenderObject.GetRenderedImage() == null
						? DrawingFlagsEnum.BeginHyperlink | DrawingFlagsEnum.ContentIsEmpty
						: DrawingFlagsEnum.BeginHyperlink;
				default:
					return DrawingFlagsEnum.BeginHyperlink | DrawingFlagsEnum.ContentIsEmpty;
			}
		}

		/// <summary>
		/// Draws the line slant of the field across the drawing rectangle: down from the top left
		/// corner, up from the bottom left corner, or (no slant) along the longer side.
		/// </summary>
		private void DrawLineSlant(Graphics graphics, Rectangle drawRect)
		{
			LineDef slant = RenderObject.GetLineSlant();
			// The slant's width must be an absolute length, because the cast fails otherwise; it
			// is converted to pixels at the graphics' horizontal DPI. A result of 0 pixels draws
			// nothing.
			int widthPx = Document.FromRU(Document.GetLengthAbsValue((LengthAbs)slant.Width.AsUnit, RenderObject.Style, this), graphics.DpiX, false);
			if (widthPx == 0)
				return;
			switch (RenderObject.LineSlant)
			{
				case C1.TalleRen.LineSlantEnum.Down:
					slant.DrawLine(graphics, widthPx, drawRect.Left, drawRect.Top, drawRect.Right, drawRect.Bottom);
					break;
				case C1.TalleRen.LineSlantEnum.Up:
					slant.DrawLine(graphics, widthPx, drawRect.Left, drawRect.Bottom, drawRect.Right, drawRect.Top);
					break;
				case C1.TalleRen.LineSlantEnum.NoSlant:
					// With no slant, the line runs along the top edge when the rectangle is wider
					// than it is tall; otherwise, including a square, it runs down the left edge.
					if (drawRect.Width > drawRect.Height)
						slant.DrawLine(graphics, widthPx, drawRect.Left, drawRect.Top, drawRect.Right, drawRect.Top);
					else
						slant.DrawLine(graphics, widthPx, drawRect.Left, drawRect.Top, drawRect.Left, drawRect.Bottom);
					break;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalDraw(Graphics graphics, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
		{
			// The line replaces all content on this path, so the method returns before the content
			// switch.
			if (HasLineSlant)
			{
				DrawLineSlant(graphics, drawRect);
				return;
			}
			switch (ContentType)
			{
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					// BuildC1Text reads IsLinesVertical, so the orientation has to be resolved
					// before the text is drawn.
					EnsureIsLinesVerticalResolved();
					TextUtils.Draw(this, graphics, clipRect, drawRect);
					break;
				case RenderField.ContentTypeEnum.Image:
					// The EmfOnly setting is passed only when there is a document.
					ImageUtils.Draw(this, RenderObject.GetRenderedImage(), graphics, clipRect, drawRect,
						Document != null && Document.EmfType == System.Drawing.Imaging.EmfType.EmfOnly);
					break;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalDraw(GraphicsUtils.GdiDc dc, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
		{
			// This overload handles rich text, for which GetDrawingFlags requests GDI drawing, as
			// well as text and check boxes.
			switch (ContentType)
			{
				case RenderField.ContentTypeEnum.Rtf:
					RichTextUtils.Draw(this, dc, clipRect, drawRect);
					break;
				case RenderField.ContentTypeEnum.Text:
				case RenderField.ContentTypeEnum.CheckBox:
					EnsureIsLinesVerticalResolved();
					TextUtils.Draw(this, dc, clipRect, drawRect);
					break;
			}
		}
		#endregion

		#region Public overrides and properties
		/// <summary>
		/// Copies the character range and text layout settings of another field fragment.
		/// </summary>
		public override void AssignFrom(RenderFragment source)
		{
			base.AssignFrom(source);
			RenderFieldFragment src = source as RenderFieldFragment;
			if (src != null)
			{
				_firstCharIndex = src._firstCharIndex;
				_length = src._length;
				// The tab array is cloned so the two fragments do not share it, and an empty array
				// is stored as null.
				_tabPositions = src._tabPositions == null || src._tabPositions.Length == 0 ? null : (double[])src._tabPositions.Clone();
				_leftIndent = src._leftIndent;
			}
		}

		/// <summary>
		/// Gets the <see cref="RenderField"/> of the fragment.
		/// </summary>
		public new RenderField RenderObject
		{
			// The cast assumes the fragment was created for a RenderField.
			get { return (RenderField)base.RenderObject; }
		}
		#endregion

		#region IRenderTextFragment
		bool IRenderTextFragment.VerticalText
		{
			// Always false; orientation is expressed through IsLinesVertical instead.
			get { return false; }
		}

		int IRenderTextFragment.FirstCharIndex
		{
			get { return _firstCharIndex; }
			set { _firstCharIndex = value; }
		}

		int IRenderTextFragment.Length
		{
			get { return _length; }
			set { _length = value; }
		}

		bool IRenderTextFragment.IsLinesVertical
		{
			get { return IsLinesVertical; }
			set { IsLinesVertical = value; }
		}

		bool IRenderTextFragment.IsNewParagraph
		{
			get { return IsNewParagraph; }
			set { IsNewParagraph = value; }
		}

		double IRenderTextFragment.LeftIndent
		{
			get { return _leftIndent; }
			set { _leftIndent = value; }
		}

		double[] IRenderTextFragment.TabPositions
		{
			get { return _tabPositions; }
			set { _tabPositions = value; }
		}

		C1TextBase IRenderTextFragment.BuildC1Text(bool drawing)
		{
			return BuildC1Text(drawing);
		}

		void IRenderTextFragment.BaseSplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			// These members run RenderFragment's split directly, so a caller holding the interface
			// does not re-enter this class's SplitHorzContent override.
			base.SplitHorzContent(newFragment, p);
		}

		void IRenderTextFragment.BaseSplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			base.SplitVertContent(newFragment, p);
		}
		#endregion

		#region IAreaFragment
		void IAreaFragment.BaseCalcLength(RefDim dim)
		{
			base.CalcLength(dim);
		}

		void IAreaFragment.BaseResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			base.ResolveChildrenLayout(width, height);
		}
		#endregion

		#region IRichRenderTextFragment
		int IRichRenderTextFragment.FirstCharIndex
		{
			get { return _firstCharIndex; }
			set { _firstCharIndex = value; }
		}

		int IRichRenderTextFragment.Length
		{
			get { return _length; }
			set { _length = value; }
		}

		C1RichText IRichRenderTextFragment.CreateC1RichText()
		{
			return CreateC1RichText();
		}

		void IRichRenderTextFragment.BaseSplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			base.SplitHorzContent(newFragment, p);
		}

		void IRichRenderTextFragment.BaseSplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			base.SplitVertContent(newFragment, p);
		}
		#endregion
	}
}
