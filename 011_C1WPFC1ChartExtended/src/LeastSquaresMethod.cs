/*
 * Fits y = f(x) to sample points by linear least squares and evaluates the fitted curve.
 * SolveLeastSquares drives the work. Exponential, logarithmic and power fits first take logarithms
 * of y, x or both, turning them into two-term straight-line fits. CreateBasis checks sizes and
 * fills one column per term, and either the Gauss path (normal equations with pivoting) or the
 * orthogonal path solves for the coefficients. Optional statistics come from the raw solution;
 * afterwards the coefficients are converted into the form Approximate expects. The solution array
 * is both input and output: a zero-intercept polynomial fit reads its fixed intercept from
 * solution[0].
 */
using System;
namespace C1.WPF.C1Chart.Extended
{
    internal class LeastSquaresMethod
    {
        /// <summary>
        /// Fills basis with powers of x, one column per term: 1, x, x², ... or, when zero is set,
        /// x, x², x³, ... with no constant column. For x = 2 and nt = 3 a row is 1, 2, 4 without
        /// zero and 2, 4, 8 with it; each column past the second is the previous one times x.
        /// </summary>
        private static void PolyCreateBasisFunctions(int np, int nt, double[] x, double[,] basis, bool zero)
        {
            for (int i = 0; i < np; i++)
            {
                if (zero)
                {
                    basis[i, 0] = x[i];
                    if (nt > 1)
                        basis[i, 1] = x[i] * x[i];
                }
                else
                {
                    basis[i, 0] = 1;
                    if (nt > 1)
                        basis[i, 1] = x[i];
                }
                for (int j = 2; j < nt; j++)
                    basis[i, j] = x[i] * basis[i, j - 1];
            }
        }

        // fourier fitting
        private static void FourierCreateBasisFunctions(int np, int nt, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                basis[i, 0] = 1;
                if (nt > 1)
                    basis[i, 1] = Math.Cos(x[i]);
                if (nt > 2)
                    basis[i, 2] = Math.Sin(x[i]);
                // From column 3 on, odd columns are cosines and even ones sines of harmonic n = (j
                // + 1) / 2, so column 3 is cos 2x, 4 is sin 2x and 5 is cos 3x. The Fourier branch
                // of Approximate relies on this same order.
                for (int j = 3; j < nt; j++)
                {
                    int n = (j + 1) / 2;
                    if (j % 2 == 1)
                        basis[i, j] = Math.Cos(n * x[i]);
                    else
                        basis[i, j] = Math.Sin(n * x[i]);
                }
            }
        }
        // power law fitting

