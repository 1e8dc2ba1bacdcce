/*
 * Checks one named RAC set against a spectrum that another step has published. It loads the set
 * storage and picks the set by name. It then turns the spectrum points into masses with
 * intensities relative to the strongest peak and checks every criterion. A renderable copy of the
 * spectrum is attached to the result. Null comes back when there is no MSD data, no matching set
 * or no published spectrum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.RAC.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.RAC.Process
{
	/// <summary>
	/// Роль: вычисление RAC
	/// </summary>
	public static class RACCalculation
	{
		public static RACResult Calculate(Settings settings, IMSData msdData, ILog log)
		{
			if (msdData == null) return null;

			// The sets of the storage the settings name (the built-in one when empty).
			RACData.Instance.LoadFromFile(settings.RACStorage, false);
			// Names match exactly and case-sensitively; with duplicate names the first set wins.
			var rac = RACData.Instance.RACs.FirstOrDefault(a => a.Name == settings.RACName);
			if (rac == null)
			{
				ToErrorLog(log, String.Format(Resources.RACCalculation_Calculate_RAC___0___не_найден, settings.RACName));
				return null;
			}

			object published;
			// если спектр публикуется, то берем его
			if (!settings.PluginData.ObjectTables.TryGetValue("Analytic31MSDSpectr", out published))
				return null;

			// A published value that is not a SpectrResult is replaced by a new one built from the
			// device method.
			var spectre = (published as SpectrResult) ?? new SpectrResult(msdData.DeviceMethod.IsCentroid, 2);

			// вычисляем RAC
			var result = rac.Calculate(ToRACPoints(spectre.Points.Cast<IPointD>().ToList()));

			// спектр для рендеринга
			result.Spectr = new Welnovel.Analytic31.UserControls.Classes.RenderSpectr(spectre);

			return result;
		}

		/// <summary>
		/// Without a log the message is thrown as an Analytic31Exception instead of being written.
		/// </summary>
		private static void ToErrorLog(ILog log, string text)
		{
			if (log == null)
				throw new Analytic31Exception(text);
			log.Error(text, null);
		}

		/// <summary>
		/// Example: points (41.4, 200) and (42.5, 50) give mass 41 at 1.0 and mass 43 at 0.25,
		/// since halves round away from zero.
		/// </summary>
		public static RACPoint[] ToRACPoints(List<IPointD> points)
		{
			if (points == null || !points.Any()) return new RACPoint[0];
			var max = points.Max(a => a.Y);
			var rp = new RACPoint[points.Count];
			var i = 0;
			foreach (var sp in points)
			{
				rp[i++] = new RACPoint { Mass = (int)Math.Round(sp.X, MidpointRounding.AwayFromZero), RelIntensity = sp.Y / max };
			}
			return rp;
		}
	}
}
