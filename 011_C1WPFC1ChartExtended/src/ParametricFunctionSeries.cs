using System;
using C1.WPF.C1Chart;

namespace C1.WPF.C1Chart.Extended
{

    /// <summary>
    /// Represents parametric function series where function argument run in the range [min, max].
    /// </summary>
    public class ParametricFunctionSeries : FunctionSeries
    {
        private Func<double, double> _xfunc;
        private Func<double, double> _yfunc;
        private string _xfuncJS;
        private string _yfuncJS;

        private bool _xvalidCode = true;
        private bool _yvalidCode = true;

        private string _xcodeError = "";
        private string _ycodeError = "";


        /// <summary>
        /// Gets or sets function of one real valued argument returning element of X array.
        /// </summary>
        public Func<double, double> XFunction
        {
            get { return _xfunc; }
            set
            {
                if (_xfunc != value)
                {
                    _xfunc = value;
                    _xvalidCode = true;
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets function code in JavaScript of one real valued argument.
        /// </summary>
        public string XFunctionCode
        {
            get { return _xfuncJS; }
            set
            {
                // Unlike YFunctionSeries, the error string is not probed up front here. It is
                // filled only while sampling.
                if (_xfuncJS != value)
                {
                    _xfuncJS = value;
                    _xvalidCode = true;
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets X function code error.
        /// </summary>
        public string XFunctionCodeError
        {
            get { return _xcodeError; }
            private set
            {
                if (_xcodeError != value)
                {
                    _xcodeError = value;
                }
            }
        }

    /// <summary>
    /// Gets or sets function of one real valued argument returning element of Y array.
    /// </summary>
        public Func<double, double> YFunction
        {
            get { return _yfunc; }
            set
            {
                if (_yfunc != value)
                {
                    _yfunc = value;
                    _yvalidCode = true;
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets function code in JavaScript of one real valued argument.
        /// </summary>
        public string YFunctionCode
        {
            get { return _yfuncJS; }
            set
            {
                if (_yfuncJS != value)
                {
                    _yfuncJS = value;
                    _yvalidCode = true;
                    this.UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets Y function code error.
        /// </summary>
        public string YFunctionCodeError
        {
            get { return _ycodeError; }
            private set
            {
                if (_ycodeError != value)
                {
                    _ycodeError = value;
                }
            }
        }

        /// <summary>
        /// Recalculates function values.
        /// </summary>
        public override void UpdateData()
        {
            int count = SampleCount;
            double[] xValues = new double[count];
            double[] yValues = new double[count];
            double step = (Max - Min) / (count - 1);

            for (int i = 0; i < count; i++)
            {
                // The last parameter is set to Max exactly, so floating-point accumulation cannot
                // make the endpoint fall short.
                double param = i == count - 1 ? Max : Min + step * i;

                // X and Y are tracked independently. A failure in one function sets only that
                // coordinate to NaN for the remaining samples.
                if (_xvalidCode)
                {
                    string errmsg = "";
                    xValues[i] = CalculateValue(_xfunc, _xfuncJS, param, out errmsg);
                    this.XFunctionCodeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        _xvalidCode = false;
                    }
                }
                else
                {
                    xValues[i] = double.NaN;
                }

                if (_yvalidCode)
                {
                    string errmsg = "";
                    yValues[i] = CalculateValue(_yfunc, _yfuncJS, param, out errmsg);
                    this.YFunctionCodeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        _yvalidCode = false;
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