        private static double PowerTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            double factor;
            // The sign of the first y sets factor to -1 or 1 so negative data can be fitted too.
            // Every y times factor must then be strictly positive, so a zero y or mixed signs
            // throws.
            factor = (y[0] < 0) ? -1 : 1;
            for (int i = 0; i < np; i++)
            {
                // Logarithms need positive x, so zero or negative x is rejected.
                if (x[i] <= 0)
                {
                    throw new Exception("Incompatible data: x values should be positive.");
                }
                double t = factor * y[i];
                if (t <= 0)
                    throw new Exception("Incompatible data: y values must all have the same sign.");
                // ln y = ln a + b·ln x turns y = a·x^b into a straight-line fit of ln(factor·y)
                // against ln x.
                xt[i] = Math.Log(x[i]);
                yt[i] = Math.Log(t);
            }
            return factor;
        }

        /// <summary>
        /// Two columns, 1 and the transformed x, so solution[0] is the log of the scale and
        /// solution[1] the exponent.
        /// </summary>
        private static void PowerCreateBasisFunctions(int np, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                basis[i, 0] = 1;
                basis[i, 1] = x[i];
            }
        }

        // exponential fitting
        private static double ExpoTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            for (int i = 0; i < np; i++)
            {
                xt[i] = x[i];
            }
            // The exponential fit keeps x and fits ln(factor·y) = c0 + c1·x, so y =
            // factor·e^c0·e^(c1·x). As with the power fit, every y must be nonzero and share the
            // sign of y[0].
            double factor = (y[0] < 0) ? -1 : 1;
            for (int i = 0; i < np; i++)
            {
                double t = factor * y[i];
                if (t <= 0)
                    throw new Exception("Incompatible data: for expo fit all Y values must have the same sign");
                yt[i] = Math.Log(t);
            }
            return factor;
        }

        private static void ExpoCreateBasisFunctions(int np, double[] x, double[,] Basis)
        {
            for (int i = 0; i < np; i++)
            {
                Basis[i, 0] = 1;
                Basis[i, 1] = x[i];
            }
        }

        // logarithmic fitting
        private static double LogTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            for (int i = 0; i < np; i++)
            {
                yt[i] = y[i];
            }
            // The logarithmic fit keeps y and replaces x by ln(factor·x), so every x must be
            // nonzero and share the sign of x[0].
            double factor = (x[0] < 0) ? -1 : 1;
            for (int i = 0; i < np; i++)
            {
                double t = factor * x[i];
                if (t <= 0)
                    throw new Exception("Incompatible data: for log fit all Y values must have the same sign");
                xt[i] = Math.Log(t);
            }
            return factor;
        }

        private static void LogCreateBasisFunctions(int np, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                // The column order is swapped compared with the other two-term fits: solution[0]
                // is the slope on ln x and solution[1] the intercept. The final step of
                // SolveLeastSquares relies on this order.
                basis[i, 0] = x[i];
                basis[i, 1] = 1;
            }
        }

        private static void CreateBasis(int np, double[] x, double[] y, int nt,
            double[] solution, double[,] basis,
            FitType fit, bool zero)
        {
            // Requires at least two points, at least one term and no more terms than points, since
            // fewer equations than unknowns cannot fix the coefficients.
            if (np < 2)
            {
                throw new Exception("Incompatible data: Less than 2 data points.");
            }
            if (nt < 1)
            {
                throw new Exception("Incompatible data: Less than 1 coefficient in the fit");
            }
            if (nt > np)
            {
                throw new Exception("Incompatible data: Number of data points less than number of terms");
            }
            // Clears the coefficients the solver will write. In a zero-intercept fit nt has
            // already been reduced, so solution[nt] and above are untouched here.
            for (int i = 0; i < nt; i++)
                solution[i] = 0;

            switch (fit)
            {
                case FitType.Polynom:
                    PolyCreateBasisFunctions(np, nt, x, basis, zero);
                    break;
                case FitType.Power:
                    PowerCreateBasisFunctions(np, x, basis);
                    break;
                case FitType.Exponent:
                    ExpoCreateBasisFunctions(np, x, basis);
                    break;
                case FitType.Logarithmic:
                    LogCreateBasisFunctions(np, x, basis);
                    break;
                case FitType.Fourier:
                    FourierCreateBasisFunctions(np, nt, x, basis);
                    break;
                // Any other fit type leaves the basis all zeros, so both solvers fail on it and
                // SolveLeastSquares throws.
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the augmented normal equations BᵀB·c = Bᵀy in a. a[i, j] is the dot product of
        /// basis columns i and j, and column nt holds column i dotted with y. Only j &gt;= i is
        /// summed and the symmetric entry is mirrored.
        /// </summary>
        private static void ComputeNormalEquations(int np, int nt,
             double[,] basis, double[] y, double[,] a)
        {
            int i, j, k;
            double t;
            for (i = 0; i < nt; i++)
            {
                t = 0;
                for (k = 0; k < np; k++)
                {
                    t = t + y[k] * basis[k, i];
                }
                a[i, nt] = t;
                for (j = i; j < nt; j++)
                {
                    t = 0;
                    for (k = 0; k < np; k++)
                    {
                        t = t + basis[k, j] * basis[k, i];
                    }
                    a[j, i] = t;
                    a[i, j] = t;
                }
            }
        }

        private static void NormalizeAndSolveGauss(int np, int nt, double[,] basis,
            double[] y, double[] solution)
        {
            double[,] a = new double[nt, nt + 1];
            ComputeNormalEquations(np, nt, basis, y, a);
            // With epsilon 0, the solve fails only when the largest remaining pivot candidate is
            // exactly zero.
            if (!SolveGauss(a, solution, 0))
            {
                throw new Exception("Incompatible data: No solution");
            }
        }

        // to solve the equations
        // a - array of size nrxnr+1 for the system of consistent linear equations
        // x - array of nr of dimension nr
        // epsilon - small quantity
        private static bool SolveGauss(double[,] a, double[] x, double epsilon)
        {
            // Gaussian elimination with partial pivoting on an nr × (nr + 1) augmented matrix,
            // which is overwritten in place. Each step swaps in the row with the largest magnitude
            // in column i and then clears that column below the diagonal. Returns false without
            // writing x when no pivot exceeds epsilon.
            int nr = a.GetLength(0);
            if (x.Length < nr || a.GetLength(1) < nr + 1)
            {
                throw new ArgumentException("Dimension of matrix is not correct.");
            }
            int i, j, pivot;
            double big, hold;
            bool retval = true;
            for (i = 0; i < nr; i++)
            {
                pivot = i;
                big = Math.Abs(a[i, i]);
                for (j = i + 1; j < nr; j++)
                    if (big < Math.Abs(a[j, i]))
                    {
                        big = Math.Abs(a[j, i]);
                        pivot = j;
                    }
                if (Math.Abs(big) > epsilon)
                {
                    // Swapping starts at column i because columns left of it are already zero in
                    // both rows.
                    for (j = i; j <= nr; j++)
                    {
                        hold = a[i, j];
                        a[i, j] = a[pivot, j];
                        a[pivot, j] = hold;
                    }
                    for (pivot = i + 1; pivot < nr; pivot++)
                    {
                        hold = a[pivot, i] / a[i, i];
                        a[pivot, i] = 0;
                        for (j = i + 1; j <= nr; j++)
                        {
                            a[pivot, j] -= hold * a[i, j];
                        }
                    }
                }
                else
                {
                    retval = false;
                    break;
                }
            }
            // Back substitution from the last row up: x[i] = (a[i, nr] − Σ a[i, j]·x[j] over j >
            // i) / a[i, i].
            if (retval)
                for (i = nr - 1; i >= 0; i--)
                {
                    x[i] = a[i, nr];
                    for (j = i + 1; j < nr; j++)
                        x[i] -= a[i, j] * x[j];
                    x[i] = x[i] / a[i, i];
                }
            return retval;
        }

        /// <summary>
        /// Solves a·x ≈ b for n rows and m columns by modified Gram–Schmidt on a copy of a, without
        /// forming normal equations. Column l, reduced against the earlier columns, becomes vector.
        /// Its squared length and its dot products with later columns form row l of an upper
        /// triangle packed in u, and its dot product with b goes into x[l]. Returns false if a
        /// column reduces to all zeros.
        /// </summary>
        private static bool SolveOrtho(int n, int m, double[,] a, double[] b, double[] x)
        {
            if (n <= 0 || m <= 0)
                return false;
            double[] vector = new double[n];
            double[,] a1 = new double[n, m];
            // Packed upper triangle of m(m + 1)/2 entries, row by row; for m = 3 the rows start at
            // indices 0, 3 and 5.
            double[] u = new double[m * (m + 1) / 2];
            double s;
            int i, j;
            for (i = 0; i < n; i++)
            {
                for (j = 0; j < m; j++)
                    a1[i, j] = a[i, j];
            }
            int k = -1;
            bool retval = true;
            int l;
            for (l = 0; l < m; l++)
            {
                double Vp = 0;
                for (i = 0; i < n; i++)
                {
                    s = vector[i] = a1[i, l];
                    Vp += s * s;
                }
                if (Vp == 0)
                {
                    retval = false;
                    break;
                }
                u[++k] = Vp;
                s = 0;
                for (i = 0; i < n; i++)
                    s += vector[i] * b[i];
                x[l] = s;
                for (j = l + 1; j < m; j++)
                {
                    s = 0;
                    for (i = 0; i < n; i++)
                        s += vector[i] * a1[i, j];

                    u[++k] = s;
                    // Subtracting the projection onto vector makes column j orthogonal to it
                    // before column j takes its own turn.
                    s /= Vp;
                    for (i = 0; i < n; i++)
                        a1[i, j] -= vector[i] * s;
                }
            }
            if (retval)
            {
                // Back substitution over the packed triangle. k starts at the last diagonal entry,
                // and k += jj − L1 moves it back by m − jj + 1, the length of the row above; for m
                // = 3, k goes 5, 3, 0. Each x[jj] is divided by its diagonal Vp because row jj
                // holds dot products with the unnormalized column.
                int L1 = m + 1;
                int jj = m;
                int h;
                double er;
                while (--jj >= 0)
                {
                    h = k - jj;
                    er = x[jj];
                    for (i = jj + 1; i < m; i++)
                        er -= u[i + h] * x[i];
                    x[jj] = er / u[k];
                    k += jj - L1;
                }
            }
            return retval;
        }

        /// <summary>
        /// Rebuilds each fitted value from the raw solution and the basis, then undoes the log
        /// transform for power and exponential fits. Variance accumulates the sum of squared
        /// residuals against the untransformed y. The logarithmic fit needs no undo because its y
        /// was never transformed.
        /// </summary>
        private static void ComputeStatistics(int np, int nt, double factor, double[] y,
            double[] solution, double[,] basis,
            double[] yfit, double[] Residuals, ref double StandardDeviation, ref double Variance,
            FitType Fit)
        {
            Variance = 0;
            for (int i = 0; i < np; i++)
            {
                yfit[i] = 0;
                for (int j = 0; j < nt; j++)
                {
                    yfit[i] = yfit[i] + solution[j] * basis[i, j];
                }
                switch (Fit)
                {
                    case FitType.Power:
                        yfit[i] = factor * Math.Exp(yfit[i]);
                        break;
                    case FitType.Exponent:
                        yfit[i] = factor * Math.Exp(yfit[i]);
                        break;
                    case FitType.Polynom:
                        // factor is the fixed intercept of a zero fit, else 0.
                        yfit[i] = yfit[i] + factor;
                        break;
                    default:
                        break;
                }
                Residuals[i] = y[i] - yfit[i];
                Variance = Variance + (Residuals[i] * Residuals[i]);
            }
            // StandardDeviation = sqrt(sum / (np − nt)). With as many terms as points no degrees
            // of freedom remain, so 0 is stored instead of dividing by zero.
            if (np == nt)
            {
                StandardDeviation = 0;
            }
            else
            {
                StandardDeviation = Math.Sqrt(Variance / (np - nt));
            }
        }

        /// <summary>
        /// Convenience form: no fitted values or residuals are collected and the Gauss path is
        /// used.
        /// </summary>
        public static void SolveLeastSquares(int np, double[] x, double[] y, int nt, double[] solution, FitType fit, bool zero)
        {
            double StandardDeviation = 0;
            double Variance = 0;
            SolveLeastSquares(np, x, y, nt, solution, fit, null, null, ref StandardDeviation, ref Variance, zero, false);
        }

        /// <summary>
        /// solution must hold the fitted coefficients; for exponential, logarithmic and power fits
        /// nt is overridden to 2. For a polynomial fit with zero set, solution[0] must already hold
        /// the fixed intercept. yfit and residuals need np entries each and are used only when both
        /// are given.
        /// </summary>
        public static void SolveLeastSquares(int np, double[] x, double[] y, int nt, double[] solution, FitType fit,
            double[] yfit, double[] residuals, ref double StandardDeviation, ref double Variance, bool zero, bool orto)
        {
            double factor = 0;
            var xr = x;
            var yr = y;
            // These three fits work on transformed copies so the caller's x and y stay unchanged;
            // factor carries the sign the transform used.
            if ((fit == FitType.Exponent) || (fit == FitType.Logarithmic) || (fit == FitType.Power))
            {
                nt = 2;
                xr = new double[np];
                yr = new double[np];
                switch (fit)
                {
                    case FitType.Power:
                        factor = PowerTransform(np, x, y, xr, yr);
                        break;
                    case FitType.Exponent:
                        factor = ExpoTransform(np, x, y, xr, yr);
                        break;
                    case FitType.Logarithmic:
                        factor = LogTransform(np, x, y, xr, yr);
                        break;
                    default:
                        break;
                }
            }
            // A zero polynomial fit solves for one term fewer, since its constant term is fixed
            // rather than fitted.
            if (zero && fit == FitType.Polynom)
            {
                factor = solution[0];
                nt--;
                // The terms are fitted to y less the fixed intercept, so the curve goes through it.
                yr = new double[np];
                for (int i = 0; i < np; i++)
                    yr[i] = y[i] - factor;
            }
            var basis = new double[np, nt];
            CreateBasis(np, xr, yr, nt, solution, basis, fit, zero);
            if (orto)
            {
                if (!SolveOrtho(np, nt, basis, yr, solution))
                    throw new Exception("Incompatible data: No solution.");
            }
            else
            {
                NormalizeAndSolveGauss(np, nt, basis, yr, solution);
            }
            // Statistics need the raw solution, so they run before the coefficients are converted
            // below.
            if (yfit != null && residuals != null)
            {
                ComputeStatistics(np, nt, factor, y, solution, basis, yfit, residuals,
                    ref StandardDeviation, ref Variance, fit);
            }
            // Converts the coefficients to the form Approximate uses. For power and exponential
            // fits, solution[0] becomes the scale factor·e^c0. For the logarithmic fit,
            // a·ln(factor·x) + b equals a·ln(x·factor·e^(b/a)), so solution[1] becomes
            // factor·e^(b/a); with a = 2, b = 2 and factor 1 that is e ≈ 2.718.
            switch (fit)
            {
                case FitType.Power:
                    solution[0] = factor * Math.Exp(solution[0]);
                    break;
                case FitType.Exponent:
                    solution[0] = factor * Math.Exp(solution[0]);
                    break;
                case FitType.Logarithmic:
                    solution[1] = factor * Math.Exp(solution[1] / solution[0]);
                    break;
                case FitType.Polynom:
                    if (zero)
                    {
                        // Shifts the fitted terms up one slot and puts the fixed intercept at
                        // index 0, giving the 1, x, x², ... order. This needs solution to be one
                        // longer than the number of fitted terms.
                        for (int i = solution.Length - 1; i > 0; i--)
                        {
                            solution[i] = solution[i - 1];
                        }
                        solution[0] = factor;
                    }
                    break;
            }
        }

        /// <summary>
        /// Evaluates the fitted curve at xvalue from converted coefficients. The polynomial branch
        /// builds Σ coeffs[i]·xⁱ with a running power; coeffs 1, 2, 3 at x = 2 give 1 + 4 + 12 =
        /// 17. The Fourier branch follows the basis column order.
        /// </summary>
        public static double Approximate(FitType fit, double[] coeffs, double xvalue)
        {
            double yvalue = 0;
            switch (fit)
            {
                case FitType.Polynom:
                    var x = 1.0;
                    for (var i = 0; i < coeffs.Length; i++)
                    {
                        if (i > 0)
                            x = x * xvalue;
                        yvalue += coeffs[i] * x;
                    }
                    break;
                case FitType.Power:
                    yvalue = coeffs[0] * Math.Pow(xvalue, coeffs[1]);
                    break;
                case FitType.Exponent:
                    yvalue = coeffs[0] * Math.Exp(xvalue * coeffs[1]);
                    break;
                // The logarithm's argument xvalue·coeffs[1] must be positive; Math.Log gives NaN
                // for negatives and negative infinity at zero.
                case FitType.Logarithmic:
                    yvalue = coeffs[0] * Math.Log(xvalue * coeffs[1]);
                    break;
                case FitType.Fourier:
                    yvalue = coeffs[0];
                    for (var i = 1; i < coeffs.Length; i++)
                    {
                        var x0 = (i + 1) / 2;
                        if (i % 2 == 1)
                            yvalue += coeffs[i] * Math.Cos(x0 * xvalue);
                        else
                            yvalue += coeffs[i] * Math.Sin(x0 * xvalue);
                    }
                    break;
            }
                    // Fit types without a branch here, such as the line types, yield 0.
                    return yvalue;
        }
    }
}
