/*
 * Line through two points, evaluated at any x by X2Y; when both x values are equal the slope is 0,
 * so X2Y returns y1 for every x.
 */
using System;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Helpers
{
    public class LineEquation
    {
        private readonly double _k;
        private readonly double _x1;
        private readonly double _y1;

        public LineEquation(double x1, double y1, double x2, double y2)
        {
            var d = x2 - x1;
            if (Math.Abs(d - 0) > double.Epsilon)
            {
                _k = (y2 - y1) / d;
            }
            else
            {
                _k = 0;
            }
            _x1 = x1;
            _y1 = y1;
        }

        public double X2Y(double x)
        {
            return _k*(x - _x1) + _y1;
        }
    }
}
