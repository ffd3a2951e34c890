/*
 * Reads an Office Open XML package into the book. Load copies the input into memory, opens it as a
 * zip and calls LoadWorkbook, which finds the workbook part through the package relationships,
 * fills _strings and _book._styles, and then loads each sheet part, whose cells index into those
 * two lists. ReadRels turns each part's relationship ids into package paths, and sheets,
 * hyperlinks, drawings and pictures are all located through them. _zip is set only while
 * LoadWorkbook runs, and the namespace manager _ns is created by the first part read and reused
 * afterwards.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;
using C1.C1Zip;

namespace C1.C1Excel
{
	/// <summary>
	/// Reads an Office Open XML spreadsheet (.xlsx) into a workbook: sheets, cell values and
	/// formulas, styles, row heights, column widths, merged ranges, hyperlinks, frozen panes and
	/// page margins, header and footer.
	/// </summary>
	internal class OpenXmlReader
	{
		/// <summary>
		/// The book being filled: its sheets, number formats, styles, date system and author are
		/// written here.
		/// </summary>
		private C1XLBook _book;
		/// <summary>
		/// Open package, set only for the duration of LoadWorkbook; ReadPart and LoadDrawing read
		/// from it, so they can only run inside Load.
		/// </summary>
		private C1ZipFile _zip;
		/// <summary>
		/// Prefixes x, r, p, xdr and a used by every XPath query in this class; built once from the
		/// first document's name table.
		/// </summary>
		private XmlNamespaceManager _ns;
		/// <summary>
		/// Shared strings in file order, so a cell of type "s" with value 3 gets the fourth entry;
		/// filled only when fillSheets is true, which is also the only case in which cells are
		/// read.
		/// </summary>
		private ArrayList _strings;

		internal OpenXmlReader(C1XLBook book)
		{
			_book = book;
		}

		/// <summary>
		/// The file is opened read-only with read sharing and is closed when loading returns.
		/// </summary>
		internal void Load(string fileName, bool fillSheets)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Load(fs, fillSheets);
			}
		}

		/// <summary>
		/// With fillSheets false only sheet names and visibility, the date system, the author and
		/// the active tab are read; shared strings, styles and sheet contents are skipped.
		/// </summary>
		internal void Load(Stream stream, bool fillSheets)
		{
			// the package is read from a copy, so the caller's stream stays open
			MemoryStream ms = new MemoryStream();
			stream.CopyTo(ms);
			ms.Position = 0;
			using (C1ZipFile zip = new C1ZipFile(ms, false))
			{
				_zip = zip;
				_book.Reset();
				LoadWorkbook(fillSheets);
				_zip = null;
			}
			// as after loading a BIFF file: the normal style gives the default font, and the
			// save-time tables are cleared
			if (fillSheets && _book._styles.Count > 0)
			{
				// Style 0 is the first cellXfs entry, the only one that takes font 0 in
				// LoadStyles, so its font becomes the book's default font.
				_book.DefaultFont = ((XLStyle)_book._styles[0]).Font;
			}
			_book._styles.Clear();
			_book._sst.Clear();
			// A package whose workbook lists no sheets still ends up with one empty sheet.
			if (_book.Sheets.Count == 0)
			{
				_book.Sheets.Add();
			}
		}

		#region ** parts

		/// <summary>
		/// A missing entry returns null, so callers treat optional parts (shared strings, styles,
		/// relationships, drawings) as absent instead of failing.
		/// </summary>
		private XmlDocument ReadPart(string name)
		{
			C1ZipEntry entry = _zip.Entries[name];
			if (entry == null)
			{
				return null;
			}
			XmlDocument doc = new XmlDocument();
			// With no resolver the parser fetches no external resources referenced by the part.
			doc.XmlResolver = null;
			using (Stream s = entry.OpenReader())
			{
				doc.Load(s);
			}
			if (_ns == null)
			{
				_ns = new XmlNamespaceManager(doc.NameTable);
				_ns.AddNamespace("x", OpenXmlWriter.NsMain);
				_ns.AddNamespace("r", OpenXmlWriter.NsRel);
				_ns.AddNamespace("p", OpenXmlWriter.NsPackageRel);
				_ns.AddNamespace("xdr", OpenXmlWriter.NsDrawing);
				_ns.AddNamespace("a", OpenXmlWriter.NsDrawingMain);
			}
			return doc;
		}

		/// <summary>
		/// Reads the relationships of a part: id to target, resolved against the part's folder.
		/// </summary>
		private Hashtable ReadRels(string partName)
		{
			Hashtable rels = new Hashtable();
			// For "xl/worksheets/sheet1.xml" the folder is "xl/worksheets/" and the relationships
			// part is "xl/worksheets/_rels/sheet1.xml.rels"; a name without a slash gives an empty
			// folder.
			string folder = partName.Substring(0, partName.LastIndexOf('/') + 1);
			XmlDocument doc = ReadPart(folder + "_rels/" + partName.Substring(folder.Length) + ".rels");
			if (doc == null)
			{
				return rels;
			}
			foreach (XmlElement e in doc.SelectNodes("/p:Relationships/p:Relationship", _ns))
			{
				string target = e.GetAttribute("Target");
				// a link into the book ("#Sheet1!A1") is kept as it is
				if (e.GetAttribute("TargetMode") != "External" && !target.StartsWith("#"))
				{
					// A target beginning with "/" is package-absolute and only loses the slash;
					// any other target is relative to the part's folder.
					target = target.StartsWith("/") ? target.Substring(1) : folder + target;
					// resolve "../" against the folder
					int up;
					// Trace for "xl/worksheets/../media/image1.png": up is 13, start is 3, and
					// removing 14 characters leaves "xl/media/image1.png". A "../" at the very
					// start has no leading slash and is left as it is.
					while ((up = target.IndexOf("/../")) > 0)
					{
						int start = target.LastIndexOf('/', up - 1) + 1;
						target = target.Remove(start, up + 4 - start);
					}
				}
				// If two relationships share an id, the later one wins.
				rels[e.GetAttribute("Id")] = target;
			}
			return rels;
		}

		private void LoadWorkbook(bool fillSheets)
		{
			// the workbook part is named by the package relationships
			string workbookPart = "xl/workbook.xml";
			XmlDocument rootRels = ReadPart("_rels/.rels");
			if (rootRels != null)
			{
				foreach (XmlElement e in rootRels.SelectNodes("/p:Relationships/p:Relationship", _ns))
				{
					// Relationship types are matched by suffix, so the namespace URI in front of
					// "/officeDocument" or "/core-properties" is not checked.
					if (e.GetAttribute("Type").EndsWith("/officeDocument"))
						workbookPart = e.GetAttribute("Target").TrimStart('/');
					else if (e.GetAttribute("Type").EndsWith("/core-properties"))
						LoadCoreProperties(e.GetAttribute("Target").TrimStart('/'));
				}
			}
			XmlDocument wb = ReadPart(workbookPart);
			if (wb == null)
			{
				// A package without its workbook part is reported as an invalid file format.
				C1XLBook.Throw("Invalid file format.");
			}
			Hashtable rels = ReadRels(workbookPart);
			XmlElement pr = (XmlElement)wb.SelectSingleNode("/x:workbook/x:workbookPr", _ns);
			// Must be set before any sheet loads, because LoadCell uses it to turn numbers in date
			// formats into dates; a missing workbookPr or date1904 means the 1900 system.
			_book._use1904DateSystem = pr != null && IsTrue(pr.GetAttribute("date1904"));

			if (fillSheets)
			{
				// Strings and styles come before the sheets because cell "t" and "s" attributes
				// index into them.
				LoadStrings(rels);
				LoadStyles(rels);
			}

			foreach (XmlElement e in wb.SelectNodes("/x:workbook/x:sheets/x:sheet", _ns))
			{
				// A sheet whose relationship id does not resolve still gets added, but stays
				// empty.
				string target = rels[e.GetAttribute("id", OpenXmlWriter.NsRel)] as string;
				XLSheet sheet = _book.Sheets.Add(e.GetAttribute("name"));
				// Any state other than empty or "visible", such as "hidden", makes the sheet
				// invisible.
				sheet.Visible = e.GetAttribute("state").Length == 0 || e.GetAttribute("state") == "visible";
				if (fillSheets && target != null)
				{
					LoadSheet(sheet, target);
				}
			}
			XmlElement view = (XmlElement)wb.SelectSingleNode("/x:workbook/x:bookViews/x:workbookView", _ns);
			if (view != null && view.GetAttribute("activeTab").Length > 0)
			{
				_book.Sheets.SelectedIndex = int.Parse(view.GetAttribute("activeTab"), CultureInfo.InvariantCulture);
			}
		}

		private void LoadCoreProperties(string part)
		{
			XmlDocument doc = ReadPart(part);
			if (doc == null)
			{
				return;
			}
			// The creator element in the Dublin Core namespace; only the first one is used.
			XmlNodeList list = doc.GetElementsByTagName("creator", "http://purl.org/dc/elements/1.1/");
			if (list.Count > 0)
			{
				_book.Author = list[0].InnerText;
			}
		}

		private void LoadStrings(Hashtable rels)
		{
			_strings = new ArrayList();
			XmlDocument doc = ReadPart(PartOfType(rels, "sharedStrings.xml"));
			if (doc == null)
			{
				return;
			}
			foreach (XmlElement si in doc.SelectNodes("/x:sst/x:si", _ns))
			{
				_strings.Add(Text(si));
			}
		}

		/// <summary>
		/// Text of a string item: its plain text, or the runs of rich text joined.
		/// </summary>
		private string Text(XmlElement si)
		{
			string s = string.Empty;
			// Selects plain text and the text of rich-text runs in document order; text under
			// phonetic runs is not a match for either path, so it is left out.
			foreach (XmlNode t in si.SelectNodes("x:t|x:r/x:t", _ns))
			{
				s += t.InnerText;
			}
			// characters written as _xHHHH_
			StringBuilder sb = new StringBuilder(s.Length);
			// Trace for "A_x000D_B": at i = 1 an escape is found, character 0x000D is appended, i
			// jumps to 7 and the loop step brings it to 8, so the result is "A", a carriage
			// return, then "B".
			for (int i = 0; i < s.Length; i++)
			{
				if (IsEscape(s, i))
				{
					sb.Append((char)int.Parse(s.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
					i += 6;
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Whether an escaped character (_xHHHH_) starts at a position of a text.
		/// </summary>
		internal static bool IsEscape(string s, int i)
		{
			// An escape needs seven characters: underscore, lowercase x, four hex digits,
			// underscore; an uppercase X or a shorter tail is copied literally.
			if (i + 7 > s.Length || s[i] != '_' || s[i + 1] != 'x' || s[i + 6] != '_')
				return false;
			for (int k = i + 2; k < i + 6; k++)
			{
				if (!Uri.IsHexDigit(s[k]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first relationship target equal to the file name or ending in "/" plus it;
		/// with no match it falls back to the name under "xl/". Hashtable order is not defined, so
		/// with several matches any one may be returned.
		/// </summary>
		private static string PartOfType(Hashtable rels, string fileName)
		{
			foreach (string target in rels.Values)
			{
				if (target.EndsWith("/" + fileName) || target == fileName)
					return target;
			}
			return "xl/" + fileName;
		}

		#endregion

		#region ** styles

		private void LoadStyles(Hashtable rels)
		{
			// Custom number formats go into _book._formats by id, and every cellXfs entry becomes
			// one XLStyle appended in order, so a cell's "s" attribute is also its index in
			// _book._styles.
			XmlDocument doc = ReadPart(PartOfType(rels, "styles.xml"));
			if (doc == null)
			{
				return;
			}
			foreach (XmlElement e in doc.SelectNodes("/x:styleSheet/x:numFmts/x:numFmt", _ns))
			{
				_book._formats[short.Parse(e.GetAttribute("numFmtId"), CultureInfo.InvariantCulture)] = e.GetAttribute("formatCode");
			}
			XmlNodeList fonts = doc.SelectNodes("/x:styleSheet/x:fonts/x:font", _ns);
			XmlNodeList fills = doc.SelectNodes("/x:styleSheet/x:fills/x:fill", _ns);
			XmlNodeList borders = doc.SelectNodes("/x:styleSheet/x:borders/x:border", _ns);
			foreach (XmlElement xf in doc.SelectNodes("/x:styleSheet/x:cellXfs/x:xf", _ns))
			{
				XLStyle style = new XLStyle(_book);
				int fmt = Int(xf, "numFmtId");
				// Id 0 leaves Format unset; an id with no entry in _formats gives a null format.
				if (fmt > 0)
				{
					style.Format = _book._formats[(short)fmt] as string;
				}
				int fontId = Int(xf, "fontId");
				// Font 0 is applied only to the first style; later styles that refer to font 0 get
				// no font set, and ids past the font list are ignored.
				if (fontId < fonts.Count && (fontId > 0 || _book._styles.Count == 0))
				{
					LoadFont(style, (XmlElement)fonts[fontId]);
				}
				int fillId = Int(xf, "fillId");
				// Fill 0 is skipped, and only a solid pattern with an rgb foreground color sets
				// BackColor.
				if (fillId > 0 && fillId < fills.Count)
				{
					XmlElement fg = (XmlElement)fills[fillId].SelectSingleNode("x:patternFill[@patternType='solid']/x:fgColor", _ns);
					if (fg != null && fg.GetAttribute("rgb").Length > 0)
						style.BackColor = ReadColor(fg);
				}
				int borderId = Int(xf, "borderId");
				// Border 0 is skipped; each side is set only when ReadBorder finds a known,
				// non-zero style.
				if (borderId > 0 && borderId < borders.Count)
				{
					XmlElement b = (XmlElement)borders[borderId];
					XLLineStyleEnum line;
					Color color;
					if (ReadBorder(b, "left", out line, out color)) { style.BorderLeft = line; style.BorderColorLeft = color; }
					if (ReadBorder(b, "right", out line, out color)) { style.BorderRight = line; style.BorderColorRight = color; }
					if (ReadBorder(b, "top", out line, out color)) { style.BorderTop = line; style.BorderColorTop = color; }
					if (ReadBorder(b, "bottom", out line, out color)) { style.BorderBottom = line; style.BorderColorBottom = color; }
				}
				XmlElement align = (XmlElement)xf.SelectSingleNode("x:alignment", _ns);
				if (align != null)
				{
					// The position in OpenXmlWriter.HorzNames (and VertNames) is cast straight to
					// the enum, so those arrays must follow the enum's value order; an unknown or
					// missing name gives -1 and leaves the alignment unset.
					int h = Array.IndexOf(OpenXmlWriter.HorzNames, align.GetAttribute("horizontal"));
					if (h >= 0) style.AlignHorz = (XLAlignHorzEnum)h;
					int v = Array.IndexOf(OpenXmlWriter.VertNames, align.GetAttribute("vertical"));
					if (v >= 0) style.AlignVert = (XLAlignVertEnum)v;
					if (IsTrue(align.GetAttribute("wrapText"))) style.WordWrap = true;
					if (align.GetAttribute("textRotation").Length > 0) style.Rotation = Int(align, "textRotation");
				}
				XmlElement protection = (XmlElement)xf.SelectSingleNode("x:protection", _ns);
				// Only an explicit locked="0" unlocks the style; anything else leaves Locked as
				// the style has it.
				if (protection != null && protection.GetAttribute("locked") == "0")
				{
					style.Locked = false;
				}
				// Added even when nothing was read into it, so list positions keep matching the
				// file's xf indices.
				_book._styles.Add(style);
			}
		}

		private void LoadFont(XLStyle style, XmlElement font)
		{
			// The mere presence of b, i, strike or u sets the flag; their val attributes are not
			// read.
			FontStyle fs = FontStyle.Regular;
			if (font.SelectSingleNode("x:b", _ns) != null) fs |= FontStyle.Bold;
			if (font.SelectSingleNode("x:i", _ns) != null) fs |= FontStyle.Italic;
			if (font.SelectSingleNode("x:strike", _ns) != null) fs |= FontStyle.Strikeout;
			if (font.SelectSingleNode("x:u", _ns) != null) fs |= FontStyle.Underline;
			XmlElement name = (XmlElement)font.SelectSingleNode("x:name", _ns);
			XmlElement size = (XmlElement)font.SelectSingleNode("x:sz", _ns);
			// A missing size gives 10 points and a missing name gives Arial.
			float points = (size == null) ? 10f : float.Parse(size.GetAttribute("val"), CultureInfo.InvariantCulture);
			style.Font = new Font(name == null ? "Arial" : name.GetAttribute("val"), points, fs);
			XmlElement color = (XmlElement)font.SelectSingleNode("x:color", _ns);
			if (color != null && color.GetAttribute("rgb").Length > 0)
			{
				style.ForeColor = ReadColor(color);
			}
		}

		private bool ReadBorder(XmlElement border, string side, out XLLineStyleEnum line, out Color color)
		{
			line = XLLineStyleEnum.None;
			color = Color.Black;
			XmlElement e = (XmlElement)border.SelectSingleNode("x:" + side, _ns);
			if (e == null)
			{
				return false;
			}
			// The position in OpenXmlWriter.BorderNames is cast to XLLineStyleEnum, so that array
			// must be laid out by the enum's values; position 0 and unknown names (-1) count as no
			// border.
			int index = Array.IndexOf(OpenXmlWriter.BorderNames, e.GetAttribute("style"));
			if (index <= 0)
			{
				return false;
			}
			line = (XLLineStyleEnum)index;
			XmlElement c = (XmlElement)e.SelectSingleNode("x:color", _ns);
			if (c != null && c.GetAttribute("rgb").Length > 0)
			{
				color = ReadColor(c);
			}
			return true;
		}

		/// <summary>
		/// Reads an ARGB color ("FF0000FF"); other color kinds (theme, indexed) give black.
		/// </summary>
		private static Color ReadColor(XmlElement e)
		{
			string rgb = e.GetAttribute("rgb");
			if (rgb.Length == 8)
			{
				return Color.FromArgb(int.Parse(rgb, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
			}
			// Six digits carry no alpha, so "0000FF" parses to 255 with alpha 0 and is then given
			// full alpha.
			if (rgb.Length == 6)
			{
				return Color.FromArgb(255, Color.FromArgb(int.Parse(rgb, NumberStyles.HexNumber, CultureInfo.InvariantCulture)));
			}
			return Color.Black;
		}

		#endregion

		#region ** sheets

		private static bool IsTrue(string s)
		{
			// Only "1" and "true" count; "TRUE", "0", "false" and an empty string are false.
			return s == "1" || s == "true";
		}

		private static int Int(XmlElement e, string name)
		{
			string s = e.GetAttribute(name);
			// A missing attribute gives 0, while a malformed one throws from int.Parse.
			return (s.Length == 0) ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
		}

		private static double Dbl(XmlElement e, string name)
		{
			// The attribute must be present: an empty string makes double.Parse throw, which is
			// why optional values go through Dbl0.
			return double.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);
		}

		private XLStyle StyleAt(int index)
		{
			// Index 0, the default xf, maps to null like an out-of-range index, so cells and rows
			// with the default format carry no style.
			return (index > 0 && index < _book._styles.Count) ? (XLStyle)_book._styles[index] : null;
		}

		private void LoadSheet(XLSheet sheet, string part)
		{
			XmlDocument doc = ReadPart(part);
			if (doc == null)
			{
				return;
			}
			Hashtable rels = ReadRels(part);
			XmlElement root = doc.DocumentElement;

			XmlElement pane = (XmlElement)root.SelectSingleNode("x:sheetViews/x:sheetView/x:pane[@state='frozen']", _ns);
			if (pane != null)
			{
				// xSplit and ySplit are the frozen column and row counts; fractional values are
				// truncated.
				sheet.Rows.Frozen = (int)Dbl0(pane, "ySplit");
				sheet.Columns.Frozen = (int)Dbl0(pane, "xSplit");
			}
			XmlElement format = (XmlElement)root.SelectSingleNode("x:sheetFormatPr", _ns);
			if (format != null)
			{
				if (format.GetAttribute("defaultColWidth").Length > 0)
					sheet._defColWidth = (int)Math.Round(Dbl(format, "defaultColWidth") * 256);
				if (format.GetAttribute("defaultRowHeight").Length > 0)
					sheet._defRowHeight = (int)Math.Round(Dbl(format, "defaultRowHeight") * 20);
			}

			foreach (XmlElement e in root.SelectNodes("x:cols/x:col", _ns))
			{
				// min and max are 1-based and inclusive, so min 2 and max 4 touch column indexes
				// 1, 2 and 3.
				for (int c = Int(e, "min") - 1; c < Int(e, "max"); c++)
				{
					XLColumn col = sheet.Columns[c];
					if (IsTrue(e.GetAttribute("customWidth")) && e.GetAttribute("width").Length > 0)
						col._width = (int)Math.Round(Dbl(e, "width") * 256);
					if (IsTrue(e.GetAttribute("hidden")))
						col.Visible = false;
					// Runs for every column in the range, so a col element without a style (0)
					// gives its columns a null style.
					col.Style = StyleAt(Int(e, "style"));
				}
			}

			int rowIndex = -1;
			foreach (XmlElement e in root.SelectNodes("x:sheetData/x:row", _ns))
			{
				// r is 1-based; a row without it follows the previous one, and a first row without
				// it becomes row 0.
				rowIndex = (e.GetAttribute("r").Length > 0) ? Int(e, "r") - 1 : rowIndex + 1;
				XLRow row = sheet.Rows[rowIndex];
				if (IsTrue(e.GetAttribute("customHeight")) && e.GetAttribute("ht").Length > 0)
					row.Height = (int)Math.Round(Dbl(e, "ht") * 20);
				if (IsTrue(e.GetAttribute("hidden")))
					row.Visible = false;
				if (IsTrue(e.GetAttribute("customFormat")))
					row.Style = StyleAt(Int(e, "s"));
				int colIndex = -1;
				foreach (XmlElement c in e.SelectNodes("x:c", _ns))
				{
					// A cell without r follows the previous cell of the row, and the first one
					// becomes column 0.
					colIndex = (c.GetAttribute("r").Length > 0) ? new CellReference(c.GetAttribute("r")).Column : colIndex + 1;
					LoadCell(sheet, c, rowIndex, colIndex);
				}
			}

			foreach (XmlElement e in root.SelectNodes("x:mergeCells/x:mergeCell", _ns))
			{
				string[] refs = e.GetAttribute("ref").Split(':');
				CellReference from = new CellReference(refs[0]);
				// A single-cell ref such as "C3" has no colon, so the same reference is used for
				// both corners.
				CellReference to = new CellReference(refs[refs.Length - 1]);
				sheet.MergedCells.Add(new XLCellRange(from.Row, to.Row, from.Column, to.Column));
			}

			foreach (XmlElement e in root.SelectNodes("x:hyperlinks/x:hyperlink", _ns))
			{
				string link = rels[e.GetAttribute("id", OpenXmlWriter.NsRel)] as string;
				if (link == null && e.GetAttribute("location").Length > 0)
				{
					// An in-book location gets a "#" prefix, the same form ReadRels keeps for
					// internal targets.
					link = "#" + e.GetAttribute("location");
				}
				string[] refs = e.GetAttribute("ref").Split(':');
				CellReference from = new CellReference(refs[0]);
				CellReference to = new CellReference(refs[refs.Length - 1]);
				// With no link the loop does not run; otherwise every cell in the range gets it,
				// created through the indexer if it does not exist.
				for (int r = from.Row; link != null && r <= to.Row; r++)
				{
					for (int c = from.Column; c <= to.Column; c++)
					{
						sheet[r, c]._link = link;
					}
				}
			}

			XLPrintSettings ps = sheet.PrintSettings;
			XmlElement margins = (XmlElement)root.SelectSingleNode("x:pageMargins", _ns);
			if (margins != null)
			{
				// All six attributes are read through Dbl, so pageMargins must carry each of them.
				ps.MarginLeft = Dbl(margins, "left");
				ps.MarginRight = Dbl(margins, "right");
				ps.MarginTop = Dbl(margins, "top");
				ps.MarginBottom = Dbl(margins, "bottom");
				ps.MarginHeader = Dbl(margins, "header");
				ps.MarginFooter = Dbl(margins, "footer");
			}
			XmlNode header = root.SelectSingleNode("x:headerFooter/x:oddHeader", _ns);
			// Only the odd-page header and footer are read, as their raw text with any formatting
			// codes kept.
			if (header != null)
				ps.Header = header.InnerText;
			XmlNode footer = root.SelectSingleNode("x:headerFooter/x:oddFooter", _ns);
			if (footer != null)
				ps.Footer = footer.InnerText;

			// page breaks: each id is the first row (column) after a break
			foreach (XmlElement e in root.SelectNodes("x:rowBreaks/x:brk", _ns))
			{
				if (Int(e, "id") > 0)
					sheet.Rows[Int(e, "id") - 1].PageBreak = true;
			}
			foreach (XmlElement e in root.SelectNodes("x:colBreaks/x:brk", _ns))
			{
				if (Int(e, "id") > 0)
					sheet.Columns[Int(e, "id") - 1].PageBreak = true;
			}

			XmlElement drawing = (XmlElement)root.SelectSingleNode("x:drawing", _ns);
			// The drawing element names its part by a relationship id in the sheet's
			// relationships.
			string drawingPart = (drawing == null) ? null : rels[drawing.GetAttribute("id", OpenXmlWriter.NsRel)] as string;
			if (drawingPart != null)
			{
				LoadDrawing(sheet, drawingPart);
			}
		}

		/// <summary>
		/// Reads the pictures of a drawing part into picture shapes (other drawing objects are
		/// skipped).
		/// </summary>
		private void LoadDrawing(XLSheet sheet, string part)
		{
			XmlDocument doc = ReadPart(part);
			if (doc == null)
			{
				return;
			}
			Hashtable rels = ReadRels(part);
			// Only two-cell anchors are read; one-cell and absolute anchors are skipped.
			foreach (XmlElement anchor in doc.DocumentElement.SelectNodes("xdr:twoCellAnchor", _ns))
			{
				XmlElement blip = (XmlElement)anchor.SelectSingleNode("xdr:pic/xdr:blipFill/a:blip", _ns);
				XmlElement from = (XmlElement)anchor.SelectSingleNode("xdr:from", _ns);
				XmlElement to = (XmlElement)anchor.SelectSingleNode("xdr:to", _ns);
				string media = (blip == null) ? null : rels[blip.GetAttribute("embed", OpenXmlWriter.NsRel)] as string;
				C1ZipEntry entry = (media == null) ? null : _zip.Entries[media];
				if (entry == null || from == null || to == null)
				{
					continue;
				}
				MemoryStream ms = new MemoryStream();
				using (Stream s = entry.OpenReader())
				{
					s.CopyTo(ms);
				}
				// the image keeps its stream
				Image img = Image.FromStream(ms);
				int col = MarkerValue(from, "col");
				int row = MarkerValue(from, "row");
				// x is the absolute twip position: the left edge of the column plus its EMU
				// offset, divided by OpenXmlWriter.EmuPerTwip with truncation.
				int x = sheet.GetColumnWidth(col) + MarkerValue(from, "colOff") / OpenXmlWriter.EmuPerTwip;
				int y = sheet.GetRowHeight(row) + MarkerValue(from, "rowOff") / OpenXmlWriter.EmuPerTwip;
				int x2 = sheet.GetColumnWidth(MarkerValue(to, "col")) + MarkerValue(to, "colOff") / OpenXmlWriter.EmuPerTwip;
				int y2 = sheet.GetRowHeight(MarkerValue(to, "row")) + MarkerValue(to, "rowOff") / OpenXmlWriter.EmuPerTwip;
				XLPictureShape picture = new XLPictureShape(sheet, img);
				picture._row = row;
				picture._col = col;
				// Shape ids count from 1 in the order pictures are added to the sheet.
				picture._id = 1 + sheet.Shapes.Count;
				// The rectangle holds the offset from the anchor cell's top-left and the size from
				// the two corners: with a zero offset from column 1 to column 3, both of width W,
				// it is (0, ..., 2W, ...).
				picture.Rectangle = new Rectangle(x - sheet.GetColumnWidth(col), y - sheet.GetRowHeight(row), x2 - x, y2 - y);
				XmlElement link = (XmlElement)anchor.SelectSingleNode("xdr:pic/xdr:nvPicPr/xdr:cNvPr/a:hlinkClick", _ns);
				// The hyperlink is set only when its relationship id resolves in the drawing's
				// relationships.
				if (link != null && rels[link.GetAttribute("id", OpenXmlWriter.NsRel)] is string)
					picture.Hyperlink = (string)rels[link.GetAttribute("id", OpenXmlWriter.NsRel)];
				sheet.Shapes.Add(picture);
			}
		}

		private int MarkerValue(XmlElement marker, string name)
		{
			XmlNode n = marker.SelectSingleNode("xdr:" + name, _ns);
			// Parsed as a long and narrowed to int; a missing child gives 0.
			return (n == null) ? 0 : (int)long.Parse(n.InnerText, CultureInfo.InvariantCulture);
		}

		private static double Dbl0(XmlElement e, string name)
		{
			// Like Dbl, but a missing attribute gives 0.
			return (e.GetAttribute(name).Length == 0) ? 0 : Dbl(e, name);
		}

		private void LoadCell(XLSheet sheet, XmlElement c, int row, int col)
		{
			XLStyle style = StyleAt(Int(c, "s"));
			XmlNode v = c.SelectSingleNode("x:v", _ns);
			XmlNode f = c.SelectSingleNode("x:f", _ns);
			string type = c.GetAttribute("t");
			object value = null;
			switch (type)
			{
				case "s":
					// A missing value or an index outside the shared strings leaves the cell
					// without a value.
					int index = (v == null) ? -1 : int.Parse(v.InnerText, CultureInfo.InvariantCulture);
					if (index >= 0 && index < _strings.Count)
						value = _strings[index];
					break;
				case "inlineStr":
					XmlElement si = (XmlElement)c.SelectSingleNode("x:is", _ns);
					if (si != null)
						value = Text(si);
					break;
				case "str":
					if (v != null)
						value = v.InnerText;
					break;
				case "b":
					if (v != null)
						value = v.InnerText == "1";
					break;
				case "e":
					// An error cell holds an Exception whose message is the error text from the
					// file.
					if (v != null)
						value = new Exception(v.InnerText);
					break;
				default:
					// Covers type "n" and cells with no type, which are stored as numbers.
					if (v != null)
					{
						double number = double.Parse(v.InnerText, CultureInfo.InvariantCulture);
						// a number in a date format is a date, as in the BIFF reader
						if (style != null && style._isDateFormat)
							value = XLCell.FromExcelDate(number, _book._use1904DateSystem);
						else
							value = number;
					}
					break;
			}
			// A cell with no value, no style and no formula is never created, so the sheet stays
			// sparse.
			if (value == null && style == null && f == null)
			{
				return;
			}
			XLCell cell = sheet[row, col];
			cell.Value = value;
			cell.Style = style;
			// Cells that share a formula keep an empty f element, so only the cell that carries
			// the formula text gets one; with KeepFormulas off, cells keep just the cached value.
			if (f != null && f.InnerText.Length > 0 && _book.KeepFormulas)
			{
				cell.Formula = "=" + f.InnerText;
			}
		}

		#endregion
	}
}
