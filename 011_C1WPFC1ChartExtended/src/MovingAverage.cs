using System;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents moving average series.
    /// </summary>
    public class MovingAverage : FunctionSeries
    {
        /// <summary>
        /// Identifies the <see cref="Period"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodProperty =
                    DependencyProperty.Register("Period", typeof(int), typeof(MovingAverage),
                    new PropertyMetadata(2, OnPeriodChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        public MovingAverage()
        {
            // NaN bounds mean the x range is not fixed here. ProcessValues uses the source points
            // directly.
            Min = double.NaN;
            Max = double.NaN;
            Symbol = null;
            Connection = new Lines();
            ConnectionStrokeThickness = 2;
        }

        /// <summary>
        /// Gets or sets a value representing count of points used for calculation of moving average.
        /// </summary>
        public int Period
        {
            get { return (int)GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }

        /// <summary>
        /// Method processing <see cref="Period"/> changed event.
        /// </summary>
        /// <param name="obj">Object which dependency property changed.</param>
        /// <param name="args">Property changed event arguments.</param>
        protected static void OnPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            int p = (int)args.NewValue;
            // Periods below 1 are rejected. A period of 1 reproduces the input.
            if (p < 1)
                throw new ArgumentOutOfRangeException("Period must be greater than 1.");
            MovingAverage ma = (MovingAverage)obj; 
            ma.UpdateData();
        }

        /// <summary>
        /// Recalculates moving average series values.
        /// </summary>
        public override void UpdateData()
        {
            // Values are produced in ProcessValues from the chart's data, not stored here, so only
            // a redraw is requested.
            Invalidate();
        }

        /// <summary>
        /// Processes implicit data points.
        /// </summary>
        /// <param name="values">Array of implicit data points.</param>
        /// <returns>Array of (y, x) pairs containing moving average points, or null if period is not less
        /// than count of points of implicit <see cref="DataSeries"/>.</returns>
        protected override double[,] ProcessValues(double[,] values)
        {
            if (values != null)
            {
                int count = values.GetLength(1);
                int period = Period;
                // At least period+1 points are needed. With exactly period points, nothing is
                // drawn.
                if (count <= period)
                {
                    return null;
                }
                // Each output point is the plain mean of the period y values ending at that point,
                // plotted at that point's x. For example, 10 points with period 3 give 8 averages,
                // the first at x[2].
                int newCount = count - period + 1;
                double[,] res = new double[2, newCount];
                for (int i = 0; i < newCount; i++)
                {
                    int j = i + period - 1;
                    double x = values[1, j];
                    double sum = values[0, j];
                    for (int k = 1; k < period; k++)
                    {
                        sum += values[0, j - k];
                    }
                    sum /= period;
                    res[1, i] = x;
                    res[0, i] = sum;
                }
                return res;
            }
            return values;
        }
    }
}
