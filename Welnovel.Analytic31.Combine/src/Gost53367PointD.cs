/*
 * Fits a least-squares straight line and stores its slope in X and its intercept in Y, so K and B
 * read them back and GetY evaluates the line.
 */
using System;
using System.Collections.Generic;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public struct Gost53367PointD
    {
        public double X;
        public double Y;

        public Gost53367PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double K => X;
        public double B => Y;
        public double GetY(double valueX) => K * valueX + B;

        public static Gost53367PointD CalcLinear(IList<double> x, IList<double> y)
        {
            int n = Math.Min(x.Count, y.Count);
            double xy = 0.0;
            double sumX = 0.0;
            double sumY = 0.0;
            double x2 = 0.0;
            bool equal = true;
            for (int i = 0; i < n; i++)
            {
                // If every y matches y[0] within 1e-15, the slope is forced to 0 and b reduces to
                // that constant.
                equal &= y[i].IsEqual(y[0], 1e-15);
                xy += x[i] * y[i];
                sumX += x[i];
                sumY += y[i];
                x2 += x[i] * x[i];
            }
            // For x={1,2,3}, y={2,4,6}: n=3, xy=28, sumX=6, sumY=12, x2=14, so k=12/6=2 and
            // b=0/6=0; identical x values give a zero denominator.
            double k = equal ? 0 : (n * xy - sumX * sumY) / (n * x2 - sumX * sumX);
            double b = (sumY * x2 - sumX * xy) / (n * x2 - sumX * sumX);
            return new Gost53367PointD(k, b);
        }
    }
}
