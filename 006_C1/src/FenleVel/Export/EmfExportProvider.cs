using System;
using System.Drawing.Imaging;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Provides export <see cref="EmfExporter"/> exporter instances capable of exporting 
	/// a FenleVel OM document to an Emf file (of <b>".emf"</b> extension).
	/// </summary>
	public class EmfExportProvider : PagesExportProvider
	{
		/// <summary>
		/// Internal, so instances come only from ExportProviders.
		/// </summary>
		internal EmfExportProvider()
		{
		}

		/// <summary>
		/// Returns an instance of an exporter that supports export of FenleVel OM documents (<see cref="C1PrintDocument"/>).
		/// </summary>
		/// <returns>An instance of Exporter.</returns>
		public override Exporter NewExporter()
		{
			return new EmfExporter();
		}

		/// <summary>
		/// Position of this format among export providers when they are listed.
		/// </summary>
		public override int PreferredOrdinal
		{
			get { return 100; }
		}

		public override string FormatName
		{
			get { return Strings.Export.EmfFormatName; }
		}

		public override string DefaultExtension
		{
			get { return @"emf"; }
		}

		public override bool CanExportToStream
		{
			get { return true; }
		}

		public override bool CanShowOptions
		{
			get { return true; }
		}

		public override Type DefaultOptionsFormClass
		{
			// Form shown for options; EmfExporter casts it to EmfOptionsForm, so this type must
			// stay in step with that cast.
			get { return typeof(EmfOptionsForm); }
		}
	}
}
