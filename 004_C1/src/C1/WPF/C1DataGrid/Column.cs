using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1DataGrid
{
	/// <summary>
	/// A column of the grid: its data binding, caption, format, behaviour flags, templates and sizes.
	/// </summary>
	public class Column : FrameworkContentElement
	{
		/// <summary>
		/// Identifies the AllowFilter dependency property: whether the items can be filtered by the column (Auto leaves
		/// it to the grid).
		/// </summary>
		public static readonly DependencyProperty AllowFilterProperty = DependencyProperty.Register("AllowFilter", typeof(YesNoAuto), typeof(Column),
			new PropertyMetadata(YesNoAuto.Auto));

		/// <summary>
		/// Identifies the AllowGroupBy dependency property: whether the items can be grouped by the column (Auto leaves
		/// it to the grid).
		/// </summary>
		public static readonly DependencyProperty AllowGroupByProperty = DependencyProperty.Register("AllowGroupBy", typeof(YesNoAuto), typeof(Column),
			new PropertyMetadata(YesNoAuto.Auto));

		/// <summary>
		/// Identifies the AllowSort dependency property: whether the items can be sorted by the column (Auto leaves it
		/// to the grid).
		/// </summary>
		public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort", typeof(YesNoAuto), typeof(Column),
			new PropertyMetadata(YesNoAuto.Auto));

		/// <summary>
		/// Identifies the Caption dependency property: the text of the column's header.
		/// </summary>
		public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ChildGridStyle dependency property: the style of the child grids shown in the column's cells.
		/// </summary>
		public static readonly DependencyProperty ChildGridStyleProperty = DependencyProperty.Register("ChildGridStyle", typeof(Style), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ColumnFilterCellTemplate dependency property: the template of the column's cell in the filter
		/// bar.
		/// </summary>
		public static readonly DependencyProperty ColumnFilterCellTemplateProperty = DependencyProperty.Register("ColumnFilterCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ColumnName dependency property: the column's name.
		/// </summary>
		public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register("ColumnName", typeof(string), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the CommitItemCellValue dependency property: when an edited value of the column is written to the
		/// item (at the end of the edit or at once).
		/// </summary>
		public static readonly DependencyProperty CommitItemCellValueProperty = DependencyProperty.Register("CommitItemCellValue", typeof(CommitValueMode), typeof(Column),
			new PropertyMetadata(CommitValueMode.OnEndEdit));

		/// <summary>
		/// Identifies the DataType dependency property: the type of the column's values.
		/// </summary>
		public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(Type), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FilterValue dependency property: the value the items are filtered by in this column.
		/// </summary>
		public static readonly DependencyProperty FilterValueProperty = DependencyProperty.Register("FilterValue", typeof(object), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the FixedNewItemCellTemplate dependency property: the template of the column's cell in the fixed
		/// new item row.
		/// </summary>
		public static readonly DependencyProperty FixedNewItemCellTemplateProperty = DependencyProperty.Register("FixedNewItemCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the Format dependency property: the format string of the column's values.
		/// </summary>
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCellContentTemplate dependency property: the template of the content of the column's
		/// cell in the group-by area.
		/// </summary>
		public static readonly DependencyProperty GroupByCellContentTemplateProperty = DependencyProperty.Register("GroupByCellContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the GroupByCellTemplate dependency property: the template of the column's cell in the group-by
		/// area.
		/// </summary>
		public static readonly DependencyProperty GroupByCellTemplateProperty = DependencyProperty.Register("GroupByCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellContentTemplate dependency property: the template of the content of the column's
		/// header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellContentTemplateProperty = DependencyProperty.Register("HeaderCellContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellHeight dependency property: the height of the column's header cell (NaN: sized to
		/// its content).
		/// </summary>
		public static readonly DependencyProperty HeaderCellHeightProperty = DependencyProperty.Register("HeaderCellHeight", typeof(double), typeof(Column),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the HeaderCellMinHeight dependency property: the least height of the column's header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellMinHeightProperty = DependencyProperty.Register("HeaderCellMinHeight", typeof(double), typeof(Column),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the HeaderCellMinWidth dependency property: the least width of the column's header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellMinWidthProperty = DependencyProperty.Register("HeaderCellMinWidth", typeof(double), typeof(Column),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the HeaderCellTemplate dependency property: the template of the column's header cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTemplateProperty = DependencyProperty.Register("HeaderCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the HeaderCellTextAlignment dependency property: the alignment of the text in the column's header
		/// cell.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTextAlignmentProperty = DependencyProperty.Register("HeaderCellTextAlignment", typeof(GridTextAlignment), typeof(Column),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the HeaderCellTextWrapping dependency property: how the text in the column's header cell wraps.
		/// </summary>
		public static readonly DependencyProperty HeaderCellTextWrappingProperty = DependencyProperty.Register("HeaderCellTextWrapping", typeof(TextWrapping), typeof(Column),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the HeaderCellWidth dependency property: the width of the column's header cell (NaN: sized to its
		/// content).
		/// </summary>
		public static readonly DependencyProperty HeaderCellWidthProperty = DependencyProperty.Register("HeaderCellWidth", typeof(double), typeof(Column),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the ItemCellEditContentTemplate dependency property: the template of the content of the column's
		/// item cells while they are edited.
		/// </summary>
		public static readonly DependencyProperty ItemCellEditContentTemplateProperty = DependencyProperty.Register("ItemCellEditContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellErrorAdornerTemplate dependency property: the template of the mark on the column's
		/// item cells whose value is in error.
		/// </summary>
		public static readonly DependencyProperty ItemCellErrorAdornerTemplateProperty = DependencyProperty.Register("ItemCellErrorAdornerTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellHeight dependency property: the height of the column's item cells (NaN: sized to
		/// their content).
		/// </summary>
		public static readonly DependencyProperty ItemCellHeightProperty = DependencyProperty.Register("ItemCellHeight", typeof(double), typeof(Column),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the ItemCellMinHeight dependency property: the least height of the column's item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellMinHeightProperty = DependencyProperty.Register("ItemCellMinHeight", typeof(double), typeof(Column),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the ItemCellMinWidth dependency property: the least width of the column's item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellMinWidthProperty = DependencyProperty.Register("ItemCellMinWidth", typeof(double), typeof(Column),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Identifies the ItemCellShowContentTemplate dependency property: the template of the content of the column's
		/// item cells while they are not edited.
		/// </summary>
		public static readonly DependencyProperty ItemCellShowContentTemplateProperty = DependencyProperty.Register("ItemCellShowContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellTemplate dependency property: the template of the column's item cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellTemplateProperty = DependencyProperty.Register("ItemCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ItemCellTextAlignment dependency property: the alignment of the text in the column's item
		/// cells.
		/// </summary>
		public static readonly DependencyProperty ItemCellTextAlignmentProperty = DependencyProperty.Register("ItemCellTextAlignment", typeof(GridTextAlignment), typeof(Column),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the ItemCellTextWrapping dependency property: how the text in the column's item cells wraps.
		/// </summary>
		public static readonly DependencyProperty ItemCellTextWrappingProperty = DependencyProperty.Register("ItemCellTextWrapping", typeof(TextWrapping), typeof(Column),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the ItemCellWidth dependency property: the width of the column's item cells (NaN: sized to their
		/// content).
		/// </summary>
		public static readonly DependencyProperty ItemCellWidthProperty = DependencyProperty.Register("ItemCellWidth", typeof(double), typeof(Column),
			new PropertyMetadata(double.NaN));

		/// <summary>
		/// Identifies the PropertyName dependency property: the name of the item property the column shows.
		/// </summary>
		public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ReadOnly dependency property: whether the column's values cannot be edited.
		/// </summary>
		public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Column),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the TotalBarCellContentTemplate dependency property: the template of the content of the column's
		/// cell in the total bar.
		/// </summary>
		public static readonly DependencyProperty TotalBarCellContentTemplateProperty = DependencyProperty.Register("TotalBarCellContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalBarCellTemplate dependency property: the template of the column's cell in the total bar.
		/// </summary>
		public static readonly DependencyProperty TotalBarCellTemplateProperty = DependencyProperty.Register("TotalBarCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellContentTemplate dependency property: the template of the content of the
		/// column's total cell.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellContentTemplateProperty = DependencyProperty.Register("TotalResultCellContentTemplate", typeof(DataTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellTemplate dependency property: the template of the column's total cell.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTemplateProperty = DependencyProperty.Register("TotalResultCellTemplate", typeof(ControlTemplate), typeof(Column),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TotalResultCellTextAlignment dependency property: the alignment of the text in the column's
		/// total cell.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTextAlignmentProperty = DependencyProperty.Register("TotalResultCellTextAlignment", typeof(GridTextAlignment), typeof(Column),
			new PropertyMetadata(GridTextAlignment.General));

		/// <summary>
		/// Identifies the TotalResultCellTextWrapping dependency property: how the text in the column's total cell
		/// wraps.
		/// </summary>
		public static readonly DependencyProperty TotalResultCellTextWrappingProperty = DependencyProperty.Register("TotalResultCellTextWrapping", typeof(TextWrapping), typeof(Column),
			new PropertyMetadata(TextWrapping.NoWrap));

		/// <summary>
		/// Identifies the Visibility dependency property: whether the column is shown.
		/// </summary>
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(Column),
			new PropertyMetadata(Visibility.Visible));
	}
}
