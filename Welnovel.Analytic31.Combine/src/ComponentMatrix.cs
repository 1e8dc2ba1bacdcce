using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
	/// <summary>
	/// Component table keyed by peak name; each row holds one peak per chromatogram, at the
	/// chromatogram's index.
	/// </summary>
	public class ComponentMatrix : Dictionary<string, CalcComponent>
	{
		
		/// <summary>
		/// Заполняет матрицу пиками из набора хроматограмм <paramref name="calculationChromatograms"/>.
		/// </summary>
		/// <returns>
		/// 0 успешное завершение
		/// 1 ошибка данных
		/// 2 дублирование имен
		/// </returns>
		public int Fill(List<Chromatogram.Model.Chromatogram> calculationChromatograms, Components components, out List<string> errorPeaks)
		{
			// Returns 1 on a duplicate name in the first chromatogram or a second peak for the
			// same row in a later one, and 2 when original names collide and there is more than
			// one chromatogram.
			errorPeaks = new List<string>();
			var ichCount = calculationChromatograms.Count;

			//Берем все компоненты очень первого канала хроматограммы
			var firstChromChannelOne = ModelOperationsHelper.GetIdentifiedPeakExs(calculationChromatograms[0]).ToList();
			ModelOperationsHelper.RenamePeaks(firstChromChannelOne);
            
			foreach (var peak in firstChromChannelOne)
			{
				PeakEx[] peakOneArray = new PeakEx[ichCount];
				peakOneArray[0] = peak;

				//Пик не содержится, заносим в матрицу
				if (ContainsKey(peak.Name)) return 1;

				// Each row's array is sized to the chromatogram count; later chromatograms fill
				// their own slots and unfilled slots stay null.
				Add(peak.Name, new CalcComponent(peak.Name, peakOneArray, components[peak.Name]));
			}
			//Присваиваем оригинальные имена компонентам, чтобы группировать по именам и выводить в UI
			if (SetOriginalNames() > 0 && calculationChromatograms.Count > 1) return 2;

			//Начинаем с первой хроматограммы, т.к. нулевую уже распределили
			for (var iChrom = 1; iChrom < calculationChromatograms.Count; iChrom++)
			{
				foreach (var peak in
					ModelOperationsHelper
						.GetIdentifiedPeakExs(calculationChromatograms[iChrom]))
				{
					bool found = false;
					foreach (var key in Keys)
					{
						if (!NameComparer.NullableEquals(key, peak.Name)) continue;

						if (this[key].PeakExs[iChrom] != null) return 1;
						this[key].PeakExs[iChrom] = peak;
						found = true;
						break;
					}
					// Peaks with no row are reported by name, not added, so the table's rows come
					// only from the first chromatogram.
					if (!found)
						AddToErrorPeaks(errorPeaks, peak.Name);
				}

				//Проходим по матрице и проверяем, чтобы в ней не осталось пустых пиков
				foreach (var pair in this)
				{
					// Rows with no peak from this chromatogram are reported as missing.
					if (pair.Value.PeakExs[iChrom] != null) continue;
					AddToErrorPeaks(errorPeaks, pair.Key);
				}
			}
			return 0;
		}

		private int SetOriginalNames()
		{
			var warnings = 0;
			foreach (var calcComponent in Values)
			{
				if (calcComponent.SetOriginalName()) warnings++;
			}
			return warnings;
		}

		/// <summary>
		/// Adds the name only once, comparing with NameComparer.
		/// </summary>
		private void AddToErrorPeaks(List<string> errorPeaks, string name)
		{
			var found = false;
			foreach (var errorPeak in errorPeaks)
			{
				if (!NameComparer.NullableEquals(errorPeak, name)) continue;
				found = true;
				break;
			}
			if (!found)
				errorPeaks.Add(name);
		}

		/// <summary>
		/// Проверяет принадлежность всех пиков данной строки матрицы одному типу калибровки.
		/// </summary>
		public List<string> CheckCalibrationTypeIdentity()
		{
			var list = new List<string>();
			foreach (var component in Values)
			{
				if (!CheckCalibrationTypeIdentity(component.PeakExs)) list.Add(component.OriginalName);
			}
			return list;
		}

		public List<string> CheckCalibrationFactorsIdentity(RoundRules roundRules)
		{
			var list = new List<string>();
			foreach (var component in Values)
			{
				if (!CheckCalibrationFactorsIdentity(component.PeakExs, roundRules)) list.Add(component.OriginalName);
			}
			return list;
		}

		/// <summary>
		/// Проверяет принадлежность всех пиков данной строки матрицы одному типу калибровки.
		/// </summary>
		private bool CheckCalibrationTypeIdentity(PeakEx[] peaks)
		{
			// Rows with one peak or a missing peak are not reported as mismatched.
			if (peaks.Length < 2 | peaks.Contains(null)) return true;

			for (var i = 0; i < peaks.Length - 1; i++)
			{
				var peakVorig = peaks[i].Peak;
				var peakV = peaks[i + 1].Peak;

				if (!ModelOperationsHelper.CalibrationFunctionTypesEquals(peakVorig.CalibrationFunc, peakV.CalibrationFunc)) return false;
			}
			return true;
		}

		private bool CheckCalibrationFactorsIdentity(PeakEx[] peaks, RoundRules roundRules)
		{
			if (peaks.Length < 2 | peaks.Contains(null)) return true;

			for (var i = 0; i < peaks.Length - 1; i++)
			{
				var peakVorig = peaks[i].Peak;
				var peakV = peaks[i + 1].Peak;

				// Peaks measured by different response types count as different calibrations even
				// if the factors match.
				if (peakVorig.Response != peakV.Response) return false;
				if (!ModelOperationsHelper.CalibrationFunctionFactorsEquals(peakVorig.CalibrationFunc, peakV.CalibrationFunc, roundRules)) return false;
			}
			return true;
		}
	}
}
