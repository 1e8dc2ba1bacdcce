/*
 * Plots gain test results into two charts, the first for the item named Detector and the second
 * for Modulator. Each result item's change notification is passed to the UI thread, where OnUpdate
 * clears the matching chart and redraws it. The detector chart also gets a deviation summary
 * coloured by validity.
 */
using System;
using System.Linq;
using Welnovel.Msd.AutoTune.Tests;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.Msd.Tuner.Pages;
using Welnovel.UI.Chart;
using Welnovel.Msd.Tuner.PropertyGrid;

namespace Welnovel.Msd.Tuner.TestViews
{
	class GainTestViewModel : QueueViewModel
	{
		readonly GainTest _model = new GainTest();
		public GainTest Model { get { return _model; } }

		/// <summary>
		/// Index 0 is the detector chart and index 1 the modulator chart; the constructor fills
		/// both before any handler is attached.
		/// </summary>
		readonly PointsChart[] _charts = new PointsChart[2];
		public PointsChart[] Charts { get { return _charts; } }

		//------------------------------------------------------------------------------
		public GainTestViewModel()
		{
			for (int i = 0; i < Charts.Length; i++)
			{
				var plot = new PointsChart();
				plot.AxisX.Label = Properties.Resources.Unit_MZ;
				plot.AxisY.Label = Properties.Resources.Unit_V;

				Charts[i] = plot;
			}

			// Subscribes only to the items that are in Model.Result when the view model is
			// constructed.
			foreach (var item in Model.Result) item.PropertyChanged += (sender, args) => Wpf.Invoke(() => OnUpdate(sender));
		}

		//------------------------------------------------------------------------------
		private void OnUpdate(object sender)
		{
			var item = sender as GainVoltage;
			if (item == null) return;

			switch (item.Name)
			{
				case "Detector":
					{
						var plot = Charts[0].Plot;
						plot.Clear();

						if (item.Values != null)
						{
							// The gray line plots Index2Voltage at each index's mass and ignores
							// the measured value; the black points plot the measured values at the
							// same masses.
							plot.AddPolyline(item.Values.Select((value, i) => new LabeledPoint(Model.Index2Mass(i), Model.Index2Voltage(i))), System.Windows.Media.Colors.Gray);
							plot.AddPoints(item.Values.Select((value, i) => new LabeledPoint(Model.Index2Mass(i), value)), System.Windows.Media.Colors.Black, true);
						}

						plot.Header.Text = Properties.Resources.Msg_DependenceOfGeneratorOnMass;
						// Setting Header.Text first resets the header, so this deviation line is
						// added once after the title instead of piling up on each update.
						plot.Header.Inlines.Add(new System.Windows.Documents.Run(string.Format("\n\n{0} = {1:F2}", Properties.Resources.Msg_MaxDeviation, item.MaxDeviation)) { Foreground = BoolToBrushConverter.Convert(item.IsValid), FontWeight = BoolToFontWeightConverter.Convert(item.IsValid)});
					}
					break;

				case "Modulator":
					{
						var plot = Charts[1].Plot;
						plot.Clear();

						if (item.Values != null)
						{
							plot.AddPolyline(item.Values.Select((value, i) => new LabeledPoint(Model.Index2Mass(i), value)), System.Windows.Media.Colors.Black, true);
						}

						plot.Header.Text = Properties.Resources.Msg_DependenceOfModulatorOnMass;
					}
					break;
			}
		}
	}
}
