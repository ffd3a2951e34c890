using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Reflection;

using C1.FenleVel.Serialization;
using C1.FenleVel.Scripting;

namespace C1.FenleVel
{
	#region Interface implementation: Style
	/// <summary>
	/// Implementation of formatting style.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[C1ClassSerialization(true)]
	public class Style : IDictionaryItemLinkOwner
	{
	#region Constants

		/// <summary>
		/// Fallback face name, used both by the whole-font default and by the separate FontName
		/// default in s_PropDescs, so the two defaults agree.
		/// </summary>
		internal const string	c_DefFontName = "Arial";		//Default font name
		/// <summary>
		/// Fallback size shared by the default Font and the FontSize default; the two-argument
		/// System.Drawing.Font constructor used in the table takes it in points.
		/// </summary>
		internal const float	c_DefFontSize = 10.0f;			//Default font size

		/// <summary>
		/// Property ids index s_PropDescs and the bits of the two BitVector128 flag sets, so each
		/// id must equal the position of its descriptor in the table; adding a property means
		/// appending a constant and a descriptor at the same position.
		/// </summary>
		internal const int c_propSpacingLeft = 0;
		internal const int c_propSpacingTop = 1;
		internal const int c_propSpacingRight = 2;
		internal const int c_propSpacingBottom = 3;

		/// <summary>
		/// Border line ids are handed to BordersTemp together with the two radius ids near the end
		/// of the list, so a border group is not one contiguous block.
		/// </summary>
		internal const int c_propBorderLeft = 4;
		internal const int c_propBorderTop = 5;
		internal const int c_propBorderRight = 6;
		internal const int c_propBorderBottom = 7;

		internal const int c_propPaddingLeft = 8;
		internal const int c_propPaddingTop = 9;
		internal const int c_propPaddingRight = 10;
		internal const int c_propPaddingBottom = 11;

		/// <summary>
		/// Seven foreground image fill ids; the background block starting at 19 lists the same
		/// seven settings in the same order, so ImageAlignTemp serves both by receiving different
		/// ids.
		/// </summary>
		internal const int c_propImageAlignAlignHorz = 12;
		internal const int c_propImageAlignAlignVert = 13;
		internal const int c_propImageAlignStretchHorz = 14;
		internal const int c_propImageAlignStretchVert = 15;
		internal const int c_propImageAlignKeepAspectRatio = 16;
		internal const int c_propImageAlignTileHorz = 17;
		internal const int c_propImageAlignTileVert = 18;

		internal const int c_propBackgroundImageAlignAlignHorz = 19;
		internal const int c_propBackgroundImageAlignAlignVert = 20;
		internal const int c_propBackgroundImageAlignStretchHorz = 21;
		internal const int c_propBackgroundImageAlignStretchVert = 22;
		internal const int c_propBackgroundImageAlignKeepAspectRatio = 23;
		internal const int c_propBackgroundImageAlignTileHorz = 24;
		internal const int c_propBackgroundImageAlignTileVert = 25;

		internal const int c_propBackgroundImage = 26;

		internal const int c_propFont = 27;

		internal const int c_propBrush = 28;

		internal const int c_propTextColor = 29;
		
		internal const int c_propTextAngle = 30;

		internal const int c_propTextAlignHorz = 31;
		internal const int c_propTextAlignVert = 32;

		internal const int c_propLineSpacing = 33;
		internal const int c_propWordWrap = 34;

		internal const int c_propTextPosition = 35;

		internal const int c_propVisitedHyperlinkAttrs = 36;
		internal const int c_propHoverHyperlinkAttrs = 37;

		internal const int c_propTreatLastLineNotEndOfParagraph = 38;
		internal const int c_propEolIsEndOfParagraph = 39;

		internal const int c_propMeasureTrailingSpaces = 40;

		internal const int c_propGridLineLeft = 41;
		internal const int c_propGridLineTop = 42;
		internal const int c_propGridLineRight = 43;
		internal const int c_propGridLineBottom = 44;
		internal const int c_propGridLineVert = 45;
		internal const int c_propGridLineHorz = 46;

		internal const int c_propBackColor = 47;

		internal const int c_propMinOrphanLines = 48;

		internal const int c_propClientAreaOnly = 49;

		internal const int c_propShapeLine = 50;

		internal const int c_propShapeFillBrush = 51;
		internal const int c_propShapeFillColor = 52;

		internal const int c_propHyperlinkAttrs = 53;
		internal const int c_propActiveHyperlinkAttrs = 54;

		internal const int c_propFlowAlign = 55;
		internal const int c_propFlowAlignChildren = 56;

		internal const int c_propTextIndent = 57;

		/// <summary>
		/// Separate font attributes that live next to the whole Font at id 27: storing one of them
		/// also rebuilds a Font stored on the same style, and the Font setter deletes them again.
		/// </summary>
		internal const int c_propFontName = 58;
		internal const int c_propFontSize = 59;
		internal const int c_propFontBold = 60;
		internal const int c_propFontItalic = 61;
		internal const int c_propFontUnderline = 62;
		internal const int c_propFontStrikeout = 63;

		internal const int c_propCharSpacing = 64;
		internal const int c_propCharWidth = 65;

		/// <summary>
		/// Corner radii read by BordersTemp, IsBorderRound and the radius getters; both must be
		/// non-empty for corners to count as round.
		/// </summary>
		internal const int c_propBorderRadiusX = 66;
		internal const int c_propBorderRadiusY = 67;

		internal const int c_propHyphenationMode = 68;

		/// <summary>
		/// Shadow ids grouped for ShadowTemp; transparency and size together decide whether
		/// IsShadowVisible reports a visible shadow.
		/// </summary>
		internal const int c_propShadowTransparency = 69;
		internal const int c_propShadowSize = 70;
		internal const int c_propShadowDistance = 71;
		internal const int c_propShadowAngle = 72;
		internal const int c_propShadowColor = 73;

		/// <summary>
		/// Highest id in use, 73; it must stay below 128, the capacity of the flag bit vectors and
		/// the bound of the loops that scan them.
		/// </summary>
		internal const int c_propMaxAttrIndex = c_propShadowColor;

		/// <summary>
		/// Count of property ids, 74, which matches the number of descriptors in s_PropDescs.
		/// </summary>
		internal const int c_propMax = c_propMaxAttrIndex + 1;

		/// <summary>
		/// Describes one property id: the name used in the CalculatedValues, DataDependentValues
		/// and Exprs XML lists and in warnings, whether lookups follow the ambient chain, the value
		/// returned when nothing sets it, and the type that expression results are converted to.
		/// </summary>
		private struct PropDesc
		{
			public string	Name;			//Property name

			/// <summary>
			/// When true, GetPropValueNoDef consults AmbientParent and the owner's ambient sources;
			/// when false it consults Parent and the owner's non-ambient value.
			/// </summary>
			public bool		Ambient;		//Inherit from ambient parent
			
			/// <summary>
			/// Returned by GetPropValue when the whole chain yields null; several ids default to
			/// null here, and getters such as GetPaddingLeft then substitute an empty length
			/// themselves.
			/// </summary>
			public object	DefaultValue;	//Default value
			/// <summary>
			/// Decides which parser in ParseValue handles an expression result for this id.
			/// </summary>
			public Type		Type;			//Property type

			public PropDesc(string name, bool ambient, object defaultValue, Type type)
			{
				Name = name;
				Ambient = ambient;
				DefaultValue = defaultValue;
				Type = type;
			}
		}

		/// <summary>
		/// Indexed by property id, so the order must match the constants above exactly; nothing
		/// maps names to ids except position. The Font entry is one Font instance created with the
		/// table and returned to every style that falls back to the default.
		/// </summary>
		private static PropDesc[] s_PropDescs = 
		{
			new PropDesc("SpacingLeft", false, null, typeof(LengthAbs)),
			new PropDesc("SpacingTop", false, null, typeof(LengthAbs)),
			new PropDesc("SpacingRight", false, null, typeof(LengthAbs)),
			new PropDesc("SpacingBottom", false, null, typeof(LengthAbs)),
			new PropDesc("BorderLeft", false, null, typeof(LineDef)),
			new PropDesc("BorderTop", false, null, typeof(LineDef)),
			new PropDesc("BorderRight", false, null, typeof(LineDef)),
			new PropDesc("BorderBottom", false, null, typeof(LineDef)),
			new PropDesc("PaddingLeft", false, null, typeof(LengthAbs)),
			new PropDesc("PaddingTop", false, null, typeof(LengthAbs)),
			new PropDesc("PaddingRight", false, null, typeof(LengthAbs)),
			new PropDesc("PaddingBottom", false, null, typeof(LengthAbs)),
			new PropDesc("ImageAlign_AlignHorz", true, ImageAlignHorzEnum.Left, typeof(ImageAlignHorzEnum)),
			new PropDesc("ImageAlign_AlignVert", true, ImageAlignVertEnum.Top,typeof(ImageAlignVertEnum) ),
			new PropDesc("ImageAlign_StretchHorz", true, true, typeof(bool)),
			new PropDesc("ImageAlign_StretchVert", true, true, typeof(bool)),
			new PropDesc("ImageAlign_KeepAspectRatio", true, true, typeof(bool)),
			new PropDesc("ImageAlign_TileHorz", true, false, typeof(bool)),
			new PropDesc("ImageAlign_TileVert", true, false, typeof(bool)),

			new PropDesc("BackgroundImageAlign_AlignHorz", false, ImageAlignHorzEnum.Left, typeof(ImageAlignHorzEnum)),
			new PropDesc("BackgroundImageAlign_AlignVert", false, ImageAlignVertEnum.Top,typeof(ImageAlignVertEnum) ),
			new PropDesc("BackgroundImageAlign_StretchHorz", false, true, typeof(bool)),
			new PropDesc("BackgroundImageAlign_StretchVert", false, true, typeof(bool)),
			new PropDesc("BackgroundImageAlign_KeepAspectRatio", false, true, typeof(bool)),
			new PropDesc("BackgroundImageAlign_TileHorz", false, false, typeof(bool)),
			new PropDesc("BackgroundImageAlign_TileVert", false, false, typeof(bool)),

			new PropDesc("BackgroundImage", false, null, typeof(DictionaryImageLink)),

			new PropDesc("Font", true, new System.Drawing.Font(c_DefFontName, c_DefFontSize), typeof(System.Drawing.Font)),

			new PropDesc("Brush", false, null, typeof(System.Windows.Media.Brush)),

			new PropDesc("TextColor", true, Colors.Black, typeof(Color)),
			new PropDesc("TextAngle", true, 0f, typeof(float)),
			new PropDesc("TextAlignHorz", true, AlignHorzEnum.Left, typeof(AlignHorzEnum)),
			new PropDesc("TextAlignVert", true, AlignVertEnum.Top, typeof(AlignVertEnum)),
			new PropDesc("LineSpacing", true, 100.0f, typeof(float)),
			new PropDesc("WordWrap", true, true, typeof(bool)),

			new PropDesc("TextPosition", false, TextPositionEnum.Normal, typeof(TextPositionEnum)),

			new PropDesc("VisitedHyperlinkAttrs", true, C1HyperlinkTextAttrs.VisitedDefault, typeof(C1HyperlinkTextAttrs)),
			new PropDesc("HoverHyperlinkAttrs", true, C1HyperlinkTextAttrs.HoverDefault, typeof(C1HyperlinkTextAttrs)),

			new PropDesc("TreatLastLineNotEndOfParagraph", true, false, typeof(bool)),
			new PropDesc("EolIsEndOfParagraph", true, true, typeof(bool)),

			new PropDesc("MeasureTrailingSpaces", true, false, typeof(bool)),

			new PropDesc("GridLineLeft", false, null, typeof(LineDef)),
			new PropDesc("GridLineTop", false, null, typeof(LineDef)),
			new PropDesc("GridLineRight", false, null, typeof(LineDef)),
			new PropDesc("GridLineBottom", false, null, typeof(LineDef)),
			new PropDesc("GridLineVert", false, null, typeof(LineDef)),
			new PropDesc("GridLineHorz", false, null, typeof(LineDef)),

			new PropDesc("BackColor", false, Colors.Transparent, typeof(Color)),

			new PropDesc("MinOrphanLines", false, 0, typeof(int)),

			new PropDesc("ClientAreaOnly", false, false, typeof(bool)),

			new PropDesc("ShapeLine", false, LineDef.Default, typeof(LineDef)),

			new PropDesc("ShapeFillBrush", false, null, typeof(Brush)),
			new PropDesc("ShapeFillColor", false, Colors.Transparent, typeof(Color)),

			new PropDesc("HyperlinkAttrs", true, C1HyperlinkTextAttrs.NormalDefault, typeof(C1HyperlinkTextAttrs)),
			new PropDesc("ActiveHyperlinkAttrs", true, null, typeof(C1HyperlinkTextAttrs)),

			new PropDesc("FlowAlign", false, FlowAlignEnum.Default, typeof(FlowAlignEnum)),
			new PropDesc("FlowAlignChildren", false, FlowAlignEnum.Near, typeof(FlowAlignEnum)),

			new PropDesc("TextIndent", false, null, typeof(LengthBase)),

			new PropDesc("FontName", true, c_DefFontName, typeof(string)),
			new PropDesc("FontSize", true, c_DefFontSize, typeof(float)),
			new PropDesc("FontBold", true, false, typeof(bool)),
			new PropDesc("FontItalic", true, false, typeof(bool)),
			new PropDesc("FontUnderline", true, false, typeof(bool)),
			new PropDesc("FontStrikeout", true, false, typeof(bool)),

			new PropDesc("CharSpacing", true, LengthAbs.Predefined.Empty, typeof(LengthAbs)),
			new PropDesc("CharWidth", true, 100.0f, typeof(float)),
			new PropDesc("RadiusX", false, null, typeof(LengthBase)),
			new PropDesc("RadiusY", false, null, typeof(LengthBase)),

			new PropDesc("HyphenationMode", true, HyphenationModeEnum.None, typeof(HyphenationModeEnum)),

			new PropDesc("ShadowTransparency", true, 100.0f, typeof(float)),
			new PropDesc("ShadowSize", true, 100.0f, typeof(float)),
			new PropDesc("ShadowDistance", true, new LengthAbs(2.0, UnitTypeEnum.Mm), typeof(LengthAbs)),
			new PropDesc("ShadowAngle", true, 45.0f, typeof(float)),
			new PropDesc("ShadowColor", false, Colors.Black, typeof(Color)),
		};

	#endregion //Constants

	#region Internal type

		/// <summary>
		/// Pairs a font with whether the caller owns it, so code can wrap GetFont(context) in a
		/// using block: fonts that GetFont builds from separate attributes are disposed, while
		/// fonts read from style storage or the defaults are left alone because other styles still
		/// hold them.
		/// </summary>
		internal struct FontRef : IDisposable
		{
			System.Drawing.Font _font;
			bool _disposeFont;

			public FontRef(System.Drawing.Font font, bool disposeFont)
			{
				_font = font;
				_disposeFont = disposeFont;
			}

			public void Dispose()
			{
				// Only a font marked as owned is disposed; the field is then cleared.
				if (_disposeFont && _font != null)
				{
					_font.Dispose();
					_font = null;
				}
			}

			/// <summary>
			/// Lets a FontRef stand wherever a System.Drawing.Font is expected; the conversion does
			/// not hand over ownership, so the FontRef itself still has to be disposed.
			/// </summary>
			public static implicit operator System.Drawing.Font (FontRef value)
			{
				return value._font;
			}

			public System.Drawing.Font Font
			{
				get { return _font; }
			}
		}

	#endregion

	#region Fields

		/// <summary>
		/// Element this style belongs to; asked second in every lookup and the source of embedded
		/// fonts and of the dictionary. When null, lookups skip every owner step.
		/// </summary>
		IStyleOwner _owner = null;						//Parent object

		/// <summary>
		/// Created on first access to Children; once it exists, even empty, HasChildren is true and
		/// ClearCalculatedValues and ResolveStyleProperties walk it.
		/// </summary>
		StyleCollection _children = null;				//Child styles (copy get modifiers)
		Style _ambientParent = null;				//Parent with ambient properties.
		Style _parent = null;						//Parent style (copy set modifiers)
		
		/// <summary>
		/// Counts how many styles name this one as Parent or AmbientParent; both setters adjust it,
		/// so a style that is both parents of another counts twice.
		/// </summary>
		int _childCount = 0;						//Count of outer objects that refers to this style on parent field

		/// <summary>
		/// Bit i marks that the value stored for id i came from an evaluated expression;
		/// ClearCalculatedValues deletes such values, and InternalGetPropValue skips evaluating the
		/// expression of an id whose bit is set.
		/// </summary>
		BitVector128 _calculatedValues;
		/// <summary>
		/// Bit i marks a calculated value whose expression depended on data; ClearCalculatedValues
		/// keeps these unless told to clear data-dependent values as well.
		/// </summary>
		BitVector128 _dataDependentValues;

		// Style properties
		private PropsHashtable<object> _values;

		// Style scripting caches
		private PropsHashtable<string> _exprs;

	#endregion

	#region Temp objects

		/// <summary>
		/// Base of the group views returned by Padding, Borders and the similar getters; a view
		/// stores only the style and the ids of its members, so every read and write goes straight
		/// to the style's tables and a view taken earlier sees later changes.
		/// </summary>
		private class StyleTempObject
		{
			protected Style m_Style;

			public StyleTempObject(Style style)
			{
				m_Style = style;
			}
		}

		/// <summary>
		/// Four-sided length view used for both padding and spacing; which one depends on the ids
		/// passed to the constructor.
		/// </summary>
		private class OffsetsTemp : StyleTempObject, IOffsets
		{
			private int _left;
			private int _top;
			private int _right;
			private int _bottom;

			public OffsetsTemp(Style style, int left, int top, int right, int bottom)
				: base(style)
			{
				_left = left;
				_top = top;
				_right = right;
				_bottom = bottom;
			}

			#region IOffsets Members

			/// <summary>
			/// Rejects lengths whose unit is not absolute before anything is written, so offsets
			/// stored through this view are always absolute.
			/// </summary>
			private void CheckWidth(Unit width)
			{
				if (!width.IsAbs)
					throw new Exception(string.Format(Strings.Style.Errors.OffsetNotAbs, width));
			}

