using System.Windows;



namespace Welnovel.UI.Chart.Helpers {

  public struct LineSegment {

    public static readonly LineSegment Empty = new LineSegment {
      Point1 = new Point(double.NaN, double.NaN),
      Point2 = new Point(double.NaN, double.NaN)
    };

    public Point Point1 { get; set; }

    public Point Point2 { get; set; }

    public double Length { get { return (Point1 - Point2).Length; } }
    
    public bool IsEmpty {
      get {
        return double.IsNaN(Point1.Y) || double.IsNaN(Point2.Y) || double.IsNaN(Point1.X) || double.IsNaN(Point2.X);
      }
    }

    /// <summary>
    /// Tests whether the segment passes within radius of center, by finding the parameter of the
    /// closest point along it.
    /// </summary>
    public bool IntersectsWith(Point center, double radius) {
      // переносим начало кординат в центр
      var x1 = Point1.X - center.X;
      var y1 = Point1.Y - center.Y;
      var x2 = Point2.X - center.X;
      var y2 = Point2.Y - center.Y;
      var dx = x2 - x1;
      var dy = y2 - y1;
      // методом подстановки получаем квадратное уравнение
      // у = к*х + б
      // (х - х0)^2 + (у - у0)^2 = r^2
      // A*x^2 + 2*B*x + C = 0
      var a = dx * dx + dy * dy;
      var b = (x1 * dx + y1 * dy) * 2.0;
      var c = x1 * x1 + y1 * y1 - radius * radius;
      // производим вычисления
      if (-b < 0.0) {
        // сторона левее и ниже
        return c < 0.0;
      }
      // The closest point lies inside the segment; the discriminant tells whether the line crosses
      // the circle.
      if (-b < (2.0 * a)) {
        // сторона напрямую пересекает
        return ((4.0 * a * c) - (b * b)) < 0.0;
      }
      // сторона выше и правее
      return (a + b + c) < 0.0;
    }

  }

}
