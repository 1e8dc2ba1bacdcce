/*
 * Draws a valve program as a two-level step line over the analysis section and extends it across
 * the enter, ready and exit sections. PreBuildPoints turns the flat time/position list into steps
 * that begin at StartPosition. ScalePoints cuts those steps at AnalysisTime and maps them to
 * pixels. BuildPoints then adds the side segments before the polyline is drawn. GetTimePoints
 * reuses ScalePoints, so it shares the same trimming and scaling.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Welnovel.Panel.Common;

    public class ValveGraph : GcGraph
    {
        /// <summary>
        /// Sets the level before the first program entry. AffectsRender redraws the graph whenever
        /// this value changes.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register(
            "StartPosition",
            typeof(int),
            typeof(ValveGraph),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

        public ValveGraph()
        {
            // Binds to the Assigned value of the entry that Tag's indexer returns for
            // StartPosition.
            var binding = new Binding("Tag[StartPosition].Assigned");
            this.SetBinding(StartPositionProperty, binding);
        }

        public int StartPosition
        {
            get { return (int)this.GetValue(StartPositionProperty); }
            set { this.SetValue(StartPositionProperty, value); }
        }

        protected override void DrawGraph(DrawingContext context)
        {
            if (this.Param == null || this.Param.Assigned == null)
            {
                return;
            }

            var values = this.GetProgValues(this.Param);

            Point[] points = this.BuildPoints(values).ToArray();

            DrawingHelper.DrawPolyline(context, GraphBrush, new Pen(Brushes.White,0), points, FillRule.EvenOdd);
        }

        public override bool HasProgramming
        {
            get
            {
                // True once at least one time and one position value are stored.
                return this.GetProgValues(this.Param).Length > 1;
            }
        }

        private double[] GetProgValues(Param param)
        {
            if (param == null)
            {
                return new double[] {};
            }

            if (!(param.Assigned is IEnumerable tempValues))
            {
                return new double[] {};
            }

            return tempValues.OfType<object>().Select(Convert.ToDouble).ToArray();
        }

        private IList<Point> PreBuildPoints(IList<double> values, int startPosition)
        {
            int position = startPosition;
            double time = 0;

            var start = new Point(time, position);

            var points = new List<Point> { start };

            // Even indexes set the time and odd indexes set the level, and a point is added after
            // each value. For example, start 0 with [5, 1, 12, 0] gives (0,0), (5,0), (5,1),
            // (12,1), (12,0).
            for (int i = 0; i < values.Count; i++)
            {
                switch (i % 2)
                {
                    case 0:
                        time = values[i];
                        break;
                    case 1:
                        // Any positive value becomes level 1 and anything else becomes level 0,
                        // the same rule ValveParams uses when reading positions.
                        position = values[i] > 0 ? 1 : 0;
                        break;
                }

                points.Add(new Point(time, position));
            }

            return points;
        }

        private IList<Point> ScalePoints(IList<double> values)
        {
            var points = this.PreBuildPoints(values, StartPosition);

            // Cuts the points at AnalysisTime and appends a point at AnalysisTime at the last
            // level, so the line reaches the right edge of the section.
            TrimPoints(points);
            // Смаштабировать по координатам
            // ReSharper disable once PossibleNullReferenceException
            var max = points.Max(p => p.Y);
            // If every level is 0, max is 0 and the scale is 0; the 5-pixel floor keeps the low
            // level visible above the bottom edge.
            var coef = max > 0 ? (AnalysisSection.LastBounds.Height - 10) / max : 0;
            // Levels become heights above the section bottom. In a 110-pixel section, coef is (110
            // - 10) / 1 = 100, so level 1 sits 100 pixels up and level 0 stays on the 5-pixel
            // floor.
            ProcessPoints(points, point => new Point(point.X, AnalysisSection.LastBounds.Bottom - Math.Max(point.Y * coef, 5)));

            // Maps times linearly onto the section width. For example, width 300 and AnalysisTime
            // 60 give 5 pixels per unit, so time 12 lands 60 pixels right of Left.
            var timeKoef = AnalysisSection.LastBounds.Width / AnalysisTime;
            ProcessPoints(points, point => new Point(point.X * timeKoef + AnalysisSection.LastBounds.Left, point.Y));

            return points;
        }

        private IList<Point> BuildPoints(IList<double> values)
        {
            var points = this.ScalePoints(values);
            if (points.Count < 2)
            {
                return points;
            }

            var start = points[0];
            var end = points[points.Count - 1];

            // With Prelaunch the two levels trade places. The line starts and ends at the first
            // level as it was before the swap, across the enter and exit sections. It changes
            // level at the ready section's left edge and at the analysis section's right edge.
            if (this.Prelaunch == true && points.Count > 1)
            {
                //convert
                double point0 = points.Min(p => p.Y);
                double point1 = points.Max(p => p.Y);
                var firstPoint = points[0];

                // A point at the lowest Y takes the highest Y, and every other point takes the
                // lowest. When all points share one Y, none of them change.
                ProcessPoints(points, point => new Point(point.X, Math.Abs(point.Y - point0) < double.Epsilon ? point1 : point0));
                start = points[0];
                end = points[points.Count - 1];

                points.Insert(0, new Point(ReadySection.LastBounds.Left, start.Y));
                points.Insert(0, new Point(ReadySection.LastBounds.Left, firstPoint.Y));
                points.Insert(0, new Point(EnterSection.LastBounds.Left, firstPoint.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                points.Add(new Point(AnalysisSection.LastBounds.Right, end.Y));
                points.Add(new Point(AnalysisSection.LastBounds.Right, firstPoint.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, firstPoint.Y));
                points.Add(ExitSection.LastBounds.BottomRight);
            }
            else
            {
                // Without Prelaunch the line starts at the first level at the enter section's left
                // edge, drops back to that level after the last point, and holds it to the exit
                // section's right edge. The bottom corners at each end close the shape for
                // filling.
                points.Insert(0, new Point(EnterSection.LastBounds.Left, start.Y));
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                points.Add(new Point(end.X, start.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, start.Y));
                points.Add(ExitSection.LastBounds.BottomRight);
            }

            return points;
        }

        private void TrimPoints(IList<Point> points)
        {
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                // Drops the first point past AnalysisTime and every point after it. Trim ignores
                // index 0, so the start point is always kept.
                if (p.X > this.AnalysisTime)
                {
                    points.Trim(i);
                    break;
                }
            }

            points.Add(new Point(this.AnalysisTime, points[points.Count - 1].Y));
        }

        private static void ProcessPoints(IList<Point> source, Func<Point, Point> func)
        {
            for (int i = 0; i < source.Count; i++)
            {
                var p = source[i];
                source[i] = func(p);
            }
        }

        protected override double[] GetTimePoints()
        {
            var values = this.GetProgValues(this.Param);

            return this.ScalePoints(values).Select(p => p.X).ToArray();
        }

        protected override double[] GetFreeSectionsCoeffs(SectionBase[] sections)
        {
            return new[] { 1, 0d };
        }
    }

    static class ListHelper
    {
        /// <summary>
        /// Removes items from the end until fromIndex items remain; for example, 5 items with
        /// fromIndex 2 leave 2. An index below 1 does nothing, so the list is never emptied.
        /// </summary>
        public static void Trim<T>(this IList<T> source, int fromIndex)
        {
            if (fromIndex < 1)
            {
                return;
            }

            while (source.Count > fromIndex)
            {
                source.RemoveAt(source.Count - 1);
            }
        }
    }
}
