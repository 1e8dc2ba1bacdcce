/*
 * Converts mass and intensity arrays into labelled chart points and adds them to a PointsPlot
 * twice, once as labelled points and once as the spectrum line. The mass window and label rules
 * come from SynchroGraphSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.Analytic31.UserControls.Classes
{
	/// <summary>
	/// Вспомогательные методы графика спектра.
	/// </summary>
	public static class SpectrGraphHelper
	{
		/// <summary>
		/// Установить точки.
		/// </summary>
		/// <param name="graph">график.</param>
		/// <param name="set">настройки Graph.</param>
		/// <param name="startMass">начальная масса.</param>
		/// <param name="endMass">конечная масса.</param>
		/// <param name="x">значения по Х.</param>
		/// <param name="y">значения по Y.</param>
		/// <param name="lineColor">цвет линии.</param>
		/// <param name="labelColor">цвет меток.</param>
		public static void SetPoints(PointsPlot graph, SynchroGraphSettings set, double startMass, double endMass, uint[] x, uint[] y, Color lineColor, Color labelColor)
		{
			if (x == null || y == null)
				return;
			// Arrays of unequal length are read only up to the shorter one, and a zero mass ends
			// the data early.
			int size = Math.Min(x.Length, y.Length);
			List<LabeledPoint> labeledPoints = new List<LabeledPoint>();
			const double maxHeight = 999;
			double divisionFactor = maxHeight / 100;
			// Intensities are on a 0–999 scale: a PercentValue of 5 gives a label threshold of
			// 49.95, and on a percent axis 999 is divided by 9.99 to give 100.
			double maxHeightPercent = maxHeight * set.PercentValue / 100;
			double maxHeightUnit = set.UnitValue;
			for (int i = 0; i < size; ++i)
			{
				if (x[i] == 0)
					break;
				// Masses outside the window and zero intensities are skipped without ending the
				// loop.
				if (x[i] < startMass || x[i] > endMass || y[i] == 0)
					continue;
				string label = string.Empty;
				switch (set.SpectrLabels)
				{
					case SpectrLabels.Always:
						label = string.Format("{0}", x[i]);
						break;
					case SpectrLabels.Percent:
						if (y[i] > maxHeightPercent)
							label = string.Format("{0}", x[i]);
						break;
					case SpectrLabels.Units:
						if (y[i] > maxHeightUnit)
							label = string.Format("{0}", x[i]);
						break;
				}
				labeledPoints.Add(Common.CreateLabeledPoint(x[i], set.AxisType == SpectrAxis.Percent ? y[i] / divisionFactor : y[i], label));
			}
			graph.AddPoints(labeledPoints, labelColor, false);
			graph.AddSpectrum(labeledPoints, lineColor);
		}
	}
}
