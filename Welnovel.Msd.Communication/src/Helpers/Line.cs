/*
 * Linear interpolation and extrapolation through two points, offered as static helpers or as an
 * instance that stores the slope and the first point.
 */
namespace Welnovel.Msd.Communication.Helpers
{
    public class Line
    {
        private readonly double _x;
        private readonly double _y;
        private readonly double _k;

        /// <summary>
        /// Equal x coordinates give an infinite or NaN slope rather than an exception.
        /// </summary>
        private static double K(double x1, double y1, double x2, double y2)
        {
            return (y2 - y1) / (x2 - x1);
        }

        public static double X2Y(double x1, double y1, double x2, double y2, double x)
        {
            return (x - x1) * K(x1, y1, x2, y2) + y1;
        }

        public double X2Y(double x)
        {
            // Through (0,1) and (2,5) the slope is 2, so X2Y(3) = 3*2+1 = 7 and Y2X(7) = 3.
            return (x - _x) * _k + _y;
        }

        public static double Y2X(double x1, double y1, double x2, double y2, double y)
        {
            return (y - y1) / K(x1, y1, x2, y2) + x1;
        }

        public double Y2X(double y)
        {
            return (y - _y) / _k + _x;
        }

        public Line(double x1, double y1, double x2, double y2)
        {
            _k = K(x1, y1, x2, y2);
            _x = x1;
            _y = y1;
        }
    }
}
