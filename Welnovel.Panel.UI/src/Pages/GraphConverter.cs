/*
 * Turns a Param into a graph control. It asks the plugin manager for the plugin registered for
 * that param and uses that plugin's graphic control if it offers one; otherwise it builds a
 * TemperatureGraph. The control's parameter and value properties are bound to its own data
 * context. Its blowing, prelaunch, analysis-time and elapsed-time properties are bound to the
 * nearest enclosing UserControl. Converting back changes nothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.ProgGraph;

namespace Welnovel.Panel.UI.Pages
{
	internal class GraphConverter : ConverterBase<GraphConverter>
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var prm = value as Param;
			if (prm == null)
				return null;

			var id = ExtEditPluginManager.GetPluginId(prm);
			var graphicSupport = ExtEditPluginManager.Instance[id] as IExtEditGraphicSupport;
			// A plugin without graphic support gets the default TemperatureGraph, but a supporting
			// plugin that returns no control makes the converter return null.
			var tempGraph = (graphicSupport != null ? graphicSupport.GetGraphicControl() : new TemperatureGraph());
			if (tempGraph == null)
				return null;
			
			// An empty Binding binds to the graph's own DataContext, and "Assigned" is read from
			// that same context.
			tempGraph.SetBinding(GraphBase.ParamProperty, new Binding());
			tempGraph.SetBinding(GraphBase.ParamValueProperty, new Binding("Assigned"));

			// FindAncestor with level 1 resolves to the first UserControl above the graph, so
			// these four bindings only take effect once the graph is inside a visual tree.
			var binding = new Binding("Blowing")
			          	{
			          		RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (UserControl), 1)
			          	};
			tempGraph.SetBinding(GcGraph.BlowingProperty, binding);

			binding = new Binding("Prelaunch")
			          	{
			          		RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (UserControl), 1)
			          	};
			tempGraph.SetBinding(GcGraph.PrelaunchProperty, binding);

            binding = new Binding("AnalysisTime")
			          	{
			          		RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (UserControl), 1)
			          	};
			tempGraph.SetBinding(GraphBase.AnalysisTimeProperty, binding);

			binding = new Binding("ElapsedTime")
			          	{
			          		RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof (UserControl), 1)
			          	};
			tempGraph.SetBinding(GraphBase.ElapsedTimeProperty, binding);

			return tempGraph;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Binding.DoNothing leaves the source untouched, so the conversion is effectively
			// one-way.
			return Binding.DoNothing;
		}
	}
}
