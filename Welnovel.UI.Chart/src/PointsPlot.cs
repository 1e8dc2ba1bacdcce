/*
 * Draws sequences of labeled points on a chart, each as bare points, a polyline or spectrum bars
 * down to Y = 0, with text labels and a vertical marker at MarkerX. OnRender clears the shared
 * Bitmap, draws lines, points and the marker into it, then draws labels through the
 * DrawingContext. CalcLines turns a sequence into pixel segments for both drawing and hit tests,
 * so the pointer reacts exactly where lines appear. A left press either drags the marker, pans on
 * a line, or starts zoom and marker placement; ViewAllX and ViewAllY fit the axes to the data plus
 * Padding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Helpers;
using LineSegment = Welnovel.UI.Chart.Helpers.LineSegment;

namespace Welnovel.UI.Chart
{
    [DesignTimeVisible(true)]
    public class PointsPlot : Plot
    {
        /// <summary>
        /// NaN means no marker is shown.
        /// </summary>
        public static readonly DependencyProperty MarkerXProperty =
            DependencyProperty.Register("MarkerX", typeof (double), typeof (PointsPlot),
                new FrameworkPropertyMetadata(double.NaN,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LabelsOrientationProperty =
            DependencyProperty.Register("LabelsOrientation", typeof (Orientation), typeof (PointsPlot),
                new FrameworkPropertyMetadata(Orientation.Vertical,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty UseLabelsDecimatorProperty =
            DependencyProperty.Register("UseLabelsDecimator", typeof (bool), typeof (PointsPlot),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Invisible draws no lines, Polyline joins consecutive points, and Spectrum draws a
        /// vertical bar from each point down to Y = 0.
        /// </summary>
        enum LinesStyle
        {
            Invisible,
            Polyline,
            Spectrum,
        }

        class Sequence
        {
            public Sequence(IEnumerable<LabeledPoint> points, Color color, bool isPointsVisible, LinesStyle linesStyle)
            {
                // An array argument is kept rather than copied, so later changes to the caller's
                // array show in the plot; null becomes an empty array.
                _points = points as LabeledPoint[] ??
                          (points ?? Enumerable.Empty<LabeledPoint>()).ToArray();
                Color = color;
                IsPointsVisible = isPointsVisible;
                LinesStyle = linesStyle;
            }

            readonly LabeledPoint[] _points;

            public LabeledPoint[] Points
            {
                get { return _points; }
            }

            public Color Color { get; private set; }
            public bool IsPointsVisible { get; private set; }
            public LinesStyle LinesStyle { get; private set; }
        }

        /// <summary>
        /// Sequences are drawn in the order they were added, so later ones paint over earlier ones;
        /// HitLines checks them in the same order.
        /// </summary>
        readonly List<Sequence> _sequences = new List<Sequence>();
        /// <summary>
        /// When true, a click without movement on empty plot area moves MarkerX to that spot.
        /// </summary>
        bool _isLivelyMarkerX = true;

        /// <summary>
        /// Copies the X and Y of every sequence that has lines into plain Points. The result has
        /// one slot per sequence, but a skipped Invisible sequence does not advance i, so one
        /// trailing slot per skipped sequence stays null.
        /// </summary>
        public Point[][] GetGraphPoints()
        {
            var points = new Point[_sequences.Count][];
            int i = 0;
            foreach (var sequence in _sequences)
            {
                if (sequence.LinesStyle == LinesStyle.Invisible) continue;

                points[i] = new Point[sequence.Points.Length];
                for (var j = 0; j < sequence.Points.Length; j++)
                {
                    points[i][j] = new Point(sequence.Points[j].X, sequence.Points[j].Y);
                }
                i++;
            }
            return points;
        }

        public double MarkerX
        {
            get
            {
                // While IsDisabledMarkerX is set, MarkerX reads as NaN and any assigned value is
                // stored as NaN.
                return IsDisabledMarkerX ? double.NaN : (double)GetValue(MarkerXProperty);
            }

            set
            {
                SetValue(MarkerXProperty, IsDisabledMarkerX ? double.NaN : value);
            }
        }

        public bool IsLivelyMarkerX
        {
            get { return _isLivelyMarkerX; }
            set { _isLivelyMarkerX = value; }
        }

        public bool IsDisabledMarkerX { get; set; }

        public override byte[] ViewState
        {
            set
            {
                base.ViewState = value;
                ViewLast();
            }
        }

        /// <summary>
        /// Each Add method appends a sequence and calls ViewLast. AddPoints uses Invisible, so with
        /// isPointsVisible left false only its labels are drawn.
        /// </summary>
        public void AddPoints(IEnumerable<LabeledPoint> points, Color color, bool isPointsVisible = false)
        {
            _sequences.Add(new Sequence(
                points, color, isPointsVisible, LinesStyle.Invisible));
            ViewLast();
        }

        public void AddPolyline(IEnumerable<LabeledPoint> points, Color color, bool isPointsVisible = false)
        {
            _sequences.Add(new Sequence(
                points, color, isPointsVisible, LinesStyle.Polyline));
            ViewLast();
        }

        public void AddSpectrum(IEnumerable<LabeledPoint> points, Color color)
        {
            // Spectrum sequences never show point markers.
            _sequences.Add(new Sequence(
                points, color, false, LinesStyle.Spectrum));
            ViewLast();
        }

        public void Clear()
        {
            _sequences.Clear();
            ViewLast();
        }

        public Orientation LabelsOrientation
        {
            get { return (Orientation)GetValue(LabelsOrientationProperty); }
            set { SetValue(LabelsOrientationProperty, value); }
        }

        public bool UseLabelsDecimator
        {
            get { return (bool)GetValue(UseLabelsDecimatorProperty); }
            set { SetValue(UseLabelsDecimatorProperty, value); }
        }

        Thickness _padding;

        public Thickness Padding
        {
            get { return _padding; }
            set
            {
                // Assigning an equal Thickness does nothing. Each side is read as a percentage of
                // the data span in ViewAllX and ViewAllY.
                if (_padding == value)
                {
                    return;
                }
                _padding = value;
                ViewLast();
            }
        }

        /// <summary>
        /// Returns screen-space segments for the part of the sequence between viewX1 and viewX2,
        /// both limited to the current X view. The searches treat Points as sorted by ascending X.
        /// </summary>
        IEnumerable<LineSegment> CalcLines(Sequence sequence,
            double viewX1 = double.NegativeInfinity, double viewX2 = double.PositiveInfinity)
        {
            if (viewX1 < X.View.Minimum) viewX1 = X.View.Minimum;
            if (viewX2 > X.View.Maximum) viewX2 = X.View.Maximum;

            int index1 = Array.FindIndex(
                sequence.Points, point => point.X >= viewX1);
            int index2 = Array.FindLastIndex(
                sequence.Points, point => point.X <= viewX2);
            // The index range is widened by one point on each side, so the segments crossing the
            // left and right edges of the view are still produced.
            var segment = new ListSegment<LabeledPoint>(sequence.Points, index1 - 1, index2 + 1);
            if (segment.Count < 1 || sequence.LinesStyle == LinesStyle.Invisible)
            {
                return new LineSegment[0];
            }

            // Example: 3 points give 2 polyline segments or 3 spectrum bars, and the capacity
            // covers both.
            var lines = new List<LineSegment>(sequence.LinesStyle == LinesStyle.Spectrum
                ? segment.Count*2
                : segment.Count);
            var xToPoint = X.ValueToPointDelegate();
            var yToPoint = Y.ValueToPointDelegate();
            int index = segment.Index1;
            var point1 = new Point(xToPoint(segment.List[index].X), yToPoint(segment.List[index].Y));
            // Pixel row of the value 0, where every spectrum bar ends.
            double medianPoint = yToPoint(0.0);
            if (sequence.LinesStyle == LinesStyle.Spectrum)
            {
                // The first point yields a bar only in spectrum mode; a polyline needs a second
                // point before its first segment.
                lines.Add(new LineSegment { Point1 = point1, Point2 = new Point(point1.X, medianPoint) });
            }
            for (index++; index <= segment.Index2; index++)
            {
                var point2 = new Point(xToPoint(segment.List[index].X), yToPoint(segment.List[index].Y));
                lines.Add(sequence.LinesStyle == LinesStyle.Spectrum
                    ? new LineSegment { Point1 = point2, Point2 = new Point(point2.X, medianPoint) }
                    : new LineSegment { Point1 = point1, Point2 = point2 });
                point1 = point2;
            }
            return lines;
        }

        void RenderLines(Sequence sequence)
        {
            if (sequence.LinesStyle == LinesStyle.Invisible)
            {
                return;
            }
            var clip = RenderClip();
            int color = RenderColor(sequence.Color);
            // The default bounds mean the whole visible X range.
            foreach (var line in CalcLines(sequence))
            {
                RenderLine(line, color, clip);
            }
        }

        void RenderPoints(Sequence sequence)
        {
            if (!sequence.IsPointsVisible)
            {
                return;
            }
            var xToPoint = X.ValueToPointDelegate();
            var yToPoint = Y.ValueToPointDelegate();
            int color = RenderColor(sequence.Color);
            foreach (var point in sequence.Points)
            {
                // A point is drawn only when it lies inside both axis views, as a small square one
                // pixel out from its position on each side.
                if (X.View.InRange(point.X) && Y.View.InRange(point.Y))
                {
                    int pointX = (int)xToPoint(point.X);
                    int pointY = (int)yToPoint(point.Y);
                    Bitmap.DrawRectangle(
                        pointX - 1, pointY - 1, pointX + 1, pointY + 1, color);
                }
            }
        }

        /// <summary>
        /// Draws each point's Label as text in the sequence colour, through the DrawingContext
        /// rather than the bitmap.
        /// </summary>
        [Localizable(false)]
        void RenderLabels(DrawingContext context, Sequence sequence)
        {
            var render = new TextRender(this, new SolidColorBrush(sequence.Color));
            var xToPoint = X.ValueToPointDelegate();
            var yToPoint = Y.ValueToPointDelegate();
            double height = ActualHeight;
            bool vertical = LabelsOrientation == Orientation.Vertical;
            // A \0 inside a label separates its parts: two spaces keep them on one rotated line,
            // and a newline stacks them when labels are horizontal.
            string format = vertical ? "  " : Environment.NewLine;
            var alignment = vertical ? TextAlignment.Left : TextAlignment.Center;
            var decimator = UseLabelsDecimator ? new Decimator(sequence.Points.Length) : null;

            // Vertical labels rotate the context by -90 degrees, so locations are computed in
            // rotated space, where the screen Y becomes the negated X and the screen X becomes Y.
            // The finally block pops the transform even if drawing throws.
            if (vertical) context.PushTransform(new RotateTransform(-90));
            try
            {
                // Labels with more Weight reach the decimator first, before lighter ones.
                foreach (var point in sequence.Points.OrderByDescending(point => point.Weight))
                {
                    if (!X.View.InRange(point.X))
                        continue;

                    if (string.IsNullOrWhiteSpace(point.Label))
                        continue;

                    FormattedText text = render.GetFormattedText(
                        point.Label.Replace("\0", format), alignment);
                    Size size = new Size(text.Width, text.Height);
                    // Vertical labels start 5 pixels above the point and are centred on its X.
                    // Horizontal labels are centred on the point's X with their bottom 5 pixels
                    // above it. Each is passed through ToRange with the control height.
                    Point location = vertical
                        ? new Point(
                            -(yToPoint(point.Y) - 5).ToRange(size.Width, height),
                            xToPoint(point.X) - size.Height/2 - 1)
                        : new Point(
                            xToPoint(point.X),
                            (yToPoint(point.Y) - size.Height - 5).ToRange(0, height - size.Height));

                    if (decimator != null && !decimator.Check(new Rect(location, size)))
                    {
                        continue;
                    }

                    context.DrawText(text, location);
                }
            }
            finally
            {
                if (vertical) context.Pop();
            }
        }

        void RenderMarkerX()
        {
            // A full-height line at MarkerX in the system highlight colour.
            double viewX = X.ValueToPoint(MarkerX);
            var clip = RenderClip();
            int color = RenderColor(SystemColors.HighlightColor);
            RenderLine(new LineSegment { Point1 = new Point(viewX, 0), Point2 = new Point(viewX, clip.Height) },
                color, clip);
        }

        protected override void OnRender(DrawingContext context)
        {
            // A bitmap with no pixels is not drawn into at all.
            if (Bitmap.PixelWidth <= 0 || Bitmap.PixelHeight <= 0)
            {
                return;
            }

            // Bitmap drawing happens inside GetBitmapContext. Labels come after base.OnRender, so
            // they sit above what the base class renders.
            using (Bitmap.GetBitmapContext())
            {
                Bitmap.Clear();
                foreach (var sequence in _sequences)
                {
                    RenderLines(sequence);
                    RenderPoints(sequence);
                }
                RenderMarkerX();
            }
            base.OnRender(context);

            foreach (var sequence in _sequences)
            {
                RenderLabels(context, sequence);
            }
        }

        /// <summary>
        /// Returns the first sequence, in insertion order, with a line within 5 pixels of point.
        /// Lines are computed only for the values 5 pixels left and right of the pointer.
        /// </summary>
        Sequence HitLines(Point point)
        {
            return _sequences
                .Where(sequence => sequence.LinesStyle != LinesStyle.Invisible)
                .Select(sequence => new
                {
                    sequence,
                    lines = CalcLines(sequence,
                        X.PointToValue(point.X - 5),
                        X.PointToValue(point.X + 5))
                })
                .Where(a => a.lines.Any(line => line.IntersectsWith(point, 5)))
                .Select(a => a.sequence)
                .FirstOrDefault();
        }

        bool HitMarkerX(Point point)
        {
            // A hit means point lies within 5 pixels of the full-height marker line.
            double pointX = X.ValueToPoint(MarkerX);

            var line = new LineSegment();
            line.Point1 = new Point(pointX, 0);
            line.Point2 = new Point(pointX, ActualHeight);
            return line.IntersectsWith(point, 5);
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled) return;

            var point = e.GetPosition(this);

            // The marker takes priority over lines when both are under the pointer, the same order
            // OnMouseLeftButtonDown uses.
            if (HitMarkerX(point))
            {
                e.Handled = true;
                e.Cursor = Cursors.ScrollWE;
                return;
            }

            if (HitLines(point) != null)
            {
                e.Handled = true;
                e.Cursor = Cursors.ScrollAll;
            }
        }

        public override void ViewAllX()
        {
            // Takes each non-empty sequence's first and last X as its extent, which relies on
            // points sorted by X; with no points the range is 0 to 100.
            var allPoints = _sequences
                .Select(sequence => sequence.Points)
                .Where(points => points.Length > 0)
                .ToArray();
            double minX = allPoints.Length > 0 ? allPoints.Min(points => points[0].X) : 0;
            double maxX = allPoints.Length > 0 ? allPoints.Max(points => points[points.Length - 1].X) : 100;
            double rangeX = (maxX - minX)/100;
            // Equal bounds are spread to a range 100 wide around the value. rangeX is taken before
            // this step, so Padding then adds nothing. Example: a single point at X = 10 gives -40
            // to 60.
            if (maxX.IsEqual(minX)) maxX = (minX -= 50) + 100;
            var view = X.View;
            view.BeginInit();
            // Example: data from 0 to 200 with Padding.Left 5 gives rangeX 2 and Minimum -10.
            view.Minimum = minX - rangeX*Padding.Left;
            view.Maximum = maxX + rangeX*Padding.Right;
            view.EndInit();
            base.ViewAllX();
        }

        public override void ViewAllY()
        {
            double minY = double.PositiveInfinity;
            double maxY = double.NegativeInfinity;
            foreach (var sequence in _sequences)
            {
                // Only points inside the current X view count, so calling this after ViewAllX fits
                // Y to the newly visible data.
                var points = sequence.Points.Where(point => X.View.InRange(point.X)).ToArray();
                if (points.Length <= 0) continue;
                // Spectrum bars end at 0, so 0 is kept inside the Y range.
                if (sequence.LinesStyle == LinesStyle.Spectrum) minY = Math.Min(minY, 0);
                minY = Math.Min(minY, points.Min(point => point.Y));
                maxY = Math.Max(maxY, points.Max(point => point.Y));
            }
            // With no visible points the range is 0 to 100.
            if (double.IsPositiveInfinity(minY)) minY = 0;
            if (double.IsNegativeInfinity(maxY)) maxY = 100;
            double rangeY = (maxY - minY)/100;
            if (maxY.IsEqual(minY)) maxY = (minY -= 50) + 100;
            var view = Y.View;
            view.BeginInit();
            view.Minimum = minY - rangeY*Padding.Bottom;
            // Example: Y data from 0 to 50 with Padding.Top 10 gives rangeY 0.5 and Maximum 55.
            view.Maximum = maxY + rangeY*Padding.Top;
            view.EndInit();
            base.ViewAllY();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled) return;

            var point = e.GetPosition(this);
            if (HitMarkerX(point))
            {
                // Drag ViewMarker
                e.Handled = true;
                // A cancelled drag restores the value from before the press; otherwise each drag
                // update moves the marker to the pointer's X.
                double oldValue = MarkerX;
                DragDropHandler.Start(this, (drag, action) =>
                {
                    MarkerX = action != DragAction.Cancel ? X.PointToValue(drag.X) : oldValue;
                    InvalidateVisual();
                });
                return;
            }

            if (HitLines(point) != null)
            {
                // Drag
                e.Handled = true;
                // Panning shifts both view minima by the value distance between the press point
                // and the current pointer. It always measures from the minima saved at the press,
                // not from the previous update.
                var startMinimum = new Point(X.View.Minimum, Y.View.Minimum);
                DragDropHandler.Start(this, (drag, action) =>
                {
                    X.View.Minimum = startMinimum.X + X.PointToValue(point.X) - X.PointToValue(drag.X);
                    Y.View.Minimum = startMinimum.Y + Y.PointToValue(point.Y) - Y.PointToValue(drag.Y);
                });
                return;
            }

            if (e.Handled) return;

            // Zoom, longpress - ViewMarker
            e.Handled = true;
            // On empty area, a selection rectangle zoom, a long press that places the marker and,
            // if IsLivelyMarkerX, a click that places it are all started from the same press.
            SelRectHandler.Start(this, true, rect =>
            {
                X.OnMouseRect(rect.Left, rect.Right);
                Y.OnMouseRect(rect.Top, rect.Bottom);
            });
            LongPressHandler.Start(this, p => MarkerX = X.PointToValue(p.X));

            // ViewMarker
            if (IsLivelyMarkerX)
            {
                DragDropHandler.Start(this, (drag, action) =>
                {
                    // Only a drop at exactly the press point, which is a click with no movement,
                    // moves the marker.
                    if (action == DragAction.Drop && point == drag)
                    {
                        MarkerX = X.PointToValue(drag.X);
                    }
                });
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled) return;
            e.Handled = true;
            var center = e.GetPosition(this);
            // Shift zooms both axes about the pointer. A plain wheel only scales ViewY.Range: it
            // doubles when scrolling down (negative Delta) and halves when scrolling up.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                X.OnMouseWheel(center.X, e.Delta);
                Y.OnMouseWheel(center.Y, e.Delta);
            }
            else
            {
                ViewY.Range *= e.Delta < 0 ? 2 : 0.5;
            }
        }

        static PointsPlot()
        {
            // ShowMarker toggles the marker. A marker inside the X view is hidden with NaN;
            // otherwise it goes to the view centre, for example Minimum 100 and Range 40 give 120.
            // The command is unavailable while IsDisabledMarkerX is set.
            CommandManager.RegisterClassCommandBinding(typeof(PointsPlot), new CommandBinding(
                ChartCommands.ShowMarker,
                (sender, e) =>
                {
                    var that = (PointsPlot)sender;
                    if (that.X.View.InRange(that.MarkerX))
                    {
                        that.MarkerX = double.NaN;
                    }
                    else
                    {
                        that.MarkerX = that.X.View.Minimum + that.X.View.Range / 2;
                    }
                },
                (sender, e) => e.CanExecute = !((PointsPlot)sender).IsDisabledMarkerX));
        }
    }
}
