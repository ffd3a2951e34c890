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
		public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowGroupByProperty = DependencyProperty.Register("AllowGroupBy", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowHorizontalSplitProperty = DependencyProperty.Register("AllowHorizontalSplit", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowHorizontalSplitSizingProperty = DependencyProperty.Register("AllowHorizontalSplitSizing", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowVerticalSplitProperty = DependencyProperty.Register("AllowVerticalSplit", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AllowVerticalSplitSizingProperty = DependencyProperty.Register("AllowVerticalSplitSizing", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(true));
		public static readonly DependencyProperty AvailableThemesProperty = DependencyProperty.Register("AvailableThemes", typeof(IList), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(ObservableCollection<Column>), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty CommitItemCellValueProperty = DependencyProperty.Register("CommitItemCellValue", typeof(CommitValueMode), typeof(C1DataGrid), new PropertyMetadata(CommitValueMode.OnEndEdit));
		public static readonly DependencyProperty ConvertNullToDBNullProperty = DependencyProperty.Register("ConvertNullToDBNull", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(false));
		public static readonly DependencyProperty DefaultTypeBasedCellContentTemplatesProperty = DependencyProperty.Register("DefaultTypeBasedCellContentTemplates", typeof(ResourceDictionary), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty HeaderCellTextAlignmentProperty = DependencyProperty.Register("HeaderCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty HeaderCellTextWrappingProperty = DependencyProperty.Register("HeaderCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty HorizontalScrollbarPlacementProperty = DependencyProperty.Register("HorizontalScrollbarPlacement", typeof(HorizontalScrollbarPlacement), typeof(C1DataGrid), new PropertyMetadata(HorizontalScrollbarPlacement.Bottom));
		public static readonly DependencyProperty HorizontalSplitResizerStyleProperty = DependencyProperty.Register("HorizontalSplitResizerStyle", typeof(Style), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty IncludeListsInOrdinaryColumnsProperty = DependencyProperty.Register("IncludeListsInOrdinaryColumns", typeof(bool), typeof(C1DataGrid), new PropertyMetadata(false));
		public static readonly DependencyProperty ItemCellTextAlignmentProperty = DependencyProperty.Register("ItemCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty ItemCellTextWrappingProperty = DependencyProperty.Register("ItemCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty SplitsProperty = DependencyProperty.Register("Splits", typeof(IList), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellDisplayFormatProperty = DependencyProperty.Register("TotalResultCellDisplayFormat", typeof(string), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty TotalResultCellTextAlignmentProperty = DependencyProperty.Register("TotalResultCellTextAlignment", typeof(GridTextAlignment), typeof(C1DataGrid), new PropertyMetadata(GridTextAlignment.General));
		public static readonly DependencyProperty TotalResultCellTextWrappingProperty = DependencyProperty.Register("TotalResultCellTextWrapping", typeof(TextWrapping), typeof(C1DataGrid), new PropertyMetadata(TextWrapping.NoWrap));
		public static readonly DependencyProperty TypeBasedCellContentTemplatesProperty = DependencyProperty.Register("TypeBasedCellContentTemplates", typeof(ResourceDictionary), typeof(C1DataGrid), new PropertyMetadata(null));
		public static readonly DependencyProperty VerticalScrollbarPlacementProperty = DependencyProperty.Register("VerticalScrollbarPlacement", typeof(VerticalScrollbarPlacement), typeof(C1DataGrid), new PropertyMetadata(VerticalScrollbarPlacement.Right));
		public static readonly DependencyProperty VerticalSplitResizerStyleProperty = DependencyProperty.Register("VerticalSplitResizerStyle", typeof(Style), typeof(C1DataGrid), new PropertyMetadata(null));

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
