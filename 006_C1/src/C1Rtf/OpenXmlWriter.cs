/*
 * Builds a Word Open XML package (a zip of XML parts and picture files) from a C1RtfDocument. Save
 * first registers the header and footer parts of the main section, which reserves their
 * relationship ids. It then writes the content types and the package relationships, then the
 * header, footer and document parts. While those parts are written, WritePicture and the hyperlink
 * branch of WriteRuns add entries to the shared _relations and _pictures lists. The relationship
 * parts, settings, styles and picture files therefore come after every content part, so the
 * relationship parts list every id the content refers to. Lengths held in points are written as
 * twips (×20), EMUs (×12700), half-points (×2) or eighths of a point (×8).
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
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
	/// breaks, tables, pictures, hyperlinks and bookmarks, the page size and margins) with its
	/// relationships and pictures, and the styles part with the document defaults, which is what
	/// <see cref="OpenXmlReader"/> reads back. Drawing canvases are not written.
	/// </summary>
	internal class OpenXmlWriter
	{
		/// <summary>
		/// Namespace URIs, relationship types and content types of the package;
		/// WritePartRelationships compares relationship types against the header, footer and
		/// settings values by string equality.
		/// </summary>
		internal const string ContentTypes = "http://schemas.openxmlformats.org/package/2006/content-types";
		internal const string PackageRelationships = "http://schemas.openxmlformats.org/package/2006/relationships";
		internal const string OfficeDocument = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
		internal const string StylesRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
		internal const string DocumentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
		internal const string StylesContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml";
		internal const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";
		internal const string HeaderRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
		internal const string FooterRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer";
		internal const string HeaderContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
		internal const string FooterContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml";
		internal const string SettingsRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings";
		internal const string SettingsContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml";
		internal const string ImageRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
		internal const string HyperlinkRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
		internal const string WordDrawing = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
		internal const string DrawingMain = "http://schemas.openxmlformats.org/drawingml/2006/main";
		internal const string DrawingPicture = "http://schemas.openxmlformats.org/drawingml/2006/picture";

		/// <summary>
		/// The document being written; only its MainSection supplies headers, footers, page size
		/// and margins.
		/// </summary>
		private C1RtfDocument _document;
		// Relationships of the document part after the styles (rId1): header, footer, images and
		// external links, each as { type, target, external }; the id is "rId" and 2 plus the index.
		private List<string[]> _relations = new List<string[]>();
		/// <summary>
		/// Pictures in the order they are written; the picture at index i is stored as
		/// media/image{i+1} and gets i+1 as its drawing id.
		/// </summary>
		private List<RtfPicture> _pictures = new List<RtfPicture>();
		/// <summary>
		/// Maps a bookmark name to the id given to its start, so that the matching end can reuse
		/// it.
		/// </summary>
		private Dictionary<string, int> _bookmarks = new Dictionary<string, int>();
		// The header and footer parts, each as { part name, relationship id, reference type, kind },
		// and their contents.
		private List<string[]> _hfParts = new List<string[]>();
		/// <summary>
		/// Runs parallel to _hfParts: the entry at the same index is the content of that part.
		/// </summary>
		private List<RtfHeaderFooter> _hfContents = new List<RtfHeaderFooter>();

		public OpenXmlWriter(C1RtfDocument document)
		{
			_document = document;
		}

		/// <summary>
		/// Creates the zip under the given name, sets the strongest compression and writes every
		/// part into it; the using block disposes the zip once all parts are added.
		/// </summary>
		public void Save(string fileName)
		{
			using (C1ZipFile zipFile = new C1ZipFile(fileName, true))
			{
				zipFile.CompressionLevel = CompressionLevelEnum.BestCompression;
				Save(zipFile);
			}
		}

		/// <summary>
		/// Order matters here: headers and footers must be registered before the content types and
		/// the section properties are written, and all content parts must be written before the
		/// relationship parts and the picture files.
		/// </summary>
		public void Save(C1ZipFile zipFile)
		{
			RtfSection section = _document.MainSection;
			// The default header and footer are added only when they have content (always is
			// false).
			AddHeaderFooter(section.Header, "header", "default", false);
			AddHeaderFooter(section.Footer, "footer", "default", false);
			// The first page's and the even pages' are written even when empty: they blank those pages.
			if (section.TitlePage)
			{
				AddHeaderFooter(section.HeaderFirst, "header", "first", true);
				AddHeaderFooter(section.FooterFirst, "footer", "first", true);
			}
			if (section.FacingPages)
			{
				AddHeaderFooter(section.HeaderLeft, "header", "even", true);
				AddHeaderFooter(section.FooterLeft, "footer", "even", true);
				// The settings relationship is added after any even-page parts, so its id comes
				// after theirs; settings.xml carries only evenAndOddHeaders.
				AddRelation(SettingsRelationship, "settings.xml", false);
			}
			// Picture formats are covered by extension defaults, so this part can be written
			// before any picture has been collected.
			AddPart(zipFile, "[Content_Types].xml", WriteContentTypes);
			AddPart(zipFile, "_rels/.rels", WritePackageRelationships);
			// The parts with content are written first: they collect the relationships and
			// pictures, which the headers and footers share with the document (all are in word/).
			for (int i = 0; i < _hfParts.Count; i++)
			{
				// The root element is w:hdr or w:ftr, chosen by the part's kind held at index 3.
				RtfHeaderFooter content = _hfContents[i];
				string name = _hfParts[i][3] == "header" ? "hdr" : "ftr";
				AddPart(zipFile, "word/" + _hfParts[i][0], delegate(XmlWriter writer) { WriteHeaderFooter(writer, name, content); });
			}
			// Written after the headers and footers; it adds its own pictures and links to the
			// same lists, and their ids continue the numbering.
			AddPart(zipFile, "word/document.xml", WriteDocument);
			// By now _relations holds every header, footer, settings, image and hyperlink
			// relationship, so every r:id written so far resolves here.
			AddPart(zipFile, "word/_rels/document.xml.rels", WriteDocumentRelationships);
			foreach (string[] part in _hfParts)
				AddPart(zipFile, "word/_rels/" + part[0] + ".rels", WritePartRelationships);
			if (section.FacingPages)
				AddPart(zipFile, "word/settings.xml", WriteSettings);
			AddPart(zipFile, "word/styles.xml", WriteStyles);
			// Pictures were collected while content was written; GetPictureName gives the same
			// name used as the image relationship's target.
			for (int i = 0; i < _pictures.Count; i++)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					// The image is saved in its own format; GetPictureName chooses the extension
					// from the base format of the same value.
					RtfPicture.SaveImage(ms, _pictures[i].Image, _pictures[i].ImageFormat);
					ms.Position = 0;
					zipFile.Entries.Add(ms, "word/" + GetPictureName(i));
				}
			}
		}

		/// <summary>
		/// Writes the body of one part; AddPart wraps it in the XML declaration and the end of the
		/// document.
		/// </summary>
		private delegate void PartWriter(XmlWriter writer);

		/// <summary>
		/// Adds a header or footer part of the section, with the type of its reference; one with no
		/// content only when <paramref name="always"/>.
		/// </summary>
		private void AddHeaderFooter(RtfHeaderFooter content, string kind, string type, bool always)
		{
			// Empty content is skipped unless always is set, as it is for first-page and even-page
			// parts.
			if (content.Count == 0 && !always)
				return;
			// Numbering counts headers and footers together: a default header and footer plus a
			// title page give header1.xml, footer2.xml, header3.xml and footer4.xml.
			string name = kind + (_hfParts.Count + 1).ToString(CultureInfo.InvariantCulture) + ".xml";
			// AddRelation returns the next id; the first relationship added is rId2, since rId1 is
			// kept for the styles.
			string id = AddRelation(kind == "header" ? HeaderRelationship : FooterRelationship, name, false);
			// Holds { part name, relationship id, reference type, kind }; WriteSectionProperties
			// and WriteContentTypes read the same index positions.
			_hfParts.Add(new string[] { name, id, type, kind });
			_hfContents.Add(content);
		}

		private static void AddPart(C1ZipFile zipFile, string name, PartWriter write)
		{
			// Each part is fully written to memory, rewound to its start and then added to the zip
			// under its name.
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				// UTF-8 without a byte order mark.
				settings.Encoding = new UTF8Encoding(false);
				using (XmlWriter writer = XmlWriter.Create(ms, settings))
				{
					// The true argument writes standalone="yes" in the XML declaration.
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
			// Every element of this part is in the content-types namespace; the defaults map
			// extensions to types and the overrides name single parts.
			writer.WriteStartElement("Types", ContentTypes);
			writer.WriteStartElement("Default", ContentTypes);
			writer.WriteAttributeString("Extension", "rels");
			writer.WriteAttributeString("ContentType", RelationshipsContentType);
			writer.WriteEndElement();
			writer.WriteStartElement("Default", ContentTypes);
			writer.WriteAttributeString("Extension", "xml");
			writer.WriteAttributeString("ContentType", "application/xml");
			writer.WriteEndElement();
			// The formats pictures are saved in (RtfPicture.ImageFormat).
			foreach (string[] image in new string[][] { new string[] { "emf", "image/x-emf" }, new string[] { "png", "image/png" }, new string[] { "jpeg", "image/jpeg" } })
			{
				writer.WriteStartElement("Default", ContentTypes);
				writer.WriteAttributeString("Extension", image[0]);
				writer.WriteAttributeString("ContentType", image[1]);
				writer.WriteEndElement();
			}
			// Overrides for the document, styles, each header or footer part and, for facing
			// pages, the settings part; the set of parts must match what Save writes.
			WriteOverride(writer, "/word/document.xml", DocumentContentType);
			WriteOverride(writer, "/word/styles.xml", StylesContentType);
			foreach (string[] part in _hfParts)
				WriteOverride(writer, "/word/" + part[0], part[3] == "header" ? HeaderContentType : FooterContentType);
			if (_document.MainSection.FacingPages)
				WriteOverride(writer, "/word/settings.xml", SettingsContentType);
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
			// The package has a single relationship, rId1, which points to the main document part.
			WriteRelationship(writer, 1, OfficeDocument, "word/document.xml");
			writer.WriteEndElement();
		}

		private void WriteDocumentRelationships(XmlWriter writer)
		{
			writer.WriteStartElement("Relationships", PackageRelationships);
			// The styles relationship is always rId1, and the entry at index i of _relations is
			// rId(2+i), matching the ids AddRelation returned.
			WriteRelationship(writer, 1, StylesRelationship, "styles.xml");
			for (int i = 0; i < _relations.Count; i++)
				WriteRelationship(writer, 2 + i, _relations[i][0], _relations[i][1], _relations[i][2] != null);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The relationships of a header or footer: the pictures and links, with the document's ids.
		/// </summary>
		private void WritePartRelationships(XmlWriter writer)
		{
			writer.WriteStartElement("Relationships", PackageRelationships);
			for (int i = 0; i < _relations.Count; i++)
			{
				// Header, footer and settings relationships belong only to the document part;
				// images and links keep their document ids, so an r:id written inside a header
				// resolves in that header's own relationships part.
				if (_relations[i][0] != HeaderRelationship && _relations[i][0] != FooterRelationship && _relations[i][0] != SettingsRelationship)
					WriteRelationship(writer, 2 + i, _relations[i][0], _relations[i][1], _relations[i][2] != null);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Ids are "rId" and a number, which is how the reader indexes them.
		/// </summary>
		private static void WriteRelationship(XmlWriter writer, int id, string type, string target)
		{
			WriteRelationship(writer, id, type, target, false);
		}

		private static void WriteRelationship(XmlWriter writer, int id, string type, string target, bool external)
		{
			writer.WriteStartElement("Relationship", PackageRelationships);
			// Example: id 3 gives "rId3".
			writer.WriteAttributeString("Id", "rId" + id.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("Type", type);
			writer.WriteAttributeString("Target", target);
			if (external)
				writer.WriteAttributeString("TargetMode", "External");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Adds a relationship of the document part and returns its id.
		/// </summary>
		private string AddRelation(string type, string target, bool external)
		{
			// The third element is "External" or null, and the relationship writers test it for
			// non-null; example: after two earlier entries, this one is the third and returns
			// "rId4" (1 + 3).
			_relations.Add(new string[] { type, target, external ? "External" : null });
			return "rId" + (1 + _relations.Count).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The part name, under word/, of the picture at the index, with the extension of its format.
		/// </summary>
		private string GetPictureName(int index)
		{
			// Anything other than EMF or JPEG is written as PNG; example: the first picture, held
			// as EMF, becomes media/image1.emf.
			ImageFormat format = RtfPicture.GetBaseImageFormat(_pictures[index].ImageFormat);
			string ext = format == ImageFormat.Emf ? "emf" : format == ImageFormat.Jpeg ? "jpeg" : "png";
			return "media/image" + (index + 1).ToString(CultureInfo.InvariantCulture) + "." + ext;
		}

		/// <summary>
		/// The document defaults: the current font and the document's language, as the reader's
		/// LoadStyles takes them.
		/// </summary>
		private void WriteStyles(XmlWriter writer)
		{
			// Four nested elements (styles, docDefaults, rPrDefault, rPr) are opened here and
			// closed in reverse by the four WriteEndElement calls below.
			writer.WriteStartElement("w", "styles", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "docDefaults", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "rPrDefault", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "rPr", OpenXmlReader.WordMain);
			Font font = _document.CurrentFont;
			// With no current font, only the language is written.
			if (font != null)
				WriteFontName(writer, font.Name);
			// The culture name, for example "en-US".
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
			// Declares the r prefix on the root so the r:id and r:embed attributes written in the
			// body use it.
			writer.WriteAttributeString("xmlns", "r", null, OpenXmlReader.Relationships);
			writer.WriteStartElement("w", "body", OpenXmlReader.WordMain);
			WriteContent(writer, _document);
			// sectPr comes after all the content, as the last child of the body.
			WriteSectionProperties(writer, _document.MainSection);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// A header (hdr) or footer (ftr) part with the content given.
		/// </summary>
		private void WriteHeaderFooter(XmlWriter writer, string name, RtfHeaderFooter content)
		{
			writer.WriteStartElement("w", name, OpenXmlReader.WordMain);
			writer.WriteAttributeString("xmlns", "r", null, OpenXmlReader.Relationships);
			WriteContent(writer, content);
			// A header or footer ends with a paragraph, as a table cell does.
			bool hasParagraph = false;
			// hasParagraph ends up true only when the last paragraph or table in the content is a
			// paragraph; example: a paragraph followed by a table gives false, and an empty w:p is
			// appended.
			foreach (RtfObject obj in content)
				if (obj is RtfParagraph || obj is RtfTable)
					hasParagraph = obj is RtfParagraph;
			if (!hasParagraph)
				writer.WriteElementString("w", "p", OpenXmlReader.WordMain, null);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The settings part, written for different even and odd page headers and footers.
		/// </summary>
		private static void WriteSettings(XmlWriter writer)
		{
			writer.WriteStartElement("w", "settings", OpenXmlReader.WordMain);
			// An empty element; its presence alone switches on separate even-page headers and
			// footers.
			writer.WriteElementString("w", "evenAndOddHeaders", OpenXmlReader.WordMain, null);
			writer.WriteEndElement();
		}

		/// <summary>
		/// The header and footer, and the page size and margins of the section, in twips.
		/// </summary>
		private void WriteSectionProperties(XmlWriter writer, RtfSection section)
		{
			writer.WriteStartElement("w", "sectPr", OpenXmlReader.WordMain);
			// One reference per registered part, with its type (default, first or even) and
			// relationship id; nothing is written for parts that were skipped as empty.
			foreach (string[] part in _hfParts)
				WriteReference(writer, part[3] + "Reference", part[2], part[1]);
			writer.WriteStartElement("w", "pgSz", OpenXmlReader.WordMain);
			WriteTwips(writer, "w", section.PageSize.Width);
			WriteTwips(writer, "h", section.PageSize.Height);
			// The orientation is derived from the size: a page wider than it is tall is marked
			// landscape.
			if (section.PageSize.Width > section.PageSize.Height)
				writer.WriteAttributeString("w", "orient", OpenXmlReader.WordMain, "landscape");
			writer.WriteEndElement();
			writer.WriteStartElement("w", "pgMar", OpenXmlReader.WordMain);
			WriteTwips(writer, "top", section.TopMargin);
			WriteTwips(writer, "right", section.RightMargin);
			WriteTwips(writer, "bottom", section.BottomMargin);
			WriteTwips(writer, "left", section.LeftMargin);
			WriteTwips(writer, "header", section.HeaderY);
			WriteTwips(writer, "footer", section.FooterY);
			// The gutter is always written as 0.
			WriteTwips(writer, "gutter", 0);
			writer.WriteEndElement();
			// Without titlePg, the first-page header and footer would be ignored in favour of the
			// default ones.
			if (section.TitlePage)
				writer.WriteElementString("w", "titlePg", OpenXmlReader.WordMain, null);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the block-level objects of a content: sections are written through, paragraphs
		/// and tables become w:p and w:tbl, breaks become a paragraph holding the break.
		/// </summary>
		private void WriteContent(XmlWriter writer, IEnumerable content)
		{
			// Nested sections are flattened into the same body by recursion on their Content;
			// objects of any type not listed here write nothing.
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
				else if (obj is RtfBookmark)
					WriteBookmark(writer, (RtfBookmark)obj);
				else if (obj is RtfPicture || obj is RtfHyperlink)
				{
					// In-line content standing alone gets a paragraph of its own.
					writer.WriteStartElement("w", "p", OpenXmlReader.WordMain);
					if (obj is RtfPicture)
						WriteParagraphProperties(writer, null, ((RtfPicture)obj).Alignment);
					WriteRuns(writer, new RtfObject[] { obj });
					writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// A paragraph as read from RTF holds a paragraph mark (an empty run) at the end of each of
		/// its paragraphs: each part up to a mark becomes a w:p with the paragraph's properties.
		/// </summary>
		private void WriteParagraph(XmlWriter writer, RtfParagraph paragraph)
		{
			// Example: the objects [A, "", B] give two w:p, one holding A and one holding B; [A,
			// ""] gives a single w:p holding A, because the mark is also the last object.
			List<RtfObject> part = new List<RtfObject>();
			int left = paragraph.Count;
			foreach (RtfObject obj in paragraph)
			{
				left--;
				RtfString str = obj as RtfString;
				// Only an RtfString with empty text counts as a mark; the mark itself is never
				// written as a run.
				bool mark = str != null && str.Text.Length == 0;
				if (!mark)
					part.Add(obj);
				if (mark || left == 0)
				{
					WriteParagraph(writer, paragraph, part);
					part.Clear();
				}
			}
			// The loop does not run for an empty paragraph, so this writes one empty w:p with the
			// paragraph's properties.
			if (paragraph.Count == 0)
				WriteParagraph(writer, paragraph, part);
		}

		private void WriteParagraph(XmlWriter writer, RtfParagraph paragraph, List<RtfObject> runs)
		{
			writer.WriteStartElement("w", "p", OpenXmlReader.WordMain);
			WriteParagraphProperties(writer, paragraph, paragraph.Alignment);
			WriteRuns(writer, runs);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Borders, shading, spacing, indents (of a paragraph, if given) and alignment, in the order
		/// of the schema; nothing when none is set.
		/// </summary>
		private void WriteParagraphProperties(XmlWriter writer, RtfParagraph paragraph, RtfAlignmentEnum alignment)
		{
			// GetAlignment returns null for any alignment other than left, right, center and
			// justify, and then no w:jc is written.
			string jc = GetAlignment(alignment);
			bool borders = paragraph != null && HasBorders(paragraph);
			Color fill = paragraph != null ? paragraph.BackFilling : Color.Transparent;
			bool spacing = paragraph != null && (paragraph.SpacesBefore > 0 || paragraph.SpacesAfter > 0);
			bool indents = paragraph != null && (paragraph.LeftIndent != 0 || paragraph.RightIndent != 0 || paragraph.FirstLineIndent != paragraph.LeftIndent);
			// Returning here avoids writing an empty w:pPr.
			if (jc == null && !borders && !IsColor(fill) && !spacing && !indents)
				return;
			// The children must follow the schema order: pBdr, shd, spacing, ind, jc.
			writer.WriteStartElement("w", "pPr", OpenXmlReader.WordMain);
			if (borders)
				WriteBorders(writer, "pBdr", paragraph);
			if (IsColor(fill))
				WriteShading(writer, fill);
			if (spacing)
			{
				writer.WriteStartElement("w", "spacing", OpenXmlReader.WordMain);
				// Points to twips; example: 6 pt before gives before="120".
				WriteTwips(writer, "before", paragraph.SpacesBefore);
				WriteTwips(writer, "after", paragraph.SpacesAfter);
				writer.WriteEndElement();
			}
			if (indents)
			{
				writer.WriteStartElement("w", "ind", OpenXmlReader.WordMain);
				WriteTwips(writer, "left", paragraph.LeftIndent);
				WriteTwips(writer, "right", paragraph.RightIndent);
				// As in RTF, a first line indent equal to the left indent is none.
				if (paragraph.FirstLineIndent != paragraph.LeftIndent)
				{
					// A negative first line indent is written as a positive hanging value;
					// example: -18 pt gives hanging="360".
					if (paragraph.FirstLineIndent < 0)
						WriteTwips(writer, "hanging", -paragraph.FirstLineIndent);
					else
						WriteTwips(writer, "firstLine", paragraph.FirstLineIndent);
				}
				writer.WriteEndElement();
			}
			if (jc != null)
				WriteValue(writer, "jc", jc);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the inline objects: text runs, line breaks, pictures, bookmarks, fields and
		/// hyperlinks around their runs; other objects that hold inline content of their own have
		/// their runs written in place.
		/// </summary>
		private void WriteRuns(XmlWriter writer, IEnumerable content)
		{
			foreach (RtfObject obj in content)
			{
				// Specific types are tested first; any other IRtfContent is flattened by
				// recursion, so its runs appear directly in the enclosing element.
				if (obj is RtfString)
					WriteRun(writer, (RtfString)obj);
				else if (obj is RtfLineBreak)
					WriteBreak(writer, null);
				else if (obj is RtfPicture)
					WritePicture(writer, (RtfPicture)obj);
				else if (obj is RtfBookmark)
					WriteBookmark(writer, (RtfBookmark)obj);
				else if (obj is RtfSimpleField)
				{
					// A field (page number, page count...) with its current value.
					RtfSimpleField field = (RtfSimpleField)obj;
					writer.WriteStartElement("w", "fldSimple", OpenXmlReader.WordMain);
					// The instruction is UniqueName followed by AppendName, and the result run
					// holds the field's current ValueText.
					writer.WriteAttributeString("w", "instr", OpenXmlReader.WordMain, field.UniqueName + field.AppendName);
					writer.WriteStartElement("w", "r", OpenXmlReader.WordMain);
					writer.WriteStartElement("w", "t", OpenXmlReader.WordMain);
					writer.WriteString(field.ValueText);
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				else if (obj is RtfHyperlink)
				{
					// A link to a bookmark names it; any other target is an external relationship.
					RtfHyperlink link = (RtfHyperlink)obj;
					writer.WriteStartElement("w", "hyperlink", OpenXmlReader.WordMain);
					// Targets are trimmed in both branches; each external link adds a new
					// relationship, even when its target repeats an earlier one.
					if (link.Bookmark)
						writer.WriteAttributeString("w", "anchor", OpenXmlReader.WordMain, link.Target.Trim());
					else
						writer.WriteAttributeString("r", "id", OpenXmlReader.Relationships, AddRelation(HyperlinkRelationship, link.Target.Trim(), true));
					WriteRuns(writer, link);
					writer.WriteEndElement();
				}
				else if (obj is IRtfContent)
					WriteRuns(writer, (IRtfContent)obj);
			}
		}

		/// <summary>
		/// Bookmark ends take the id of the start with the same name.
		/// </summary>
		private void WriteBookmark(XmlWriter writer, RtfBookmark bookmark)
		{
			int id;
			if (bookmark is RtfBookmarkStart)
			{
				// The id is the number of distinct names seen before this start, so the first
				// start gets 0.
				id = _bookmarks.Count;
				_bookmarks[bookmark.Name] = id;
				writer.WriteStartElement("w", "bookmarkStart", OpenXmlReader.WordMain);
				writer.WriteAttributeString("w", "id", OpenXmlReader.WordMain, id.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("w", "name", OpenXmlReader.WordMain, bookmark.Name);
				writer.WriteEndElement();
			}
			else if (_bookmarks.TryGetValue(bookmark.Name, out id))
			{
				writer.WriteStartElement("w", "bookmarkEnd", OpenXmlReader.WordMain);
				writer.WriteAttributeString("w", "id", OpenXmlReader.WordMain, id.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// An in-line picture at its size (points, 12700 EMUs each), kept as a part of its own.
		/// </summary>
		private void WritePicture(XmlWriter writer, RtfPicture picture)
		{
			// A picture with no image writes nothing and is not added to _pictures.
			if (picture.Image == null)
				return;
			// The picture is added first so that _pictures.Count - 1 is its own index for naming.
			_pictures.Add(picture);
			string rid = AddRelation(ImageRelationship, GetPictureName(_pictures.Count - 1), false);
			string number = _pictures.Count.ToString(CultureInfo.InvariantCulture);
			// Points to EMUs; example: a 72 pt (one inch) width gives cx="914400".
			string cx = ((long)Math.Round(picture.Width * 12700)).ToString(CultureInfo.InvariantCulture);
			string cy = ((long)Math.Round(picture.Height * 12700)).ToString(CultureInfo.InvariantCulture);

			writer.WriteStartElement("w", "r", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "drawing", OpenXmlReader.WordMain);
			// The nesting is inline, then extent, docPr and graphic, then graphicData, pic, and
			// finally nvPicPr, blipFill and spPr; the run of WriteEndElement calls at the end
			// closes these and the w:drawing and w:r elements.
			writer.WriteStartElement("wp", "inline", WordDrawing);
			writer.WriteStartElement("wp", "extent", WordDrawing);
			writer.WriteAttributeString("cx", cx);
			writer.WriteAttributeString("cy", cy);
			writer.WriteEndElement();
			writer.WriteStartElement("wp", "docPr", WordDrawing);
			writer.WriteAttributeString("id", number);
			writer.WriteAttributeString("name", "Picture " + number);
			writer.WriteEndElement();
			writer.WriteStartElement("a", "graphic", DrawingMain);
			writer.WriteStartElement("a", "graphicData", DrawingMain);
			writer.WriteAttributeString("uri", DrawingPicture);
			writer.WriteStartElement("pic", "pic", DrawingPicture);
			writer.WriteStartElement("pic", "nvPicPr", DrawingPicture);
			writer.WriteStartElement("pic", "cNvPr", DrawingPicture);
			writer.WriteAttributeString("id", number);
			writer.WriteAttributeString("name", "Picture " + number);
			writer.WriteEndElement();
			writer.WriteElementString("pic", "cNvPicPr", DrawingPicture, null);
			writer.WriteEndElement();
			writer.WriteStartElement("pic", "blipFill", DrawingPicture);
			writer.WriteStartElement("a", "blip", DrawingMain);
			// r:embed holds the image relationship id added above, so it resolves in the
			// document's or the header's relationships part.
			writer.WriteAttributeString("r", "embed", OpenXmlReader.Relationships, rid);
			writer.WriteEndElement();
			writer.WriteStartElement("a", "stretch", DrawingMain);
			writer.WriteElementString("a", "fillRect", DrawingMain, null);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("pic", "spPr", DrawingPicture);
			writer.WriteStartElement("a", "xfrm", DrawingMain);
			writer.WriteStartElement("a", "off", DrawingMain);
			writer.WriteAttributeString("x", "0");
			writer.WriteAttributeString("y", "0");
			writer.WriteEndElement();
			writer.WriteStartElement("a", "ext", DrawingMain);
			writer.WriteAttributeString("cx", cx);
			writer.WriteAttributeString("cy", cy);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteStartElement("a", "prstGeom", DrawingMain);
			// A plain rectangle geometry with an empty adjustment list.
			writer.WriteAttributeString("prst", "rect");
			writer.WriteElementString("a", "avLst", DrawingMain, null);
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		private void WriteRun(XmlWriter writer, RtfString str)
		{
			writer.WriteStartElement("w", "r", OpenXmlReader.WordMain);
			// w:rPr is written even when it has no children; the children follow the schema order:
			// rFonts, b, i, strike, color, sz, u, shd, vertAlign.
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
			// An empty or transparent color writes no w:color, leaving the run's color as
			// inherited.
			if (!color.IsEmpty && color != Color.Transparent)
				WriteValue(writer, "color", ToHex(color));
			if (font != null)
				WriteValue(writer, "sz", ((int)Math.Round(font.SizeInPoints * 2)).ToString(CultureInfo.InvariantCulture));
			if (str.Underline != RtfUnderlineEnum.None)
				WriteValue(writer, "u", GetUnderline(str.Underline));
			if (IsColor(str.BackColor))
				WriteShading(writer, str.BackColor);
			// When both superscript and subscript are set, superscript is written.
			if (str.Superscript || str.Subscript)
				WriteValue(writer, "vertAlign", str.Superscript ? "superscript" : "subscript");
			writer.WriteEndElement();

			// Tabs and line ends inside the text become their own elements.
			string text = str.Text;
			int start = 0;
			// The loop runs one step past the end, with '\0' as a sentinel, so the last piece is
			// flushed; example: "a\tb\r\n" writes t "a", tab, t "b", and then br, while '\r'
			// itself writes nothing.
			for (int i = 0; i <= text.Length; i++)
			{
				char ch = i < text.Length ? text[i] : '\0';
				if (i < text.Length && ch != '\t' && ch != '\n' && ch != '\r')
					continue;
				if (i > start)
				{
					writer.WriteStartElement("w", "t", OpenXmlReader.WordMain);
					// xml:space="preserve" keeps leading and trailing spaces of the piece.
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
			// A null type writes a plain line break; "page" and "column" are used for the
			// block-level breaks.
			if (type != null)
				writer.WriteAttributeString("w", "type", OpenXmlReader.WordMain, type);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// A table with its grid (the column widths of the first row), rows and cells; every cell
		/// ends with a paragraph, as the format requires. A merged cell spans its columns; a cell it
		/// covers in its own row is left out, and one in a row below continues it (vMerge).
		/// </summary>
		private void WriteTable(XmlWriter writer, RtfTable table)
		{
			writer.WriteStartElement("w", "tbl", OpenXmlReader.WordMain);
			writer.WriteStartElement("w", "tblPr", OpenXmlReader.WordMain);
			if (HasBorders(table))
				WriteBorders(writer, "tblBorders", table);
			writer.WriteEndElement();
			writer.WriteStartElement("w", "tblGrid", OpenXmlReader.WordMain);
			// Grid widths come from the first row only; a column with no positive width there gets
			// a w:gridCol with no w attribute.
			RtfCellCollection firstCells = table.Rows.Count > 0 ? table.Rows[0].Cells : null;
			for (int col = 0; col < table.ColumnCount; col++)
			{
				writer.WriteStartElement("w", "gridCol", OpenXmlReader.WordMain);
				if (firstCells != null && col < firstCells.Count && firstCells[col].WidthInternal > 0)
					WriteTwips(writer, "w", firstCells[col].WidthInternal);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			for (int row = 0; row < table.Rows.Count; row++)
			{
				writer.WriteStartElement("w", "tr", OpenXmlReader.WordMain);
				RtfCellCollection cells = table.Rows[row].Cells;
				for (int col = 0; col < cells.Count; col++)
				{
					RtfCell cell = cells[col];
					bool continued = false;
					// Example: a cell at row 0, column 1 that spans 2 columns and 2 rows writes
					// gridSpan 2 with vMerge restart; row 0, column 2 is skipped; row 1, column 1
					// writes a continuing cell with the origin's properties; row 1, column 2 is
					// skipped.
					if (!cell.IsVisible)
					{
						RtfCell origin = cell.MergedCell;
						// A covered cell is skipped when it lies in the origin's own row, or when
						// it is not in the origin's first column.
						if (origin.Row == cell.Row || origin.Index != col)
							continue;
						continued = true;
						cell = origin;
					}
					writer.WriteStartElement("w", "tc", OpenXmlReader.WordMain);
					writer.WriteStartElement("w", "tcPr", OpenXmlReader.WordMain);
					// The width is in twips, marked as dxa.
					if (cell.Width > 0)
					{
						writer.WriteStartElement("w", "tcW", OpenXmlReader.WordMain);
						WriteTwips(writer, "w", cell.Width);
						writer.WriteAttributeString("w", "type", OpenXmlReader.WordMain, "dxa");
						writer.WriteEndElement();
					}
					if (cell.MergedColumns > 1)
						WriteValue(writer, "gridSpan", cell.MergedColumns.ToString(CultureInfo.InvariantCulture));
					if (continued)
						writer.WriteElementString("w", "vMerge", OpenXmlReader.WordMain, null);
					else if (cell.MergedRows > 1)
						WriteValue(writer, "vMerge", "restart");
					if (HasBorders(cell))
						WriteBorders(writer, "tcBorders", cell);
					if (IsColor(cell.BackFilling))
						WriteShading(writer, cell.BackFilling);
					// When any padding is positive, all four sides are written, each in twips.
					if (cell.LeftPadding > 0 || cell.TopPadding > 0 || cell.RightPadding > 0 || cell.BottomPadding > 0)
					{
						writer.WriteStartElement("w", "tcMar", OpenXmlReader.WordMain);
						WriteCellMargin(writer, "top", cell.TopPadding);
						WriteCellMargin(writer, "left", cell.LeftPadding);
						WriteCellMargin(writer, "bottom", cell.BottomPadding);
						WriteCellMargin(writer, "right", cell.RightPadding);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					bool hasParagraph = false;
					// A continuing cell writes none of the origin's content, only the empty
					// paragraph every cell needs.
					if (!continued)
					{
						foreach (RtfObject obj in cell.Content)
							if (obj is RtfParagraph || obj is RtfTable)
								hasParagraph = obj is RtfParagraph;
						WriteContent(writer, cell.Content);
					}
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
		/// <summary>
		/// Writes w:headerReference or w:footerReference; name is the part's kind followed by
		/// "Reference".
		/// </summary>
		private static void WriteReference(XmlWriter writer, string name, string type, string id)
		{
			writer.WriteStartElement("w", name, OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "type", OpenXmlReader.WordMain, type);
			writer.WriteAttributeString("r", "id", OpenXmlReader.Relationships, id);
			writer.WriteEndElement();
		}

		private static void WriteCellMargin(XmlWriter writer, string side, float points)
		{
			writer.WriteStartElement("w", side, OpenXmlReader.WordMain);
			WriteTwips(writer, "w", points);
			writer.WriteAttributeString("w", "type", OpenXmlReader.WordMain, "dxa");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes an element whose single w:val attribute holds the value.
		/// </summary>
		private static void WriteValue(XmlWriter writer, string name, string value)
		{
			writer.WriteStartElement("w", name, OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "val", OpenXmlReader.WordMain, value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// An attribute holding a length in points as twips.
		/// </summary>
		private static void WriteTwips(XmlWriter writer, string name, float points)
		{
			// Example: 72 pt gives 1440, and 0.53 pt gives round(10.6) = 11.
			writer.WriteAttributeString("w", name, OpenXmlReader.WordMain, ((int)Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture));
		}

		private static bool IsColor(Color color)
		{
			// Transparent and empty colors both count as no color.
			return color != Color.Transparent && !color.IsEmpty;
		}

		private static string ToHex(Color color)
		{
			// Writes red, green and blue as two hex digits each, dropping alpha; example: pure red
			// gives "FF0000".
			return string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}

		private static void WriteShading(XmlWriter writer, Color fill)
		{
			writer.WriteStartElement("w", "shd", OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "val", OpenXmlReader.WordMain, "clear");
			writer.WriteAttributeString("w", "color", OpenXmlReader.WordMain, "auto");
			writer.WriteAttributeString("w", "fill", OpenXmlReader.WordMain, ToHex(fill));
			writer.WriteEndElement();
		}

		private static bool HasBorders(RtfBorderObject obj)
		{
			// An object has borders when any side's width is positive.
			return obj.TopBorderWidth > 0 || obj.LeftBorderWidth > 0 || obj.BottomBorderWidth > 0 || obj.RightBorderWidth > 0;
		}

		/// <summary>
		/// The borders of an object (top, left, bottom, right, in the order of the schema) in an
		/// element of the given name; the width is in eighths of a point, from 2 to 96.
		/// </summary>
		private static void WriteBorders(XmlWriter writer, string name, RtfBorderObject obj)
		{
			writer.WriteStartElement("w", name, OpenXmlReader.WordMain);
			WriteBorder(writer, "top", obj.TopBorderWidth, obj.TopBorderColor, obj.TopBorderStyle);
			WriteBorder(writer, "left", obj.LeftBorderWidth, obj.LeftBorderColor, obj.LeftBorderStyle);
			WriteBorder(writer, "bottom", obj.BottomBorderWidth, obj.BottomBorderColor, obj.BottomBorderStyle);
			WriteBorder(writer, "right", obj.RightBorderWidth, obj.RightBorderColor, obj.RightBorderStyle);
			writer.WriteEndElement();
		}

		private static void WriteBorder(XmlWriter writer, string side, float width, Color color, RtfBorderStyleEnum style)
		{
			if (width <= 0)
				return;
			string val;
			switch (style)
			{
				case RtfBorderStyleEnum.Dotted:
					val = "dotted";
					break;
				case RtfBorderStyleEnum.Dashed:
				case RtfBorderStyleEnum.DashSmall:
					val = "dashed";
					break;
				case RtfBorderStyleEnum.DotDash:
					val = "dotDash";
					break;
				case RtfBorderStyleEnum.DotDotDash:
					val = "dotDotDash";
					break;
				case RtfBorderStyleEnum.Double:
					val = "double";
					break;
				// Any style not listed here is written as single.
				default:
					val = "single";
					break;
			}
			writer.WriteStartElement("w", side, OpenXmlReader.WordMain);
			writer.WriteAttributeString("w", "val", OpenXmlReader.WordMain, val);
			// Points to eighths, clamped to 2..96; example: 0.1 pt gives 1, which is raised to 2;
			// 1.5 pt gives 12; 20 pt gives 160, which is lowered to 96.
			writer.WriteAttributeString("w", "sz", OpenXmlReader.WordMain, Math.Max(2, Math.Min(96, (int)Math.Round(width * 8))).ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("w", "space", OpenXmlReader.WordMain, "0");
			// Without a color, the border color is "auto".
			writer.WriteAttributeString("w", "color", OpenXmlReader.WordMain, IsColor(color) ? ToHex(color) : "auto");
			writer.WriteEndElement();
		}

		private static void WriteFontName(XmlWriter writer, string name)
		{
			writer.WriteStartElement("w", "rFonts", OpenXmlReader.WordMain);
			// Only the ascii and hAnsi slots are set, both to the same name.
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
					// The heavy dot-dash kinds use the format's dashDot names rather than the
					// enum's DotDash order.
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
			// None and any value not listed give "none"; WriteRun calls this only when the
			// underline is not None.
			return "none";
		}
		#endregion
	}
	#endregion OpenXmlWriter
}
