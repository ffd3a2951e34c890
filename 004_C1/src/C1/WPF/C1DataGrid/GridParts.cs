/*
 * Declares the grid's inner elements and helper panels as empty subclasses of WPF base types. Each
 * one fixes only its base, so all behaviour comes from that base, and none adds state, members or
 * a required order of calls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF.C1DataGrid
{
	// The grid's inner elements and helper panels that its design-time metadata hides from the
	// toolbox or describes (C1.WPF.C1DataGrid.Design.MetadataBase names them by type only).

	public class BindingTargetsBridge : DependencyObject { }

	public class TemplatedElementBase : Control { }

	/// <summary>
	/// Being abstract, this base is created only through a subclass, such as
	/// TotalResultCellsAutoLayoutPresenter.
	/// </summary>
	public abstract class CellsAutoLayoutPresenterBase : Control { }

	public class ColumnPresenter : Control { }

	public class ColumnResizer : Thumb { }

	public class GridItemsPanelPresenter : Control { }

	public class GridItemsPresenter : ItemsControl { }

	public class ScrollSynchronizer : DependencyObject { }

	public class SplitCellPresenter : Control { }

	public class SplitsPresenter : Control { }

	public class C1VirtualizingStackPanel : VirtualizingStackPanel { }

	public class PropertyBridge : FrameworkElement { }

	/// <summary>
	/// Deriving from the non-generic PropertyBridge lets any closed form be used wherever a
	/// PropertyBridge is expected.
	/// </summary>
	public class PropertyBridge<T> : PropertyBridge { }

	public class C1AdornedElementPlaceholder : FrameworkElement { }

	public class TotalResultCellsAutoLayoutPresenter : CellsAutoLayoutPresenterBase { }

	public class ValueChangeNotifier : DependencyObject { }

	public class AutoDistributionGrid : Grid { }

	public class C1CarouselPanel : Panel { }

	public class MethodCaller : DependencyObject { }

	public class StairsPanel : Panel { }
}
