/*
 * Exposes report fields to scripts and keeps every place a field lives in step with each edit.
 * Field wraps a RenderField. Each setter writes the change to that field, to its mirror in another
 * page layout's header (AdditionalField), and to the attached RenderFieldFragment when one is set.
 * FieldCollection lists the fields from the report's shared FieldList, either all of them or only
 * those whose section type matches the owning section. FontHolder edits a Style's font the same
 * way, copying each change to a second style when one is given.
 */
#region ** Using clauses

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using System.ComponentModel;
using System.Collections;
using System.Resources;
using System.Windows.Markup;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Media.Animation;
using AnchorEnum = C1.TalleRen.AnchorEnum;

#endregion

namespace C1.FenleVel.Scripting.TalleRenScript.Wrappers {
	/// <summary>
	/// Script-facing wrapper around one RenderField. The RenderField is the design-time source of
	/// truth. The fragment, when attached, is the live rendered instance, so changes made while
	/// rendering show on the current output.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	internal class Field {
		/// <summary>
		/// The design-time field that every getter reads from. Setters always write here first.
		/// </summary>
		private RenderField _renderField;
		private Section _section;
		private TalleRen _subReport;
		/// <summary>
		/// Rendered instance of the field. It is null until assigned through RenderFragment, and
		/// setters only touch it when it is non-null.
		/// </summary>
		private RenderFieldFragment _renderFragment;
		/// <summary>
		/// Cached holder for fields without a mirror. Font builds a new holder instead when a
		/// page-header mirror exists.
		/// </summary>
		private FontHolder _fontHolder;

		internal Field(RenderField renderField, Section section, TalleRen subReport) {
			_renderField = renderField;
			_section = section;
			_subReport = subReport;
			// The font holder is created without an additional style; the page-header copy's
			// style is attached when Font is read.
			_fontHolder = new FontHolder(_renderField.Style, null);
		}
		private void GetPictureProps(Style style, out C1.TalleRen.PictureAlignEnum pa, out C1.TalleRen.PictureScaleEnum ps) {
			C1.FenleVel.Import.TalleRenImporter.PicturePropsFromImageAlign(out pa, out ps, style, 12, 13, 14, 15, 16, 17, 18);
		}

		internal RenderField RenderField { get { return _renderField; } }
		/// <summary>
		/// Finds the same field in a second page header, so edits to a page-header field also reach
		/// that header. It returns null unless the parent is a RenderSection of type PageHeader.
		/// The match is the child at the same IndexInOwner, so both headers must keep their
		/// children in the same order. The casts throw InvalidCastException if the layout change is
		/// not a LayoutChangeNoBreak.
		/// </summary>
		internal RenderField AdditionalField {
			get {
				RenderSection rs = _renderField.Parent as RenderSection;
				if (rs == null)
					return null;
				if (!(rs.Type == SectionTypeEnum.PageHeader))
					return null;
				// With no copies, the target header is reached through this section's own
				// LayoutChangeAfter. Otherwise it is reached through the first copy's
				// LayoutChangeAfter.
				if (rs.Copies == null || rs.Copies.Count < 1) {
					rs = (RenderSection)((LayoutChangeNoBreak)rs.LayoutChangeAfter).PageLayout.PageHeader;
				} else {
					rs = (RenderSection)((LayoutChangeNoBreak)((RenderSection)rs.Copies[0]).LayoutChangeAfter).PageLayout.PageHeader;
				}
				return (RenderField)rs.Children[_renderField.IndexInOwner];
			}
		}
		internal RenderFieldFragment RenderFragment {
			get { return _renderFragment; }
			set { _renderFragment = value; }
		}
		internal TalleRen SubReport { get { return _subReport; } }

