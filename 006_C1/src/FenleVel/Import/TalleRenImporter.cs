/*
 * Converts one named report from a report-definition XML file into a C1PrintDocument: page layout,
 * watermark, document info, data queries, and a tree of sections, group areas, fields and nested
 * subreports. The public Import loads the XML, and the private Import finds the report, clears
 * Document and calls LoadDocument. BuildReportTemplate turns the XML into Group, Section and Field
 * records. LoadSection, LoadGroup and LoadField then convert those records into render objects,
 * and LoadField recurses through LoadReport for subreports. _reports and _reportsData live for one
 * Import call, while Warnings accumulates across calls. Static helpers map imported enum values to
 * render properties and back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Reflection.Emit;
using System.IO;
using System.Globalization;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Printing;
using System.Xml;
using C1.FenleVel;
using C1.FenleVel.DataBinding;
using C1.FenleVel.Scripting;
using C1.TalleRen;
using C1.FenleVel.Util;

namespace C1.FenleVel.Import
{
	/// <summary>
	/// Loads TalleRen xml file and builds C1PrintDocument
	/// </summary>
	public class TalleRenImporter
	{
		#region Private
		/// <summary>
		/// Shared by every instance. Its only use here is BuildPadding, where each margin value is
		/// passed through its G check against 0.
		/// </summary>
		private static C1.FenleVel.Utils.FC s_FC = new C1.FenleVel.Utils.FC(0.01); // Float comparer

		/// <summary>
		/// Prefix for document tags written by the importer. At the end of LoadDocument, every tag
		/// whose name starts with it is hidden from the tag dialog. This includes the literal
		/// "ImportedData..." tags set in LoadLayout, because they share the prefix.
		/// </summary>
		internal const string c_InternalTagPrefix = "ImportedData";
		/// <summary>
		/// Target document. It must be assigned through Document before Import, which clears it and
		/// then fills it.
		/// </summary>
		private C1PrintDocument _document;
		/// <summary>
		/// Created lazily by AddWarning, so Warnings returns null until the first warning. Import
		/// does not reset it, so messages from earlier imports stay in the collection.
		/// </summary>
		private StringCollection _warnings;

		/// <summary>
		/// Maps a report name to its DataSet/DataSource pair. It is created in the private Import
		/// and set to null in the public Import's finally block. LoadGroup, LoadReport and
		/// LoadDocument read it to bind sections and group areas to data.
		/// </summary>
		private Dictionary<string, ReportData> _reportsData;
		/// <summary>
		/// Holds the Name child of every Reports/Report element, not the Report elements
		/// themselves, so FindReport returns the match's ParentNode.
		/// </summary>
		private XmlNodeList _reports;

		#region FindReport

		/// <summary>
		/// Finds the report node whose Name node matches the report name
		/// </summary>
		private XmlNode FindReport(string reportName)
		{
			// Linear scan with a case-insensitive, current-culture comparison; when two reports
			// share a name, the first in document order wins. It only works while _reports is set,
			// which is during Import.
			for (int i = 0; i < _reports.Count; i++)
			{
				if (string.Compare(_reports[i].InnerText, reportName, true, CultureInfo.CurrentCulture) == 0)
					return _reports[i].ParentNode;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Creates the collection on first use, so reading Warnings before any problem yields null,
		/// not an empty list.
		/// </summary>
		private void AddWarning(string warningMessage)
		{
			if (_warnings == null)
				_warnings = new StringCollection();
			_warnings.Add(warningMessage);
		}

		/// <summary>
		/// Walks ParentNode links up to the root and prepends each name with a backslash. Example:
		/// a Picture under Report/Fields/Field gives
		/// "#document\Reports\Report\Fields\Field\Picture", since an XmlDocument's Name is
		/// "#document".
		/// </summary>
		private string GetNodePath(XmlNode node)
		{
			StringBuilder sb = new StringBuilder(node.Name);
			for (XmlNode n = node.ParentNode; n != null; n = n.ParentNode)
			{
				sb.Insert(0, "\\");
				sb.Insert(0, n.Name);
			}
			return sb.ToString();
		}

		#region Get property values

		/// <summary>
		/// propName is an XPath evaluated relative to parentNode. An element that is present but
		/// empty returns an empty string; only a missing element returns defaultValue.
		/// </summary>
		private string GetString(System.Xml.XmlNode parentNode, string propName, string defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node != null)
				return node.InnerText;
			return defaultValue;
		}

		/// <summary>
		/// NumberStyles.Any with the invariant culture accepts surrounding spaces, group separators
		/// and parentheses. For example " 1,440 " gives 1440 and "(5)" gives -5. Unparsable text
		/// returns defaultValue instead of throwing.
		/// </summary>
		private int GetInt(System.Xml.XmlNode parentNode, string propName, int defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			int result;
			if (int.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		private double GetDouble(System.Xml.XmlNode parentNode, string propName, double defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			double result;
			// Leaving out AllowThousands makes any text containing a comma fail here, so it
			// reaches the comma-to-dot retry below. Text such as "1440" or "12.5" succeeds at this
			// step.
			if (double.TryParse(node.InnerText, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
				return result;
			// The second attempt changes ',' to '.' so that "1,5" reads as 1.5. The invariant
			// parse runs first without AllowThousands, which would accept "1,5" as 15.
			if (double.TryParse(node.InnerText.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;
			// Both attempts failing also returns the default. Example: "1,234.5" fails the first
			// parse and becomes "1.234.5" on the retry, which fails too, so defaultValue comes
			// back.
			return defaultValue;
		}

		/// <summary>
		/// Uses the same two-step parse as GetDouble, and is used here for font sizes.
		/// </summary>
		private float GetFloat(System.Xml.XmlNode parentNode, string propName, float defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			float result;
			if (float.TryParse(node.InnerText, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
				return result;
			if (float.TryParse(node.InnerText.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		/// <summary>
		/// The file stores flags as integers, and any nonzero value is true, so "-1" and "1" both
		/// read as true. Text such as "true" is not an integer and returns defaultValue.
		/// </summary>
		private bool GetBool(System.Xml.XmlNode parentNode, string propName, bool defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			int result;
			if (int.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result != 0;
			return defaultValue;
		}

		/// <summary>
		/// A parsed value comes back as a boxed int, not as the enum type. Callers cast with
		/// (EnumType), and unboxing a boxed int into an int-based enum succeeds, so both branches
		/// work. Numbers with no matching enum member pass through unchecked.
		/// </summary>
		private object GetEnum(System.Xml.XmlNode parentNode, string propName, object defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			int result;
			if (int.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		/// <summary>
		/// The number is parsed as long, cast to int and read by ColorTranslator.FromOle, whose low
		/// byte is red. Thus 255 yields red and 16711680 yields blue. Unparsable text returns
		/// defaultValue.
		/// </summary>
		private System.Drawing.Color GetColor(System.Xml.XmlNode parentNode, string propName, System.Drawing.Color defaultValue)
		{
			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return defaultValue;
			long result;
			if (long.TryParse(node.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return ColorTranslator.FromOle((int)result);
			return defaultValue;
		}

		/// <summary>
		/// Parse node either image either image source
		/// </summary>
		private void ParseImageNode(System.Xml.XmlNode parentNode, string propName, out System.Drawing.Image image, out string imageSource)
		{
			// Both outputs are cleared first so that every early return leaves them defined. At
			// most one of them ends up non-null.
			image = null;
			imageSource = null;

			XmlNode node = parentNode.SelectSingleNode(propName);
			if (node == null)
				return;
			string text = node.InnerText;
			if (text == null || text.Length <= 0)
				return;
			// The attribute name and the value "base64" are matched exactly. Any other encoding
			// value makes the text be treated as an image source string.
			XmlNode encodingNode = node.Attributes["encoding"];
			if (encodingNode != null && encodingNode.Value == "base64")
			{
				try
				{
					byte[] bytes = Convert.FromBase64String(text);
					// The stream is left open because Image.FromStream needs it for as long as the
					// image is used.
					MemoryStream stream = new MemoryStream(bytes);
					image = System.Drawing.Image.FromStream(stream);
				}
				catch
				{
					// Bad base64 or bytes that are not an image leave both outputs null. The text
					// is not retried as an image source.
					AddWarning(string.Format(Strings.TalleRenImporter.FailedLoadImageFrombase64Stream, GetNodePath(node)));
				}
				return;
			}
			imageSource = text;
		}

		/// <summary>
		/// Returns image
		/// </summary>
		private System.Drawing.Image GetImage(System.Xml.XmlNode parentNode, string propName, System.Drawing.Image defaultValue)
		{
			// An embedded image takes priority. Otherwise the source string, which may be null, is
			// passed with Document.DocumentDirectoryName to Utils.LoadImage.
			System.Drawing.Image image;
			string imageSource;
			ParseImageNode(parentNode, propName, out image, out imageSource);
			if (image != null)
				return image;
			return C1.FenleVel.Utils.LoadImage(imageSource, Document.DocumentDirectoryName);
		}

		#endregion

		/// <summary>
		/// For font properties
		/// </summary>
		private void BuildFont(Style style, XmlNode parentNode, string propName, int fontPropIndex)
		{
			// A missing font element leaves the style untouched. Missing children fall back to
			// Arial, 9 and regular. Each flag whose value parses to nonzero is ORed in, so Bold=1
			// with Italic=0 gives FontStyle.Bold.
			XmlNode n = parentNode.SelectSingleNode(propName);
			if (n == null)
				return;
			string fontFamily = GetString(n, "Name", "Arial");
			float fontSize = GetFloat(n, "Size", 9f);
			System.Drawing.FontStyle fontStyles = System.Drawing.FontStyle.Regular;
			if (GetBool(n, "Bold", false))
				fontStyles |= System.Drawing.FontStyle.Bold;
			if (GetBool(n, "Italic", false))
				fontStyles |= System.Drawing.FontStyle.Italic;
			if (GetBool(n, "Underline", false))
				fontStyles |= System.Drawing.FontStyle.Underline;
			if (GetBool(n, "Strikethrough", false))
				fontStyles |= System.Drawing.FontStyle.Strikeout;
			// The property is set by index, so the same routine fills document, report and field
			// styles.
			style.SetPropValue(fontPropIndex, new System.Drawing.Font(fontFamily, fontSize, fontStyles));
		}


		#region LoadDataSchema

		/// <summary>
		/// Create DataSource/DataSet pair objects for one report
		/// </summary>
		private void LoadDataSchema(C1PrintDocument doc, string reportName, XmlNode dataSourceNode)
		{
			// Without a DataSource element no entry is added to _reportsData. Later lookups for
			// this report then find nothing, and its sections stay unbound.
			if (dataSourceNode == null)
				return;
			ReportData reportData = new ReportData();
			reportData.DataSource = new C1.FenleVel.DataBinding.DataSource();
			reportData.DataSet = new C1.FenleVel.DataBinding.DataSet();
			// Links the query to its source before anything else.
			// SetConnectionStringAndRecordSource writes connection settings through
			// dataSet.Query.DataSource, so this link must already exist.
			reportData.DataSet.Query.DataSource = reportData.DataSource;
			doc.DataSchema.DataSets.Add(reportData.DataSet);
			doc.DataSchema.DataSources.Add(reportData.DataSource);

			// DataSource
			string recordSource = GetString(dataSourceNode, "RecordSource", null);
			string connectionString = GetString(dataSourceNode, "ConnectionString", null);
			// Save RecordSource and ConnectionString in document tags
			doc.SetTagValue(c_InternalTagPrefix + reportName + "RecordSource", recordSource);
			doc.SetTagValue(c_InternalTagPrefix + reportName + "ConnectionString", connectionString);
			SetConnectionStringAndRecordSource(reportData.DataSet, connectionString, recordSource);
			// Filter defaults to empty. MaxRecords and CommandTimeOut default to -1 when their
			// elements are missing or unparsable.
			reportData.DataSet.RowFilter = GetString(dataSourceNode, "Filter", string.Empty);
			reportData.DataSet.MaxRecords = GetInt(dataSourceNode, "MaxRecords", -1);
			reportData.DataSet.Query.Timeout = GetInt(dataSourceNode, "CommandTimeOut", -1);

			// A report name loaded again, for example a subreport used by two fields, replaces
			// the earlier entry.
			_reportsData[reportName] = reportData;
		}
		#endregion

		#region LoadDocumentInfo

		/// <summary>
		/// A missing ReportInfo element changes nothing. A missing child element assigns null to
		/// the matching property, keywords included.
		/// </summary>
		private void LoadDocumentInfo(DocumentInfo documentInfo, XmlNode reportInfoNode)
		{
			if (reportInfoNode == null)
				return;
			documentInfo.Title = GetString(reportInfoNode, "Title", null);
			documentInfo.Author = GetString(reportInfoNode, "Author", null);
			documentInfo.Subject = GetString(reportInfoNode, "Subject", null);
			documentInfo.Creator = GetString(reportInfoNode, "Creator", null);
			documentInfo.SetKeywordsAsText(GetString(reportInfoNode, "Keywords", null));
		}
		#endregion

		#region LoadLayout

		/// <summary>
		/// Reads page header/footer rules, paper size, margins, columns and the watermark into the
		/// default page layout, and returns the header/footer choices for LoadDocument. Both out
		/// values start as AllPages, so the caller gets a value even when there is no Layout
		/// element.
		/// </summary>
		private void LoadLayout(
			C1PrintDocument doc,
			System.Xml.XmlNode layoutNode,
			out C1.TalleRen.HdrFtrEnum pageHeader,
			out C1.TalleRen.HdrFtrEnum pageFooter)
		{
			pageHeader = C1.TalleRen.HdrFtrEnum.AllPages;
			pageFooter = C1.TalleRen.HdrFtrEnum.AllPages;

			if (layoutNode == null)
				return;
			pageHeader = (C1.TalleRen.HdrFtrEnum)GetEnum(layoutNode, "PageHeader", pageHeader);
			pageFooter = (C1.TalleRen.HdrFtrEnum)GetEnum(layoutNode, "PageFooter", pageFooter);

			// Page header/footer
			switch (pageHeader)
			{
				// Only the listed values change PageLayouts flags; other values leave the flags as
				// they were. Example: NotWithReportHdr turns the header off on the first page and
				// on for the last.
				case C1.TalleRen.HdrFtrEnum.NotWithReportHdr:
					doc.PageLayouts.PrintHeaderOnFirstPage = false;
					doc.PageLayouts.PrintHeaderOnLastPage = true;
					break;

				case C1.TalleRen.HdrFtrEnum.NotWithReportHdrFtr:
					doc.PageLayouts.PrintHeaderOnFirstPage = false;
					doc.PageLayouts.PrintHeaderOnLastPage = false;
					break;
			}

			switch (pageFooter)
			{
				case C1.TalleRen.HdrFtrEnum.NotWithReportFtr:
					doc.PageLayouts.PrintFooterOnFirstPage = true;
					doc.PageLayouts.PrintFooterOnLastPage = false;
					break;

				case C1.TalleRen.HdrFtrEnum.NotWithReportHdrFtr:
					doc.PageLayouts.PrintFooterOnFirstPage = false;
					doc.PageLayouts.PrintFooterOnLastPage = false;
					break;
			}

			// Page settings

			double customWidth = GetDouble(layoutNode, "CustomWidth", 0);
			double customHeight = GetDouble(layoutNode, "CustomHeight", 0);
			PaperKind paperSize = (PaperKind)GetEnum(layoutNode, "PaperSize", PaperKind.Custom);
			C1.TalleRen.OrientationEnum orientation = (C1.TalleRen.OrientationEnum)GetEnum(layoutNode, "Orientation", C1.TalleRen.OrientationEnum.Auto);

			// Store to make possible to show them in PageDialog
			doc.SetTagValue("ImportedDataCustomWidth", customWidth);
			doc.SetTagValue("ImportedDataCustomHeight", customHeight);
			doc.SetTagValue("ImportedDataPaperSize", paperSize);
			doc.SetTagValue("ImportedDataOrientation", orientation);


			// Custom paper with positive width and height sets an exact size in twips (1440 per
			// inch), so 12240 by 15840 is 8.5 by 11 inches. Custom paper without both sizes falls
			// back to the printer's paper, and orientation is then set only from the stored value.
			if (paperSize == PaperKind.Custom)
			{
				if (customWidth > 0 && customHeight > 0)
				{
					// System.Drawing.Printing.PaperKind.Custom
					doc.PageLayouts.Default.PageSettings.Width = new Unit(customWidth, UnitTypeEnum.Twip);
					doc.PageLayouts.Default.PageSettings.Height = new Unit(customHeight, UnitTypeEnum.Twip);
					doc.PageLayouts.Default.PageSettings.UsePrinterPaperSize = false;
				}
				else
				{
					// layoutNode.ParentNode is the Report element, and the setting defaults to
					// true when the flag is missing.
					doc.PageLayouts.Default.PageSettings.UsePrinterPaperSize = GetBool(layoutNode.ParentNode, "UseDefaultPrinter", true);
					doc.PageLayouts.Default.PageSettings.Landscape = orientation == C1.TalleRen.OrientationEnum.Landscape;
				}
			}
			else
			{
				// A standard paper kind ignores CustomWidth and CustomHeight, apart from having
				// stored them in tags above.
				doc.PageLayouts.Default.PageSettings.PaperKind = paperSize;
				doc.PageLayouts.Default.PageSettings.Landscape = orientation == C1.TalleRen.OrientationEnum.Landscape;
			}

			// Page margins
			doc.PageLayouts.Default.PageSettings.LeftMargin = new Unit(GetDouble(layoutNode, "MarginLeft", 1440), UnitTypeEnum.Twip);
			doc.PageLayouts.Default.PageSettings.TopMargin = new Unit(GetDouble(layoutNode, "MarginTop", 1440), UnitTypeEnum.Twip);
			doc.PageLayouts.Default.PageSettings.RightMargin = new Unit(GetDouble(layoutNode, "MarginRight", 1440), UnitTypeEnum.Twip);
			doc.PageLayouts.Default.PageSettings.BottomMargin = new Unit(GetDouble(layoutNode, "MarginBottom", 1440), UnitTypeEnum.Twip);

			// Columns
			int columns = GetInt(layoutNode, "Columns", 1);
			double columnWidth = GetDouble(layoutNode, "Width", 9360);
			for (int i = 0; i < columns; i++)
				doc.PageLayouts.Default.Columns.Add(new Unit(columnWidth, UnitTypeEnum.Twip), Unit.Empty);

			// Picture
			RenderField watermarkRF = new RenderField(doc);
			// Image
			System.Drawing.Image image;
			string imageSource;
			ParseImageNode(layoutNode, "Picture", out image, out imageSource);
			// An embedded image is preferred. Otherwise the source string, possibly null, becomes
			// the picture.
			if (image == null)
				watermarkRF.Picture = imageSource;
			else
				watermarkRF.Picture = image;

			// Processing TalleRen options
			C1.TalleRen.PictureScaleEnum pictureScale = (C1.TalleRen.PictureScaleEnum)GetEnum(layoutNode, "PictureScale", C1.TalleRen.PictureScaleEnum.Clip);
			C1.TalleRen.PictureAlignEnum pictureAlign = (C1.TalleRen.PictureAlignEnum)GetEnum(layoutNode, "PictureAlign", C1.TalleRen.PictureAlignEnum.CenterMiddle);
			C1.TalleRen.PictureShowEnum pictureShow = (C1.TalleRen.PictureShowEnum)GetEnum(layoutNode, "PictureShow", C1.TalleRen.PictureShowEnum.AllPages);

			// Turns the align/scale pair into the watermark style's image-align, stretch,
			// aspect-ratio and tile properties.
			TalleRenUtils.PicturePropsToImageAlign(
				pictureAlign, pictureScale, watermarkRF.Style,
				Style.c_propImageAlignAlignHorz, Style.c_propImageAlignAlignVert,
				Style.c_propImageAlignStretchHorz, Style.c_propImageAlignStretchVert,
				Style.c_propImageAlignKeepAspectRatio,
				Style.c_propImageAlignTileHorz, Style.c_propImageAlignTileVert);

			// Set defaults
			doc.PageLayouts.FirstPage = new PageLayout();
			doc.PageLayouts.Default.Watermark = watermarkRF;
			doc.PageLayouts.FirstPage.Watermark = (RenderObject)watermarkRF.Clone();
			// Check is watermark available
			if ((image == null && string.IsNullOrEmpty(imageSource)) || pictureScale == C1.TalleRen.PictureScaleEnum.Hide)
			{
				doc.PageLayouts.Default.Watermark.Visibility = VisibilityEnum.Hidden;
				doc.PageLayouts.FirstPage.Watermark.Visibility = VisibilityEnum.Hidden;
				return;
			}

			// Show watermark according PictureShow property
			switch (pictureShow)
			{
				case C1.TalleRen.PictureShowEnum.AllButFirstPage:
					doc.PageLayouts.FirstPage.Watermark.Visibility = VisibilityEnum.Hidden;
					doc.PageLayouts.Default.Watermark.Visibility = VisibilityEnum.Visible;
					break;

				case C1.TalleRen.PictureShowEnum.FirstPage:
					doc.PageLayouts.FirstPage.Watermark.Visibility = VisibilityEnum.Visible;
					doc.PageLayouts.Default.Watermark.Visibility = VisibilityEnum.Hidden;
					break;

				case C1.TalleRen.PictureShowEnum.NoPages:
					doc.PageLayouts.FirstPage.Watermark.Visibility = VisibilityEnum.Hidden;
					doc.PageLayouts.Default.Watermark.Visibility = VisibilityEnum.Hidden;
					break;
			}
		}

		#endregion

		#region LoadReportTemplate

		/// <summary>
		/// With no groups, the footer is dropped and a warning naming its section type is added.
		/// Otherwise it becomes the indexed group's footer and replaces any earlier one.
		/// </summary>
		private void AddFooterToGroup(List<Group> groups, int groupIndex, Section section)
		{
			if (groups.Count > 0)
				groups[groupIndex].Footer = section;
			else
				AddWarning(string.Format(Strings.TalleRenImporter.GroupNotExists, section.Type));
		}

		/// <summary>
		/// Mirrors AddFooterToGroup for headers. A dropped header leaves Group.Header null, and
		/// LoadGroup reads that field directly.
		/// </summary>
		private void AddHeaderToGroup(List<Group> groups, int groupIndex, Section section)
		{
			if (groups.Count > 0)
				groups[groupIndex].Header = section;
			else
				AddWarning(string.Format(Strings.TalleRenImporter.GroupNotExists, section.Type));
		}

		/// <summary>
		/// One entry per Groups/Group element, in file order. Parent and Child form a single chain
		/// in which each group's child is the next group read. The first group has no Parent and
		/// the last has no Child.
		/// </summary>
		private class Group
		{
			public Group Parent;
			public Group Child;
			public string Name;
			public string GroupBy;
			public SortEnum Sort;
			public KeepTogetherEnum KeepTogether;
			public object Tag;
			public Section Header;
			public Section Footer;
		}

		/// <summary>
		/// Raw section settings read by BuildReportTemplate. Node is kept so that LoadSection can
		/// read the OnFormat and OnPrint scripts later. Fields holds the Fields/Field entries that
		/// name this section's type, in file order.
		/// </summary>
		private class Section
		{
			public XmlNode Node;
			public string Name;
			public SectionTypeEnum Type;
			public double Height;
			public bool KeepTogether;
			public C1.TalleRen.ForcePageBreakEnum ForcePageBreak;
			public bool CanGrow;
			public bool CanShrink;
			public System.Drawing.Color BackColor;
			public bool Repeat;
			public object Tag;
			public bool Visible;

			public List<Field> Fields = new List<Field>();
		}

		/// <summary>
		/// Geometry is in twips as read from the file. Object is set by LoadSection after the field
		/// has been converted to a render object.
		/// </summary>
		private class Field
		{
			public XmlNode Node;

			public string Name;
			public double Left;
			public double Top;
			public double Width;
			public double Height;
			public AnchorEnum Anchor;
			public bool CanGrow;
			public bool CanShrink;
			public double LineSpacing;
			public RenderObject Object;

			public double Bottom
			{
				get { return Top + Height; }
			}

			public double Right
			{
				get { return Left + Width; }
			}
		}

		/// <summary>
		/// In-memory form of one report. Each section reference stays null when the file has no
		/// section of that type.
		/// </summary>
		private class ReportTemplate
		{
			public string ReportName;
			public int OutlineRootLevel;
			public Section Header;
			public Section Footer;
			public Section PageHeader;
			public Section PageFooter;
			public Section Detail;
			public List<Group> Groups = new List<Group>();
		}

		/// <summary>
		/// Reads xml node with section type, name
		/// </summary>
		/// <param name="reportNode">Report element</param>
		private ReportTemplate BuildReportTemplate(XmlNode reportNode)
		{
			// Runs three passes in a fixed order: groups, then sections keyed by type, then fields
			// attached to those sections. Fields must come last because they look up their section
			// in dict.
			ReportTemplate report = new ReportTemplate();
			report.ReportName = GetString(reportNode, "Name", string.Empty);
			report.OutlineRootLevel = GetInt(reportNode, "OutlineRootLevel", 0);

			XmlNodeList nodes;

			// Groups
			nodes = reportNode.SelectNodes("Groups/Group");
			Group group = null;
			foreach (XmlNode node in nodes)
			{
				Group g = new Group();
				g.Name = GetString(node, "Name", null);
				g.GroupBy = GetString(node, "GroupBy", null);
				g.Sort = (SortEnum)GetEnum(node, "Sort", SortEnum.NoSort);
				g.KeepTogether = (KeepTogetherEnum)GetEnum(node, "KeepTogether", KeepTogetherEnum.KeepNothing);
				g.Tag = GetString(node, "Tag", null);

				if (group != null)
				{
					group.Child = g;
					g.Parent = group;
				}
				group = g;
				report.Groups.Add(g);
			}

			// Sections
			Dictionary<SectionTypeEnum, Section> dict = new Dictionary<SectionTypeEnum, Section>();
			nodes = reportNode.SelectNodes("Sections/Section");
			foreach (XmlNode node in nodes)
			{
				// A section without a Type element is treated as Detail. Undefined sections are
				// skipped entirely.
				SectionTypeEnum sectionType = (SectionTypeEnum)GetEnum(node, "Type", SectionTypeEnum.Detail);
				if (sectionType != SectionTypeEnum.Undefined)
				{
					Section section = new Section();
					section.Node = node;
					section.Name = GetString(node, "Name", null);
					section.Height = GetDouble(node, "Height", 0);
					section.BackColor = GetColor(node, "BackColor", System.Drawing.Color.White);
					section.CanGrow = GetBool(node, "CanGrow", true);
					section.CanShrink = GetBool(node, "CanShrink", false);
					section.ForcePageBreak = (C1.TalleRen.ForcePageBreakEnum)GetEnum(node, "ForcePageBreak", C1.TalleRen.ForcePageBreakEnum.None);
					section.KeepTogether = GetBool(node, "KeepTogether", true);
					section.Repeat = GetBool(node, "Repeat", false);
					section.Tag = GetString(node, "Tag", null);
					section.Visible = GetBool(node, "Visible", true);
					section.Type = sectionType;

					// Types not listed here still go into dict below, so fields can attach to
					// them, but the template keeps no reference to them.
					switch (sectionType)
					{
						case SectionTypeEnum.Detail: report.Detail = section; break;
						case SectionTypeEnum.Footer: report.Footer = section; break;
						case SectionTypeEnum.GroupFooter1: AddFooterToGroup(report.Groups, 0, section); break;
						case SectionTypeEnum.GroupFooter2: AddFooterToGroup(report.Groups, 1, section); break;
						case SectionTypeEnum.GroupFooter3: AddFooterToGroup(report.Groups, 2, section); break;
						case SectionTypeEnum.GroupFooter4: AddFooterToGroup(report.Groups, 3, section); break;
						case SectionTypeEnum.GroupHeader1: AddHeaderToGroup(report.Groups, 0, section); break;
						case SectionTypeEnum.GroupHeader2: AddHeaderToGroup(report.Groups, 1, section); break;
						case SectionTypeEnum.GroupHeader3: AddHeaderToGroup(report.Groups, 2, section); break;
						case SectionTypeEnum.GroupHeader4: AddHeaderToGroup(report.Groups, 3, section); break;
						case SectionTypeEnum.Header: report.Header = section; break;
						case SectionTypeEnum.PageFooter: report.PageFooter = section; break;
						case SectionTypeEnum.PageHeader: report.PageHeader = section; break;
					}

					// A second section of the same type makes Dictionary.Add throw
					// ArgumentException, which ends the import.
					dict.Add(sectionType, section);
				}
			}

			// Fields
			nodes = reportNode.SelectNodes("Fields/Field");
			foreach (XmlNode node in nodes)
			{
				// A field with no Section element reads as Undefined and is skipped. A field
				// naming a type that has no section is also dropped, without a warning.
				SectionTypeEnum sectionType = (SectionTypeEnum)GetEnum(node, "Section", SectionTypeEnum.Undefined);
				if (sectionType != SectionTypeEnum.Undefined)
				{
					if (dict.ContainsKey(sectionType))
					{
						Field field = new Field();
						field.Node = node;
						field.Name = GetString(node, "Name", string.Empty);
						field.Left = GetDouble(node, "Left", 0);
						field.Top = GetDouble(node, "Top", 0);
						field.Width = GetDouble(node, "Width", 0);
						field.Height = GetDouble(node, "Height", 0);
						field.CanGrow = GetBool(node, "CanGrow", false);
						field.CanShrink = GetBool(node, "CanShrink", false);
						field.LineSpacing = GetDouble(node, "LineSpacing", 100);
						field.Anchor = (AnchorEnum)GetEnum(node, "Anchor", AnchorEnum.Top);

						dict[sectionType].Fields.Add(field);
					}
				}
			}
			return report;
		}
		#endregion

		/// <summary>
		/// Reads the four Margin* elements (default 0). A side is written as an absolute twip
		/// length only when s_FC.G(value, 0) passes; otherwise the style keeps whatever value that
		/// side already had.
		/// </summary>
		private void BuildPadding(Style style, XmlNode parentNode)
		{
			double value;

			value = GetDouble(parentNode, "MarginLeft", 0);
			if (s_FC.G(value, 0))
				style.SetPropValue(Style.c_propPaddingLeft, new LengthAbs(value, UnitTypeEnum.Twip));

			value = GetDouble(parentNode, "MarginRight", 0);
			if (s_FC.G(value, 0))
				style.SetPropValue(Style.c_propPaddingRight, new LengthAbs(value, UnitTypeEnum.Twip));

			value = GetDouble(parentNode, "MarginTop", 0);
			if (s_FC.G(value, 0))
				style.SetPropValue(Style.c_propPaddingTop, new LengthAbs(value, UnitTypeEnum.Twip));

			value = GetDouble(parentNode, "MarginBottom", 0);
			if (s_FC.G(value, 0))
				style.SetPropValue(Style.c_propPaddingBottom, new LengthAbs(value, UnitTypeEnum.Twip));
		}

		#region LoadField, LoadSection

		/// <summary>
		/// Builds one RenderField from a field's XML: text, geometry, alignment, colours, borders,
		/// picture, padding, font, page breaks, hyperlink and an optional subreport. Unknown or
		/// missing elements fall back to the defaults shown in each call.
		/// </summary>
		private RenderObject LoadField(C1PrintDocument doc, Field field)
		{
			RenderField rf = new RenderField(doc);
			rf.Name = field.Name;
			rf.Text = GetString(field.Node, "Text", string.Empty);
			rf.Calculated = GetBool(field.Node, "Calculated", false);
			rf.Format = GetString(field.Node, "Format", string.Empty);
			rf.BarCodeType = (C1.TalleRen.BarCodeEnum)GetEnum(field.Node, "BarCode", C1.TalleRen.BarCodeEnum.None);
			rf.CheckBox = (C1.TalleRen.CheckBoxEnum)GetEnum(field.Node, "CheckBox", C1.TalleRen.CheckBoxEnum.NoCheckBox);
			rf.RTF = GetBool(field.Node, "RTF", false);

			double lineWidth = GetDouble(field.Node, "LineWidth", 0);
			// Shift border to inside 
			double left = field.Left;
			double top = field.Top;
			double width = Math.Max(lineWidth, field.Width);
			double height = Math.Max(lineWidth, field.Height);
			// Worked example: a vertical line with Width 0, LineWidth 30 and Left 1000 becomes
			// width 30 and left 985. The 30-twip box is then centred on x=1000. Height is handled
			// the same way.
			if (field.Width < lineWidth)
				left -= (lineWidth - field.Width) / 2;
			if (field.Height < lineWidth)
				top -= (lineWidth - field.Height) / 2;

			rf.X = new Unit(left, UnitTypeEnum.Twip);
			rf.Y = new Unit(top, UnitTypeEnum.Twip);
			rf.Width = new Unit(width, UnitTypeEnum.Twip);
			rf.Height = new Unit(height, UnitTypeEnum.Twip);
			rf.CanGrow = field.CanGrow;
			rf.CanShrink = field.CanShrink;

			// Alignment is translated by TalleRenUtils. TextDirection maps Down and Up to angles
			// 90 and 270 and clears the angle otherwise.
			TalleRenUtils.FieldAlignToRenderField(rf, (C1.TalleRen.FieldAlignEnum)GetEnum(field.Node, "Align", C1.TalleRen.FieldAlignEnum.General));
			TextDirectionToTextAngle(rf.Style, (C1.TalleRen.TextDirectionEnum)GetEnum(field.Node, "TextDirection", C1.TalleRen.TextDirectionEnum.Normal));
			// Colours are read in OLE form and converted for the style. A field with no BackColor
			// gets Transparent, and one with no ForeColor gets black.
			rf.Style.BackColor = C1.FenleVel.Utils.ToWpfColor(GetColor(field.Node, "BackColor", System.Drawing.Color.Transparent));
			rf.Style.TextColor = C1.FenleVel.Utils.ToWpfColor(GetColor(field.Node, "ForeColor", System.Drawing.Color.Black));
			rf.Style.LineSpacing = (float)field.LineSpacing;
			rf.Anchor = field.Anchor;

			// A zero margin removes the padding property, and any other value stores the raw
			// double. BuildPadding below can later overwrite the same keys.
			MarginToRenderField(rf, Style.c_propPaddingLeft, GetDouble(field.Node, "MarginLeft", 0));
			MarginToRenderField(rf, Style.c_propPaddingTop, GetDouble(field.Node, "MarginTop", 0));
			MarginToRenderField(rf, Style.c_propPaddingRight, GetDouble(field.Node, "MarginRight", 0));
			MarginToRenderField(rf, Style.c_propPaddingBottom, GetDouble(field.Node, "MarginBottom", 0));

			// The border takes its style, colour, the same lineWidth used for sizing above, and a
			// line slant. The defaults give a transparent border with no slant line.
			rf.SetBorderProps(
				(C1.TalleRen.BorderStyleEnum)GetEnum(field.Node, "BorderStyle", C1.TalleRen.BorderStyleEnum.Transparent),
				C1.FenleVel.Utils.ToWpfColor(GetColor(field.Node, "BorderColor", System.Drawing.Color.Black)),
				lineWidth,
				(C1.TalleRen.LineSlantEnum)GetEnum(field.Node, "LineSlant", C1.TalleRen.LineSlantEnum.NoLine));

			// Image

			System.Drawing.Image image;
			string imageSource;
			ParseImageNode(field.Node, "Picture", out image, out imageSource);
			if (image != null)
				rf.Picture = image;
			else
				rf.Picture = imageSource;

			C1.TalleRen.PictureScaleEnum pictureScale = (C1.TalleRen.PictureScaleEnum)GetEnum(field.Node, "PictureScale", C1.TalleRen.PictureScaleEnum.Clip);
			// Hide sets HidePicture but keeps Picture and skips the align properties.
			// GetPictureProps turns HidePicture back into Hide.
			if (pictureScale == C1.TalleRen.PictureScaleEnum.Hide)
				rf.HidePicture = true;
			else
			{
				TalleRenUtils.PicturePropsToImageAlign(
					(C1.TalleRen.PictureAlignEnum)GetEnum(field.Node, "PictureAlign", C1.TalleRen.PictureAlignEnum.LeftTop),
					pictureScale, rf.Style,
					Style.c_propImageAlignAlignHorz, Style.c_propImageAlignAlignVert,
					Style.c_propImageAlignStretchHorz, Style.c_propImageAlignStretchVert,
					Style.c_propImageAlignKeepAspectRatio,
					Style.c_propImageAlignTileHorz, Style.c_propImageAlignTileVert);
			}

			// Runs after MarginToRenderField, so every side whose margin passes the s_FC.G check
			// ends up with a twip LengthAbs in place of the raw double.
			BuildPadding(rf.Style, field.Node);

			rf.HideDuplicates = GetBool(field.Node, "HideDuplicates", false);
			rf.Style.WordWrap = GetBool(field.Node, "WordWrap", true);
			rf.UserData = GetString(field.Node, "Tag", null);
			rf.ZOrder = GetInt(field.Node, "ZOrder", 0);
			BuildFont(rf.Style, field.Node, "Font", Style.c_propFont);
			rf.Visibility = VisibleToVisibility(GetBool(field.Node, "Visible", true));

			// Before, After and BeforeAndAfter produce new-column changes, while PageBefore and
			// PageAfter produce new-page changes. None leaves both null.
			LayoutChangeBase before, after;
			ForcePageBreakToLayoutChange(
				(C1.TalleRen.ForcePageBreakEnum)GetEnum(field.Node, "ForcePageBreak", C1.TalleRen.ForcePageBreakEnum.None),
				out before, out after);
			rf.LayoutChangeBefore = before;
			rf.LayoutChangeAfter = after;

			// A non-empty LinkTarget becomes a hyperlink to a file target; an empty or missing one
			// leaves Hyperlink untouched.
			string linkTarget = GetString(field.Node, "LinkTarget", null);
			if (linkTarget != null && linkTarget.Length > 0)
				rf.Hyperlink = new C1Hyperlink(new C1LinkTargetFile(linkTarget));

			// Subreport
			string subreport = GetString(field.Node, "Subreport", null);
			// Any Subreport element, even an empty one, is looked up by name. When nothing
			// matches, a warning is added and the field keeps no subreport.
			if (subreport != null)
			{
				XmlNode reportNode = FindReport(subreport);
				if (reportNode != null)
					rf.SubReport = LoadReport(doc, reportNode, false);
				else
					AddWarning(string.Format(Strings.TalleRenImporter.ReportNotFound, subreport));
			}

			// Must run after SubReport is assigned, because a field with a subreport is set to
			// SplitIfNeeded whatever KeepTogether says.
			SetRenderFieldKeepTogether(rf, GetBool(field.Node, "KeepTogether", false));

			return rf;
		}

		/// <summary>
		/// The section must be non-null. KeepTogether true maps to SplitNewPage and false to
		/// SplitIfNeeded; ForcePageBreak and Visible use the shared converters.
		/// </summary>
		private RenderSection LoadSection(C1PrintDocument doc, Section section, Unit width)
		{
			RenderSection rs = new RenderSection(doc);
			rs.Name = section.Name;
			rs.Type = section.Type;
			rs.SplitVertBehavior = TalleRenImporter.SectionKeepTogetherToSplitBehavior(section.KeepTogether);

			LayoutChangeBase before, after;
			ForcePageBreakToLayoutChange(section.ForcePageBreak, out before, out after);
			rs.LayoutChangeBefore = before;
			rs.LayoutChangeAfter = after;
			rs.Visibility = VisibleToVisibility(section.Visible);

			rs.Height = new Unit(section.Height, UnitTypeEnum.Twip);
			rs.Width = width;
			rs.CanGrow = section.CanGrow;
			rs.CanShrink = section.CanShrink;
			rs.Style.BackColor = C1.FenleVel.Utils.ToWpfColor(section.BackColor);
			rs.UserData = section.Tag;
			// Script text comes from the section's XML node kept by BuildReportTemplate. A missing
			// element leaves the script null.
			rs.OnFormatScript = GetString(section.Node, "OnFormat", null);
			rs.OnPrintScript = GetString(section.Node, "OnPrint", null);

			// Fields are added in file order, and each Field records its render object.
			foreach (Field f in section.Fields)
			{
				RenderObject ro = LoadField(doc, f);
				f.Object = ro;
				rs.Children.Add(ro);
			}

			return rs;
		}
		#endregion

		#region LoadGroup

		/// <summary>
		/// Recursively builds one RenderArea per group level, holding the header, the next level
		/// (or the detail for the last group) and the footer. With two groups the result is
		/// Area0[Header0, Area1[Header1, detail, Footer1], Footer0].
		/// </summary>
		private RenderObject LoadGroup(C1PrintDocument doc, ReportTemplate report, int groupIndex,
			RenderSection detail, RenderObject parentGroup, Unit width)
		{
			RenderArea ra = new RenderArea();
			ra.Width = width;
			// The area does not split horizontally.
			ra.SplitHorzBehavior = SplitBehaviorEnum.Never;
			Group group = report.Groups[groupIndex];

			// Header section
			RenderSection rs = LoadSection(doc, report.Groups[groupIndex].Header, LengthRef.Predefined.ParentWidth);
			ra.Children.Add(rs);

			// Child groups or detail
			RenderObject child = groupIndex == report.Groups.Count - 1 ?
				detail :
				LoadGroup(doc, report, groupIndex + 1, detail, ra, LengthRef.Predefined.ParentWidth);
			ra.Children.Add(child);

			// Footer section
			RenderSection fs = LoadSection(doc, report.Groups[groupIndex].Footer, LengthRef.Predefined.ParentWidth);
			ra.Children.Add(fs);

			// KeepFirstDetail and KeepNothing both allow vertical splits, while KeepWholeGroup
			// maps to SplitNewPage. Any other value leaves the area's default.
			switch (group.KeepTogether)
			{
				case KeepTogetherEnum.KeepFirstDetail:
					ra.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
					break;

				case KeepTogetherEnum.KeepNothing:
					ra.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
					break;

				case KeepTogetherEnum.KeepWholeGroup:
					ra.SplitVertBehavior = SplitBehaviorEnum.SplitNewPage;
					break;
			}
			// Checks this group and every outer group. If any of them is KeepFirstDetail, this
			// header is tied to its child. Example: with groups [KeepFirstDetail, KeepNothing], at
			// index 1 the loop fails at 1, matches at 0, and ties header 1 to the detail.
			for (int i = groupIndex; i >= 0; i--)
			{
				if (report.Groups[i].KeepTogether == KeepTogetherEnum.KeepFirstDetail)
				{
					rs.KeepTogether = child;
					break;
				}
			}

			// A repeating header becomes the area's vertical header. This reads group.Header, so
			// the group must have a header section.
			if (group.Header.Repeat)
				ra.HeaderVert = rs;

			// DataBinding
			ReportData reportData;
			// Each group area is bound to the report's DataSet when the report has a data source.
			// Otherwise it stays unbound.
			if (_reportsData.TryGetValue(report.ReportName, out reportData))
				ra.DataBinding.DataSource = reportData.DataSet;
			// A non-empty GroupBy adds a grouping expression and, unless OutlineRootLevel is -1,
			// outline text. With LoadDocument's delimiters, GroupBy "Region" gives
			// "@@@[Region]@@@".
			if (group.GroupBy != null && group.GroupBy.Length > 0)
			{
				ra.DataBinding.Grouping.Expressions.Add(group.GroupBy);
				if (report.OutlineRootLevel != -1)
					ra.DataBinding.OutlineText = string.Format("{0}{1}{2}",
						Document.TagOpenParen, group.GroupBy, Document.TagCloseParen);

				// NoSort and any unlisted value add no sorting expression.
				switch (group.Sort)
				{
					case SortEnum.Ascending:
						ra.DataBinding.Sorting.Expressions.Add(group.GroupBy, SortDirectionEnum.Ascending);
						break;

					case SortEnum.Descending:
						ra.DataBinding.Sorting.Expressions.Add(group.GroupBy, SortDirectionEnum.Descending);
						break;
				}
			}
			return ra;
		}
		#endregion

		#region LoadReport

		/// <summary>
		/// Builds a subreport as a RenderReport with the report header, then the group tree or the
		/// detail, then the report footer. The data schema is loaded first so that _reportsData
		/// already holds this report's entry when LoadGroup and the lookups below bind to it.
		/// </summary>
		private RenderReport LoadReport(C1PrintDocument doc, XmlNode reportNode, bool topParent)
		{
			RenderReport rr = new RenderReport(doc);
			rr.Name = GetString(reportNode, "Name", null);
			LoadDataSchema(doc, rr.Name, reportNode.SelectSingleNode("DataSource"));
			BuildFont(rr.Style, reportNode, "Font", Style.c_propFont);
			rr.ExposeScriptObjects = GetBool(reportNode, "ExposeScriptObjects", false);
			rr.DataProcessingStartingScript = GetString(reportNode, "OnOpen", null);
			rr.DataProcessingFinishedScript = GetString(reportNode, "OnClose", null);
			rr.UserData = GetString(reportNode, "Tag", null);

			ReportTemplate report = BuildReportTemplate(reportNode);
			// The template is built before the sections; GrowShrinkMode defaults to TalleRen.
			rr.GrowShrinkMode = (GrowShrinkModeEnum)GetEnum(reportNode, "GrowShrinkMode",
				GrowShrinkModeEnum.TalleRen);

			// Report header/footer sections
			RenderSection ph = LoadSection(doc, report.Header, LengthRef.Predefined.ParentWidth);
			// Each section uses its parent's width, so it fits whatever field holds the subreport.
			RenderSection pf = LoadSection(doc, report.Footer, LengthRef.Predefined.ParentWidth);
			// Detail section
			RenderSection detail = LoadSection(doc, report.Detail, LengthRef.Predefined.ParentWidth);

			rr.Children.Add(ph);
			// With groups, the detail sits inside the innermost group area and is bound to the
			// same DataSet after the tree is built.
			if (report.Groups.Count > 0)
			{
				rr.Children.Add(LoadGroup(doc, report, 0, detail, null, LengthRef.Predefined.ParentWidth));
				ReportData reportData;
				if (_reportsData.TryGetValue(report.ReportName, out reportData))
					detail.DataBinding.DataSource = reportData.DataSet;
			}
			else
			{
				ReportData reportData;
				if (_reportsData.TryGetValue(report.ReportName, out reportData))
					detail.DataBinding.DataSource = reportData.DataSet;
				rr.Children.Add(detail);
			}

			// The footer is added last, after the group tree or the detail.
			rr.Children.Add(pf);

			return rr;
		}
		#endregion

		#region LoadDocument

		/// <summary>
		/// Sets document-wide options, layout and data, builds the template, then adds report
		/// header, in-flow page header, group tree or detail, and report footer to the body. The
		/// page footer goes into the default layout. Every internal tag is hidden at the end.
		/// </summary>
		private void LoadDocument(C1PrintDocument doc, XmlNode reportNode)
		{
			// Set options
			doc.ScriptingOptions.SetLanguage(ScriptLanguageEnum.TalleRen);
			// All Unit values built from the file use twips, so the document resolves units in
			// twips too.
			doc.ResolvedUnit = UnitTypeEnum.Twip;
			doc.DefaultUnit = UnitTypeEnum.Twip;
			doc.CompatibilityOptions.HeaderFooterWidthAsTotalColumnWidth = true;
			// These delimiters wrap the outline text built in LoadGroup.
			doc.TagOpenParen = "@@@[";
			doc.TagCloseParen = "]@@@";
			doc.ClipPage = false;
			// The empty-last-page setting applies to all page layouts.
			doc.PageLayouts.SuppressEmptyLastPage = true;

			string reportName = GetString(reportNode, "Name", string.Empty);
			// Stored as "ImportedDataName", which is hidden later.
			doc.SetTagValue(c_InternalTagPrefix + "Name", reportName);

			LoadDocumentInfo(doc.DocumentInfo, reportNode.SelectSingleNode("ReportInfo"));

			// Page layout
			C1.TalleRen.HdrFtrEnum pageHeader, pageFooter;
			// Must run before the sections are built, because width is read from the Columns that
			// LoadLayout adds.
			LoadLayout(doc, reportNode.SelectSingleNode("Layout"), out pageHeader, out pageFooter);

			// A missing, zero or negative MaxPages becomes -1.
			int maxPages = GetInt(reportNode, "MaxPages", 0);
			if (maxPages <= 0)
				doc.MaxPages = -1;
			else
				doc.MaxPages = maxPages;

			doc.DoEvents = GetBool(reportNode, "DoEvents", true);

			// Name exists here because FindReport located this report through its Name element, so
			// the dictionary key is not null.
			LoadDataSchema(doc, GetString(reportNode, "Name", null), reportNode.SelectSingleNode("DataSource"));

			BuildFont(doc.Style, reportNode, "Font", Style.c_propFont);
			doc.SetTagValue(c_InternalTagPrefix + "ExposeScriptObjects", GetBool(reportNode, "ExposeScriptObjects", false));
			doc.DocumentStartingScript = GetString(reportNode, "OnOpen", null);
			doc.DocumentEndedScript = GetString(reportNode, "OnClose", null);
			doc.PageConfigureScript = GetString(reportNode, "OnPage", null);
			doc.SetTagValue(c_InternalTagPrefix + "Tag", GetString(reportNode, "Tag", null));

			ReportTemplate report = BuildReportTemplate(reportNode);
			// The top report's GrowShrinkMode is kept only as a hidden tag, while LoadReport sets
			// it as a property on subreports.
			doc.SetTagValue(c_InternalTagPrefix + "GrowShrinkMode", (GrowShrinkModeEnum)GetEnum(reportNode, "GrowShrinkMode",
				GrowShrinkModeEnum.TalleRen));

			// Store PageHeader, PageFooter to make possible to show them in PageDialog
			doc.SetTagValue(c_InternalTagPrefix + "PageHeader", pageHeader);
			doc.SetTagValue(c_InternalTagPrefix + "PageFooter", pageFooter);

			// Every top-level section takes the first column's width.
			Unit width = doc.PageLayouts.Default.Columns[0].Width;
			// Page header/footer sections
			RenderSection pageHeaderSection = LoadSection(doc, report.PageHeader, width);
			RenderSection pageFooterSection = LoadSection(doc, report.PageFooter, width);
			// Report header/footer sections
			RenderSection reportHeaderSection = LoadSection(doc, report.Header, width);
			RenderSection reportFooterSection = LoadSection(doc, report.Footer, width);
			// Detail section
			RenderSection detailSection = LoadSection(doc, report.Detail, width);

			// Report header
			doc.Body.Children.Add(reportHeaderSection);

			// Page header
			RenderObject header = pageHeaderSection.Clone(true, true, true, true, true, true);
			// The page header is used twice. A clone goes into the body flow, and its
			// LayoutChangeAfter switches, without a page break, to a new layout whose page header
			// is the original section. For NotWithReportHdr and NotWithReportHdrFtr the clone is
			// collapsed.
			LayoutChangeNoBreak layout = new LayoutChangeNoBreak();
			layout.PageLayout = new PageLayout();
			layout.PageLayout.PageHeader = pageHeaderSection;
			header.LayoutChangeAfter = layout;
			doc.Body.Children.Add(header);
			// Hide header if it is necessary
			if (pageHeader == C1.TalleRen.HdrFtrEnum.NotWithReportHdr ||
				pageHeader == C1.TalleRen.HdrFtrEnum.NotWithReportHdrFtr)
				header.Visibility = VisibilityEnum.Collapse;

			// First group
			if (report.Groups.Count > 0)
			{
				// LoadGroup binds each group area to the report's DataSet when one exists.
				doc.Body.Children.Add(LoadGroup(doc, report, 0, detailSection, null, width));
				// The detail copies its DataSource from its parent, the innermost group area, and
				// takes the parent's width because it is nested.
				detailSection.DataBinding.DataSource = detailSection.Parent.DataBinding.DataSource;
				detailSection.Width = LengthRef.Predefined.ParentWidth;
			}
			else
			{
				// Without groups the detail is bound directly and keeps the column width.
				ReportData reportData;
				if (_reportsData.TryGetValue(report.ReportName, out reportData))
					detailSection.DataBinding.DataSource = reportData.DataSet;
				doc.Body.Children.Add(detailSection);
				detailSection.Width = width;
			}

			// Report footer
			doc.Body.Children.Add(reportFooterSection);

			// Page footer
			doc.PageLayouts.Default.PageFooter = pageFooterSection;

			// Hide internal tags
			foreach (Tag tag in doc.Tags)
			{
				// Covers tags from LoadLayout, LoadDataSchema and this method; ParseParameters
				// tags do not start with the prefix and stay visible.
				if (tag.Name.StartsWith(c_InternalTagPrefix))
					tag.ShowInDialog = false;
			}
		}

		#endregion

		/// <summary>
		/// When there are no reports or the name is not found, a warning is added and the document
		/// is left as it was, not cleared. Only after the report is found does it reset
		/// _reportsData and clear the document.
		/// </summary>
		private void Import(XmlDocument doc, string reportName)
		{
			_reports = doc.SelectNodes("Reports/Report/Name");
			if (_reports.Count <= 0)
			{
				AddWarning(Strings.TalleRenImporter.NoReportDefinitions);
				return;
			}
			XmlNode reportNode = FindReport(reportName);
			if (reportNode == null)
			{
				AddWarning(string.Format(Strings.TalleRenImporter.ReportNotFound, reportName));
				return;
			}
			_reportsData = new Dictionary<string, ReportData>();

			_document.Clear();
			string url = doc.BaseURI;
			if (url.StartsWith("file:///"))
				url = url.Substring(8);
			url = url.Replace("\\", "/");
			_document.UsageInfo.LastFileName = url;
			LoadDocument(_document, reportNode);
		}

		#endregion

		#region Internal

		/// <summary>
		/// Helpers for translating old format connection strings and parsing record sources
		/// </summary>
		private static class Utils
		{
			/// <summary>
			/// Translates using values from a DSN registry key. A driver containing "odbcjt" with a
			/// dbq ending in ".mdb" gives a Jet OLE DB string for that file. A driver containing
			/// "sqlsrv" with server and database gives a SQLOLEDB string with integrated security.
			/// Anything else returns connString unchanged.
			/// </summary>
			private static string TranslateConnectionString(string connString, Microsoft.Win32.RegistryKey key)
			{
				string driver = key.GetValue("driver") as string;
				if (driver != null && driver.ToLower().IndexOf("odbcjt") > -1)
				{
					string dbq = key.GetValue("dbq") as string;
					if (dbq != null && dbq.ToLower().EndsWith(".mdb"))
					{
						return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dbq + ";";
					}
				}

				if (driver != null && driver.ToLower().IndexOf("sqlsrv") > -1)
				{
					string server = key.GetValue("server") as string;
					string database = key.GetValue("database") as string;
					if (server != null && server.Length > 0 && database != null && database.Length > 0)
					{
						string providerString = "Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Initial Catalog={0};Data Source={1}";
						// Example: database "Sales" and server "srv1" end the string with "Initial
						// Catalog=Sales;Data Source=srv1".
						return string.Format(providerString, database, server);
					}
				}
				return connString;
			}

			public static string TranslateConnectionString(string connString)
			{
				// Only strings naming the MSDASQL provider, matched case-insensitively, are
				// translated; connString must be non-null.
				if (connString.ToLower().IndexOf("provider=msdasql") < 0)
					return connString;

				// Try read DSN configuration
				System.Text.RegularExpressions.Match m;
				m = System.Text.RegularExpressions.Regex.Match(connString, "Data Source=(?<ds>[^;]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				// The DSN is the text after "Data Source=" up to the next ';'. Group.Value is an
				// empty string when there is no match. Example: "Provider=MSDASQL;Data
				// Source=Orders" gives "Orders".
				string dsn = m.Groups["ds"].Value;
				if (dsn != null && dsn.Length > 0)
				{
					// The local-machine DSN is tried before the current-user one. The first key
					// found is used even if it produces no translation.
					string regKeyPath = @"software\odbc\odbc.ini\" + dsn;
					using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKeyPath))
					{
						if (key != null)
							return TranslateConnectionString(connString, key);
					}
					using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKeyPath))
					{
						if (key != null)
							return TranslateConnectionString(connString, key);
					}
				}
				return connString;
			}

			/// <summary>
			/// Matches word only as a whole leading word, and the match is case-sensitive, which is
			/// why callers pass lower-case text. "select\tx" matches "select", but "select*" and
			/// "selected" do not.
			/// </summary>
			public static bool StartWithWord(string rsl, string word)
			{
				if (rsl.StartsWith(word))
					if (rsl.Length == word.Length || Char.IsWhiteSpace(rsl, word.Length))
						return true;
				return false;
			}

			/// <summary>
			/// Strips one outer bracket pair: "[Order Date]" becomes "Order Date". Text without
			/// both brackets, or null, comes back unchanged.
			/// </summary>
			public static string Unbracket(string s)
			{
				if (s != null)
				{
					if (s.StartsWith("[") && s.EndsWith("]"))
						return s.Substring(1, s.Length - 2);
				}
				return s;
			}

			/// <summary>
			/// Strips one matching pair of double quotes, single quotes or # signs from text at
			/// least two long. "'AB'" becomes "AB", while a mismatched pair is left as it is.
			/// </summary>
			public static string Unquote(string s)
			{
				if ((s != null && s.Length >= 2) &&
					(s.StartsWith("\"") && s.EndsWith("\"") ||
					(s.StartsWith("'") && s.EndsWith("'")) ||
					(s.StartsWith("#") && s.EndsWith("#"))))
					return s.Substring(1, s.Length - 2);
				return s;
			}
		}

		/// <summary>
		/// One query parameter parsed from ParseParameters' tab-joined tokens: name, type, value.
		/// Missing trailing tokens stay null.
		/// </summary>
		private class ReportParameter
		{
			public string Name;
			public string Value;
			public string Type;

			internal ReportParameter(string str)
			{
				string[] sa = str.Split('\t');
				if (sa.Length > 0)
					Name = Utils.Unbracket(sa[0]);
				else
					Name = null;
				if (sa.Length > 1)
					Type = sa[1].ToLower(CultureInfo.InvariantCulture);
				else
					Type = null;
				if (sa.Length > 2)
					Value = Utils.Unquote(sa[2]);
				else
					Value = null;
			}
		}

		/// <summary>
		/// Value type stored in _reportsData. Copies share the same DataSet and DataSource objects,
		/// since the fields hold references.
		/// </summary>
		private struct ReportData
		{
			public C1.FenleVel.DataBinding.DataSet DataSet;
			public C1.FenleVel.DataBinding.DataSource DataSource;

			public ReportData(C1.FenleVel.DataBinding.DataSet dataSet, C1.FenleVel.DataBinding.DataSource dataSource)
			{
				DataSet = dataSet;
				DataSource = dataSource;
			}
		}

		/// <summary>
		/// Replaces whole-word occurrences of find with replace, but only after the first after
		/// keyword that is followed by whitespace, a control character or the end. The keyword
		/// search ignores case, while find is matched case-sensitively.
		/// </summary>
		private static string ReplaceAfter(string src, string after, string find, string replace)
		{
			string upsrc = src.ToUpper(CultureInfo.InvariantCulture);
			after = after.ToUpper(CultureInfo.InvariantCulture);
			int index = upsrc.IndexOf(after);
			while (index > -1)
			{
				int n = index + after.Length;
				if (n >= src.Length || src[n] <= 32)
					break;
				index = upsrc.IndexOf(after, index + 1);
			}
			string s0, s1;
			// Only a keyword found past index 0 splits the text. When the keyword is missing or
			// sits at the very start, replacement runs over the whole string.
			if (index > 0)
			{
				index += after.Length;
				s0 = src.Substring(0, index);
				s1 = src.Substring(index);
			}
			else
			{
				s0 = string.Empty;
				s1 = src;
			}

			index = 0;
			while (index < s1.Length)
			{
				// Example: "SELECT * FROM T WHERE a = p1" with find "p1" and replace "5" splits
				// after WHERE into " a = p1". "p1" is found at 5 after a space and replaced,
				// giving "SELECT * FROM T WHERE a = 5".
				index = s1.IndexOf(find, index);
				if (index < 0)
					break;
				// A letter or digit just before the match means it is part of a longer word, so
				// the search moves on by one character.
				if (index > 0 && Char.IsLetterOrDigit(s1[index - 1]))
					index++;
				else
					if (index > 0 && index + find.Length < s1.Length - 1 && Char.IsLetterOrDigit(s1[index + find.Length]))
						index++;
					else
					{
						// After a replacement the index advances by replace.Length, measured
						// from the start of the inserted text.
						s1 = s1.Substring(0, index) + replace + s1.Substring(index + find.Length);
						index += replace.Length;
					}
			}
			return s0 + s1;
		}

		private static string ParseParameters(string str, C1PrintDocument doc)
		{
			// Handles a record source that starts with a PARAMETERS clause ending in ';'. It
			// substitutes each parameter's value into the query text after WHERE and creates a
			// visible document tag per new parameter name. Without the keyword or the ';' the
			// input is returned unchanged.
			if (!str.ToUpper().StartsWith("PARAMETERS"))
				return str;
			int endindx = str.IndexOf(";");
			if (endindx < 0)
				return str;

			// Takes the text from index 11, just past the ten-letter keyword and one separator,
			// through the ';' inclusive. Example: "PARAMETERS [Top] Int 10; SELECT * FROM T WHERE
			// Qty > [Top]" gives "[Top] Int 10;".
			string paramStr = str.Substring(11, endindx - 10);
			List<ReportParameter> plist = new List<ReportParameter>();
			int index = 0;
			int endIndx = 0;
			string param = string.Empty;
			while (index < paramStr.Length)
			{
				while (paramStr[index] <= 32 && index < paramStr.Length) index++;
				// Tokens that open with #, [, ' or " run to the matching closer, both delimiters
				// included. Other tokens end at a comma, a semicolon or whitespace.
				char escapeChar = '\0';
				switch (paramStr[index])
				{
					case '#': escapeChar = '#'; break; // Date/Time
					case '[': escapeChar = ']'; break; // Name
					case '\'': escapeChar = '\''; break; // Text
					case '\"': escapeChar = '\"'; break; // Text
				}
				endIndx = index;
				string s;
				if (escapeChar != '\0')
				{
					endIndx++;
					while (paramStr[endIndx] != escapeChar && endIndx < paramStr.Length) endIndx++;
					s = paramStr.Substring(index, endIndx - index + 1);
				}
				else
				{
					while (paramStr[endIndx] != ',' && paramStr[endIndx] != ';' && paramStr[endIndx] > 32 && endIndx < paramStr.Length) endIndx++;
					s = paramStr.Substring(index, endIndx - index);
				}

				// Tokens of one parameter are joined with tabs. A comma or ';' right after a token
				// closes the parameter. In the example, "[Top]\tInt\t10" becomes name "Top", type
				// "int", value "10".
				if (param.Length > 0)
					param += '\t';
				param += s;
				if (paramStr[endIndx] == ';' || paramStr[endIndx] == ',')
				{
					plist.Add(new ReportParameter(param));
					param = string.Empty;
				}
				index = endIndx + 1;
			}

			// Steps past the ';' and the following character, then skips whitespace; in the
			// example the query starts at "SELECT". A clause with no text after it returns the
			// original string.
			endindx++;
			endindx++;
			while (endindx < str.Length && str[endindx] <= 32) endindx++;
			if (endindx >= str.Length)
				return str;

			string rsl = str.Substring(endindx);
			foreach (ReportParameter p in plist)
			{
				// Substitute query parameter value
				string paramvalue = p.Value;
				// Values are wrapped to match their type unless already wrapped: # for date and
				// time types, single quotes for string and text, parentheses for list.
				if (p.Type == "date" || p.Type == "datetime" || p.Type == "time")
					if (paramvalue.Length < 2 || paramvalue[0] != '#' || paramvalue[paramvalue.Length - 1] != '#')
						paramvalue = string.Format("#{0}#", paramvalue);
				if (p.Type == "string" || p.Type == "text")
					if (paramvalue.Length < 2 || paramvalue[0] != '\'' || paramvalue[paramvalue.Length - 1] != '\'')
						paramvalue = string.Format("'{0}'", paramvalue);
				if (p.Type == "list")
				{
					if (paramvalue.Length < 2 || paramvalue[0] != '(' || paramvalue[paramvalue.Length - 1] != ')')
						paramvalue = string.Format("({0})", paramvalue);
					// A list parameter also replaces a parenthesised name, so "(Ids)" receives the
					// full "(...)" value.
					rsl = ReplaceAfter(rsl, "WHERE", "(" + p.Name + ")", paramvalue);
				}
				// Bracketed and bare name forms are both replaced. In the example "[Top]" becomes
				// "10", giving "SELECT * FROM T WHERE Qty > 10".
				rsl = ReplaceAfter(rsl, "WHERE", "[" + p.Name + "]", paramvalue);
				rsl = ReplaceAfter(rsl, "WHERE", p.Name, paramvalue);

				// Create TAG if missing
				if (doc != null && doc.Tags.IndexByName(p.Name) == -1)
				{
					// Runs only when no tag of that name exists, so earlier tags keep their
					// values. Values are parsed with the current culture.
					CultureInfo cult = CultureInfo.CurrentCulture;
					Tag tag = new Tag(p.Name);
					tag.ShowInDialog = true;
					switch (p.Type)
					{
						case "date":
						case "datetime":
						case "time":
							tag.Type = typeof(DateTime);
							DateTime dt;
							// An unparsable date value falls back to the current time.
							if (DateTime.TryParse(p.Value, cult, DateTimeStyles.None, out dt))
								tag.Value = dt;
							else
								tag.Value = DateTime.Now;
							// The plain input parameters are replaced below with a custom format
							// built from the culture's date and time patterns.
							tag.InputParams = new TagDateTimeInputParams();
							switch (p.Type)
							{
								case "date":
									tag.InputParams = new TagDateTimeInputParams(System.Windows.Forms.DateTimePickerFormat.Custom, cult.DateTimeFormat.ShortDatePattern);
									break;

								case "datetime":
									tag.InputParams = new TagDateTimeInputParams(System.Windows.Forms.DateTimePickerFormat.Custom, cult.DateTimeFormat.ShortDatePattern + " " + cult.DateTimeFormat.LongTimePattern);
									break;

								case "time":
									tag.InputParams = new TagDateTimeInputParams(System.Windows.Forms.DateTimePickerFormat.Custom, cult.DateTimeFormat.LongTimePattern);
									break;
							}
							break;

						case "bit":
						case "byte":
						case "int":
						case "short":
						case "long":
							// Each integral type becomes an int tag, defaulting to 0 when the
							// value cannot be parsed.
							tag.Type = typeof(int);
							int intv;
							if (int.TryParse(p.Value, NumberStyles.Any, cult, out intv))
								tag.Value = intv;
							else
								tag.Value = 0;
							tag.InputParams = new TagNumericInputParams();
							break;

						case "single":
						case "ieeesingle":
							tag.Type = typeof(float);
							float floatv;
							if (float.TryParse(p.Value, NumberStyles.Any, cult, out floatv))
								tag.Value = floatv;
							else
								tag.Value = 0;
							tag.InputParams = new TagNumericInputParams();
							break;

						case "double":
						case "ieeedouble":
						case "currency":
							tag.Type = typeof(float);
							double doublev;
							if (double.TryParse(p.Value, NumberStyles.Any, cult, out doublev))
								tag.Value = doublev;
							else
								tag.Value = 0;
							tag.InputParams = new TagNumericInputParams();
							break;

						case "boolean":
						case "bool":
						case "yesno":
							tag.Type = typeof(bool);
							// Only "1" or "true" in any case gives true; "-1" and "yes" give
							// false.
							if (p.Value == "1" || p.Value.ToLower() == "true")
								tag.Value = true;
							else
								tag.Value = false;
							tag.InputParams = new TagBoolInputParams();
							break;

						case "list":
							// A list parameter's tag holds the value string as given, without the
							// added parentheses.
							tag.Type = typeof(string);
							tag.Value = p.Value;
							break;

						default:
							tag.Type = typeof(string);
							tag.Value = p.Value;
							break;
					}
					doc.Tags.Add(tag);
				}
			}
			return rsl;
		}

		private static void BuildDataSet(C1.FenleVel.DataBinding.DataSet dataSet, string connectionString, string recordSource)
		{
			// Parameters are resolved first, with the object three Owner steps above the dataset
			// passed as the document to receive tags.
			recordSource = ParseParameters(recordSource, dataSet.Owner.Owner.Owner);
			// The lower-cased copy is used only for keyword tests; the query keeps the original
			// text.
			string rsllower = recordSource.ToLower(CultureInfo.CurrentCulture);
			// Decision order: SELECT or DECLARE gives text; EXEC, EXECUTE or any '(' gives a
			// stored procedure; an .mdb connection gives "select * from" the name; otherwise the
			// schema probe decides between a table query and a stored procedure.
			if (Utils.StartWithWord(rsllower, "select") || Utils.StartWithWord(rsllower, "declare"))
			{
				dataSet.Query.CommandText = recordSource;
				dataSet.Query.CommandType = CommandTypeEnum.Text;
				return;
			}

			// A '(' anywhere in the text, including inside a name, selects the stored-procedure
			// path.
			if (Utils.StartWithWord(rsllower, "exec") || Utils.StartWithWord(rsllower, "execute") ||
				rsllower.IndexOf('(') > -1)
			{
				// if stored procedure
				dataSet.Query.CommandText = recordSource;
				dataSet.Query.CommandType = CommandTypeEnum.StoredProcedure;
				return;
			}

			string recordsource = C1.FenleVel.Utils.Bracket(recordSource); // make sure if it contains spaces it is bracketed
			if (connectionString.ToLower(CultureInfo.InvariantCulture).IndexOf(".mdb") > -1)
			{
				// if Access database
				dataSet.Query.CommandText = "select * from " + recordsource;
				dataSet.Query.CommandType = CommandTypeEnum.Text;
				return;
			}

			bool istable = false;
			// Any failure while opening the connection or reading the schema is swallowed, leaving
			// istable false and so choosing a stored procedure.
			try
			{
				using (System.Data.OleDb.OleDbConnection conn = new System.Data.OleDb.OleDbConnection(connectionString))
				{
					conn.Open();
					using (System.Data.DataTable dt = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null))
					{
						foreach (System.Data.DataRow dr in dt.Rows)
						{
							String tableName = C1.FenleVel.Utils.Bracket(dr["TABLE_NAME"].ToString());
							// Both names pass through Bracket, so the comparison is between
							// bracketed forms and ignores case.
							if (string.Compare(tableName, recordsource, true, CultureInfo.InvariantCulture) == 0)
							{
								istable = true;
								break;
							}
						}
					}
				}
			}
			catch
			{
				// Cannot get schema
			}
			if (istable)
			{
				dataSet.Query.CommandText = "select * from " + recordsource;
				dataSet.Query.CommandType = CommandTypeEnum.Text;
				return;
			}
			dataSet.Query.CommandText = recordsource;
			dataSet.Query.CommandType = CommandTypeEnum.StoredProcedure;
		}

		internal static void SetConnectionStringAndRecordSource(C1.FenleVel.DataBinding.DataSet dataSet, string connectionString, string recordSource)
		{
			// Both values must be non-empty. Otherwise the command text and connect string are
			// cleared and the provider is left as it was.
			if (recordSource != null && recordSource.Length > 0 && connectionString != null && connectionString.Length > 0)
			{
				// Text with no '=' that names an existing file, resolved against the current
				// directory, is used as an XML file source. The record source then names the table
				// read with TableDirect.
				if (connectionString.IndexOf('=') < 0 && System.IO.File.Exists(connectionString))
				{
					// XML file
					dataSet.Query.DataSource.ConnectionProperties.ConnectString = connectionString;
					dataSet.Query.DataSource.ConnectionProperties.DataProvider = DataProviderEnum.XmlFile;
					dataSet.Query.CommandText = recordSource;
					dataSet.Query.CommandType = CommandTypeEnum.TableDirect;
				}
				else
				{
					// Try update connection string if it use MSDASQL provider and DSN		
					connectionString = TalleRenImporter.Utils.TranslateConnectionString(connectionString);
					// Set dataset connection string	
					dataSet.Query.DataSource.ConnectionProperties.ConnectString = connectionString;
					dataSet.Query.DataSource.ConnectionProperties.DataProvider = DataProviderEnum.OLEDB;
					BuildDataSet(dataSet, connectionString, recordSource);
				}
			}
			else
			{
				dataSet.Query.CommandText = string.Empty;
				dataSet.Query.DataSource.ConnectionProperties.ConnectString = string.Empty;
			}
		}

		/// <summary>
		/// Convert alignment, stretching, tiling to one enumaration - PictureAlignEnum and PictureScaleEnum
		/// </summary>
		internal static void PicturePropsFromImageAlign(out C1.TalleRen.PictureAlignEnum pictureAlign, out C1.TalleRen.PictureScaleEnum pictureScale,
			Style style, int alignHorz, int alignVert, int stretchHorz, int stretchVert, int keepAspectRatio,
			int tileHorz, int tileVert)
		{
			// Reverses PicturePropsToImageAlign by reading style values back into an align/scale
			// pair. Horizontal and vertical alignment combine, so Right with Center gives
			// RightMiddle. Any unmatched combination stays LeftTop.
			pictureAlign = C1.TalleRen.PictureAlignEnum.LeftTop;
			pictureScale = C1.TalleRen.PictureScaleEnum.Clip;

			// GetPropValue results are cast directly, so the style must return values of these
			// enum types and, below, booleans.
			ImageAlignHorzEnum horzAlign = (ImageAlignHorzEnum)style.GetPropValue(alignHorz, null);
			ImageAlignVertEnum vertAlign = (ImageAlignVertEnum)style.GetPropValue(alignVert, null);

			switch (horzAlign)
			{
				case ImageAlignHorzEnum.Center:
					switch (vertAlign)
					{
						case ImageAlignVertEnum.Bottom: pictureAlign = C1.TalleRen.PictureAlignEnum.CenterBottom; break;
						case ImageAlignVertEnum.Center: pictureAlign = C1.TalleRen.PictureAlignEnum.CenterMiddle; break;
						case ImageAlignVertEnum.Top: pictureAlign = C1.TalleRen.PictureAlignEnum.CenterTop; break;
					}
					break;

				case ImageAlignHorzEnum.Left:
					switch (vertAlign)
					{
						case ImageAlignVertEnum.Bottom: pictureAlign = C1.TalleRen.PictureAlignEnum.LeftBottom; break;
						case ImageAlignVertEnum.Center: pictureAlign = C1.TalleRen.PictureAlignEnum.LeftMiddle; break;
						case ImageAlignVertEnum.Top: pictureAlign = C1.TalleRen.PictureAlignEnum.LeftTop; break;
					}
					break;

				case ImageAlignHorzEnum.Right:
					switch (vertAlign)
					{
						case ImageAlignVertEnum.Bottom: pictureAlign = C1.TalleRen.PictureAlignEnum.RightBottom; break;
						case ImageAlignVertEnum.Center: pictureAlign = C1.TalleRen.PictureAlignEnum.RightMiddle; break;
						case ImageAlignVertEnum.Top: pictureAlign = C1.TalleRen.PictureAlignEnum.RightTop; break;
					}
					break;
			}

			// Picture Scale:
			bool isStretchHorz = (bool)style.GetPropValue(stretchHorz, null);
			bool isStretchVert = (bool)style.GetPropValue(stretchVert, null);
			bool isKeepAspectRatio = (bool)style.GetPropValue(keepAspectRatio, null);
			bool isTileHorz = (bool)style.GetPropValue(tileHorz, null);
			bool isTileVert = (bool)style.GetPropValue(tileVert, null);
			// Stretching both ways gives Scale with aspect ratio kept, or Stretch without it.
			// Tiling both ways gives Tile. Any other mix, such as horizontal stretch alone, gives
			// Clip.
			if (isStretchVert && isStretchHorz)
			{
				if (isKeepAspectRatio)
					pictureScale = C1.TalleRen.PictureScaleEnum.Scale;
				else
					pictureScale = C1.TalleRen.PictureScaleEnum.Stretch;
			}
			else
				if (isTileHorz && isTileVert)
				pictureScale = C1.TalleRen.PictureScaleEnum.Tile;
			else
				pictureScale = C1.TalleRen.PictureScaleEnum.Clip;
		}

		/// <summary>
		/// Document must be assigned first. XmlResolver is null, so external resources are not
		/// fetched. PreserveWhitespace keeps text exactly as written for GetString. Load errors
		/// propagate before the try, and the finally block clears per-import state even when
		/// conversion throws.
		/// </summary>
		public void Import(string fileName, string reportName)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(fileName);
			try
			{
				Import(doc, reportName);
			}
			finally
			{
				_reportsData = null;
				_reports = null;
			}
		}

		/// <summary>
		/// Converts page break enum to layout changes before and after
		/// </summary>
		internal static void ForcePageBreakToLayoutChange(C1.TalleRen.ForcePageBreakEnum pageBreak, out LayoutChangeBase before, out LayoutChangeBase after)
		{
			// Maps each break value to before and after layout changes. Before and After values
			// give new columns, Page values give new pages, and None or any unlisted value gives
			// null for both.
			before = null;
			after = null;
			switch (pageBreak)
			{
				case C1.TalleRen.ForcePageBreakEnum.After:
					after = new LayoutChangeNewColumn();
					break;

				case C1.TalleRen.ForcePageBreakEnum.Before:
					before = new LayoutChangeNewColumn();
					break;

				case C1.TalleRen.ForcePageBreakEnum.BeforeAndAfter:
					before = new LayoutChangeNewColumn();
					after = new LayoutChangeNewColumn();
					break;

				case C1.TalleRen.ForcePageBreakEnum.PageAfter:
					after = new LayoutChangeNewPage();
					break;

				case C1.TalleRen.ForcePageBreakEnum.PageBefore:
					before = new LayoutChangeNewPage();
					break;
			}
		}

		/// <summary>
		/// Converts layout changes before and after to page break enum
		/// </summary>
		internal static C1.TalleRen.ForcePageBreakEnum LayoutChangeToForcePageBreak(LayoutChangeBase before, LayoutChangeBase after)
		{
			// Inverse of ForcePageBreakToLayoutChange. Two non-null changes always give
			// BeforeAndAfter whatever their types. A single change gives a Page value only when it
			// is a LayoutChangeNewPage.
			if (before == null)
			{
				if (after == null)
					return C1.TalleRen.ForcePageBreakEnum.None;
				else
				{
					if (after is LayoutChangeNewPage)
						return C1.TalleRen.ForcePageBreakEnum.PageAfter;
					else
						return C1.TalleRen.ForcePageBreakEnum.After;
				}
			}
			else
			{
				if (after == null)
				{
					if (before is LayoutChangeNewPage)
						return C1.TalleRen.ForcePageBreakEnum.PageBefore;
					else
						return C1.TalleRen.ForcePageBreakEnum.Before;
				}
				else
				{
					return C1.TalleRen.ForcePageBreakEnum.BeforeAndAfter;
				}
			}
		}

		/// <summary>
		/// Converts section KeepTogether to split behavior
		/// </summary>
		internal static SplitBehaviorEnum SectionKeepTogetherToSplitBehavior(bool keepTogether)
		{
			// false maps to SplitIfNeeded and true to SplitNewPage;
			// SectionSplitBehaviorToKeepTogether reverses it.
			if (!keepTogether)
				return SplitBehaviorEnum.SplitIfNeeded;
			return SplitBehaviorEnum.SplitNewPage;
		}

		/// <summary>
		/// Converts split behavior to section KeepTogether
		/// </summary>
		internal static bool SectionSplitBehaviorToKeepTogether(SplitBehaviorEnum splitBehavior)
		{
			// Only SplitNewPage reads back as kept together.
			return splitBehavior == SplitBehaviorEnum.SplitNewPage;
		}

		/// <summary>
		/// Converts bool->SplitBehaviorEnum
		/// </summary>
		internal static void SetRenderFieldKeepTogether(RenderField renderField, bool keepTogether)
		{
			// A field holding a subreport is set to SplitIfNeeded whatever keepTogether says.
			if (renderField.SubReport != null)
				renderField.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
			else
				renderField.SplitVertBehavior = keepTogether ? SplitBehaviorEnum.SplitNewPage : SplitBehaviorEnum.SplitIfNeeded;
		}

		/// <summary>
		/// Converts SplitBehaviorEnum->Keep
		/// </summary>
		internal static bool GetRenderFieldKeepTogether(RenderField renderField)
		{
			// For a field with a subreport this returns true regardless of its SplitVertBehavior.
			if (renderField.SubReport != null)
				return true;
			else
				return renderField.SplitVertBehavior == SplitBehaviorEnum.SplitNewPage;
		}

		/// <summary>
		/// Converts bool->VisibilityEnum
		/// </summary>
		internal static VisibilityEnum VisibleToVisibility(bool visible)
		{
			// Not visible maps to Collapse, not Hidden.
			if (!visible)
				return VisibilityEnum.Collapse;
			else
				return VisibilityEnum.Visible;
		}

		/// <summary>
		/// Converts VisibilityEnum->bool
		/// </summary>
		internal static bool VisibilityToVisible(VisibilityEnum visibility)
		{
			// Both Hidden and Collapse read back as not visible.
			return visibility == VisibilityEnum.Visible;
		}

		/// <summary>
		/// Converts RenderField.TextAngle to TextDirection
		/// </summary>
		internal static C1.TalleRen.TextDirectionEnum TextDirectionFromTextAngle(RenderField renderField)
		{
			// The Down result comes when AngleFC.EQ passes for 90, and Up when it passes for 270.
			// Any other angle is Normal.
			double angle = renderField.Style.TextAngle;
			if (C1TextBase.AngleFC.EQ(angle, 90))
				return C1.TalleRen.TextDirectionEnum.Down;
			else
				if (C1TextBase.AngleFC.EQ(angle, 270))
				return C1.TalleRen.TextDirectionEnum.Up;

			return C1.TalleRen.TextDirectionEnum.Normal;
		}

		/// <summary>
		/// Converts from TalleRen TextDirection to RenderField.TextAngle
		/// </summary>
		internal static void TextDirectionToTextAngle(
			Style style,
			C1.TalleRen.TextDirectionEnum textDirection)
		{
			// Normal and any unlisted value delete the angle property, so the style falls back to
			// its inherited angle.
			switch (textDirection)
			{
				case C1.TalleRen.TextDirectionEnum.Down:
					style.TextAngle = 90;
					break;

				case C1.TalleRen.TextDirectionEnum.Up:
					style.TextAngle = 270;
					break;

				default:
					style.DeletePropValue(Style.c_propTextAngle);
					break;
			}
		}

		/// <summary>
		/// Set RenderField padding
		/// </summary>
		internal static void MarginToRenderField(RenderField renderField, int propKey, double value)
		{
			// The value goes in as a raw double, not a unit. The property is deleted when the
			// document's FC.EQ check against 0 passes, which requires renderField.Document to be
			// set.
			if (renderField.Document.FC.EQ(value, 0))
				renderField.Style.DeletePropValue(propKey);
			else
				renderField.Style.SetPropValue(propKey, value);
		}

		/// <summary>
		/// Returns PictureScaleEnum, PictureAlignEnum
		/// </summary>
		internal static void GetPictureProps(RenderObject ro, out C1.TalleRen.PictureAlignEnum pa, out C1.TalleRen.PictureScaleEnum ps)
		{
			// Reads align and scale from the object's style, then overrides the scale with Hide
			// when the object is a RenderField with HidePicture set.
			PicturePropsFromImageAlign(out pa, out ps, ro.Style,
				 Style.c_propImageAlignAlignHorz, Style.c_propImageAlignAlignVert,
				Style.c_propImageAlignStretchHorz, Style.c_propImageAlignStretchVert,
				Style.c_propImageAlignKeepAspectRatio,
				Style.c_propImageAlignTileHorz, Style.c_propImageAlignTileVert
			);
			RenderField rf = ro as RenderField;
			if (rf != null)
				if (rf.HidePicture)
					ps = C1.TalleRen.PictureScaleEnum.Hide;
		}

		#endregion

		#region Public

		/// <summary>
		/// Target of Import, which clears it and fills it. It must be set before Import is called.
		/// </summary>
		public C1PrintDocument Document
		{
			get { return _document; }
			set { _document = value; }
		}

		/// <summary>
		/// Messages from missing reports, groups or images. It is null until the first warning and
		/// is not cleared between imports.
		/// </summary>
		public StringCollection Warnings
		{
			get { return _warnings; }
		}

		#endregion
	}
}
