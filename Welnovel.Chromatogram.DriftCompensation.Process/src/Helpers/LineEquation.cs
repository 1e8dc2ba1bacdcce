/*
 * Builds a straight line through two points from their slope and the first point, then gives Y for
 * any X on that line.
 */
using System;

namespace Welnovel.Chromatogram.DriftCompensation.Process.Helpers
{
    /// <summary>
    /// 根据两个点形成直线方程,并存在X轴的判断方法
    /// </summary>
    public class LineEquation
    {
        /// <param name="x1">第1个点的X坐标</param>
        /// <param name="y1">第1个点的Y坐标</param>
        /// <param name="x2">第2个点X坐标</param>
        /// <param name="y2">第2个点的Y坐标</param>
        public LineEquation(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            // When both points share an X, the slope is set to 0, so X2Y returns y1 for every x
            // rather than dividing by zero.
            if (Math.Abs(dx - 0) > double.Epsilon)
            {
                _k = (y2 - y1) / dx;
            }
            else
            {
                _k = 0;
            }
            _x1 = x1;
            _y1 = y1;
        }
        /// <summary>
        /// 给出X坐标的值，给出Y坐标的值.
        /// </summary>
        public double X2Y(double x)
        {
            // Points (0,1) and (2,5) give k=2, so X2Y(3)=2*3+1=7.
            return _k * (x - _x1) + _y1;
        }
        private readonly double _k, _x1, _y1;
    }
}