		/// <summary>
		/// Name, Tag, HideDuplicates, Format, CanGrow, CanShrink, KeepTogether and Anchor are
		/// mirrored to AdditionalField but are never pushed to the rendered fragment.
		/// </summary>
		public string Name { get { return _renderField.Name; } set { _renderField.Name = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Name = value; } }
		public bool Visible {
			get { return _renderField.Visibility == VisibilityEnum.Visible; }
			set {
				// The field itself uses Hidden, but the rendered fragment uses Collapse when hidden.
				_renderField.Visibility = value ?
					VisibilityEnum.Visible : VisibilityEnum.Hidden;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Visibility = _renderField.Visibility;
				// The fragment is collapsed rather than hidden, unlike the design field and its
				// mirror.
				if (_renderFragment != null)
					_renderFragment.RenderObject.Visibility = value ?
						VisibilityEnum.Visible : VisibilityEnum.Collapse;
			}
		}
		public object Tag { get { return _renderField.UserData; } set { _renderField.UserData = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.UserData = value; } }
		/// <summary>
		/// Goes through the report's Fields collection, whose IndexOf searches the whole report
		/// list. The result is therefore a report-wide position, not a position within this field's
		/// section.
		/// </summary>
		public int Index { get { return this.Report.Fields.IndexOf(this); } }
		/// <summary>
		/// Gives Undefined when no section was supplied. FieldCollection filters section fields by
		/// this value.
		/// </summary>
		public SectionTypeEnum Section { get { return _section == null ? SectionTypeEnum.Undefined : _section.Type; } }
		/// <summary>
		/// Report and ParentReport return the same object. Both dereference _section, so they throw
		/// when the field was built with a null section.
		/// </summary>
		public TalleRen Report { get { return _section.ParentReport; } }
		public TalleRen ParentReport { get { return _section.ParentReport; } }
		public Section ParentSection { get { return _section; } }
		public string Text {
			get { return _renderField.Text; }
			set {
				_renderField.Text = value;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Text = value;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Text = value;
			}
		}
		public bool Calculated {
			get { return _renderField.Calculated; }
			set {
				_renderField.Calculated = value;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Calculated = value;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Calculated = value;
			}
		}
		/// <summary>
		/// Counts active Value reads, so a read that starts while another is still evaluating can
		/// be detected.
		/// </summary>
		private int _recursiveCount;
		public object Value {
			get {
				// A nonzero count means a read is already in progress on this field. Before
				// evaluating again, the field's current text is stored as its calculated value and
				// the counter is reset.
				if (_recursiveCount != 0) {
					if (_renderFragment != null)
						_renderFragment.RenderObject.SetCalculatedValue(4, _renderFragment.RenderObject.Text, false);
					else
						_renderField.SetCalculatedValue(4, _renderField.Text, false);
					_recursiveCount = 0;
				}
				// Increment before evaluation and decrement in finally, so the count is restored
				// even if GetRenderedValue throws.
				_recursiveCount++;
				try {
					// Reads from the fragment when one is attached, otherwise evaluates the design
					// field against itself.
					if (_renderFragment != null)
						return _renderFragment.RenderObject.GetRenderedValue(_renderFragment);
					return _renderField.GetRenderedValue(_renderField);
				} finally {
					_recursiveCount--;
				}
			}
			// null becomes an empty string. Any other value is stored by its ToString. The mirror
			// and fragment copy the resulting text rather than reformatting the value.
			set {
				_renderField.Text = value == null ? string.Empty : value.ToString();
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Text = _renderField.Text;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Text = _renderField.Text;
			}
		}
		public bool HideDuplicates {
			get { return _renderField.HideDuplicates; }
			set {
				_renderField.HideDuplicates = value;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.HideDuplicates = value;
			}
		}
		/// <summary>
		/// The getter returns the raw number of X whatever unit it holds. The setter always stores
		/// twips, so a value of 1440 becomes 1440 twips.
		/// </summary>
		public double Left {
			get { return _renderField.X.Value; }
			set {
				_renderField.X = new Unit(value, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.X = _renderField.X;
				// Only the X coordinate of the fragment's bounds changes. The value is passed
				// as-is, with no unit conversion.
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(value, _renderFragment.Bounds.Y, _renderFragment.Bounds.Width, _renderFragment.Bounds.Height);
			}
		}
		public double Top {
			get { return _renderField.Y.Value; }
			set {
				_renderField.Y = new Unit(value, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Y = _renderField.Y;
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(_renderFragment.Bounds.X, value, _renderFragment.Bounds.Width, _renderFragment.Bounds.Height);
			}
		}
		public double Width {
			get { return _renderField.Width.Value; }
			set {
				_renderField.Width = new Unit(value, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Width = _renderField.Width;
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(_renderFragment.Bounds.X, _renderFragment.Bounds.Y, value, _renderFragment.Bounds.Height);
			}
		}
		public double Height {
			get { return _renderField.Height.Value; }
			set {
				_renderField.Height = new Unit(value, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Height = _renderField.Height;
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(_renderFragment.Bounds.X, _renderFragment.Bounds.Y, _renderFragment.Bounds.Width, value);
			}
		}
		/// <summary>
		/// The getter derives the break mode from the pair of layout changes before and after the
		/// field.
		/// </summary>
		public C1.TalleRen.ForcePageBreakEnum ForcePageBreak {
			get { return C1.FenleVel.Import.TalleRenImporter.LayoutChangeToForcePageBreak(_renderField.LayoutChangeBefore, _renderField.LayoutChangeAfter); }
			set {
				// When a fragment is attached, the assignment is ignored completely. The design
				// field is not changed either.
				if (_renderFragment == null) {
					LayoutChangeBase lcBefore, lcAfter;
					C1.FenleVel.Import.TalleRenImporter.ForcePageBreakToLayoutChange(value, out lcBefore, out lcAfter);
					_renderField.LayoutChangeBefore = lcBefore;
					_renderField.LayoutChangeAfter = lcAfter;
					RenderField rf2 = AdditionalField;
					if (rf2 != null) {
						// The mirror gets its own clones, so the two fields never share
						// layout-change instances.
						rf2.LayoutChangeBefore = lcBefore.Clone();
						rf2.LayoutChangeAfter = lcAfter.Clone();
					}
				}
			}
		}
		public bool CanGrow {
			get { return _renderField.CanGrow; }
			set { _renderField.CanGrow = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.CanGrow = value; }
		}
		public bool CanShrink {
			get { return _renderField.CanShrink; }
			set { _renderField.CanShrink = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.CanShrink = value; }
		}
		public bool KeepTogether {
			get { return C1.FenleVel.Import.TalleRenImporter.GetRenderFieldKeepTogether(_renderField); }
			set {
				C1.FenleVel.Import.TalleRenImporter.SetRenderFieldKeepTogether(_renderField, value);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					C1.FenleVel.Import.TalleRenImporter.SetRenderFieldKeepTogether(rf2, value);
			}
		}
		public AnchorEnum Anchor {
			get { return _renderField.Anchor; }
			set { _renderField.Anchor = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Anchor = value; }
		}
		public int ZOrder {
			get { return _renderField.ZOrder; }
			set {
				_renderField.ZOrder = value;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.ZOrder = value;
				if (_renderFragment != null)
					_renderFragment.RenderObject.ZOrder = value;
			}
		}
		public double RenderTop { get { return _renderFragment == null ? 0 : _renderFragment.Bounds.Top; } }
		public double RenderHeight { get { return _renderFragment == null ? 0 : _renderFragment.Bounds.Height; } }
		/// <summary>
		/// Built from the numeric parts of X, Y, Width and Height, narrowed to float.
		/// </summary>
		public System.Drawing.RectangleF Bounds {
			get {
				return new System.Drawing.RectangleF((float)this._renderField.X.Value, (float)this._renderField.Y.Value, (float)this._renderField.Width.Value, (float)this._renderField.Height.Value);
			}
			set {
				_renderField.X = new Unit(value.X, UnitTypeEnum.Twip);
				_renderField.Y = new Unit(value.Y, UnitTypeEnum.Twip);
				_renderField.Width = new Unit(value.Width, UnitTypeEnum.Twip);
				_renderField.Height = new Unit(value.Height, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null) {
					rf2.X = _renderField.X;
					rf2.Y = _renderField.Y;
					rf2.Width = _renderField.Width;
					rf2.Height = _renderField.Height;
				}
				// The fragment takes all four sides at once through an explicit RectangleF to
				// RectangleD conversion.
				if (_renderFragment != null)
					_renderFragment.Bounds = (RectangleD)value;
			}
		}
		/// <summary>
		/// Like Bounds, but touches only Width and Height. The fragment keeps its current X and Y.
		/// </summary>
		public System.Drawing.SizeF Size {
			get {
				return new System.Drawing.SizeF((float)this._renderField.Width.Value, (float)this._renderField.Height.Value);
			}
			set {
				_renderField.Width = new Unit(value.Width, UnitTypeEnum.Twip);
				_renderField.Height = new Unit(value.Height, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null) {
					rf2.Width = _renderField.Width;
					rf2.Height = _renderField.Height;
				}
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(_renderFragment.Bounds.X, _renderFragment.Bounds.Y, value.Width, value.Height);
			}
		}
		/// <summary>
		/// Touches only X and Y. The fragment keeps its current Width and Height.
		/// </summary>
		public System.Drawing.PointF Location {
			get {
				return new System.Drawing.PointF((float)this._renderField.X.Value, (float)this._renderField.Y.Value);
			}
			set {
				_renderField.X = new Unit(value.X, UnitTypeEnum.Twip);
				_renderField.Y = new Unit(value.Y, UnitTypeEnum.Twip);
				RenderField rf2 = AdditionalField;
				if (rf2 != null) {
					rf2.X = _renderField.X;
					rf2.Y = _renderField.Y;
				}
				if (_renderFragment != null)
					_renderFragment.Bounds = new RectangleD(value.X, value.Y, _renderFragment.Bounds.Width, _renderFragment.Bounds.Height);
			}
		}
		/// <summary>
		/// The getter resolves the colour with a null context. The setter writes the style's
		/// BackColor directly, and also writes it on the mirror and fragment styles.
		/// </summary>
		public System.Windows.Media.Color BackColor { get { return this._renderField.Style.GetBackColor(null); } set { _renderField.Style.BackColor = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Style.BackColor = value; if (_renderFragment != null) _renderFragment.RenderObject.Style.BackColor = value; } }
		public FontHolder Font {
			// With a mirror, each read returns a new holder bound to both styles, so font edits
			// reach both headers. Without one, the cached holder is returned. Note that the
			// fragment's style is never updated through Font.
			get { RenderField rf2 = AdditionalField; return rf2 == null ? _fontHolder : new FontHolder(_renderField.Style, rf2.Style); }
		}
		public System.Windows.Media.Color ForeColor { get { return this._renderField.Style.GetTextColor(null); } set { _renderField.Style.TextColor = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Style.TextColor = value; if (_renderFragment != null) _renderFragment.RenderObject.Style.TextColor = value; } }
		public string Format { get { return _renderField.Format; } set { _renderField.Format = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Format = value; } }
		/// <summary>
		/// Alignment is converted to and from render-field settings by TalleRenUtils, on the field,
		/// its mirror and the fragment.
		/// </summary>
		public C1.TalleRen.FieldAlignEnum Align {
			get { return C1.TalleRen.TalleRenUtils.FieldAlignFromRenderField(this._renderField); }
			set {
				C1.TalleRen.TalleRenUtils.FieldAlignToRenderField(this._renderField, value);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					C1.TalleRen.TalleRenUtils.FieldAlignToRenderField(rf2, value);
				if (_renderFragment != null)
					C1.TalleRen.TalleRenUtils.FieldAlignToRenderField(_renderFragment.RenderObject, value);
			}
		}
		public bool WordWrap {
			get { return _renderField.Style.WordWrap; }
			set {
				_renderField.Style.WordWrap = value;
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					rf2.Style.WordWrap = value;
				if (_renderFragment != null)
					_renderFragment.RenderObject.Style.WordWrap = value;
			}
		}
		/// <summary>
		/// The text direction is stored as a text angle on each style. The getter converts the
		/// angle back to a direction.
		/// </summary>
		public C1.TalleRen.TextDirectionEnum TextDirection {
			get { return C1.FenleVel.Import.TalleRenImporter.TextDirectionFromTextAngle(_renderField); }
			set {
				C1.FenleVel.Import.TalleRenImporter.TextDirectionToTextAngle(_renderField.Style, value);
				RenderField rf2 = AdditionalField;
				if (rf2 != null)
					C1.FenleVel.Import.TalleRenImporter.TextDirectionToTextAngle(rf2.Style, value);
				if (_renderFragment != null)
					C1.FenleVel.Import.TalleRenImporter.TextDirectionToTextAngle(_renderFragment.RenderObject.Style, value);
			}
		}
		/// <summary>
		/// Each margin getter reads the resolved padding of the style. Each setter writes through
		/// MarginToRenderField with a side code, and also rebuilds the fragment's Padding with only
		/// that side replaced.
		/// </summary>
		public double MarginLeft { get { return _renderField.Style.GetPaddingLeft(null).Value; } set { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderField, 8, value); RenderField rf2 = AdditionalField; if (rf2 != null) C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(rf2, 8, value); if (_renderFragment != null) { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderFragment.RenderObject, 8, value); _renderFragment.Padding = new OffsetsD(value, _renderFragment.Padding.Top, _renderFragment.Padding.Right, _renderFragment.Padding.Bottom); } } }
		public double MarginTop { get { return _renderField.Style.GetPaddingTop(null).Value; } set { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderField, 9, value); RenderField rf2 = AdditionalField; if (rf2 != null) C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(rf2, 9, value); if (_renderFragment != null) { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderFragment.RenderObject, 9, value); _renderFragment.Padding = new OffsetsD(_renderFragment.Padding.Left, value, _renderFragment.Padding.Right, _renderFragment.Padding.Bottom); } } }
		public double MarginRight { get { return _renderField.Style.GetPaddingRight(null).Value; } set { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderField, 10, value); RenderField rf2 = AdditionalField; if (rf2 != null) C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(rf2, 10, value); if (_renderFragment != null) { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderFragment.RenderObject, 10, value); _renderFragment.Padding = new OffsetsD(_renderFragment.Padding.Left, _renderFragment.Padding.Top, value, _renderFragment.Padding.Bottom); } } }
		public double MarginBottom { get { return _renderField.Style.GetPaddingBottom(null).Value; } set { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderField, 11, value); RenderField rf2 = AdditionalField; if (rf2 != null) C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(rf2, 11, value); if (_renderFragment != null) { C1.FenleVel.Import.TalleRenImporter.MarginToRenderField(_renderFragment.RenderObject, 11, value); _renderFragment.Padding = new OffsetsD(_renderFragment.Padding.Left, _renderFragment.Padding.Top, _renderFragment.Padding.Right, value); } } }
		public C1.TalleRen.BorderStyleEnum BorderStyle { get { return _renderField.BorderStyle; } set { _renderField.BorderStyle = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.BorderStyle = value; if (_renderFragment != null) _renderFragment.RenderObject.BorderStyle = value; } }
		public System.Windows.Media.Color BorderColor { get { return _renderField.BorderColor; } set { _renderField.BorderColor = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.BorderColor = value; if (_renderFragment != null) _renderFragment.RenderObject.BorderColor = value; } }
		public double LineWidth { get { return this._renderField.LineWidth; } set { _renderField.LineWidth = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.LineWidth = value; if (_renderFragment != null) _renderFragment.RenderObject.LineWidth = value; } }
		public C1.TalleRen.LineSlantEnum LineSlant { get { return this._renderField.LineSlantWrapper; } set { _renderField.LineSlantWrapper = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.LineSlantWrapper = value; if (_renderFragment != null) _renderFragment.RenderObject.LineSlantWrapper = value; } }
		public object Picture { get { return this._renderField.Picture; } set { _renderField.Picture = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.Picture = value; if (_renderFragment != null) _renderFragment.RenderObject.Picture = value; } }
		/// <summary>
		/// Alignment and scale are stored together. Each setter reads both, leaves the other one
		/// unchanged, and writes only when the requested value differs from the current one.
		/// </summary>
		public C1.TalleRen.PictureAlignEnum PictureAlign {
			get {
				C1.TalleRen.PictureAlignEnum pa;
				C1.TalleRen.PictureScaleEnum ps;
				C1.FenleVel.Import.TalleRenImporter.GetPictureProps(_renderField, out pa, out ps);
				return pa;
			}
			set {
				C1.TalleRen.PictureAlignEnum pa;
				C1.TalleRen.PictureScaleEnum ps;
				C1.FenleVel.Import.TalleRenImporter.GetPictureProps(_renderField, out pa, out ps);
				if (pa != value) {
					C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(value, ps, _renderField);
					RenderField rf2 = AdditionalField;
					if (rf2 != null)
						C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(value, ps, rf2);
					if (_renderFragment != null)
						C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(value, ps, _renderFragment.RenderObject);
				}
			}
		}
		public C1.TalleRen.PictureScaleEnum PictureScale {
			get {
				C1.TalleRen.PictureAlignEnum pa;
				C1.TalleRen.PictureScaleEnum ps;
				C1.FenleVel.Import.TalleRenImporter.GetPictureProps(_renderField, out pa, out ps);
				return ps;
			}
			set {
				C1.TalleRen.PictureAlignEnum pa;
				C1.TalleRen.PictureScaleEnum ps;
				C1.FenleVel.Import.TalleRenImporter.GetPictureProps(_renderField, out pa, out ps);
				if (ps != value) {
					C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(pa, value, _renderField);
					RenderField rf2 = AdditionalField;
					if (rf2 != null)
						C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(pa, value, rf2);
					if (_renderFragment != null)
						C1.TalleRen.TalleRenUtils.PicturePropsToImageAlign(pa, value, _renderFragment.RenderObject);
				}
			}
		}
		public C1.TalleRen.CheckBoxEnum CheckBox { get { return this._renderField.CheckBox; } set { _renderField.CheckBox = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.CheckBox = value; if (_renderFragment != null) _renderFragment.RenderObject.CheckBox = value; } }
		public bool RTF { get { return this._renderField.RTF; } set { _renderField.RTF = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.RTF = value; if (_renderFragment != null) _renderFragment.RenderObject.RTF = value; } }
		public C1.TalleRen.BarCodeEnum BarCode { get { return this._renderField.BarCodeType; } set { _renderField.BarCodeType = value; RenderField rf2 = AdditionalField; if (rf2 != null) rf2.BarCodeType = value; if (_renderFragment != null) _renderFragment.RenderObject.BarCodeType = value; } }
		/// <summary>
		/// Only file-type link targets are reported. A missing hyperlink, or a target of another
		/// kind, reads as an empty string.
		/// </summary>
		public string LinkTarget {
			get {
				if (this._renderField.Hyperlink == null)
					return string.Empty;
				C1LinkTargetFile ltf = this._renderField.Hyperlink.LinkTarget as C1LinkTargetFile;
				if (ltf == null)
					return string.Empty;
				return ltf.FileName;
			}
			set {
				// null or empty removes the hyperlink from all three objects.
				if (value == null || value.Length <= 0) {
					this._renderField.Hyperlink = null;
					RenderField rf2 = AdditionalField;
					if (rf2 != null)
						rf2.Hyperlink = null;
					if (_renderFragment != null)
						_renderFragment.RenderObject.Hyperlink = null;
				} else {
					// An existing hyperlink keeps its object and only has its target replaced. A
					// missing one is created with the new file target.
					if (this._renderField.Hyperlink == null) {
						this._renderField.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(value));
					} else {
						this._renderField.Hyperlink.LinkTarget = new C1LinkTargetFile(value);
					}
					RenderField rf2 = AdditionalField;
					if (rf2 != null) {
						if (rf2.Hyperlink == null) {
							rf2.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(value));
						} else {
							rf2.Hyperlink.LinkTarget = new C1LinkTargetFile(value);
						}
					}
					if (_renderFragment != null) {
						if (_renderFragment.RenderObject.Hyperlink == null) {
							_renderFragment.RenderObject.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(value));
						} else {
							_renderFragment.RenderObject.Hyperlink.LinkTarget = new C1LinkTargetFile(value);
						}
					}
				}
			}
		}
		public TalleRen Subreport {
			get { return _subReport; }
		}
	}
	/// <summary>
	/// Read-only ICollection view over the report's single FieldList. A view built with a section
	/// shows only fields whose section type equals that section's type. Its indices are positions
	/// among those matches.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	internal class FieldCollection : System.Collections.ICollection {
		private TalleRen _ownerReport;
		/// <summary>
		/// Null for the report-wide view. In that case indices and Count pass straight through to
		/// the underlying list.
		/// </summary>
		private Section _ownerSection;

		internal FieldCollection(TalleRen report) {
			_ownerReport = report;
			_ownerSection = null;
		}
		internal FieldCollection(Section section) {
			_ownerReport = section.ParentReport;
			_ownerSection = section;
		}

		#region Internal Interface

		/// <summary>
		/// Every view reads the report's live list, so adds through any view show up in all of
		/// them.
		/// </summary>
		private System.Collections.Generic.List<Field> Fields { get { return _ownerReport.FieldList; } }

		private int GetIndex(int index) {
			return GetIndex(index, true);
		}
		/// <summary>
		/// Converts a position within the section to an index in the report list. For example, with
		/// sections [Detail, Header, Detail] and a Detail view, index 1 maps to 2.
		/// </summary>
		private int GetIndex(int index, bool throwOnError) {
			if (_ownerSection == null)
				return index;
			int cnt = 0;
			for (int i = 0; i < Fields.Count; i++) {
				if (Fields[i].Section == _ownerSection.Type) {
					if (cnt == index)
						return i; //internal index
					cnt++;
				}
			}
			// An index past the last match either throws or returns -1, depending on throwOnError.
			if (throwOnError)
				throw new System.IndexOutOfRangeException(string.Format(C1.FenleVel.Strings.FieldCollection.Errors.InvalidFieldIndex, index));
			return -1;
		}
		private int GetIndex(string name) {
			return GetIndex(name, true);
		}
		/// <summary>
		/// Returns the first match in list order. In the report-wide view every field is a
		/// candidate.
		/// </summary>
		private int GetIndex(string name, bool throwOnError) {
			for (int i = 0; i < Fields.Count; i++) {
				Field c = Fields[i];
				if (_ownerSection == null || c.Section == _ownerSection.Type) {
					// Names are compared case-insensitively under the current culture, so "Total"
					// and "TOTAL" match.
					if (string.Compare(c.Name, name, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
						return i; //internal index
				}
			}
			if (throwOnError)
				throw new System.IndexOutOfRangeException(string.Format(C1.FenleVel.Strings.FieldCollection.Errors.FieldNotFound, name));
			return -1;
		}

		/// <summary>
		/// Appends to the shared list whatever the view's section. The field's own section decides
		/// which views include it.
		/// </summary>
		internal void Add(Field item) {
			Fields.Add(item);
		}

		/// <summary>
		/// Searches the full list, even for a section view, so the result is the report-wide index
		/// or -1 when the field is absent.
		/// </summary>
		internal int IndexOf(Field item) {
			return _ownerReport.FieldList.IndexOf(item);
		}

		#endregion

		#region Supported Public Interface

		/// <summary>
		/// Current number of fields in the collection
		/// </summary>
		public int Count {
			// The report-wide view returns the list count. A section view counts the matching
			// fields in one pass.
			get {
				if (_ownerSection == null)
					return Fields.Count;
				int cnt = 0;
				for (int i = 0; i < Fields.Count; i++) {
					if (Fields[i].Section == _ownerSection.Type)
						cnt++;
				}
				return cnt;
			}
		}
		public Field this[int index] {
			get {
				return Fields[GetIndex(index)];
			}
		}
		/// <summary>
		/// Name lookup through GetIndex(string), which throws when no field has that name.
		/// </summary>
		public Field this[string index] {
			get {
				return Fields[GetIndex(index)];
			}
		}

		/// <summary>
		/// A section view copies a snapshot of its matches built with this[i]. Each this[i] rescans
		/// the list from the start.
		/// </summary>
		void System.Collections.ICollection.CopyTo(Array array, int index) {
			if (_ownerSection != null) {
				System.Collections.Generic.List<Field> fields = new System.Collections.Generic.List<Field>();
				for (int i = 0; i < this.Count; i++)
					fields.Add(this[i]);
				((System.Collections.ICollection)fields).CopyTo(array, index);
			} else
				((System.Collections.ICollection)Fields).CopyTo(array, index);
		}
		/// <summary>
		/// The explicit ICollection.Count returns the same value as the public Count, matching
		/// what CopyTo and enumeration produce.
		/// </summary>
		int System.Collections.ICollection.Count {
			get { return this.Count; }
		}
		/// <summary>
		/// Synchronization members delegate to the shared list, even for section views.
		/// </summary>
		bool System.Collections.ICollection.IsSynchronized {
			get { return ((System.Collections.ICollection)Fields).IsSynchronized; }
		}
		object System.Collections.ICollection.SyncRoot {
			get { return ((System.Collections.ICollection)Fields).SyncRoot; }
		}
		/// <summary>
		/// A section view enumerates a snapshot taken now, so later changes to the list do not
		/// affect an enumeration already running. The report-wide view enumerates the live list.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			if (_ownerSection != null) {
				System.Collections.Generic.List<Field> fields = new System.Collections.Generic.List<Field>();
				for (int i = 0; i < this.Count; i++)
					fields.Add(this[i]);
				return fields.GetEnumerator();
			} else
				return Fields.GetEnumerator();
		}
		#endregion
	}
	/// <summary>
	/// Script-facing font editor over one Style, with an optional second style that receives the
	/// same font after each change. Reads go through a disposable FontRef resolved with a null
	/// script context.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	internal class FontHolder {
		internal FontHolder(Style style, Style additionalStyle) {
			_style = style;
			_additionalStyle = additionalStyle;
		}

		/// <summary>
		/// True when any bit of fs is set in the resolved font's style.
		/// </summary>
		private bool GetFontStyle(System.Drawing.FontStyle fs) {
			using (Style.FontRef fr = this._style.GetFont((IScriptContext)null)) {
				return ((fr.Font.Style & fs) != 0);
			}
		}

		/// <summary>
		/// Builds a new font from the resolved one with the flag added or removed. For example,
		/// Bold on a Regular font gives Bold, and turning Bold off again gives Regular.
		/// </summary>
		private void SetFontStyle(System.Drawing.FontStyle fs, bool on) {
			using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) {
				if (on)
					_style.Font = new System.Drawing.Font(fr.Font, fr.Font.Style | fs);
				else
					_style.Font = new System.Drawing.Font(fr.Font, fr.Font.Style & ~fs);
				// Copied after assignment, so the second style gets the same Font object as the
				// primary style.
				if (this._additionalStyle != null)
					this._additionalStyle.Font = this._style.Font;
			}
		}

		/// <summary>
		/// Lets a FontHolder be assigned wherever a System.Drawing.Font is expected. It yields the
		/// style's Font property.
		/// </summary>
		public static implicit operator System.Drawing.Font(FontHolder fontHolder) {
			return fontHolder.Font;
		}

		/// <summary>
		/// Reads and writes the style's Font property directly. The other members go through the
		/// resolved FontRef.
		/// </summary>
		public System.Drawing.Font Font {
			get { return _style.Font; }
			set {
				this._style.Font = value;
				if (_additionalStyle != null)
					this._additionalStyle.Font = value;
			}
		}
		public string Name {
			get { using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) { return fr.Font.Name; } }
			set {
				// FixFPU is called before constructing the new font, in both the Name and Size
				// setters.
				C1.Util.Win.Win32.FixFPU();
				using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) {
					// Only the family changes. Size and style flags come from the resolved font.
					_style.Font = new System.Drawing.Font(value, fr.Font.Size, fr.Font.Style);
					if (this._additionalStyle != null)
						this._additionalStyle.Font = this._style.Font;
				}
			}
		}
		public float Size {
			get { using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) { return fr.Font.Size; } }
			set {
				C1.Util.Win.Win32.FixFPU();
				using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) {
					// Only the size changes. Family and style flags come from the resolved font.
					_style.Font = new System.Drawing.Font(fr.Font.Name, value, fr.Font.Style);
					if (this._additionalStyle != null)
						this._additionalStyle.Font = this._style.Font;
				}
			}
		}
		[DefaultValue(false)]
		public bool Bold { get { return this.GetFontStyle(System.Drawing.FontStyle.Bold); } set { this.SetFontStyle(System.Drawing.FontStyle.Bold, value); } }
		[DefaultValue(false)]
		public bool Italic { get { return this.GetFontStyle(System.Drawing.FontStyle.Italic); } set { this.SetFontStyle(System.Drawing.FontStyle.Italic, value); } }
		[DefaultValue(false)]
		public bool Underline { get { return this.GetFontStyle(System.Drawing.FontStyle.Underline); } set { this.SetFontStyle(System.Drawing.FontStyle.Underline, value); } }
		[DefaultValue(false)]
		public bool Strikethrough { get { return this.GetFontStyle(System.Drawing.FontStyle.Strikeout); } set { this.SetFontStyle(System.Drawing.FontStyle.Strikeout, value); } }
		/// <summary>
		/// Formats as name, size and style, for example "Arial, 10pt, Bold". It returns "null" when
		/// no style was given.
		/// </summary>
		public override string ToString() {
			if (_style == null)
				return "null";
			using (Style.FontRef fr = _style.GetFont((IScriptContext)null)) {
				return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}pt, {2}", fr.Font.Name, fr.Font.Size, fr.Font.Style);
			}
		}

		private Style _style;
		private Style _additionalStyle;
	}
}
