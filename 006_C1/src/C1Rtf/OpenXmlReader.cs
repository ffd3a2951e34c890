using System;
using System.IO;
using System.Xml;
using System.Collections;
#if !(DRAWING_STD) && !(WPF)
using System.Windows.Forms;
#endif
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Text;
using System.Globalization;
using C1.C1Rtf.Object;
using C1.C1Zip;

namespace C1.C1Rtf
{
	#region OpenXmlReader

	internal class OpenXmlReader
	{
		internal const string Relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		internal const string WordMain = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		private SortedList _relationships;
		private SortedList _extensions;
		private SortedList _relations;
		private ArrayList _bookmarks;
		private C1ZipFile _zipFile;
		private Hashtable _images;
		private CultureInfo _ci;
		private string _fontFamily;
        private C1RtfDocument _document;
		// State of LoadDocument: the paragraph being read, the properties of the current run, a
		// page or column break met in the paragraph, and the tables being read (rows of cells of
		// the objects they hold), innermost last.
		private RtfParagraph _paragraph;
		private RtfObject _break;
		private string _runFontName;
		private float _runSize;
		private FontStyle _runStyle;
		private RtfUnderlineEnum _runUnderline;
		private Color _runColor;
		private ArrayList _tables = new ArrayList();

		public OpenXmlReader(C1RtfDocument document)
		{
			_relations = new SortedList();
			_extensions = new SortedList();
			_relationships = new SortedList();
			_bookmarks = new ArrayList();
			_images = new Hashtable();
			_ci = CultureInfo.CurrentUICulture;
            _document = document;
		}

		unsafe public void Load( string fileName)
		{
			using (C1.C1Zip.C1ZipFile zipFile = new C1.C1Zip.C1ZipFile(fileName, false))
			{
				zipFile.CompressionLevel = CompressionLevelEnum.BestCompression;
				Load( zipFile);
			}
		}

