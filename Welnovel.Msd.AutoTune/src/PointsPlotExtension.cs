/*
 * Adds scans, centroids, peak labels and interval markers to a chart, and draws dotted vertical
 * markers straight into a drawing context. The list overload builds on the single-scan peak
 * calculation and the centroid overload, and marker pens are cached per colour in a static
 * dictionary that every call shares.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Welnovel.UI.Chart;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.AutoTune
{
	public static class PointsPlotExtension
	{
		public static void Draw(this PointsPlot plot, ScanBuilded scan, Color color = default(Color))
		{
			if (scan == null)
				return;
			var indexToMass = scan.ValuesIndexToMass;
			if (color == default(Color))
				color = Colors.Black;
			// Each sample is placed at the mass its index maps to, giving a mass-versus-intensity
			// line, black unless a colour is given.
			plot.AddPolyline(scan.Values.Select((value, i) => new LabeledPoint(indexToMass(i), value)), color);
		}

		public static void Draw(this PointsPlot plot, IEnumerable<Centroid> centroids)
		{
			if (centroids == null)
				return;
			plot.AddSpectrum(centroids.Select(centroid =>
				new LabeledPoint(centroid.Mass, centroid.Value)), Colors.Blue);
		}

		public static void Draw(this PointsPlot plot, IList<ScanBuilded> scans,
			bool drawCentroids, bool drawLabels = false, bool isExpert = true, bool debugIntervals = false)
		{
			// With every flag off, nothing is drawn.
			if (!(drawCentroids | drawLabels | debugIntervals))
				return;

			if (drawCentroids)
				plot.Draw(scans.SelectMany(scan => scan.Centroids));

			if (drawLabels)
			{
				// With centroids shown, every centroid gets a label showing its mass to two
				// decimals and its height to three significant digits; otherwise each scan gets
				// one label at its apex, and scans whose PeakInfo is invalid (mass not positive)
				// get none.
				if (drawCentroids)
					plot.AddPoints(scans.SelectMany(scan => scan.Centroids).Select(centroid =>
						new LabeledPoint(centroid.Mass, centroid.Value, string.Format("m/z = {0:f2}\nh = {1:g3}", centroid.Mass, centroid.Value))
						{ Weight = centroid.Value }), Colors.Blue);
				else
					plot.AddPoints(scans.Select(scan => scan.CalcPeakInfo()).Where(peak => peak.IsValid).Select(peak =>
						new LabeledPoint(peak.Mass, peak.Height, peak.ToString(isExpert))
						{ Weight = peak.Height }), Colors.Black);
			}

			// Draws a red segment at zero intensity from the mass of each scan's first sample to
			// that of its last, showing the mass range the scan covers.
			if (debugIntervals)
				foreach (var scan in scans)
				{
					var indexToMass = scan.ValuesIndexToMass;
					plot.AddPolyline(new LabeledPoint[]
								{   new LabeledPoint(indexToMass(0), 0, null),
									new LabeledPoint(indexToMass(scan.Values.Count - 1), 0, null) },
								Colors.Red, true);
				}
		}

		/// <summary>
		/// Pens are created once per colour and frozen, so the same instance is reused on later
		/// renders instead of a new brush and pen each time.
		/// </summary>
		private static readonly Dictionary<Color, Pen> MarkerPens = new Dictionary<Color, Pen>();

		public static void DrawMarkerX(this PointsPlot plot, DrawingContext context, ViewHelper viewX, double posX, Color color = default(Color))
		{
			if (color == default(Color))
				color = Colors.Gray;
			Pen pen;
			if (!MarkerPens.TryGetValue(color, out pen))
			{
				pen = new Pen(new SolidColorBrush(color), 2) { DashStyle = DashStyles.Dot };
				pen.Freeze();
				MarkerPens.Add(color, pen);
			}
			// Converts posX to a horizontal pixel position and draws the line over the full
			// rendered height of the plot.
			var y = viewX.ValueToPoint(posX);
			context.DrawLine(pen, new Point(y, 0), new Point(y, plot.RenderSize.Height));
		} // end of method.
	} // end of class.
} // end of namespace.
