using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Represents the chart control: its data, its view (plot area) and the elements docked around it
    /// (legends and the like).
    /// </summary>
    public class C1Chart : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="Theme"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1Chart),
            new PropertyMetadata(null, OnThemeChanged));

        /// <summary>
        /// Identifies the <see cref="CustomPalette"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomPaletteProperty =
            DependencyProperty.Register("CustomPalette", typeof(IEnumerable), typeof(C1Chart), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="View"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ChartView), typeof(C1Chart),
            new PropertyMetadata(null, OnLayoutChanged));

        /// <summary>
        /// Identifies the <see cref="Data"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(ChartData), typeof(C1Chart), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Children"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children", typeof(ObservableCollection<UIElement>), typeof(C1Chart),
            new PropertyMetadata(null, OnChildrenChanged));

        // The chart's content: the children docked around the view, which fills the rest.
        private DockPanel _panel = new DockPanel();
        private ObservableCollection<object> _actions = new ObservableCollection<object>();

        public C1Chart()
        {
            Content = _panel;
            View = new ChartView();
            Children = new ObservableCollection<UIElement>();
        }

        /// <summary>
        /// Gets or sets the resource dictionary of the chart's theme.
        /// </summary>
        public ResourceDictionary Theme
        {
            get { return (ResourceDictionary)GetValue(ThemeProperty); }
            set { SetValue(ThemeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brushes the series are drawn with in place of the theme's.
        /// </summary>
        public IEnumerable CustomPalette
        {
            get { return (IEnumerable)GetValue(CustomPaletteProperty); }
            set { SetValue(CustomPaletteProperty, value); }
        }

        /// <summary>
        /// Gets or sets the chart's view (the plot area).
        /// </summary>
        public ChartView View
        {
            get { return (ChartView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the chart's data.
        /// </summary>
        public ChartData Data
        {
            get { return (ChartData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Gets or sets the elements docked around the view (DockPanel.Dock gives the side).
        /// </summary>
        public ObservableCollection<UIElement> Children
        {
            get { return (ObservableCollection<UIElement>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        /// <summary>
        /// Gets the actions (rotate, translate, scale, zoom) the user can take on the chart with the mouse.
        /// </summary>
        public ObservableCollection<object> Actions
        {
            get { return _actions; }
        }

        /// <summary>
        /// Shows the product name and version.
        /// </summary>
        public void ShowAboutBox()
        {
            AssemblyName name = typeof(C1Chart).Assembly.GetName();
            MessageBox.Show(name.Name + " " + name.Version, "C1Chart");
        }

        private static void OnThemeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            C1Chart chart = (C1Chart)obj;
            ResourceDictionary old = args.OldValue as ResourceDictionary;
            if (old != null)
                chart.Resources.MergedDictionaries.Remove(old);
            ResourceDictionary theme = args.NewValue as ResourceDictionary;
            if (theme != null)
                chart.Resources.MergedDictionaries.Add(theme);
        }

        private static void OnChildrenChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            C1Chart chart = (C1Chart)obj;
            INotifyCollectionChanged old = args.OldValue as INotifyCollectionChanged;
            if (old != null)
                old.CollectionChanged -= chart.Children_CollectionChanged;
            INotifyCollectionChanged children = args.NewValue as INotifyCollectionChanged;
            if (children != null)
                children.CollectionChanged += chart.Children_CollectionChanged;
            chart.UpdateLayoutPanel();
        }

        private static void OnLayoutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((C1Chart)obj).UpdateLayoutPanel();
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateLayoutPanel();
        }

        // Puts the children into the panel in their order and the view last, so the view fills the space left.
        private void UpdateLayoutPanel()
        {
            _panel.Children.Clear();
            if (Children != null)
                foreach (UIElement child in Children)
                    _panel.Children.Add(child);
            if (View != null)
                _panel.Children.Add(View);
        }
    }

    /// <summary>
    /// Represents the data of a chart: its series.
    /// </summary>
    public class ChartData : DependencyObject
    {
        private ObservableCollection<DataSeries> _children = new ObservableCollection<DataSeries>();

        /// <summary>
        /// Gets the series.
        /// </summary>
        public ObservableCollection<DataSeries> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Fills an empty data object with sample series, for a chart just placed in a designer.
        /// </summary>
        /// <returns>True if sample series were added; false if there were series already.</returns>
        public bool CreateDesignTimeData()
        {
            if (_children.Count > 0)
                return false;
            _children.Add(new DataSeries { ValuesSource = new double[] { 20, 22, 19, 24, 25 } });
            _children.Add(new DataSeries { ValuesSource = new double[] { 8, 12, 10, 12, 15 } });
            return true;
        }
    }

    /// <summary>
    /// Represents the chart's view: the plot area.
    /// </summary>
    public class ChartView : FrameworkElement
    {
        /// <summary>
        /// Identifies the AttachedToCamera attached property: whether an element of a 3D view keeps its place
        /// in front of the camera when the view turns.
        /// </summary>
        public static readonly DependencyProperty AttachedToCameraProperty =
            DependencyProperty.RegisterAttached("AttachedToCamera", typeof(bool), typeof(ChartView), new PropertyMetadata(false));
    }

    /// <summary>
    /// Represents an axis of the chart view.
    /// </summary>
    public class Axis : FrameworkElement
    {
        /// <summary>
        /// Identifies the DataPoint dependency property: the data point the axis shows.
        /// </summary>
        public static readonly DependencyProperty DataPointProperty =
            DependencyProperty.Register("DataPoint", typeof(Point), typeof(Axis), new PropertyMetadata(new Point()));
    }
}