		unsafe public void Load( C1ZipFile zipFile)
		{
			_zipFile = zipFile;

			C1ZipEntry zipEntry = zipFile.Entries["[Content_Types].xml"];
			C1RtfDocument.DocxTest( zipEntry != null);
			using (Stream stream = zipEntry.OpenReader())
				using (XmlReader xmlReader = CreateXmlReader(stream))
					LoadContextType( xmlReader);

			zipEntry = zipFile.Entries["_rels/.rels"];
			C1RtfDocument.DocxTest( zipEntry != null);
			using (Stream stream = zipEntry.OpenReader())
				using (XmlReader xmlReader = CreateXmlReader(stream))
					LoadRelationships( xmlReader, "");

			// The styles and the main document part are found by their content types.
			zipEntry = GetPart(OpenXmlWriter.StylesContentType);
			if (zipEntry != null)
				using (Stream stream = zipEntry.OpenReader())
					using (XmlReader xmlReader = CreateXmlReader(stream))
						LoadStyles( xmlReader);

			zipEntry = GetPart(OpenXmlWriter.DocumentContentType);
			C1RtfDocument.DocxTest( zipEntry != null);
			using (Stream stream = zipEntry.OpenReader())
				using (XmlReader xmlReader = CreateXmlReader(stream))
					LoadDocument( xmlReader);
		}
		/// <summary>
		/// The zip entry of the part that [Content_Types].xml gives the content type; null if
		/// there is none.
		/// </summary>
		private C1ZipEntry GetPart( string contentType)
		{
			foreach (DictionaryEntry de in _relations)
				if ((string)de.Value == contentType)
					return _zipFile.Entries[((string)de.Key).TrimStart('/')];
			return null;
		}
		private static XmlReader CreateXmlReader( Stream stream)
		{
			XmlTextReader xmlReader = new XmlTextReader(stream);
			xmlReader.XmlResolver = null;
			return xmlReader;
		}
		private unsafe void LoadContextType( XmlReader reader)
		{
			while (reader.Read())
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "Types":
								break;
							case "Default":
							{
								string Extension = null;
								string ContentType = null;
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										case "Extension":
											Extension = reader.Value;
											break;
										case "ContentType":
											ContentType = reader.Value;
											break;
										default:
											XmlFormat(reader);
											break;
									}
								DocxText(Extension != null || ContentType != null);
								_extensions.Add( Extension, ContentType);
								break;
							}
							case "Override":
							{
								string Name = null;
								string ContentType = null;
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										case "PartName":
											Name = reader.Value;
											break;
										case "ContentType":
											ContentType = reader.Value;
											break;
										default:
											XmlFormat(reader);
											break;
									}
								DocxText(Name != null || ContentType != null);
								_relations.Add( Name, ContentType);
								break;
							}
							default:
								XmlFormat(reader);
								break;
						}
						break;
				}
		}
		private unsafe void LoadRelationships( XmlReader reader, string domain)
		{
			string type;
			string uri;
			string id;

			SortedList list = new SortedList();
			_relationships.Add(domain, list);

			while (reader.Read())
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "Relationships":
								DocxText(reader.Depth == 0); 
								DocxText(reader.MoveToNextAttribute()); 
								DocxText(reader.Name == "xmlns");
								break;
							case "Relationship":
							{										
								uri = null;
								type = null;
								id = null;
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										case "Id":
											id = reader.Value;
											break;
										case "Type":
											type = reader.Value;
											break;
										case "Target":
											uri = reader.Value;
											break;
										default:
											XmlFormat(reader);
											break;
									}
								DocxText(id != null || type != null);
								try
								{
									int index = Convert.ToInt32(id.Substring(3));
									list.Add( index, uri);
								}
								catch
								{
									DocxText(false);
								}
								break;
							}
							default:
								XmlFormat(reader);
								break;
						}
						break;
				}
		}
		private unsafe void LoadStyles( XmlReader reader)
		{
			int countStyle = 0;
			int countLsdException = 0;
			int countLatentStyles = 0;
			ArrayList listStyle = new ArrayList();
			ArrayList listLsdException = new ArrayList();
			ArrayList listLatentStyles = new ArrayList();

			while (reader.Read())
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "w:docDefaults":
							case "w:rPrDefault":
							case "w:rPr":
								break;
							case "w:rFonts":
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										case "w:ascii":
											_fontFamily = reader.Value;
											break;
										default:
											break;
									}
								break;
							case "w:lang":
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{	
										case "w:val":
											_ci = new CultureInfo( reader.Value);
											break;
										default:
											break;
									}
								break;
							case "w:latentStyles":
							case "w:lsdException":
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										default:
											break;
									}
								break;
							case "w:style":
							case "w:qformat":
							case "w:name":
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{							
										default:
											break;
									}
								break;
							default:
								XmlFormat(reader);
								while (reader.MoveToNextAttribute())
									XmlFormat(reader);
								break;
						}
						break;
				}
			DocxText(countLatentStyles == listStyle.Count);
			DocxText(countLsdException == listLsdException.Count);
			DocxText(countStyle == listLatentStyles.Count);
		}
		private unsafe void ReadParagraphProperties( XmlReader reader, RtfParagraph paragraph)
		{
			while (reader.Read())
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "w:sz":
								DocxText(reader.Depth == 1);
								break;
							case "sheet":
								DocxText( reader.Depth == 2);
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{
										case "name":
										case "sheetId":
										case "r:id":
											break;
										default:
											XmlFormat(reader);
											break;
									}
								break;
							default:
								XmlFormat(reader);
								while (reader.MoveToNextAttribute())
									XmlFormat(reader);
								break;
						}
						break;
					default:
						XmlFormat(reader);
						break;
				}
		}

		private unsafe void LoadDocument( XmlReader reader)
		{
			while (reader.Read())
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						switch (reader.Name)
						{
							case "sheets":
								DocxText(reader.Depth == 1);
								break;
							case "sheet":
								DocxText( reader.Depth == 2);
								while (reader.MoveToNextAttribute())
									switch (reader.Name)
									{
										case "name":
										case "sheetId":
										case "r:id":
											break;
										default:
											XmlFormat(reader);
											break;
									}
								break;
							case "w:document":
							case "w:body":
							case "w:pPr":
							case "w:rPr":
								break;
							case "w:p":
								_paragraph = new RtfParagraph();
								_break = null;
								if (reader.IsEmptyElement)
									EndParagraph();
								break;
							case "w:jc":
								if (_paragraph != null)
									_paragraph.Alignment = GetAlignment(reader.GetAttribute("w:val"));
								break;
							case "w:r":
								Font font = _document.CurrentFont;
								_runFontName = _fontFamily != null ? _fontFamily : font.Name;
								_runSize = font.SizeInPoints;
								_runStyle = FontStyle.Regular;
								_runUnderline = RtfUnderlineEnum.None;
								_runColor = Color.Black;
								break;
							case "w:rFonts":
								if (reader.GetAttribute("w:ascii") != null)
									_runFontName = reader.GetAttribute("w:ascii");
								break;
							case "w:b":
								SetRunStyle(FontStyle.Bold, reader.GetAttribute("w:val"));
								break;
							case "w:i":
								SetRunStyle(FontStyle.Italic, reader.GetAttribute("w:val"));
								break;
							case "w:strike":
								SetRunStyle(FontStyle.Strikeout, reader.GetAttribute("w:val"));
								break;
							case "w:u":
								_runUnderline = GetUnderline(reader.GetAttribute("w:val"));
								break;
							case "w:sz":
								_runSize = ToInteger(reader.GetAttribute("w:val")) / 2f;
								break;
							case "w:color":
								string color = reader.GetAttribute("w:val");
								if (color != null && color != "auto")
									_runColor = Color.FromArgb(255, Color.FromArgb(ToInteger(color, 16)));
								break;
							case "w:t":
								if (!reader.IsEmptyElement)
									AddRun(reader.ReadString());
								break;
							case "w:tab":
								AddRun("\t");
								break;
							case "w:br":
								string type = reader.GetAttribute("w:type");
								if (type == "page")
									_break = new RtfPageBreak();
								else if (type == "column")
									_break = new RtfColumnBreak();
								else if (_paragraph != null)
									_paragraph.Add(new RtfLineBreak());
								break;
							case "w:tbl":
								_tables.Add(new ArrayList());
								break;
							case "w:tr":
								((ArrayList)_tables[_tables.Count - 1]).Add(new ArrayList());
								break;
							case "w:tc":
								ArrayList rows = (ArrayList)_tables[_tables.Count - 1];
								((ArrayList)rows[rows.Count - 1]).Add(new ArrayList());
								break;
							default:
								XmlFormat(reader);
								while (reader.MoveToNextAttribute())
									XmlFormat(reader);
								break;
						}
						break;
					case XmlNodeType.EndElement:
						switch (reader.Name)
						{
							case "w:p":
								EndParagraph();
								break;
							case "w:tbl":
								EndTable();
								break;
						}
						break;
					default:
						XmlFormat(reader);
						break;
				}
		}
		/// <summary>
		/// w:b, w:i and w:strike switch their style on unless their value is 0, false or off.
		/// </summary>
		private void SetRunStyle( FontStyle style, string value)
		{
			if (value == "0" || value == "false" || value == "off")
				_runStyle &= ~style;
			else
				_runStyle |= style;
		}
		private void AddRun( string text)
		{
			if (_paragraph == null)
				return;
			Font font = new Font(_runFontName, _runSize, _runStyle);
			RtfString str = new RtfString(text, font, _runUnderline);
			str.ForeColor = _runColor;
			_paragraph.Add(str);
		}
		/// <summary>
		/// Puts the paragraph read, and after it a page or column break it held, in the cell being
		/// read or else in the document. A paragraph that held only the break is dropped.
		/// </summary>
		private void EndParagraph()
		{
			if (_paragraph == null)
				return;
			if (_break == null || _paragraph.Count > 0)
				AddObject(_paragraph);
			if (_break != null)
				AddObject(_break);
			_paragraph = null;
			_break = null;
		}
		private void AddObject( RtfObject obj)
		{
			if (_tables.Count == 0)
			{
				_document.Add(obj);
				return;
			}
			ArrayList rows = (ArrayList)_tables[_tables.Count - 1];
			DocxText(rows.Count > 0);
			ArrayList cells = (ArrayList)rows[rows.Count - 1];
			DocxText(cells.Count > 0);
			((ArrayList)cells[cells.Count - 1]).Add(obj);
		}
		/// <summary>
		/// Builds the table read, as wide as its widest row, and puts it where its paragraphs
		/// would go.
		/// </summary>
		private void EndTable()
		{
			ArrayList rows = (ArrayList)_tables[_tables.Count - 1];
			_tables.RemoveAt(_tables.Count - 1);
			int cols = 0;
			foreach (ArrayList cells in rows)
				cols = Math.Max(cols, cells.Count);
			RtfTable table = new RtfTable(rows.Count, cols);
			for (int row = 0; row < rows.Count; row++)
			{
				ArrayList cells = (ArrayList)rows[row];
				for (int col = 0; col < cells.Count; col++)
					foreach (RtfObject obj in (ArrayList)cells[col])
						table[row, col].Content.Add(obj);
			}
			AddObject(table);
		}

		unsafe private static void DocxText(bool condition)
		{
			if (!condition)
				throw new System.FormatException("Incorrect format of Word Open XML file (*.docx).");
		}
		internal static void XmlFormat( XmlReader reader)
		{
			StringBuilder sb = new StringBuilder();
			for( int i = 0; i < reader.Depth; i++)
				sb.Append("-- ");

			sb.Append(reader.NodeType.ToString());
			sb.Append('|').Append(reader.Name);
			sb.Append('|').Append(reader.Prefix).Append('|');
			sb.Append(reader.NamespaceURI);
			sb.Append('|').Append(reader.Value);

			Trace.WriteLine(sb.ToString());
		}

		static private RtfAlignmentEnum GetAlignment( string alignment)
		{
			switch (alignment.ToLower())
			{
				case "none":
					return RtfAlignmentEnum.Undefined;
				case "left":
					return RtfAlignmentEnum.Left;
				case "right":
					return RtfAlignmentEnum.Right;
				case "center":
					return RtfAlignmentEnum.Center;
				case "justify":
				case "both":
					return RtfAlignmentEnum.Justify;
			}
			return RtfAlignmentEnum.Undefined;
		}
		static private RtfUnderlineEnum GetUnderline(string underline)
		{
			switch (underline.ToLower())
			{
				case "none":
					return RtfUnderlineEnum.None;
				case "single":
					return RtfUnderlineEnum.Single;
				case "words":
					return RtfUnderlineEnum.ByWord;
				case "double":
					return RtfUnderlineEnum.Double;
				case "dotted":
					return RtfUnderlineEnum.Dotted;
				case "hidden":
					return RtfUnderlineEnum.Hidden;
				case "thick":
					return RtfUnderlineEnum.Thick;
				case "dash":
					return RtfUnderlineEnum.Dash;
				case "dashedHeavy":
					return RtfUnderlineEnum.DashedHeavy;
				case "dashLong":
					return RtfUnderlineEnum.DashLong;
				case "dashLongHeavy":
					return RtfUnderlineEnum.DashLongHeavy;
				case "dot":
					return RtfUnderlineEnum.Dotted;
				case "dotDash":
					return RtfUnderlineEnum.DotDash;
				case "dashDotHeavy":
					return RtfUnderlineEnum.DotDashHeavy;
				case "dotDotDash":
					return RtfUnderlineEnum.DotDotDash;
				case "dashDotDotHeavy":
					return RtfUnderlineEnum.DotDotDashHeavy;
				case "wave":
					return RtfUnderlineEnum.Wave;
				case "wavyDouble":
					return RtfUnderlineEnum.WavyDouble;
				case "wavyHeavy":
					return RtfUnderlineEnum.WavyHeavy;
			}
			return RtfUnderlineEnum.None;
		}
		static private RtfBorderStyleEnum GetBorderStyle(string borderStyle)
		{
			switch (borderStyle)
			{
				case "none":
					return RtfBorderStyleEnum.Undefined;
				case "single":
					return RtfBorderStyleEnum.Single;
				case "doubleThick":
					return RtfBorderStyleEnum.DoubleThick;
				case "shadowed":
					return RtfBorderStyleEnum.Shadowed;
				case "dotted":
					return RtfBorderStyleEnum.Dotted;
				case "dashed":
					return RtfBorderStyleEnum.Dashed;
				case "dashSmallGap":
					return RtfBorderStyleEnum.DashSmall;
				case "hairline":
					return RtfBorderStyleEnum.Hairline;
				case "triple":
					return RtfBorderStyleEnum.Triple;
				case "double":
					return RtfBorderStyleEnum.Double;
				case "dotDash":
					return RtfBorderStyleEnum.DotDash;
				case "dotDotDash":
					return RtfBorderStyleEnum.DotDotDash;
				case "thickThinSmallGap":
					return RtfBorderStyleEnum.ThickThin;
				case "thinThickSmallGap":
					return RtfBorderStyleEnum.ThinThick;
				case "thinThickThinSmallGap":
					return RtfBorderStyleEnum.ThinThickThin;
				case "thickThinMediumGap":
					return RtfBorderStyleEnum.ThickThinMedium;
				case "thinThickMediumGap":
					return RtfBorderStyleEnum.ThinThickMedium;
				case "thinThickThinMediumGap":
					return RtfBorderStyleEnum.ThinThickThinMedium;
				case "thickThinLargeGap":
					return RtfBorderStyleEnum.ThickThinLarge;
				case "thinThickLargeGap":
					return RtfBorderStyleEnum.ThinThickLarge;
				case "thinThickThinLargeGap":
					return RtfBorderStyleEnum.ThinThickThinLarge;
				case "wavy":
					return RtfBorderStyleEnum.Wavy;
				case "doubleWave":
					return RtfBorderStyleEnum.DoubleWavy;
				case "dashDotStroked":
					return RtfBorderStyleEnum.DashDotStroked;
				case "threeDEmboss":
					return RtfBorderStyleEnum.Emboss;
				case "threeDEngrave":
					return RtfBorderStyleEnum.Engrave;
			}
			return RtfBorderStyleEnum.Undefined;
		}
		static private RtfPatternTypeEnum GetPattern( string pattern)
		{
			switch (pattern)
			{
				case "solid":
					return RtfPatternTypeEnum.Solid;
				case "horzStripe":
					return RtfPatternTypeEnum.DarkHorizontal;
				case "vertStripe":
					return RtfPatternTypeEnum.DarkVertical;
				case "reverseDiagStripe":
					return RtfPatternTypeEnum.DarkForwardDiagonal;
				case "diagStripe":
					return RtfPatternTypeEnum.DarkBackwardDiagonal;
				case "horzCross":
					return RtfPatternTypeEnum.DarkCross;
				case "diagCross":
					return RtfPatternTypeEnum.DarkDiagonalCross;
				case "thinHorzStripe":
					return RtfPatternTypeEnum.Horizontal;
				case "thinVertStripe":
					return RtfPatternTypeEnum.Vertical;
				case "thinReverseDiagStripe":
					return RtfPatternTypeEnum.ForwardDiagonal;
				case "thinDiagStripe":
					return RtfPatternTypeEnum.BackwardDiagonal;
				case "thinHorzCross":
					return RtfPatternTypeEnum.Cross;
				case "thinDiagCross":
					return RtfPatternTypeEnum.DiagonalCross;
				case "pct10":
					return RtfPatternTypeEnum.Percent10;
				case "pct12":
					return RtfPatternTypeEnum.Percent12_5;
				case "pct15":
					return RtfPatternTypeEnum.Percent15;
				case "pct17":
					return RtfPatternTypeEnum.Percent17_5;
				case "pct2":
					return RtfPatternTypeEnum.Percent2_5;
				case "pct20":
					return RtfPatternTypeEnum.Percent20;
				case "pct22":
					return RtfPatternTypeEnum.Percent22_5;
				case "pct25":
					return RtfPatternTypeEnum.Percent25;
				case "pct27":
					return RtfPatternTypeEnum.Percent27_5;
				case "pct30":
					return RtfPatternTypeEnum.Percent30;
				case "pct32":
					return RtfPatternTypeEnum.Percent32_5;
				case "pct35":
					return RtfPatternTypeEnum.Percent35;
				case "pct37":
					return RtfPatternTypeEnum.Percent37_5;
				case "pct40":
					return RtfPatternTypeEnum.Percent40;
				case "pct42":
					return RtfPatternTypeEnum.Percent42_5;
				case "pct45":
					return RtfPatternTypeEnum.Percent45;
				case "pct47":
					return RtfPatternTypeEnum.Percent47_5;
				case "pct5":
					return RtfPatternTypeEnum.Percent5;
				case "pct50":
					return RtfPatternTypeEnum.Percent50;
				case "pct52":
					return RtfPatternTypeEnum.Percent52_5;
				case "pct55":
					return RtfPatternTypeEnum.Percent55;
				case "pct57":
					return RtfPatternTypeEnum.Percent57_5;
				case "pct60":
					return RtfPatternTypeEnum.Percent60;
				case "pct62":
					return RtfPatternTypeEnum.Percent62_5;
				case "pct65":
					return RtfPatternTypeEnum.Percent65;
				case "pct67":
					return RtfPatternTypeEnum.Percent67_5;
				case "pct7":
					return RtfPatternTypeEnum.Percent7_5;
				case "pct70":
					return RtfPatternTypeEnum.Percent70;
				case "pct72":
					return RtfPatternTypeEnum.Percent72_5;
				case "pct75":
					return RtfPatternTypeEnum.Percent75;
				case "pct77":
					return RtfPatternTypeEnum.Percent77_5;
				case "pct80":
					return RtfPatternTypeEnum.Percent80;
				case "pct82":
					return RtfPatternTypeEnum.Percent82_5;
				case "pct85":
					return RtfPatternTypeEnum.Percent85;
				case "pct87":
					return RtfPatternTypeEnum.Percent87_5;
				case "pct90":
					return RtfPatternTypeEnum.Percent90;
				case "pct92":
					return RtfPatternTypeEnum.Percent92_5;
				case "pct95":
					return RtfPatternTypeEnum.Percent95;
				case "pct97":
					return RtfPatternTypeEnum.Percent97_5;
			}
			return RtfPatternTypeEnum.Automatic;
		}

		unsafe private static DateTime ToDateTimeFromUniversal( string value)
		{
			DateTime time = DateTime.Now;
			try
			{
				time = DateTime.ParseExact(value.Replace('T',' ').Trim(), "u", CultureInfo.InvariantCulture);
			}
			catch
			{
				DocxText(false);
			}
			return time;
		}
		unsafe private static int ToInteger( string value)
		{
			return ToInteger( value, 10);
		}
		unsafe private static int ToInteger( string value, int fromBase)
		{
			int oldvalue = 0;
			try
			{
				oldvalue = Convert.ToInt32( value, fromBase);
			}
			catch
			{
				DocxText(false);
			}
			return oldvalue;
		}
		unsafe private static double ToDouble( string value)
		{
			double oldvalue = 0;
			try
			{
				oldvalue = Convert.ToDouble( value, CultureInfo.InvariantCulture);
			}
			catch
			{
				DocxText(false);
			}
			return oldvalue;
		}
		private static Color ToThemeColor( int theme)
		{
			switch (theme)
			{
				case 0:
					return Color.White;
				case 1:
					return Color.Black;
				case 2:
					return Color.FromArgb( 238, 236, 225);
				case 3:
					return Color.FromArgb( 31, 73, 125);
				case 4:
					return Color.FromArgb( 79, 129, 189);
				case 5:
					return Color.FromArgb( 192, 80, 77);
				case 6:
					return Color.FromArgb( 155, 187, 89);
				case 7:
					return Color.FromArgb( 128, 100, 162);
				case 8:
					return Color.FromArgb( 75, 172, 198);
				case 9:
					return Color.FromArgb( 247, 150, 70);
			}
			return Color.White;
		}
		private static Color ToTintColor( Color clearColor, double tint)
		{
			if (tint == 0)
				return clearColor;

			int A, R, G, B;
			A = clearColor.A;
			R = clearColor.R;
			G = clearColor.G;
			B = clearColor.B;

			if (tint > 0)
			{
				R = (int)Math.Round((255 - (1.0 - tint) * (255 - R)));
				G = (int)Math.Round((255 - (1.0 - tint) * (255 - G)));
				B = (int)Math.Round((255 - (1.0 - tint) * (255 - B)));
			}
			else
			{
				A = (int)Math.Round((1.0 + tint) * A);
				R = (int)Math.Round((1.0 + tint) * R);
				G = (int)Math.Round((1.0 + tint) * G);
				B = (int)Math.Round((1.0 + tint) * B);
			}
			Bitmap image = new Bitmap(1, 1);
			using (Graphics graph = Graphics.FromImage(image))
			{
				Rectangle rect = new Rectangle(0, 0, 2, 2);
				graph.FillRectangle(Brushes.White, rect);
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(A, R, G, B)))
					graph.FillRectangle(brush, rect);
				return image.GetPixel( 0, 0);
			}
		}
	}
	#endregion OpenXmlReader
}
