using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Globalization;
using C1.C1Rtf.Object;
using C1.C1Zip;

namespace C1.C1Rtf
{
	#region OpenXmlWriter

	/// <summary>
	/// Writes a document as a Word Open XML package (*.docx): the content types, the package
	/// relationships, the main document part (paragraphs with their runs, line, column and page
	/// breaks, tables) and the styles part with the document defaults, which is what
	/// <see cref="OpenXmlReader"/> reads back.
	/// </summary>
	internal class OpenXmlWriter
	{
		internal const string ContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";
		internal const string PackageRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
		internal const string OfficeDocument = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
		internal const string StylesRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
		internal const string DocumentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
		internal const string StylesContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml";
		internal const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";

		private C1RtfDocument _document;

		public OpenXmlWriter(C1RtfDocument document)
		{
			_document = document;
		}

		public void Save(string fileName)
		{
			using (C1ZipFile zipFile = new C1ZipFile(fileName, true))
			{
				zipFile.CompressionLevel = CompressionLevelEnum.BestCompression;
				Save(zipFile);
			}
		}

		public void Save(C1ZipFile zipFile)
		{
			AddPart(zipFile, "[Content_Types].xml", WriteContentTypes);
			AddPart(zipFile, "_rels/.rels", WritePackageRelationships);
			AddPart(zipFile, "word/_rels/document.xml.rels", WriteDocumentRelationships);
			AddPart(zipFile, "word/document.xml", WriteDocument);
			AddPart(zipFile, "word/styles.xml", WriteStyles);
		}

		private delegate void PartWriter(XmlWriter writer);

