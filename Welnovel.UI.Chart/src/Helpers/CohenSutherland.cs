/*
 * Clips a line segment to a rectangle using region codes. Each end point gets bits telling on
 * which sides of the rectangle it lies. The loop then moves one outside end onto the border it
 * crosses. It repeats until both ends are inside, or until both share an outside side and the
 * segment is dropped as Empty.
 */
using System;
using System.Windows;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.UI.Chart.Helpers {

  public static class CohenSutherland {

    [Flags]
    private enum Position {
      Inside      = 0,
      OutsideLeft = 1,
      OutsideRight= 2,
      OutsideBottom=4,
      OutsideTop  = 8
    }

    /// <summary>
    /// Points exactly on a border count as inside, and y grows downward, so a y past rect.Bottom is
    /// OutsideBottom. Example with rect 0..10 on both axes: (-1, 12) gives
    /// OutsideLeft|OutsideBottom = 5.
    /// </summary>
    private static Position CalcPosition(Rect rect, double x, double y) {
      var inside = Position.Inside;
      if (x < rect.Left) {
        inside |= Position.OutsideLeft;
      }
      else if (x > rect.Right) {
        inside |= Position.OutsideRight;
      }
      if (y > rect.Bottom) {
        inside |= Position.OutsideBottom;
      }
      else if (y < rect.Top) {
        inside |= Position.OutsideTop;
      }
      return inside;
    } 

    /// <summary>Cut the line using rectangle.</summary>
    /// <param name="line">Input line.</param>
    /// <param name="rect">Rect to cut.</param>
    /// <returns>Line that results from cutting. <see cref="LineSegment.Empty"/> if the line does not intersect with the rectangle.</returns>
    public static LineSegment Intersect(this LineSegment line, Rect rect) {
      double x1, y1, x2, y2;
      var point = line.Point1;
      x1 = point.X;
      point = line.Point1;
      y1 = point.Y;
      point = line.Point2;
      x2 = point.X;
      point = line.Point2;
      y2 = point.Y;
      //4 bit code
      var t1 = CalcPosition(rect, x1, y1);
      var t2 = CalcPosition(rect, x2, y2);
      //decision
      while ((t1 | t2) != 0) {
        // Both ends beyond the same side means the segment cannot cross the rectangle.
        if ((t1 & t2) != 0) {
          return LineSegment.Empty;
        }
        // The first end is moved while it is outside, then the second; each move recomputes that
        // end's code, so the loop re-checks it.
        var t = t1 != 0 ? t1 : t2;
        double x, y;
        //cut
        if ((t & Position.OutsideTop) != 0) {
          x = Line.Y2X(x1, y1, x2, y2, rect.Top);
          y = rect.Top;
        } else if ((t & Position.OutsideBottom) != 0) {
          x = Line.Y2X(x1, y1, x2, y2, rect.Bottom);
          y = rect.Bottom;
        } else if ((t & Position.OutsideRight) != 0) {
          y = Line.X2Y(x1, y1, x2, y2, rect.Right);
          x = rect.Right;
        } else if ((t & Position.OutsideLeft) != 0) {
          y = Line.X2Y(x1, y1, x2, y2, rect.Left);
          x = rect.Left;
        } else {
          x = double.NaN; //don't caring values
          y = double.NaN;
        }
        //next
        if (t == t1) {
          x1 = x;
          y1 = y;
          t1 = CalcPosition(rect, x1, y1);
          continue;
        }
        x2 = x;
        y2 = y;
        t2 = CalcPosition(rect, x2, y2);
      }
      return new LineSegment { 
        Point1 = new Point(x1,y1), 
        Point2 = new Point(x2,y2) 
      };
    }

  }

}
