using System;
using System.Drawing;

namespace C1.TalleRen
{
	/// <summary>
	/// Abstract base class for report export filters.
	/// </summary>
	/// <remarks>
	/// To create a new report exporter, derive a new class from the ExportFilter
	/// class and implement the required methods.
	/// </remarks>
	public abstract class ExportFilter : IDisposable
	{
		/// <summary>
		/// True when this object has been disposed.
		/// </summary>
		internal bool _disposed = false;

		/// <summary>
		/// Initializes an instance of an ExportFilter.
		/// </summary>
		public ExportFilter()
		{
		}

		/// <summary>
		/// Releases any resources used by the export filter.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Begins export of a report.
		/// </summary>
		/// <param name="report">The <see cref="TalleRen"/> being exported.</param>
		public virtual void StartReport(TalleRen report)
		{
		}

		/// <summary>
		/// Starts export of a report section (header, footer, border, etc.).
		/// </summary>
		/// <remarks>
		/// Each report section will call the StartSection method at the beginning
		/// of its run.
		/// </remarks>
		/// <param name="section">The <see cref="Section"/> that is being exported.</param>
		/// <param name="x">The X position of the section boundary.</param>
		/// <param name="y">The Y position of the section boundary.</param>
		public virtual void StartSection(Section section, double x, double y)
		{
		}

		/// <summary>
		/// Called once for each visible field in a record.
		/// </summary>
		/// <param name="field">The <see cref="Field"/> being exported.</param>
		/// <param name="rc">The area of the field being exported.</param>
		/// <param name="text">A string that contains the computed field text.</param>
		/// <param name="img">An <see cref="Image"/> containing the rendered field.</param>
		public virtual void RenderField(Field field, Rectangle rc, string text, Image img)
		{
		}

		/// <summary>
		/// Ends fields in a report section (header, footer, border, etc.).
		/// </summary>
		/// <remarks>
		/// Each report section will call <see cref="StartSection"/> at the beginning
		/// of its run and the corresponding <see cref="EndSection"/> at the end of its run.
		/// </remarks>
		/// <param name="section">The <see cref="Section"/> that has just been exported.</param>
		public virtual void EndSection(Section section)
		{
		}

		/// <summary>
		/// Ends export of a report.
		/// </summary>
		public virtual void EndReport()
		{
		}

		/// <summary>
		/// Ends the current page and starts a new page.
		/// </summary>
		public virtual void NewPage()
		{
		}

		/// <summary>
		/// Issues commands to start overlays on exports that support them.
		/// </summary>
		public virtual void StartOverlays()
		{
		}

		/// <summary>
		/// Adds an outline entry to exports that support it.
		/// </summary>
		/// <param name="heading">The heading with which to label the node.</param>
		/// <param name="level">The TOC level on which to put the node.</param>
		/// <param name="x">Used to calculate the hyperlink location.</param>
		/// <param name="y">Used to calculate the hyperlink location.</param>
		public virtual void AddOutlineEntry(string heading, int level, double x, double y)
		{
		}

		/// <summary>
		/// Gets a value indicating whether page skips will be used for the renderer.
		/// </summary>
		/// <remarks>
		/// Only override if renderer does not support page splits.
		/// Returns true if the renderer can handle NewPage events.
		/// Returns false if the renderer will render the report
		/// as a continuous non-paged report. 
		/// </remarks>
		public virtual bool IsPaged()
		{
			// When false, the export renders the report as one continuous page and does not rely
			// on NewPage calls.
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether the filter supports images.
		/// </summary>
		/// <remarks>
		/// Only override if renderer does not support images. Returns true
		/// if the export filter can handle images or false if the report
		/// should not contain images.
		/// </remarks>
		public virtual bool UsesImages()
		{
			// When false, the report is exported without images.
			return true;
		}

		/// <summary>
		/// A convenience overload for text-only fields; it passes a null image to the virtual
		/// method.
		/// </summary>
		internal void RenderField(Field field, Rectangle rc, string text)
		{
			RenderField(field, rc, text, null);
		}
	}
}