		private static void AddPart(C1ZipFile zipFile, string name, PartWriter write)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new UTF8Encoding(false);
				using (XmlWriter writer = XmlWriter.Create(ms, settings))
				{
					writer.WriteStartDocument(true);
					write(writer);
					writer.WriteEndDocument();
				}
				ms.Position = 0;
				zipFile.Entries.Add(ms, name);
			}
		}

		#region package parts
		private void WriteContentTypes(XmlWriter writer)
		{
			writer.WriteStartElement("Types", ContentTypes);
			writer.WriteStartElement("Default", ContentTypes);
			writer.WriteAttributeString("Extension", "rels");
			writer.WriteAttributeString("ContentType", RelationshipsContentType);
			writer.WriteEndElement();
			writer.WriteStartElement("Default", ContentTypes);
			writer.WriteAttributeString("Extension", "xml");
			writer.WriteAttributeString("ContentType", "application/xml");
			writer.WriteEndElement();
			WriteOverride(writer, "/word/document.xml", DocumentContentType);
			WriteOverride(writer, "/word/styles.xml", StylesContentType);
			writer.WriteEndElement();
		}

		private static void WriteOverride(XmlWriter writer, string partName, string contentType)
		{
			writer.WriteStartElement("Override", ContentTypes);
			writer.WriteAttributeString("PartName", partName);
			writer.WriteAttributeString("ContentType", contentType);
			writer.WriteEndElement();
		}

		private void WritePackageRelationships(XmlWriter writer)
		{
			writer.WriteStartElement("Relationships", PackageRelationships);
			WriteRelationship(writer, 1, OfficeDocument, "word/document.xml");
			writer.WriteEndElement();
		}

		private void WriteDocumentRelationships(XmlWriter writer)
		{
			writer.WriteStartElement("Relationships", PackageRelationships);
			WriteRelationship(writer, 1, StylesRelationship, "styles.xml");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Ids are "rId" and a number, which is how the reader indexes them.
		/// </summary>
		private static void WriteRelationship(XmlWriter writer, int id, string type, string target)
		{
			writer.WriteStartElement("Relationship", PackageRelationships);
			writer.WriteAttributeString("Id", "rId" + id.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Type", type);
			writer.WriteAttributeString("Target", target);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The document defaults: the current font and the document's language, as the reader's
		/// LoadStyles takes them.
		/// </summary>
		private void WriteStyles(XmlWriter writer)
		{
			writer.WriteStartElement("w", "styles", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "docDefaults", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "rPrDefault", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "rPr", OpenXmlReader.WordMain);
			Font font = _document.CurrentFont;
			if (font != null)
				WriteFontName(writer, font.Name);
			WriteValue(writer, "lang", _document.CurrentCulture.Name);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
		#endregion

		#region document part
		private void WriteDocument(XmlWriter writer)
		{
			writer.WriteStartElement("w", "document", OpenXmlReader.WordMain);
			writer.WriteAttributeString("xmlns", "r", null, OpenXmlReader.Relationships);
			writer.WriteStartElement("w", "body", OpenXmlReader.WordMain);
			WriteContent(writer, _document);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the block-level objects of a content: sections are written through, paragraphs
		/// and tables become w:p and w:tbl, breaks become a paragraph holding the break.
		/// </summary>
		private void WriteContent(XmlWriter writer, IEnumerable content)
		{
			foreach (RtfObject obj in content)
			{
				if (obj is RtfParagraph)
					WriteParagraph(writer, (RtfParagraph)obj);
				else if (obj is RtfTable)
					WriteTable(writer, (RtfTable)obj);
				else if (obj is RtfPageBreak || obj is RtfColumnBreak)
				{
					writer.WriteStartElement("w", "p", OpenXmlReader.WordMain);
					WriteBreak(writer, obj is RtfPageBreak ? "page" : "column");
					writer.WriteEndElement();
				}
				else if (obj is RtfSection)
					WriteContent(writer, ((RtfSection)obj).Content);
			}
		}

		private void WriteParagraph(XmlWriter writer, RtfParagraph paragraph)
		{
			writer.WriteStartElement("w", "p", OpenXmlReader.WordMain);
			string jc = GetAlignment(paragraph.Alignment);
			if (jc != null)
			{
				writer.WriteStartElement("w", "pPr", OpenXmlReader.WordMain);
				WriteValue(writer, "jc", jc);
				writer.WriteEndElement();
			}
			WriteRuns(writer, paragraph);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the inline objects: text runs and line breaks; objects that hold inline content
		/// of their own (hyperlinks) have their runs written in place.
		/// </summary>
		private void WriteRuns(XmlWriter writer, IEnumerable content)
		{
			foreach (RtfObject obj in content)
			{
				if (obj is RtfString)
					WriteRun(writer, (RtfString)obj);
				else if (obj is RtfLineBreak)
					WriteBreak(writer, null);
				else if (obj is IRtfContent)
					WriteRuns(writer, (IRtfContent)obj);
			}
		}

		private void WriteRun(XmlWriter writer, RtfString str)
		{
			writer.WriteStartElement("w", "r", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "rPr", OpenXmlReader.WordMain);
			Font font = str.Font;
			if (font != null)
			{
				WriteFontName(writer, font.Name);
				if (font.Bold)
					writer.WriteElementString("w", "b", OpenXmlReader.WordMain, null);
				if (font.Italic)
					writer.WriteElementString("w", "i", OpenXmlReader.WordMain, null);
				if (font.Strikeout)
					writer.WriteElementString("w", "strike", OpenXmlReader.WordMain, null);
			}
			Color color = str.ForeColor;
			if (!color.IsEmpty && color != Color.Transparent)
				WriteValue(writer, "color", string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B));
			if (font != null)
				WriteValue(writer, "sz", ((int)Math.Round(font.SizeInPoints * 2)).ToString(CultureInfo.InvariantCulture));
			if (str.Underline != RtfUnderlineEnum.None)
				WriteValue(writer, "u", GetUnderline(str.Underline));
			writer.WriteEndElement();

			// Tabs and line ends inside the text become their own elements.
			string text = str.Text;
			int start = 0;
			for (int i = 0; i <= text.Length; i++)
			{
				char ch = i < text.Length ? text[i] : '\0';
				if (i < text.Length && ch != '\t' && ch != '\n' && ch != '\r')
					continue;
				if (i > start)
				{
					writer.WriteStartElement("w", "t", OpenXmlReader.WordMain);
					writer.WriteAttributeString("xml", "space", null, "preserve");
					writer.WriteString(text.Substring(start, i - start));
					writer.WriteEndElement();
				}
				if (ch == '\t')
					writer.WriteElementString("w", "tab", OpenXmlReader.WordMain, null);
				else if (ch == '\n')
					writer.WriteElementString("w", "br", OpenXmlReader.WordMain, null);
				start = i + 1;
			}
			writer.WriteEndElement();
		}

		private static void WriteBreak(XmlWriter writer, string type)
		{
			writer.WriteStartElement("w", "r", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "br", OpenXmlReader.WordMain);
			if (type != null)
				writer.WriteAttributeString("w", "type", OpenXmlReader.WordMain, type);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// A table with its grid, rows and cells; every cell ends with a paragraph, as the format
		/// requires.
		/// </summary>
		private void WriteTable(XmlWriter writer, RtfTable table)
		{
			writer.WriteStartElement("w", "tbl", OpenXmlReader.WordMain);
			writer.WriteElementString("w", "tblPr", OpenXmlReader.WordMain, null);
			writer.WriteStartElement("w", "tblGrid", OpenXmlReader.WordMain);
			for (int col = 0; col < table.ColumnCount; col++)
				writer.WriteElementString("w", "gridCol", OpenXmlReader.WordMain, null);
			writer.WriteEndElement();
			for (int row = 0; row < table.Rows.Count; row++)
			{
				writer.WriteStartElement("w", "tr", OpenXmlReader.WordMain);
				RtfCellCollection cells = table.Rows[row].Cells;
				for (int col = 0; col < cells.Count; col++)
				{
					RtfCell cell = cells[col];
					writer.WriteStartElement("w", "tc", OpenXmlReader.WordMain);
					if (cell.MergedColumns > 1)
					{
						writer.WriteStartElement("w", "tcPr", OpenXmlReader.WordMain);
						WriteValue(writer, "gridSpan", cell.MergedColumns.ToString(CultureInfo.InvariantCulture));
						writer.WriteEndElement();
					}
					bool hasParagraph = false;
					foreach (RtfObject obj in cell.Content)
						if (obj is RtfParagraph || obj is RtfTable)
							hasParagraph = obj is RtfParagraph;
					WriteContent(writer, cell.Content);
					if (!hasParagraph)
						writer.WriteElementString("w", "p", OpenXmlReader.WordMain, null);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		#endregion

		#region helpers
		private static void WriteValue(XmlWriter writer, string name, string value)
		{
			writer.WriteStartElement("w", name, OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "val", OpenXmlReader.WordMain, value);
			writer.WriteEndElement();
		}

		private static void WriteFontName(XmlWriter writer, string name)
		{
			writer.WriteStartElement("w", "rFonts", OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "ascii", OpenXmlReader.WordMain, name);
			writer.WriteAttributeString("w", "hAnsi", OpenXmlReader.WordMain, name);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The w:jc value of an alignment; null writes none.
		/// </summary>
		static private string GetAlignment(RtfAlignmentEnum alignment)
		{
			switch (alignment)
			{
				case RtfAlignmentEnum.Left:
					return "left";
				case RtfAlignmentEnum.Right:
					return "right";
				case RtfAlignmentEnum.Center:
					return "center";
				case RtfAlignmentEnum.Justify:
					return "both";
			}
			return null;
		}

		/// <summary>
		/// The w:u value of an underline, the reverse of the reader's GetUnderline.
		/// </summary>
		static private string GetUnderline(RtfUnderlineEnum underline)
		{
			switch (underline)
			{
				case RtfUnderlineEnum.Single:
					return "single";
				case RtfUnderlineEnum.ByWord:
					return "words";
				case RtfUnderlineEnum.Double:
					return "double";
				case RtfUnderlineEnum.Dotted:
					return "dotted";
				case RtfUnderlineEnum.DottedHeavy:
					return "dottedHeavy";
				case RtfUnderlineEnum.Hidden:
					return "hidden";
				case RtfUnderlineEnum.Thick:
					return "thick";
				case RtfUnderlineEnum.Dash:
					return "dash";
				case RtfUnderlineEnum.DashedHeavy:
					return "dashedHeavy";
				case RtfUnderlineEnum.DashLong:
					return "dashLong";
				case RtfUnderlineEnum.DashLongHeavy:
					return "dashLongHeavy";
				case RtfUnderlineEnum.DotDash:
					return "dotDash";
				case RtfUnderlineEnum.DotDashHeavy:
					return "dashDotHeavy";
				case RtfUnderlineEnum.DotDotDash:
					return "dotDotDash";
				case RtfUnderlineEnum.DotDotDashHeavy:
					return "dashDotDotHeavy";
				case RtfUnderlineEnum.Wave:
					return "wave";
				case RtfUnderlineEnum.WavyDouble:
					return "wavyDouble";
				case RtfUnderlineEnum.WavyHeavy:
					return "wavyHeavy";
			}
			return "none";
		}
		#endregion
	}
	#endregion OpenXmlWriter
}
