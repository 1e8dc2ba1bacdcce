/*
 * Evaluates a calibration polynomial and inverts it. Coefficients come in ascending order of
 * power, c0 + c1·x + c2·x² + c3·x³, where x is the concentration and y the analytical signal. X2Y
 * sums the terms directly. Y2X trims zero coefficients from the top, chooses a closed-form solver
 * by the remaining degree, up to cubic, and returns a concentration only when exactly one real
 * root exists; otherwise it returns NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Полиномиальная калибровочная функция
    /// </summary>
    internal static class PolynomialCalibration
    {
        #region Форвардная функция

        /// <summary>
        /// Пересчет концентрации в аналитический сигнал
        /// </summary>
        public static double X2Y(IEnumerable<double> coeffs, double x)
        {
            double res = 0D;
            double i = 1;
            foreach (double coeff in coeffs)
            {
                // i holds x raised to the current power. For example, coefficients {1, 2, 3} at x
                // = 2 give 1 + 2·2 + 3·4 = 17; an empty sequence gives 0.
                res += coeff*i;
                i *= x;
            }
            return res;
        }

        #endregion

        #region Обратная функция

        private static double Asinh(double x)
        {
            // Logarithmic form of the inverse hyperbolic sine, defined for every real x.
            return Math.Log(x + Math.Sqrt(x*x + 1));
        }

        private static double Acosh(double x)
        {
            // Logarithmic form of the inverse hyperbolic cosine. For -1 < x < 1 the square root is
            // NaN, so the result is NaN.
            return Math.Log(x + Math.Sqrt(x*x - 1));
        }

        private static double[] Y2Xpow3(IList<double> coeffs, double y)
        {
            var res = new double[] {};
            // Only a genuine cubic is solved; the wrong number of coefficients or a zero leading
            // one returns an empty array.
            if (coeffs.Count != 4 || coeffs[3].IsZero())
                return res;
            //http://kvodo.ru/kubicheskoe-uravnenie.html
            //http://ru.wikipedia.org/wiki/%D0%9A%D1%83%D0%B1%D0%B8%D1%87%D0%B5%D1%81%D0%BA%D0%BE%D0%B5_%D1%83%D1%80%D0%B0%D0%B2%D0%BD%D0%B5%D0%BD%D0%B8%D0%B5
            double a2 = coeffs[2]/coeffs[3];
            double a1 = coeffs[1]/coeffs[3];
            // Dividing by c3 and moving y across turns c3x³ + c2x² + c1x + c0 = y into the monic
            // form x³ + a2x² + a1x + a0 = 0.
            double a0 = (coeffs[0] - y)/coeffs[3];
            double q = (a2*a2 - 3*a1)/9;
            double r = (2*a2*a2*a2 - 9*a2*a1 + 27*a0)/54;
            double q3 = q*q*q;
            // The sign of d = q³ − r² decides the branch: positive means three real roots,
            // negative means one, and exactly zero means a repeated root.
            double d = q3 - r*r;
            if (d > 0)
            {
                //Три действительных решения
                Array.Resize(ref res, 3);
                // d > 0 means q³ > r² ≥ 0, so q is positive, and both Sqrt(q) and the Acos
                // argument stay within range.
                double t = Math.Acos(r/Math.Sqrt(q3))/3;
                res[0] = -2*Math.Sqrt(q)*Math.Cos(t) - a2/3;
                res[1] = -2*Math.Sqrt(q)*Math.Cos(t + 2*Math.PI/3) - a2/3;
                res[2] = -2*Math.Sqrt(q)*Math.Cos(t - 2*Math.PI/3) - a2/3;
            }
            else if (d < 0)
            {
                //Одно действительного решения
                Array.Resize(ref res, 1);
                // With a single real root, the sign of q selects the cosh form for q > 0, the sinh
                // form for q < 0, or a plain cube root for q = 0.
                if (q > 0)
                {
                    double a = Acosh(Math.Abs(r)/Math.Sqrt(q3))/3;
                    res[0] = -2*Math.Sign(r)*Math.Sqrt(q)*Math.Cosh(a) - a2/3;
                }
                else if (q < 0)
                {
                    double a = Asinh(Math.Abs(r)/Math.Sqrt(Math.Abs(q3)))/3;
                    res[0] = -2*Math.Sign(r)*Math.Sqrt(Math.Abs(q))*Math.Sinh(a) - a2/3;
                }
                else
                {
                    double v = a0 - a2*a2*a2/27;
                    // Math.Pow returns NaN for a negative base with a fractional exponent, so the
                    // cube root is taken of |v| and the sign is put back.
                    res[0] = -Math.Sign(v)*Math.Pow(Math.Abs(v), 0.3333333333333333333333333333) - a2/3;
                }
            }
            else
            {
                //Два решения
                Array.Resize(ref res, 2);
                // Example: x³ − 3x + 2 gives q = 1, r = 1 and d = 0, so the roots are −2·1 − 0 =
                // −2 and the double root 1. Two distinct values remain, which Y2X turns into NaN.
                res[0] = -2*Math.Sign(r)*Math.Sqrt(q) - a2/3;
                res[1] = Math.Sign(r)*Math.Sqrt(q) - a2/3;
                if (res[0].IsEqual(res[1]))
                    Array.Resize(ref res, 1);
            }
            return res;
        }

        private static double[] Y2Xpow2(IList<double> coeffs, double y)
        {
            var res = new double[] {};
            if (coeffs.Count != 3)
                return res;
            double c = coeffs[2];
            double b = coeffs[1];
            double a = coeffs[0] - y;
            // Solves c·x² + b·x + (c0 − y) = 0. A negative discriminant returns an empty array,
            // meaning no real concentration.
            double d = b*b - 4*c*a;
            if (d >= 0)
            {
                Array.Resize(ref res, 2);
                res[0] = (-b - Math.Sqrt(d))/(2*c);
                res[1] = (-b + Math.Sqrt(d))/(2*c);
                // Equal roots collapse to one. For coefficients {0, 0, 1} and y = 4, the roots −2
                // and 2 both stay, two results.
                if (res[0].IsEqual(res[1]))
                    Array.Resize(ref res, 1);
            }
            return res;
        }

        private static double[] Y2Xpow1(IList<double> coeffs, double y)
        {
            var res = new double[] {};
            if (coeffs.Count != 2)
                return res;
            double b = coeffs[1];
            double a = coeffs[0] - y;
            Array.Resize(ref res, 1);
            // Example: coefficients {1, 2} and y = 7 give a = −6, so x = 6 / 2 = 3.
            res[0] = -a/b;
            return res;
        }

        /// <summary>
        /// Вычисляет концентрацию, соответствующую указанному аналитическому сигналу
        /// </summary>
        public static double Y2X(IEnumerable<double> coeffs, double y)
        {
            // Only zeros at the top are dropped: {5, 2, 0, 0} becomes the line {5, 2}, while {1,
            // 0, 3} stays quadratic because its zero is inside.
            var usableCoeffs = coeffs
                .Reverse()
                .SkipWhile(coeff => coeff.IsZero())
                .Reverse()
                .ToArray();
            double[] res;
            switch (usableCoeffs.Length)
            {
                case 4:
                    res = Y2Xpow3(usableCoeffs, y);
                    break;
                case 3:
                    res = Y2Xpow2(usableCoeffs, y);
                    break;
                case 2:
                    res = Y2Xpow1(usableCoeffs, y);
                    break;
                case 1:
                    res = new[] {usableCoeffs[0]};
                    break;
                default:
                    res = new double[] {};
                    break;
            }
            // Only a unique real root counts. None, two or three roots yield NaN (for example ±2
            // for x² = 4), as do zero or more than four usable coefficients.
            return res.Length == 1 ? res[0] : Double.NaN;
        }

        #endregion
    }
}
