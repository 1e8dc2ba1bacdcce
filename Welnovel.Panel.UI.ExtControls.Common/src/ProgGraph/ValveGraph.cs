/*
 * Draws a valve's programmed on/off profile as a filled polyline across the graph sections.
 * Param.Assigned is read as alternating toggle flags and times. PreBuildPoints turns these into a
 * step line starting at StartPosition, and TrimPoints cuts it at AnalysisTime. ScalePoints maps
 * times and levels into the analysis section's pixel bounds, and BuildPoints closes the shape
 * through the enter, ready and exit sections. GetTimePoints reuses ScalePoints to report the pixel
 * X of each step.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.ProgGraph {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using Welnovel.Panel.Common;

    internal static class ListHelper {
        /// <summary>
        /// Removes items from the end until exactly fromIndex remain; an index below 1 does
        /// nothing, so the list is never emptied, and a list already at or below fromIndex is left
        /// as is.
        /// </summary>
        public static void Trim<T>(this IList<T> source, int fromIndex) {
            if (fromIndex < 1)
                return;

            while (source.Count > fromIndex)
                source.RemoveAt(source.Count - 1);
        }
    }


    /// <summary>
    /// Клапан ГЦ.
    /// </summary>
    public class ValveGraph : GcGraph {
        #region .  Поля и свойства  .

        //-------------------------------------------------------------
        //  DependencyProperty: StartPosition
        //-------------------------------------------------------------
        #region .  Зависимое свойство: StartPosition  .

        /// <summary>   Идентифицирует свойство зависимости StartPosition.   </summary>
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register(
                "StartPosition", typeof(int), typeof(ValveGraph), new FrameworkPropertyMetadata(0,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


        /// <summary>   Получает или задает .   </summary>
        /// <value> Значение свойства StartPosition. </value>
        public int StartPosition {
            get { return (int) GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        #endregion


        #endregion


        #region .  Конструкторы  .

        //-------------------------------------------------------------------------
        //  ValveGraph::ValveGraph
        //-------------------------------------------------------------------------
        ///<summary> Конструктор. </summary>
        public ValveGraph() {
            // The path is relative to the DataContext, so StartPosition follows the Assigned value
            // of the StartPosition entry of its Tag; AffectsRender makes each change redraw the
            // graph.
            var startPositionBinding = new Binding("Tag[StartPosition].Assigned");
            SetBinding(StartPositionProperty, startPositionBinding);
        }

        #endregion


        #region .  Внутренняя реализация  .

        //-------------------------------------------------------------------------
        //  ValveGraph::DrawGraph
        //-------------------------------------------------------------------------
        ///<summary> Отрисовать график. </summary>
        protected override void DrawGraph(System.Windows.Media.DrawingContext context) {
            // Nothing is drawn until a Param with an assigned value is set.
            if (Param == null || Param.Assigned == null)
                return;
            
            double[] values = GetProgValues(Param);
            var points = BuildPoints(values).ToArray();

            DrawingHelper.DrawPolyline(context, GraphBrush, new Pen(Brushes.White, 0.0d), points, FillRule.EvenOdd);
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::HasProgramming
        //-------------------------------------------------------------------------
        /// <summary> сть ли у него программирование? </summary>
        public override bool HasProgramming {
            // True when Assigned yields at least two numbers, i.e. at least one flag and time
            // pair.
            get { return GetProgValues(Param).Length > 1; }
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::GetProgValues
        //-------------------------------------------------------------------------
        /// <summary> Получить время по значению параметра. </summary>
        private double[] GetProgValues(Param param) {
            if (param == null)
                return new double[0];

            // A non-enumerable Assigned gives an empty array, as does a null Param.
            var enumerable = param.Assigned as System.Collections.IEnumerable;
            if (enumerable == null)
                return new double[0];

            return
                enumerable
                    .OfType<object>()
                    .Select(Convert.ToDouble)
                    .ToArray();
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::PreBuildPoints
        //-------------------------------------------------------------------------
        /// <summary> Подготовительный этап построения точек. </summary>
        private IList<Point> PreBuildPoints(IList<double> values, int startPosition) {
            // Even indexes hold toggle flags and odd indexes hold times; a trailing flag without a
            // time adds no points.
            var normStartPosition = startPosition;
            var previousPosition = normStartPosition;
            double maxValue = 0;

            var points = new List<Point>() {
                new Point(maxValue, normStartPosition)
            };

            for (int i = 0; i < values.Count; i++) {
                switch (i % 2) {
                    case 0:     // скачок к знач-ию или сброс.
                        previousPosition = normStartPosition;
                        // A nonzero flag flips the level with (x+1)%2, so after any flip the
                        // levels are 0 and 1; a zero flag keeps the level.
                        normStartPosition = Convert.ToBoolean(values[i]) ? (normStartPosition + 1) % 2 : normStartPosition;
                        break;

                    case 1:     // время, в течение которого будет производиться указанная операция.
                        var normPreS = previousPosition;
                        var normS = normStartPosition;
                        // Each time adds a vertical step, the old level then the new one at the
                        // same X, and X never drops below an earlier time. Example: start 0 and
                        // values [1, 2, 0, 5, 1, 8] give (0,0) (2,0) (2,1) (5,1) (5,1) (8,1)
                        // (8,0).
                        points.Add(new Point(maxValue = Math.Max(values[i], maxValue), normPreS));
                        points.Add(new Point(maxValue, normS));
                        break;
                }
            }

            return points;
        }


        //-------------------------------------------------------------------------
        //  ValveGraph::ScalePoints
        //-------------------------------------------------------------------------
        /// <summary> Обработка точек. Первый этап. </summary>
        private IList<Point> ScalePoints(IList<double> values) {
            var points = PreBuildPoints(values, StartPosition);
            // Trimming must come before scaling because it compares raw times with AnalysisTime.
            TrimPoints(points);

            double maxHeight = points.Max(p => p.Y);
            // The highest level lands at Top+10, and Math.Max lifts level 0 to 5 pixels above
            // Bottom; if every level is 0, coef is 0 and the whole line lies 5 pixels above
            // Bottom.
            double coef = maxHeight > 0 ? (AnalysisSection.LastBounds.Height - 10) / maxHeight : 0;

            ProcessPoints(points, point =>
                new Point(point.X, AnalysisSection.LastBounds.Bottom -
                    Math.Max(point.Y * coef, 5)));

            // Times map linearly onto the section width; e.g. AnalysisTime 6, width 300 and left
            // 100 put time 2 at X 200.
            double timeKoef = AnalysisSection.LastBounds.Width / AnalysisTime;
            ProcessPoints(points, point =>
                new Point(point.X * timeKoef + AnalysisSection.LastBounds.Left, point.Y));

            return points;
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::BuildPoints
        //-------------------------------------------------------------------------
        /// <summary> Обработка точек. Второй этап. </summary>
        private IList<Point> BuildPoints(IList<double> values) {
            var points = ScalePoints(values);
            // With fewer than two points there is no shape to close, so no closing points are
            // added.
            if (points.Count < 2)
                return points;

            Point first = points[0];
            Point last  = points[points.Count - 1];

            // Any Prelaunch value other than true takes the working branch.
            if (Prelaunch == true) // предпусковая
            {
                var point0 = points.Min(p => p.Y);
                var point1 = points.Max(p => p.Y);

                var firstPoint = points[0];
                // Points on the lowest Y move to the highest and all others to the lowest,
                // swapping the two drawn levels; firstPoint keeps the level from before the swap.
                ProcessPoints(points, point => 
                    new Point(point.X, Math.Abs(point.Y - point0) < double.Epsilon ? point1 : point0));
                
                first = points[0];
                last  = points[points.Count - 1];

                // вставляем в начале
                points.Insert(0, new Point(ReadySection.LastBounds.Left, first.Y));
                // Inserts at index 0 land in reverse, so the path runs from the enter section's
                // bottom-left along the original first level to the ready section, then steps to
                // the swapped level.
                points.Insert(0, new Point(ReadySection.LastBounds.Left, firstPoint.Y));
                points.Insert(0, new Point(EnterSection.LastBounds.Left, firstPoint.Y));

                // в конце       
                points.Insert(0, EnterSection.LastBounds.BottomLeft);

                // добавляем в конце
                points.Add(new Point(AnalysisSection.LastBounds.Right, last.Y));
                // After the analysis section the path returns to the original first level and runs
                // to the exit section before closing at its bottom-right.
                points.Add(new Point(AnalysisSection.LastBounds.Right, firstPoint.Y));
                points.Add(new Point(ExitSection.LastBounds.Right, firstPoint.Y));

                // в конце
                points.Add(ExitSection.LastBounds.BottomRight);
            }
            else { // рабочая
                // вставляем в начале
                points.Insert(0, new Point(EnterSection.LastBounds.Left, first.Y));
                // The working shape starts at the enter section's bottom-left and follows the
                // first level to the first point.
                points.Insert(0, EnterSection.LastBounds.BottomLeft);
              
                // добавляем в конце
                points.Add(new Point(last.X, first.Y));
                // After the last point the line drops back to the first level at the same X and
                // runs to the end of the exit section.
                points.Add(new Point(ExitSection.LastBounds.Right, first.Y));
                points.Add(ExitSection.LastBounds.BottomRight);
            }


            return points;
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::TrimPoints
        //-------------------------------------------------------------------------
        /// <summary> Обрезать лишние точки </summary>
        private void TrimPoints(IList<Point> points) {
            for (int i = 0; i < points.Count; i++) {
                Point point = points[i];

                // The first point past AnalysisTime and everything after it are removed; with
                // AnalysisTime 6, the example points lose (8,1) and (8,0).
                if (point.X > AnalysisTime) {
                    points.Trim(i);
                    break;
                }
            }

            // The last level is extended to exactly AnalysisTime, which scaling later maps to the
            // analysis section's right edge.
            points.Add(new Point(AnalysisTime, points[points.Count - 1].Y));
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::ProcessPoints
        //-------------------------------------------------------------------------
        /// <summary> Обработка точек. </summary>
        private static void ProcessPoints(IList<Point> source, Func<Point, Point> func) {
            // Points are replaced in place, so successive calls compose, as ScalePoints does with
            // Y and then X.
            for (int i = 0; i < source.Count; i++) {
                Point point = source[i];
                source[i] = func(point);
            }
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::GetTimePoints
        //-------------------------------------------------------------------------
        /// <summary> Получить точки времени. </summary>
        protected override double[] GetTimePoints() {
            // Returns scaled pixel X positions, including the appended AnalysisTime point, not raw
            // times.
            var values = GetProgValues(Param);

            return
                ScalePoints(values)
                    .Select(p => p.X)
                    .ToArray();
        }

        //-------------------------------------------------------------------------
        //  ValveGraph::GetFreeSectionsCoeffs
        //-------------------------------------------------------------------------
        /// <summary> Получить коэффициенты свободных участков. </summary>
        protected override double[] GetFreeSectionsCoeffs(SectionBase[] sections){
            // The same two coefficients are returned whatever sections are passed.
            return new double[] { 1.0d, 0.0d};
        }
        #endregion
    }

    
}
