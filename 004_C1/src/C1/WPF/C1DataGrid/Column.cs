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
		public static readonly DependencyProperty AllowFilterProperty = DependencyProperty.Register("AllowFilter", typeof(YesNoAuto), typeof(Column), new PropertyMetadata(YesNoAuto.Auto));
		public static readonly DependencyProperty AllowGroupByProperty = DependencyProperty.Register("AllowGroupBy", typeof(YesNoAuto), typeof(Column), new PropertyMetadata(YesNoAuto.Auto));
		public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register("AllowSort", typeof(YesNoAuto), typeof(Column), new PropertyMetadata(YesNoAuto.Auto));
		public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ChildGridStyleProperty = DependencyProperty.Register("ChildGridStyle", typeof(Style), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ColumnFilterCellTemplateProperty = DependencyProperty.Register("ColumnFilterCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register("ColumnName", typeof(string), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty CommitItemCellValueProperty = DependencyProperty.Register("CommitItemCellValue", typeof(CommitValueMode), typeof(Column), new PropertyMetadata(CommitValueMode.OnEndEdit));
		public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register("DataType", typeof(Type), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty FilterValueProperty = DependencyProperty.Register("FilterValue", typeof(object), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty FixedNewItemCellTemplateProperty = DependencyProperty.Register("FixedNewItemCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCellContentTemplateProperty = DependencyProperty.Register("GroupByCellContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty GroupByCellTemplateProperty = DependencyProperty.Register("GroupByCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellContentTemplateProperty = DependencyProperty.Register("HeaderCellContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellHeightProperty = DependencyProperty.Register("HeaderCellHeight", typeof(double), typeof(Column), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty HeaderCellMinHeightProperty = DependencyProperty.Register("HeaderCellMinHeight", typeof(double), typeof(Column), new PropertyMetadata(0.0));
		public static readonly DependencyProperty HeaderCellMinWidthProperty = DependencyProperty.Register("HeaderCellMinWidth", typeof(double), typeof(Column), new PropertyMetadata(0.0));
		public static readonly DependencyProperty HeaderCellTemplateProperty = DependencyProperty.Register("HeaderCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellTextAlignmentProperty = DependencyProperty.Register("HeaderCellTextAlignment", typeof(GridTextAlignment), typeof(Column), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty HeaderCellTextWrappingProperty = DependencyProperty.Register("HeaderCellTextWrapping", typeof(TextWrapping), typeof(Column), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty HeaderCellWidthProperty = DependencyProperty.Register("HeaderCellWidth", typeof(double), typeof(Column), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty ItemCellEditContentTemplateProperty = DependencyProperty.Register("ItemCellEditContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellErrorAdornerTemplateProperty = DependencyProperty.Register("ItemCellErrorAdornerTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellHeightProperty = DependencyProperty.Register("ItemCellHeight", typeof(double), typeof(Column), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty ItemCellMinHeightProperty = DependencyProperty.Register("ItemCellMinHeight", typeof(double), typeof(Column), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ItemCellMinWidthProperty = DependencyProperty.Register("ItemCellMinWidth", typeof(double), typeof(Column), new PropertyMetadata(0.0));
		public static readonly DependencyProperty ItemCellShowContentTemplateProperty = DependencyProperty.Register("ItemCellShowContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellTemplateProperty = DependencyProperty.Register("ItemCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ItemCellTextAlignmentProperty = DependencyProperty.Register("ItemCellTextAlignment", typeof(GridTextAlignment), typeof(Column), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty ItemCellTextWrappingProperty = DependencyProperty.Register("ItemCellTextWrapping", typeof(TextWrapping), typeof(Column), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty ItemCellWidthProperty = DependencyProperty.Register("ItemCellWidth", typeof(double), typeof(Column), new PropertyMetadata(double.NaN));
		public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Column), new PropertyMetadata(false));
		public static readonly DependencyProperty TotalBarCellContentTemplateProperty = DependencyProperty.Register("TotalBarCellContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalBarCellTemplateProperty = DependencyProperty.Register("TotalBarCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellContentTemplateProperty = DependencyProperty.Register("TotalResultCellContentTemplate", typeof(DataTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellTemplateProperty = DependencyProperty.Register("TotalResultCellTemplate", typeof(ControlTemplate), typeof(Column), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellTextAlignmentProperty = DependencyProperty.Register("TotalResultCellTextAlignment", typeof(GridTextAlignment), typeof(Column), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty TotalResultCellTextWrappingProperty = DependencyProperty.Register("TotalResultCellTextWrapping", typeof(TextWrapping), typeof(Column), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(Column), new PropertyMetadata(Visibility.Visible));
	}
}
