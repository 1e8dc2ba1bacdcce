/*
 * Points with integer X and straight lines through two of them, used to find where lines cross. A
 * Line stores its length and, unless it is vertical, slope K and intercept B of y = K·x + B.
 * CrossCoordinates intersects two lines from those values.
 */
using Welnovel.Chromatogram.PeaksParameters.Process.Helpers;
using System;

namespace Welnovel.Chromatogram.PeaksParameters.Process
{
    class Point
    {
        public Int32 X { get; set; }
        public Double Y { get; set; }
    }

    class Line
    {
        public Line(Point point1, Point point2)
        {
            Point1 = point1;
            Point2 = point2;
            Length = MathHelper.Sqrt(MathHelper.Sqr(point2.X - point1.X) + MathHelper.Sqr(point2.Y - point1.Y));
            // X is an integer, so the line is vertical exactly when both X values are equal; K and
            // B then stay 0.
            IsVertical = Math.Abs(Point2.X - Point1.X) < double.Epsilon;

            if (IsVertical) return;
            
            K = (Point2.Y - Point1.Y) / (Point2.X - Point1.X);
            B = Point1.Y - K * Point1.X;
        }

        public Double Length { get; private set; }
        public Point Point1 { get; private set; }
        public Point Point2 { get; private set; }

        public Boolean IsVertical { get; set; }

        public Double K { get; private set; }
        public Double B { get; private set; }

        // Считает координаты пересечения линий
        public static Boolean CrossCoordinates(Line line1, Line line2, out Point crossPoint)
        {
            // X 0 and Y NaN is what the caller gets back when false is returned.
            crossPoint = new Point() { X = 0, Y = Double.NaN };
            
            if (line1.IsVertical && line2.IsVertical) return false;

            if (line1.IsVertical)
            {
                crossPoint.X = line1.Point1.X;
                crossPoint.Y = crossPoint.X * line2.K + line2.B;
                return true;
            }

            if (line2.IsVertical)
            {
                crossPoint.X = line2.Point1.X;
                crossPoint.Y = crossPoint.X * line1.K + line1.B;
            }

            if (Math.Abs(line1.K - line2.K) > double.Epsilon)
            {
                // X is truncated to an integer before Y is computed. For y = x and y = −x + 3, X =
                // (3 − 0) / (1 − (−1)) = 1.5, which becomes 1, so Y = 1.
                crossPoint.X = (int)((line2.B - line1.B) / (line1.K - line2.K));
                crossPoint.Y = line1.K * crossPoint.X + line1.B;
                return true;
            }
            
            return false;
        }
    }
}
