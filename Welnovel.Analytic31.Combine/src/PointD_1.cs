/*
 * Holds a line as slope K (stored in X) and intercept B (stored in Y), evaluates it with GetY and
 * builds it by a least-squares fit.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
   public struct PointD_1
    {
        public double X;
        public double Y;

        public PointD_1(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double K { get { return X; } }
        public double B { get { return Y; } }

        public double GetY(double valueX)
        {
            return K*valueX + B;
        }

        /// <summary>
        /// Only the first min(x.Count, y.Count) pairs are used, so x {0,1,2} with y {1,3,5} gives k
        /// 2 and b 1, and equal y values force k to 0.
        /// </summary>
        public static PointD_1 CalcLinear(IList<double> x, IList<double> y)
        {
            var count = Math.Min(x.Count, y.Count);
            double xy = 0, x_ = 0, y_ = 0, x2 = 0;
            var allYIsEqual = true;
            for (var i = 0; i < count; i++)
            {
                allYIsEqual &= y[i].IsEqual(y[0], 1e-15);
                xy += x[i]*y[i];
                x_ += x[i];
                y_ += y[i];
                x2 += x[i]*x[i];
            }

            var k = allYIsEqual ? 0 : (count*xy - x_*y_)/(count*x2 - x_*x_);
            var b = (y_*x2 - x_*xy)/(count*x2 - x_*x_);

            return new PointD_1(k, b);
        }
    }
}
