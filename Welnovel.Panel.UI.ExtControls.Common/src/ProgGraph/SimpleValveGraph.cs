/*
 * Draws a two-level valve state line over the analysis section from a programmed list of switching
 * times. PreBuildPoints turns the times into a square wave that starts at StartPosition,
 * TrimPoints cuts it at AnalysisTime, and ScalePoints maps levels and times to pixels inside the
 * analysis section. BuildPoints then extends the wave across the other sections and inverts it
 * inside the analysis when Prelaunch is true. GetTimePoints reruns the same pipeline so the base
 * class's guide lines and tooltips use the scaled x positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    using Param = Welnovel.Panel.Common.Param;
    using EnumInfo = Welnovel.Panel.Common.EnumInfo;

    public class SimpleValveGraph : GcGraph
    {
        /// <summary>
        /// Defaults to 0 and binds two-way by default; the constructor binds it to the
        /// StartPosition entry of the data context's Tag.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register(
    "StartPosition", typeof(int), typeof(SimpleValveGraph),
    new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Исходное положение клапана дозатора
        /// </summary>
        public int StartPosition
        {
            get
            {
                // WPF bindings read the dependency property directly, so the adjustment below only
                // affects code that reads this CLR property, such as ScalePoints.
                if (Param != null)
                {
                    ChromatographDevice device = Param.Tag as ChromatographDevice;
                    if (device != null)
                    {
                        Param param = device["StartPosition"];
                        if (param != null)
                        {
                            EnumInfo info = param.Info as EnumInfo;
                            if (info != null)
                            {
                                int val = (int)GetValue(StartPositionProperty);
                                // With more than two enum names the stored value drops by one. A
                                // stored 0 becomes -1, which PreBuildPoints treats as a flat line
                                // at level 0, and a stored 2 becomes 1.
                                return info.Names.Count <= 2 ? val : val - 1;
                            }
                        }
                    }
                }

                return (int)GetValue(StartPositionProperty);
            }
            set
            {
                SetValue(StartPositionProperty, value);
            }
        }

        public SimpleValveGraph()
        {
            // No Source is set, so the path resolves against the data context.
            Binding binding = new Binding("Tag[StartPosition].Assigned");
            SetBinding(StartPositionProperty, binding);
        }

        protected override void DrawGraph(DrawingContext context)
        {
            // Nothing is drawn until a value is assigned.
            if (Param == null || Param.Assigned == null)
                return;
            double[] values = GetProgValues(Param);
            Point[] points = BuildPoints(values).ToArray();
            // The zero-width pen leaves only the fill, which DrawPolyline applies to the area the
            // points enclose.
            context.DrawPolyline(GraphBrush, new Pen(Brushes.White, 0.0), points, FillRule.EvenOdd);
        }

        public override bool HasProgramming
        {
            get
            {
                // Two or more switching times count as a program.
                return GetProgValues(Param).Length > 1;
            }
        }

        private double[] GetProgValues(Param param)
        {
            if (param == null)
                return new double[0];
            IEnumerable enumerable = param.Assigned as IEnumerable;
            if (enumerable != null)
                return enumerable.OfType<dynamic>().Select(Convert.ToDouble).ToArray();
            return new double[0];
        }

        /// <summary>
        /// Builds the unscaled square wave, with x as time and y as 0 or 1, flipping at each
        /// distinct value. Values [10, 30] from start 0 give (0,0), (10,0), (10,1), (30,1), (30,0).
        /// </summary>
        private IList<Point> PreBuildPoints(IList<double> values, int startPosition)
        {
            // A negative start position keeps every point at y = 0.
            bool startZero = startPosition < 0;
            int y = startZero ? 0 : startPosition;
            double x = 0.0;
            List<Point> points = new List<Point>
                                     {
                                         new Point(x, y)
                                     };

            // Distinct makes a time that is listed twice flip the level once, not twice.
            foreach (double value in values.Distinct())
            {
                int prevY = y;
                // (y + 1) % 2 alternates between 0 and 1 even from a start above 1: from 2 the
                // next level is 1.
                y = startZero ? 0 : (y + 1) % 2;
                // Math.Max stops x from going backwards, so a time earlier than the previous one
                // switches at the previous x.
                points.Add(new Point(x = Math.Max(value, x), prevY));
                points.Add(new Point(x, y));
            }
            return points;
        }

        private IList<Point> ScalePoints(IList<double> values)
        {
            IList<Point> points = PreBuildPoints(values, StartPosition);
            TrimPoints(points);
            // An all-zero wave gives maxY 0 and a zero scale, so Math.Max(…, 5) then pins the
            // line 5 px above the bottom.
            double maxY = points.Max(p => p.Y);
            // For a 110 px high section with levels 0 and 1, koef is 100, so level 1 lands 100 px
            // above the bottom and level 0 is lifted to 5 px above it.
            double koef = maxY > 0 ? (AnalysisSection.LastBounds.Height - 10) / maxY : 0;
            ProcessPoints(points, point => new Point(point.X, AnalysisSection.LastBounds.Bottom - Math.Max(point.Y * koef, 5)));
            // Time scaling maps 0 to the section's left edge and AnalysisTime to its right edge,
            // which is where the end point appended by TrimPoints lands.
            double timeKoef = AnalysisSection.LastBounds.Width / AnalysisTime;
            ProcessPoints(points, point => new Point(point.X * timeKoef + AnalysisSection.LastBounds.Left, point.Y));
            return points;
        }

        /// <summary>
        /// Extends the scaled wave so the drawn shape starts at EnterSection's bottom-left and ends
        /// at ExitSection's bottom-right, closing the filled area.
        /// </summary>
        private IList<Point> BuildPoints(IList<double> values)
        {
            IList<Point> points = ScalePoints(values);
            // Checked before points[0] and the last point are read.
            if (points.Count < 2)
                return points;
            Point firstOriginalPoint = points[0];
            Point lastOriginalPoint = points[points.Count - 1];
            bool hasPrelaunch = Prelaunch ?? false;
            if (hasPrelaunch)
            {
                // With Prelaunch the two levels swap inside the analysis section, while point
                // keeps the first point from before the swap, since Point is a value type.
                double point0 = points.Min(p => p.Y);
                double point1 = points.Max(p => p.Y);
                Point point = points[0];
                // Every point on the lowest y moves to the highest and all others move to the
                // lowest; in pixels the lowest y is the upper level.
                ProcessPoints(points, p => new Point(p.X, Math.Abs(p.Y - point0) < Double.Epsilon ? point1 : point0));
                firstOriginalPoint = points[0];
                lastOriginalPoint = points[points.Count - 1];
                // Inserted in reverse, so the prefix reads: Enter bottom-left, up to the original
                // start level at Enter's left, across to Ready's left, then a step to the swapped
                // start level.
                points.Insert(0, new Point(ReadySection.LastBounds.Left, firstOriginalPoint.Y));
                points.Insert(0, new Point(ReadySection.LastBounds.Left, point.Y));
                points.Insert(0, new Point(EnterSection.LastBounds.Left, point.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                // After the analysis section the line steps back to the original start level and
                // holds it to Exit's right edge before dropping to the bottom.
                points.Add(new Point(AnalysisSection.LastBounds.Right, lastOriginalPoint.Y));
                points.Add(new Point(AnalysisSection.LastBounds.Right, point.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, point.Y));
                points.Add(ExitSection.LastBounds.BottomRight);
            }
            else
            {
                // Without Prelaunch the line holds the start level from Enter's left and runs the
                // wave. It returns to the start level at the wave's last x and holds it to Exit's
                // right edge.
                points.Insert(0, new Point(EnterSection.LastBounds.Left, firstOriginalPoint.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);
                points.Add(new Point(lastOriginalPoint.X, firstOriginalPoint.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, firstOriginalPoint.Y));
                points.Add(ExitSection.LastBounds.BottomRight);
            }
            return points;
        }

        /// <summary>
        /// Passes the index of the first point later than AnalysisTime to Trim and stops. It then
        /// appends a point at AnalysisTime on the current last point's level, so the wave always
        /// reaches the end of the analysis.
        /// </summary>
        private void TrimPoints(IList<Point> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                Point point = points[i];
                if (point.X > AnalysisTime)
                {
                    points.Trim(i);
                    break;
                }
            }
            points.Add(new Point(AnalysisTime, points[points.Count - 1].Y));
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
        /// Includes both ends of every vertical step plus the start and end points, so equal x
        /// values come in pairs.
        /// </summary>
        protected override double[] GetTimePoints()
        {
            double[] values = GetProgValues(Param);
            return ScalePoints(values).Select(p => p.X).ToArray();
        }

        /// <summary>
        /// Always the fixed pair {1, 0}; the temperature graph returns the same pair unless a
        /// blowing program runs past AnalysisTime.
        /// </summary>
        protected override double[] GetFreeSectionsCoeffs(SectionBase[] sections)
        {
            return new double[] { 1, 0 };
        }
    }
}
