using System;

using C1.FenleVel;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Class <B>HtmlExportProvider</B> provides export to HTML files of
	/// <see cref="C1.FenleVel.C1PrintDocument"/> type.
	/// </summary>
	public class HtmlExportProvider : ComplexExportProvider
	{
		/// <summary>
		/// Null is rejected before the type check, so a null document is never reported as
		/// exportable.
		/// </summary>
		public override bool CanExportObject(object obj)
		{
			if(obj == null)
				return false;
			
			if(Utils.IsC1PrintDocument(obj))
				return true;
			
			return false;
		}

		public override bool CanExportType(Type documentType)
		{
			return Utils.IsC1PrintDocumentType(documentType);
		}

		public override Exporter NewExporter()
		{
			return new HtmlExporter();
		}

		/// <summary>
		/// Checks if the given OutputRangeTypeEnum value is supported
		/// for export (use 'range option' for related 'OutputRange' 
		/// property of Exporter class).
		/// </summary>
		/// <param name="range">OutputRangeTypeEnum value to check.</param>
		/// <returns>True if export provider can export whole port selected
		/// by the given OutputRangeTypeEnum value.</returns>
		public override bool CanExportRange(OutputRangeTypeEnum range)
		{
			return true;
		}

		public override int PreferredOrdinal
		{
			get
			{
				// Relative position of this format among export providers.
				return 40;
			}
		}

		public override string FormatName
		{
			get
			{
				return Strings.Export.HtmlFormatName;
			}
		}

		public override string DefaultExtension
		{
			get
			{
				// The extension has no leading dot.
				return "htm";
			}
		}

		/// <summary>
		/// HTML output can only be written to files, not to a stream.
		/// </summary>
		public override bool CanExportToStream
		{
			get
			{
				return false;
			}
		}

		public override bool CanShowOptions
		{
			get
			{
				return true;
			}
		}

		public override Type DefaultOptionsFormClass
		{
			get
			{
				return typeof(HtmlOptionsForm);
			}
		}

		/// <summary>
		/// Requires the document to be generated before export.
		/// </summary>
		protected internal override bool ShouldEnsureGeneratedDocument
		{
			get
			{
				return true;
			}
		}

    }
}
