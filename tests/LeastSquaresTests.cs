/*
 * Fits exact data with LeastSquaresMethod and checks that the known coefficients come back. The
 * cases are a line, a quadratic, an exponential, a fit held to a given intercept, and three inputs
 * the solver rejects. Fit builds y from f at each x and passes a coefficient array that the solver
 * fills in.
 */
using System;
using System.Linq;
using C1.WPF.C1Chart.Extended;
using Xunit;

namespace C1.Tests
{
	// 011's least squares fitting (the trend line's math), which runs without WPF.
	public class LeastSquaresTests
	{
		static double[] Fit(FitType fit, int nt, double[] x, Func<double, double> f, bool zero = false, double intercept = 0)
		{
			double[] y = x.Select(f).ToArray();
			// The array has at least two slots even when fewer terms are asked for. Its c[0] is
			// preset to the intercept, which the zero-intercept case expects to find unchanged.
			double[] c = new double[Math.Max(nt, 2)];
			c[0] = intercept;
			LeastSquaresMethod.SolveLeastSquares(x.Length, x, y, nt, c, fit, zero);
			return c;
		}

		static readonly double[] X = { 1, 2, 3, 4, 5, 6 };

		[Fact]
		public void Line()
		{
			double[] c = Fit(FitType.Polynom, 2, X, x => 3 - 2 * x);
			Assert.Equal(3, c[0], 9);
			Assert.Equal(-2, c[1], 9);
		}

		[Fact]
		public void Polynomial()
		{
			double[] c = Fit(FitType.Polynom, 3, X, x => 1 + 0.5 * x - 0.25 * x * x);
			Assert.Equal(1, c[0], 8);
			Assert.Equal(0.5, c[1], 8);
			Assert.Equal(-0.25, c[2], 8);
		}

		[Fact]
		public void Exponential()
		{
			double[] c = Fit(FitType.Exponent, 2, X, x => 3 * Math.Exp(0.4 * x));
			Assert.Equal(3, c[0], 8);
			Assert.Equal(0.4, c[1], 8);
			// Approximate evaluates the fitted curve at x = 7, which gives 3·e^(0.4·7) = 3·e^2.8.
			Assert.Equal(3 * Math.Exp(2.8), LeastSquaresMethod.Approximate(FitType.Exponent, c, 7), 6);
		}

		[Fact]
		public void ZeroInterceptKeepsGivenIntercept()
		{
			// The fit goes through the given intercept; the solved terms follow it, coefficient i for x^i.
			double[] c = Fit(FitType.Polynom, 3, X, x => 5 + 2 * x + x * x, zero: true, intercept: 5);
			Assert.Equal(new[] { 5.0, 2.0, 1.0 }, c.Select(v => Math.Round(v, 8)));
		}

		[Fact]
		public void IncompatibleDataThrows()
		{
			// For x = 1..3, y = x - 3 gives -2, -1 and 0, none of them positive as an exponential
			// curve is.
			Assert.Throws<Exception>(() => Fit(FitType.Exponent, 2, X, x => x - 3));
			// Four polynomial terms are asked for from only three points.
			Assert.Throws<Exception>(() => Fit(FitType.Polynom, 4, new double[] { 1, 2, 3 }, x => x));
			// Three equal x values leave no spread to fix a slope from.
			Assert.Throws<Exception>(() => Fit(FitType.Polynom, 2, new double[] { 2, 2, 2 }, x => x));
		}
	}
}
