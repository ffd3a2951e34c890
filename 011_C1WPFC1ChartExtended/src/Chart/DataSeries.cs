using System;
using System.Collections;
using System.Globalization;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Gives the values a series draws.
    /// </summary>
    public interface IDataSeriesInfo
    {
        /// <summary>
        /// The processed values of the series: row 0 holds the y values, row 1 the x values;
        /// null when the series draws nothing.
        /// </summary>
        double[,] GetValues();
    }

    /// <summary>
    /// Specifies how a series treats points with NaN values.
    /// </summary>
    public enum SeriesDisplay
    {
        /// <summary>A NaN point breaks the series.</summary>
        ShowNaNGap,
        /// <summary>NaN points are left out and the series goes on with the next point.</summary>
        SkipNaN
    }

    /// <summary>
    /// Represents a series of values drawn against their index.
    /// </summary>
    public class DataSeries : DependencyObject, IDataSeriesInfo
    {
        /// <summary>
        /// Identifies the <see cref="ValuesSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValuesSourceProperty =
            DependencyProperty.Register("ValuesSource", typeof(IEnumerable), typeof(DataSeries),
            new PropertyMetadata(null, OnValuesChanged));

        /// <summary>
        /// Identifies the <see cref="Display"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayProperty =
            DependencyProperty.Register("Display", typeof(SeriesDisplay), typeof(DataSeries),
            new PropertyMetadata(SeriesDisplay.ShowNaNGap, OnValuesChanged));

        /// <summary>
        /// Identifies the <see cref="Symbol"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SymbolProperty =
            DependencyProperty.Register("Symbol", typeof(object), typeof(DataSeries), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Connection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectionProperty =
            DependencyProperty.Register("Connection", typeof(object), typeof(DataSeries), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ConnectionStrokeThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectionStrokeThicknessProperty =
            DependencyProperty.Register("ConnectionStrokeThickness", typeof(double), typeof(DataSeries), new PropertyMetadata(1.0));

        private double[,] _values;
        private bool _valid;

        /// <summary>
        /// Gets or sets the y values of the series (numbers of any type).
        /// </summary>
        public IEnumerable ValuesSource
        {
            get { return (IEnumerable)GetValue(ValuesSourceProperty); }
            set { SetValue(ValuesSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets how points with NaN values are drawn.
        /// </summary>
        public SeriesDisplay Display
        {
            get { return (SeriesDisplay)GetValue(DisplayProperty); }
            set { SetValue(DisplayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the symbol drawn at each point (null draws none).
        /// </summary>
        public object Symbol
        {
            get { return GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        /// <summary>
        /// Gets or sets the element, or the template of the element, that connects the points.
        /// </summary>
        public object Connection
        {
            get { return GetValue(ConnectionProperty); }
            set { SetValue(ConnectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke thickness of the connection.
        /// </summary>
        public double ConnectionStrokeThickness
        {
            get { return (double)GetValue(ConnectionStrokeThicknessProperty); }
            set { SetValue(ConnectionStrokeThicknessProperty, value); }
        }

        private static void OnValuesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((DataSeries)obj).Invalidate();
        }

        /// <summary>
        /// Marks the series' values as out of date: they are read and processed again when next asked for.
        /// </summary>
        public void Invalidate()
        {
            _valid = false;
            _values = null;
        }

        /// <summary>
        /// Processes the series' values before they are drawn. Row 0 holds the y values, row 1 the x values.
        /// </summary>
        /// <param name="values">The values read from the sources, or null when there are none.</param>
        /// <returns>The values to draw, or null to draw nothing.</returns>
        protected virtual double[,] ProcessValues(double[,] values)
        {
            return values;
        }

        /// <summary>
        /// The x values; a plain series has none and draws its values against their index.
        /// </summary>
        internal virtual IEnumerable XSource
        {
            get { return null; }
        }

        double[,] IDataSeriesInfo.GetValues()
        {
            if (!_valid)
            {
                double[,] values = ProcessValues(ReadValues());
                if (values != null && Display == SeriesDisplay.SkipNaN)
                    values = RemoveNaN(values);
                _values = values;
                _valid = true;
            }
            return _values;
        }

        // Reads the sources into the [2, n] array: y in row 0, x in row 1 (the index when there are no x values).
        private double[,] ReadValues()
        {
            double[] y = ToArray(ValuesSource);
            if (y == null)
                return null;
            double[] x = ToArray(XSource);
            int n = x == null ? y.Length : Math.Min(x.Length, y.Length);
            double[,] values = new double[2, n];
            for (int i = 0; i < n; i++)
            {
                values[0, i] = y[i];
                values[1, i] = x == null ? i : x[i];
            }
            return values;
        }

        private static double[] ToArray(IEnumerable source)
        {
            if (source == null)
                return null;
            double[] arr = source as double[];
            if (arr != null)
                return arr;
            ArrayList list = new ArrayList();
            foreach (object item in source)
                list.Add(item == null ? double.NaN : Convert.ToDouble(item, CultureInfo.InvariantCulture));
            return (double[])list.ToArray(typeof(double));
        }

        private static double[,] RemoveNaN(double[,] values)
        {
            int rows = values.GetLength(0), n = values.GetLength(1), count = 0;
            bool[] keep = new bool[n];
            for (int i = 0; i < n; i++)
            {
                keep[i] = true;
                for (int r = 0; r < rows; r++)
                    if (double.IsNaN(values[r, i]))
                        keep[i] = false;
                if (keep[i])
                    count++;
            }
            double[,] res = new double[rows, count];
            for (int i = 0, j = 0; i < n; i++)
            {
                if (!keep[i])
                    continue;
                for (int r = 0; r < rows; r++)
                    res[r, j] = values[r, i];
                j++;
            }
            return res;
        }
    }

    /// <summary>
    /// Represents a series of (x, y) points.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        /// <summary>
        /// Identifies the <see cref="XValuesSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XValuesSourceProperty =
            DependencyProperty.Register("XValuesSource", typeof(IEnumerable), typeof(XYDataSeries),
            new PropertyMetadata(null, OnXValuesChanged));

        /// <summary>
        /// Gets or sets the x values of the series (numbers of any type).
        /// </summary>
        public IEnumerable XValuesSource
        {
            get { return (IEnumerable)GetValue(XValuesSourceProperty); }
            set { SetValue(XValuesSourceProperty, value); }
        }

        internal override IEnumerable XSource
        {
            get { return XValuesSource; }
        }

        private static void OnXValuesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((XYDataSeries)obj).Invalidate();
        }
    }
}
