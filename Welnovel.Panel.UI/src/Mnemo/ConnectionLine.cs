/*
 * Draws an orthogonal connector line between two points as a WPF shape, where each end leaves in
 * the direction its orientation gives. A change to any of the six dependency properties calls
 * InvalidateVisual, and WPF then reads DefiningGeometry, which rebuilds one cached PathGeometry
 * through UpdateGeometry. The route is built from both ends at once: FirstStep pushes each end out
 * by a fixed stub, SecondStep moves each halfway toward the other end, and ThirdStep lines each up
 * with the other. The start's points, followed by the end's points in reverse order, then form one
 * polyline.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnovel.Panel.UI.Mnemo
{
	internal class ConnectionLine : Shape
	{
		public static readonly DependencyProperty X1Property =
			DependencyProperty.Register("X1", typeof(double), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(0d, ParamsChanged));

		public static readonly DependencyProperty Y1Property =
			DependencyProperty.Register("Y1", typeof(double), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(0d, ParamsChanged));

		public static readonly DependencyProperty X2Property =
			DependencyProperty.Register("X2", typeof(double), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(0d, ParamsChanged));

		public static readonly DependencyProperty Y2Property =
			DependencyProperty.Register("Y2", typeof(double), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(0d, ParamsChanged));

		public static readonly DependencyProperty Orientation1Property =
			DependencyProperty.Register("Orientation1", typeof(ConnectorOrientation), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(ConnectorOrientation.Left, ParamsChanged));

		public static readonly DependencyProperty Orientation2Property =
			DependencyProperty.Register("Orientation2", typeof(ConnectorOrientation), typeof(ConnectionLine),
										new FrameworkPropertyMetadata(ConnectorOrientation.Left, ParamsChanged));

		/// <summary>
		/// Length of the straight stub each end runs out from its point before the line may turn.
		/// </summary>
		private const double CONNECTOR_EXTENSION = 20d;
		/// <summary>
		/// Reused across renders; UpdateGeometry clears it before refilling, so figures never pile
		/// up.
		/// </summary>
		private PathGeometry _geometry;

		protected override Geometry DefiningGeometry
		{
			get
			{
				if (_geometry == null)
				{
					_geometry = new PathGeometry();
				}
				return UpdateGeometry(_geometry);

			}
		}

		private static void ParamsChanged(DependencyObject dependencyObject,
										  DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			((ConnectionLine)dependencyObject).InvalidateVisual();
		}

		public double X1
		{
			get { return (double)GetValue(X1Property); }
			set { SetValue(X1Property, value); }
		}

		public double Y1
		{
			get { return (double)GetValue(Y1Property); }
			set { SetValue(Y1Property, value); }
		}

		public double X2
		{
			get { return (double)GetValue(X2Property); }
			set { SetValue(X2Property, value); }
		}

		public double Y2
		{
			get { return (double)GetValue(Y2Property); }
			set { SetValue(Y2Property, value); }
		}

		public ConnectorOrientation Orientation1
		{
			get { return (ConnectorOrientation)GetValue(Orientation1Property); }
			set { SetValue(Orientation1Property, value); }
		}

		public ConnectorOrientation Orientation2
		{
			get { return (ConnectorOrientation)GetValue(Orientation2Property); }
			set { SetValue(Orientation2Property, value); }
		}

		/// <summary>
		/// Pushes the point outward like FirstStep, but by the gap to the reference coordinate
		/// clamped to 50..200, so a gap of 30 moves it 50 and a gap of 300 moves it 200.
		/// </summary>
		private static void FirstStepForBezier(ConnectorOrientation orientation, ref double x, ref double y, double rx, double ry)
		{
			switch (orientation)
			{
				case ConnectorOrientation.Left:
					x = x - ToRange(Math.Abs(x - rx), 50, 200);
					break;
				case ConnectorOrientation.Top:
					y = y - ToRange(Math.Abs(y - ry), 50, 200);
					break;
				case ConnectorOrientation.Right:
					x = x + ToRange(Math.Abs(x - rx), 50, 200);
					break;
				case ConnectorOrientation.Bottom:
					y = y + ToRange(Math.Abs(y - ry), 50, 200);
					break;
			}
		}

		private static void FirstStep(ConnectorOrientation orientation, ref double x, ref double y)
		{
			switch (orientation)
			{
				case ConnectorOrientation.Left:
					x = x - CONNECTOR_EXTENSION;
					break;
				case ConnectorOrientation.Top:
					y = y - CONNECTOR_EXTENSION;
					break;
				case ConnectorOrientation.Right:
					x = x + CONNECTOR_EXTENSION;
					break;
				case ConnectorOrientation.Bottom:
					y = y + CONNECTOR_EXTENSION;
					break;
			}
		}

		/// <summary>
		/// Moves the point halfway toward the other end's point: along its own axis when that point
		/// lies ahead in the facing direction, otherwise along the cross axis. For Right at x=20
		/// with tx=80, x becomes 20-(20-80)/2=50.
		/// </summary>
		private static void SecondStep(ConnectorOrientation orientation, ref double x, ref double y, double tx, double ty)
		{
			switch (orientation)
			{
				case ConnectorOrientation.Left:
					if (x - tx > 0)
					{
						x = x - (x - tx) / 2;
					}
					else
					{
						y = y - (y - ty) / 2;
					}
					break;
				case ConnectorOrientation.Top:
					if (y - ty > 0)
					{
						y = y - (y - ty) / 2;
					}
					else
					{
						x = x - (x - tx) / 2;
					}
					break;
				case ConnectorOrientation.Right:
					if (x - tx < 0)
					{
						x = x - (x - tx) / 2;
					}
					else
					{
						y = y - (y - ty) / 2;
					}
					break;
				case ConnectorOrientation.Bottom:
					if (y - ty < 0)
					{
						y = y - (y - ty) / 2;
					}
					else
					{
						x = x - (x - tx) / 2;
					}
					break;
			}
		}

		/// <summary>
		/// Snaps one coordinate to the target using the same test as SecondStep, so the last leg
		/// meets the other end's path at a right angle.
		/// </summary>
		private static void ThirdStep(ConnectorOrientation orientation, ref double x, ref double y, double tx, double ty)
		{
			switch (orientation)
			{
				case ConnectorOrientation.Left:
					if (x - tx > 0)
					{
						x = tx;
					}
					else
					{
						y = ty;
					}
					break;
				case ConnectorOrientation.Top:
					if (y - ty > 0)
					{
						y = ty;
					}
					else
					{
						x = tx;
					}
					break;
				case ConnectorOrientation.Right:
					if (x - tx < 0)
					{
						x = tx;
					}
					else
					{
						y = ty;
					}
					break;
				case ConnectorOrientation.Bottom:
					if (y - ty < 0)
					{
						y = ty;
					}
					else
					{
						x = tx;
					}
					break;
			}
		}

		/// <summary>
		/// Example: start (0,0) facing Right and end (100,50) facing Left give stubs (20,0) and
		/// (80,50), halfway points (50,0) and (50,50), and start third point (50,50), so the
		/// polyline runs (0,0),(20,0),(50,0),(50,50),(50,50),(80,50),(100,50).
		/// </summary>
		public PathGeometry UpdateGeometry(PathGeometry geometry)
		{
			{
				var lines = new Point[4];
				var clines = new Point[4];
				double tx = X1;
				double ty = Y1;
				double rx = X2;
				double ry = Y2;
				lines[0] = new Point(X1, Y1);
				FirstStep(Orientation1, ref tx, ref ty);
				lines[1] = new Point(tx, ty);

				double ctx = tx;
				double cty = ty;

				clines[0] = new Point(X2, Y2);
				FirstStep(Orientation2, ref rx, ref ry);
				clines[1] = new Point(rx, ry);

				// Saves the start's stub before SecondStep moves tx and ty, so the end aims at the
				// stub rather than at the start's halfway point.
				ctx = tx;
				cty = ty;

				SecondStep(Orientation1, ref tx, ref ty, rx, ry);
				lines[2] = new Point(tx, ty);
				SecondStep(Orientation2, ref rx, ref ry, ctx, cty);
				clines[2] = new Point(rx, ry);

				// Likewise the end's ThirdStep targets the start's halfway point, saved before
				// ThirdStep moves it.
				ctx = tx;
				cty = ty;

				ThirdStep(Orientation1, ref tx, ref ty, rx, ry);
				lines[3] = new Point(tx, ty);
				ThirdStep(Orientation2, ref rx, ref ry, ctx, cty);
				clines[3] = new Point(rx, ry);

				geometry.Clear();
				PathFigure pgf = new PathFigure { StartPoint = new Point(X1, Y1) };
				PolyLineSegment polyLineSegment = new PolyLineSegment();
				polyLineSegment.Points.Add(lines[1]);
				polyLineSegment.Points.Add(lines[2]);
				polyLineSegment.Points.Add(lines[3]);
				polyLineSegment.Points.Add(clines[2]);
				polyLineSegment.Points.Add(clines[1]);
				polyLineSegment.Points.Add(clines[0]);
				pgf.Segments.Add(polyLineSegment);
				geometry.Figures.Add(pgf);
			}

			return geometry;
		}

		/// <summary>
		/// Clamps value into min..max; for example 30 with 50..200 gives 50.
		/// </summary>
		protected static double ToRange(double value, double min, double max)
		{
			if (value < min)
			{
				return min;
			}
			return value > max ? max : value;
		}
	}
}
