using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using C1.FenleVel.Serialization;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
	/// <summary>
	/// Represents a part of the <see cref="RenderTextBase"/> object (returned by
	/// the <see cref="RenderObject.Fragments"/> property of the <b>RenderObject</b>).
	/// </summary>
	public abstract class RenderTextFragmentBase : RenderFragment, IRenderTextFragment
	{
		#region internal: constants & fields

		/// <summary>
		/// Bit values for the inherited flag storage; they must not collide with flags used by base
		/// classes.
		/// </summary>
		internal const int c_flgIsNewParagraph = 64;
		internal const int c_flgIsLinesVertical = 128; // text lines are vertical
		/// <summary>
		/// Set together with the value, so a stored false can be told apart from one not yet
		/// computed.
		/// </summary>
		internal const int c_flgIsLinesVerticalCalculated = 256; // whether it's true that text lines are vertical

		internal const int c_DefFirstCharIndex = 0;
		/// <summary>
		/// A length of -1 means the fragment runs to the end of the object's text.
		/// </summary>
		internal const int c_DefLength = -1;
		internal const double c_DefLeftIdent = 0; // see also LayoutRectangle.c_LeftZero

		[XmlAttribute("FirstCharIndex")]
		[DefaultValue(0)]
		private int _firstCharIndex;

		[XmlAttribute("Length")]
		[DefaultValue(-1)]
		private int _length = c_DefLength;

		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		[XmlElement("TabPositions")]
		private double[] _tabPositions;
		[DefaultValue(0.0)]
		[XmlAttribute("LeftIndent")]
		private double _leftIndent = c_DefLeftIdent;

		#endregion internal: constants & fields

		#region internal: constructor
		internal RenderTextFragmentBase() : base()
		{
		}

		internal RenderTextFragmentBase(RenderObject ro) : base(ro)
		{
		}
		#endregion internal: constructor

		#region internal: internal properties

		internal int FirstCharIndex
		{
			get { return _firstCharIndex; }
			set { _firstCharIndex = value; }
		}
		internal int Length
		{
			get { return _length; }
			set { _length = value; }
		}
		internal int LastCharIndex
		{
			get
			{
				if (_length == c_DefLength)
					return RenderObject.TextLength;
				else
					return  _firstCharIndex + _length;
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
				SetFlag(c_flgIsLinesVerticalCalculated, true);
			}
		}
		internal bool IsLinesVerticalCalculated
		{
			get { return GetFlag(c_flgIsLinesVerticalCalculated); }
			set { SetFlag(c_flgIsLinesVerticalCalculated, value); }
		}
		#endregion internal: internal properties

		#region protected: virtual functions overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override SplitParams CreateSplitParams()
		{
			return new TextSplitParams();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoHeight(double width, ref double height)
		{
			height = TextUtils.GetContentAutoHeight(this, width);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoWidth(double height, ref double width)
		{
			width = TextUtils.GetContentAutoWidth(this, height);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal override void GetContentAutoSize(ref double width, ref double height)
		{
			TextUtils.GetContentAutoSize(this, ref width, ref height);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void ResolveChildrenLayout(LengthBase width, LengthBase height)
		{
			base.ResolveChildrenLayout(width, height);
			TextUtils.CheckTextPropsResolved(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override DrawingFlagsEnum GetDrawingFlags(bool renderInputControls)
		{
			// When GDI+ text rendering is off, fragment bounds are used for drawing.
			DrawingFlagsEnum res = (DrawingFlagsEnum)(Document.UseGdiPlusTextRendering ? 0 : DrawingFlagsEnum.UseRenderTextFragmentBounds);
			if (!RenderObject.HasText)
				res |= DrawingFlagsEnum.ContentIsEmpty;
			return res;
		}

		private void EnsureIsLinesVerticalResolved()
		{
			if (IsLinesVerticalCalculated)
				return;

			float textAngle = C1TextBase.GetRealTextAngle(RenderObject.Style.GetTextAngle(this), RenderObject.IsVerticalText());
			double textAngleRad = textAngle * Math.PI / 180;
			// Lines count as vertical when the angle is closer to the horizontal axis than the
			// vertical one, e.g. 0° or 180° gives |cos| = 1 ≥ |sin| = 0. This must be known before
			// drawing because BuildC1Text reads it.
			IsLinesVertical = (Math.Abs(Math.Cos(textAngleRad)) >= Math.Abs(Math.Sin(textAngleRad)));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalDraw(GraphicsUtils.GdiDc dc, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
		{
			EnsureIsLinesVerticalResolved();
			TextUtils.Draw(this, dc, clipRect, drawRect);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalDraw(Graphics graphics, Rectangle clipRect, Rectangle drawRect, bool renderInputControls, bool renderChildren)
		{
			EnsureIsLinesVerticalResolved();
			TextUtils.Draw(this, graphics, clipRect, drawRect);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindVertSplitPosContent(SplitParams p)
		{
			if (TextUtils.IsSplitVertByContent(this))
				return TextUtils.FindVertSplitPosContent(this, p);
			return base.FindVertSplitPosContent(p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override bool FindHorzSplitPosContent(SplitParams p)
		{
			if (TextUtils.IsSplitHorzByContent(this))
				return TextUtils.FindHorzSplitPosContent(this, p);
			return base.FindHorzSplitPosContent(p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void SplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			TextUtils.SplitHorzContent(this, newFragment, p);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void SplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			TextUtils.SplitVertContent(this, newFragment, p);
		}
		#endregion protected: virtual functions overrides

		#region internal:
		internal abstract void InternalBuildC1Text(C1TextBase c1Text, bool drawing);

		internal C1TextBase BuildC1Text(bool drawing)
		{
			C1TextBase c1Text;
            if (Document.UseGdiPlusTextRendering)
                c1Text = new C1GdiPlusText();
            else
				c1Text = new C1Text();
			c1Text.Style = RenderObject.Style;
			c1Text.Context = this;

			c1Text.VerticalText = RenderObject.IsVerticalText();
			c1Text.HorzAlign = RenderObject.Style.GetTextAlignHorz(this);
			c1Text.VertAlign = RenderObject.Style.GetTextAlignVert(this);
			c1Text.LinesDirection = IsLinesVertical ? C1TextBase.LinesDirectionEnum.LinesVert : C1TextBase.LinesDirectionEnum.LinesHorz;
			// The first fragment of the object always starts a paragraph; later fragments do so
			// only when flagged.
			c1Text.IsNewParagraph = RenderObject.FirstFragment == null || object.ReferenceEquals(RenderObject.FirstFragment, this) || IsNewParagraph;
			c1Text.TextIndent = _leftIndent;
			// A fragment with an explicit length was cut by a split, so its last line is justified
			// like an inner line.
			c1Text.ForceJustifyOfLastLine = (_length != RenderTextFragmentBase.c_DefLength);

			if (RenderObject.HasTabPositions)
			{
				for (int i = 0; i < RenderObject.TabPositions.Count; ++i)
				{
					// Assumes _tabPositions holds at least as many entries as the object's tab
					// positions, indexed in step.
					c1Text.TabPositions.Add(new C1TextBase.TabPosition(_tabPositions[i],
						RenderObject.TabPositions[i].Alignment, RenderObject.TabPositions[i].FillChar));
				}
			}

			InternalBuildC1Text(c1Text, drawing);

			return c1Text;
		}

		internal C1TextBase PrepareForGetCharMethods()
		{
			C1TextBase c1Text = BuildC1Text(false);
			c1Text.Measure(Document, DrawInnerWidth, DrawInnerHeight, false, false);
			return c1Text;
		}

		internal Region GetCharRangeRegion(C1TextBase c1Text, int startCharIndex, int length)
		{
			Region region = c1Text.GetCharsRegion(startCharIndex, length);
			if (region == null)
				return null;
			// Character regions are measured in the inner text box; they are shifted to fragment
			// coordinates and clipped to the inner area.
			region.Translate((float)DrawInner.Left, (float)DrawInner.Top);
			region.Intersect(new RectangleF(0, 0, (float)InnerWidth, (float)InnerHeight));
			return region;
		}

		internal void AddHyperlinkInfo(C1HyperlinkInfoCollection hyperlinks, Dictionary<RenderFragment, C1TextBase> c1Texts, C1Hyperlink hyperlink, int hyperlinkFirstCharIndex, int hyperlinkLength)
		{
			// Skip when the hyperlink's range does not overlap this fragment's characters.
			if (hyperlinkFirstCharIndex >= LastCharIndex || hyperlinkFirstCharIndex + hyperlinkLength <= _firstCharIndex)
				return;

			C1HyperlinkInfo info = new C1HyperlinkInfo(hyperlink);
			// A hyperlink can span several fragments on different pages; an area is collected for
			// each overlapping fragment.
			foreach (RenderTextFragmentBase fr in RenderObject.Fragments)
			{
				int frEndIndex = fr.LastCharIndex;
				if (hyperlinkFirstCharIndex < frEndIndex && hyperlinkFirstCharIndex + hyperlinkLength > fr.FirstCharIndex)
				{
					// Range is converted to fragment-relative indexes, e.g. hyperlink 5..15 over a
					// fragment starting at 10 ending at 20 gives start 0, end 5.
					int start = Math.Max(0, hyperlinkFirstCharIndex - fr.FirstCharIndex);
					int end = Math.Min(hyperlinkFirstCharIndex + hyperlinkLength - fr.FirstCharIndex, frEndIndex - fr.FirstCharIndex);
					C1TextBase c1Text;
					// Measured texts are cached per fragment in the caller's dictionary so each
					// fragment is measured once across hyperlinks.
					if (!c1Texts.TryGetValue(fr, out c1Text))
					{
						c1Text = fr.PrepareForGetCharMethods();
						c1Texts.Add(fr, c1Text);
					}
					Region region = fr.GetCharRangeRegion(c1Text, start, end - start);
					if (region != null)
					{
						C1HyperlinkInfo.Area area = new C1HyperlinkInfo.Area(fr.PageArea.Page.Index, region);
						RenderFragment curFr = fr;
						// The region is translated through every ancestor's bounds and inner
						// offsets, ending in page coordinates. This uses the ancestry of the
						// fragment the region belongs to.
						do
						{
							area.Region.Translate((float)(curFr.Bounds.Left + curFr.InnerLeft), (float)(curFr.Bounds.Top + curFr.InnerTop));
							curFr = curFr.Parent;
						}
						while (curFr != null);
						info.Areas.Add(area);
					}
				}
			}
			if (info.Areas.Count > 0)
			{
				hyperlinks.Add(info);
			}
		}

		internal C1HyperlinkInfo CheckHyperlink(PointD pt, C1Hyperlink hyperlink, int hyperlinkFirstCharIndex, int hyperlinkLength, ref C1TextBase c1Text)
		{
			if (hyperlinkFirstCharIndex >= LastCharIndex || _firstCharIndex >= hyperlinkFirstCharIndex + hyperlinkLength)
				return null; // no chars

			// The measured text is cached through the ref parameter so repeated point tests on the
			// same fragment reuse it.
			if (c1Text == null)
				c1Text = this.PrepareForGetCharMethods();
			int start = Math.Max(hyperlinkFirstCharIndex, _firstCharIndex) - _firstCharIndex;
			int end = Math.Min(hyperlinkFirstCharIndex + hyperlinkLength, LastCharIndex) - _firstCharIndex;
			// Only a hit inside this fragment's part of the link builds the full info over all
			// fragments.
			using (Region region = c1Text.GetCharsRegion(start, end - start))
			{
				if (region != null && region.IsVisible(pt.ToPointF()))
				{
					C1HyperlinkInfo hyperlinkInfo = new C1HyperlinkInfo(hyperlink);
					foreach (RenderTextFragmentBase fr in this.RenderObject.Fragments)
					{
						if (hyperlinkFirstCharIndex < fr.LastCharIndex && fr.FirstCharIndex < hyperlinkFirstCharIndex + hyperlinkLength)
						{
							start = Math.Max(hyperlinkFirstCharIndex, fr.FirstCharIndex) - fr.FirstCharIndex;
							end = Math.Min(hyperlinkFirstCharIndex + hyperlinkLength, fr.LastCharIndex) - fr.FirstCharIndex;
							Region frRegion = fr.GetCharRangeRegion(start, end - start);
							if (frRegion != null)
							{
								hyperlinkInfo.Areas.Add(new C1HyperlinkInfo.Area(fr.PageArea.Page.Index, frRegion));
							}
						}
					}
					return hyperlinkInfo;
				}
			}
			return null;
		}
		#endregion

		#region public: methods

		/// <summary>
		/// Gets the bounding rectangle of the specified character, with coordinates relative to the top of this area.
		/// </summary>
		/// <param name="charIndex">Index of the character determine bounds.</param>
		/// <returns>The <see cref="C1.FenleVel.RectangleD"/> object representing the bounding
		/// rectangle of the character relative to top of this area.</returns>
		public RectangleD GetCharRect(int charIndex)
		{
			using (C1TextBase c1Text = PrepareForGetCharMethods())
			{
				int foundIndex;
				RectangleD res = c1Text.GetCharRect(charIndex, out foundIndex);
				OffsetsD doi = DrawInner;
				res.Offset(doi.Left, DrawInner.Top);
				return res;
			}
		}

		/// <summary>
		/// Gets the points of the specified character, with coordinates relative to the top of this area.
		/// </summary>
		/// <param name="charIndex">Index of the character determine points.</param>
		/// <returns>The array of the <see cref="C1.FenleVel.PointD"/> objects representing the points
		/// of the character relative to top of this area.</returns>
		/// <remarks>
		/// Each character (laid out in a text string) is represented as a rectangular cell.
		/// The method returns points of top left of the cell if the text lines are horizontal
		/// (see <see cref="C1TextBase.IsVerticalText(DrawingContext)"/> method of the <b>RenderText</b> class),
		/// and returns cell points of top right otherwise.
		/// If the character is placed on several lines (because of line breaking or tabstops),
		/// the methods returns cell points for all character instances. The four points are returned for each
		/// of them and the element of the array for the first character is returned first, then elements of the
		/// array for the second character and so on.
		/// </remarks>
		public PointD[] GetCharPoints(int charIndex)
		{
			using (C1TextBase c1Text = PrepareForGetCharMethods())
			{
				int foundIndex;
				PointD[] points = c1Text.GetCharPoints(charIndex, out foundIndex);
				if (points == null)
					return null;
				for (int i = 0; i < points.Length; ++i)
					points[i].Offset(DrawInner.Left, DrawInner.Top);
				return points;
			}
		}

		/// <summary>
		/// Gets the bounding rectangles of the specified range of characters.
		/// </summary>
		/// <param name="startCharIndex">Index of the character to start the range.</param>
		/// <param name="length">Number of characters in the range to return bounds.</param>
		/// <returns>The array of the <see cref="C1.FenleVel.RectangleD"/> objects representing the
		/// bounding rectangles of the character range relative to top of this area.</returns>
		public RectangleD[] GetCharRangeRects(int startCharIndex, int length)
		{
			using (C1TextBase c1Text = PrepareForGetCharMethods())
			{
				RectangleD[] rects = c1Text.GetCharRangeRects(startCharIndex, length);
				if (rects == null)
					return null;
				for (int i = 0; i < rects.Length; ++i)
					rects[i].Offset(DrawInner.Left, DrawInner.Top);
				return rects;
			}
		}

		/// <summary>
		/// Gets the bounding region of the specified range of characters.
		/// </summary>
		/// <param name="startCharIndex">Index of the character to start the range.</param>
		/// <param name="length">Number of characters in the range to return bounds.</param>
		/// <returns>The <see cref="System.Drawing.Region"/> object representing the bounding region
		/// of the character range relative to top of this area.
		/// <b>NOTE</b>: you must call the <see cref="System.Drawing.Region.Dispose"/> method
		/// from the returned <b>Region</b> object when you no longer need it.</returns>
		public Region GetCharRangeRegion(int startCharIndex, int length)
		{
			using (C1TextBase c1Text = PrepareForGetCharMethods())
			{
				return GetCharRangeRegion(c1Text, startCharIndex, length);
			}
		}
		#endregion public: methods

		#region public: virtual methods overrides
		public override void AssignFrom(RenderFragment source)
		{
			base.AssignFrom(source);

			RenderTextFragmentBase src = source as RenderTextFragmentBase;
			if (src != null)
			{
				_firstCharIndex = src._firstCharIndex;
				_length = src._length;
				// An empty tab array is stored as null; otherwise a copy is taken so fragments do
				// not share it.
				if (src._tabPositions == null || src._tabPositions.Length == 0)
					_tabPositions = null;
				else
					_tabPositions = (double[])src._tabPositions.Clone();
				_leftIndent = src._leftIndent;
			}
		}

		public override void GetAnchorRect(C1Anchor anchor, ref RectangleD anchorRect, ref bool anchorVisible)
		{
			C1AnchorText textAnchor = anchor as C1AnchorText;
			if (textAnchor != null)
			{
				anchorVisible = (textAnchor.Position >= _firstCharIndex && textAnchor.Position < LastCharIndex);
				if (anchorVisible)
				{
					// Walks back from the anchor character to the nearest character that has
					// laid-out points, e.g. a trailing space with no cell.
					for (int curCharIndex = textAnchor.Position - _firstCharIndex; curCharIndex >= 0; --curCharIndex)
					{
						PointD[] pts = GetCharPoints(curCharIndex);
						if (pts != null && pts.Length > 0)
						{
							anchorRect = new RectangleD(pts[0].X, pts[0].Y, 1, 1);
							return;
						}
					}
					// If no character has points, the anchor falls back to the fragment's top-left
					// corner.
					anchorVisible = true; // special for RenderText: if 0 anchor is on the same page as the RenderText, and
					// the RenderText is the last on the page
					anchorRect = new RectangleD(Bounds.Left, Bounds.Top, 1, 1);
				}
			}
			else
				base.GetAnchorRect(anchor, ref anchorRect, ref anchorVisible);
		}

		public override void GetHyperlinks(C1HyperlinkInfoCollection hyperlinks)
		{
			if (HasChildren)
			{
				foreach (RenderFragment child in Children)
					child.GetHyperlinks(hyperlinks);
			}
		}
		#endregion public: virtual methods overrides

		#region public: properties

		/// <summary>
		/// Gets the <see cref="RenderTextBase"/> object.
		/// </summary>
		public RenderTextBase RenderObject
		{
			get
			{
				return (RenderTextBase)base.RenderObject;
			}
		}

		#endregion public: properties

		#region IRenderTextFragment Members

		bool IRenderTextFragment.VerticalText
		{
			get { return RenderObject.IsVerticalText(); }
		}

		void IRenderTextFragment.BaseSplitHorzContent(RenderFragment newFragment, SplitParams p)
		{
			base.SplitHorzContent(newFragment, p);
		}

		void IRenderTextFragment.BaseSplitVertContent(RenderFragment newFragment, SplitParams p)
		{
			base.SplitVertContent(newFragment, p);
		}

		C1TextBase IRenderTextFragment.BuildC1Text(bool drawing)
		{
			return BuildC1Text(drawing);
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
			get { return _tabPositions;	}
			set {	_tabPositions = value; }
		}

		#endregion
	}
}
