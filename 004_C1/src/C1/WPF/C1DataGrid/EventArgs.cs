using System;
using System.ComponentModel;

namespace C1.WPF.C1DataGrid
{
	// The arguments of the grid's events (GridDefinitions.cs, Delegates.cs). The events ending in
	// -ing can be cancelled by their handlers; the others report what happened.

	public class CellValueChangingEventArgs : CancelEventArgs { }

	public class NewRowEventArgs : EventArgs { }

	public class RowAddedEventArgs : EventArgs { }

	public class RowAddingEventArgs : CancelEventArgs { }

	public class RowDeletedEventArgs : EventArgs { }

	public class RowDeletingEventArgs : CancelEventArgs { }

	public class RowEditingFinishedEventArgs : EventArgs { }

	public class RowEditingFinishingEventArgs : CancelEventArgs { }

	public class RowEditingStartedEventArgs : EventArgs { }

	public class RowEditingStartingEventArgs : CancelEventArgs { }

	public class SelectedGridItemChangedEventArgs : EventArgs { }

	public class TotalsCalculatedEventArgs : EventArgs { }

	public class ValueChangedEventArgs : EventArgs { }
}

// Namespaces of the grid's decorator and filter elements, which NameTables imports.
namespace C1.WPF.C1DataGrid.Decorators { }

namespace C1.WPF.C1DataGrid.Filters { }
