/*
 * Builds the CSS classes for an HTML export, one per distinct section and field of a report and
 * its subreports, all computed in the constructor and kept in insertion order. Render writes
 * section classes as '.s{n}_{prefix}' and field classes as '.f{n}_{prefix}', numbered in that
 * order, and GetStyleIndex returns the same number for an object so markup can refer to its class.
 * GetStyle gives per-placement inline style text holding only the declarations not already in the
 * object's class. Static encoders turn text, sizes, colors, border styles and fonts into HTML and
 * CSS text.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;

using System.Windows.Forms;
using System.Web;
using C1.FenleVel;

namespace C1.TalleRen
{
	internal class StyleSheet
	{
		private TalleRen _report;
		private string _stylePrefix;
		private ListDictionary _sectionStyles;
		private ListDictionary _fieldStyles;		

		internal StyleSheet( TalleRen report, string id)
		{
			_report = report;
			_stylePrefix = id;
			_sectionStyles = new ListDictionary();
			_fieldStyles = new ListDictionary();

			// Section classes are built before field classes, and both walk subreports
			// recursively.
			CreateSectionStyles(report);
			CreateFieldStyles(report);
		}

		internal void Render(StreamWriter sw, bool startCollapsed)
		{
			int idx = 0;
			foreach (string style in _sectionStyles.Values)
			{
				string s = style;
				// When startCollapsed is set, only the first section class gets display:none.
				if (idx == 0)
				{
					// display:none
					if (startCollapsed)
					{
						s += "display:none;";
					}
				}
				sw.WriteLine( ".s{0}_{1}\t{{{2}}}", idx, _stylePrefix, s );
				idx++;
			}
			idx = 0;
			foreach (string style in _fieldStyles.Values)
			{
				sw.WriteLine( ".f{0}_{1}\t{{{2}}}", idx, _stylePrefix, style );
				idx++;
			}
		}

		/// <summary>
		/// Searches in the same order Render numbers its classes, and returns -1 for a section with
		/// no class.
		/// </summary>
		internal int GetStyleIndex(Section section)
		{
			int idx = 0;
			foreach (Section s in _sectionStyles.Keys)
			{
				if (s.Equals(section))
				{
					return idx;
				}
				idx++;
			}
			return -1;
		}

		internal int GetStyleIndex(Field field)
		{
			int idx = 0;
			foreach (Field f in _fieldStyles.Keys)
			{
				if (f.Equals(field))
				{
					return idx;
				}
				idx++;
			}
			return -1;
		}

		/// <summary>
		/// The object's class text is passed as the base, so the result keeps only declarations
		/// that differ from it.
		/// </summary>
		internal string GetStyle(Section section, double x, double y, double height)
		{			
			string style = _sectionStyles[section] as string;
			return CreateStyle(section, style, x, y, height);
		}

		internal string GetStyle(Field field, double x, double y, double height, double width)
		{			
			string style = _fieldStyles[field] as string;
			return CreateStyle(field, style, x, y, height, width);
		}

		/// <summary>
		/// Negative height and width mean the field's own size, through GetRoundedValue.
		/// </summary>
		internal string GetStyle(Field field, double x, double y)
		{
			return GetStyle(field, x, y, -1, -1);
		}

		#region Private stuff
		private void CreateSectionStyles(TalleRen report)
		{
			string style;
			foreach(Section section in report.Sections)
			{
				// A section that is already registered keeps its first class and index.
				if (_sectionStyles.Contains(section))
				{
					continue;
				}

				style = CreateStyle(section, string.Empty, -1, -1, section.Height);
				_sectionStyles.Add(section, style);
			}
			foreach (Field f in report.Fields)
			{
				if (f.Subreport != null)
				{
					// Subreports are reached through fields and handled recursively.
					CreateSectionStyles(f.Subreport);
				}
			}
		}

		private void CreateFieldStyles(TalleRen report)
		{
			string style;
			foreach(Field field in report.Fields)
			{
				if (_fieldStyles.Contains(field))
				{
					continue;
				}
				style = CreateStyle(field, string.Empty, -1, -1, -1, -1);
				_fieldStyles.Add(field, style);
			}
			foreach (Field f in report.Fields)
			{
				if (f.Subreport != null)
				{
					CreateFieldStyles(f.Subreport);
				}
			}
		}

		private string CreateStyle(Section section, string baseStyle, double x, double y, double height)
		{						
			string retValue = string.Empty;
			// common bits
			retValue = Combine(retValue, baseStyle, "position:relative;");
			// Position is emitted only when x or y is positive, so the class itself, built with
			// -1, has none.
			if (x > 0 || y > 0)
			{
				retValue = Combine(retValue, baseStyle, String.Format("left:{0};", EncodePtSize(x/20)));
				retValue = Combine(retValue, baseStyle, String.Format("top:{0};", EncodePtSize(y/20)));
			}
			double width = GetSectionWidth(section);
			retValue = Combine(retValue, baseStyle, String.Format("width:{0};", EncodePtSize(width/20)));
			retValue = Combine(retValue, baseStyle, String.Format("height:{0};", EncodePtSize(height/20)));
			// White sections also get a background when the base class declares one; Combine still
			// drops it when the base holds the same declaration.
			if (section.BackColor != FenleVel.Utils.WhiteColor || baseStyle.IndexOf("background") > -1)
			{
				retValue = Combine(retValue, baseStyle, String.Format("background:{0};", EncodeColor(section.BackColor)));
			}
			return retValue;
		}

		private string CreateStyle(Field field, string baseStyle, double x, double y, double height, double width)
		{
			string retValue = string.Empty;
			// common bits
			retValue = Combine(retValue, baseStyle, "position:absolute;");

			// Negative values, and values within 3 of the field's own, snap to the field's value,
			// so small offsets reproduce the class text and Combine drops them.
			x = GetRoundedValue( x, field.Left );
			y = GetRoundedValue( y, field.Top );
			height = GetRoundedValue( height, field.Height );
			width = GetRoundedValue( width, field.Width );

			if (field.BorderStyle != BorderStyleEnum.Transparent)
			{
				// Bordered fields are at least max(20, line width) in each direction, which is at
				// least 1pt.
				double lineWeightPix = Math.Max(20, field.LineWidth);
				height = Math.Max(height, lineWeightPix);
				width = Math.Max(width, lineWeightPix);

			}
			retValue = Combine(retValue, baseStyle, String.Format("left:{0};", EncodePtSize(x/20)));
			retValue = Combine(retValue, baseStyle, String.Format("top:{0};", EncodePtSize(y/20)));
			retValue = Combine(retValue, baseStyle, String.Format("width:{0};", EncodePtSize(width/20)));
			retValue = Combine(retValue, baseStyle, String.Format("height:{0};", EncodePtSize(height/20)));
			retValue = Combine(retValue, baseStyle, String.Format("font:{0};", EncodeFont(field)));
			if (field.CanGrow && field.WordWrap &&
				field.Align != FieldAlignEnum.CenterBottom && field.Align != FieldAlignEnum.JustBottom && 
				field.Align != FieldAlignEnum.LeftBottom && field.Align != FieldAlignEnum.RightBottom)
			{
				Font f						= field.Font.Font;
				// Line height is the font size scaled by the field's line-spacing percentage and
				// by 0.98; for example, 10pt at 100 gives 9.8pt.
				double sz					= (double)f.SizeInPoints * (double)field._lineSpacing / 100;
				sz							*=0.98;
				retValue = Combine(retValue, baseStyle, string.Format("line-height:{0};",EncodePtSize( sz )));
			}
			// Content that cannot both grow and wrap is clipped.
			if (!field.CanGrow || !field.WordWrap)
			{
				retValue = Combine(retValue, baseStyle, "overflow:hidden;");
			}
			// align
			switch (field.Align)
			{
				case FieldAlignEnum.CenterTop:
				case FieldAlignEnum.CenterBottom:
				case FieldAlignEnum.CenterMiddle:
					retValue = Combine(retValue, baseStyle, "text-align:center;");
					break;
				case FieldAlignEnum.RightTop:
				case FieldAlignEnum.RightBottom:
				case FieldAlignEnum.RightMiddle:
					retValue = Combine(retValue, baseStyle, "text-align:right;");
					break;
				case FieldAlignEnum.JustTop:
				case FieldAlignEnum.JustBottom:
				case FieldAlignEnum.JustMiddle:
					retValue = Combine(retValue, baseStyle, "text-align:justify;");
					break;
				case FieldAlignEnum.LeftTop:
				case FieldAlignEnum.LeftBottom:
				case FieldAlignEnum.LeftMiddle:
					retValue = Combine(retValue, baseStyle, "text-align:left;");
					break;
			}

			switch (field.Align)
			{
				case FieldAlignEnum.LeftBottom:
				case FieldAlignEnum.CenterBottom:
				case FieldAlignEnum.RightBottom:
				case FieldAlignEnum.JustBottom:
					retValue = Combine(retValue, baseStyle, "vertical-align:bottom;");
					break;
				case FieldAlignEnum.LeftMiddle:
				case FieldAlignEnum.CenterMiddle:
				case FieldAlignEnum.RightMiddle:
				case FieldAlignEnum.JustMiddle:
					retValue = Combine(retValue, baseStyle, "vertical-align:middle;");
					break;
			}

			// margins
			if (field.MarginTop != 0 || field.MarginLeft != 0 || field.MarginBottom != 0 || field.MarginRight != 0)
			{
				retValue = Combine(retValue, baseStyle, String.Format("padding:{0} {1} {2} {3};",EncodePtSize(field.MarginTop/20),
					EncodePtSize(field.MarginRight/20),EncodePtSize(field.MarginBottom/20),EncodePtSize(field.MarginLeft/20)));
			}

			// border
			bool hasBorder = (field.BorderStyle != BorderStyleEnum.Transparent);
			// An unslanted border needs both sides to be at least 20. A slanted line keeps a
			// border only when one side is 20 or less, placed on top when wider than tall, else on
			// the left.
			if (hasBorder)
			{
				switch (field.LineSlant)
				{
					case LineSlantEnum.NoLine:
						if ((width < 20)||(height<20)) hasBorder = false;
						break;
					case LineSlantEnum.Up:
					case LineSlantEnum.Down:
						if ((width>20)&&(height>20)) hasBorder = false;
						break;
				}
			}
			if (hasBorder)
			{
				string dir = string.Empty;
				
				if (field.LineSlant != LineSlantEnum.NoLine) dir = (field.Width >= field.Height)?"-top":"-left";
				retValue = Combine(retValue, baseStyle, String.Format("border{0}:{1} {2} {3};", dir, EncodeBorderStyle(field._borderStyle),
					EncodeColor(field.BorderColor), EncodePtSize(Math.Max(field.LineWidth/20, 0.5))));
				// A bordered field with a transparent background gets z-index 1.
				if (field.BackColor == FenleVel.Utils.TransparentColor)
				{
					retValue = Combine(retValue, baseStyle, "z-index:1;");
				}
			}
			if (field.ForeColor != FenleVel.Utils.BlackColor)
			{
				retValue = Combine(retValue, baseStyle, String.Format("color:{0};", EncodeColor(field.ForeColor)));				
			}
			// Only fields without a slanted line get a background.
			if (field.LineSlant == LineSlantEnum.NoLine && field.BackColor != FenleVel.Utils.TransparentColor)
			{
				retValue = Combine(retValue, baseStyle, String.Format("background:{0};", EncodeColor(field.BackColor)));				
			}
			return retValue;
		}

		/// <summary>
		/// With a default of 1000: -1 gives 1000, 1002 gives 1000, and 1010 gives 1010.
		/// </summary>
		private double GetRoundedValue( double value, double defVal )
		{
			if ( value < 0 ) return defVal;
			if ( Math.Abs(value-defVal) <= 3 )
				return defVal;
			else
				return value;
		}

		#region Style combinators, containers

		/// <summary>
		/// Appends elem unless the base already contains that exact text. With base 'left:5pt;',
		/// the element 'left:5pt;' is dropped but 'left:6pt;' is kept; an empty base keeps
		/// everything.
		/// </summary>
		private string Combine(string style, string baseStyle, string elem)
		{
			if (!Contains(baseStyle, elem))
			{
				return style + elem;
			}
			return style;
		}

		private bool Contains(string text, string elem)
		{
			if (text == null || text.Length == 0)
			{
				return false;
			}
			if (elem == null || elem.Length == 0)
			{
				return false;
			}

			return (text.IndexOf(elem) > -1);
		}
		#endregion
		#endregion

		#region Encoders
		/// <summary>
		/// HTML-encodes text, turns line breaks into &lt;br /&gt;, writes characters above 254 as
		/// numeric references and leading spaces as &amp;nbsp;. For example, '  a&lt;b' becomes
		/// '&amp;nbsp;&amp;nbsp;a&amp;lt;b'. Null or empty input returns an empty string.
		/// </summary>
		internal static string EncodeString(string str)
		{
			if (str == null || str.Length == 0)
			{
				return string.Empty;
			}
			
			str = HttpUtility.HtmlEncode(str);
			// CRLF is replaced before LF so each CRLF yields one break, not two.
			if (str.IndexOf("\r\n") > -1)
			{
				str = str.Replace("\r\n", "<br />");
			}
			if (str.IndexOf("\n") > -1)
			{
				str = str.Replace("\n", "<br />");
			}

			bool hasUnicode = false;
			foreach (char ch in str)
			{
				if (ch > 254)
				{
					hasUnicode = true;
					break;
				}
			}

			// kill unicode characters
			if (hasUnicode)
			{
				StringBuilder sb = new StringBuilder();
				foreach (char ch in str)
				{
					if (ch > 254)
					{						
						sb.AppendFormat("&#{0};", (uint)ch);
					}
					else
					{
						sb.Append(ch);
					}
				}
				str = sb.ToString();
			}

			// handle leading spaces
			if (str.Length > 0 && str[0] == ' ')
			{
				int i = 0;
				for (; i < str.Length; i++)
				{
					if (str[i] != ' ') break;
				}

				string s = new string(' ', i);
				s = s.Replace(" ", "&nbsp;");
				str = s + str.TrimStart();
			}

			return str;
		}

		internal static string EncodePtSize(double d)
		{
			// Very large sizes switch to inches with three decimals, so 216000 becomes '3000in';
			// anything else is points with two decimals.
			if (d > 200000)
			{
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.###}in", d/72);
			}
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}pt", d);
		}

		internal static string EncodeColor(Color c)
		{
			string retValue = System.Drawing.ColorTranslator.ToHtml(c);
			if (retValue.Length == 0)
                retValue = "Black"; // odd, but possible on export.
			return retValue;
		}
		internal static string EncodeColor(System.Windows.Media.Color c)
		{
			return StyleSheet.EncodeColor(FenleVel.Utils.FromWpfColor(c));
		}

		internal static string EncodeBorderStyle(BorderStyleEnum style)
		{			
			switch (style)
			{
				case BorderStyleEnum.Dash:
				case BorderStyleEnum.DashDot:
				case BorderStyleEnum.DashDotDot:
													return "dashed";
				case BorderStyleEnum.Dot:			return "dotted";
				case BorderStyleEnum.Transparent:	return "none";
				case BorderStyleEnum.Solid:			return "solid";
				default:							return "solid";
			}
		}

		/// <summary>
		/// Produces a font shorthand such as 'bold italic 10pt name'. A non-growing field's size is
		/// capped at its height in points, so a 12pt font in a 200-unit field becomes 10pt.
		/// Underline and strikeout add ';text-decoration:...', which ends the caller's 'font:'
		/// value and starts a second declaration.
		/// </summary>
		internal  static string EncodeFont(Field field)
		{
			Font f = field.Font.Font;
			double size = (double)f.SizeInPoints;
			if (!field.CanGrow)
			{
				size = Math.Min(size, (double)field.Height/20);
			}
			string font = string.Empty;
			if (f.Bold)
			{
				font += "bold ";
			}
			if (f.Italic)
			{
				font += "italic ";
			}
			font += string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}pt {1}", size, f.Name);
			if (f.Underline || f.Strikeout)
			{
				font += ";text-decoration:";
				if (f.Underline)
				{
					font += "underline";
				}
				if (f.Strikeout)
				{
					font += " line-through";
				}
			}
			return font;
		}

		/// <summary>
		/// Width comes from the top-level report's layout, reached through _ownerReport. With
		/// several columns, sections typed Header through PageFooter span all columns, as do
		/// sections from GroupHeader1 upward unless the layout is Down; for example, width 3000 and
		/// 2 columns gives 6000.
		/// </summary>
		static internal double GetSectionWidth(Section section)
		{
			TalleRen report = section._ownerReport;
			while (report._ownerReport != null)
			{
				report = report._ownerReport;
			}
			Layout layout = report.Layout;

			double width	= layout.Width;
			if (layout.Columns > 1)
			{
				if (section.Type >= SectionTypeEnum.Header && 
					section.Type <= SectionTypeEnum.PageFooter)
				{
					width *= layout.Columns;
				}
				else if (layout.ColumnLayout != ColumnLayoutEnum.Down && 
					section.Type >= SectionTypeEnum.GroupHeader1)
				{
					width *= layout.Columns;
				}
			}

			return width;
		}
		#endregion
	}
}
