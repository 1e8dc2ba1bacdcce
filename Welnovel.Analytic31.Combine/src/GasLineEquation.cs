/*
 * A straight line through two points, evaluated as y = k(x − beginX) + beginY; e.g. (2, 1) and (4,
 * 5) give k = 2 and X2Y(3) = 3.
 */
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GasLineEquation
    {
        readonly double _k;
        readonly double _beginX;
        readonly double _beginY;

        public GasLineEquation(double beginX, double beginY, double endX, double endY)
        {
            var deltaX = endX - beginX;
            // Equal X values give slope 0, so every x then maps to beginY.
            _k = Math.Abs(deltaX - 0) > double.Epsilon ? (endY - beginY) / deltaX : 0;
            _beginX = beginX;
            _beginY = beginY;
        }

        public double X2Y(double x)
        {
            return _k*(x - _beginX) + _beginY;
        }
    }
}
