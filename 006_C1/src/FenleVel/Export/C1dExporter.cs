/*
 * Declares the .c1d XML document format to the export framework and supplies the exporter that
 * writes it. The provider accepts only print documents and their types, can write to a stream,
 * supports every document info field and does not preview output by default. Each exporter it
 * creates is a C1dExporter, which fixes the format its base writes to .c1d and gives its options
 * dialog its own caption.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Describes the export of a <see cref="C1PrintDocument"/> to the XML document format (.c1d).
	/// </summary>
	public class C1dExportProvider : ExportProvider
	{
		#region Overridden methods

		public override bool CanExportObject(object obj)
		{
			return Utils.IsC1PrintDocument(obj);
		}

		public override bool CanExportType(Type documentType)
		{
			return Utils.IsC1PrintDocumentType(documentType);
		}

		/// <summary>
		/// Each call returns a fresh exporter, so no export state is shared between runs.
		/// </summary>
		public override Exporter NewExporter()
		{
			return new C1dExporter();
		}

		public override int PreferredOrdinal
		{
			// Listed right after the packed .c1dx format.
			get { return 1; }
		}

		public override string FormatName
		{
			get { return Strings.Export.C1dFormatName; }
		}

		public override string DefaultExtension
		{
			get { return "c1d"; }
		}

		public override bool CanExportToStream
		{
			get { return true; }
		}

		public override Type DefaultOptionsFormClass
		{
			get { return typeof(C1dOptionsForm); }
		}

		public override DocumentInfoFields SupportedDocumentInfoFields
		{
			get { return DocumentInfoFields.All; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool PreviewOutputFileByDefault
		{
			get { return false; }
		}

		protected internal override bool ShouldEnsureGeneratedDocument
		{
			get { return false; }
		}
		#endregion
	} // class C1dExportProvider

	/// <summary>
	/// Saves a <see cref="C1PrintDocument"/> in the XML document format (.c1d).
	/// </summary>
	public class C1dExporter : C1dExporterBase
	{
		#region Overridden Methods
		protected override void CopyPropertiesToOptionsForm(ExportOptionsFormBase f)
		{
			base.CopyPropertiesToOptionsForm(f);

			// The cast throws if the form passed in is not a C1dOptionsForm; the caption is set
			// after the base has copied its properties.
			C1dOptionsForm c1f = (C1dOptionsForm)f;
			c1f.Text = Strings.C1dExporter.FormCaption;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The base exporter reads this to choose the document format it writes.
		/// </summary>
		public override C1DocumentFormatEnum C1DocumentFormat
		{
			get { return C1DocumentFormatEnum.C1d; }
		}

		public override ExportProvider ExportProvider
		{
			get { return ExportProviders.C1dExportProvider; }
		}
		#endregion
	} // class C1dExporter
}
