/*
 * Renders a two-dimensional intensity map of scan data into the plot's bitmap, with time along X
 * and scan along Y, and draws a crosshair marker over it that can be dragged. OnRender clears the
 * bitmap and refills it through RenderScans, except on the render that follows a marker drag, and
 * then draws the markers on top. RenderScans uses CalcAxisCache to map data indices to pixel
 * positions on both axes, then paints one solid block per data cell, working on X columns in
 * parallel. Mouse input drags the markers, zooms the axes and rescales the ViewZ color range; a
 * Shift double-click or the Normalize command recomputes that range from the visible data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    [DesignTimeVisible(true)]
    public class IsoPlot : Plot
    {
        /// <summary>
        /// Flags returned by HitMarkers; Both is X | Y, so HasFlag(Both) holds only when the point
        /// is near both marker lines at once.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
        [Flags]
        private enum Markers
        {
            None = 0,
            X = 1,
            Y = 2,
            Both = X | Y,
        }

        /// <summary>
        /// One step of an axis lookup table: Index is a data index and Point is the whole pixel
        /// coordinate it maps to.
        /// </summary>
        private struct AxisCache
        {
            public int Index;
            public int Point;
        }

        /// <summary>
        /// The coerce callback replaces null with a new View, so ViewZ is never null once it has
        /// been set. The changed callback detaches from the old view and attaches to the new one.
        /// It removes the handler before adding it so the handler is never attached twice.
        /// </summary>
        public static readonly DependencyProperty ViewZProperty =
            DependencyProperty.Register("ViewZ", typeof(View), typeof(IsoPlot),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = null,
                    AffectsRender = true,
                    PropertyChangedCallback = (o, e) =>
                    {
                        var thisObject = (IsoPlot)o;

                        {
                            var value = e.OldValue as INotifyPropertyChanged;
                            if (value != null)
                            {
                                value.PropertyChanged -= thisObject.OnViewPropertyChanged;
                            }
                        }
                        {
                            var value = e.NewValue as INotifyPropertyChanged;
                            if (value != null)
                            {
                                value.PropertyChanged -= thisObject.OnViewPropertyChanged;
                                value.PropertyChanged += thisObject.OnViewPropertyChanged;
                            }
                        }
                    },
                    CoerceValueCallback = (o, v) => v ?? new View(),
                });
        public View ViewZ
        {
            get { return (View)GetValue(ViewZProperty); }
            set { SetValue(ViewZProperty, value); }
        }
        /// <summary>
        /// False until the color range has been taken from visible data; NormalizeColors clears it
        /// so the next render recomputes ViewZ.
        /// </summary>
        private bool _isColorRangeUpdated;

        /// <summary>
        /// Set on each marker drag step so the following OnRender redraws only the markers and
        /// keeps the existing bitmap.
        /// </summary>
        private bool _isMarkerDragging;

        /// <summary>
        /// The setter turns null into an empty Scans, so RenderScans and ViewAll can read it
        /// without a null check.
        /// </summary>
        private Scans _scans;
        public Scans Scans
        {
            get { return _scans; }
            set
            {
                _scans = value ?? new Scans();

                InvalidateVisual();
            }
        }

        public static readonly DependencyProperty MarkerXProperty =
            DependencyProperty.Register("MarkerX", typeof(double), typeof(IsoPlot),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = 0.0,
                    AffectsRender = true,
                });
        public double MarkerX
        {
            get { return (double)GetValue(MarkerXProperty); }
            set { SetValue(MarkerXProperty, value); }
        }

        public static readonly DependencyProperty MarkerYProperty =
            DependencyProperty.Register("MarkerY", typeof(double), typeof(IsoPlot),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = 0.0,
                    AffectsRender = true,
                });
        public double MarkerY
        {
            get { return (double)GetValue(MarkerYProperty); }
            set { SetValue(MarkerYProperty, value); }
        }

        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
        public override byte[] ViewState
        {
            set
            {
                base.ViewState = value;

                ViewLast();
            }
        }

        /// <summary>
        /// Walks the indices from minIndex to maxIndex inclusive and converts each one to a pixel.
        /// It keeps only indices whose pixel differs from the previous kept one, pulls the nearest
        /// off-screen entry on each side onto the edge (0 or maxPoint), and drops the rest.
        /// </summary>
        private static List<AxisCache> CalcAxisCache(int minIndex, int maxIndex, int maxPoint,
            Func<int, double> funcIndexToValue, Func<double, double> funcValueToPoint)
        {
            var result = new List<AxisCache>();
            {
                // Seeded with int.MinValue so the first index is always recorded.
                int point = int.MinValue;

                for (int index = minIndex; index <= maxIndex; index++)
                {
                    int next = (int)funcValueToPoint(funcIndexToValue(index));

                    // Only consecutive duplicates collapse, so several indices landing on one
                    // pixel leave just the first of them.
                    if (point != next)
                    {
                        point = next;
                        result.Add(new AxisCache()
                        {
                            Index = index,
                            Point = next,
                        });
                    }
                }
            }
            {
                // Example with maxPoint 4 and points [-3, -1, 2, 5, 7]: -1 is the negative point
                // closest to 0 and 5 is the smallest point past 4. They become 0 and 4, and -3 and
                // 7 are removed, which leaves [0, 2, 4].
                int indexMin = -1;
                int indexMax = -1;

                for (int i = 0; i < result.Count; i++)
                {
                    int point = result[i].Point;

                    // Among negative points, keeps the one with the largest value, which is
                    // nearest the left or top edge.
                    if (point < 0)
                    {
                        if (indexMin < 0)
                        {
                            indexMin = i;
                        }
                        else if (result[indexMin].Point < point)
                        {
                            indexMin = i;
                        }
                    }

                    // Among points past maxPoint, keeps the smallest one, which is nearest the
                    // right or bottom edge.
                    if (point > maxPoint)
                    {
                        if (indexMax < 0)
                        {
                            indexMax = i;
                        }
                        else if (point < result[indexMax].Point)
                        {
                            indexMax = i;
                        }
                    }
                }

                if (indexMin >= 0)
                {
                    var cache = result[indexMin];
                    cache.Point = 0;
                    result[indexMin] = cache;
                }
                if (indexMax >= 0)
                {
                    var cache = result[indexMax];
                    cache.Point = maxPoint;
                    result[indexMax] = cache;
                }

                // The clamped edge entries survive this filter, so the visible range is covered
                // right up to both borders.
                result.RemoveAll(item => item.Point < 0 || item.Point > maxPoint);
            }

            return result;
        }

        /// <summary>
        /// Data is a flat list holding CountPerScan values per X step, so the value at (x, y) is
        /// data[x * CountPerScan + y]. Pixels are written straight through the bitmap's int
        /// pointer.
        /// </summary>
        private unsafe void RenderScans(BitmapContext writeableBitmap)
        {
            var scans = Scans;
            var data = scans.Data;
            if (data.Count <= 0)
            {
                return;
            }

            int* pixels = writeableBitmap.Pixels;

            int pixelWidth = Bitmap.PixelWidth;
            int pixelHeight = Bitmap.PixelHeight;

            var rangeX = X.View;
            // The visible range is widened by one index on each side so that cells partly
            // off-screen still reach the edges.
            int indexXMin = Math.Max(scans.TimeToIndexX(rangeX.Minimum) - 1, 0);
            // Capped at the number of whole scans. The last axis entry only bounds the segment
            // before it, and its index is never used to read data.
            int indexXMax = Math.Min(scans.TimeToIndexX(rangeX.Maximum) + 1, data.Count / scans.CountPerScan);
            var axisX = CalcAxisCache(indexXMin, indexXMax, pixelWidth - 1, scans.IndexXToTimeDelegate(), X.ValueToPointDelegate());

            var rangeY = Y.View;
            int setScanMin = Math.Max(scans.ScanToIndexY(rangeY.Minimum) - 1, 0);
            // Capped at CountPerScan for the same reason as X; the last Y entry is only the far
            // boundary of the final block.
            int setScanMax = Math.Min(scans.ScanToIndexY(rangeY.Maximum) + 1, scans.CountPerScan);
            var axisY = CalcAxisCache(setScanMin, setScanMax, pixelHeight - 1, scans.IndexYToScanDelegate(), Y.ValueToPointDelegate());

            // Finds the minimum and maximum over the visible cells, reading from scan indexXMin up
            // to but not including indexXMax, and the Y rows in the same half-open way.
            if (!_isColorRangeUpdated)
            {
                double min = double.MaxValue;
                double max = double.MinValue;

                for (int indexX = indexXMin * scans.CountPerScan; indexX < indexXMax * scans.CountPerScan; indexX += scans.CountPerScan)
                {
                    for (int indexY = setScanMin; indexY < setScanMax; indexY++)
                    {
                        var d = data[indexX + indexY];
                        if (min > d)
                        {
                            min = d;
                        }
                        if (max < d)
                        {
                            max = d;
                        }

                        _isColorRangeUpdated = true;
                    }
                }

                if (_isColorRangeUpdated)
                {
                    ViewZ.BeginInit();
                    // Negative minimums are raised to 0, so for data from -5 to 20 the color range
                    // becomes 0 to 20.
                    ViewZ.Minimum = min > 0 ? min : 0;
                    ViewZ.Maximum = max;
                    ViewZ.EndInit();
                }
            }
            // Set even when no cell was visited, so the range is recomputed only after
            // NormalizeColors clears the flag again.
            _isColorRangeUpdated = true;

            var viewZ = ViewZ;
            // Each iteration fills the pixel columns between two neighboring X entries. A
            // segment's right column is also the left column of the next segment.
            Parallel.For(1, axisX.Count, indexX =>
            {
                var cacheX0 = axisX[indexX - 1];
                var cacheX1 = axisX[indexX];
                // Row span in bytes, at 4 bytes per int pixel; for points 10 to 13 that gives 16.
                int width = (cacheX1.Point - cacheX0.Point + 1) * 4;

                int setData = cacheX0.Index * scans.CountPerScan;
                for (int indexY = 1; indexY < axisY.Count; indexY++)
                {
                    var cacheY0 = axisY[indexY - 1];
                    var cacheY1 = axisY[indexY];
                    // A block takes its color from the data cell at its lower-index corner,
                    // (cacheX0.Index, cacheY0.Index), normalized by ViewZ.
                    int color = Helpers.ColorConverter.ToColor(viewZ.Normalize(data[setData + cacheY0.Index]));

                    int setLine = cacheY0.Point * pixelWidth;
                    // Paints one row of the block directly, at row cacheY0.Point.
                    for (int index = setLine + cacheX0.Point; index <= setLine + cacheX1.Point; index++)
                    {
                        pixels[index] = color;
                    }

                    // setLine now points to the first pixel of the painted row; that row is the
                    // source for the copies below.
                    setLine += cacheX0.Point;
                    int sourceIndex = setLine * 4;
                    // Copies the painted row onto each row from cacheY1.Point up to the row just
                    // above cacheY0.Point. This runs only when the higher Y index maps to a
                    // smaller row number; otherwise only the single row is painted.
                    for (int destIndex = cacheY1.Point * pixelWidth + cacheX0.Point;
                         destIndex <= setLine - pixelWidth;
                         destIndex += pixelWidth)
                    {
                        BitmapContext.BlockCopy(writeableBitmap, sourceIndex, writeableBitmap, destIndex * 4, width);
                    }
                }
            });
        }
        /// <summary>
        /// Builds the crosshair at MarkerX and MarkerY. Each 1-pixel foreground line sits between
        /// two background-colored lines, so it stays visible over any map color.
        /// </summary>
        private DrawingGroup RenderMarkers()
        {
            // Falls back to the system window colors when Background or Foreground is null.
            var penBackground = new Pen((Background ?? SystemColors.WindowBrush).GetCurrentValueAsFrozen() as Brush, 1);
            penBackground.Freeze();
            var penForeground = new Pen((Foreground ?? SystemColors.WindowTextBrush).GetCurrentValueAsFrozen() as Brush, 1);
            penForeground.Freeze();

            double pointX = X.ValueToPoint(MarkerX);
            double pointY = Y.ValueToPoint(MarkerY);

            var drawingGroup = new DrawingGroup();
            using (var context = drawingGroup.Open())
            {
                context.DrawLine(penBackground, new Point(pointX - 1, 0), new Point(pointX - 1, RenderSize.Height));
                context.DrawLine(penBackground, new Point(pointX + 1, 0), new Point(pointX + 1, RenderSize.Height));

                context.DrawLine(penBackground, new Point(0, pointY - 1), new Point(RenderSize.Width, pointY - 1));
                context.DrawLine(penBackground, new Point(0, pointY + 1), new Point(RenderSize.Width, pointY + 1));

                context.DrawLine(penForeground, new Point(pointX, 0), new Point(pointX, RenderSize.Height));
                context.DrawLine(penForeground, new Point(0, pointY), new Point(RenderSize.Width, pointY));
            }
            return drawingGroup;
        }

        protected override void OnRender(DrawingContext context)
        {
            // An empty bitmap has no pixels to draw into, so the whole render is skipped.
            if (Bitmap.PixelWidth <= 0 || Bitmap.PixelHeight <= 0)
            {
                return;
            }

            // During a marker drag the map is left as it is, and only the marker overlay below is
            // redrawn.
            if (!_isMarkerDragging)
            {
                using (var writeableBitmap = Bitmap.GetBitmapContext())
                {
                    Bitmap.Clear();
                    RenderScans(writeableBitmap);
                }
            }
            // Cleared after every render, so the next render that is not part of a drag repaints
            // the map.
            _isMarkerDragging = false;

            base.OnRender(context);
            
            var drawingGroup = RenderMarkers();
            // Aliased edges keep the 1-pixel marker lines sharp and unblended.
            RenderOptions.SetEdgeMode(drawingGroup, EdgeMode.Aliased);
            drawingGroup.Freeze();
            context.DrawDrawing(drawingGroup);
        }

        /// <summary>
        /// Tests the point against the full-height vertical marker line and the full-width
        /// horizontal one, each with a tolerance of 5.
        /// </summary>
        private Markers HitMarkers(Point point)
        {
            double px = X.ValueToPoint(MarkerX);
            double py = Y.ValueToPoint(MarkerY);

            var result = Markers.None;

            if (new Helpers.LineSegment { Point1 = new Point(px, 0), Point2 = new Point(px, ActualHeight) }.IntersectsWith(point, 5))
            {
                result |= Markers.X;
            }

            if (new Helpers.LineSegment { Point1 = new Point(0, py), Point2 = new Point(ActualWidth, py) }.IntersectsWith(point, 5))
            {
                result |= Markers.Y;
            }

            return result;
        }
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled)
            {
                return;
            }

            var point = e.GetPosition(this);
            var hit = HitMarkers(point);

            if (hit == Markers.None)
            {
                return;
            }

            e.Handled = true;

            // Near the intersection both flags are set, and the cursor shows movement in all
            // directions.
            if(hit.HasFlag(Markers.Both))
            {
                e.Cursor = Cursors.ScrollAll;
            }
            else if(hit.HasFlag(Markers.X))
            {
                e.Cursor = Cursors.ScrollWE;
            }
            else if(hit.HasFlag(Markers.Y))
            {
                e.Cursor = Cursors.ScrollNS;
            }
        }

        /// <summary>
        /// Sets the X view to the scans' start and end time inside one BeginInit/EndInit pair
        /// before the base handling runs.
        /// </summary>
        public override void ViewAllX()
        {
            var view = X.View;
            view.BeginInit();
            view.Minimum = Scans.StartTime;
            view.Maximum = Scans.EndTime;
            view.EndInit();

            base.ViewAllX();
        }
        /// <summary>
        /// Sets the Y view to the scans' first and last scan before the base handling runs.
        /// </summary>
        public override void ViewAllY()
        {
            var view = Y.View;
            view.BeginInit();
            view.Minimum = Scans.StartScan;
            view.Maximum = Scans.EndScan;
            view.EndInit();

            base.ViewAllY();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A Shift double-click recomputes the color range and does nothing else.
            if (e.ClickCount >= 2)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    e.Handled = true;
                    NormalizeColors();
                    return;
                }
            }

            base.OnMouseLeftButtonDown(e);

            if (e.Handled)
            {
                return;
            }

            var point = e.GetPosition(this);
            var hit = HitMarkers(point);

            if (hit != Markers.None)
            {
                e.Handled = true;

                // The starting positions are kept so that a cancelled drag can put the markers
                // back.
                double oldX = MarkerX;
                double oldY = MarkerY;

                DragDropHandler.Start(this, (drag, action) =>
                {
                    // Tells OnRender to skip the map redraw on each drag step. Only the marker
                    // lines that were hit follow the pointer.
                    _isMarkerDragging = true;

                    if (hit.HasFlag(Markers.X))
                    {
                        MarkerX = action == DragAction.Cancel ? oldX : X.PointToValue(drag.X);
                    }
                    if (hit.HasFlag(Markers.Y))
                    {
                        MarkerY = action == DragAction.Cancel ? oldY : Y.PointToValue(drag.Y);
                    }

                    InvalidateVisual();
                });
                return;
            }

            if (e.Handled)
            {
                return;
            }

            e.Handled = true;
            // When no marker is hit, a drag selects a rectangle to zoom both axes, and a long
            // press moves both markers to the pressed point.
            SelRectHandler.Start(this, true, rect =>
            {
                X.OnMouseRect(rect.Left, rect.Right);
                Y.OnMouseRect(rect.Top, rect.Bottom);
            });
            LongPressHandler.Start(this, p =>
            {
                MarkerX = X.PointToValue(p.X);
                MarkerY = Y.PointToValue(p.Y);
            });
        }
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            if (e.Handled)
            {
                return;
            }

            e.Handled = true;

            var point = e.GetPosition(this);
            {
                // With Shift held, the wheel zooms both axes around the pointer and leaves the
                // color range alone.
                if (Keyboard.IsKeyDown(Key.LeftShift) ||
                    Keyboard.IsKeyDown(Key.RightShift))
                {
                    X.OnMouseWheel(point.X, e.Delta);
                    Y.OnMouseWheel(point.Y, e.Delta);
                    return;
                }
            }

            // Scrolling down doubles the color span and scrolling up halves it. For example, with
            // a Range of 100 and a Minimum of 0, one notch down sets the Maximum to 200.
            double ratio = ViewZ.Range * (e.Delta < 0 ? 2 : (1.0 / 2));

            // With Ctrl held, the Maximum stays fixed and the Minimum moves. With a Range of 100
            // and a Maximum of 100, one notch up gives a Minimum of 50.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                double lastMaximum = ViewZ.Maximum;
                ViewZ.BeginInit();
                ViewZ.Minimum = lastMaximum - ratio;
                ViewZ.Maximum = lastMaximum;
                ViewZ.EndInit();
            }
            else
            {
                // Without a modifier key, the Minimum stays fixed and only the Maximum moves.
                ViewZ.Maximum = ViewZ.Minimum + ratio;
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Only marks the range as stale; the new minimum and maximum are computed during the next
        /// RenderScans.
        /// </summary>
        public void NormalizeColors()
        {
            _isColorRangeUpdated = false;
            InvalidateVisual();
        }
        /// <summary>
        /// Centers both markers in the current X and Y views.
        /// </summary>
        public void ShowMarkers()
        {
            var view = X.View;
            MarkerX = view.Minimum + view.Range / 2;
            view = Y.View;
            MarkerY = view.Minimum + view.Range / 2;
        }

        /// <summary>
        /// Binds the ShowMarker and Normalize chart commands for every IsoPlot instance.
        /// </summary>
        static IsoPlot()
        {
            CommandManager.RegisterClassCommandBinding(typeof(IsoPlot), new CommandBinding(ChartCommands.ShowMarker, (sender, e) =>
            {
                ((IsoPlot)sender).ShowMarkers();
            }));
            CommandManager.RegisterClassCommandBinding(typeof(IsoPlot), new CommandBinding(ChartCommands.Normalize, (sender, e) =>
            {
                ((IsoPlot)sender).NormalizeColors();
            }));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public IsoPlot()
        {
            // Assigning null goes through the Scans setter and the ViewZ coercion. This creates an
            // empty Scans and a real View, and it attaches the view's change handler, because the
            // registered default of ViewZ is null.
            Scans = null;
            ViewZ = null;
        }
    }
}
