using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1DataGrid
{
	/// <summary>
	/// The data grid control: its data, columns, splits, theme and text layout, on top of the frame
	/// properties of <see cref="C1GridFrame"/>.
	/// </summary>
	public class C1DataGrid : C1GridFrame
	{
		/// <summary>
		/// Identifies the AllowEdit dependency property: whether the user can edit the values in the cells.
		/// </summary>
		public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowGroupBy dependency property: whether the user can group the items by columns.
		/// </summary>
		public static readonly DependencyProperty AllowGroupByProperty = DependencyProperty.Register("AllowGroupBy", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowHorizontalSplit dependency property: whether the user can split the grid horizontally.
		/// </summary>
		public static readonly DependencyProperty AllowHorizontalSplitProperty = DependencyProperty.Register("AllowHorizontalSplit", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowHorizontalSplitSizing dependency property: whether the user can resize the horizontal
		/// splits.
		/// </summary>
		public static readonly DependencyProperty AllowHorizontalSplitSizingProperty = DependencyProperty.Register("AllowHorizontalSplitSizing", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowVerticalSplit dependency property: whether the user can split the grid vertically.
		/// </summary>
		public static readonly DependencyProperty AllowVerticalSplitProperty = DependencyProperty.Register("AllowVerticalSplit", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowVerticalSplitSizing dependency property: whether the user can resize the vertical
		/// splits.
		/// </summary>
		public static readonly DependencyProperty AllowVerticalSplitSizingProperty = DependencyProperty.Register("AllowVerticalSplitSizing", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AutoGenerateColumns dependency property: whether columns are made for the items' properties
		/// from the data source.
		/// </summary>
		public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AvailableThemes dependency property: the themes the grid offers for its Theme.
		/// </summary>
		public static readonly DependencyProperty AvailableThemesProperty = DependencyProperty.Register("AvailableThemes", typeof(IList), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the Columns dependency property: the grid's columns.
		/// </summary>
		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(ObservableCollection<Column>), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the CommitItemCellValue dependency property: when an edited value is written to the item (at the
		/// end of the edit or at once).
		/// </summary>
		public static readonly DependencyProperty CommitItemCellValueProperty = DependencyProperty.Register("CommitItemCellValue", typeof(CommitValueMode), typeof(C1DataGrid),
			new PropertyMetadata(CommitValueMode.OnEndEdit));

		/// <summary>
		/// Identifies the ConvertNullToDBNull dependency property: whether a null value entered in a cell is stored as
		/// DBNull.
		/// </summary>
		public static readonly DependencyProperty ConvertNullToDBNullProperty = DependencyProperty.Register("ConvertNullToDBNull", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the DefaultTypeBasedCellContentTemplates dependency property: the default cell content templates,
		/// chosen by the type of a column's values.
		/// </summary>
		public static readonly DependencyProperty DefaultTypeBasedCellContentTemplatesProperty = DependencyProperty.Register("DefaultTypeBasedCellContentTemplates", typeof(ResourceDictionary), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellTextAlignment dependency property: the alignment of the text in the header cells.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTextAlignmentProperty = DependencyProperty.Register("HeaderCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the HeaderCellTextWrapping dependency property: how the text in the header cells wraps.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTextWrappingProperty = DependencyProperty.Register("HeaderCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the HorizontalScrollbarPlacement dependency property: where the horizontal scroll bar stands
		/// (nowhere, at the top or at the bottom).
		/// </summary>
		public static readonly DependencyProperty HorizontalScrollbarPlacementProperty = DependencyProperty.Register("HorizontalScrollbarPlacement", typeof(HorizontalScrollbarPlacement), typeof(C1DataGrid),
			new PropertyMetadata(HorizontalScrollbarPlacement.Bottom));

		/// <summary>
		/// Identifies the HorizontalSplitResizerStyle dependency property: the style of the bar that resizes the
		/// horizontal splits.
		/// </summary>
		public static readonly DependencyProperty HorizontalSplitResizerStyleProperty = DependencyProperty.Register("HorizontalSplitResizerStyle", typeof(Style), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the IncludeListsInOrdinaryColumns dependency property: whether an item's child lists are shown in
		/// ordinary columns as well.
		/// </summary>
		public static readonly DependencyProperty IncludeListsInOrdinaryColumnsProperty = DependencyProperty.Register("IncludeListsInOrdinaryColumns", typeof(bool), typeof(C1DataGrid),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the ItemCellTextAlignment dependency property: the alignment of the text in the item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellTextAlignmentProperty = DependencyProperty.Register("ItemCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the ItemCellTextWrapping dependency property: how the text in the item cells wraps.
		/// </summary>
		public static readonly DependencyProperty ItemCellTextWrappingProperty = DependencyProperty.Register("ItemCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the ItemsSource dependency property: the items the grid shows.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the Splits dependency property: the splits of the grid, the panes it is divided into.
		/// </summary>
		public static readonly DependencyProperty SplitsProperty = DependencyProperty.Register("Splits", typeof(IList), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the Theme dependency property: the resource dictionary of the grid's theme.
		/// </summary>
		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellDisplayFormat dependency property: the format string of the totals.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellDisplayFormatProperty = DependencyProperty.Register("TotalResultCellDisplayFormat", typeof(string), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellTextAlignment dependency property: the alignment of the text in the cells that
		/// show totals.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTextAlignmentProperty = DependencyProperty.Register("TotalResultCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the TotalResultCellTextWrapping dependency property: how the text in the cells that show totals
		/// wraps.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTextWrappingProperty = DependencyProperty.Register("TotalResultCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the TypeBasedCellContentTemplates dependency property: the cell content templates chosen by the
		/// type of a column's values, in place of the defaults.
		/// </summary>
		public static readonly DependencyProperty TypeBasedCellContentTemplatesProperty = DependencyProperty.Register("TypeBasedCellContentTemplates", typeof(ResourceDictionary), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the VerticalScrollbarPlacement dependency property: where the vertical scroll bar stands
		/// (nowhere, on the left or on the right).
		/// </summary>
		public static readonly DependencyProperty VerticalScrollbarPlacementProperty = DependencyProperty.Register("VerticalScrollbarPlacement", typeof(VerticalScrollbarPlacement), typeof(C1DataGrid),
			new PropertyMetadata(VerticalScrollbarPlacement.Right));

		/// <summary>
		/// Identifies the VerticalSplitResizerStyle dependency property: the style of the bar that resizes the vertical
		/// splits.
		/// </summary>
		public static readonly DependencyProperty VerticalSplitResizerStyleProperty = DependencyProperty.Register("VerticalSplitResizerStyle", typeof(Style), typeof(C1DataGrid),
			new PropertyMetadata(null));

		/// <summary>
		/// Creates a grid; its licence is checked when it is created and, unlicensed, the nag is
		/// recorded once it is loaded.
		/// </summary>
		public C1DataGrid()
		{
			ViewBootstrapper.CreateLoadedView(typeof(C1DataGrid), this);
		}
	}
}