			public Unit Left
			{
				// Reads through GetPropValue without a script context, so expressions are not
				// evaluated here; the result is this style's value, an inherited one, or the null
				// default, which the Unit constructor receives as it is.
				get { return new Unit((LengthBase)m_Style.GetPropValue(_left, null)); }
				set 
				{ 
					CheckWidth(value);
					m_Style.SetPropValue(_left, value.AsUnit); 
				}
			}

			public Unit Top
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_top, null)); }
				set 
				{ 
					CheckWidth(value);
					m_Style.SetPropValue(_top, value.AsUnit); 
				}
			}

			public Unit Right
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_right, null)); }
				set 
				{ 
					CheckWidth(value);
					m_Style.SetPropValue(_right, value.AsUnit); 
				}
			}

			public Unit Bottom
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_bottom, null)); }
				set 
				{ 
					CheckWidth(value);
					m_Style.SetPropValue(_bottom, value.AsUnit); 
				}
			}

			/// <summary>
			/// Write-only shortcut that validates once and stores the same unit under all four ids;
			/// expressions already set on the sides are kept.
			/// </summary>
			public Unit All 
			{
				set 
				{
					CheckWidth(value);
					m_Style.SetPropValue(_left, value.AsUnit); 
					m_Style.SetPropValue(_top, value.AsUnit); 
					m_Style.SetPropValue(_right, value.AsUnit); 
					m_Style.SetPropValue(_bottom, value.AsUnit); 
				}
			}

			/// <summary>
			/// Expressions live in a separate table; when a script context is given and no value is
			/// stored, the expression is used before any inherited value.
			/// </summary>
			public string LeftExpr
			{
				get { return m_Style.GetPropExpr(_left); }
				set { m_Style.SetPropExpr(_left, value); }
			}

			public string TopExpr
			{
				get { return m_Style.GetPropExpr(_top); }
				set { m_Style.SetPropExpr(_top, value); }
			}

			public string RightExpr
			{
				get { return m_Style.GetPropExpr(_right); }
				set { m_Style.SetPropExpr(_right, value); }
			}

			public string BottomExpr
			{
				get { return m_Style.GetPropExpr(_bottom); }
				set { m_Style.SetPropExpr(_bottom, value); }
			}

			#endregion
		}

		/// <summary>
		/// View over the four border line ids plus the two corner radius ids.
		/// </summary>
		private class BordersTemp : StyleTempObject, IBorders
		{
			private int _left;
			private int _top;
			private int _right;
			private int _bottom;
			private int _radiusX;
			private int _radiusY;

			public BordersTemp(Style style, int left, int top, int right, int bottom, int radiusX, int radiusY)
				: base(style)
			{
				_left = left;
				_top = top;
				_right = right;
				_bottom = bottom;
				_radiusX = radiusX;
				_radiusY = radiusY;
			}

		#region IBorders Members

			/// <summary>
			/// Applies only to the radius setters; the line setters accept any LineDef, and null
			/// deletes the side's stored value through SetPropValue.
			/// </summary>
			private void CheckWidth(Unit width)
			{
				if (!width.IsAbs)
					throw new Exception(string.Format(Strings.Style.Errors.RadiusNotAbs, width));
			}

			public LineDef Left
			{
				get { return (LineDef)m_Style.GetPropValue(_left, null); }
				set { m_Style.SetPropValue(_left, value); }
			}

			public LineDef Top
			{
				get { return (LineDef)m_Style.GetPropValue(_top, null); }
				set { m_Style.SetPropValue(_top, value); }
			}

			public LineDef Right
			{
				get { return (LineDef)m_Style.GetPropValue(_right, null); }
				set { m_Style.SetPropValue(_right, value); }
			}

			public LineDef Bottom
			{
				get { return (LineDef)m_Style.GetPropValue(_bottom, null); }
				set { m_Style.SetPropValue(_bottom, value); }
			}

			/// <summary>
			/// Write-only shortcut storing one line for all four sides; the radii are left as they
			/// are.
			/// </summary>
			public LineDef All
			{
				set
				{
					m_Style.SetPropValue(_left, value);
					m_Style.SetPropValue(_top, value);
					m_Style.SetPropValue(_right, value);
					m_Style.SetPropValue(_bottom, value);
				}
			}

			public Unit RadiusX
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_radiusX, null)); }
				set 
				{ 
					CheckWidth(value);
					m_Style.SetPropValue(_radiusX, value.AsUnit); 
				}
			}

			public Unit RadiusY
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_radiusY, null)); }
				set 
				{
				CheckWidth(value);
				m_Style.SetPropValue(_radiusY, value.AsUnit); 
				}
			}

			/// <summary>
			/// Reads the raw values as LengthAbs, so a radius that is missing or stored as another
			/// length kind counts as not round; both radii must be present and non-empty for true.
			/// </summary>
			public bool IsRound
			{
				get 
				{ 
					LengthAbs rx = m_Style.GetPropValue(_radiusX, null) as LengthAbs;

					if (rx == null || rx.IsEmpty)
						return false;

					LengthAbs ry = m_Style.GetPropValue(_radiusY, null) as LengthAbs;

					if (ry == null || ry.IsEmpty)
						return false;

					return true;
				}
			}

			public string LeftExpr
			{
				get { return m_Style.GetPropExpr(_left); }
				set { m_Style.SetPropExpr(_left, value); }
			}

			public string TopExpr
			{
				get { return m_Style.GetPropExpr(_top); }
				set { m_Style.SetPropExpr(_top, value); }
			}

			public string RightExpr
			{
				get { return m_Style.GetPropExpr(_right); }
				set { m_Style.SetPropExpr(_right, value); }
			}

			public string BottomExpr
			{
				get { return m_Style.GetPropExpr(_bottom); }
				set { m_Style.SetPropExpr(_bottom, value); }
			}

			public string RadiusXExpr
			{
				get { return m_Style.GetPropExpr(_radiusX); }
				set { m_Style.SetPropExpr(_radiusX, value); }
			}

			public string RadiusYExpr
			{
				get { return m_Style.GetPropExpr(_radiusY); }
				set { m_Style.SetPropExpr(_radiusY, value); }
			}
		#endregion
		}

		/// <summary>
		/// View over the seven image fill settings, built with either the foreground or the
		/// background block of ids. Every default in both blocks is non-null, so the casts in the
		/// getters always receive a value.
		/// </summary>
		private class ImageAlignTemp : StyleTempObject, IImageAlign
		{
			int _alignHorz;
			int _alignVert;
			int _keepAspectRatio;
			int _stretchHorz;
			int _stretchVert;
			int _tileHorz;
			int _tileVert;

			public ImageAlignTemp(Style style, int alignHorz, int alignVert, int keepAspectRatio, int stretchHorz, int stretchVert, int tileHorz, int tileVert)
				: base(style)
			{
				_alignHorz =  alignHorz;
				_alignVert =  alignVert;
				_keepAspectRatio = keepAspectRatio;
				_stretchHorz = stretchHorz;
				_stretchVert = stretchVert;
				_tileHorz = tileHorz;
				_tileVert = tileVert;
			}

			#region IImageAlign Members

			public ImageAlignHorzEnum AlignHorz
			{
				get { return (ImageAlignHorzEnum)m_Style.GetPropValue(_alignHorz, null); }
				set { m_Style.SetPropValue(_alignHorz, value); }
			}

			public ImageAlignVertEnum AlignVert
			{
				get { return (ImageAlignVertEnum)m_Style.GetPropValue(_alignVert, null); }
				set { m_Style.SetPropValue(_alignVert, value); }
			}

			public bool KeepAspectRatio
			{
				get { return (bool)m_Style.GetPropValue(_keepAspectRatio, null); }
				set { m_Style.SetPropValue(_keepAspectRatio, value); }
			}

			public bool StretchHorz
			{
				get { return (bool)m_Style.GetPropValue(_stretchHorz, null); }
				set { m_Style.SetPropValue(_stretchHorz, value); }
			}

			public bool StretchVert
			{
				get { return (bool)m_Style.GetPropValue(_stretchVert, null); }
				set { m_Style.SetPropValue(_stretchVert, value); ; }
			}

			public bool TileHorz
			{
				get { return (bool)m_Style.GetPropValue(_tileHorz, null); }
				set { m_Style.SetPropValue(_tileHorz, value); }
			}

			public bool TileVert
			{
				get { return (bool)m_Style.GetPropValue(_tileVert, null); }
				set { m_Style.SetPropValue(_tileVert, value); }
			}

			/// <summary>
			/// True only when stretching both ways and keeping the aspect ratio. Setting true turns
			/// all three on; setting false clears only KeepAspectRatio, so starting from the
			/// defaults (true, true, true), BestFit = false leaves both stretch flags true. Setting
			/// the current value changes nothing.
			/// </summary>
			public bool BestFit
			{
				get { return (StretchHorz && StretchVert && KeepAspectRatio); }
				set
				{
					if (BestFit != value)
					{
						if (value)
						{
							StretchHorz = true;
							StretchVert = true;
							KeepAspectRatio = true;
						}
						else
						{
							KeepAspectRatio = false;
						}
					}
				}
			}

			public string AlignHorzExpr
			{
				get { return m_Style.GetPropExpr(_alignHorz); }
				set { m_Style.SetPropExpr(_alignHorz, value); }
			}

			public string AlignVertExpr
			{
				get { return m_Style.GetPropExpr(_alignVert); }
				set { m_Style.SetPropExpr(_alignVert, value); }
			}

			public string KeepAspectRatioExpr
			{
				get { return m_Style.GetPropExpr(_keepAspectRatio); }
				set { m_Style.SetPropExpr(_keepAspectRatio, value); }
			}

			public string StretchHorzExpr
			{
				get { return m_Style.GetPropExpr(_stretchHorz); ; }
				set { m_Style.SetPropExpr(_stretchHorz, value); ; }
			}

			public string StretchVertExpr
			{
				get { return m_Style.GetPropExpr(_stretchVert); ; }
				set { m_Style.SetPropExpr(_stretchVert, value); }
			}

			public string TileHorzExpr
			{
				get { return m_Style.GetPropExpr(_tileHorz); }
				set { m_Style.SetPropExpr(_tileHorz, value); }
			}

			public string TileVertExpr
			{
				get { return m_Style.GetPropExpr(_tileVert); }
				set { m_Style.SetPropExpr(_tileVert, value); }
			}

			#endregion
		}

		/// <summary>
		/// View over six grid line ids: the four outer edges plus the inner vertical and horizontal
		/// lines.
		/// </summary>
		private class GridLinesTemp : StyleTempObject, IGridLines
		{
			private int _left;
			private int _top;
			private int _right;
			private int _bottom;
			private int _vert;
			private int _horz;

			public GridLinesTemp(Style style, int left, int top, int right, int bottom, int vert, int horz)
				: base(style)
			{
				_left = left;
				_top = top;
				_right = right;
				_bottom = bottom;
				_vert = vert;
				_horz = horz;
			}

		#region IGridLines Members

			public LineDef Left
			{
				get { return (LineDef)m_Style.GetPropValue(_left, null); }
				set { m_Style.SetPropValue(_left, value); }
			}

			public LineDef Top
			{
				get { return (LineDef)m_Style.GetPropValue(_top, null); }
				set { m_Style.SetPropValue(_top, value); }
			}

			public LineDef Right
			{
				get { return (LineDef)m_Style.GetPropValue(_right, null); }
				set { m_Style.SetPropValue(_right, value); }
			}

			public LineDef Bottom
			{
				get { return (LineDef)m_Style.GetPropValue(_bottom, null); }
				set { m_Style.SetPropValue(_bottom, value); }
			}

			public LineDef Vert
			{
				get { return (LineDef)m_Style.GetPropValue(_vert, null); }
				set { m_Style.SetPropValue(_vert, value); }
			}

			public LineDef Horz
			{
				get { return (LineDef)m_Style.GetPropValue(_horz, null); }
				set { m_Style.SetPropValue(_horz, value); }
			}

			/// <summary>
			/// Writes all six ids, including the inner vertical and horizontal lines, with the same
			/// LineDef.
			/// </summary>
			public LineDef All
			{
				set
				{
					m_Style.SetPropValue(_left, value);
					m_Style.SetPropValue(_top, value);
					m_Style.SetPropValue(_right, value);
					m_Style.SetPropValue(_bottom, value);
					m_Style.SetPropValue(_vert, value);
					m_Style.SetPropValue(_horz, value);
				}
			}

			public string LeftExpr
			{
				get { return m_Style.GetPropExpr(_left); }
				set { m_Style.SetPropExpr(_left, value); }
			}

			public string TopExpr
			{
				get { return m_Style.GetPropExpr(_top); }
				set { m_Style.SetPropExpr(_top, value); }
			}

			public string RightExpr
			{
				get { return m_Style.GetPropExpr(_right); }
				set { m_Style.SetPropExpr(_right, value); }
			}

			public string BottomExpr
			{
				get { return m_Style.GetPropExpr(_bottom); }
				set { m_Style.SetPropExpr(_bottom, value); }
			}

			public string VertExpr
			{
				get { return m_Style.GetPropExpr(_vert); }
				set { m_Style.SetPropExpr(_vert, value); }
			}

			public string HorzExpr
			{
				get { return m_Style.GetPropExpr(_horz); }
				set { m_Style.SetPropExpr(_horz, value); }
			}
		#endregion
		}

		/// <summary>
		/// View over the five shadow ids; transparency and distance are checked on write, size,
		/// angle and color are not.
		/// </summary>
		private class ShadowTemp : StyleTempObject, IShadow
		{
			private int _transparency;
			private int _size;
			private int _distance;
			private int _angle;
			private int _color;

			public ShadowTemp(Style style, int transparency, int size, int distance, int angle, int color)
				: base(style)
			{
				_transparency = transparency;
				_size = size;
				_distance = distance;
				_angle = angle;
				_color = color;
			}

			private void CheckSize(Unit width)
			{
				if (!width.IsAbs)
					throw new Exception(string.Format(Strings.Style.Errors.DistanceNotAbs, width));
			}

			/// <summary>
			/// Accepts 0 through 100 inclusive; 100 is also the default, which IsShadowVisible
			/// treats as an invisible shadow.
			/// </summary>
			private void CheckTransparency(float transparency)
			{
				if (transparency < 0 || transparency > 100)
					throw new Exception(string.Format(Strings.Style.Errors.Transparency, transparency));
			}

		#region IShadow Members

			public float Transparency
			{
				get { return (float)m_Style.GetPropValue(_transparency, null); }
				set 
				{
					CheckTransparency(value);
					m_Style.SetPropValue(_transparency, value); 
				}
			}

			/// <summary>
			/// No range check here; IsShadowVisible hides the shadow when the size is zero or
			/// below.
			/// </summary>
			public float Size
			{
				get { return (float)m_Style.GetPropValue(_size, null); }
				set { m_Style.SetPropValue(_size, value); }
			}

			/// <summary>
			/// Must be absolute, as CheckSize enforces; without a stored value the default from
			/// s_PropDescs is 2 mm.
			/// </summary>
			public Unit Distance
			{
				get { return new Unit((LengthBase)m_Style.GetPropValue(_distance, null)); }
				set
				{
					CheckSize(value);
					m_Style.SetPropValue(_distance, value.AsUnit); 
				}
			}

			public float Angle
			{
				get { return (float)m_Style.GetPropValue(_angle, null); }
				set { m_Style.SetPropValue(_angle, value); }
			}

			public Color Color
			{
				get { return (Color)m_Style.GetPropValue(_color, null); }
				set { m_Style.SetPropValue(_color, value); }
			}

			public string TransparencyExpr
			{
				get { return m_Style.GetPropExpr(_transparency); }
				set { m_Style.SetPropExpr(_transparency, value); }
			}

			public string SizeExpr
			{
				get { return m_Style.GetPropExpr(_size); }
				set { m_Style.SetPropExpr(_size, value); }
			}

			public string DistanceExpr
			{
				get { return m_Style.GetPropExpr(_distance); }
				set { m_Style.SetPropExpr(_distance, value); }
			}

			public string AngleExpr
			{
				get { return m_Style.GetPropExpr(_angle); }
				set { m_Style.SetPropExpr(_angle, value); }
			}

			public string ColorExpr
			{
				get { return m_Style.GetPropExpr(_color); }
				set { m_Style.SetPropExpr(_color, value); }
			}

		#endregion
		}

	#endregion

	#region Constructors

		/// <summary>
		/// Initializes a new instance of the Style class.
		/// </summary>
		internal Style()
		{
			// Both tables start empty, so every read falls through to parents, the owner or the
			// defaults until something is set.
			_values = new PropsHashtable<object>();
			_exprs = new PropsHashtable<string>();
		}

		/// <summary>
		/// Initializes a new instance of the Style class and sets its owner.
		/// </summary>
		///<param name="owner">Owner object</param>
		internal Style(IStyleOwner owner) : this()
		{
			// Joins the owner's style as a child and inherits from it through both chains; both
			// the owner and its Style must be non-null here.
			_owner = owner;
			_owner.Style.Children.Add(this);
			
			Parent = _owner.Style;
			AmbientParent = _owner.Style;
		}

		/// <summary>
		/// Creates a style detached from the dictionary with the given owner
		/// </summary>
		/// <param name="owner"></param>
		internal static Style CreateInlineStyle(IStyleOwner owner)
		{
			// Unlike the owner constructor, this neither joins the owner's child list nor gets
			// parents, so lookups see only this style, the owner and the defaults.
			Style result = new Style();
			result._owner = owner;

			return result;
		}
	#endregion

	#region Public functions

		/// <summary>
		/// Leaves _owner and _children untouched and assigns the parent fields directly instead of
		/// going through the Parent and AmbientParent setters.
		/// </summary>
		public void Clear()
		{
			_parent = null;
			_ambientParent = null;
			_calculatedValues.Clear();
			_dataDependentValues.Clear();
			_values.Clear();
			_exprs.Clear();

			_childCount = 0;
		}

		/// <summary>
		/// Copies another style's parent links, own values and expressions into this one, going
		/// through the Parent and AmbientParent setters so child counts move from the old parents
		/// to the new ones. Values are shared by reference except the background image link;
		/// calculated and data-dependent bits and children are not copied.
		/// </summary>
		public void AssignNonInheritedFrom(Style source)
		{
			Parent		 = source._parent;

			AmbientParent = source._ambientParent;

			List<int> keys = new List<int>();
			List<object> values = new List<object> ();
			
			_values.Flags = source.Values.Flags;

			if (source.Values.Keys != null)
			{
				for (int i = 0; i < source.Values.Keys.Length; i++)
				{
					keys.Add(source.Values.Keys[i]);

					switch (source.Values.Keys[i])
					{
						case c_propBackgroundImage:
							{
								// A new link is built with this style as its owner and filled from
								// the source's link instead of sharing the source's instance.
								DictionaryImageLink link = new DictionaryImageLink(this);
								link.AssignFrom((DictionaryImageLink)source.Values.Values[i]);
								values.Add(link);
							}
							break;

						default:
							values.Add(source.Values.Values[i]);
							break;
					}
				}
			}

			// The arrays are replaced wholesale; a source with no keys leaves this style with
			// empty arrays.
			_values.Keys = keys.ToArray();
			_values.Values = values.ToArray();

			_exprs.Flags = source.Exprs.Flags;

			// Expression arrays are cloned, and strings are immutable, so later expression edits
			// on either style stay separate.
			if (source.Exprs.Keys == null)
				_exprs.Keys = null;
			else
				_exprs.Keys = (int[])source.Exprs.Keys.Clone();

			if (source.Exprs.Values == null)
				_exprs.Values = null;
			else
				_exprs.Values = (string[])source.Exprs.Values.Clone();
		}

	#endregion

	#region Public properties

		/// <summary>
		/// Gets flag, that indicates whether style has at least one expression assigned to it
		/// </summary>
		public bool HasExprs
		{
			// True as soon as any id carries an expression, whether or not a context will ever
			// evaluate it.
			get { return !_exprs.IsEmpty(); }
		}

		/// <summary>
		/// Gets <see cref="IStyleOwner"/> object that owns this style item
		/// </summary>
		public IStyleOwner Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets or sets parent style for current style
		/// </summary>
		public Style Parent
		{
			get{ return _parent; }
			// Decrements the old parent's count before incrementing the new one's; assigning the
			// same parent again nets to zero.
			set 
			{
				if (_parent != null)
				{
					_parent._childCount--;
				}

				_parent = value;

				if (_parent != null)
				{
					_parent._childCount++;
				}
			}
		}

		/// <summary>
		/// Write-only shortcut that points both inheritance chains at the same style, as the owner
		/// constructor does.
		/// </summary>
		public Style Parents
		{
			set
			{
				Parent = value;
				AmbientParent = value;
			}
		}

		/// <summary>
		/// Serialization access to the raw collection; unlike Children it never creates one, so a
		/// style without children is written without the element.
		/// </summary>
		[XmlElement("Children")]
		[C1CollectionSerialization(false, true)]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		StyleCollection SerializeChildren
		{
			get { return _children; }
			set 
			{
				_children = value;
			}
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeChildren()
		{
			return (_children != null && _children.Count > 0);
		}

		/// <summary>
		/// Gets style collection that represents all child styles that directly inherit from this style item
		/// </summary>
		public StyleCollection Children
		{
			// Lazily creates the collection with this style's owner; the call alone makes
			// HasChildren true.
			get
			{
				if (_children == null)
					_children = new StyleCollection(_owner);

				return _children;
			}
		}

		/// <summary>
		/// Gets flag, that indicates whether current style has any child
		/// </summary>
		public bool HasChildren
		{
			// Reports whether the collection exists, not whether it holds items.
			get { return (_children != null); }
		}

		/// <summary>
		/// Gets or sets ambient parent for current style
		/// </summary>
		public Style AmbientParent
		{
			get{ return _ambientParent; }
			// Same counting rule as Parent: the old ambient parent loses one reference, the new
			// one gains one.
			set 
			{
				if (_ambientParent != null)
				{
					_ambientParent._childCount--;
				}

				_ambientParent = value;

				if (_ambientParent != null)
				{
					_ambientParent._childCount++;
				}
			}
		}

		/// <summary>
		/// Forwards to the owner's dictionary, so it needs _owner set.
		/// </summary>
		Dictionary IDictionaryItemLinkOwner.Dictionary
		{
			get { return _owner.Dictionary; }
		}

		#region Properties manipulation

		/// <summary>
		/// Writes the set bits as a comma-separated list of descriptor names, e.g. bits 29 and 47
		/// give "TextColor,BackColor". Reading splits on commas, matches names case-insensitively
		/// and ignores unknown names, so an empty string clears all bits.
		/// </summary>
		[XmlAttribute("CalculatedValues")]
		private string SerializeCalculatedValues
		{
			get 
			{
				StringBuilder buff = new StringBuilder();
				for(int i = 0; i < 128; ++i)
				{
					if(_calculatedValues.IsBitSet(i))
					{
						string propName = s_PropDescs[i].Name;
						buff.Append(propName);
						buff.Append(',');
					}
				}
			
				if(buff.Length > 0)
					buff.Remove(buff.Length - 1, 1); //Remove last coma
				return buff.ToString();
			}
			set
			{
				_calculatedValues.Clear();
				string[] props = value.Split(new char[] { ',' });
				int propIdx;
				foreach(string prop in props)
				{
					propIdx = GetPropDescIndex(prop);
					
					if(propIdx >= 0)
						_calculatedValues.SetBit(propIdx, true);
				}
			}
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeCalculatedValues()
		{
			// Omits the attribute when no bit is set.
			return _calculatedValues.GetValue() != 0m;
		}

		/// <summary>
		/// Same format and rules as CalculatedValues, applied to the data-dependent bits.
		/// </summary>
		[XmlAttribute("DataDependentValues")]
		private string SerializeDataDependentValues
		{
			get 
			{
				StringBuilder buff = new StringBuilder();
				for(int i = 0; i < 128; ++i)
				{
					if(_dataDependentValues.IsBitSet(i))
					{
						string propName = s_PropDescs[i].Name;
						buff.Append(propName);
						buff.Append(',');
					}
				}
			
				if(buff.Length > 0)
					buff.Remove(buff.Length - 1, 1); //Remove last coma
				return buff.ToString();
			}
			set
			{
				_dataDependentValues.Clear();
				string[] props = value.Split(new char[] { ',' });
				int propIdx;
				foreach(string prop in props)
				{
					propIdx = GetPropDescIndex(prop);

					if(propIdx >= 0)
						_dataDependentValues.SetBit(propIdx, true);
				}

			}
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeDataDependentValues()
		{
			return _dataDependentValues.GetValue() != 0m;
		}

		/// <summary>
		/// Linear, case-insensitive scan of descriptor names that returns the id, or -1 for an
		/// unknown name; its callers here are the deserializing setters.
		/// </summary>
		private int GetPropDescIndex(string propName)
		{
			for (int i = 0; i < s_PropDescs.Length; i++)
			{
				if (string.Compare(s_PropDescs[i].Name, propName, true) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Each entry is "Name=expression". On reading, the name ends at the first '=', so an
		/// expression may itself contain '=': "FontBold=a=b" gives id 60 with expression "a=b".
		/// Entries with unknown names are dropped.
		/// </summary>
		[XmlElement("Exprs")]
		private string[] SerializeExprs
		{
			get
			{
				List<string> result = new List<string>();
				
				for (int i = 0; i < _exprs.Count; i++)
				{
					result.Add(string.Format("{0}={1}", 
						s_PropDescs[_exprs.Keys[i]].Name,
						_exprs.Values[i]));
				}

				return result.ToArray();
			}
			set
			{
				_exprs.Clear();

				for (int i = 0; i < value.Length; i++)
				{
					int splitterIndex = value[i].IndexOf('=');
					int propertyIndex = GetPropDescIndex(value[i].Substring(0, splitterIndex));
					if (propertyIndex >= 0)
					{
						// Goes straight to the table rather than through SetPropExpr, so an empty
						// expression after '=' is stored instead of being removed.
						_exprs.SetPropValue(propertyIndex, value[i].Substring(splitterIndex + 1));
					}
				}
			}			
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeExprs()
		{
			return !_exprs.IsEmpty();
		}

		/// <summary>
		/// Besides storing the owner, turns a Font left as a string by deserialization into a real
		/// font built from the owner's embedded fonts; only a string already stored when the owner
		/// is assigned gets converted. SetPropValue then stores it with both flags cleared.
		/// </summary>
		[XmlAttribute("Owner")]
		[C1Reference()]
		private IStyleOwner  SerializeOwner
		{
			get { return _owner; }
			set
			{
				_owner = value;

				if (_owner == null)
					return;
				
				// Nothing to convert when no owner is given, no Font is stored, or the stored Font
				// is already an object.
				int fontIdx = GetPropIndex(c_propFont);
				
				if (fontIdx == -1)
					return;

				string fontVal = _values.Values[fontIdx] as string;

				if (fontVal == null)
					return;

				SetPropValue(c_propFont, EmbeddedFontCollection.BuildFont(_owner.EmbeddedFonts, fontVal, null, null));
			}
		}

		/// <summary>
		/// Returns count of objects that refers to this style on its parent field
		/// </summary>
		internal int ChildCount
		{
			get
			{
				return _childCount;
			}
		}

		/// <summary>
		/// Raw tables for other code, e.g. AssignNonInheritedFrom reading a source style; writing
		/// through them bypasses the null handling, font sync and flag updates of SetPropValue.
		/// </summary>
		internal PropsHashtable<object> Values
		{
			get { return _values; }
		}

		internal PropsHashtable<string> Exprs
		{
			get { return _exprs; }
		}

		#endregion Properties manipulation

		#region BackgroundImage manipulation

		/// <summary>
		/// Gets or sets background image
		/// </summary>
		public System.Drawing.Image BackgroundImage
		{
			// The stored value is a DictionaryImageLink; image and name are two views of that one
			// link, read here without a script context.
			get 
			{
				DictionaryImageLink link = (DictionaryImageLink)GetPropValue(c_propBackgroundImage, null);
				if (link != null)
					return link.Image;

				return null;
			}
			// SetPropValue wraps the Image in this style's link, creating one if needed; null
			// removes the link and with it any name or metafile.
			set 
			{
				SetPropValue(c_propBackgroundImage, value);
			}
		}

		/// <summary>
		/// Gets or sets background image name
		/// </summary>
		public string BackgroundImageName
		{
			get
			{
				DictionaryImageLink link = (DictionaryImageLink)GetPropValue(c_propBackgroundImage, null);
				if (link != null)
					return link.ItemName;

				return null;
			}
			// A string goes into the link's item name instead of its image.
			set
			{
				SetPropValue(c_propBackgroundImage, value);
			}
		}

		internal System.Drawing.Imaging.Metafile BackgroundMetafile
		{
			get
			{
				DictionaryImageLink link = (DictionaryImageLink)GetPropValue(c_propBackgroundImage, null);
				if (link != null)
					return link.Metafile;
				
				return null;
			}
			// When no link is found, one is created with SetProp and both flags are cleared so the
			// metafile can be attached. GetPropValue can also return a link held by a parent
			// style, and then that link is the one updated.
			set
			{
				DictionaryImageLink link = (DictionaryImageLink)GetPropValue(c_propBackgroundImage, null);

				if (link == null)
				{
					link = new DictionaryImageLink(this);
					SetProp(c_propBackgroundImage, link);
					SetPropFlags(c_propBackgroundImage, false, false);
				}

				link.Metafile = value;
			}
		}

		#endregion BackgroundImage manipulation

		#region Text styles

		/// <summary>
		/// Get or sets whether to apply individual attributes to trailing space characters
		/// </summary>
		public bool MeasureTrailingSpaces
		{
			// Reads without a script context, like the other public property getters, so
			// expressions on this id are not evaluated here.
			get { return (bool)GetPropValue(c_propMeasureTrailingSpaces, null);	}
			set { SetPropValue(c_propMeasureTrailingSpaces, value); }
		}

		/// <summary>
		/// Gets or sets padding
		/// </summary>
		public IOffsets Padding
		{
			// Returns a new live view on each call; writes through it go straight into this style.
			get 
			{
				return new OffsetsTemp(this, Style.c_propPaddingLeft, c_propPaddingTop, c_propPaddingRight, c_propPaddingBottom);
			}
			// Copies values and expressions from any IOffsets, such as another style's Padding
			// view; SetPropExpr removes an expression when the source has none, so the source's
			// expression state is mirrored.
			set 
			{
				SetPropValue(c_propPaddingLeft, value.Left.AsUnit);
				SetPropValue(c_propPaddingTop, value.Top.AsUnit);
				SetPropValue(c_propPaddingRight, value.Right.AsUnit);
				SetPropValue(c_propPaddingBottom, value.Bottom.AsUnit);

				SetPropExpr(c_propPaddingLeft, value.LeftExpr);
				SetPropExpr(c_propPaddingTop, value.TopExpr);
				SetPropExpr(c_propPaddingRight, value.RightExpr);
				SetPropExpr(c_propPaddingBottom, value.BottomExpr);
			}
		}

		/// <summary>
		/// Gets or sets spacing
		/// </summary>
		public IOffsets Spacing
		{
			// Same view class as Padding, pointed at the four spacing ids.
			get
			{
				return new OffsetsTemp(this, Style.c_propSpacingLeft, c_propSpacingTop, c_propSpacingRight, c_propSpacingBottom);
			}
			set 
			{
				SetPropValue(c_propSpacingLeft, value.Left.AsUnit);
				SetPropValue(c_propSpacingTop, value.Top.AsUnit);
				SetPropValue(c_propSpacingRight, value.Right.AsUnit);
				SetPropValue(c_propSpacingBottom, value.Bottom.AsUnit);

				SetPropExpr(c_propSpacingLeft, value.LeftExpr);
				SetPropExpr(c_propSpacingTop, value.TopExpr);
				SetPropExpr(c_propSpacingRight, value.RightExpr);
				SetPropExpr(c_propSpacingBottom, value.BottomExpr);
			}
		}

		/// <summary>
		/// Gets or sets borders
		/// </summary>
		public IBorders Borders
		{
			// One view covering lines and radii, since IBorders carries both.
			get 
			{
				return new BordersTemp(this,
					Style.c_propBorderLeft, c_propBorderTop, c_propBorderRight, c_propBorderBottom,
					Style.c_propBorderRadiusX, c_propBorderRadiusY);
			}
			// Copies the four lines, both radii and all six expressions straight into the tables;
			// this path does not run the absolute-unit check of the view's radius setters.
			set 
			{
				SetPropValue(c_propBorderLeft, value.Left);
				SetPropValue(c_propBorderTop, value.Top);
				SetPropValue(c_propBorderRight, value.Right);
				SetPropValue(c_propBorderBottom, value.Bottom);
				SetPropValue(c_propBorderRadiusX, value.RadiusX.AsUnit);
				SetPropValue(c_propBorderRadiusY, value.RadiusY.AsUnit);

				SetPropExpr(c_propBorderLeft, value.LeftExpr);
				SetPropExpr(c_propBorderTop, value.TopExpr);
				SetPropExpr(c_propBorderRight, value.RightExpr);
				SetPropExpr(c_propBorderBottom, value.BottomExpr);
				SetPropExpr(c_propBorderRadiusX, value.RadiusXExpr);
				SetPropExpr(c_propBorderRadiusY, value.RadiusYExpr);
			}
		}

		/// <summary>
		/// Gets or sets shadow
		/// </summary>
		public IShadow Shadow
		{
			// Five shadow ids handed to a live view.
			get
			{
				return new ShadowTemp(this, c_propShadowTransparency, c_propShadowSize, c_propShadowDistance, c_propShadowAngle, c_propShadowColor);
			}
			// Copies all five shadow values and expressions directly; this path does not run the
			// transparency range check of ShadowTemp.
			set
			{
				SetPropValue(c_propShadowTransparency, value.Transparency);
				SetPropValue(c_propShadowSize, value.Size);
				SetPropValue(c_propShadowDistance, value.Distance.AsUnit);
				SetPropValue(c_propShadowAngle, value.Angle);
				SetPropValue(c_propShadowColor, value.Color);

				SetPropExpr(c_propShadowTransparency, value.TransparencyExpr);
				SetPropExpr(c_propShadowSize, value.SizeExpr);
				SetPropExpr(c_propShadowDistance, value.DistanceExpr);
				SetPropExpr(c_propShadowAngle, value.AngleExpr);
				SetPropExpr(c_propShadowColor, value.ColorExpr);
			}
		}

		/// <summary>
		/// Gets or sets grid lines
		/// </summary>
		public IGridLines GridLines
		{
			// Live view over the six grid line ids.
			get
			{
				return new GridLinesTemp(this,
					Style.c_propGridLineLeft, c_propGridLineTop, c_propGridLineRight, c_propGridLineBottom, 
					c_propGridLineVert, c_propGridLineHorz);
			}
			set
			{
				SetPropValue(c_propGridLineLeft, value.Left);
				SetPropValue(c_propGridLineTop, value.Top);
				SetPropValue(c_propGridLineRight, value.Right);
				SetPropValue(c_propGridLineBottom, value.Bottom);
				SetPropValue(c_propGridLineVert, value.Vert);
				SetPropValue(c_propGridLineHorz, value.Horz);

				SetPropExpr(c_propGridLineLeft, value.LeftExpr);
				SetPropExpr(c_propGridLineTop, value.TopExpr);
				SetPropExpr(c_propGridLineRight, value.RightExpr);
				SetPropExpr(c_propGridLineBottom, value.BottomExpr);
				SetPropExpr(c_propGridLineVert, value.VertExpr);
				SetPropExpr(c_propGridLineHorz, value.HorzExpr);
			}
		}

		/// <summary>
		/// Gets or sets fill settings for image rendered in foreground
		/// </summary>
		public IImageAlign ImageAlign
		{
			// Foreground block of ids; these are ambient in s_PropDescs, so a nested element picks
			// them up through AmbientParent.
			get 
			{
				return new ImageAlignTemp(this, 
					c_propImageAlignAlignHorz, c_propImageAlignAlignVert, c_propImageAlignKeepAspectRatio,
					c_propImageAlignStretchHorz, c_propImageAlignStretchVert, c_propImageAlignTileHorz, c_propImageAlignTileVert);
			}
			set 
			{
				SetPropValue(c_propImageAlignAlignHorz, value.AlignHorz);
				SetPropValue(c_propImageAlignAlignVert, value.AlignVert);
				SetPropValue(c_propImageAlignKeepAspectRatio, value.KeepAspectRatio);
				SetPropValue(c_propImageAlignStretchHorz, value.StretchHorz);
				SetPropValue(c_propImageAlignStretchVert, value.StretchVert);
				SetPropValue(c_propImageAlignTileHorz, value.TileHorz);
				SetPropValue(c_propImageAlignTileVert, value.TileVert);

				SetPropExpr(c_propImageAlignAlignHorz, value.AlignHorzExpr);
				SetPropExpr(c_propImageAlignAlignVert, value.AlignVertExpr);
				SetPropExpr(c_propImageAlignKeepAspectRatio, value.KeepAspectRatioExpr);
				SetPropExpr(c_propImageAlignStretchHorz, value.StretchHorzExpr);
				SetPropExpr(c_propImageAlignStretchVert, value.StretchVertExpr);
				SetPropExpr(c_propImageAlignTileHorz, value.TileHorzExpr);
				SetPropExpr(c_propImageAlignTileVert, value.TileVertExpr);
			}
		}

		/// <summary>
		/// Gets or sets fill settings for image rendered in background
		/// </summary>
		public IImageAlign BackgroundImageAlign
		{
			// Background block of ids; these are not ambient, so they pass down only through
			// Parent.
			get
			{
				return new ImageAlignTemp(this,
					c_propBackgroundImageAlignAlignHorz, c_propBackgroundImageAlignAlignVert, c_propBackgroundImageAlignKeepAspectRatio,
					c_propBackgroundImageAlignStretchHorz, c_propBackgroundImageAlignStretchVert, c_propBackgroundImageAlignTileHorz, c_propBackgroundImageAlignTileVert);
			}
			set
			{
				SetPropValue(c_propBackgroundImageAlignAlignHorz, value.AlignHorz);
				SetPropValue(c_propBackgroundImageAlignAlignVert, value.AlignVert);
				SetPropValue(c_propBackgroundImageAlignKeepAspectRatio, value.KeepAspectRatio);
				SetPropValue(c_propBackgroundImageAlignStretchHorz, value.StretchHorz);
				SetPropValue(c_propBackgroundImageAlignStretchVert, value.StretchVert);
				SetPropValue(c_propBackgroundImageAlignTileHorz, value.TileHorz);
				SetPropValue(c_propBackgroundImageAlignTileVert, value.TileVert);

				SetPropExpr(c_propBackgroundImageAlignAlignHorz, value.AlignHorzExpr);
				SetPropExpr(c_propBackgroundImageAlignAlignVert, value.AlignVertExpr);
				SetPropExpr(c_propBackgroundImageAlignKeepAspectRatio, value.KeepAspectRatioExpr);
				SetPropExpr(c_propBackgroundImageAlignStretchHorz, value.StretchHorzExpr);
				SetPropExpr(c_propBackgroundImageAlignStretchVert, value.StretchVertExpr);
				SetPropExpr(c_propBackgroundImageAlignTileHorz, value.TileHorzExpr);
				SetPropExpr(c_propBackgroundImageAlignTileVert, value.TileVertExpr);
			}
		}

		/// <summary>
		/// Gets or sets background color
		/// </summary>
		public Color BackColor
		{
			// Without a stored or inherited value the default is Transparent from s_PropDescs.
			get { return (Color)GetPropValue(c_propBackColor, null); }
			set { SetPropValue(c_propBackColor, value); }
		}

		/// <summary>
		/// Gets or sets the number of lines which shouldn't be left at the end of the page
		/// </summary>
		public int MinOrphanLines
		{
			get 
			{ 
				// Default is 0 from s_PropDescs; this id is not ambient, so it passes down only
				// through Parent.
				return (int)GetPropValue(c_propMinOrphanLines, null); 
			}
			set 
			{ 
				SetPropValue(c_propMinOrphanLines, value); 
			}
		}

		/// <summary>
		/// Gets or sets client area only flag
		/// </summary>
		public bool ClientAreaOnly
		{
			get { return (bool)GetPropValue(c_propClientAreaOnly, null); }
			set { SetPropValue(c_propClientAreaOnly, value); }
		}

		/// <summary>
		/// Gets or sets fill brush for shape
		/// </summary>
		public Brush ShapeFillBrush
		{
			get { return (Brush)GetPropValue(c_propShapeFillBrush, null); }
			set { SetPropValue(c_propShapeFillBrush, value); }
		}

		/// <summary>
		/// Gets or sets fill color for shape
		/// </summary>
		public Color ShapeFillColor
		{
			get { return (Color)GetPropValue(c_propShapeFillColor, null); }
			set { SetPropValue(c_propShapeFillColor, value); }
		}

		/// <summary>
		/// Gets or sets specification for shape line
		/// </summary>
		public LineDef ShapeLine
		{
			get { return (LineDef)GetPropValue(c_propShapeLine, null); }
			set { SetPropValue(c_propShapeLine, value); }
		}

		/// <summary>
		/// Gets or sets flow content alignment
		/// </summary>
		public FlowAlignEnum FlowAlign
		{
			get { return (FlowAlignEnum)GetPropValue(c_propFlowAlign, null); }
			set { SetPropValue(c_propFlowAlign, value); }
		}

		/// <summary>
		/// Gets or sets flow content alignment for children content
		/// </summary>
		public FlowAlignEnum FlowAlignChildren
		{
			get { return (FlowAlignEnum)GetPropValue(c_propFlowAlignChildren, null); }
			set { SetPropValue(c_propFlowAlignChildren, value); }
		}

		/// <summary>
		/// Gets or sets text indentation for paragraphs
		/// </summary>
		public Unit TextIndent
		{
			// Default is null, which the Unit constructor receives as it is; GetTextIndent
			// substitutes an empty length instead.
			get { return new Unit((LengthBase)GetPropValue(c_propTextIndent, null)); }
			set { SetPropValue(c_propTextIndent, value.AsUnit); }
		}

		#endregion Text styles

		#region Font manipulation

		/// <summary>
		/// Gets or sets font for this style
		/// </summary>
		public System.Drawing.Font Font
		{
			// Calls GetFont without a script context and drops the created flag, so a font built
			// from separate attributes is handed to the caller, who then owns it.
			get 
			{
				bool created;
				return GetFont(null, out created);
			}
			// Stores the whole font and deletes the separate name, size and style attributes on
			// this style, so later reads derive them from the stored font through
			// GetFontPropValue. The deletions go to the table directly and leave the flag bits
			// unchanged.
			set 
			{
				SetPropValue(c_propFont, value);

				_values.DeletePropValue(c_propFontName);
				_values.DeletePropValue(c_propFontSize);
				_values.DeletePropValue(c_propFontBold);
				_values.DeletePropValue(c_propFontItalic);
				_values.DeletePropValue(c_propFontUnderline);
				_values.DeletePropValue(c_propFontStrikeout);
			}
		}

		/// <summary>
		/// Gets or sets font name for this style
		/// </summary>
		public string FontName
		{
			// With no FontName stored here but a whole Font stored here, the name comes from that
			// font; otherwise inheritance applies, then c_DefFontName.
			get { return (string)GetPropValue(c_propFontName, null); }
			// Also replaces a Font stored on this style with one that uses the new name, keeping
			// both in step.
			set { SetPropValue(c_propFontName, value); }
		}

		/// <summary>
		/// Gets or sets font size for this style
		/// </summary>
		public float FontSize
		{
			get { return (float)GetPropValue(c_propFontSize, null); }
			set { SetPropValue(c_propFontSize, value); }
		}

		/// <summary>
		/// Gets or sets font bold flag for this style
		/// </summary>
		public bool FontBold
		{
			get { return (bool)GetPropValue(c_propFontBold, null); }
			set { SetPropValue(c_propFontBold, value); }
		}

		/// <summary>
		/// Gets or sets font italic flag for this style
		/// </summary>
		public bool FontItalic
		{
			get { return (bool)GetPropValue(c_propFontItalic, null); }
			set 
			{
				SetPropValue(c_propFontItalic, value); 
			}
		}

		/// <summary>
		/// Gets or sets font underline flag for this style
		/// </summary>
		public bool FontUnderline
		{
			get { return (bool)GetPropValue(c_propFontUnderline, null); }
			set { SetPropValue(c_propFontUnderline, value); }
		}

		/// <summary>
		/// Gets or sets font strikeout flag for this style
		/// </summary>
		public bool FontStrikeout
		{
			get { return (bool)GetPropValue(c_propFontStrikeout, null); }
			set { SetPropValue(c_propFontStrikeout, value); }
		}

		/// <summary>
		/// Gets or sets character spacing
		/// </summary>
		public Unit CharSpacing
		{
			// Default is LengthAbs.Predefined.Empty from s_PropDescs; the id is ambient.
			get { return new Unit((LengthBase)GetPropValue(c_propCharSpacing, null)); }
			set
			{
				// Rejects units that are not absolute with an exception before storing.
				if (!value.IsAbs)
					throw new Exception(string.Format(Strings.Style.Errors.CharSpacingNotAbs, value));
				SetPropValue(c_propCharSpacing, value.AsUnit);
			}
		}

		/// <summary>
		/// Gets or sets character width in percents
		/// </summary>
		public float CharWidth
		{
			// A percentage of the normal width; the default is 100.
			get { return (float)GetPropValue(c_propCharWidth, null); }
			set { SetPropValue(c_propCharWidth, value); }
		}

		#endregion Font manipulation

		#region Text style manipulation

		/// <summary>
		/// Gets or sets flag that whether to treat the last line of a paragraph
		/// not not the end of a paragraph for justify
		/// </summary>
		public bool JustifyLastLine
		{
			// Same id as the obsolete TreatLastLineNotEndOfParagraph, so both names read and write
			// one value.
			get { return (bool)GetPropValue(c_propTreatLastLineNotEndOfParagraph, null); }
			set { SetPropValue(c_propTreatLastLineNotEndOfParagraph, value); }
		}

		/// <summary>
		/// Gets or sets flag that defines whether or not to justify all the lines in a paragraph
		/// except the last line
		/// </summary>
		public bool JustifyEndOfLines
		{
			// Stored inverted in EolIsEndOfParagraph: its default true makes this false, and
			// setting this to true stores false.
			get { return !(bool)GetPropValue(c_propEolIsEndOfParagraph, null); }
			set { SetPropValue(c_propEolIsEndOfParagraph, !value); }
		}

		/// <summary>
		/// Gets or sets whether the automatic hyphenation algorithm will be used for text measuring.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public HyphenationModeEnum HyphenationMode
		{
			get { return (HyphenationModeEnum)GetPropValue(c_propHyphenationMode, null); }
			set { SetPropValue(c_propHyphenationMode, value); }
		}

		/// <summary>
		/// Gets or sets line spacing
		/// </summary>
		public float LineSpacing
		{
			// Default is 100 from s_PropDescs; the id is ambient.
			get { return (float)GetPropValue(c_propLineSpacing, null); }
			set { SetPropValue(c_propLineSpacing, value); }
		}

		/// <summary>
		/// Gets or sets the angle of the text counterclockwise inside the text rectangle
		/// </summary>
		public float TextAngle
		{
			get { return (float)GetPropValue(c_propTextAngle, null); }
			set { SetPropValue(c_propTextAngle, value); }
		}

		/// <summary>
		/// Gets or sets text position
		/// </summary>
		public TextPositionEnum TextPosition
		{
			get { return (TextPositionEnum)GetPropValue(c_propTextPosition, null); }
			set { SetPropValue(c_propTextPosition, value); }
		}

		/// <summary>
		/// Gets or sets text horizontal alignment
		/// </summary>
		public AlignHorzEnum TextAlignHorz
		{
			get { return (AlignHorzEnum)GetPropValue(c_propTextAlignHorz, null); }
			set { SetPropValue(c_propTextAlignHorz, value); }
		}

		/// <summary>
		/// Gets or sets text vertical alignment
		/// </summary>
		public AlignVertEnum TextAlignVert
		{
			get { return (AlignVertEnum)GetPropValue(c_propTextAlignVert, null); }
			set { SetPropValue(c_propTextAlignVert, value); }
		}

		/// <summary>
		/// Gets or sets color of the text
		/// </summary>
		public Color TextColor
		{
			get { return (Color)GetPropValue(c_propTextColor, null); }
			set { SetPropValue(c_propTextColor, value); }
		}

		/// <summary>
		/// Gets or sets brush that is used to draw a text. If it null text drawn with solid brush.
		/// </summary>
		public Brush Brush
		{
			get { return (Brush)GetPropValue(c_propBrush, null); }
			set { SetPropValue(c_propBrush, value); }
		}

		/// <summary>
		/// Gets or sets hyperlink attributes
		/// </summary>
		public C1HyperlinkAttrs HyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetPropValue(c_propHyperlinkAttrs, null); }
			set { SetPropValue(c_propHyperlinkAttrs, value); }
		}

		/// <summary>
		/// Gets or sets syntax and attributes for visited hyperlinks
		/// </summary>
		public C1HyperlinkAttrs VisitedHyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetPropValue(c_propVisitedHyperlinkAttrs, null); }
			set { SetPropValue(c_propVisitedHyperlinkAttrs, value); }
		}

		/// <summary>
		/// Gets or sets syntax and attributes for hyperlinks when mouse is over them
		/// </summary>
		public C1HyperlinkAttrs HoverHyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetPropValue(c_propHoverHyperlinkAttrs, null); }
			set { SetPropValue(c_propHoverHyperlinkAttrs, value); }
		}

		/// <summary>
		/// Gets or sets syntax and attributes for hyperlinks when mouse is pressed on them
		/// </summary>
		public C1HyperlinkAttrs ActiveHyperlinkAttrs
		{
			// Default is null, so this returns null unless a value is set here, on the owner or up
			// the ambient chain.
			get { return (C1HyperlinkAttrs)GetPropValue(c_propActiveHyperlinkAttrs, null); }
			set { SetPropValue(c_propActiveHyperlinkAttrs, value); }
		}

		/// <summary>
		/// Gets or sets wordwrap flag.
		/// </summary>
		public bool WordWrap
		{
			get { return (bool)GetPropValue(c_propWordWrap, null); }
			set { SetPropValue(c_propWordWrap, value); }
		}

		#endregion Text style manipulation

		#region Scripting

		/// <summary>
		/// Reads the same id as JustifyLastLine without inversion.
		/// </summary>
		[Obsolete("Use JustifyLastLine instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool TreatLastLineNotEndOfParagraph
		{
			get 
			{
				return (bool)GetPropValue(c_propTreatLastLineNotEndOfParagraph, null);
			}
			set 
			{ 
				SetPropValue(c_propTreatLastLineNotEndOfParagraph, value); 
			}
		}

		/// <summary>
		/// Reads the raw flag that JustifyEndOfLines exposes inverted.
		/// </summary>
		[Obsolete("Use JustifyEndOfLines instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool EolIsEndOfParagraph
		{
			get 
			{
				return (bool)GetPropValue(c_propEolIsEndOfParagraph, null);
			}
			set 
			{
				SetPropValue(c_propEolIsEndOfParagraph, value); 
			}
		}

		/// <summary>
		/// Each property in this group reads or writes the script text for one id; setting null or
		/// an empty string removes it through SetPropExpr.
		/// </summary>
		public string BackColorExpr
		{
			get { return GetPropExpr(c_propBackColor); }
			set { SetPropExpr(c_propBackColor, value); }
		}

		public string BackgroundImageExpr
		{
			get { return GetPropExpr(c_propBackgroundImage); }
			set { SetPropExpr(c_propBackgroundImage, value); }
		}

		public string BrushExpr
		{
			get { return GetPropExpr(c_propBrush); }
			set { SetPropExpr(c_propBrush, value); }
		}

		public string TextColorExpr
		{
			get { return GetPropExpr(c_propTextColor); }
			set { SetPropExpr(c_propTextColor, value); }
		}

		public string TextAngleExpr
		{
			get { return GetPropExpr(c_propTextAngle); }
			set { SetPropExpr(c_propTextAngle, value); }
		}

		public string TextAlignHorzExpr
		{
			get { return GetPropExpr(c_propTextAlignHorz); }
			set { SetPropExpr(c_propTextAlignHorz, value); }
		}

		public string TextAlignVertExpr
		{
			get { return GetPropExpr(c_propTextAlignVert); }
			set { SetPropExpr(c_propTextAlignVert, value); }
		}

		public string LineSpacingExpr
		{
			get { return GetPropExpr(c_propLineSpacing); }
			set { SetPropExpr(c_propLineSpacing, value); }
		}

		public string WordWrapExpr
		{
			get { return GetPropExpr(c_propWordWrap); }
			set { SetPropExpr(c_propWordWrap, value); }
		}

		public string TextPositionExpr
		{
			get { return GetPropExpr(c_propTextPosition); }
			set { SetPropExpr(c_propTextPosition, value); }
		}

		public string HyperlinkAttrsExpr
		{
			get { return GetPropExpr(c_propHyperlinkAttrs); }
			set { SetPropExpr(c_propHyperlinkAttrs, value); }
		}

		public string VisitedHyperlinkAttrsExpr
		{
			get { return GetPropExpr(c_propVisitedHyperlinkAttrs); }
			set { SetPropExpr(c_propVisitedHyperlinkAttrs, value); }
		}

		public string HoverHyperlinkAttrsExpr
		{
			get { return GetPropExpr(c_propHoverHyperlinkAttrs); }
			set { SetPropExpr(c_propHoverHyperlinkAttrs, value); }
		}

		public string ActiveHyperlinkAttrsExpr
		{
			get { return GetPropExpr(c_propActiveHyperlinkAttrs); }
			set { SetPropExpr(c_propActiveHyperlinkAttrs, value); }
		}

		public string MeasureTrailingSpacesExpr
		{
			get { return GetPropExpr(c_propMeasureTrailingSpaces); }
			set { SetPropExpr(c_propMeasureTrailingSpaces, value); }
		}

		public string MinOrphanLinesExpr
		{
			get { return GetPropExpr(c_propMinOrphanLines); }
			set { SetPropExpr(c_propMinOrphanLines, value); }
		}

		public string ClientAreaOnlyExpr
		{
			get { return GetPropExpr(c_propClientAreaOnly); }
			set { SetPropExpr(c_propClientAreaOnly, value); }
		}

		public string ShapeFillBrushExpr
		{
			get { return GetPropExpr(c_propShapeFillBrush); }
			set { SetPropExpr(c_propShapeFillBrush, value); }
		}

		public string ShapeFillColorExpr
		{
			get { return GetPropExpr(c_propShapeFillColor); }
			set { SetPropExpr(c_propShapeFillColor, value); }
		}

		public string ShapeLineExpr
		{
			get { return GetPropExpr(c_propShapeLine); }
			set { SetPropExpr(c_propShapeLine, value); }
		}

		public string FlowAlignExpr
		{
			get { return GetPropExpr(c_propFlowAlign); }
			set { SetPropExpr(c_propFlowAlign, value); }
		}

		public string FlowAlignChildrenExpr
		{
			get { return GetPropExpr(c_propFlowAlignChildren); }
			set { SetPropExpr(c_propFlowAlignChildren, value); }
		}

		public string TextIndentExpr
		{
			get { return GetPropExpr(c_propTextIndent); }
			set { SetPropExpr(c_propTextIndent, value); }
		}

		public string CharSpacingExpr
		{
			get { return GetPropExpr(c_propCharSpacing); }
			set { SetPropExpr(c_propCharSpacing, value); }
		}

		public string CharWidthExpr
		{
			get { return GetPropExpr(c_propCharWidth); }
			set { SetPropExpr(c_propCharWidth, value); }
		}

		/// <summary>
		/// Shares its id with TreatLastLineNotEndOfParagraph, so the expression result is the
		/// stored flag as is.
		/// </summary>
		public string JustifyLastLineExpr
		{
			get { return GetPropExpr(c_propTreatLastLineNotEndOfParagraph); }
			set { SetPropExpr(c_propTreatLastLineNotEndOfParagraph, value); }
		}

		/// <summary>
		/// Attached to EolIsEndOfParagraph, so the expression must yield that flag, which is the
		/// inverse of what JustifyEndOfLines returns.
		/// </summary>
		public string JustifyEndOfLinesExpr
		{
			get { return GetPropExpr(c_propEolIsEndOfParagraph); }
			set { SetPropExpr(c_propEolIsEndOfParagraph, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string HyphenationModeExpr
		{
			get { return GetPropExpr(c_propHyphenationMode); }
			set { SetPropExpr(c_propHyphenationMode, value); }
		}

		/// <summary>
		/// With a context, GetFont picks up these attribute expressions only when this style stores
		/// no whole Font; ResolveStyleProperties stores their results through SetPropValue, which
		/// also updates a stored Font.
		/// </summary>
		public string FontNameExpr
		{
			get { return GetPropExpr(c_propFontName); }
			set { SetPropExpr(c_propFontName, value); }
		}

		public string FontSizeExpr
		{
			get { return GetPropExpr(c_propFontSize); }
			set { SetPropExpr(c_propFontSize, value); }
		}

		public string FontBoldExpr
		{
			get { return GetPropExpr(c_propFontBold); }
			set { SetPropExpr(c_propFontBold, value); }
		}

		public string FontItalicExpr
		{
			get { return GetPropExpr(c_propFontItalic); }
			set { SetPropExpr(c_propFontItalic, value); }
		}

		public string FontUnderlineExpr
		{
			get { return GetPropExpr(c_propFontUnderline); }
			set { SetPropExpr(c_propFontUnderline, value); }
		}

		public string FontStrikeoutExpr
		{
			get { return GetPropExpr(c_propFontStrikeout); }
			set { SetPropExpr(c_propFontStrikeout, value); }
		}

		#endregion Scripting

		#endregion Public properties

	#region Property getters/setters

		/// <summary>
		/// Raw lookup in this style's own table: no expression, no inheritance, no default, null
		/// when absent. The serialization members use it so only locally set values are written.
		/// </summary>
		private object GetProp(int propKey)
		{
			int idx = GetPropIndex(propKey);

			if (idx != -1)
				return _values.Values[idx];

			return null;
		}

		/// <summary>
		/// Raw store that skips everything SetPropValue does: no delete on null, no image link
		/// wrapping, no font sync and no flag changes. Deserialization uses it to put values,
		/// including a Font string, into the table as read.
		/// </summary>
		private void SetProp(int propKey, object value)
		{
			_values.SetPropValue(propKey, value);
		}

		/// <summary>
		/// Derives one font attribute from a whole Font stored on this style, e.g. a stored bold
		/// 12-point font answers 12f for FontSize and true for FontBold. Returns null for other ids
		/// or when no Font is stored here; the stored value is expected to be a Font object.
		/// </summary>
		private object GetFontPropValue(int propKey)
		{
			System.Drawing.Font font;
			int propIndex;

			switch (propKey)
			{
				case c_propFontName:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font =  (System.Drawing.Font)_values.Values[propIndex];
						return font.Name;
					}
					break;

				case c_propFontSize:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font =  (System.Drawing.Font) _values.Values[propIndex];
						return font.Size;
					}
					break;

				case c_propFontBold:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font = (System.Drawing.Font)_values.Values[propIndex];
						return font.Bold;
					}
					break;

				case c_propFontItalic:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font =  (System.Drawing.Font)_values.Values[propIndex];
						return font.Italic;
					}
					break;

				case c_propFontUnderline:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font =  (System.Drawing.Font) _values.Values[propIndex];
						return font.Underline;
					}
					break;

				case c_propFontStrikeout:
					propIndex = _values.GetPropIndex(c_propFont);
					if (propIndex != -1)
					{
						font =  (System.Drawing.Font) _values.Values[propIndex];
						return font.Strikeout;
					}
					break;
			}

			return null;
		}

	#endregion Property getters/setters

	#region Internal functions

		/// <summary>
		/// Removes values that ResolveStyleProperties stored, found by their calculated bit, and
		/// clears both bits of each removed id; values set directly stay. With
		/// clearDataBindingDependent false, ids whose data-dependent bit is set survive. Then
		/// repeats for each child style.
		/// </summary>
		internal void ClearCalculatedValues(bool clearDataBindingDependent)
		{
			for (int i = 0; i < 128; ++i)
			{
				if (_calculatedValues.IsBitSet(i))
				{
					// For an id with calculated=1 and dataDependent=1, passing false keeps it and
					// passing true deletes it; calculated=1 with dataDependent=0 is deleted either
					// way.
					if (clearDataBindingDependent || !_dataDependentValues.IsBitSet(i))
					{
						DeletePropValue(i);

						_calculatedValues.SetBit(i, false);
						_dataDependentValues.SetBit(i, false);
					}
				}
			}

			if (HasChildren)
			{
				foreach (Style child in _children)
				{
					child.ClearCalculatedValues(clearDataBindingDependent);
				}
			}
		}

		internal int GetPropExprIndex(int propKey)
		{
			return _exprs.GetPropIndex(propKey);
		}

		/// <summary>
		/// Null when no expression is stored for the id.
		/// </summary>
		internal string GetPropExpr(int propKey)
		{
			int idx = _exprs.GetPropIndex(propKey);

			if (idx != -1)
				return _exprs.Values[idx];

			return null;
		}

		/// <summary>
		/// Null or empty means remove, so the Expr setters and group setters can copy a missing
		/// expression without leaving an empty entry.
		/// </summary>
		internal void SetPropExpr(int propKey, string expr)
		{
			if (string.IsNullOrEmpty(expr))
				_exprs.DeletePropValue(propKey);
			else
				_exprs.SetPropValue(propKey, expr);
		}

		///<summary>
		/// Returns index of property in the values table
		///</summary>
		internal int GetPropIndex(int propKey)
		{
			// -1 when this style stores no value for the id; parents are not consulted.
			return _values.GetPropIndex(propKey);
		}

		///<summary>
		/// Returns property from the values table, or the calculated value of its expression
		///</summary>
		internal object InternalGetPropValue(int propKey, IScriptContext context)
		{
			// A value stored here wins, including a calculated one; otherwise, with a context, the
			// id's expression is evaluated unless its calculated bit is set, and a result
			// ParseValue cannot convert falls through; last, font attribute ids are derived from a
			// stored whole Font.
			int idx = GetPropIndex(propKey);

			if (idx != -1)
				return _values.Values[idx];

			if (context != null)
			{
				idx = GetPropExprIndex(propKey);

				if (idx != -1)
				{
					if (!_calculatedValues.IsBitSet(propKey))
					{
						object value;
						DependenciesEnum deps;

						string expr = _exprs.Values[idx];

						// The evaluated value is returned but not stored, so each call evaluates
						// the expression again; the reported dependencies are not used here.
						if (!string.IsNullOrEmpty(expr) && context.Document.ScriptEngine.Calculate(expr, context, out value, out deps))
						{
							value = ParseValue(context, value, s_PropDescs[propKey].Type);
							if (value != null)
								return value;
						}
					}
				}
			}

			// Also reached without a context, so the attributes of a stored Font are visible to
			// every caller.
			return GetFontPropValue(propKey);
		}

		internal void SetPropFlags(int propKey, bool calculated, bool dataDependent)
		{
			// Overwrites both bits, so false clears a mark left by an earlier calculation.
			_calculatedValues.SetBit(propKey, calculated);
			_dataDependentValues.SetBit(propKey, dataDependent);
		}

		/// <summary>
		/// Rebuilds a stored whole Font after one attribute changes, keeping its unit, character
		/// set and vertical flag; does nothing when no Font is stored. A style attribute adds or
		/// removes one flag: a Bold font with FontItalic set true becomes Bold|Italic, and then
		/// FontBold false leaves Italic.
		/// </summary>
		private void UpdateFont(int propKey, object value)
		{
			int propIndex = _values.GetPropIndex(c_propFont);

			if (propIndex == -1)
				return;

			System.Drawing.Font font = (System.Drawing.Font)_values.Values[propIndex];

			switch (propKey)
			{
				case c_propFontName:
					_values.SetPropValue(c_propFont, new System.Drawing.Font((string)value, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont));
					break;

				case c_propFontSize:
					_values.SetPropValue(c_propFont, new System.Drawing.Font(font.Name, (float)value, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont));
					break;

				case c_propFontBold:
				case c_propFontItalic:
				case c_propFontUnderline:
				case c_propFontStrikeout:
					System.Drawing.FontStyle fst = System.Drawing.FontStyle.Regular;
					switch (propKey)
					{
						case c_propFontBold:
							fst = System.Drawing.FontStyle.Bold;
							break;

						case c_propFontItalic:
							fst = System.Drawing.FontStyle.Italic;
							break;

						case c_propFontUnderline:
							fst = System.Drawing.FontStyle.Underline;
							break;

						case c_propFontStrikeout:
							fst = System.Drawing.FontStyle.Strikeout;
							break;
					}

					System.Drawing.FontStyle style = font.Style;
					if ((bool)value)
						style |= fst;
					else
						style &= ~fst;

					_values.SetPropValue(c_propFont, new System.Drawing.Font(font, style));
					break;
			}
		}

		/// <summary>
		/// Central writer: null deletes the stored value, a background image becomes or updates a
		/// DictionaryImageLink, font attributes also rebuild a stored Font, and everything else is
		/// stored as given. The flags are set last in every case, deletion included.
		/// </summary>
		internal void SetPropValue(int propKey, object value, bool calculated, bool dataDependent)
		{
			if (value == null)
			{
				_values.DeletePropValue(propKey);
			}
			else switch (propKey)
			{
				case Style.c_propBackgroundImage:
					DictionaryImageLink link;

					// An existing link on this style is reused and only its name or image is
					// assigned; otherwise a new link owned by this style is stored first.
					int oldIndex = GetPropIndex(c_propBackgroundImage);

					if (oldIndex != -1)
					{
						link = (DictionaryImageLink)Values.Values[oldIndex];
					}
					else
					{
						link = new DictionaryImageLink(this);
						_values.SetPropValue(propKey, link);
					}

					// Anything that is not a string is cast to Image, which matches what
					// ParseValue lets through for this id.
					if (value is string)
					{
						link.ItemName = (string)value;
					}
					else
					{
						link.Image = (System.Drawing.Image)value;
					}
					break;

				case Style.c_propFontName:
				case Style.c_propFontSize:
				case Style.c_propFontBold:
				case Style.c_propFontItalic:
				case Style.c_propFontUnderline:
				case Style.c_propFontStrikeout:
					_values.SetPropValue(propKey, value);
					UpdateFont(propKey, value);
					break;

				default:
					_values.SetPropValue(propKey, value);
					break;
			}
					
			SetPropFlags(propKey, calculated, dataDependent);
		}

		/// <summary>
		/// Plain assignment: the value is marked neither calculated nor data-dependent, which also
		/// clears such marks left by ResolveStyleProperties.
		/// </summary>
		internal void SetPropValue(int propKey, object value)
		{
			SetPropValue(propKey, value, false, false);
		}

		internal object GetDefaultPropValue(int propKey)
		{
			return s_PropDescs[propKey].DefaultValue;
		}

		///<summary>
		/// Returns property value, falling back to the default value
		///</summary>
		internal object GetPropValue(int propKey, IScriptContext context)
		{
			// Full lookup ending in the descriptor default; null only when that default is null,
			// as for borders, padding, spacing and brushes.
			object result = GetPropValueNoDef(propKey, context);

			if (result == null)
			{
				result = s_PropDescs[propKey].DefaultValue;
			}

			return result;
		}
		
		///<summary>
		/// Returns property value without default value.
		/// </summary>
		internal object GetPropValueNoDef(int propKey, IScriptContext context)
		{
			// Returns the first non-null value along the chain. For ambient TextColor with nothing
			// set anywhere: this style, the owner's override, the ambient parent recursively, the
			// owner's ambient value, then the style of the owner's ambient parent; all null, so
			// GetPropValue returns Colors.Black.
			object result;

			//
			// Priority #1 - value from this style
			//
			result = InternalGetPropValue(propKey, context);
			if (result != null)
				return result;

			//
			// Priority #2 - value from object in document overriding dictionary
			//
			if (_owner != null)
			{
				// The owner can override any id ahead of the parents, but not this style's own
				// value or expression, which were tried first.
				result = _owner.GetProp(propKey, context);
				
				if (result != null)
					return result;
			}

			//
			// Priority #3 - ambient values
			//
			Style parent;
			// The descriptor flag picks the chain; the two branches never mix, so an ambient id is
			// not looked up through Parent.
			if (s_PropDescs[propKey].Ambient)
			{
				//Check ambient value of ambient parent
				parent = AmbientParent;
				if (parent != null)
				{
					result = parent.GetPropValueNoDef(propKey, context);
					if (result != null)
						return result;
				}

				if (_owner != null)
				{
					//Check ambient value from document
					result = _owner.GetAmbientPropValue(propKey, context);
					if (result != null)
						return result;

					//Check ambient value of ambient parent object in document
					IStyleOwner ambientOwner = _owner.AmbientParent;

					// Its result is returned even when null, which ends the search there.
					if (ambientOwner != null)
					{
						return ambientOwner.Style.GetPropValueNoDef(propKey, context);
					}
				}
			}
			else
			{
				//Check value fron parent style
				parent = Parent;

				// Non-ambient ids pass down only through explicit Parent links and the owner's
				// non-ambient value.
				if (parent != null)
				{
					result = parent.GetPropValueNoDef(propKey, context);
					if (result != null)
						return result;
				}

				//Check value from document
				if (_owner != null)
				{
					result = _owner.GetNonAmbientPropValue(propKey, context);
					if (result != null)
						return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Same chain limited to styles: this style's value or expression, then AmbientParent or
		/// Parent recursively; owners are never asked and no default is applied.
		/// </summary>
		internal object GetPropValueNoDefTable(int propKey, IScriptContext context)
		{
			object result;

			result = InternalGetPropValue(propKey, context);
			if (result != null)
				return result;

			Style parent;

			if (s_PropDescs[propKey].Ambient)
			{
				//Check ambient value of ambient parent
				parent = AmbientParent;
				if (parent != null)
				{
					result = parent.GetPropValueNoDefTable(propKey, context);
					if (result != null)
						return result;
				}
			}
			else
			{
				//Check value fron parent style
				parent = Parent;

				if (parent != null)
				{
					result = parent.GetPropValueNoDefTable(propKey, context);
					if (result != null)
						return result;
				}
			}

			return null;
		}

		internal void DeletePropValue(int propKey)
		{
			_values.DeletePropValue(propKey);
		}

		#region Aggregate Values

		/// <summary>
		/// Returns true if some of shape fill properties is not default
		/// </summary>
		/// <returns></returns>
		internal bool IsHasShapeFill(IScriptContext context)
		{
			// A non-empty fill color or any fill brush counts, including inherited ones; the brush
			// default is null.
			if (!(GraphicsUtils.IsColorEmpty(GetShapeFillColor(context))))
				return true;

			if (GetShapeFillBrush(context) != null)
				return true;

			return false;
		}

		/// <summary>
		/// Returns true if some of grid line properties is not default
		/// </summary>
		/// <returns></returns>
		internal bool IsHasGridLines(IScriptContext context)
		{
			// Every grid line default is null, so even with the default fallback this is true only
			// when some style or owner in the chain sets a line.
			return (GetPropValue(Style.c_propGridLineLeft, context) != null
				    || GetPropValue(Style.c_propGridLineVert, context) != null
				    || GetPropValue(Style.c_propGridLineRight, context) != null
				    || GetPropValue(Style.c_propGridLineTop, context) != null
				    || GetPropValue(Style.c_propGridLineHorz, context) != null
				    || GetPropValue(Style.c_propGridLineBottom, context) != null);
		}

		/// <summary>
		/// Returns true if some of cell border properties is not default
		/// </summary>
		/// <returns></returns>
		internal bool IsHasBorders(IScriptContext context)
		{
			// Border defaults are null too, so a true result means a side is set somewhere in the
			// chain.
			return (GetPropValue(Style.c_propBorderLeft, context) != null ||
				GetPropValue(Style.c_propBorderTop, context) != null ||
				GetPropValue(Style.c_propBorderRight, context) != null ||
				GetPropValue(Style.c_propBorderBottom, context) != null);
		}

		/// <summary>
		/// Returns true if some of background properties is not default
		/// </summary>
		/// <returns></returns>
		internal bool IsHasBackground(IScriptContext context)
		{
			// Any of a non-empty back color, a brush or a background image link counts; brush and
			// image default to null, the color to Transparent.
			return (!GraphicsUtils.IsColorEmpty((Color)GetPropValue(Style.c_propBackColor, context))
				    || GetPropValue(Style.c_propBrush, context) != null
				    || GetPropValue(Style.c_propBackgroundImage, context) != null);
		}

		/// <summary>
		/// Returns true if the shadow is visible
		/// </summary>
		/// <returns></returns>
		internal bool IsShadowVisible(IScriptContext context)
		{
			// With defaults, transparency 100 makes this false at once; transparency 50 with the
			// default size 100 makes it true, while a size of 0 or below hides the shadow whatever
			// the transparency.
			float tr = (float)GetPropValue(Style.c_propShadowTransparency, context);
			if (tr >= 100.0f)
			{
				return false;
			}

			float size = (float)GetPropValue(Style.c_propShadowSize, context);
			if (size <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true if border corners is rouded.
		/// </summary>
		/// <returns></returns>
		internal bool IsBorderRound(IScriptContext context)
		{
			// GetBorderRadiusX and Y turn a missing radius into the empty length, so both radii
			// must be set and non-empty.
			LengthAbs rx = GetBorderRadiusX(context);

			if (rx.IsEmpty)
			{
				return false;
			}

			LengthAbs ry = GetBorderRadiusY(context);

			if (ry.IsEmpty)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Ignores owner, children and the flag bits; a style with only parent links is not empty.
		/// </summary>
		internal bool IsEmpty()
		{
			return _values.IsEmpty() && _exprs.IsEmpty() 
				&& _parent == null && _ambientParent == null;
		}

		#endregion

		/// <summary>
		/// Plain writes, so the four sides lose any calculated marks; their expressions are kept.
		/// </summary>
		internal void SetAllBorders(LineDef border)
		{
			SetPropValue(Style.c_propBorderLeft, border);
			SetPropValue(Style.c_propBorderTop, border);
			SetPropValue(Style.c_propBorderRight, border);
			SetPropValue(Style.c_propBorderBottom, border);
		}

		#region Get properties

		/// <summary>
		/// Gets image align components
		/// </summary>
		/// <returns></returns>
		internal ImageAlign GetImageAlign(IScriptContext context)
		{
			// Each of the seven reads goes through the full chain with this context; every default
			// in the block is non-null, so the casts always receive a value.
			return new ImageAlign(
				(ImageAlignHorzEnum)GetPropValue(Style.c_propImageAlignAlignHorz, context),
				(ImageAlignVertEnum)GetPropValue(Style.c_propImageAlignAlignVert, context),
				(bool)GetPropValue(Style.c_propImageAlignStretchHorz, context),
				(bool)GetPropValue(Style.c_propImageAlignStretchVert, context),
				(bool)GetPropValue(Style.c_propImageAlignKeepAspectRatio, context),
				(bool)GetPropValue(Style.c_propImageAlignTileHorz, context),
				(bool)GetPropValue(Style.c_propImageAlignTileVert, context));
		}

		/// <summary>
		/// Gets image background align components
		/// </summary>
		/// <returns></returns>
		internal ImageAlign GetBackgroundImageAlign(IScriptContext context)
		{
			// Same as GetImageAlign over the background block, which follows Parent rather than
			// AmbientParent.
			return new ImageAlign(
				(ImageAlignHorzEnum)GetPropValue(Style.c_propBackgroundImageAlignAlignHorz, context),
				(ImageAlignVertEnum)GetPropValue(Style.c_propBackgroundImageAlignAlignVert, context),
				(bool)GetPropValue(Style.c_propBackgroundImageAlignStretchHorz, context),
				(bool)GetPropValue(Style.c_propBackgroundImageAlignStretchVert, context),
				(bool)GetPropValue(Style.c_propBackgroundImageAlignKeepAspectRatio, context),
				(bool)GetPropValue(Style.c_propBackgroundImageAlignTileHorz, context),
				(bool)GetPropValue(Style.c_propBackgroundImageAlignTileVert, context));
		}

		/// <summary>
		/// Gets background image
		/// </summary>
		/// <returns></returns>
		internal DictionaryImageLink GetBackGroundImage(IScriptContext context)
		{
			// Null when no style in the chain holds a link, since the default is null.
			return (DictionaryImageLink)(GetPropValue(Style.c_propBackgroundImage, context));
		}

		/// <summary>
		/// Gets brush
		/// </summary>
		/// <returns></returns>
		internal System.Windows.Media.Brush GetBrush(IScriptContext context)
		{
			// Null means no brush is set anywhere; the default is null.
			return (System.Windows.Media.Brush)(GetPropValue(Style.c_propBrush, context));
		}

		/// <summary>
		/// Gets text color
		/// </summary>
		/// <returns></returns>
		internal System.Windows.Media.Color GetTextColor(IScriptContext context)
		{
			return (System.Windows.Media.Color)(GetPropValue(Style.c_propTextColor, context));
		}

		/// <summary>
		/// Gets back color
		/// </summary>
		/// <returns></returns>
		internal System.Windows.Media.Color GetBackColor(IScriptContext context)
		{
			return (System.Windows.Media.Color)(GetPropValue(Style.c_propBackColor, context));
		}

		/// <summary>
		/// Gets text angle
		/// </summary>
		/// <returns></returns>
		internal float GetTextAngle(IScriptContext context)
		{
			return (float)(GetPropValue(Style.c_propTextAngle, context));
		}

		/// <summary>
		/// Gets text horizontal alignment.
		/// </summary>
		/// <returns></returns>
		internal AlignHorzEnum GetTextAlignHorz(IScriptContext context)
		{
			return (AlignHorzEnum)(GetPropValue(Style.c_propTextAlignHorz, context));
		}

		/// <summary>
		/// Gets text vertical alignment.
		/// </summary>
		/// <returns></returns>
		internal AlignVertEnum GetTextAlignVert(IScriptContext context)
		{
			return (AlignVertEnum)(GetPropValue(Style.c_propTextAlignVert, context));
		}

		/// <summary>
		/// Gets amount of space between two consecutive lines of text
		/// </summary>
		/// <returns></returns>
		internal float GetLineSpacing(IScriptContext context)
		{
			return (float)(GetPropValue(Style.c_propLineSpacing, context));
		}

		/// <summary>
		/// Gets whether the text will be wrapped.
		/// </summary>
		/// <returns></returns>
		internal bool GetWordWrap(IScriptContext context)
		{
			return (bool)(GetPropValue(Style.c_propWordWrap, context));
		}

		/// <summary>
		/// Gets text position.
		/// </summary>
		/// <returns></returns>
		internal TextPositionEnum GetTextPosition(IScriptContext context)
		{
			return (TextPositionEnum)(GetPropValue(Style.c_propTextPosition, context));
		}

		/// <summary>
		/// Gets syntax and attributes for hyperlinks
		/// </summary>
		/// <returns></returns>
		internal C1HyperlinkAttrs GetHyperlinkAttrs(IScriptContext context)
		{
			return (C1HyperlinkAttrs)GetPropValue(Style.c_propHyperlinkAttrs, context);
		}

		/// <summary>
		/// Gets syntax and attributes for visited hyperlinks
		/// </summary>
		/// <returns></returns>
		internal C1HyperlinkAttrs GetVisitedHyperlinkAttrs(IScriptContext context)
		{
			return (C1HyperlinkAttrs)GetPropValue(Style.c_propVisitedHyperlinkAttrs, context);
		}

		/// <summary>
		/// Gets syntax and attributes for hyperlinks when mouse is over them
		/// </summary>
		/// <returns></returns>
		internal C1HyperlinkAttrs GetHoverHyperlinkAttrs(IScriptContext context)
		{
			return (C1HyperlinkAttrs)GetPropValue(Style.c_propHoverHyperlinkAttrs, context);
		}

		/// <summary>
		/// Gets syntax and attributes for hyperlinks when mouse is pressed on them
		/// </summary>
		/// <returns></returns>
		internal C1HyperlinkAttrs GetActiveHyperlinkAttrs(IScriptContext context)
		{
			return (C1HyperlinkAttrs)GetPropValue(Style.c_propActiveHyperlinkAttrs, context);
		}

		/// <summary>
		/// Gets whether to apply individual attributes to trailing space characters
		/// </summary>
		/// <returns></returns>
		internal bool GetMeasureTrailingSpaces(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propMeasureTrailingSpaces, null);
		}

		/// <summary>
		/// Gets font for output text using this style
		/// </summary>
		/// <returns></returns>
		internal System.Drawing.Font GetFont(IScriptContext context, out bool created)
		{
			// A Font stored on this style is returned as is and wins over separate attributes,
			// their expressions included. Otherwise the inherited or default font is the base, and
			// if any attribute resolves through the chain a new font replaces those parts and
			// created tells the caller to dispose it.
			created = false;

			if (_values.IsPropExists(Style.c_propFont))
				return (System.Drawing.Font)GetPropValue(Style.c_propFont, context);

			// Base font: an ancestor's or owner's whole Font, else the shared default from
			// s_PropDescs.
			System.Drawing.Font font = (System.Drawing.Font)GetPropValue(Style.c_propFont, context);

			//Check font-specified styles
			object fName = GetPropValueNoDef(Style.c_propFontName, context);
			object fSize = GetPropValueNoDef(Style.c_propFontSize, context);
			object fBold = GetPropValueNoDef(Style.c_propFontBold, context);
			object fItalic = GetPropValueNoDef(Style.c_propFontItalic, context);
			object fUnderline = GetPropValueNoDef(Style.c_propFontUnderline, context);
			object fStrikeout = GetPropValueNoDef(Style.c_propFontStrikeout, context);

			if (fName != null ||
				fSize != null ||
				fBold != null ||
				fItalic != null ||
				fStrikeout != null ||
				fUnderline != null)
			{
				// Each part comes from the resolved attribute when one exists, else from the base
				// font. Example: default base (10 pt regular) with FontBold true on a parent gives
				// BuildFont(c_DefFontName, 10, Bold, Point).
				System.Drawing.FontStyle fs = System.Drawing.FontStyle.Regular;

				string strFName = (fName == null ? font.Name : (string)fName);
				float fltFSize = (fSize == null ? font.Size : (float)fSize);

				if (fBold == null ? font.Bold : (bool)fBold)
					fs |= System.Drawing.FontStyle.Bold;

				if (fItalic == null ? font.Italic : (bool)fItalic)
					fs |= System.Drawing.FontStyle.Italic;

				if (fUnderline == null ? font.Underline : (bool)fUnderline)
					fs |= System.Drawing.FontStyle.Underline;

				if (fStrikeout == null ? font.Strikeout : (bool)fStrikeout)
					fs |= System.Drawing.FontStyle.Strikeout;
				
				created = true;
				// Always builds in points, whatever unit the base font used.
				return EmbeddedFontCollection.BuildFont(_owner.EmbeddedFonts, strFName, fltFSize, fs, System.Drawing.GraphicsUnit.Point);
			}

			return font;
		}

		/// <summary>
		/// Wraps the result so a using block disposes only a font built for this call.
		/// </summary>
		internal FontRef GetFont(IScriptContext context)
		{
			bool created;
			System.Drawing.Font font = GetFont(context, out created);
			return new FontRef(font, created);
		}

		/// <summary>
		/// Gets text underline flag.
		/// </summary>
		/// <returns></returns>
		internal bool GetFontUnderline(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propFontUnderline, context);
		}

		/// <summary>
		/// Gets font name.
		/// </summary>
		/// <returns></returns>
		internal string GetFontName(IScriptContext context)
		{
			return (string)GetPropValue(Style.c_propFontName, context);
		}

		/// <summary>
		/// Gets font size.
		/// </summary>
		/// <returns></returns>
		internal float GetFontSize(IScriptContext context)
		{
			return (float)GetPropValue(Style.c_propFontSize, context);
		}

		/// <summary>
		/// Gets font bold flag.
		/// </summary>
		/// <returns></returns>
		internal bool GetFontBold(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propFontBold, context);
		}

		/// <summary>
		/// Gets font italic flag.
		/// </summary>
		/// <returns></returns>
		internal bool GetFontItalic(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propFontItalic, context);
		}

		/// <summary>
		/// Gets font strikeout flag.
		/// </summary>
		/// <returns></returns>
		internal bool GetFontStrikeout(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propFontStrikeout, context);
		}

		/// <summary>
		/// Gets left padding of cell from border to cell content.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetPaddingLeft(IScriptContext context)
		{
			// Padding defaults are null, so this returns LengthAbs.Predefined.Empty when nothing
			// in the chain sets a value; the same holds for the other padding and spacing getters
			// below.
			LengthAbs res = (LengthAbs) GetPropValue(Style.c_propPaddingLeft, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets top padding of cell from border to cell content.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetPaddingTop(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propPaddingTop, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets right padding of cell from border to cell content.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetPaddingRight(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propPaddingRight, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets bottom padding of cell from border to cell content.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetPaddingBottom(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propPaddingBottom, context);
			if (res != null)
				return res;
	
			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets left spacing of cell from others cells.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetSpacingLeft(IScriptContext context)
		{
			// Spacing follows the same null-to-empty rule as padding and, being non-ambient,
			// inherits only through Parent.
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propSpacingLeft, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets top spacing of cell from others cells.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetSpacingTop(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propSpacingTop, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets right spacing of cell from others cells.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetSpacingRight(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propSpacingRight, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets bottom spacing of cell from others cells.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetSpacingBottom(IScriptContext context)
		{
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propSpacingBottom, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets border left
		/// </summary>
		/// <returns></returns>
		internal LineDef GetBorderLeft(IScriptContext context)
		{
			// Border defaults are null, so callers get null for a side set nowhere in the chain.
			return (LineDef)GetPropValue(Style.c_propBorderLeft, context);
		}

		/// <summary>
		/// Gets border top
		/// </summary>
		/// <returns></returns>
		internal LineDef GetBorderTop(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propBorderTop, context);
		}

		/// <summary>
		/// Gets border right
		/// </summary>
		/// <returns></returns>
		internal LineDef GetBorderRight(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propBorderRight, context);
		}

		/// <summary>
		/// Gets border bottom
		/// </summary>
		/// <returns></returns>
		internal LineDef GetBorderBottom(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propBorderBottom, context);
		}

		/// <summary>
		/// Gets border corners radius X
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetBorderRadiusX(IScriptContext context)
		{
			// A missing radius becomes the empty length, which IsBorderRound treats as not round.
			LengthAbs result = (LengthAbs)(GetPropValue(Style.c_propBorderRadiusX, context));

			if (result != null)
				return result;
			
			return LengthAbs.Predefined.Empty;

		}

		/// <summary>
		/// Gets border corners radius Y
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetBorderRadiusY(IScriptContext context)
		{
			LengthAbs result = (LengthAbs)(GetPropValue(Style.c_propBorderRadiusY, context));

			if (result != null)
				return result;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets grid line left
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineLeft(IScriptContext context)
		{
			// Grid line getters return null for a line set nowhere in the chain.
			return (LineDef)GetPropValue(Style.c_propGridLineLeft, context);
		}

		/// <summary>
		/// Gets grid line top
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineTop(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propGridLineTop, context);
		}

		/// <summary>
		/// Gets grid line right
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineRight(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propGridLineRight, context);
		}

		/// <summary>
		/// Gets grid line bottom
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineBottom(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propGridLineBottom, context);
		}

		/// <summary>
		/// Gets grid line horz
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineHorz(IScriptContext context)
		{
			return (LineDef) GetPropValue(Style.c_propGridLineHorz, context);
		}

		/// <summary>
		/// Gets grid line vert
		/// </summary>
		/// <returns></returns>
		internal LineDef GetGridLineVert(IScriptContext context)
		{
			return (LineDef)GetPropValue(Style.c_propGridLineVert, context);
		}

		/// <summary>
		/// Gets whether to treat the last line of a paragraph not not the end of a paragraph for justify.
		/// </summary>
		/// <returns></returns>
		internal bool GetJustifyLastLine(IScriptContext context)
		{
			// The flag as stored, with no inversion.
			return (bool)GetPropValue(Style.c_propTreatLastLineNotEndOfParagraph, context);
		}

		/// <summary>
		/// Gets whether or not to justify all the lines in a paragraph except the last line.
		/// </summary>
		/// <returns></returns>
		internal bool GetJustifyEndOfLines(IScriptContext context)
		{
			// Inverts the stored EolIsEndOfParagraph flag, matching the JustifyEndOfLines
			// property.
			return !(bool)GetPropValue(Style.c_propEolIsEndOfParagraph, context);
		}

		/// <summary>
		/// Gets whether the automatic hyphenation algorithm will be used for text measuring.
		/// </summary>
		internal HyphenationModeEnum GetHyphenationMode(IScriptContext context)
		{
			return (HyphenationModeEnum)GetPropValue(Style.c_propHyphenationMode, context);
		}

		/// <summary>
		/// Gets character spacing.
		/// </summary>
		/// <returns></returns>
		internal LengthAbs GetCharSpacing(IScriptContext context)
		{
			// The default is already the empty length, so the null check matters only when a null
			// is reached some other way.
			LengthAbs res = (LengthAbs)GetPropValue(Style.c_propCharSpacing, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		/// <summary>
		/// Gets character width in percents.
		/// </summary>
		/// <returns></returns>
		internal float GetCharWidth(IScriptContext context)
		{
			// Percentage of normal width; 100 by default.
			return (float)GetPropValue(Style.c_propCharWidth, context);
		}

		/// <summary>
		/// Gets the minimal number of lines which can be left at the end of a page.
		/// </summary>
		/// <returns></returns>
		internal int GetMinOrphanLines(IScriptContext context)
		{
			// 0 by default from s_PropDescs.
			return (int)GetPropValue(Style.c_propMinOrphanLines, context);
		}

		/// <summary>
		/// Gets client area only flag.
		/// </summary>
		/// <returns></returns>
		internal bool GetClientAreaOnly(IScriptContext context)
		{
			return (bool)GetPropValue(Style.c_propClientAreaOnly, context);
		}

		/// <summary>
		/// Gets brush for filling shapes.
		/// </summary>
		/// <returns></returns>
		internal Brush GetShapeFillBrush(IScriptContext context)
		{
			// Null default, so no shape brush unless set in the chain.
			return (Brush)GetPropValue(Style.c_propShapeFillBrush, context);
		}

		/// <summary>
		/// Gets color for filling shapes.
		/// </summary>
		/// <returns></returns>
		internal Color GetShapeFillColor(IScriptContext context)
		{
			// Transparent by default from s_PropDescs.
			return (Color)GetPropValue(Style.c_propShapeFillColor, context);
		}

		/// <summary>
		/// Gets shape line.
		/// </summary>
		/// <returns></returns>
		internal LineDef GetShapeLine(IScriptContext context)
		{
			// Falls back to LineDef.Default, not null, unlike the border and grid line ids.
			return (LineDef)GetPropValue(Style.c_propShapeLine, context);
		}

		/// <summary>
		/// Gets horizontal flow content alignment.
		/// </summary>
		/// <returns></returns>
		internal FlowAlignEnum GetFlowAlign(IScriptContext context)
		{
			// FlowAlignEnum.Default unless set; the children variant below defaults to
			// FlowAlignEnum.Near instead.
			return (FlowAlignEnum)GetPropValue(Style.c_propFlowAlign, context);
		}

		/// <summary>
		/// Gets horizontal flow content alignment for children.
		/// </summary>
		/// <returns></returns>
		internal FlowAlignEnum GetFlowAlignChildren(IScriptContext context)
		{
			return (FlowAlignEnum)GetPropValue(Style.c_propFlowAlignChildren, context);
		}

		/// <summary>
		/// Gets text indentation for paragraphs.
		/// Percentage lengths affect the appearance of the first line only.
		/// </summary>
		/// <returns></returns>
		internal LengthBase GetTextIndent(IScriptContext context)
		{
			// Keeps any LengthBase, not only absolute lengths, so the fallback is typed LengthBase
			// here.
			LengthBase res = (LengthBase)GetPropValue(Style.c_propTextIndent, context);
			if (res != null)
				return res;

			return LengthAbs.Predefined.Empty;
		}

		#endregion //Get properties

	#endregion Internal functions

		#region Scripting

		/// <summary>
		/// Last-resort conversion: first asks the value's own converter to convert to the target
		/// type, then the target type's converter to convert from the value's type; any exception,
		/// or neither being able, yields null, which callers treat as an unusable result.
		/// </summary>
		private static object ParseWithTypeConverter(IScriptContext context, object obj, Type type)
		{
			try
			{
				TypeConverter converter = TypeDescriptor.GetConverter(obj);

				if (converter != null && converter.CanConvertTo(type))
				{
					return converter.ConvertTo(obj, type);
				}

				converter = TypeDescriptor.GetConverter(type);

				if (converter != null && converter.CanConvertFrom(obj.GetType()))
				{
					return converter.ConvertFrom(obj);
				}
			}
			catch
			{
				return null;
			}

			return null;
		}

		/// <summary>
		/// Numbers are narrowed to float; strings are tried with the current culture and then with
		/// the invariant culture and any number style, so "2" gives 2f; anything else goes to the
		/// type converters.
		/// </summary>
		private static object ParseFloat(IScriptContext context, object obj)
		{
			if (Utils.IsNumber(obj))
			{
				return (float)Utils.AsNumber(obj);
			}

			string str = obj as string;

			if (str != null)
			{
				float val;

				if (float.TryParse(str, out val))
					return val;

				if (float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
					return val;
			}

			return ParseWithTypeConverter(context, obj, typeof(float));
		}

		/// <summary>
		/// A number is cast to int, which truncates: 3.9 gives 3; strings follow the same two-pass
		/// parse as ParseFloat.
		/// </summary>
		private static object ParseInt(IScriptContext context, object obj)
		{
			if (Utils.IsNumber(obj))
			{
				return (int)Utils.AsNumber(obj);
			}

			string str = obj as string;

			if (str != null)
			{
				int val;

				if (int.TryParse(str, out val))
					return val;

				if (int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val))
					return val;
			}

			return ParseWithTypeConverter(context, obj, typeof(int));
		}

		/// <summary>
		/// A number is truncated to int before the zero test, so 0.7 gives false and 2 gives true;
		/// strings such as "true" are left to the bool converter.
		/// </summary>
		private static object ParseBool(IScriptContext context, object obj)
		{
			if (Utils.IsNumber(obj))
			{
				return ((int)Utils.AsNumber(obj) != 0);
			}

			return ParseWithTypeConverter(context, obj, typeof(bool));
		}

		/// <summary>
		/// A bare number becomes a length in the document's default unit; a string is parsed by
		/// LengthBase.ParseLengthAbs with that default unit passed in as the starting unit.
		/// </summary>
		private static object ParseLengthAbs(IScriptContext context, object obj)
		{
			if (Utils.IsNumber(obj))
			{
				return new LengthAbs(Utils.AsNumber(obj), context.Document.DefaultUnit);
			}

			string str = obj as string;

			if (str != null)
			{
				double val = 0;
				UnitTypeEnum unit = context.Document.DefaultUnit;

				if (LengthBase.ParseLengthAbs(str, false, ref val, ref unit))
				{
					return new LengthAbs(val, unit);
				}
			}

			return ParseWithTypeConverter(context, obj, typeof(bool));
		}

		/// <summary>
		/// Unlike ParseLengthAbs, a string goes through LengthBase.Parse, which may return any
		/// LengthBase kind; a number still becomes an absolute length in the default unit.
		/// </summary>
		private static object ParseLengthBase(IScriptContext context, object obj)
		{
			if (Utils.IsNumber(obj))
			{
				return new LengthAbs(Utils.AsNumber(obj), context.Document.DefaultUnit);
			}

			string str = obj as string;

			if (str != null)
			{
				LengthBase res = LengthBase.Parse(str, false);

				if (res != null)
					return res;
			}

			return ParseWithTypeConverter(context, obj, typeof(bool));
		}

		/// <summary>
		/// Matches enum member names case-insensitively, so "left" gives AlignHorzEnum.Left for
		/// that type; a failed parse is swallowed and the type converters get a try.
		/// </summary>
		private static object ParseEnum(IScriptContext context, object obj, Type type)
		{
			string str = obj as string;

			if (str != null)
			{
				try
				{
					return Enum.Parse(type, str, true);
				}
				catch
				{
				}
			}
			
			return ParseWithTypeConverter(context, obj, type);
		}

		/// <summary>
		/// Converts an expression result to the descriptor type of the target id: an instance of
		/// that type or a subtype passes through; for the background image only a string or Image
		/// is allowed and is left for SetPropValue to wrap; float, int, bool, both length types and
		/// enums have their own parsers; anything else goes to the converters. Null means unusable.
		/// </summary>
		private static object ParseValue(IScriptContext context, object obj, Type type)
		{
			if (obj == null)
				return null;

			Type objType = obj.GetType();

			if (objType == type)
				return obj;

			if (type.IsAssignableFrom(objType))
				return obj;

			if (type == typeof(DictionaryImageLink))
			{
				if (!(obj is string) && !(obj is System.Drawing.Image))
				{
					return null;
				}

				return obj;
			}

			if (type == typeof(float))
			{
				return ParseFloat(context, obj);
			}

			if (type == typeof(int))
			{
				return ParseInt(context, obj);
			}

			if (type == typeof(bool))
			{
				return ParseBool(context, obj);
			}

			if (type == typeof(LengthAbs))
			{
				return ParseLengthAbs(context, obj);
			}

			if (type == typeof(LengthBase))
			{
				return ParseLengthBase(context, obj);
			}

			if (type.IsEnum)
			{
				return ParseEnum(context, obj, type);
			}

			return ParseWithTypeConverter(context, obj, type);
		}

		/// <summary>
		/// Evaluates each expression of source and stores every usable result in dest as a
		/// calculated value, marked data-dependent when the script engine reports a data
		/// dependency; source and dest may be the same style. A result of the wrong type adds a
		/// scripting warning to the document; a failed evaluation or null result is skipped
		/// silently.
		/// </summary>
		internal static void ResolveStyleProperties(IScriptContext context, Style source, Style dest)
		{
			if (source == null || source.Exprs.IsEmpty())
				return;

			for (int i = 0; i < source.Exprs.Keys.Length; ++i)
			{
				string expr = source.Exprs.Values[i];

				object value;
				DependenciesEnum deps;

				bool ok = context.Document.ScriptEngine.Calculate(expr, context, out value, out deps);

				if (ok && value != null)
				{
					object originalValue = value;
					value = ParseValue(context, value, s_PropDescs[source.Exprs.Keys[i]].Type);

					if (value != null)
					{
						// Going through SetPropValue means font attributes also update a stored
						// Font and image names or images become links.
						dest.SetPropValue(source.Exprs.Keys[i], value, true, (deps & DependenciesEnum.DependsOnData) != 0);
					}
					else
					{
						// The warning names the original value, its runtime type, the property
						// name and the expected type.
						context.Document.AddWarning(GenerateErrorEnum.Scripting, context as IDocumentLocation, 
							string.Format(Strings.Style.Errors.InvalidExprValue, originalValue, originalValue.GetType(), s_PropDescs[source.Exprs.Keys[i]].Name, s_PropDescs[source.Exprs.Keys[i]].Type));
					}
				}
			}

			// Children are resolved in place only when resolving in place; when writing into a
			// separate dest, the children's expressions are not processed here.
			if (source.HasChildren && source == dest)
			{
				// if we're modifying a style in place then we
				// need to update the parent styles.

				for (int i = 0; i < source.Children.Count; ++i)
				{
					ResolveStyleProperties(context, source.Children[i], source.Children[i]);
				}
			}
		}
		#endregion Scripting

		/// <summary>
		/// Serialized as a reference; the setter goes through Parent so the referenced style's
		/// child count is updated on load.
		/// </summary>
		[XmlAttribute("Parent")]
		[C1Reference()]
		Style SerializeParent
		{
			get { return _parent; }
			set { Parent = value; }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeParent()
		{
			return (_parent != null);
		}

		/// <summary>
		/// Same treatment as SerializeParent for the ambient chain.
		/// </summary>
		[XmlAttribute("AmbientParent")]
		[C1Reference()]
		Style SerializeAmbientParent
		{
			get { return _ambientParent; }
			set { AmbientParent = value; }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeAmbientParent()
		{
			return (_ambientParent != null);
		}

		/// <summary>
		/// These private members map each locally stored value to an XML attribute or element;
		/// getters read with GetProp, and the paired ShouldSerialize methods report whether the id
		/// has a stored value, which also keeps the value-type casts from meeting null.
		/// </summary>
		[XmlAttribute("SpacingLeft")]
		private LengthBase _spacingLeft
		{
			get { return (LengthBase) GetProp(Style.c_propSpacingLeft); }
			// The setter uses SetProp, so values load without flag changes and without the
			// conversions SetPropValue applies.
			set { SetProp(Style.c_propSpacingLeft, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSpacingLeft()
		{
			return (GetPropIndex(Style.c_propSpacingLeft) != -1);
		}

		[XmlAttribute("SpacingRight")]
		private LengthBase _spacingRight
		{
			get { return (LengthBase)GetProp(Style.c_propSpacingRight); }
			set { SetProp(Style.c_propSpacingRight, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSpacingRight()
		{
			return (GetPropIndex(Style.c_propSpacingRight) != -1);
		}

		[XmlAttribute("SpacingTop")]
		private LengthBase _spacingTop
		{
			get { return (LengthBase)GetProp(Style.c_propSpacingTop); }
			set { SetProp(Style.c_propSpacingTop, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSpacingTop()
		{
			return (GetPropIndex(Style.c_propSpacingTop) != -1);
		}

		[XmlAttribute("SpacingBottom")]
		private LengthBase _spacingBottom
		{
			get { return (LengthBase)GetProp(Style.c_propSpacingBottom); }
			set { SetProp(Style.c_propSpacingBottom, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeSpacingBottom()
		{
			return (GetPropIndex(Style.c_propSpacingBottom) != -1);
		}

		[XmlAttribute("PaddingLeft")]
		private LengthBase _paddingLeft
		{
			get { return (LengthBase)GetProp(Style.c_propPaddingLeft); }
			set { SetProp(Style.c_propPaddingLeft, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializePaddingLeft()
		{
			return (GetPropIndex(Style.c_propPaddingLeft) != -1);
		}

		[XmlAttribute("PaddingRight")]
		private LengthBase _paddingRight
		{
			get { return (LengthBase)GetProp(Style.c_propPaddingRight); }
			set { SetProp(Style.c_propPaddingRight, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializePaddingRight()
		{
			return (GetPropIndex(Style.c_propPaddingRight) != -1);
		}

		[XmlAttribute("PaddingTop")]
		private LengthBase _paddingTop
		{
			get { return (LengthBase)GetProp(Style.c_propPaddingTop); }
			set { SetProp(Style.c_propPaddingTop, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializePaddingTop()
		{
			return (GetPropIndex(Style.c_propPaddingTop) != -1);
		}

		[XmlAttribute("PaddingBottom")]
		private LengthBase _paddingBottom
		{
			get { return (LengthBase)GetProp(Style.c_propPaddingBottom); }
			set { SetProp(Style.c_propPaddingBottom, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializePaddingBottom()
		{
			return (GetPropIndex(Style.c_propPaddingBottom) != -1);
		}

		[XmlAttribute("BorderLeft")]
		private LineDef _borderLeft
		{
			get { return (LineDef)GetProp(Style.c_propBorderLeft); }
			set { SetProp(Style.c_propBorderLeft, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderLeft()
		{
			return (GetPropIndex(Style.c_propBorderLeft) != -1);
		}

		[XmlAttribute("BorderRight")]
		private LineDef _borderRight
		{
			get { return (LineDef)GetProp(Style.c_propBorderRight); }
			set { SetProp(Style.c_propBorderRight, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderRight()
		{
			return (GetPropIndex(Style.c_propBorderRight) != -1);
		}

		[XmlAttribute("BorderTop")]
		private LineDef _borderTop
		{
			get { return (LineDef)GetProp(Style.c_propBorderTop); }
			set { SetProp(Style.c_propBorderTop, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderTop()
		{
			return (GetPropIndex(Style.c_propBorderTop) != -1);
		}

		[XmlAttribute("BorderBottom")]
		private LineDef _borderBottom
		{
			get { return (LineDef)GetProp(Style.c_propBorderBottom); }
			set { SetProp(Style.c_propBorderBottom, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderBottom()
		{
			return (GetPropIndex(Style.c_propBorderBottom) != -1);
		}

		[XmlAttribute("BorderRadiusX")]
		private LengthBase _borderRadiusX
		{
			get { return (LengthBase)GetProp(Style.c_propBorderRadiusX); }
			set { SetProp(Style.c_propBorderRadiusX, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderRadiusX()
		{
			return (GetPropIndex(Style.c_propBorderRadiusX) != -1);
		}

		[XmlAttribute("BorderRadiusY")]
		private LengthBase _borderRadiusY
		{
			get { return (LengthBase)GetProp(Style.c_propBorderRadiusY); }
			set { SetProp(Style.c_propBorderRadiusY, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBorderRadiusY()
		{
			return (GetPropIndex(Style.c_propBorderRadiusY) != -1);
		}

		/// <summary>
		/// The XML names use the IA_ and BIA_ prefixes, while the descriptor names used by
		/// CalculatedValues and Exprs spell the property names out in full.
		/// </summary>
		[XmlAttribute("IA_AlignHorz")]
		private ImageAlignHorzEnum _imageAlign_AlignHorz
		{
			get { return (ImageAlignHorzEnum)GetProp(Style.c_propImageAlignAlignHorz); }
			set { SetProp(Style.c_propImageAlignAlignHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_AlignHorz()
		{
			return (GetPropIndex(Style.c_propImageAlignAlignHorz) != -1);
		}

		[XmlAttribute("IA_AlignVert")]
		private ImageAlignVertEnum _imageAlign_AlignVert
		{
			get { return (ImageAlignVertEnum)GetProp(Style.c_propImageAlignAlignVert); }
			set { SetProp(Style.c_propImageAlignAlignVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_AlignVert()
		{
			return (GetPropIndex(Style.c_propImageAlignAlignVert) != -1);
		}

		[XmlAttribute("IA_StretchHorz")]
		private bool _imageAlign_StretchHorz
		{
			get { return (bool)GetProp(Style.c_propImageAlignStretchHorz); }
			set { SetProp(Style.c_propImageAlignStretchHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_StretchHorz()
		{
			return (GetPropIndex(Style.c_propImageAlignStretchHorz) != -1);
		}

		[XmlAttribute("IA_StretchVert")]
		private bool _imageAlign_StretchVert
		{
			get { return (bool)GetProp(Style.c_propImageAlignStretchVert); }
			set { SetProp(Style.c_propImageAlignStretchVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_StretchVert()
		{
			return (GetPropIndex(Style.c_propImageAlignStretchVert) != -1);
		}

		[XmlAttribute("IA_KeepAspectRatio")]
		private bool _imageAlign_KeepAspectRatio
		{
			get { return (bool)GetProp(Style.c_propImageAlignKeepAspectRatio); }
			set { SetProp(Style.c_propImageAlignKeepAspectRatio, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_KeepAspectRatio()
		{
			return (GetPropIndex(Style.c_propImageAlignKeepAspectRatio) != -1);
		}

		[XmlAttribute("IA_TileHorz")]
		private bool _imageAlign_TileHorz
		{
			get { return (bool)GetProp(Style.c_propImageAlignTileHorz); }
			set { SetProp(Style.c_propImageAlignTileHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_TileHorz()
		{
			return (GetPropIndex(Style.c_propImageAlignTileHorz) != -1);
		}

		[XmlAttribute("IA_TileVert")]
		private bool _imageAlign_TileVert
		{
			get { return (bool)GetProp(Style.c_propImageAlignTileVert); }
			set { SetProp(Style.c_propImageAlignTileVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeIA_TileVert()
		{
			return (GetPropIndex(Style.c_propImageAlignTileVert) != -1);
		}

		[XmlAttribute("BIA_AlignHorz")]
		private ImageAlignHorzEnum _backgroundImageAlign_AlignHorz
		{
			get { return (ImageAlignHorzEnum)GetProp(Style.c_propBackgroundImageAlignAlignHorz); }
			set { SetProp(Style.c_propBackgroundImageAlignAlignHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_AlignHorz()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignAlignHorz) != -1);
		}

		[XmlAttribute("BIA_AlignVert")]
		private ImageAlignVertEnum _backgroundImageAlign_AlignVert
		{
			get { return (ImageAlignVertEnum)GetProp(Style.c_propBackgroundImageAlignAlignVert); }
			set { SetProp(Style.c_propBackgroundImageAlignAlignVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_AlignVert()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignAlignVert) != -1);
		}

		[XmlAttribute("BIA_StretchHorz")]
		private bool _backgroundImageAlign_StretchHorz
		{
			get { return (bool)GetProp(Style.c_propBackgroundImageAlignStretchHorz); }
			set { SetProp(Style.c_propBackgroundImageAlignStretchHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_StretchHorz()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignStretchHorz) != -1);
		}

		[XmlAttribute("BIA_StretchVert")]
		private bool _backgroundImageAlign_StretchVert
		{
			get { return (bool)GetProp(Style.c_propBackgroundImageAlignStretchVert); }
			set { SetProp(Style.c_propBackgroundImageAlignStretchVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_StretchVert()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignStretchVert) != -1);
		}

		[XmlAttribute("BIA_KeepAspectRatio")]
		private bool _backgroundImageAlign_KeepAspectRatio
		{
			get { return (bool)GetProp(Style.c_propBackgroundImageAlignKeepAspectRatio); }
			set { SetProp(Style.c_propBackgroundImageAlignKeepAspectRatio, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_KeepAspectRatio()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignKeepAspectRatio) != -1);
		}

		[XmlAttribute("BIA_TileHorz")]
		private bool _backgroundImageAlign_TileHorz
		{
			get { return (bool)GetProp(Style.c_propBackgroundImageAlignTileHorz); }
			set { SetProp(Style.c_propBackgroundImageAlignTileHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_TileHorz()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignTileHorz) != -1);
		}

		[XmlAttribute("BIA_TileVert")]
		private bool _backgroundImageAlign_TileVert
		{
			get { return (bool)GetProp(Style.c_propBackgroundImageAlignTileVert); }
			set { SetProp(Style.c_propBackgroundImageAlignTileVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBIA_TileVert()
		{
			return (GetPropIndex(Style.c_propBackgroundImageAlignTileVert) != -1);
		}

		/// <summary>
		/// Stores the link object itself, bypassing the string and Image handling in SetPropValue.
		/// </summary>
		[XmlElement("BackgroundImage")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private DictionaryImageLink _backgroundImage
		{
			get { return (DictionaryImageLink)GetProp(Style.c_propBackgroundImage); }
			set { SetProp(Style.c_propBackgroundImage, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBackgroundImage()
		{
			return (GetPropIndex(Style.c_propBackgroundImage) != -1);
		}

		[XmlElement("Brush")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DBrush _brush
		{
			get
			{
				// Converts the stored WPF brush to a drawing brush, wraps it in C1DBrush for XML
				// and disposes the intermediate brush; the setter runs the reverse path.
				using (var dBrush = Utils.FromWpfBrush((Brush)GetProp(Style.c_propBrush)))
					return new C1DBrush(dBrush);
			}
			set
			{
				using (var dBrush = value.BuildBrush())
					SetProp(Style.c_propBrush, Utils.ToWpfBrush(dBrush));
			}
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBrush()
		{
			return (GetPropIndex(Style.c_propBrush) != -1);
		}

		/// <summary>
		/// Written as an attribute; the getter's cast needs a stored value, which
		/// ShouldSerializeTextColor checks for.
		/// </summary>
		[XmlAttribute("TextColor")]
		private Color _textColor
		{
			get { return (Color)GetProp(Style.c_propTextColor); }
			set { SetProp(Style.c_propTextColor, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextColor()
		{
			return (GetPropIndex(Style.c_propTextColor) != -1);
		}

		[XmlAttribute("TextAngle")]
		private float _textAngle
		{
			get { return (float)GetProp(Style.c_propTextAngle); }
			set { SetProp(Style.c_propTextAngle, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextAngle()
		{
			return (GetPropIndex(Style.c_propTextAngle) != -1);
		}

		[XmlAttribute("TextAlignHorz")]
		private AlignHorzEnum _textAlignHorz
		{
			get { return (AlignHorzEnum)GetProp(Style.c_propTextAlignHorz); }
			set { SetProp(Style.c_propTextAlignHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextAlignHorz()
		{
			return (GetPropIndex(Style.c_propTextAlignHorz) != -1);
		}

		[XmlAttribute("TextAlignVert")]
		private AlignVertEnum _textAlignVert
		{
			get { return (AlignVertEnum)GetProp(Style.c_propTextAlignVert); }
			set { SetProp(Style.c_propTextAlignVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextAlignVert()
		{
			return (GetPropIndex(Style.c_propTextAlignVert) != -1);
		}

		[XmlAttribute("LineSpacing")]
		private float _lineSpacing
		{
			get { return (float)GetProp(Style.c_propLineSpacing); }
			set { SetProp(Style.c_propLineSpacing, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeLineSpacing()
		{
			return (GetPropIndex(Style.c_propLineSpacing) != -1);
		}

		[XmlAttribute("WordWrap")]
		private bool _wordWrap
		{
			get { return (bool)GetProp(Style.c_propWordWrap); }
			set { SetProp(Style.c_propWordWrap, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeWordWrap()
		{
			return (GetPropIndex(Style.c_propWordWrap) != -1);
		}

		[XmlAttribute("TextPosition")]
		private TextPositionEnum _textPosition
		{
			get { return (TextPositionEnum)GetProp(Style.c_propTextPosition); }
			set { SetProp(Style.c_propTextPosition, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextPosition()
		{
			return (GetPropIndex(Style.c_propTextPosition) != -1);
		}

		[XmlAttribute("TreatLastLineNotEndOfParagraph")]
		private bool _treatLastLineNotEndOfParagraph
		{
			get { return (bool)GetProp(Style.c_propTreatLastLineNotEndOfParagraph); }
			set { SetProp(Style.c_propTreatLastLineNotEndOfParagraph, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTreatLastLineNotEndOfParagraph()
		{
			return (GetPropIndex(Style.c_propTreatLastLineNotEndOfParagraph) != -1);
		}

		[XmlAttribute("EolIsEndOfParagraph")]
		private bool _eolIsEndOfParagraph
		{
			get { return (bool)GetProp(Style.c_propEolIsEndOfParagraph); }
			set { SetProp(Style.c_propEolIsEndOfParagraph, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeEolIsEndOfParagraph()
		{
			return (GetPropIndex(Style.c_propEolIsEndOfParagraph) != -1);
		}

		[XmlAttribute("MeasureTrailingSpaces")]
		private bool _measureTrailingSpaces
		{
			get { return (bool)GetProp(Style.c_propMeasureTrailingSpaces); }
			set { SetProp(Style.c_propMeasureTrailingSpaces, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeMeasureTrailingSpaces()
		{
			return (GetPropIndex(Style.c_propMeasureTrailingSpaces) != -1);
		}

		[XmlAttribute("BackColor")]
		private Color _backColor
		{
			get { return (Color)GetProp(Style.c_propBackColor); }
			set { SetProp(Style.c_propBackColor, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeBackColor()
		{
			return (GetPropIndex(Style.c_propBackColor) != -1);
		}

		/// <summary>
		/// Hyperlink attribute sets are written as elements rather than attributes.
		/// </summary>
		[XmlElement("ActiveHyperlinkAttrs")]
		private C1HyperlinkAttrs _activeHyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetProp(Style.c_propActiveHyperlinkAttrs); }
			set { SetProp(Style.c_propActiveHyperlinkAttrs, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeActiveHyperlinkAttrs()
		{
			return (GetPropIndex(Style.c_propActiveHyperlinkAttrs) != -1);
		}

		[XmlElement("HyperlinkAttrs")]
		private C1HyperlinkAttrs _hyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetProp(Style.c_propHyperlinkAttrs); }
			set { SetProp(Style.c_propHyperlinkAttrs, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeHyperlinkAttrs()
		{
			return (GetPropIndex(Style.c_propHyperlinkAttrs) != -1);
		}

		[XmlElement("VisitedHyperlinkAttrs")]
		private C1HyperlinkAttrs _visitedHyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetProp(Style.c_propVisitedHyperlinkAttrs); }
			set { SetProp(Style.c_propVisitedHyperlinkAttrs, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeVisitedHyperlinkAttrs()
		{
			return (GetPropIndex(Style.c_propVisitedHyperlinkAttrs) != -1);
		}

		[XmlElement("HoverHyperlinkAttrs")]
		private C1HyperlinkAttrs _hoverHyperlinkAttrs
		{
			get { return (C1HyperlinkAttrs)GetProp(Style.c_propHoverHyperlinkAttrs); }
			set { SetProp(Style.c_propHoverHyperlinkAttrs, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeHoverHyperlinkAttrs()
		{
			return (GetPropIndex(Style.c_propHoverHyperlinkAttrs) != -1);
		}

		/// <summary>
		/// Value-type attribute like the others; written only when this style stores it.
		/// </summary>
		[XmlAttribute("MinOrphanLines")]
		private int _minOrphanLines
		{
			get { return (int)GetProp(Style.c_propMinOrphanLines); }
			set { SetProp(Style.c_propMinOrphanLines, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeMinOrphanLines()
		{
			return (GetPropIndex(Style.c_propMinOrphanLines) != -1);
		}

		[XmlAttribute("ClientAreaOnly")]
		private bool _clientAreaOnly
		{
			get { return (bool)GetProp(Style.c_propClientAreaOnly); }
			set { SetProp(Style.c_propClientAreaOnly, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeClientAreaOnly()
		{
			return (GetPropIndex(Style.c_propClientAreaOnly) != -1);
		}

		[XmlAttribute("ShapeFillColor")]
		private Color _shapeFillColor
		{
			get { return (Color)GetProp(Style.c_propShapeFillColor); }
			set { SetProp(Style.c_propShapeFillColor, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShapeFillColor()
		{
			return (GetPropIndex(Style.c_propShapeFillColor) != -1);
		}

		/// <summary>
		/// Same round trip as the Brush element, applied to the shape fill brush.
		/// </summary>
		[XmlElement("ShapeFillBrush")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DBrush _shapeFillBrush
		{
			get
			{
				using (var dBrush = Utils.FromWpfBrush((Brush)GetProp(Style.c_propShapeFillBrush)))
					return new C1DBrush(dBrush);
			}
			set
			{
				using (var dBrush = value.BuildBrush())
					SetProp(Style.c_propShapeFillBrush, Utils.ToWpfBrush(dBrush));
			}
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShapeFillBrush()
		{
			return (GetPropIndex(Style.c_propShapeFillBrush) != -1);
		}

		/// <summary>
		/// Written only when stored here; the LineDef.Default fallback is not written.
		/// </summary>
		[XmlAttribute("ShapeLine")]
		private LineDef _shapeLine
		{
			get { return (LineDef)GetProp(Style.c_propShapeLine); }
			set { SetProp(Style.c_propShapeLine, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShapeLine()
		{
			return (GetPropIndex(Style.c_propShapeLine) != -1);
		}

		[XmlAttribute("FlowAlign")]
		private FlowAlignEnum _flowAlign
		{
			get { return (FlowAlignEnum)GetProp(Style.c_propFlowAlign); }
			set { SetProp(Style.c_propFlowAlign, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFlowAlign()
		{
			return (GetPropIndex(Style.c_propFlowAlign) != -1);
		}

		[XmlAttribute("FlowAlignChildren")]
		private FlowAlignEnum _flowAlignChildren
		{
			get { return (FlowAlignEnum)GetProp(Style.c_propFlowAlignChildren); }
			set { SetProp(Style.c_propFlowAlignChildren, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFlowAlignChildren()
		{
			return (GetPropIndex(Style.c_propFlowAlignChildren) != -1);
		}

		[XmlAttribute("TextIndent")]
		private LengthBase _textIndent
		{
			get { return (LengthBase)GetProp(Style.c_propTextIndent); }
			set { SetProp(Style.c_propTextIndent, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeTextIndent()
		{
			return (GetPropIndex(Style.c_propTextIndent) != -1);
		}

		/// <summary>
		/// Typed LengthBase for XML although the public CharSpacing setter stores only absolute
		/// lengths.
		/// </summary>
		[XmlAttribute("CharSpacing")]
		private LengthBase _charSpacing
		{
			get { return (LengthBase)GetProp(Style.c_propCharSpacing); }
			set { SetProp(Style.c_propCharSpacing, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCharSpacing()
		{
			return (GetPropIndex(Style.c_propCharSpacing) != -1);
		}

		[XmlAttribute("CharWidth")]
		private float _charWidth
		{
			get { return (float)GetProp(Style.c_propCharWidth); }
			set { SetProp(Style.c_propCharWidth, value); }
		}
		
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeCharWidth()
		{
			return (GetPropIndex(Style.c_propCharWidth) != -1);
		}

		[XmlAttribute("HyphenationMode")]
		private HyphenationModeEnum _hyphenationMode
		{
			get { return (HyphenationModeEnum)GetProp(Style.c_propHyphenationMode); }
			set { SetProp(Style.c_propHyphenationMode, value); }
		}
		
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeHyphenationMode()
		{
			return (GetPropIndex(Style.c_propHyphenationMode) != -1);
		}

		[XmlAttribute("ShadowTransparency")]
		private float _shadowTransparency
		{
			get { return (float)GetProp(Style.c_propShadowTransparency); }
			set { SetProp(Style.c_propShadowTransparency, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShadowTransparency()
		{
			return (GetPropIndex(Style.c_propShadowTransparency) != -1);
		}

		[XmlAttribute("ShadowSize")]
		private float _shadowSize
		{
			get { return (float)GetProp(Style.c_propShadowSize); }
			set { SetProp(Style.c_propShadowSize, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShadowSize()
		{
			return (GetPropIndex(Style.c_propShadowSize) != -1);
		}

		/// <summary>
		/// Raw distance as stored; the 2 mm default is not written.
		/// </summary>
		[XmlAttribute("ShadowDistance")]
		private LengthBase _shadowDistance
		{
			get { return (LengthBase)GetProp(Style.c_propShadowDistance); }
			set { SetProp(Style.c_propShadowDistance, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShadowDistance()
		{
			return (GetPropIndex(Style.c_propShadowDistance) != -1);
		}

		[XmlAttribute("ShadowAngle")]
		private float _shadowAngle
		{
			get { return (float)GetProp(Style.c_propShadowAngle); }
			set { SetProp(Style.c_propShadowAngle, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeShadowAngle()
		{
			return (GetPropIndex(Style.c_propShadowAngle) != -1);
		}

		/// <summary>
		/// Grid line members write only the lines set on this style itself.
		/// </summary>
		[XmlAttribute("GridLineLeft")]
		private LineDef _gridLineLeft
		{
			get { return (LineDef)GetProp(Style.c_propGridLineLeft); }
			set { SetProp(Style.c_propGridLineLeft, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineLeft()
		{
			return (GetPropIndex(Style.c_propGridLineLeft) != -1);
		}

		[XmlAttribute("GridLineRight")]
		private LineDef _gridLineRight
		{
			get { return (LineDef)GetProp(Style.c_propGridLineRight); }
			set { SetProp(Style.c_propGridLineRight, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineRight()
		{
			return (GetPropIndex(Style.c_propGridLineRight) != -1);
		}

		[XmlAttribute("GridLineTop")]
		private LineDef _gridLineTop
		{
			get { return (LineDef)GetProp(Style.c_propGridLineTop); }
			set { SetProp(Style.c_propGridLineTop, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineTop()
		{
			return (GetPropIndex(Style.c_propGridLineTop) != -1);
		}

		[XmlAttribute("GridLineBottom")]
		private LineDef _gridLineBottom
		{
			get { return (LineDef)GetProp(Style.c_propGridLineBottom); }
			set { SetProp(Style.c_propGridLineBottom, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineBottom()
		{
			return (GetPropIndex(Style.c_propGridLineBottom) != -1);
		}

		[XmlAttribute("GridLineVert")]
		private LineDef _gridLineVert
		{
			get { return (LineDef)GetProp(Style.c_propGridLineVert); }
			set { SetProp(Style.c_propGridLineVert, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineVert()
		{
			return (GetPropIndex(Style.c_propGridLineVert) != -1);
		}

		[XmlAttribute("GridLineHorz")]
		private LineDef _gridLineHorz
		{
			get { return (LineDef)GetProp(Style.c_propGridLineHorz); }
			set { SetProp(Style.c_propGridLineHorz, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeGridLineHorz()
		{
			return (GetPropIndex(Style.c_propGridLineHorz) != -1);
		}

		/// <summary>
		/// True only for a whole Font stored on this style, not for the separate attributes.
		/// </summary>
		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFont()
		{
			return (GetPropIndex(Style.c_propFont) != -1);
		}
		
		[XmlAttribute("Font")]
		private string _font
		{
			get
			{
				// Writes the font as text through the standard Font converter with the invariant
				// culture, so the text does not depend on the current locale.
				string result = (string)System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Drawing.Font)).ConvertToString(null, CultureInfo.InvariantCulture, GetProp(Style.c_propFont));
				return result;
			}
			set
			{
				// Stores the text as read; SerializeOwner later replaces it with a Font built from
				// the owner's embedded fonts, so the owner must be assigned before the font is
				// used.
				SetProp(Style.c_propFont, value);
			}
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontName()
		{
			return (GetPropIndex(Style.c_propFontName) != -1);
		}

		[XmlAttribute("FontName")]
		private string _fontName
		{
			// Raw name stored on this style, not the one derived from a stored Font.
			get { return (string)GetProp(Style.c_propFontName); }
			set { SetProp(Style.c_propFontName, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontSize()
		{
			return (GetPropIndex(Style.c_propFontSize) != -1);
		}

		[XmlAttribute("FontSize")]
		private float _fontSize
		{
			get { return (float)GetProp(Style.c_propFontSize); }
			set { SetProp(Style.c_propFontSize, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontBold()
		{
			return (GetPropIndex(Style.c_propFontBold) != -1);
		}

		[XmlAttribute("FontBold")]
		private bool _fontBold
		{
			get { return (bool)GetProp(Style.c_propFontBold); }
			set { SetProp(Style.c_propFontBold, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontItalic()
		{
			return (GetPropIndex(Style.c_propFontItalic) != -1);
		}

		[XmlAttribute("FontItalic")]
		private bool _fontItalic
		{
			get { return (bool)GetProp(Style.c_propFontItalic); }
			set { SetProp(Style.c_propFontItalic, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontUnderline()
		{
			return (GetPropIndex(Style.c_propFontUnderline) != -1);
		}

		[XmlAttribute("FontUnderline")]
		private bool _fontUnderline
		{
			get { return (bool)GetProp(Style.c_propFontUnderline); }
			set { SetProp(Style.c_propFontUnderline, value); }
		}

		[Obfuscation(Exclude = true)]
		protected bool ShouldSerializeFontStrikeout()
		{
			return (GetPropIndex(Style.c_propFontStrikeout) != -1);
		}

		[XmlAttribute("FontStrikeout")]
		private bool _fontStrikeout
		{
			// Like the other font attributes, loaded with SetProp, so a Font read in the same pass
			// is not rebuilt from it.
			get { return (bool)GetProp(Style.c_propFontStrikeout); }
			set { SetProp(Style.c_propFontStrikeout, value); }
		}
	}
}
#endregion //Interface implementation: Style
