using System.ComponentModel;

namespace C1.FenleVel.Export
{
	/// <summary>
	/// Base class for all classes implementing the exporting of C1PrintDocument pages.
	/// </summary>
	public abstract class PagesExporter : Exporter
	{
		#region Constructor

		public PagesExporter()
		{
		}
		#endregion

		#region Internal

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InternalExport()
		{
			// Page exporters export page by page; EnumeratePages drives the whole export.
			EnumeratePages();
		}
		#endregion
	}
}
