/*
 * Samples y = f(x) at SampleCount evenly spaced x values from Min to Max. f comes from the
 * delegate or, when none is set, from JavaScript code. Setting either source clears the error
 * state and resamples. The first evaluation error stops further evaluation, and the remaining
 * points are filled with NaN.
 */
using System;
using System.Windows;

using C1.WPF.C1Chart;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents series of points where value2 = f(value1). 
    /// </summary>
    public class YFunctionSeries : FunctionSeries
    {
        private Func<double, double> _func;
        private string _funcJS;
        /// <summary>
        /// Reset only by setting Function or FunctionCode; while false, UpdateData skips
        /// evaluation.
        /// </summary>
        private bool _validCode = true;
        private string _codeError = "";

        /// <summary>
        /// Gets or sets function of one real valued argument.
        /// </summary>
        public Func<double, double> Function
        {
            get { return _func; }
            set
            {
                if (_func != value)
                {
                    _func = value;
                    _validCode = true;
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets function code in JavaScript of one real valued argument.
        /// </summary>
        public string FunctionCode
        {
            get { return _funcJS; }
            set
            {
                if (_funcJS != value)
                {
                    _funcJS = value;
                    _validCode = true;
                    // The code is first tried once with argument 0 to record any error. UpdateData
                    // then overwrites that message when it samples.
                    this._codeError = GetErrorString(_funcJS);
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets function code error.
        /// </summary>
        public string FunctionCodeError
        {
            get
            {
                return _codeError;
            }
            private set
            {
                if (_codeError != value)
                {
                    _codeError = value;
                }
            }
        }

        /// <summary>
        /// Recalculates funtion values.
        /// </summary>
        public override void UpdateData()
        {
            // With no function source, the previous values are left as they are.
            if (_func == null && String.IsNullOrEmpty(_funcJS))
            {
                return;
            }

            int count = SampleCount;
            double[] xValues = new double[count];
            double[] yValues = new double[count];
            // For Min 0, Max 1 and the default 100 samples the step is 1/99, so the last x is 1.
            double step = (Max - Min) / (count - 1);

            for (int i = 0; i < count; i++)
            {
                xValues[i] = Min + step * i;
                if (_validCode)
                {
                    string errmsg = "";
                    yValues[i] = CalculateValue(_func, _funcJS, xValues[i], out errmsg);
                    // Each evaluated point overwrites the message, but evaluation stops after the
                    // first error, so that error is the one kept.
                    _codeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        _validCode = false;
                    }
                }
                else
                {
                    yValues[i] = double.NaN;
                }
            }

            ValuesSource = yValues;
            XValuesSource = xValues;
        }
    }
}
