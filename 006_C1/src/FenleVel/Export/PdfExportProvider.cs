/*
 * Describes the PDF format to the export framework. It creates a new PdfExporter on each
 * NewExporter call and reports the "pdf" extension, a localized format name and an ordinal of 10.
 * It also reports stream output, an options form, and the document info fields that PDF export
 * carries, while the accepted objects and ranges come from PagesExportProvider.
 */
using System;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Provides export to pdf files (.pdf)
	/// </summary>
	public class PdfExportProvider : PagesExportProvider
	{
		#region Overrides
		/// <exclude/>
		public override Exporter NewExporter()
		{
			return new PdfExporter();
		}
		/// <exclude/>
		public override int PreferredOrdinal
		{
			get { return 10; }
		}
		/// <exclude/>
		public override string FormatName
		{
			get { return Strings.Export.PdfFormatName; }
		}
		/// <exclude/>
		public override string DefaultExtension
		{
			get { return "pdf"; }
		}
		/// <exclude/>
		public override bool CanExportToStream
		{
			get { return true; }
		}
		/// <exclude/>
		public override bool CanShowOptions
		{
			get { return true; }
		}
		/// <exclude/>
		public override Type DefaultOptionsFormClass
		{
			get { return typeof(PdfOptionsForm); }
		}
		/// <exclude/>
		public override DocumentInfoFields SupportedDocumentInfoFields
		{
			get
			{
				// The flags are combined with bitwise OR, so any info field outside these six is
				// left out of the returned set.
				return DocumentInfoFields.Title | DocumentInfoFields.Author |
					DocumentInfoFields.Subject | DocumentInfoFields.Creator |
					DocumentInfoFields.Keywords | DocumentInfoFields.Producer;
			}
		}
		#endregion
	}
}
