/*
 * Event handler delegates for print page adjustment, event collection changes, input values, long
 * operations and pages, and a struct that carries metafile details. Most of the handlers get their
 * sender already typed as C1PrintDocument, C1PrintManager or EventCollection;
 * LongOperationEventHandler takes a plain object.
 */
using System.ComponentModel;
using System.Drawing;

namespace C1.FenleVel
{
	/// <summary>
	/// Handles the AdjustPrintPage event of C1PrintManager.
	/// </summary>
	public delegate void AdjustPrintPageEventHandler(C1PrintManager sender, AdjustPrintPageEventArgs e);

	/// <summary>
	/// Handles the Changing and Changed events of EventCollection.
	/// </summary>
	public delegate void EventCollectionChangeEventHandler(EventCollection sender, EventCollectionChangeEventArgs e);

	public delegate void InputValueChangedEventHandler(C1PrintDocument sender, InputValueChangedEventArgs e);

	public delegate void LongOperationEventHandler(object sender, LongOperationEventArgs e);

	public delegate void PageConfigureEventHandler(C1PrintDocument sender, PageConfigureEventArgs e);

	public delegate void PageEventHandler(C1PrintDocument sender, PageEventArgs e);

	/// <summary>
	/// A mutable struct with public fields: it is copied on assignment, so setting a field on a
	/// copy leaves the original unchanged.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public struct MetafileInfo
	{
		public bool IsPrinter;
		public C1MetafileCreator Creator;
		public PointF MetafileDpi;
		public PointF ReferenceGraphicsDpi;
		public SizeF MetafileSizePoints;
		public SizeF ReferenceGraphicsSizePoints;
	}
}
