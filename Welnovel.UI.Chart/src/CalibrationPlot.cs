/*
 * Draws a calibration chart for the selected peak into the base plot's bitmap. It draws a curve
 * from the peak's calibration function with faint lines at minus and plus its delta, then one
 * circle per calibration point with a vertical error bar, and a cross over each rejected point.
 * Setting Peak clears ActivePoint and calls ViewAll; ViewAllX and ViewAllY size the axes from the
 * points' ranges. Mouse hit tests check points before the curve. Clicking a point selects its
 * chromatogram into ActivePoint; a click on a point or on the curve starts panning, and a click
 * elsewhere starts a rectangle selection handed to the axes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Helpers;
using Welnovel.Chromatogram.Model;
using System.Collections.Generic;
using System.Linq;

using WindowsColor = System.Windows.Media.Color;

namespace Welnovel.UI.Chart
{
    [DesignTimeVisible(true)]
    public class CalibrationPlot : Plot, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with AffectsRender, so any change of the selected chromatogram triggers a
        /// redraw that repaints its circle in the highlight colour.
        /// </summary>
        public static readonly DependencyProperty ActivePointProperty =
            DependencyProperty.Register(
                "ActivePoint",
                typeof(Chromatogram.Model.Chromatogram),
                typeof(CalibrationPlot),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender)
            );

        /// <summary>
        /// The constructor assigns this through the Peak setter, which replaces null with an empty
        /// wrapper, so drawing and hit testing read Peak.Points without a null check.
        /// </summary>
        private PeakWrapper _peak;

        /// <summary>
        /// <see cref="PropertyChanged"/>
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 選択しているピーク
        /// </summary>
        public PeakWrapper Peak
        {
            get
            {
                return _peak;
            }
            set
            {
                // A null selection becomes a wrapper around a new empty Peak and package, so the
                // plot always has a wrapper to read from.
                _peak = value ?? new PeakWrapper(new Peak(), new ChromatogramPackage(), null);

                PropertyChanged.Raise(
                    this,
                    "Peak"
                );

                // The previous selection belongs to the old peak, so it is cleared before the view
                // is re-fitted.
                ActivePoint = null;

                ViewAll();
            }
        }

        /// <summary>
        /// 選択しているクロマトグラム
        /// </summary>
        public Chromatogram.Model.Chromatogram ActivePoint
        {
            get
            {
                return (Chromatogram.Model.Chromatogram)GetValue(ActivePointProperty);
            }
            set
            {
                SetValue(ActivePointProperty, value);
            }
        }

        /// <summary>
        /// 表示状態
        /// </summary>
        public override byte[] ViewState
        {
            set
            {
                base.ViewState = value;
                // After the stored view state is restored, ViewLast from the base plot is applied
                // on top of it.
                ViewLast();
            }
        }

        /// <summary>
        /// Base colour for the curve and the points; faint lines pass it to RenderColor with 0.25,
        /// and the constructor sets it to black.
        /// </summary>
        public WindowsColor Color { set; get; }

        /// <summary>
        /// Samples the calibration function once per pixel column between the clipped bounds and
        /// joins neighbouring samples into segments: index 0 is the central curve, 1 and 2 the
        /// curve minus and plus the delta. Bounds are pixel X positions and default to the whole
        /// bitmap width. For example viewX1 = 10.4 and viewX2 = 14 give columns 10 to 14 and four
        /// segment triples.
        /// </summary>
        private IEnumerable<LineSegment[]> CalcFunction(double viewX1 = Double.NegativeInfinity, double viewX2 = Double.PositiveInfinity)
        {
            var x1 = (int)Math.Max(0.0, viewX1);
            var x2 = (int)Math.Min(Bitmap.PixelWidth, viewX2);

            // An empty or inverted range, such as a hit test left of the plot, yields no segments.
            if (x1 >= x2)
            {
                return new LineSegment[][] { };
            }

            var res = new List<LineSegment[]>(x2 - x1);
            // w turns a pixel column into an X axis value, which the function maps to a quantity
            // with its delta; h turns a quantity into a pixel row.
            var w = X.PointToValueDelegate();
            var h = Y.ValueToPointDelegate();
            // Read once, because PeakWrapper.CalibrationFunc builds a new function object on each
            // read in the logarithmic case.
            var func = Peak.CalibrationFunc;

            var x = x1;
            var value = func.ResponseToQuantity(w(x));
            var l = new[] {
							  new Point(x, h(value.Value)),
							  new Point(x, h(value.Value - value.Delta)),
							  new Point(x, h(value.Value + value.Delta))
						  };

            x++;
            for (; x <= x2; x++)
            {
                value = func.ResponseToQuantity(w(x));
                var r = new[] {
								  new Point(x, h(value.Value)),
								  new Point(x, h(value.Value - value.Delta)),
								  new Point(x, h(value.Value + value.Delta))
							  };
                res.Add(new[] {
							      new LineSegment { Point1=l[0], Point2=r[0] },
							      new LineSegment { Point1=l[1], Point2=r[1] },
							      new LineSegment { Point1=l[2], Point2=r[2] },
							  });
                // The right end becomes the next left end, so each column is evaluated only once.
                l = r;
            }
            return res;
        }

        private void RenderFunction()
        {
            var clip = RenderClip();
            var lineColor = RenderColor(Color, 1d);
            var faintLineColor = RenderColor(Color, 0.25d);

            // Faint delta lines are drawn first so the central curve lies over them.
            foreach (var line in CalcFunction())
            {
                RenderLine(line[1], faintLineColor, clip);
                RenderLine(line[2], faintLineColor, clip);
                RenderLine(line[0], lineColor, clip);
            }
        }

        private void RenderPoints()
        {
            var w = X.ValueToPointDelegate();
            var h = Y.ValueToPointDelegate();
            var clip = RenderClip();
            var lineColor = RenderColor(Color, 1d);
            var faintLineColor = RenderColor(Color, 0.25d);
            var highlightColor = RenderColor(SystemColors.HighlightColor, 0.5d); // 強調表示色
            var fillColor = RenderColor(SystemColors.WindowColor, 1d);

            // Ordering by the boolean puts false first, so the selected chromatogram's point is
            // drawn last and stays above overlapping circles.
            foreach (var item in Peak.Points.OrderBy(p => p.Chromatogram == ActivePoint))
            {
                // Response goes on X and quantity on Y, the same mapping the curve uses.
                var point = new Point(w(item.Response), h(item.Quantity.Value));
                // Points outside the clip are skipped entirely, including their error bars and
                // crosses.
                if (clip.Contains(point))
                {
                    //誤差をRender
                    if (item.Quantity.Delta > 0)
                    {
                        var line = new LineSegment
                        {
                            Point1 = new Point(point.X, h(item.Quantity.Value - item.Quantity.Delta)),
                            Point2 = new Point(point.X, h(item.Quantity.Value + item.Quantity.Delta))
                        };
                        RenderLine(line, faintLineColor, clip);
                    }
                    //円をRender
                    RenderCircle(point, Radius, lineColor, (item.Chromatogram == ActivePoint) ? highlightColor : fillColor, clip);

                    //reject されていたらRender
                    if (item.IsReject)
                    {
                        // Two diagonals reaching 7 pixels each way from the centre form the cross
                        // over a rejected point.
                        RenderLine(new LineSegment { Point1 = new Point(point.X - 7, point.Y - 7), Point2 = new Point(point.X + 7, point.Y + 7) }, lineColor, clip);
                        RenderLine(new LineSegment { Point1 = new Point(point.X - 7, point.Y + 7), Point2 = new Point(point.X + 7, point.Y - 7) }, lineColor, clip);
                    }
                }
            }
        }

        /// <summary>
		/// <see cref="Plot.OnRender"/>
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext context)
        {
            // With a zero-sized bitmap there is nothing to draw, and the base render is skipped as
            // well.
            if (Bitmap.PixelWidth <= 0 || Bitmap.PixelHeight <= 0)
            {
                return;
            }
            // Clearing and all drawing happen inside one bitmap context, which is disposed before
            // the base class renders.
            using (var b = Bitmap.GetBitmapContext())
            {
                Bitmap.Clear();
                RenderFunction();
                RenderPoints();
            }
            base.OnRender(context);
        }

        private bool HitFunction(Point point)
        {
            // Only columns within Tolerance pixels either side of the point are computed, and only
            // the central curve at index 0 counts as a hit.
            return CalcFunction(point.X - Tolerance, point.X + Tolerance).Any(line => line[0].IntersectsWith(point, Tolerance));
        }

        private Chromatogram.Model.Chromatogram HitPoint(Point point)
        {
            // Ordering by "not selected" puts the selected point first, so where points overlap
            // within Tolerance pixels the current selection wins the hit.
            var item = Peak.Points.OrderBy(p => !(p.Chromatogram == ActivePoint)).FirstOrDefault(p => (new Point(X.ValueToPoint(p.Response), Y.ValueToPoint(p.Quantity.Value)) - point).Length < Tolerance);
            return (item != null) ? item.Chromatogram : null;
        }

        /// <summary>
		/// <see cref="UIElement.OnQueryCursor"/>
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled)
            {
                return;
            }
            var point = e.GetPosition(this);
            // A point takes precedence over the curve, matching the order used on a mouse click.
            if (HitPoint(point) != null)
            {
                e.Handled = true;
                e.Cursor = Cursors.Hand;
                return;
            }
            // The ScrollAll cursor marks the curve as draggable; dragging it pans the view just as
            // dragging a point does.
            if (HitFunction(point))
            {
                e.Handled = true;
                e.Cursor = Cursors.ScrollAll; //移動
                return;
            }
        }

        /// <summary>
        /// <see cref="Plot.ViewAllX"/>
        /// </summary>
        public override void ViewAllX()
        {
            // With no points the range falls back to 0 to 100 before padding; otherwise it spans
            // the smallest to largest response. The span is padded by a fiftieth on each side, and
            // the minimum is held at 0 or below. For example responses 10 to 60 give delta 1 and a
            // view of 0 to 61.
            var points = Peak.Points.ToArray();
            var min = 0.0;
            var max = 100.0;
            if (points.Any()) {
                min = points.Min(point => point.Response);
                max = points.Max(point => point.Response);
            }

            var delta = (max - min) / 50;

            var view = X.View;
            view.BeginInit(null);
            view.Minimum = Math.Min(min - delta, 0);
            view.Maximum = max + delta;
            view.EndInit(null);
            base.ViewAllX();
        }

        /// <summary>
		/// <see cref="Plot.ViewAllY"/>
        /// </summary>
        public override void ViewAllY()
        {
            // Fitted like ViewAllX but on quantities widened by their deltas, so every error bar
            // fits inside the view.
            var points = Peak.Points.ToArray();
            var min = 0.0;
            var max = 100.0;
            if (points.Any()) {
                min = points.Min(point => point.Quantity.Value - point.Quantity.Delta);
                max = points.Max(point => point.Quantity.Value + point.Quantity.Delta);
            }

            var delta = (max - min) / 50;

            var view = Y.View;
            view.BeginInit(null);
            view.Minimum = Math.Min(min - delta, 0);
            view.Maximum = max + delta;
            view.EndInit(null);
            base.ViewAllY();
        }

        /// <summary>
		/// <see cref="UIElement.OnMouseLeftButtonDown"/>
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
            {
                return;
            }

            var point = e.GetPosition(this);
            var poi = HitPoint(point);

            // Only a point hit changes the selection; a curve hit leaves ActivePoint as it was.
            if (poi != null)
            {
                ActivePoint = poi;
            }

            if (poi != null || HitFunction(point))
            {
                e.Handled = true;
                // The pan is computed from the view minimum at press time plus the total mouse
                // travel converted to axis values, so repeated drag callbacks do not accumulate
                // error.
                var startMinimum = new Point(X.View.Minimum, Y.View.Minimum);
                DragDropHandler.Start(this, (drag, action) =>
                {
                    X.View.Minimum = startMinimum.X + X.PointToValue(point.X) - X.PointToValue(drag.X);
                    Y.View.Minimum = startMinimum.Y + Y.PointToValue(point.Y) - Y.PointToValue(drag.Y);
                });
                return;
            }
            if (e.Handled)
            {
                return;
            }
            e.Handled = true;
            // Away from points and the curve, a rectangle drag is started and its horizontal and
            // vertical edges are handed to the X and Y axes.
            SelRectHandler.Start(this, true, rect =>
            {
                X.OnMouseRect(rect.Left, rect.Right);
                Y.OnMouseRect(rect.Top, rect.Bottom);
            });
        }

        /// <summary>
		/// <see cref="UIElement.OnMouseWheel"/>
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled)
            {
                return;
            }
            e.Handled = true;
            var point = e.GetPosition(this);
            // With Shift held, both axes receive the wheel at the cursor; otherwise only the Y
            // range changes, doubling for a negative wheel delta and halving for a positive one.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                X.OnMouseWheel(point.X, e.Delta);
                Y.OnMouseWheel(point.Y, e.Delta);
                return;
            }
            ViewY.Range *= ((e.Delta < 0) ? 2.0 : 0.5);
            return;
        }

        /// <summary>
        /// 構築
        /// </summary>
        public CalibrationPlot()
            : base()
        {
            // Going through the setter installs the empty wrapper, so Peak is never null
            // afterwards.
            Peak = null;
            Color = WindowsColor.FromRgb(0x00, 0x00, 0x00);
        }
    }
}
