using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1DataGrid
{
	/// <summary>
	/// The frame of a grid and of its child grids: the flags, templates, visibility and sizes of its
	/// parts, as dependency properties.
	/// </summary>
	public class C1GridFrame : Control
	{
		/// <summary>
		/// Identifies the AllowColumnMove dependency property: whether the user can move columns by dragging their
		/// headers.
		/// </summary>
		public static readonly DependencyProperty AllowColumnMoveProperty = DependencyProperty.Register("AllowColumnMove", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowDelete dependency property: whether the user can delete items.
		/// </summary>
		public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register("AllowDelete", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowHierarchicalData dependency property: whether an item's child lists are shown as child
		/// grids.
		/// </summary>
		public static readonly DependencyProperty AllowHierarchicalDataProperty = DependencyProperty.Register("AllowHierarchicalData", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowHorizontalColumnSizing dependency property: whether the user can change the width of the
		/// columns.
		/// </summary>
		public static readonly DependencyProperty AllowHorizontalColumnSizingProperty = DependencyProperty.Register("AllowHorizontalColumnSizing", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowSort dependency property: whether the user can sort the items by clicking a column's
		/// header.
		/// </summary>
		public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AllowVerticalColumnSizing dependency property: whether the user can change the height of the
		/// header and item cells.
		/// </summary>
		public static readonly DependencyProperty AllowVerticalColumnSizingProperty = DependencyProperty.Register("AllowVerticalColumnSizing", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the AscendingSortIndicatorTemplate dependency property: the template of the mark in the header of
		/// a column sorted in ascending order.
		/// </summary>
		public static readonly DependencyProperty AscendingSortIndicatorTemplateProperty = DependencyProperty.Register("AscendingSortIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the CellsAutoLayoutPanelTemplate dependency property: the panel that lays out the cells of an
		/// item row.
		/// </summary>
		public static readonly DependencyProperty CellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("CellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ChildGridStyle dependency property: the style of the child grids that show an item's child
		/// lists.
		/// </summary>
		public static readonly DependencyProperty ChildGridStyleProperty = DependencyProperty.Register("ChildGridStyle", typeof(Style), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ColumnFilterCellTemplate dependency property: the template of a column's cell in the filter
		/// bar.
		/// </summary>
		public static readonly DependencyProperty ColumnFilterCellTemplateProperty = DependencyProperty.Register("ColumnFilterCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the CurrentItemIndicatorTemplate dependency property: the template of the mark in the row header
		/// of the current item.
		/// </summary>
		public static readonly DependencyProperty CurrentItemIndicatorTemplateProperty = DependencyProperty.Register("CurrentItemIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the DescendingSortIndicatorTemplate dependency property: the template of the mark in the header
		/// of a column sorted in descending order.
		/// </summary>
		public static readonly DependencyProperty DescendingSortIndicatorTemplateProperty = DependencyProperty.Register("DescendingSortIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FilterBarContentTemplate dependency property: the template of the filter bar's content.
		/// </summary>
		public static readonly DependencyProperty FilterBarContentTemplateProperty = DependencyProperty.Register("FilterBarContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FilterBarIndicatorTemplate dependency property: the template of the filter bar's row header.
		/// </summary>
		public static readonly DependencyProperty FilterBarIndicatorTemplateProperty = DependencyProperty.Register("FilterBarIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FilterBarTemplate dependency property: the template of the filter bar, the row where the
		/// columns' filter values are entered.
		/// </summary>
		public static readonly DependencyProperty FilterBarTemplateProperty = DependencyProperty.Register("FilterBarTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FilterBarVisibility dependency property: whether the filter bar is shown.
		/// </summary>
		public static readonly DependencyProperty FilterBarVisibilityProperty = DependencyProperty.Register("FilterBarVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the FixedNewItemCellTemplate dependency property: the template of a column's cell in the fixed
		/// new item row.
		/// </summary>
		public static readonly DependencyProperty FixedNewItemCellTemplateProperty = DependencyProperty.Register("FixedNewItemCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FixedNewItemTemplate dependency property: the template of the fixed new item row, where a new
		/// item is entered.
		/// </summary>
		public static readonly DependencyProperty FixedNewItemTemplateProperty = DependencyProperty.Register("FixedNewItemTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCaption dependency property: the text shown in the group-by area.
		/// </summary>
		public static readonly DependencyProperty GroupByCaptionProperty = DependencyProperty.Register("GroupByCaption", typeof(string), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCellContentTemplate dependency property: the template of the content of a column's
		/// cell in the group-by area.
		/// </summary>
		public static readonly DependencyProperty GroupByCellContentTemplateProperty = DependencyProperty.Register("GroupByCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCellTemplate dependency property: the template of a column's cell in the group-by
		/// area.
		/// </summary>
		public static readonly DependencyProperty GroupByCellTemplateProperty = DependencyProperty.Register("GroupByCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCellsAutoLayoutPanelTemplate dependency property: the panel that lays out the cells of
		/// the group-by area.
		/// </summary>
		public static readonly DependencyProperty GroupByCellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("GroupByCellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByContentTemplate dependency property: the template of the group-by area's content.
		/// </summary>
		public static readonly DependencyProperty GroupByContentTemplateProperty = DependencyProperty.Register("GroupByContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByTemplate dependency property: the template of the group-by area, where columns are
		/// dropped to group the items by them.
		/// </summary>
		public static readonly DependencyProperty GroupByTemplateProperty = DependencyProperty.Register("GroupByTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByVisibility dependency property: whether the group-by area is shown.
		/// </summary>
		public static readonly DependencyProperty GroupByVisibilityProperty = DependencyProperty.Register("GroupByVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the GroupStyles dependency property: the styles of the group rows, one a grouping level.
		/// </summary>
		public static readonly DependencyProperty GroupStylesProperty = DependencyProperty.Register("GroupStyles", typeof(IList), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupTotalBarVisibility dependency property: whether each group shows its total bar.
		/// </summary>
		public static readonly DependencyProperty GroupTotalBarVisibilityProperty = DependencyProperty.Register("GroupTotalBarVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the HeaderCellContentTemplate dependency property: the template of the content of a column's
		/// header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellContentTemplateProperty = DependencyProperty.Register("HeaderCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellHeight dependency property: the height of the header cells (NaN: sized to their
		/// content).
		/// </summary>
		public static readonly DependencyProperty HeaderCellHeightProperty = DependencyProperty.Register("HeaderCellHeight", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the HeaderCellMinHeight dependency property: the least height of the header cells.
		/// </summary>
		public static readonly DependencyProperty HeaderCellMinHeightProperty = DependencyProperty.Register("HeaderCellMinHeight", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the HeaderCellMinWidth dependency property: the least width of the header cells.
		/// </summary>
		public static readonly DependencyProperty HeaderCellMinWidthProperty = DependencyProperty.Register("HeaderCellMinWidth", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the HeaderCellTemplate dependency property: the template of a column's header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTemplateProperty = DependencyProperty.Register("HeaderCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellWidth dependency property: the width of the header cells (NaN: sized to their
		/// content).
		/// </summary>
		public static readonly DependencyProperty HeaderCellWidthProperty = DependencyProperty.Register("HeaderCellWidth", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the HeaderContentTemplate dependency property: the template of the header row's content.
		/// </summary>
		public static readonly DependencyProperty HeaderContentTemplateProperty = DependencyProperty.Register("HeaderContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderTemplate dependency property: the template of the header row, which holds the column
		/// headers.
		/// </summary>
		public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderVisibility dependency property: whether the header row is shown.
		/// </summary>
		public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the ItemCellEditContentTemplate dependency property: the template of an item cell's content while
		/// it is edited.
		/// </summary>
		public static readonly DependencyProperty ItemCellEditContentTemplateProperty = DependencyProperty.Register("ItemCellEditContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellErrorAdornerTemplate dependency property: the template of the mark on an item cell
		/// whose value is in error.
		/// </summary>
		public static readonly DependencyProperty ItemCellErrorAdornerTemplateProperty = DependencyProperty.Register("ItemCellErrorAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellHeight dependency property: the height of the item cells (NaN: sized to their
		/// content).
		/// </summary>
		public static readonly DependencyProperty ItemCellHeightProperty = DependencyProperty.Register("ItemCellHeight", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the ItemCellMinHeight dependency property: the least height of the item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellMinHeightProperty = DependencyProperty.Register("ItemCellMinHeight", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the ItemCellMinWidth dependency property: the least width of the item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellMinWidthProperty = DependencyProperty.Register("ItemCellMinWidth", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the ItemCellShowContentTemplate dependency property: the template of an item cell's content while
		/// it is not edited.
		/// </summary>
		public static readonly DependencyProperty ItemCellShowContentTemplateProperty = DependencyProperty.Register("ItemCellShowContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellTemplate dependency property: the template of an item cell.
		/// </summary>
		public static readonly DependencyProperty ItemCellTemplateProperty = DependencyProperty.Register("ItemCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellWidth dependency property: the width of the item cells (NaN: sized to their content).
		/// </summary>
		public static readonly DependencyProperty ItemCellWidthProperty = DependencyProperty.Register("ItemCellWidth", typeof(double), typeof(C1GridFrame),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the ItemChildListsToggleTemplate dependency property: the template of the button that shows or
		/// hides an item's child lists.
		/// </summary>
		public static readonly DependencyProperty ItemChildListsToggleTemplateProperty = DependencyProperty.Register("ItemChildListsToggleTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemContentTemplate dependency property: the template of an item row's content.
		/// </summary>
		public static readonly DependencyProperty ItemContentTemplateProperty = DependencyProperty.Register("ItemContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemTemplate dependency property: the template of an item row.
		/// </summary>
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemsPanelTemplate dependency property: the panel that lays out the item rows.
		/// </summary>
		public static readonly DependencyProperty ItemsPanelTemplateProperty = DependencyProperty.Register("ItemsPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ListCellsAutoLayoutPanelTemplate dependency property: the panel that lays out the cells that
		/// show an item's child lists.
		/// </summary>
		public static readonly DependencyProperty ListCellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("ListCellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the MoveColumnAfterAdornerTemplate dependency property: the template of the mark after a column
		/// where a dragged column is dropped.
		/// </summary>
		public static readonly DependencyProperty MoveColumnAfterAdornerTemplateProperty = DependencyProperty.Register("MoveColumnAfterAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the MoveColumnBeforeAdornerTemplate dependency property: the template of the mark before a column
		/// where a dragged column is dropped.
		/// </summary>
		public static readonly DependencyProperty MoveColumnBeforeAdornerTemplateProperty = DependencyProperty.Register("MoveColumnBeforeAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the MoveGroupByColumnAfterAdornerTemplate dependency property: the template of the mark after a
		/// cell of the group-by area where a dragged column is dropped.
		/// </summary>
		public static readonly DependencyProperty MoveGroupByColumnAfterAdornerTemplateProperty = DependencyProperty.Register("MoveGroupByColumnAfterAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the MoveGroupByColumnBeforeAdornerTemplate dependency property: the template of the mark before a
		/// cell of the group-by area where a dragged column is dropped.
		/// </summary>
		public static readonly DependencyProperty MoveGroupByColumnBeforeAdornerTemplateProperty = DependencyProperty.Register("MoveGroupByColumnBeforeAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the NewItemIndicatorTemplate dependency property: the template of the mark in the row header of
		/// the new item row.
		/// </summary>
		public static readonly DependencyProperty NewItemIndicatorTemplateProperty = DependencyProperty.Register("NewItemIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the NewItemRow dependency property: the new item row, where a new item is entered.
		/// </summary>
		public static readonly DependencyProperty NewItemRowProperty = DependencyProperty.Register("NewItemRow", typeof(object), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the NewRowPlacement dependency property: where the new item row stands (nowhere, in the header,
		/// in the footer, first or last among the items).
		/// </summary>
		public static readonly DependencyProperty NewRowPlacementProperty = DependencyProperty.Register("NewRowPlacement", typeof(NewRowPlacement), typeof(C1GridFrame),
			new PropertyMetadata(NewRowPlacement.None));

		/// <summary>
		/// Identifies the RowHeaderVisibility dependency property: whether the row headers are shown.
		/// </summary>
		public static readonly DependencyProperty RowHeaderVisibilityProperty = DependencyProperty.Register("RowHeaderVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the SplitCellTemplate dependency property: the template of a split cell, which shows one split
		/// (pane) of the grid.
		/// </summary>
		public static readonly DependencyProperty SplitCellTemplateProperty = DependencyProperty.Register("SplitCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the SyncItemCellHeightToHeader dependency property: whether the item cells take the height of
		/// their column's header cell.
		/// </summary>
		public static readonly DependencyProperty SyncItemCellHeightToHeaderProperty = DependencyProperty.Register("SyncItemCellHeightToHeader", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the SyncItemCellMinHeightToHeader dependency property: whether the item cells take the least
		/// height of their column's header cell.
		/// </summary>
		public static readonly DependencyProperty SyncItemCellMinHeightToHeaderProperty = DependencyProperty.Register("SyncItemCellMinHeightToHeader", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the SyncItemCellMinWidthToHeader dependency property: whether the item cells take the least width
		/// of their column's header cell.
		/// </summary>
		public static readonly DependencyProperty SyncItemCellMinWidthToHeaderProperty = DependencyProperty.Register("SyncItemCellMinWidthToHeader", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the SyncItemCellWidthToHeader dependency property: whether the item cells take the width of their
		/// column's header cell.
		/// </summary>
		public static readonly DependencyProperty SyncItemCellWidthToHeaderProperty = DependencyProperty.Register("SyncItemCellWidthToHeader", typeof(bool), typeof(C1GridFrame),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the TitleColumnName dependency property: the name of the column whose value is an item's title.
		/// </summary>
		public static readonly DependencyProperty TitleColumnNameProperty = DependencyProperty.Register("TitleColumnName", typeof(string), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarCellContentTemplate dependency property: the template of the content of a column's
		/// cell in the total bar.
		/// </summary>
		public static readonly DependencyProperty TotalBarCellContentTemplateProperty = DependencyProperty.Register("TotalBarCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarCellTemplate dependency property: the template of a column's cell in the total bar.
		/// </summary>
		public static readonly DependencyProperty TotalBarCellTemplateProperty = DependencyProperty.Register("TotalBarCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarCellsLayoutPanelTemplate dependency property: the panel that lays out the cells of
		/// the total bar.
		/// </summary>
		public static readonly DependencyProperty TotalBarCellsLayoutPanelTemplateProperty = DependencyProperty.Register("TotalBarCellsLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarContentTemplate dependency property: the template of the total bar's content.
		/// </summary>
		public static readonly DependencyProperty TotalBarContentTemplateProperty = DependencyProperty.Register("TotalBarContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarIndicatorTemplate dependency property: the template of the total bar's row header.
		/// </summary>
		public static readonly DependencyProperty TotalBarIndicatorTemplateProperty = DependencyProperty.Register("TotalBarIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarTemplate dependency property: the template of the total bar, the row that shows the
		/// columns' totals.
		/// </summary>
		public static readonly DependencyProperty TotalBarTemplateProperty = DependencyProperty.Register("TotalBarTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarVisibility dependency property: whether the total bar is shown.
		/// </summary>
		public static readonly DependencyProperty TotalBarVisibilityProperty = DependencyProperty.Register("TotalBarVisibility", typeof(Visibility), typeof(C1GridFrame),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// Identifies the TotalResultCellContentTemplate dependency property: the template of the content of a cell
		/// that shows a total.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellContentTemplateProperty = DependencyProperty.Register("TotalResultCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellTemplate dependency property: the template of a cell that shows a total.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTemplateProperty = DependencyProperty.Register("TotalResultCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellsLayoutPanelTemplate dependency property: the panel that lays out the cells
		/// that show the totals.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellsLayoutPanelTemplateProperty = DependencyProperty.Register("TotalResultCellsLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the UniversalItemContentTemplate dependency property: the template that shows an item's content
		/// as a whole rather than cell by cell.
		/// </summary>
		public static readonly DependencyProperty UniversalItemContentTemplateProperty = DependencyProperty.Register("UniversalItemContentTemplate", typeof(DataTemplate), typeof(C1GridFrame),
			new PropertyMetadata(null));
	}
}
