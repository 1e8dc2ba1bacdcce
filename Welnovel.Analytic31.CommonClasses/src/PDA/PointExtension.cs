using System.Windows;

namespace Welnovel.Analytic31.CommonClasses.PDA
{
    public static class PointExtension
    {
        public static bool IsInit(this Point point)
        {
            return !double.IsNaN(point.X);
        }

        public static double GetY(this Point point, Point pointNext, double x)
        {
            return GetY(point.X, pointNext.X, point.Y, pointNext.Y, x);
        }

        public static double GetY(double x1, double x2, double y1, double y2, double x)
        {
            // Despite their names, dx holds the y difference and dy holds the x difference. When
            // the ys are equal the line is horizontal, so y1 is returned. When the xs are equal
            // the line is vertical and there is no single y, so NaN is returned.
            var dx = y2 - y1;
            var dy = x2 - x1;
            if (dx == 0) return y1;
            if (dy == 0) return double.NaN;
            var a = dx / dy;

            // b1 и b2 должны быть одинаковыми, 
            // но учитывая то, что double точность нельзя гарантировать,
            // можно получать РАЗНЫЕ b1 и b2 (grep: РАЗНЫЕ) 
            var b1 = y1 - a * x1;
            var b2 = y2 - a * x2;
            var b = (b1 + b2) / 2;
            return a * x + b;
        }

        public static double GetX(this Point point, Point pointNext, double y)
        {
            return GetX(point.X, pointNext.X, point.Y, pointNext.Y, y);
        }

        public static double GetX(double x1, double x2, double y1, double y2, double y)
        {
            var dx = y2 - y1;
            var dy = x2 - x1;
            // A horizontal line gives no single x, so NaN is returned. A vertical line gives x1.
            if (dx == 0) return double.NaN;
            if (dy == 0) return x1;
            var a = dx / dy;

            // b1 и b2 должны быть одинаковыми, 
            // но учитывая то, что double точность нельзя гарантировать,
            // можно получать РАЗНЫЕ b1 и b2 (grep: РАЗНЫЕ) 
            var b1 = y1 - a * x1;
            var b2 = y2 - a * x2;
            var b = (b1 + b2) / 2;
            return (y - b) / a;
        }
    }
}
