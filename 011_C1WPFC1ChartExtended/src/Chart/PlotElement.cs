using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Represents an element drawn in the plot area (a symbol, a connection of points) with an optional label.
    /// </summary>
    public class PlotElement : FrameworkElement
    {
        /// <summary>
        /// Identifies the LabelAlignment dependency property: where the label stands beside the element.
        /// </summary>
        public static readonly DependencyProperty LabelAlignmentProperty =
            DependencyProperty.Register("LabelAlignment", typeof(HorizontalAlignment), typeof(PlotElement),
            new PropertyMetadata(HorizontalAlignment.Center));

        /// <summary>
        /// Identifies the LabelLine dependency property: the style of the line from the element to its label.
        /// </summary>
        public static readonly DependencyProperty LabelLineProperty =
            DependencyProperty.Register("LabelLine", typeof(Style), typeof(PlotElement), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the LabelOffset dependency property: the distance of the label from the element.
        /// </summary>
        public static readonly DependencyProperty LabelOffsetProperty =
            DependencyProperty.Register("LabelOffset", typeof(Point), typeof(PlotElement), new PropertyMetadata(new Point()));
    }

    /// <summary>
    /// Represents the lines that connect the points of a series.
    /// </summary>
    public class Lines : PlotElement
    {
    }

    /// <summary>
    /// Represents a list of the chart's series with their names.
    /// </summary>
    public class Legend : ItemsControl
    {
    }

    /// <summary>
    /// Represents the legend of a chart, docked beside the view.
    /// </summary>
    public class C1ChartLegend : Legend
    {
    }
}
