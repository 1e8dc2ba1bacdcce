/*
 * Shows a lens tune: one main chart of height against lens voltage with a marker at the result,
 * and one small chart for each mass. Changes on the model and on each mass are sent to the UI
 * thread and routed by property name in OnUpdate. The Masses change has to be handled before any
 * ScanBuilded change, because that handler looks up _massCharts by the mass's position in
 * Model.Masses.
 */
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.UI.Chart;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Welnovel.Msd.Tuner.TuneViews
{
	class LensTuneViewModel : QueueViewModel
	{
		readonly LensTune _model = new LensTune();
		public LensTune Model { get { return _model; } }

		readonly PointsChart _chart = new PointsChart() { AxisX = { Label = Properties.Resources.Unit_V } };
		public PointsChart Chart { get { return _chart; } }

		readonly ObservableCollection<PointsChart> _massCharts = new ObservableCollection<PointsChart>();
		public System.Collections.Generic.IEnumerable<PointsChart> MassCharts { get { return _massCharts; } }

		//------------------------------------------------------------------------------
		public LensTuneViewModel()
		{
			Chart.Plot.Render += (context, viewX, viewY) =>
			{
				if (Model.Result != null) Chart.Plot.DrawMarkerX(context, viewX, Model.Result.Value);
			};

			Model.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender, args.PropertyName));
		}

		//------------------------------------------------------------------------------
		private static SolidColorBrush GetBrushByIndex(int index)
		{
			switch (index)
			{
				case 0: return Brushes.Blue;
				case 1: return Brushes.Green;
				case 2: return Brushes.Red;
				case 3: return Brushes.Cyan;
				case 4: return Brushes.Yellow;
				case 5: return Brushes.Violet;
				case 6: return Brushes.LightSkyBlue;
				case 7: return Brushes.LightGreen;
				case 8: return Brushes.LightCoral;
				case 9: return Brushes.Orange;
			}
			return Brushes.Gray;
		}

		//------------------------------------------------------------------------------
		private void OnUpdate(object sender, string property)
		{
			if (sender == Model)
			{
				switch (property)
				{
					case "Masses":
						{
							_massCharts.Clear();

							int i = 0;
							foreach (var item in Model.Masses)
							{
								// The first chart gets a zero top border and every later one a
								// border of 1, which separates the stacked charts.
								var plot = new PointsChart() { AxisX = { Label = Properties.Resources.Unit_MZ }, BorderThickness = new Thickness(0, i, 0, 0) };
								i = 1;
								_massCharts.Add(plot);

								// Sends each mass's own changes back through OnUpdate with the
								// mass as sender.
								item.PropertyChanged += (o, e) => Wpf.Invoke(() => OnUpdate(o, e.PropertyName));
							}
						}
						break;

					case "VoltageIndex2Height":
						{
							var plot = Chart.Plot;
							plot.Clear();

							// The black line is the model's own height at each voltage index. Each
							// mass curve follows in the colour of its position, so the third mass
							// is drawn red.
							plot.AddPolyline(Model.VoltageIndex2Height.Select((v, i) => new LabeledPoint(Model.Settings.Index2Voltage(i), v)), Colors.Black, true);

							int j = 0;
							foreach (var item in Model.Masses)
							{
								plot.AddPolyline(item.VoltageIndex2Height.Select((v, i) => new LabeledPoint(Model.Settings.Index2Voltage(i), v)), GetBrushByIndex(j).Color);
								j ++;
							}
						}
						break;

					case "Result":
						// Forces a repaint so the Render hook redraws the result marker.
						Chart.Plot.InvalidateVisual();
						if (Model.Result != null) Result = Model.Result.Value.ToString("G");
						break;
				}
			}

			if (sender is LensMass && property == "ScanBuilded")
			{
				// Finds the sender's position in Model.Masses. That position picks the chart and
				// the colour, and Settings.Masses[i] supplies the mass shown in the header.
				var i = -1;
				foreach (var item in Model.Masses)
				{
					i ++;
					if (sender != item) continue;

					var plot = _massCharts[i].Plot;
					var brush = GetBrushByIndex(i);

					plot.Clear();
					plot.Draw((sender as LensMass).ScanBuilded, brush.Color);

					var document = plot.Header.Inlines;
					document.Clear();
					document.Add(new Run(string.Format("{0} {1}\n\n", Model.Settings.Masses[i], Properties.Resources.Unit_U)) { Foreground = brush });
					document.Add(new Run((sender as LensMass).ScanBuilded.CalcPeakInfo().ToString(Globals.IsExpert)));
				}
			}
		}
	}
}
