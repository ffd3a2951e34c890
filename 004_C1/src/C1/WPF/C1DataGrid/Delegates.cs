/*
 * Three event handler delegates, each taking a sender and typed arguments for selection changes,
 * calculated totals and value changes.
 */
namespace C1.WPF.C1DataGrid
{
	public delegate void SelectedGridItemChangedEventHandler(object sender, SelectedGridItemChangedEventArgs e);

	public delegate void TotalsCalculatedEventHandler(object sender, TotalsCalculatedEventArgs e);

	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
}
