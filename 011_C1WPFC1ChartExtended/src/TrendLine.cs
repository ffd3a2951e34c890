/*
 * Draws a fitted curve or a reference line over the series' own data points. ProcessValues
 * receives the points as a y row (0) and an x row (1). It hands the six line fit types to
 * ProcessValuesSimple, which returns a two-point segment. All other fit types get coefficients
 * from LeastSquaresMethod, and the curve is sampled through Approximate at SampleCount evenly
 * spaced x values. The coefficients are kept in _coeffs for Coefficients and Aproximate, and
 * FitType or Order changes call UpdateData.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents series consisting of points where y is a function of x, whose shape 
    /// is determined to approximate in the least squares sense a given set of data.
    /// </summary>
    public class TrendLine : FunctionSeries
    {
        /// <summary>
        /// Identifies the <see cref="FitType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FitTypeProperty =
            DependencyProperty.Register("FitType", typeof(FitType), typeof(TrendLine),
            new PropertyMetadata(FitType.Polynom, OnDPChanged));
        
        /// <summary>
        /// Identifies the <see cref="Order"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(int), typeof(TrendLine),
            new PropertyMetadata(2, OnOrderChanged));
        
        /// <summary>
        /// Last fitted coefficients in the form Approximate expects. Null until a regression fit
        /// has run; the line fit types leave it unchanged.
        /// </summary>
        private double[] _coeffs;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TrendLine"/> class.
        /// </summary>
        public TrendLine()
        {
            // NaN bounds make ProcessValues span the data's own x range; setting Min or Max
            // overrides that end.
            Min = double.NaN;
            Max = double.NaN;
            Symbol = null;
            Connection = Utils.CreatePETemplate(typeof(Lines));
            ConnectionStrokeThickness = 2;
        }

        /// <summary>
        /// Gets or sets a value representing fitting approximation type.
        /// </summary>
        public FitType FitType
        {
            get { return (FitType)GetValue(FitTypeProperty); }
            set { SetValue(FitTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value representing order of fitting approximation.
        /// Only for <see cref="FitType"/> = <see cref="FitType.Polynom"/>.
        /// </summary>
        public int Order
        {
            get { return (int)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        /// <summary>
        /// Gets array of approximate coefficients.
        /// </summary>
        public double[] Coefficients
        {
            get
            {
                // With no fit yet, the series values are requested first. _coeffs is checked again
                // because it stays null if no regression fit was made.
                if (_coeffs == null)
                {
                    ((IDataSeriesInfo)this).GetValues();
                }
                if (_coeffs == null)
                {
                    return null;
                }
                else
                {
                    // A copy is returned so callers cannot change the coefficients used for
                    // drawing.
                    return (double[])_coeffs.Clone();
                }
            }
        }

        /// <summary>
        /// Method processing <see cref="Order"/> changed event.
        /// </summary>
        /// <param name="obj">Object which dependency property changed.</param>
        /// <param name="args">Property changed event arguments.</param>
        protected static void OnOrderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            int n = (int)args.NewValue;
            // Orders below 1 are rejected before the series is refreshed.
            if (n < 1)
                throw new ArgumentOutOfRangeException("Order must be greater than 1.");
            TrendLine tl = (TrendLine)obj;
            tl.UpdateData();
        }

        /// <summary>
        /// Recalculates trend line values.
        /// </summary>
        public override void UpdateData()
        {
            // The fit itself is computed in ProcessValues, not here.
            Invalidate();
        }

        /// <summary>
        /// Processes implicit data points.
        /// </summary>
        /// <param name="values">Array of implicit data points values.</param>
        /// <returns>Array of (y, x) pairs containing fitted trend line points.</returns>
        protected override double[,] ProcessValues(double[,] values)
        {
            if (values != null)
            {
                if (FitType == FitType.AverageX ||
                    FitType == FitType.AverageY ||
                    FitType == FitType.MinX ||
                    FitType == FitType.MinY ||
                    FitType == FitType.MaxX ||
                    FitType == FitType.MaxY)
                {
                    return ProcessValuesSimple(values);
                }

                // The x extremes found here become the default sampling range.
                int count = values.GetLength(1);
                double[] x = new double[count];
                double[] y = new double[count];
                double minX = double.MaxValue;
                double maxX = double.MinValue;
                int i;
                for (i = 0; i < count; i++)
                {
                    x[i] = values[1, i];
                    if (x[i] < minX)
                        minX = x[i];
                    if (x[i] > maxX)
                        maxX = x[i];
                    y[i] = values[0, i];
                }
                // Order counts coefficients, so the default 2 gives a straight line a + b·x for a
                // polynomial fit. Capping it at the point count keeps the solver's
                // terms-versus-points check from failing.
                int order = Math.Min(Order, count);
                int ptsCount = SampleCount;
                _coeffs = new double[order];
                // With ThrowException off, a failed fit is swallowed and the curve is still
                // sampled from whatever _coeffs holds.
                if (!ThrowException)
                {
                    try
                    {
                        // zero is false, so polynomial fits always include a fitted constant term.
                        LeastSquaresMethod.SolveLeastSquares(count, x, y, order, _coeffs, FitType, false);
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    LeastSquaresMethod.SolveLeastSquares(count, x, y, order, _coeffs, FitType, false);
                }
                if (!double.IsNaN(Min))
                {
                    minX = Min;
                }
                if (!double.IsNaN(Max))
                {
                    maxX = Max;
                }
                // Step between samples: x from 0 to 9 with SampleCount 100 gives 9 / 99 ≈ 0.0909,
                // and the last sample lands at 9.
                double xx = (maxX - minX) / (ptsCount - 1);
                values = new double[2, ptsCount];
                for (i = 0; i < ptsCount; i++)
                {
                    double xv = minX + xx * i;
                    double yv = LeastSquaresMethod.Approximate(FitType, _coeffs, xv);
                    values[1, i] = xv;
                    values[0, i] = yv;
                }
            }
            return values;
        }

        /// <summary>
        /// Produces a two-point segment. Vertical lines at the min, max or mean x run from the
        /// smallest to the largest y; horizontal lines at the min, max or mean y run from the
        /// smallest to the largest x. For points (1, 5), (3, 2), (5, 8), MinX gives x = 1 from y =
        /// 2 to 8, and AverageY gives y = 5 from x = 1 to 5.
        /// </summary>
        private double[,] ProcessValuesSimple(double[,] values)
        {
            int count = values.GetLength(1); 
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            double averX = 0;
            double averY = 0;
            for (int i = 0; i < count; i++)
            {
                double x = values[1, i];
                if (x < minX)
                    minX = x;
                if (x > maxX)
                    maxX = x;
                averX += x;

                double y = values[0, i];
                if (y < minY)
                    minY = y;
                if (y > maxY)
                    maxY = y;
                averY += y;
            }

            // With no points the averages become 0 / 0 = NaN and the extremes keep their MaxValue
            // and MinValue seeds.
            averX /= count;
            averY /= count;
            values = new double[2, 2];
            switch (FitType)
            {
                case FitType.MinX:
                    values[1, 0] = minX;
                    values[1, 1] = minX;
                    values[0, 0] = minY;
                    values[0, 1] = maxY;
                    break; 
                case FitType.MaxX:
                    values[1, 0] = maxX;
                    values[1, 1] = maxX;
                    values[0, 0] = minY;
                    values[0, 1] = maxY;
                    break; 
                case FitType.MinY:
                    values[1, 0] = minX;
                    values[1, 1] = maxX;
                    values[0, 0] = minY;
                    values[0, 1] = minY;
                    break;
                case FitType.MaxY:
                    values[1, 0] = minX;
                    values[1, 1] = maxX;
                    values[0, 0] = maxY;
                    values[0, 1] = maxY;
                    break;
                case FitType.AverageX:
                    values[1, 0] = averX;
                    values[1, 1] = averX;
                    values[0, 0] = minY;
                    values[0, 1] = maxY;
                    break;
                case FitType.AverageY:
                    values[1, 0] = minX;
                    values[1, 1] = maxX;
                    values[0, 0] = averY;
                    values[0, 1] = averY;
                    break;
            }
            return values;
        }

        /// <summary>
        /// Calculates fitted values for given x.
        /// </summary>
        /// <param name="value">X value to be approximated.</param>
        /// <returns>Approximated Y value.</returns>
        public double Aproximate(double value)
        {
            // Without coefficients this throws when ThrowException is set and returns NaN
            // otherwise.
            if (_coeffs == null)
            {
                FireException("Regression coefficients are not calculated.");
                return double.NaN;
            }
            return LeastSquaresMethod.Approximate(FitType, _coeffs, value);
        }
    }
}
