using System;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents base class for all function series.
    /// </summary>
    public abstract class FunctionSeries : XYDataSeries
    {
        /// <summary>
        /// Identifies the <see cref="Min"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(FunctionSeries),
            new PropertyMetadata(0.0, OnDPChanged));

        /// <summary>
        /// Identifies the <see cref="Max"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(FunctionSeries),
            new PropertyMetadata(1.0, OnDPChanged));

        /// <summary>
        /// Identifies the <see cref="SampleCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SampleCountProperty =
            DependencyProperty.Register("SampleCount", typeof(int), typeof(FunctionSeries),
            new PropertyMetadata(100, OnDPChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionSeries"/> class. 
        /// </summary>
        public FunctionSeries()
        {
            // NaN samples, such as those produced by failed or infinite evaluations, are skipped
            // when drawing rather than breaking the series.
            Display = SeriesDisplay.SkipNaN;
        }

        /// <summary>
        /// Recalculates series values.
        /// </summary>
        public abstract void UpdateData();

        /// <summary>
        /// Gets or sets a values representing lower bound of calculation interval.
        /// </summary>
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Gets or sets a values representing upper bound of calculation interval.
        /// </summary>
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value representing count of sample points.
        /// </summary>
        public int SampleCount
        {
            get { return (int)GetValue(SampleCountProperty); }
            set { SetValue(SampleCountProperty, value); }
        }

        /// <summary>
        /// Determines if exception must be thrown when function contains errors.
        /// </summary>
        public bool ThrowException
        {
            get;
            set;
        }

        /// <summary>
        /// Method processing dependency properties changed event.
        /// </summary>
        /// <param name="obj">Object which dependency property changed.</param>
        /// <param name="args">Property changed event arguments.</param>
        protected static void OnDPChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Every registered property change recomputes the whole series, so setting Min, Max
            // and SampleCount one after another recalculates three times.
            FunctionSeries fs = (FunctionSeries)obj;
            fs.UpdateData();
        }

        /// <summary>
        /// Throws exception if <see cref="ThrowException"/> is set.
        /// </summary>
        /// <param name="message">Message of exception.</param>
        protected void FireException(string message)
        {
            // When ThrowException is false this does nothing and the caller carries on with its
            // own fallback value.
            if (ThrowException)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Validates the result asuring it is not infinite.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <returns>If value is infinite NaN returned, value otherwise.</returns>
        protected static double ValidateValue(double value)
        {
            // Infinite results are turned into NaN so the series display skips them instead of
            // plotting unbounded coordinates.
            if (double.IsInfinity(value))
            {
                value = double.NaN;
            }
            return value;
        }

        /// <summary>
        /// Calculates function value for given parameter.
        /// </summary>
        /// <param name="func">Delegate to be invoked.</param>
        /// <param name="funcJS">String containing JavaScript code of function.</param>
        /// <param name="parameter">Double value of function parameter.</param>
        /// <param name="errmsg">If exception has been thrown during evaluation and
        /// <see cref="ThrowException"/> is set to false returns exception's message, empty string otherwise.</param>
        /// <returns>Function calculated value.</returns>
        protected double CalculateValue(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            double result = double.NaN;
            errmsg = "";

            // With ThrowException set, evaluation errors propagate to the caller; otherwise they
            // are caught and reported through errmsg with a NaN result.
            if (this.ThrowException)
            {
                result = CalculateValueInternal(func, funcJS, parameter, out errmsg);
            }
            else
            {
                try
                {
                    result = CalculateValueInternal(func, funcJS, parameter, out errmsg);
                }
                catch (Exception e)
                {
                    result = double.NaN;
                    errmsg = e.Message;
                }
            }
            return ValidateValue(result);
        }

        /// <summary>
        /// Internal method for calculation function values.
        /// </summary>
        /// <param name="func">The delegate.</param>
        /// <param name="funcJS">The function body in JavaScript.</param>
        /// <param name="parameter">The parameter value.</param>
        /// <param name="errmsg">The error message.</param>
        /// <returns>Function calculated value.</returns>
        private double CalculateValueInternal(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            errmsg = "";
            // A compiled delegate takes precedence over script code when both are set.
            if (func != null)
            {
                return func(parameter);
            }
            else if (!string.IsNullOrEmpty(funcJS))
            {
                string jsf = CreateJS(funcJS, parameter);
                object res = Utils.EvalJS(jsf);

                // The script wrapper returns the caught error message as a string, so any
                // non-double result is treated as an error and its string value becomes errmsg.
                if (res is double)
                {
                    return (double)res;
                }
                else
                {
                    errmsg = res as string;
                    return double.NaN;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// The body runs inside a function of parameter "val" and inside try/catch, so a script
        /// error comes back as its message text instead of being thrown. Doubled braces are literal
        /// braces for string.Format.
        /// </summary>
        private static string js_proto = "function f(val){{  try{{ {0};}}  catch(e) {{ return e.message;}}}}f({1});";

        private static string CreateJS(string funcJS, double parameter)
        {
            // A plain expression such as "val*val" is turned into "return val*val". Any code
            // already containing the word "return" is left unchanged.
            if (!funcJS.Contains("return"))
            {
                funcJS = "return " + funcJS;
            }
            // Invariant culture keeps the parameter written with a dot decimal separator, so for
            // example 0.5 does not become "0,5", which the script would read as two arguments.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,  js_proto, funcJS, parameter);
        }


        /// <summary>
        /// Gets error message for given javascript code of function. null is returned if error is not detected.
        /// </summary>
        /// <param name="funcJS">Function code in JavaScript.</param>
        /// <returns>Error message.</returns>
        protected string GetErrorString(string funcJS)
        {
            // This probes the code once with val = 0. Errors that only occur for other values are
            // reported later by the sampling loop.
            if (!string.IsNullOrEmpty(funcJS))
            {
                try
                {
                    object result = Utils.EvalJS(CreateJS(funcJS, 0.0));
                    return  result as string;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
            // Empty or null code yields an empty string, not null.
            return "";
        }
    }
}
