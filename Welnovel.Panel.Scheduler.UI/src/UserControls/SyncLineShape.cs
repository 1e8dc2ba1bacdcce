/*
 * A WPF shape that strokes an unfilled connector from (X1,Y1) to (X2,Y2), either as one cubic
 * Bezier or as a right-angled polyline, chosen by GeometryType. Each end has a
 * ConnectorOrientation that sets the direction the line leaves that point. Changing any of the six
 * dependency properties only invalidates the visual, and the next read of DefiningGeometry
 * rebuilds one cached PathGeometry in place through UpdateGeometry. GeometryType and
 * ConnectorExtension are plain properties, so setting them does not trigger a redraw by itself.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class SyncLineShape : Shape
    {
        public static readonly DependencyProperty X1Property =
            DependencyProperty.Register("X1", typeof (double), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(0.0, ParamsChanged));

        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register("Y1", typeof (double), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(0.0, ParamsChanged));

        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register("X2", typeof (double), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(0.0, ParamsChanged));

        public static readonly DependencyProperty Y2Property =
            DependencyProperty.Register("Y2", typeof (double), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(0.0, ParamsChanged));

        public static readonly DependencyProperty Orientation1Property =
            DependencyProperty.Register("Orientation1",
                typeof (ConnectorOrientation), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(ConnectorOrientation.Left, ParamsChanged));

        public static readonly DependencyProperty Orientation2Property =
            DependencyProperty.Register("Orientation2",
                typeof (ConnectorOrientation), typeof (SyncLineShape),
                new FrameworkPropertyMetadata(ConnectorOrientation.Left, ParamsChanged));

        /// <summary>
        /// Distance the polyline first steps out from each endpoint before turning. It is used by
        /// FirstStep only, and the Bezier path ignores it.
        /// </summary>
        private double _connectorExtension = 10;
        private PathGeometry _geometry;


        public double ConnectorExtension
        {
            get { return _connectorExtension; }
            set { _connectorExtension = value; }
        }

        /// <summary>
        /// One PathGeometry instance is reused and its figures are regenerated on every read, so
        /// anyone holding the returned reference sees the newest shape.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                if (_geometry == null)
                {
                    _geometry = new PathGeometry();
                }
                UpdateGeometry(_geometry);
                return _geometry;
            }
        }

        public GeometryType GeometryType { get; set; }

        /// <summary>
        /// Public access to the same geometry, and reading it also rebuilds it from the current
        /// property values.
        /// </summary>
        public Geometry Geometry
        {
            get { return DefiningGeometry; }
        }


        /// <summary>
        /// Only requests a re-render, and the Shape then reads DefiningGeometry, which rebuilds the
        /// path.
        /// </summary>
        private static void ParamsChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((SyncLineShape) dependencyObject).InvalidateVisual();
        }


        public double X1
        {
            get { return (double) GetValue(X1Property); }
            set { SetValue(X1Property, value); }
        }

        public double Y1
        {
            get { return (double) GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        public double X2
        {
            get { return (double) GetValue(X2Property); }
            set { SetValue(X2Property, value); }
        }

        public double Y2
        {
            get { return (double) GetValue(Y2Property); }
            set { SetValue(Y2Property, value); }
        }

        public ConnectorOrientation Orientation1
        {
            get { return (ConnectorOrientation) GetValue(Orientation1Property); }
            set { SetValue(Orientation1Property, value); }
        }

        public ConnectorOrientation Orientation2
        {
            get { return (ConnectorOrientation) GetValue(Orientation2Property); }
            set { SetValue(Orientation2Property, value); }
        }


        /// <summary>
        /// Pushes a Bezier control point away from its endpoint in the orientation's direction, by
        /// the distance to the opposite endpoint along that axis clamped to [10,200]. For example,
        /// Right with x=0 and rx=300 gives 300, clamped to 200, so x=200. Left with x=50 and rx=55
        /// gives 5, raised to 10, so x=40. Any other orientation leaves the point as it is.
        /// </summary>
        private static void FirstStepForBezier(ConnectorOrientation orientation, ref double x, ref double y,
            double rx, double ry)
        {
            switch (orientation)
            {
                default:
                    return;
                case ConnectorOrientation.Left:
                    x -= ToRange(Math.Abs(x - rx), 10, 200);
                    break;
                case ConnectorOrientation.Top:
                    y -= ToRange(Math.Abs(y - ry), 10, 200);
                    break;
                case ConnectorOrientation.Right:
                    x += ToRange(Math.Abs(x - rx), 10, 200);
                    break;
                case ConnectorOrientation.Bottom:
                    y += ToRange(Math.Abs(y - ry), 10, 200);
                    break;
            }
        }

        /// <summary>
        /// Moves the point out by ConnectorExtension in the orientation's direction. For example,
        /// Top with the default 10 moves y from 100 to 90.
        /// </summary>
        private void FirstStep(ConnectorOrientation orientation, ref double x, ref double y)
        {
            switch (orientation)
            {
                default:
                    return;
                case ConnectorOrientation.Left:
                    x -= ConnectorExtension;
                    break;
                case ConnectorOrientation.Top:
                    y -= ConnectorExtension;
                    break;
                case ConnectorOrientation.Right:
                    x += ConnectorExtension;
                    break;
                case ConnectorOrientation.Bottom:
                    y += ConnectorExtension;
                    break;
            }
        }

        /// <summary>
        /// If the target still lies further along the exit direction (for Left, tx smaller than x),
        /// the point moves halfway toward it on that axis. Otherwise it moves halfway on the other
        /// axis. For example, Left with x=90 and tx=30 gives x=60. Left with x=90 and tx=120 leaves
        /// x and moves y halfway to ty.
        /// </summary>
        private static void SecondStep(ConnectorOrientation orientation, ref double x, ref double y,
            double tx, double ty)
        {
            switch (orientation)
            {
                default:
                    return;
                case ConnectorOrientation.Left:
                    if (x - tx > 0)
                        x -= (x - tx)/2;
                    else
                        y -= (y - ty)/2;

                    break;
                case ConnectorOrientation.Top:
                    if (y - ty > 0)
                        y -= (y - ty)/2;
                    else
                        x -= (x - tx)/2;

                    break;
                case ConnectorOrientation.Right:
                    if (x - tx < 0)
                        x -= (x - tx)/2;
                    else
                        y -= (y - ty)/2;

                    break;
                case ConnectorOrientation.Bottom:
                    if (y - ty < 0)
                        y -= (y - ty)/2;
                    else
                        x -= (x - tx)/2;
                    break;
            }
        }

        /// <summary>
        /// Uses the same test as SecondStep on the already-moved coordinate, but snaps that
        /// coordinate onto the target instead of halving. For example, Left with x=60 and tx=30
        /// gives x=30.
        /// </summary>
        private static void ThirdStep(ConnectorOrientation orientation, ref double x, ref double y,
            double tx, double ty)
        {
            switch (orientation)
            {
                default:
                    return;
                case ConnectorOrientation.Left:
                    if (x - tx > 0)
                        x = tx;
                    else
                        y = ty;

                    break;
                case ConnectorOrientation.Top:
                    if (y - ty > 0)
                        y = ty;
                    else
                        x = tx;
                    break;
                case ConnectorOrientation.Right:
                    if (x - tx < 0)
                        x = tx;
                    else
                        y = ty;

                    break;
                case ConnectorOrientation.Bottom:
                    if (y - ty < 0)
                        y = ty;
                    else
                        x = tx;

                    break;
            }
        }

        #region factory methods

        /// <summary>
        /// 将当前图形更新成当前的定义值并将其设置到geometry
        /// </summary>
        public PathGeometry UpdateGeometry(PathGeometry geometry)
        {
            // For both geometry types the figure starts at (X1,Y1) and its last point is (X2,Y2).
            var figure = new PathFigure {StartPoint = new Point(X1, Y1)};

            switch (GeometryType)
            {
                case GeometryType.Bezier:
                    var x = X1;
                    var y = Y1;

                    var rx = X2;
                    var ry = Y2;

                    // The orientations are paired with swapped endpoints, so each control point is
                    // measured against the opposite end of the line.
                    FirstStepForBezier(Orientation1, ref x, ref y, X2, Y2);
                    FirstStepForBezier(Orientation2, ref rx, ref ry, X1, Y1);

                    var bezier = new BezierSegment(new Point(x, y), new Point(rx, ry), new Point(X2, Y2), true);

                    figure.Segments.Add(bezier);
                    break;
                // Two point chains are built, points1 walking out from the start and points2
                // walking out from the end. Each chain takes the same three steps, with each step
                // aimed at the other chain's latest point.
                case GeometryType.PolyLine: //折线时的处理逻辑
                    var points1 = new Point[4];
                    var points2 = new Point[4];

                    var nx = X1;
                    var ny = Y1;

                    var nrx = X2;
                    var nry = Y2;

                    points1[0] = new Point(X1, Y1);
                    FirstStep(Orientation1, ref nx, ref ny);
                    points1[1] = new Point(nx, ny);


                    var tx = nx;
                    var ty = ny;

                    points2[0] = new Point(X2, Y2);
                    FirstStep(Orientation2, ref nrx, ref nry);
                    points2[1] = new Point(nrx, nry);

                    // This snapshot holds the start chain's point before SecondStep moves it, so
                    // the end chain steps toward where the start chain was, not toward its new
                    // position.
                    tx = nx;
                    ty = ny;
                    SecondStep(Orientation1, ref nx, ref ny, nrx, nry);
                    points1[2] = new Point(nx, ny);

                    SecondStep(Orientation2, ref nrx, ref nry, tx, ty);
                    points2[2] = new Point(nrx, nry);

                    // This second snapshot holds the start chain after its SecondStep, which keeps
                    // the two ThirdStep calls symmetric in the same way.
                    tx = nx;
                    ty = ny;

                    ThirdStep(Orientation1, ref nx, ref ny, nrx, nry);
                    points1[3] = new Point(nx, ny);

                    ThirdStep(Orientation2, ref nrx, ref nry, tx, ty);
                    points2[3] = new Point(nrx, nry);

                    // The start chain is added forward and then the end chain backward, so the
                    // path runs from the start's extension to points1[3], jumps to points2[2], and
                    // ends at (X2,Y2).
                    var polyLineSegment = new PolyLineSegment();
                    polyLineSegment.Points.Add(points1[1]);
                    polyLineSegment.Points.Add(points1[2]);
                    polyLineSegment.Points.Add(points1[3]);
                    polyLineSegment.Points.Add(points2[2]);
                    polyLineSegment.Points.Add(points2[1]);
                    polyLineSegment.Points.Add(points2[0]);
                    figure.Segments.Add(polyLineSegment);

                    break;
                default:
                    // Throws before the geometry is cleared, so the previous figure stays in
                    // place.
                    throw new ArgumentOutOfRangeException();
            }
            // Clearing prevents figures from piling up across repeated rebuilds. Leaving IsFilled
            // false makes the open path stroke-only.
            geometry.Clear();
            figure.IsFilled = false;
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>
        /// Clamps value to [min,max] and expects min &lt;= max. For example, with 10 and 200, 5
        /// becomes 10 and 250 becomes 200.
        /// </summary>
        protected static double ToRange(double value, double min, double max)
        {
            if (value < min)
                return min;
            return value > max ? max : value;
        }

        #endregion
    }
}
