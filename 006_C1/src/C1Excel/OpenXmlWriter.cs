/*
 * Turns a workbook object model into an .xlsx zip package. Save drives the flow: it adds the fixed
 * parts (content types, package relationships, core properties, workbook, styles, shared strings),
 * then for each sheet a worksheet part, a relationships part when the sheet has external
 * hyperlinks or pictures, and a drawing part with PNG media for its pictures. Each XML part comes
 * from a writer method passed to AddPart, which runs it into memory and adds the result as a zip
 * entry. Relationship ids are positional, so the order in which sheets, links and images are
 * listed must match the order used by the part that refers to them. WriteStyles fills the font,
 * fill and border tables that XfXml reads, and a counter numbers images across all sheets.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Xml;
using C1.C1Zip;

namespace C1.C1Excel
{
	/// <summary>
	/// Writes a workbook as an Office Open XML spreadsheet (.xlsx): a zip package with the
	/// workbook, styles, shared strings and one part per sheet. The book's style table, shared
	/// strings and cell style indexes are prepared by <see cref="C1XLBook"/> before saving.
	/// </summary>
	internal class OpenXmlWriter
	{
		/// <summary>
		/// Namespace URIs of SpreadsheetML, relationships and DrawingML; the Rel* values are
		/// relationship type URIs built from NsRel.
		/// </summary>
		internal const string NsMain = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		internal const string NsRel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		internal const string NsPackageRel = "http://schemas.openxmlformats.org/package/2006/relationships";
		internal const string RelWorksheet = NsRel + "/worksheet";
		internal const string RelHyperlink = NsRel + "/hyperlink";
		internal const string RelDrawing = NsRel + "/drawing";
		internal const string RelImage = NsRel + "/image";
		internal const string NsDrawing = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
		internal const string NsDrawingMain = "http://schemas.openxmlformats.org/drawingml/2006/main";
		/// <summary>
		/// Drawing positions are in EMU: 635 to a twip.
		/// </summary>
		internal const int EmuPerTwip = 635;

		// XLSX names of the alignment and border values of the XF record
		internal static readonly string[] HorzNames = { "general", "left", "center", "right", "fill", "justify", "centerContinuous", "distributed" };
		/// <summary>
		/// Each array is indexed by the int value of an alignment or line style enum; XfXml and
		/// BorderSideXml leave out any value at or past an array's length.
		/// </summary>
		internal static readonly string[] VertNames = { "top", "center", "bottom", "justify", "distributed" };
		internal static readonly string[] BorderNames = { "none", "thin", "medium", "dashed", "dotted", "thick", "double", "hair",
			"mediumDashed", "dashDot", "mediumDashDot", "dashDotDot", "mediumDashDotDot", "slantDashDot" };

		private C1XLBook _book;
		/// <summary>
		/// Distinct font, fill and border XML fragments, created by WriteStyles and extended by the
		/// XfXml calls it makes; an item's position is the id written in each xf, so these lists
		/// must be complete before they are written out.
		/// </summary>
		private ArrayList _fonts;
		private ArrayList _fills;
		private ArrayList _borders;
		/// <summary>
		/// Running count of images in the package; each picture takes the next value for its media
		/// file name, so names stay distinct across sheets.
		/// </summary>
		private int _images;

		internal OpenXmlWriter(C1XLBook book)
		{
			_book = book;
		}

		/// <summary>
		/// FileMode.Create replaces any existing file; the file stream is closed when saving
		/// returns or throws.
		/// </summary>
		internal void Save(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				Save(fs);
			}
		}

		internal void Save(Stream stream)
		{
			// the package is built in memory, so the caller's stream stays open
			using (MemoryStream zipStream = new MemoryStream())
			{
				using (C1ZipFile zip = new C1ZipFile(zipStream, true))
				{
					XLSheetCollection sheets = _book.Sheets;
					// The fixed parts come first; their entry names must match the targets named
					// in the content types and relationships parts.
					AddPart(zip, "[Content_Types].xml", WriteContentTypes);
					AddPart(zip, "_rels/.rels", WritePackageRels);
					AddPart(zip, "docProps/core.xml", WriteCoreProperties);
					AddPart(zip, "xl/workbook.xml", WriteWorkbook);
					AddPart(zip, "xl/_rels/workbook.xml.rels", WriteWorkbookRels);
					AddPart(zip, "xl/styles.xml", WriteStyles);
					AddPart(zip, "xl/sharedStrings.xml", WriteSharedStrings);
					// Sheet i becomes sheet{i+1}.xml and, only if it has pictures,
					// drawing{i+1}.xml; WriteContentTypes and WriteWorkbookRels compute the same
					// names independently.
					for (int i = 0; i < sheets.Count; i++)
					{
						XLSheet sheet = sheets[i];
						// links is filled while the worksheet part is written, with external
						// hyperlinks in order, and only then read to decide whether a
						// relationships part is needed and to write it, so the two AddPart calls
						// must stay in this order.
						ArrayList links = new ArrayList();
						ArrayList pictures = GetPictures(sheet);
						string drawing = (pictures.Count == 0) ? null : string.Format("drawing{0}.xml", i + 1);
						AddPart(zip, string.Format("xl/worksheets/sheet{0}.xml", i + 1), delegate(XmlWriter w) { WriteSheet(w, sheet, links, drawing != null); });
						if (links.Count > 0 || drawing != null)
						{
							AddPart(zip, string.Format("xl/worksheets/_rels/sheet{0}.xml.rels", i + 1), delegate(XmlWriter w) { WriteSheetRels(w, links, drawing); });
						}
						if (drawing != null)
						{
							WriteDrawing(zip, sheet, pictures, drawing);
						}
					}
				}
				// The bytes are copied out only after the zip object is disposed, so anything it
				// writes on disposal is included; MemoryStream.ToArray still works on a closed
				// stream.
				byte[] data = zipStream.ToArray();
				stream.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// Writes the body of one XML part, between the document start and end that AddPart adds
		/// around it.
		/// </summary>
		private delegate void PartWriter(XmlWriter w);

		/// <summary>
		/// Adds bytes that are already encoded, such as a PNG image, as an entry; the new
		/// MemoryStream starts at position 0.
		/// </summary>
		private static void AddPart(C1ZipFile zip, string name, byte[] data)
		{
			using (MemoryStream ms = new MemoryStream(data))
			{
				zip.Entries.Add(ms, name);
			}
		}

		/// <summary>
		/// Runs a part writer into memory as UTF-8 without a byte order mark and with a standalone
		/// declaration, then adds the result under the given entry name.
		/// </summary>
		private static void AddPart(C1ZipFile zip, string name, PartWriter write)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new UTF8Encoding(false);
				using (XmlWriter w = XmlWriter.Create(ms, settings))
				{
					w.WriteStartDocument(true);
					write(w);
					w.WriteEndDocument();
				}
				// Rewinds so the entry is read from the start of the written XML rather than from
				// its end.
				ms.Position = 0;
				zip.Entries.Add(ms, name);
			}
		}

		#region ** package parts

		/// <summary>
		/// Declares content types by extension for .rels, .xml and .png and overrides for each
		/// specific part; the drawing override uses the same GetPictures test as Save, so a drawing
		/// is declared exactly when one is written.
		/// </summary>
		private void WriteContentTypes(XmlWriter w)
		{
			const string ns = "http://schemas.openxmlformats.org/package/2006/content-types";
			const string sml = "application/vnd.openxmlformats-officedocument.spreadsheetml.";
			w.WriteStartElement("Types", ns);
			WriteDefault(w, ns, "rels", "application/vnd.openxmlformats-package.relationships+xml");
			WriteDefault(w, ns, "xml", "application/xml");
			WriteDefault(w, ns, "png", "image/png");
			WriteOverride(w, ns, "/xl/workbook.xml", sml + "sheet.main+xml");
			WriteOverride(w, ns, "/xl/styles.xml", sml + "styles+xml");
			WriteOverride(w, ns, "/xl/sharedStrings.xml", sml + "sharedStrings+xml");
			for (int i = 0; i < _book.Sheets.Count; i++)
			{
				WriteOverride(w, ns, string.Format("/xl/worksheets/sheet{0}.xml", i + 1), sml + "worksheet+xml");
				if (GetPictures(_book.Sheets[i]).Count > 0)
				{
					WriteOverride(w, ns, string.Format("/xl/drawings/drawing{0}.xml", i + 1), "application/vnd.openxmlformats-officedocument.drawing+xml");
				}
			}
			WriteOverride(w, ns, "/docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml");
			w.WriteEndElement();
		}

		private static void WriteDefault(XmlWriter w, string ns, string ext, string type)
		{
			w.WriteStartElement("Default", ns);
			w.WriteAttributeString("Extension", ext);
			w.WriteAttributeString("ContentType", type);
			w.WriteEndElement();
		}

		private static void WriteOverride(XmlWriter w, string ns, string part, string type)
		{
			w.WriteStartElement("Override", ns);
			w.WriteAttributeString("PartName", part);
			w.WriteAttributeString("ContentType", type);
			w.WriteEndElement();
		}

		/// <summary>
		/// TargetMode External marks a target outside the package, used for hyperlinks; internal
		/// targets are relative to the part the relationships belong to.
		/// </summary>
		private static void WriteRelationship(XmlWriter w, string id, string type, string target, bool external)
		{
			w.WriteStartElement("Relationship", NsPackageRel);
			w.WriteAttributeString("Id", id);
			w.WriteAttributeString("Type", type);
			w.WriteAttributeString("Target", target);
			if (external)
			{
				w.WriteAttributeString("TargetMode", "External");
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Package-level relationships: rId1 to the workbook and rId2 to the core properties.
		/// </summary>
		private void WritePackageRels(XmlWriter w)
		{
			w.WriteStartElement("Relationships", NsPackageRel);
			WriteRelationship(w, "rId1", NsRel + "/officeDocument", "xl/workbook.xml", false);
			WriteRelationship(w, "rId2", "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties", "docProps/core.xml", false);
			w.WriteEndElement();
		}

		/// <summary>
		/// Writes only the creator, and only for a non-empty author; the dc prefix is declared on
		/// the root so the child element can use it.
		/// </summary>
		private void WriteCoreProperties(XmlWriter w)
		{
			w.WriteStartElement("cp", "coreProperties", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
			w.WriteAttributeString("xmlns", "dc", null, "http://purl.org/dc/elements/1.1/");
			if (!string.IsNullOrEmpty(_book.Author))
			{
				w.WriteElementString("dc", "creator", "http://purl.org/dc/elements/1.1/", _book.Author);
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Sheet i is listed with sheetId i+1 and r:id rId{i+1}, which WriteWorkbookRels maps to
		/// worksheets/sheet{i+1}.xml; workbookPr is written only for the 1904 date system, and a
		/// hidden sheet gets state hidden.
		/// </summary>
		private void WriteWorkbook(XmlWriter w)
		{
			w.WriteStartElement("workbook", NsMain);
			w.WriteAttributeString("xmlns", "r", null, NsRel);
			if (_book._use1904DateSystem)
			{
				w.WriteStartElement("workbookPr", NsMain);
				w.WriteAttributeString("date1904", "1");
				w.WriteEndElement();
			}
			w.WriteStartElement("bookViews", NsMain);
			w.WriteStartElement("workbookView", NsMain);
			w.WriteAttributeString("activeTab", _book.Sheets.SelectedIndex.ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteStartElement("sheets", NsMain);
			for (int i = 0; i < _book.Sheets.Count; i++)
			{
				XLSheet sheet = _book.Sheets[i];
				w.WriteStartElement("sheet", NsMain);
				w.WriteAttributeString("name", sheet.Name);
				w.WriteAttributeString("sheetId", (i + 1).ToString(CultureInfo.InvariantCulture));
				if (!sheet.Visible)
				{
					w.WriteAttributeString("state", "hidden");
				}
				w.WriteAttributeString("id", NsRel, "rId" + (i + 1));
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.WriteEndElement();
		}

		/// <summary>
		/// Worksheets take rId1 to rIdN in sheet order, then styles and shared strings take the
		/// next two ids; with 3 sheets, styles is rId4 and sharedStrings rId5.
		/// </summary>
		private void WriteWorkbookRels(XmlWriter w)
		{
			int count = _book.Sheets.Count;
			w.WriteStartElement("Relationships", NsPackageRel);
			for (int i = 0; i < count; i++)
			{
				WriteRelationship(w, "rId" + (i + 1), RelWorksheet, string.Format("worksheets/sheet{0}.xml", i + 1), false);
			}
			WriteRelationship(w, "rId" + (count + 1), NsRel + "/styles", "styles.xml", false);
			WriteRelationship(w, "rId" + (count + 2), NsRel + "/sharedStrings", "sharedStrings.xml", false);
			w.WriteEndElement();
		}

		/// <summary>
		/// Strings are written in table order, so the index a cell gets from the table names the
		/// matching si element.
		/// </summary>
		private void WriteSharedStrings(XmlWriter w)
		{
			SharedStringTable sst = _book._sst;
			w.WriteStartElement("sst", NsMain);
			w.WriteAttributeString("uniqueCount", sst.Count.ToString(CultureInfo.InvariantCulture));
			for (int i = 0; i < sst.Count; i++)
			{
				w.WriteStartElement("si", NsMain);
				WriteText(w, sst[i]);
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// xml:space preserve keeps leading and trailing spaces of the text.
		/// </summary>
		private static void WriteText(XmlWriter w, string s)
		{
			w.WriteStartElement("t", NsMain);
			w.WriteAttributeString("xml", "space", null, "preserve");
			// characters XML cannot hold are written as _xHHHH_, and so is the '_' of a text that
			// reads like such an escape
			StringBuilder sb = new StringBuilder(s.Length);
			// A char 0x01 becomes _x0001_, and an underscore for which IsEscape is true becomes
			// _x005F_ so the text is not read back as an escape; tab, LF and CR stay as they are,
			// and WriteString still escapes markup characters such as '<' and '&'.
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if ((c < ' ' && c != '\t' && c != '\n' && c != '\r') || c == '\uFFFE' || c == '\uFFFF' || (c == '_' && OpenXmlReader.IsEscape(s, i)))
					sb.AppendFormat("_x{0:X4}_", (int)c);
				else
					sb.Append(c);
			}
			w.WriteString(sb.ToString());
			w.WriteEndElement();
		}

		#endregion

		#region ** styles

		private void WriteStyles(XmlWriter w)
		{
			// collect distinct fonts, fills and borders; each XF points at them by index
			_fonts = new ArrayList();
			_fills = new ArrayList();
			_borders = new ArrayList();
			// Id 0 of each table is a default: the book's default font without color, fills 0 and
			// 1 with the none and gray125 patterns, and the border of a new style; a style whose
			// XML equals a default reuses that id.
			_fonts.Add(FontXml(_book.DefaultFont, Color.Empty));
			_fills.Add("<fill><patternFill patternType=\"none\"/></fill>");
			_fills.Add("<fill><patternFill patternType=\"gray125\"/></fill>");
			_borders.Add(BorderXml(new XLStyle(_book)));
			// Every xf string is built before anything is written, because XfXml appends new
			// fonts, fills and borders to the tables written below; the cellXfs position of each
			// xf follows the order of the book's style list.
			ArrayList xfs = new ArrayList();
			foreach (XLStyle style in _book._styles)
			{
				xfs.Add(XfXml(style));
			}

			w.WriteStartElement("styleSheet", NsMain);
			ArrayList formats = new ArrayList();
			// Only format ids at or above FIRSTUSERFORMAT get numFmt elements; lower ids are
			// referenced by number only.
			foreach (short ifmt in _book._formats.Keys)
			{
				if (ifmt >= C1XLBook.FIRSTUSERFORMAT)
				{
					formats.Add(ifmt);
				}
			}
			if (formats.Count > 0)
			{
				w.WriteStartElement("numFmts", NsMain);
				w.WriteAttributeString("count", formats.Count.ToString(CultureInfo.InvariantCulture));
				foreach (short ifmt in formats)
				{
					w.WriteStartElement("numFmt", NsMain);
					w.WriteAttributeString("numFmtId", ifmt.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("formatCode", (string)_book._formats[ifmt]);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			WriteList(w, "fonts", _fonts);
			WriteList(w, "fills", _fills);
			WriteList(w, "borders", _borders);
			// One cell style xf, which every cell xf refers to through xfId 0.
			w.WriteRaw("<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>");
			WriteList(w, "cellXfs", xfs);
			w.WriteEndElement();
		}

		/// <summary>
		/// Items are raw XML strings, so any text inside them must already be escaped.
		/// </summary>
		private static void WriteList(XmlWriter w, string name, ArrayList items)
		{
			w.WriteStartElement(name, NsMain);
			w.WriteAttributeString("count", items.Count.ToString(CultureInfo.InvariantCulture));
			foreach (string item in items)
			{
				w.WriteRaw(item);
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Returns the position of an equal string, appending it first if absent; strings compare
		/// by value, so a second style with an identical font and color gets the first one's font
		/// id.
		/// </summary>
		private static int IndexOf(ArrayList list, string item)
		{
			int index = list.IndexOf(item);
			if (index < 0)
			{
				index = list.Add(item);
			}
			return index;
		}

		/// <summary>
		/// Builds one cellXfs entry. Apply flags are set only for parts whose id is above 0, so a
		/// style with the default font and no color gets fontId 0 and no applyFont. A negative
		/// format index is written as 0 without applyNumberFormat. Alignment is written when
		/// horizontal, vertical, wrap or rotation is set.
		/// </summary>
		private string XfXml(XLStyle style)
		{
			StringBuilder sb = new StringBuilder("<xf");
			int fontId = (style.Font == null) ? 0 : IndexOf(_fonts, FontXml(style.Font, style.ForeColor));
			int fillId = (style.BackColor == Color.Transparent || style.BackColor.IsEmpty) ? 0 : IndexOf(_fills, FillXml(style.BackColor));
			int borderId = IndexOf(_borders, BorderXml(style));
			sb.AppendFormat(CultureInfo.InvariantCulture, " numFmtId=\"{0}\" fontId=\"{1}\" fillId=\"{2}\" borderId=\"{3}\" xfId=\"0\"",
				Math.Max((int)style._ifmt, 0), fontId, fillId, borderId);
			if (style._ifmt > 0) sb.Append(" applyNumberFormat=\"1\"");
			if (fontId > 0) sb.Append(" applyFont=\"1\"");
			if (fillId > 0) sb.Append(" applyFill=\"1\"");
			if (borderId > 0) sb.Append(" applyBorder=\"1\"");
			bool align = style.AlignHorz != XLAlignHorzEnum.Undefined || style.AlignVert != XLAlignVertEnum.Undefined || style.WordWrap || style.Rotation != 0;
			if (align) sb.Append(" applyAlignment=\"1\"");
			// Protection is written only for unlocked styles, since locked is the default for a
			// cell.
			if (!style.Locked) sb.Append(" applyProtection=\"1\"");
			sb.Append(">");
			if (align)
			{
				sb.Append("<alignment");
				int h = (int)style.AlignHorz;
				if (style.AlignHorz != XLAlignHorzEnum.Undefined && h < HorzNames.Length)
					sb.AppendFormat(" horizontal=\"{0}\"", HorzNames[h]);
				int v = (int)style.AlignVert;
				if (style.AlignVert != XLAlignVertEnum.Undefined && v < VertNames.Length)
					sb.AppendFormat(" vertical=\"{0}\"", VertNames[v]);
				if (style.WordWrap)
					sb.Append(" wrapText=\"1\"");
				if (style.Rotation != 0)
					sb.AppendFormat(CultureInfo.InvariantCulture, " textRotation=\"{0}\"", style.Rotation);
				sb.Append("/>");
			}
			if (!style.Locked)
			{
				sb.Append("<protection locked=\"0\"/>");
			}
			sb.Append("</xf>");
			return sb.ToString();
		}

		/// <summary>
		/// Writes ARGB as eight hex digits, alpha first; Color.Red gives FFFF0000.
		/// </summary>
		private static string ColorXml(string name, Color color)
		{
			return string.Format("<{0} rgb=\"{1:X2}{2:X2}{3:X2}{4:X2}\"/>", name, color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// The fragment is both the written element and the key IndexOf compares, so equal fonts
		/// must produce identical text. Size uses invariant culture, giving 10.5 rather than 10,5;
		/// the name is escaped because the string is written raw.
		/// </summary>
		private static string FontXml(Font font, Color color)
		{
			StringBuilder sb = new StringBuilder("<font>");
			if (font.Bold) sb.Append("<b/>");
			if (font.Italic) sb.Append("<i/>");
			if (font.Strikeout) sb.Append("<strike/>");
			if (font.Underline) sb.Append("<u/>");
			sb.AppendFormat(CultureInfo.InvariantCulture, "<sz val=\"{0}\"/>", font.SizeInPoints);
			// An empty or transparent color writes no color element.
			if (!color.IsEmpty && color != Color.Transparent)
			{
				sb.Append(ColorXml("color", color));
			}
			sb.AppendFormat("<name val=\"{0}\"/>", SecurityElementEscape(font.Name));
			sb.Append("</font>");
			return sb.ToString();
		}

		/// <summary>
		/// A solid pattern whose foreground color is the cell's back color.
		/// </summary>
		private static string FillXml(Color color)
		{
			return "<fill><patternFill patternType=\"solid\">" + ColorXml("fgColor", color) + "<bgColor indexed=\"64\"/></patternFill></fill>";
		}

		/// <summary>
		/// Sides are written in the order left, right, top, bottom, then an empty diagonal.
		/// </summary>
		private static string BorderXml(XLStyle style)
		{
			StringBuilder sb = new StringBuilder("<border>");
			BorderSideXml(sb, "left", style.BorderLeft, style.BorderColorLeft);
			BorderSideXml(sb, "right", style.BorderRight, style.BorderColorRight);
			BorderSideXml(sb, "top", style.BorderTop, style.BorderColorTop);
			BorderSideXml(sb, "bottom", style.BorderBottom, style.BorderColorBottom);
			sb.Append("<diagonal/></border>");
			return sb.ToString();
		}

		/// <summary>
		/// A side with no line, or with a style index past BorderNames, becomes an empty element;
		/// otherwise it gets its style name and any color that is neither empty nor transparent.
		/// </summary>
		private static void BorderSideXml(StringBuilder sb, string side, XLLineStyleEnum line, Color color)
		{
			int index = (int)line;
			if (line == XLLineStyleEnum.None || index >= BorderNames.Length)
			{
				sb.AppendFormat("<{0}/>", side);
				return;
			}
			sb.AppendFormat("<{0} style=\"{1}\">", side, BorderNames[index]);
			if (!color.IsEmpty && color != Color.Transparent)
			{
				sb.Append(ColorXml("color", color));
			}
			sb.AppendFormat("</{0}>", side);
		}

		/// <summary>
		/// Escapes &lt;, &gt;, &amp;, quotes and apostrophes for text placed into raw XML strings.
		/// </summary>
		private static string SecurityElementEscape(string s)
		{
			return System.Security.SecurityElement.Escape(s);
		}

		#endregion

		#region ** sheets

		/// <summary>
		/// Row and column are zero-based, as in the loops of WriteSheet.
		/// </summary>
		private static string CellName(int row, int col)
		{
			return new CellReference(row, col).ToString();
		}

		/// <summary>
		/// Round-trip format with invariant culture: a dot as separator and enough digits to read
		/// back the same double, e.g. 9.140625 for a width of 2340/256.
		/// </summary>
		private static string Number(double value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes the worksheet children in the order the SpreadsheetML schema sequence requires:
		/// views, format defaults, columns, data, merges, hyperlinks, margins, header and footer,
		/// breaks, drawing; moving a block can make the file invalid. External hyperlinks are
		/// appended to links as they are met, which fixes their relationship ids.
		/// </summary>
		private void WriteSheet(XmlWriter w, XLSheet sheet, ArrayList links, bool drawing)
		{
			w.WriteStartElement("worksheet", NsMain);
			w.WriteAttributeString("xmlns", "r", null, NsRel);

			// view: selected tab and frozen panes
			w.WriteStartElement("sheetViews", NsMain);
			w.WriteStartElement("sheetView", NsMain);
			// Only the book's selected sheet is marked tabSelected.
			if (_book.Sheets.IndexOf(sheet) == _book.Sheets.SelectedIndex)
			{
				w.WriteAttributeString("tabSelected", "1");
			}
			w.WriteAttributeString("workbookViewId", "0");
			int frozenRows = sheet.Rows.Frozen;
			int frozenCols = sheet.Columns.Frozen;
			// The frozen counts give the split sizes and topLeftCell is the first cell past them;
			// with 2 frozen rows and no frozen columns, ySplit is 2 and topLeftCell is the cell at
			// row index 2, column 0.
			if (frozenRows > 0 || frozenCols > 0)
			{
				w.WriteStartElement("pane", NsMain);
				if (frozenCols > 0) w.WriteAttributeString("xSplit", frozenCols.ToString(CultureInfo.InvariantCulture));
				if (frozenRows > 0) w.WriteAttributeString("ySplit", frozenRows.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("topLeftCell", CellName(frozenRows, frozenCols));
				w.WriteAttributeString("state", "frozen");
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.WriteEndElement();

			// default sizes
			w.WriteStartElement("sheetFormatPr", NsMain);
			// Stored column widths are divided by 256 and row heights by 20; a default row height
			// of 300 is written as 15.
			w.WriteAttributeString("defaultColWidth", Number(sheet._defColWidth / 256.0));
			w.WriteAttributeString("defaultRowHeight", Number(sheet._defRowHeight / 20.0));
			w.WriteEndElement();

			// columns
			bool colsStarted = false;
			// A column is written only if it differs from the default in width, visibility, style
			// or page break; cols is opened at the first such column, so no empty cols element
			// appears.
			for (int c = 0; c < sheet.Columns.Count; c++)
			{
				XLColumn col = sheet.Columns[c];
				if (col._width < 0 && col.Visible && col.Style == null && !col.PageBreak)
				{
					continue;
				}
				if (!colsStarted)
				{
					w.WriteStartElement("cols", NsMain);
					colsStarted = true;
				}
				w.WriteStartElement("col", NsMain);
				w.WriteAttributeString("min", (c + 1).ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("max", (c + 1).ToString(CultureInfo.InvariantCulture));
				// A negative width means unset: the sheet default is written, without customWidth.
				int width = (col._width < 0) ? sheet._defColWidth : col._width;
				w.WriteAttributeString("width", Number(width / 256.0));
				if (col._width >= 0) w.WriteAttributeString("customWidth", "1");
				if (!col.Visible) w.WriteAttributeString("hidden", "1");
				// The column's style goes out as its xf index, which the book prepares before
				// saving.
				if (col.Style != null) w.WriteAttributeString("style", col._ixfe.ToString(CultureInfo.InvariantCulture));
				w.WriteEndElement();
			}
			if (colsStarted)
			{
				w.WriteEndElement();
			}

			// rows and cells
			w.WriteStartElement("sheetData", NsMain);
			// A row is skipped only when it has no non-null cell, no set height, is visible and
			// has no style; the cell scan stops at the first non-null cell.
			for (int r = 0; r < sheet.Rows.Count; r++)
			{
				XLRow row = sheet.Rows[r];
				bool hasCells = false;
				for (int c = 0; row._cells != null && c < row._cells.Count && !hasCells; c++)
				{
					hasCells = row._cells[c] != null;
				}
				if (!hasCells && row._height < 0 && row.Visible && row.Style == null)
				{
					continue;
				}
				w.WriteStartElement("row", NsMain);
				w.WriteAttributeString("r", (r + 1).ToString(CultureInfo.InvariantCulture));
				// A negative height means default; a set height of 240 is written as ht 12.
				if (row._height >= 0)
				{
					w.WriteAttributeString("ht", Number(row._height / 20.0));
					w.WriteAttributeString("customHeight", "1");
				}
				if (!row.Visible) w.WriteAttributeString("hidden", "1");
				if (row.Style != null)
				{
					w.WriteAttributeString("s", row._ixfe.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("customFormat", "1");
				}
				// WriteCell may still write nothing for a cell that has no value, style or
				// formula.
				for (int c = 0; row._cells != null && c < row._cells.Count; c++)
				{
					XLCell cell = row._cells[c] as XLCell;
					if (cell != null)
					{
						WriteCell(w, sheet, cell, r, c, links);
					}
				}
				w.WriteEndElement();
			}
			w.WriteEndElement();

			// merged ranges
			if (sheet.MergedCells.Count > 0)
			{
				// Each range is written as from:to cell names.
				w.WriteStartElement("mergeCells", NsMain);
				w.WriteAttributeString("count", sheet.MergedCells.Count.ToString(CultureInfo.InvariantCulture));
				foreach (XLCellRange cr in sheet.MergedCells)
				{
					w.WriteStartElement("mergeCell", NsMain);
					w.WriteAttributeString("ref", CellName(cr.RowFrom, cr.ColumnFrom) + ":" + CellName(cr.RowTo, cr.ColumnTo));
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}

			// hyperlinks: links into the book go by location, others by an external relationship
			bool linksStarted = false;
			// A second pass over the cells, in the same row and column order as the data.
			for (int r = 0; r < sheet.Rows.Count; r++)
			{
				ArrayList cells = sheet.Rows[r]._cells;
				for (int c = 0; cells != null && c < cells.Count; c++)
				{
					XLCell cell = cells[c] as XLCell;
					if (cell == null || string.IsNullOrEmpty(cell.Hyperlink))
					{
						continue;
					}
					if (!linksStarted)
					{
						w.WriteStartElement("hyperlinks", NsMain);
						linksStarted = true;
					}
					w.WriteStartElement("hyperlink", NsMain);
					w.WriteAttributeString("ref", CellName(r, c));
					string link = cell.Hyperlink;
					// A link starting with '#' points into the workbook and needs no relationship:
					// '#Sheet2!A1' becomes location Sheet2!A1. Any other link is added to links
					// and gets an rId equal to its position, the order WriteSheetRels uses.
					if (link.StartsWith("#"))
					{
						w.WriteAttributeString("location", link.Substring(1));
					}
					else
					{
						links.Add(link);
						w.WriteAttributeString("id", NsRel, "rId" + links.Count);
					}
					w.WriteEndElement();
				}
			}
			if (linksStarted)
			{
				w.WriteEndElement();
			}

			// print settings
			XLPrintSettings ps = sheet.PrintSettings;
			// Negative margins mean unset and take defaults: 0.75 left and right, 1 top and
			// bottom, 0.5 header and footer.
			w.WriteStartElement("pageMargins", NsMain);
			w.WriteAttributeString("left", Number(ps.MarginLeft >= 0 ? ps.MarginLeft : 0.75));
			w.WriteAttributeString("right", Number(ps.MarginRight >= 0 ? ps.MarginRight : 0.75));
			w.WriteAttributeString("top", Number(ps.MarginTop >= 0 ? ps.MarginTop : 1));
			w.WriteAttributeString("bottom", Number(ps.MarginBottom >= 0 ? ps.MarginBottom : 1));
			w.WriteAttributeString("header", Number(ps.MarginHeader >= 0 ? ps.MarginHeader : 0.5));
			w.WriteAttributeString("footer", Number(ps.MarginFooter >= 0 ? ps.MarginFooter : 0.5));
			w.WriteEndElement();
			if (!string.IsNullOrEmpty(ps.Header) || !string.IsNullOrEmpty(ps.Footer))
			{
				w.WriteStartElement("headerFooter", NsMain);
				if (!string.IsNullOrEmpty(ps.Header)) w.WriteElementString("oddHeader", NsMain, ps.Header);
				if (!string.IsNullOrEmpty(ps.Footer)) w.WriteElementString("oddFooter", NsMain, ps.Footer);
				w.WriteEndElement();
			}

			// page breaks after rows and columns
			WriteBreaks(w, "rowBreaks", sheet.Rows.Count, delegate(int i) { return sheet.Rows[i].PageBreak; }, 16383);
			// The last argument is the extent of each break: row breaks, above, run to column
			// index 16383 and column breaks to row index 1048575, the last indexes of the grid.
			WriteBreaks(w, "colBreaks", sheet.Columns.Count, delegate(int i) { return sheet.Columns[i].PageBreak; }, 1048575);

			// pictures (the drawing's relationship follows the hyperlinks')
			if (drawing)
			{
				// links is complete here, so the drawing takes the id after the last hyperlink,
				// the same id WriteSheetRels gives it.
				w.WriteStartElement("drawing", NsMain);
				w.WriteAttributeString("id", NsRel, "rId" + (links.Count + 1));
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Chooses the cell type and value text. A string found in the shared table is written by
		/// index, a non-empty one not in the table inline, and an empty one with no value. Dates
		/// become serial numbers with no type, exceptions become error cells with their message,
		/// booleans 1 or 0.
		/// </summary>
		private void WriteCell(XmlWriter w, XLSheet sheet, XLCell cell, int r, int c, ArrayList links)
		{
			object val = cell.Value;
			// DBNull, images and shapes are handled as an empty value.
			if (val == DBNull.Value || val is Image || val is XLShape)
			{
				val = null;
			}
			// style falls back from cell to row to column, as in the BIFF writer
			int ixfe = cell._ixfe;
			if (ixfe == 0)
				ixfe = sheet.Rows[r]._ixfe;
			if (ixfe == 0)
				ixfe = sheet.Columns[c]._ixfe;
			// With no value, no style after the fallback and no formula, no element is written.
			if (val == null && ixfe == 0 && cell._formula == null)
			{
				return;
			}

			w.WriteStartElement("c", NsMain);
			w.WriteAttributeString("r", CellName(r, c));
			if (ixfe != 0)
			{
				w.WriteAttributeString("s", ixfe.ToString(CultureInfo.InvariantCulture));
			}

			string type = null;
			string text = null;
			if (val is string)
			{
				int index = _book._sst.IndexOf(val);
				if (index >= 0)
				{
					type = "s";
					text = index.ToString(CultureInfo.InvariantCulture);
				}
				else if (((string)val).Length > 0)
				{
					type = "inlineStr";
				}
			}
			else if (val is bool)
			{
				type = "b";
				text = ((bool)val) ? "1" : "0";
			}
			else if (val is DateTime)
			{
				text = Number(XLCell.ToExcelDate((DateTime)val));
			}
			else if (val is Exception)
			{
				type = "e";
				text = ((Exception)val).Message;
			}
			else if (val is byte || val is sbyte || val is Int16 || val is UInt16 || val is Int32 || val is UInt32 ||
				val is Int64 || val is UInt64 || val is Single || val is Double || val is Decimal)
			{
				// A float within the decimal range goes through decimal, which keeps at most 7
				// significant digits, so 0.1f is written as 0.1 rather than 0.100000001490116; NaN
				// and infinite floats fail the range test and reach the error branch unchanged.
				if (val is Single && Math.Abs((Single)val) < (Single)Decimal.MaxValue)
				{
					val = Convert.ToDecimal(val);
				}
				double number = Convert.ToDouble(val);
				if (Double.IsNaN(number) || Double.IsInfinity(number))
				{
					type = "e";
					text = Double.IsNaN(number) ? "#NUM!" : "#DIV/0!";
				}
				else
				{
					text = Number(number);
				}
			}
			else if (val != null)
			{
				// other values are written as text (formatted with the style's format if possible)
				XLStyle style = cell.Style;
				// The style format is applied only to IFormattable values and only when non-empty;
				// otherwise ToString is used.
				val = (val is IFormattable && style != null && style.Format.Length > 0)
					? ((IFormattable)val).ToString(style.Format, CultureInfo.InvariantCulture)
					: val.ToString();
				type = "inlineStr";
			}

			// With a formula, string results become type str with their text as the cached value
			// in v. The t attribute is written before the f child because XmlWriter takes
			// attributes only before content. A leading '=' is dropped, so =SUM(A1:A3) becomes
			// SUM(A1:A3).
			if (cell._formula != null && cell.Formula.Length > 0)
			{
				if (type == "s" || type == "inlineStr")
				{
					type = "str";
					text = (string)val;
				}
				if (type != null) w.WriteAttributeString("t", type);
				string formula = cell.Formula;
				w.WriteElementString("f", NsMain, formula.StartsWith("=") ? formula.Substring(1) : formula);
			}
			else if (type != null)
			{
				w.WriteAttributeString("t", type);
			}

			// Inline text is reached only without a formula, since a formula turns inlineStr into
			// str.
			if (type == "inlineStr")
			{
				w.WriteStartElement("is", NsMain);
				WriteText(w, (string)val);
				w.WriteEndElement();
			}
			else if (text != null)
			{
				w.WriteElementString("v", NsMain, text);
			}
			w.WriteEndElement();
		}

		private delegate bool BreakTest(int index);

		/// <summary>
		/// Collects each index whose test is true as id index+1, so index 4 gives id 5, and writes
		/// nothing when there are none; count and manualBreakCount are equal because every break is
		/// marked manual.
		/// </summary>
		private static void WriteBreaks(XmlWriter w, string name, int count, BreakTest isBreak, int max)
		{
			ArrayList breaks = new ArrayList();
			for (int i = 0; i < count; i++)
			{
				if (isBreak(i))
				{
					breaks.Add(i + 1);
				}
			}
			if (breaks.Count == 0)
			{
				return;
			}
			w.WriteStartElement(name, NsMain);
			w.WriteAttributeString("count", breaks.Count.ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("manualBreakCount", breaks.Count.ToString(CultureInfo.InvariantCulture));
			foreach (int id in breaks)
			{
				w.WriteStartElement("brk", NsMain);
				w.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("max", max.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("man", "1");
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}

		/// <summary>
		/// Hyperlinks take rId1 onward in the order WriteSheet added them, all as external targets;
		/// the drawing takes the next id, with a target relative to the worksheets folder.
		/// </summary>
		private static void WriteSheetRels(XmlWriter w, ArrayList links, string drawing)
		{
			w.WriteStartElement("Relationships", NsPackageRel);
			for (int i = 0; i < links.Count; i++)
			{
				WriteRelationship(w, "rId" + (i + 1), RelHyperlink, (string)links[i], true);
			}
			if (drawing != null)
			{
				WriteRelationship(w, "rId" + (links.Count + 1), RelDrawing, "../drawings/" + drawing, false);
			}
			w.WriteEndElement();
		}

		#endregion

		#region ** pictures

		/// <summary>
		/// The picture shapes of a sheet that hold an image (other shapes are not written).
		/// </summary>
		private static ArrayList GetPictures(XLSheet sheet)
		{
			ArrayList pictures = new ArrayList();
			foreach (XLShape shape in sheet.Shapes)
			{
				XLPictureShape picture = shape as XLPictureShape;
				if (picture != null && picture.Image != null)
				{
					pictures.Add(picture);
				}
			}
			return pictures;
		}

		/// <summary>
		/// Writes the sheet's drawing part, its relationships and one PNG image per picture.
		/// </summary>
		private void WriteDrawing(C1ZipFile zip, XLSheet sheet, ArrayList pictures, string drawing)
		{
			// media follows the order of pictures, so the image of picture i+1 gets rId{i+1} in
			// the drawing relationships.
			ArrayList media = new ArrayList();
			ArrayList links = new ArrayList();	// picture links, by relationships after the images'
			foreach (XLPictureShape picture in pictures)
			{
				// The counter spans the whole package, so the first picture of a sheet follows the
				// last image of earlier sheets.
				_images++;
				string name = string.Format("image{0}.png", _images);
				using (MemoryStream ms = new MemoryStream())
				{
					// Every image is stored as PNG, whatever its source format, matching the png
					// default content type.
					picture.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
					AddPart(zip, "xl/media/" + name, ms.ToArray());
				}
				media.Add(name);
			}
			// The drawing part is written before its relationships because WriteAnchor fills links
			// as it goes.
			AddPart(zip, "xl/drawings/" + drawing, delegate(XmlWriter w)
			{
				w.WriteStartElement("xdr", "wsDr", NsDrawing);
				w.WriteAttributeString("xmlns", "a", null, NsDrawingMain);
				w.WriteAttributeString("xmlns", "r", null, NsRel);
				for (int i = 0; i < pictures.Count; i++)
				{
					WriteAnchor(w, sheet, (XLPictureShape)pictures[i], i + 1, pictures.Count, links);
				}
				w.WriteEndElement();
			});
			AddPart(zip, "xl/drawings/_rels/" + drawing + ".rels", delegate(XmlWriter w)
			{
				w.WriteStartElement("Relationships", NsPackageRel);
				for (int i = 0; i < media.Count; i++)
				{
					WriteRelationship(w, "rId" + (i + 1), RelImage, "../media/" + media[i], false);
				}
				// Picture hyperlinks take the ids after the images; a target starting with '#' is
				// written as an internal relationship, not as external.
				for (int i = 0; i < links.Count; i++)
				{
					string link = (string)links[i];
					WriteRelationship(w, "rId" + (media.Count + i + 1), RelHyperlink, link, !link.StartsWith("#"));
				}
				w.WriteEndElement();
			});
		}

		/// <summary>
		/// Writes a picture anchored from the cell its top left corner is in to the cell of its
		/// bottom right corner (the shape's rectangle is relative to its own cell, in twips); a
		/// picture link is noted for the drawing's relationships, which follow its images'.
		/// </summary>
		private static void WriteAnchor(XmlWriter w, XLSheet sheet, XLPictureShape picture, int index, int images, ArrayList links)
		{
			Rectangle rc = picture.Rectangle;
			int x = sheet.GetColumnWidth(picture.Column) + rc.X;
			int y = sheet.GetRowHeight(picture.Row) + rc.Y;
			w.WriteStartElement("xdr", "twoCellAnchor", NsDrawing);
			w.WriteAttributeString("editAs", "oneCell");
			WriteMarker(w, sheet, "from", x, y);
			WriteMarker(w, sheet, "to", x + rc.Width, y + rc.Height);
			w.WriteStartElement("xdr", "pic", NsDrawing);
			w.WriteStartElement("xdr", "nvPicPr", NsDrawing);
			w.WriteStartElement("xdr", "cNvPr", NsDrawing);
			// The non-visual id is index+1; a picture without a name is called 'Picture ' plus its
			// one-based index.
			w.WriteAttributeString("id", (index + 1).ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("name", string.IsNullOrEmpty(picture.Name) ? "Picture " + index : picture.Name);
			// With 2 images and a link only on the second picture, links holds one entry after the
			// Add, so the click uses rId3, the id the drawing relationships give the first link.
			if (picture.Hyperlink.Length > 0)
			{
				links.Add(picture.Hyperlink);
				w.WriteStartElement("a", "hlinkClick", NsDrawingMain);
				w.WriteAttributeString("id", NsRel, "rId" + (images + links.Count));
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.WriteElementString("xdr", "cNvPicPr", NsDrawing, string.Empty);
			w.WriteEndElement();
			w.WriteStartElement("xdr", "blipFill", NsDrawing);
			w.WriteStartElement("a", "blip", NsDrawingMain);
			// Picture index i embeds rId{i}, the i-th image relationship.
			w.WriteAttributeString("embed", NsRel, "rId" + index);
			w.WriteEndElement();
			w.WriteStartElement("a", "stretch", NsDrawingMain);
			w.WriteElementString("a", "fillRect", NsDrawingMain, string.Empty);
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteStartElement("xdr", "spPr", NsDrawing);
			w.WriteStartElement("a", "xfrm", NsDrawingMain);
			w.WriteStartElement("a", "off", NsDrawingMain);
			// Twips are cast to long before scaling, because 635 times a value above about 3.38
			// million would overflow an int.
			w.WriteAttributeString("x", ((long)x * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("y", ((long)y * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
			w.WriteStartElement("a", "ext", NsDrawingMain);
			w.WriteAttributeString("cx", ((long)rc.Width * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteAttributeString("cy", ((long)rc.Height * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteStartElement("a", "prstGeom", NsDrawingMain);
			w.WriteAttributeString("prst", "rect");
			w.WriteElementString("a", "avLst", NsDrawingMain, string.Empty);
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteEndElement();
			w.WriteElementString("xdr", "clientData", NsDrawing, string.Empty);
			w.WriteEndElement();
		}

		/// <summary>
		/// Turns a twip position into a column and row plus the offset inside that cell, using the
		/// sheet's lookups from column and row 0; offsets go out in EMU, so 100 twips become 63500.
		/// </summary>
		private static void WriteMarker(XmlWriter w, XLSheet sheet, string name, int x, int y)
		{
			int colOff, rowOff;
			int col = sheet.GetColumnForWidth(0, x, out colOff);
			int row = sheet.GetRowForHeight(0, y, out rowOff);
			w.WriteStartElement("xdr", name, NsDrawing);
			w.WriteElementString("xdr", "col", NsDrawing, col.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("xdr", "colOff", NsDrawing, ((long)colOff * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("xdr", "row", NsDrawing, row.ToString(CultureInfo.InvariantCulture));
			w.WriteElementString("xdr", "rowOff", NsDrawing, ((long)rowOff * EmuPerTwip).ToString(CultureInfo.InvariantCulture));
			w.WriteEndElement();
		}

		#endregion
	}
}
