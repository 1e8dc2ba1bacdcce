/*
 * Draws a temperature program as a line across the chart. Parameter values come in triples of
 * level, hold time and rate. PreBuildPoints turns them into time-and-level points, TrimPoints cuts
 * them at AnalysisTime unless Blowing is set, and ScalePoints maps them into the analysis section.
 * BuildPoints then holds a level across the sections before and after the curve and closes the
 * shape at the bottom. With Blowing set and a program longer than AnalysisTime,
 * GetFreeSectionsCoeffs returns the share of the total time that fits inside and outside the
 * analysis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    using Param = Welnovel.Panel.Common.Param;

    public class TemperatureGraph : GcGraph
    {
        /// <summary>
        /// Only an assigned, non-empty program is drawn; ScalePoints returns null on empty input,
        /// so the length check below must stay.
        /// </summary>
        protected override void DrawGraph(DrawingContext context)
        {
            if (Param == null || Param.Assigned == null)
                return;
            double[] values = GetProgValues(Param);
            if (values.Length == 0)
                return;
            Point[] points = BuildPoints(values);
            context.DrawPolyline(GraphBrush, new Pen(Brushes.White, 2.0), points, FillRule.EvenOdd);
        }

        public override bool HasProgramming
        {
            // Needs at least four values: one full triple plus the next level its rate leads to.
            get { return GetProgValues(Param).Length > 3; }
        }

        protected override double[] GetTimePoints()
        {
            double[] values = GetProgValues(Param);
            if (values.Length == 0)
                return new double[0];
            // These are the same pixel x values the drawn curve uses, so the guide lines sit on
            // the hold and ramp corners.
            return ScalePoints(values).Select(p => p.X).ToArray();
        }

        /// <summary>
        /// Only levels and hold ends become points; a ramp is the straight segment between a hold
        /// end and the next level's point. [50, 2, 10, 80, 5] gives (0,50), (2,50), then a ramp of
        /// |80 - 50| / 10 = 3 up to (5,80), then (10,80).
        /// </summary>
        private static IList<Point> PreBuildPoints(IList<double> values)
        {
            List<Point> list = new List<Point>();
            double x = 0.0;
            double lastY = 0.0;
            for (int i = 0; i < values.Count; i++)
            {
                switch (i % 3)
                {
                    case 0:
                        lastY = values[i];
                        list.Add(new Point(x, lastY));
                        break;
                    case 1:
                        x += values[i];
                        list.Add(new Point(x, lastY));
                        break;
                    case 2:
                        {
                            // A zero rate becomes infinity, so the ramp adds no time and the level
                            // jumps.
                            double value = Math.Abs(values[i] - 0.0) < Double.Epsilon ? Double.PositiveInfinity : values[i];
                            // The last rate has no next level and adds nothing.
                            if (values.Count() > i + 1)
                                x += Math.Abs(values[i + 1] - lastY) / value;
                        }
                        break;
                }
            }
            return list.ToList();
        }

        private IList<Point> ScalePoints(IList<double> values)
        {
            // Returns null, not an empty list; callers check for values first.
            if (values.Count == 0)
                return null;
            IList<Point> points = PreBuildPoints(values);
            // With Blowing set, points beyond AnalysisTime are kept, and after scaling their x
            // lands past the analysis section's right edge.
            TrimPoints(points, Blowing ?? false, AnalysisTime);
            // With only one or two points, or a flat curve, the baseline is held at zero or lower,
            // so a flat hold does not collapse to the bottom edge.
            double minY = points.Count > 2 && points.Max(p => p.Y) > points.Min(p => p.Y) ? points.Min(p => p.Y) : Math.Min(points.Min(p => p.Y), 0);
            ProcessPoints(points, point => new Point(point.X, point.Y - minY));
            double maxY = points.Max(p => p.Y);
            // After the shift the lowest level is 0, so the highest lands 10 px below the section
            // top and the lowest 5 px above the bottom. Levels 50 to 80 in a 75 px section give
            // tempKoef 60 / 30 = 2, and 80 maps to Bottom - 65.
            double tempKoef = (AnalysisSection.LastBounds.Height - 10 - 5) / maxY;
            ProcessPoints(points, point => new Point(point.X, AnalysisSection.LastBounds.Bottom - point.Y * tempKoef - 5));
            // Time 0 maps to the analysis left edge and AnalysisTime to its right edge.
            double timeKoef = AnalysisSection.LastBounds.Width / AnalysisTime;
            ProcessPoints(points, point => new Point(point.X * timeKoef + AnalysisSection.LastBounds.Left, point.Y));
            return points;
        }

        /// <summary>
        /// Extends the list from ScalePoints in place. It adds a point at Ready's left on the first
        /// level before the curve and one at Preparing's left on the last level after it, then the
        /// outer segments and the bottom-right closing point.
        /// </summary>
        private Point[] BuildPoints(IList<double> values)
        {
            IList<Point> points = ScalePoints(values);
            Point firstOriginalPoint = points[0];
            Point lastOriginalPoint = points[points.Count - 1];
            points.Insert(0, new Point(ReadySection.LastBounds.Left, firstOriginalPoint.Y));
            points.Add(new Point(PreparingSection.LastBounds.Left, lastOriginalPoint.Y));
            if (Prelaunch ?? false)
            {
                // With Prelaunch the entry and waiting sections hold the program's final level,
                // and the line moves from Waiting's right edge to the first level at Ready's left.
                points.Insert(0, new Point(WaitingSection.LastBounds.Right, lastOriginalPoint.Y));
                points.Insert(0, new Point(WaitingSection.LastBounds.Left, lastOriginalPoint.Y));
                points.Insert(0, new Point(EnterSection.LastBounds.Left, lastOriginalPoint.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                points.Add(new Point(PreparingSection.LastBounds.Left, lastOriginalPoint.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, lastOriginalPoint.Y));
            }
            else
            {
                points.Insert(0, new Point(EnterSection.LastBounds.Left, firstOriginalPoint.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                // Without Prelaunch the line steps from the last level back to the first at
                // Preparing's left edge, so the first level is held outside the program from Enter
                // to Exit.
                points.Add(new Point(PreparingSection.LastBounds.Left, firstOriginalPoint.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, firstOriginalPoint.Y));
            }
            points.Add(ExitSection.LastBounds.BottomRight);
            return points.ToArray();
        }

        private static void ProcessPoints(IList<Point> source, Func<Point, Point> func)
        {
            for (int i = 0; i < source.Count; i++)
            {
                Point point = source[i];
                source[i] = func(point);
            }
        }

        /// <summary>
        /// Walks consecutive point pairs. If AnalysisTime equals the earlier point's x, Trim gets
        /// the index that follows it (0 when the match is the first point). If AnalysisTime falls
        /// strictly inside a segment, Trim gets the segment end's index and the interpolated point
        /// is appended. A time beyond the last point trims nothing.
        /// </summary>
        private static void TrimPoints(IList<Point> basePoints, bool blowing, double analysisTime)
        {
            if (blowing)
                return;
            if (basePoints.Count == 0) return;
            double time = analysisTime;
            Point previousPoint = basePoints[0];
            for (int index = 0; index < basePoints.Count; index++)
            {
                Point point = basePoints[index];

                if (Math.Abs(time - previousPoint.X) < Double.Epsilon)
                {
                    basePoints.Trim(index);
                    break;
                }

                if (time > previousPoint.X && time < point.X)
                {
                    basePoints.Trim(index);
                    // Reached only with previous x < time < point x, so CalcCrossPoint never
                    // divides by zero here.
                    basePoints.Add(CalcCrossPoint(new[] { previousPoint, point }, time));
                    break;
                }

                previousPoint = point;
            }
        }

        /// <summary>
        /// Interpolates at x = time: between (2,50) and (5,80), time 4 gives (4 - 2) * 30 / 3 + 50
        /// = 70.
        /// </summary>
        private static Point CalcCrossPoint(Point[] points, double time)
        {
            /*
Предпологая, что мы имеем две данные точки A(Xa;Ya) и B(Xb;Yb).

Для того, чтобы найти Y, мы используем следующую формулу:
Y = (X-Xa)/(Xb-Xa) * (Yb-Ya)+Ya

Для того, чтобы найти X, мы используем следующую формулу:
X = (Y-Ya)/(Yb-Ya) * (Xb-Xa)+Xa
            */
            double xa = points[0].X;
            double ya = points[0].Y;
            double xb = points[1].X;
            double yb = points[1].Y;

            double x = time;
            double y = (x - xa) * (yb - ya) / (xb - xa) + ya;
            return new Point(x, y);
        }

        protected override double[] GetFreeSectionsCoeffs(SectionBase[] sections)
        {
            // Without Blowing, or when the whole program fits inside AnalysisTime, the pair is {1,
            // 0}.
            if (!(Blowing ?? false))
                return new double[] { 1, 0 };
            double[] values = GetProgValues(Param);
            double totalTime = GetTotalTime(values);
            if (totalTime <= AnalysisTime)
                return new double[] { 1, 0 };
            // AnalysisTime 600 and a total of 800 give rest 0.75 and the pair {0.75, 0.25}.
            double rest = AnalysisTime / totalTime;
            return new double[] { rest, 1 - rest };
        }

        /// <summary>
        /// Invariant culture fixes the decimal separator for string values; any conversion error
        /// yields an empty program instead of an exception.
        /// </summary>
        private static double[] GetProgValues(Param param)
        {
            try
            {
                if (param == null)
                    return new double[0];
                IEnumerable enumerable = param.Assigned as IEnumerable;
                return enumerable == null ? new double[0] : enumerable.OfType<object>().Select(v => Convert.ToDouble(v, CultureInfo.InvariantCulture)).ToArray();
            }
            catch
            {
                return new double[0];
            }
        }

        /// <summary>
        /// Same walk as PreBuildPoints but without building points: [50, 2, 10, 80, 5] gives 2 + 3
        /// + 5 = 10, the last x that PreBuildPoints reaches. Fewer than two values give 0.
        /// </summary>
        private static double GetTotalTime(IList<double> values)
        {
            if (values.Count < 2)
                return 0;
            double totalTime = 0;
            double lastY = 0;
            for (int i = 0; i < values.Count; i++)
            {
                switch (i % 3)
                {
                    case 0:
                        {
                            lastY = values[i];
                        }
                        break;
                    case 1:
                        totalTime += values[i];
                        break;
                    case 2:
                        {
                            double gReksVal = values[i];
                            // A zero rate adds no time, matching the infinite rate in
                            // PreBuildPoints; continue here just moves on to the next value.
                            if (Math.Abs(gReksVal - 0.0) < Double.Epsilon)
                                continue;
                            if (values.Count() > i + 1)
                            {
                                double nextVal = values[i + 1];
                                totalTime += Math.Abs(nextVal - lastY) / gReksVal;
                            }
                        }
                        break;
                }
            }
            return totalTime;
        }
    }
}
