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
		public static readonly DependencyProperty AllowColumnMoveProperty = DependencyProperty.Register("AllowColumnMove", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register("AllowDelete", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowHierarchicalDataProperty = DependencyProperty.Register("AllowHierarchicalData", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowHorizontalColumnSizingProperty = DependencyProperty.Register("AllowHorizontalColumnSizing", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowVerticalColumnSizingProperty = DependencyProperty.Register("AllowVerticalColumnSizing", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(true));
		public static readonly DependencyProperty AscendingSortIndicatorTemplateProperty = DependencyProperty.Register("AscendingSortIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty CellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("CellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ChildGridStyleProperty = DependencyProperty.Register("ChildGridStyle", typeof(Style), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ColumnFilterCellTemplateProperty = DependencyProperty.Register("ColumnFilterCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty CurrentItemIndicatorTemplateProperty = DependencyProperty.Register("CurrentItemIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty DescendingSortIndicatorTemplateProperty = DependencyProperty.Register("DescendingSortIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty FilterBarContentTemplateProperty = DependencyProperty.Register("FilterBarContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty FilterBarIndicatorTemplateProperty = DependencyProperty.Register("FilterBarIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty FilterBarTemplateProperty = DependencyProperty.Register("FilterBarTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty FilterBarVisibilityProperty = DependencyProperty.Register("FilterBarVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty FixedNewItemCellTemplateProperty = DependencyProperty.Register("FixedNewItemCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty FixedNewItemTemplateProperty = DependencyProperty.Register("FixedNewItemTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCaptionProperty = DependencyProperty.Register("GroupByCaption", typeof(string), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCellContentTemplateProperty = DependencyProperty.Register("GroupByCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCellTemplateProperty = DependencyProperty.Register("GroupByCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("GroupByCellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByContentTemplateProperty = DependencyProperty.Register("GroupByContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByTemplateProperty = DependencyProperty.Register("GroupByTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByVisibilityProperty = DependencyProperty.Register("GroupByVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty GroupStylesProperty = DependencyProperty.Register("GroupStyles", typeof(IList), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupTotalBarVisibilityProperty = DependencyProperty.Register("GroupTotalBarVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty HeaderCellContentTemplateProperty = DependencyProperty.Register("HeaderCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellHeightProperty = DependencyProperty.Register("HeaderCellHeight", typeof(double), typeof(C1GridFrame), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty HeaderCellMinHeightProperty = DependencyProperty.Register("HeaderCellMinHeight", typeof(double), typeof(C1GridFrame), new PropertyMetadata(0.0));
		public static readonly DependencyProperty HeaderCellMinWidthProperty = DependencyProperty.Register("HeaderCellMinWidth", typeof(double), typeof(C1GridFrame), new PropertyMetadata(0.0));
		public static readonly DependencyProperty HeaderCellTemplateProperty = DependencyProperty.Register("HeaderCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellWidthProperty = DependencyProperty.Register("HeaderCellWidth", typeof(double), typeof(C1GridFrame), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty HeaderContentTemplateProperty = DependencyProperty.Register("HeaderContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty ItemCellEditContentTemplateProperty = DependencyProperty.Register("ItemCellEditContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellErrorAdornerTemplateProperty = DependencyProperty.Register("ItemCellErrorAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellHeightProperty = DependencyProperty.Register("ItemCellHeight", typeof(double), typeof(C1GridFrame), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty ItemCellMinHeightProperty = DependencyProperty.Register("ItemCellMinHeight", typeof(double), typeof(C1GridFrame), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ItemCellMinWidthProperty = DependencyProperty.Register("ItemCellMinWidth", typeof(double), typeof(C1GridFrame), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ItemCellShowContentTemplateProperty = DependencyProperty.Register("ItemCellShowContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellTemplateProperty = DependencyProperty.Register("ItemCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellWidthProperty = DependencyProperty.Register("ItemCellWidth", typeof(double), typeof(C1GridFrame), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty ItemChildListsToggleTemplateProperty = DependencyProperty.Register("ItemChildListsToggleTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemContentTemplateProperty = DependencyProperty.Register("ItemContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemsPanelTemplateProperty = DependencyProperty.Register("ItemsPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty ListCellsAutoLayoutPanelTemplateProperty = DependencyProperty.Register("ListCellsAutoLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty MoveColumnAfterAdornerTemplateProperty = DependencyProperty.Register("MoveColumnAfterAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty MoveColumnBeforeAdornerTemplateProperty = DependencyProperty.Register("MoveColumnBeforeAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty MoveGroupByColumnAfterAdornerTemplateProperty = DependencyProperty.Register("MoveGroupByColumnAfterAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty MoveGroupByColumnBeforeAdornerTemplateProperty = DependencyProperty.Register("MoveGroupByColumnBeforeAdornerTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty NewItemIndicatorTemplateProperty = DependencyProperty.Register("NewItemIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty NewItemRowProperty = DependencyProperty.Register("NewItemRow", typeof(object), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty NewRowPlacementProperty = DependencyProperty.Register("NewRowPlacement", typeof(NewRowPlacement), typeof(C1GridFrame), new PropertyMetadata(NewRowPlacement.None));
		public static readonly DependencyProperty RowHeaderVisibilityProperty = DependencyProperty.Register("RowHeaderVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty SplitCellTemplateProperty = DependencyProperty.Register("SplitCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty SyncItemCellHeightToHeaderProperty = DependencyProperty.Register("SyncItemCellHeightToHeader", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(false));
		public static readonly DependencyProperty SyncItemCellMinHeightToHeaderProperty = DependencyProperty.Register("SyncItemCellMinHeightToHeader", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(false));
		public static readonly DependencyProperty SyncItemCellMinWidthToHeaderProperty = DependencyProperty.Register("SyncItemCellMinWidthToHeader", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(false));
		public static readonly DependencyProperty SyncItemCellWidthToHeaderProperty = DependencyProperty.Register("SyncItemCellWidthToHeader", typeof(bool), typeof(C1GridFrame), new PropertyMetadata(false));
		public static readonly DependencyProperty TitleColumnNameProperty = DependencyProperty.Register("TitleColumnName", typeof(string), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarCellContentTemplateProperty = DependencyProperty.Register("TotalBarCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarCellTemplateProperty = DependencyProperty.Register("TotalBarCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarCellsLayoutPanelTemplateProperty = DependencyProperty.Register("TotalBarCellsLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarContentTemplateProperty = DependencyProperty.Register("TotalBarContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarIndicatorTemplateProperty = DependencyProperty.Register("TotalBarIndicatorTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarTemplateProperty = DependencyProperty.Register("TotalBarTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarVisibilityProperty = DependencyProperty.Register("TotalBarVisibility", typeof(Visibility), typeof(C1GridFrame), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty TotalResultCellContentTemplateProperty = DependencyProperty.Register("TotalResultCellContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellTemplateProperty = DependencyProperty.Register("TotalResultCellTemplate", typeof(ControlTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellsLayoutPanelTemplateProperty = DependencyProperty.Register("TotalResultCellsLayoutPanelTemplate", typeof(ItemsPanelTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
		public static readonly DependencyProperty UniversalItemContentTemplateProperty = DependencyProperty.Register("UniversalItemContentTemplate", typeof(DataTemplate), typeof(C1GridFrame), new PropertyMetadata(null));
	}
}
