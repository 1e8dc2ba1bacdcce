/*
 * Shows a frequency tune as a chart of voltage against frequency, with a vertical marker at the
 * result. Every model property change is sent to the UI thread, where OnUpdate rebuilds the chart
 * from both scan iterations and copies the result into the inherited Result text. The render hook
 * draws the marker on each repaint, separately from OnUpdate.
 */
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Tunes;
using Welnovel.Msd.Tuner.Pages;
using System.Linq;
using System.Windows.Media;
using Welnovel.Msd.Tuner.Helpers;
using Welnovel.UI.Chart;

namespace Welnovel.Msd.Tuner.TuneViews
{
	class FreqTuneViewModel : QueueViewModel
	{    
		readonly FreqTune _model = new FreqTune();
		public FreqTune Model { get { return _model; } }

		readonly PointsChart _chart = new PointsChart();
		public PointsChart Chart { get { return _chart; } }

		//------------------------------------------------------------------------------
		public FreqTuneViewModel()
		{
            Chart.AxisX.Label = Properties.Resources.Unit_kHz;
            Chart.AxisY.Label = Properties.Resources.Unit_V;

			// Runs on every repaint, so the marker follows Model.Result and reappears after
			// OnUpdate clears the plot.
			Chart.Plot.Render += (context, viewX, viewY) =>
			{
				if (Model.Result != null) Chart.Plot.DrawMarkerX(context, viewX, Model.Result.Value);
			};

			// A change to any property triggers a full redraw, whichever property it is.
			Model.PropertyChanged += (sender, args) => Wpf.Invoke(OnUpdate);
		}

		//------------------------------------------------------------------------------
		void OnUpdate()
		{			
			var plot = Chart.Plot;
			plot.Clear();

            // Draw iteration 1
            var iteration1 = Model.Iteration1;
            // Iteration 2 is drawn only when iteration 1 has values. Each index maps to a
            // frequency through its own iteration's Settings, so each scan is placed on its own
            // frequency grid.
            if (iteration1.Values.Count > 0)
            {
                var points = iteration1.Values.Select((item, i) => new{Point = new LabeledPoint(iteration1.Settings.Index2Frequency(i), item.Voltage), item.IsOverload}).ToArray();
                plot.AddPolyline(points.Select(item => item.Point), Colors.Gray);
                // Overloaded points are drawn red and the others blue, on top of a gray line
                // through all of them.
                plot.AddPoints(points.Where(item => item.IsOverload).Select(item => item.Point), Colors.Red, true);
                plot.AddPoints(points.Where(item => !item.IsOverload).Select(item => item.Point), Colors.Blue, true);

                // Draw iteration 2
                var iteration2 = Model.Iteration2;
                if (iteration2.Values.Count > 0)
                {
                    var points2 = iteration2.Values.Select((item, i) => new {
                        Point = new LabeledPoint(iteration2.Settings.Index2Frequency(i), item.Voltage), 
                        item.IsOverload
                    }).ToArray();

                    plot.AddPolyline(points2.Select(item => item.Point), Colors.Gray);
                    plot.AddPoints(points2.Where(item => item.IsOverload).Select(item => item.Point), Colors.Red,
                        true);
                    plot.AddPoints(points2.Where(item => !item.IsOverload).Select(item => item.Point),
                        Colors.Blue, true);
                }
            }

			if (Model.Result != null) Result = Model.Result.Value.ToString("G");
		}
	}
}
