/*
 * Polynomial helpers with coefficients in ascending power order, so coefficient i multiplies x^i.
 * CalcCoeffs fits a least-squares polynomial to points by building the normal equations and
 * solving them with Matrix.GaussJordanElimination. CalcValue and CalcDerivative evaluate a
 * polynomial, and CalcInvValue uses both to find an x for a given y by Newton's method.
 * IsMonotonic samples a polynomial over a range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    public static class Polynomial
    {
        public static double CalcValue(IEnumerable<double> coeffs, double x)
        {
            // Math.Pow(x, 0) is 1 even at x = 0, so the constant term is always counted. Example:
            // coefficients {1, 2, 3} at x = 2 give 1 + 4 + 12 = 17.
            return coeffs.Select((coeff, index) => coeff*Math.Pow(x, index)).Sum();
        }

        public static double CalcDerivative(IEnumerable<double> coeffs, double x)
        {
            // The constant term (index 0) is taken as 0, so the x^-1 term adds nothing even when x
            // is 0.
            return coeffs
                .Select((coeff, index) => index == 0 ? 0.0 : coeff*index*Math.Pow(x, index - 1))
                .Sum();
        }

        /// <summary>
        /// On entry a zero coefficient is held at zero and any other, such as the NaN the public
        /// overload uses, is fitted. addMatrix[k] sums x^k over the points and multiplyMatrix[k]
        /// sums x^k * y; normal-matrix entry (row, col) is addMatrix[row + col]. Rows and columns
        /// of held coefficients stay zero, so elimination skips them and they are not copied back.
        /// </summary>
        private static void CalcCoeffs(IEnumerable<KeyValuePair<double, double>> points, ref double[] coeffs)
        {
            var addMatrix = new double[coeffs.Length*2 - 1];
            var multiplyMatrix = new double[coeffs.Length];
            foreach (var point in points)
            {
                for (var addIndex = 0; addIndex < addMatrix.Length; addIndex++)
                {
                    addMatrix[addIndex] += Math.Pow(point.Key, addIndex);
                }
                for (var multiplyIndex = 0; multiplyIndex < multiplyMatrix.Length; multiplyIndex++)
                {
                    multiplyMatrix[multiplyIndex] += Math.Pow(point.Key, multiplyIndex) * point.Value;
                }
            }
            var matrix1 = new Matrix(coeffs.Length, coeffs.Length);
            var matrix2 = new Matrix(coeffs.Length);
            for (var row = 0; row < coeffs.Length; row++)
            {
                if (coeffs[row].IsZero())
                {
                    continue;
                }
                for (var col = 0; col < coeffs.Length; col++)
                {
                    if (coeffs[col].IsZero())
                    {
                        continue;
                    }
                    matrix1[row, col] = addMatrix[row + col];
                }
                matrix2[row, 0] = multiplyMatrix[row];
            }
            // After elimination matrix2 holds the solved coefficients.
            matrix1.GaussJordanElimination(matrix2);
            for (var col = 0; col < coeffs.Length; col++)
            {
                if (coeffs[col].IsZero())
                {
                    continue;
                }
                coeffs[col] = matrix2[col, 0];
            }
        }

        /// <summary>
        /// Fits the given degree and retries one degree lower whenever the highest coefficient
        /// comes out exactly zero; returns an empty array when no degree works. fromZero holds the
        /// constant term at zero so the curve passes through the origin. Example: with fromZero and
        /// degree 0 the only coefficient is held at zero, so the result is empty.
        /// </summary>
        public static double[] CalcCoeffs(IEnumerable<KeyValuePair<double, double>> points, int degree, bool fromZero)
        {
            for (; degree >= 0; degree--)
            {
                var coeffs = new double[degree + 1];
                for (var coeffIndex = 0; coeffIndex < coeffs.Length; coeffIndex++)
                {
                    coeffs[coeffIndex] = Double.NaN;
                }
                if (fromZero)
                {
                    coeffs[0] = 0;
                }
                CalcCoeffs(points, ref coeffs);
                if (!coeffs[degree].IsZero())
                {
                    return coeffs;
                }
            }
            return new double[] { };            
        }
		
        /// <summary>
        /// Samples from 'from' to 'to' in steps of step, which must be positive for the loop to
        /// end. The first two samples fix the direction, and each later step must move strictly
        /// that way, so a flat stretch inside the range returns false.
        /// </summary>
        public static bool IsMonotonic(IEnumerable<double> coeffs, double from, double to, double step) 
		{
			var value1 = CalcValue(coeffs, from);
            var from2 = from + step;
			var value2 = CalcValue(coeffs, from2);
            var increase = value2 >= value1; 
			for (; from2 <= to; from2 += step)
            {
				value2 = CalcValue(coeffs, from2);
				if (increase) 
				{
					if (value2 <= value1)
					{
						return false;
					}					
				}
				else
				{
					if (value2 >= value1)
					{
						return false;
					}
				}
				value1 = value2;
			}					
			return true;
		}
        
        /// <summary>
        /// Newton's method: repeats x1 = x0 - f(x0) / f'(x0) until two estimates differ by at most
        /// epsilon. The iteration cap is 1 / epsilon, limited to Int32.MaxValue and at least 10000;
        /// running out returns NaN. A NaN estimate ends the loop at once and is returned.
        /// </summary>
        private static double GaussNewtonTangents(Func<double, double> func, Func<double, double> dfunc, double x0, double epsilon = Single.Epsilon)
        {
            var iterations = Math.Max(10000, (int)Math.Min(Int32.MaxValue, 1 / epsilon));
            var x1 = x0 - func(x0) / dfunc(x0);
            while (Math.Abs(x0 - x1) > epsilon)
            {
                x0 = x1;
                x1 = x1 - func(x1) / dfunc(x1);
                if (--iterations <= 0)
                {
                    return Double.NaN;
                }
            }
            return x1;            
        }

        public static double CalcInvValue(this IEnumerable<double> coeffs, double y, double x0, double epsilon = Single.Epsilon)
        {
            // ToArray copies, so subtracting y from the constant term leaves the caller's
            // coefficients alone, and solving p(x) - y = 0 gives p(x) = y. At least one
            // coefficient is needed.
            var array = coeffs.ToArray();
            array[0] -= y;
            return GaussNewtonTangents(x => CalcValue(array, x), x => CalcDerivative(array, x), x0, epsilon);
        }
    }
}
