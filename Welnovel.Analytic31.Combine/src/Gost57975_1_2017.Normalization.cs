/*
 * Turns the concentrations of introduced components into normalized molar shares, then into mass
 * shares, either per whole chromatogram or per temperature fraction. NormalizationInputConc copies
 * Conc into ConcMolar, rescales each chromatogram's introduced peaks to 100, and averages each
 * name's values over all chromatograms with CalcConcMolar2 before rescaling again. GetMassConc
 * then weights those molar shares by molar mass to fill ConcMass and ConcMass2. GetPeaksFractions
 * runs the temperature-fraction processor on every chromatogram and then applies the same chain to
 * the fraction peaks in a fixed order.
 */
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.TemperatureFractions.Processor;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Combine.Calculations
{
	public partial class Gost57975_1_2017
	{
		/// <summary>
		/// Нормировка концентрации введенных пропно-хлорорганических соединений 
		/// </summary>
		private static void NormalizationInputConc(CombineData data, List<PeakWrapper> allPeaks, bool isInform,
			bool isByFraction = false)
		{
			//Копируем концентрацию
			foreach (var peak in allPeaks)
			{
				// Fresh DeltaValue objects are created, so the later writes to ConcMolar.Value and
				// ConcMolar2.Value leave Conc and Conc2 unchanged.
				peak.ConcMolar = new DeltaValue {Value = peak.Conc.Value, Delta = peak.Conc.Delta};
				peak.ConcMolar2 = new DeltaValue {Value = peak.Conc2.Value, Delta = peak.Conc2.Delta};
			}

			// A non-empty Basic name switches both passes below to main-component mode, where only
			// the main peak is recalculated.
			var mainComponent = data.Package.Chromatogram.ProcessQuantitation.Basic;
			var isMainComponent = !string.IsNullOrEmpty(mainComponent);
			var outOfRangePeakIds = new List<string>();

			foreach (var group in allPeaks.GroupBy(p => p.ChromId))
			{
				var peaksOfChrom = allPeaks.Where(p => p.ChromId == group.Key);
				if (peaksOfChrom.Count() < 1)
				{
					continue;
				}

				//При нормализации концентрации анализируются только введенные компоненты (содержание которых больше 0)
				var concOfInputCom = peaksOfChrom.Where(p => p.ConcMolar.Value > 0);
				if (concOfInputCom.Count() < 1)
				{
					continue;
				}

				if (isMainComponent)
				{
					// Only peaks with ConcMolar above zero count; for example, two other
					// components at 2 and 3 give the main peak 100 - 5 = 95.
					var sumInputConc = concOfInputCom.Where(p => p.Name != mainComponent).Sum(p => p.ConcMolar.Value);
					var mainPeak = peaksOfChrom.FirstOrDefault(p => p.Name == mainComponent);
					if (mainPeak != null)
					{
						mainPeak.ConcMolar.Value = (100 - sumInputConc);
					}
				}
				else
				{
					//Сумма концентраций компонентов для однократного впрыска (без внутреннего стандарта)
					var sumConc = concOfInputCom.Where(p => p.Identification != PeakIdentification.InternalStandard)
						.Sum(p => p.ConcMolar.Value);
					//Внутренний стандарт
					var sumConcOfIs = concOfInputCom
						.Where(p => p.Identification == PeakIdentification.InternalStandard)
						.Sum(p => p.ConcMolar.Value);

					// Each non-standard peak is scaled so the chromatogram adds up to 100 with the
					// standards kept. For example, a standard at 10 and components at 30 and 50
					// give 90*30/80 = 33.75 and 90*50/80 = 56.25.
					foreach (var peak in concOfInputCom)
					{
						if (peak.Identification == PeakIdentification.InternalStandard)
						{
							continue;
						}

						//Формула из ГОСТ65976-2016
						peak.ConcMolar.Value = (100 - sumConcOfIs)*peak.ConcMolar.Value/sumConc;
					}

					// The check uses the sums from before rescaling. In the example above, 80 + 10
					// = 90 falls outside 95..105, so the chromatogram id is recorded.
					var sumConc1 = (sumConc + sumConcOfIs);
					//Проверка. Если сумма с учетом стандарта не = 100, значит внутренний стандарт не того компонента.
					//Это нормально, если введенные компоненты пересекаются по времени. 
					//Т.к. нормировка идет сначала по компонентам (без стандарта), потом по стандарту, 
					if (isInform && (sumConc1 < 95 || sumConc1 > 105))
					{
						outOfRangePeakIds.Add(group.Key);
					}
				}
			}

			var indByNames = allPeaks.GroupBy(p => p.Name);
			// The number of distinct chromatograms is the divisor in CalcConcMolar2. A component
			// missing from some chromatograms is therefore averaged as if it were zero there.
			var countOfChrom = allPeaks.Select(p => p.ChromId).Distinct().Count();

			var sumMolarConc = 0.0;
			var sumMolarConcOfIs = 0.0;
			var mainCompConc = 0.0;
			foreach (var group in indByNames)
			{
				var peaksOfChrom = allPeaks.Where(p => string.IsNullOrEmpty(group.Key) ? string.IsNullOrEmpty(p.Name) : p.Name == group.Key);
				if (!peaksOfChrom.Any())
				{
					continue;
				}

				var peak = peaksOfChrom.FirstOrDefault();
				if (peak == null)
				{
					continue;
				}

				var concMolarOfIj2 = 0d;
				if (isByFraction)
				{
					// In fraction mode, each fraction key in Doubles.Value2 is averaged
					// separately, and the fraction temperature is written back. The per-fraction
					// averages are then summed for this name.
					foreach (var temperatureFraction in peaksOfChrom.GroupBy(p => p.Doubles.Value2))
					{
						var byFraction = peaksOfChrom.Where(p => double.IsNaN(temperatureFraction.Key) ? double.IsNaN(p.Doubles.Value2) : p.Doubles.Value2.IsEqual(temperatureFraction.Key));
						concMolarOfIj2 += CalcConcMolar2(byFraction, countOfChrom, true);
					}
				}
				else
				{
					concMolarOfIj2 = CalcConcMolar2(peaksOfChrom, countOfChrom);
				}

				// In main-component mode, only names other than the main one are accumulated.
				// Their total is subtracted from 100 below.
				if (isMainComponent)
				{
					if (group.Key != mainComponent)
					{
						mainCompConc += concMolarOfIj2;
					}
				}
				else
				{
					//Внутренний стандарт всегда проставляем 1 раз
					if (peak.Identification == PeakIdentification.InternalStandard)
					{
						sumMolarConcOfIs += concMolarOfIj2;
					}
					else
					{
						sumMolarConc += concMolarOfIj2;
					}
				}
			}

			if (isMainComponent)
			{
				//Нормировка введенного компонента
				var peaksMain = allPeaks.Where(p => p.Name == mainComponent);
				// Every main-component peak in every chromatogram gets the same value, and the
				// method returns before the standard-based rescaling and the range warning.
				var value = (100 - mainCompConc);
				foreach (var p in peaksMain)
				{
					p.ConcMolar2.Value = value;
				}
				return;
			}

			// Non-standard averaged values are rescaled so that they, together with the averaged
			// standards, total 100. Standards and zero values are left as they are.
			foreach (var peak in allPeaks.Where(p => p.ConcMolar2.Value > 0 && p.Identification != PeakIdentification.InternalStandard))
			{
				peak.ConcMolar2.Value = peak.ConcMolar2.Value*(100 - sumMolarConcOfIs)/ sumMolarConc;
			}

			// Entries are only added in non-main mode with isInform set, so the warning extra
			// appears only then.
			if (outOfRangePeakIds.Any())
			{
				data.Extras.AddOrSet(new Extra
				{
					Key = _calcName + SumConcOutOfRange,
					Value = Resources.Gost57975SumConcOutOfRange
				});
			}
		}

		/// <summary>
		/// Sums the ConcMolar of non-negative peaks and divides it by count, then writes the result
		/// into ConcMolar2 of every given peak. For example, 4 and 6 over count 2 give 5, and 4
		/// alone over count 2 gives 2.
		/// </summary>
		private static double CalcConcMolar2(IEnumerable<PeakWrapper> allPeaks, int count, bool isCalcTemperature = false)
		{
			if (allPeaks.Count() < 1)
			{
				return 0;
			}

			// Zero values are kept, so peaks with zero still join the temperature weighting, with
			// zero weight.
			var positive = allPeaks.Where(p => p.ConcMolar.Value >= 0).ToList();

			if (!positive.Any())
			{
				return 0;
			}
			var sumConcMolar = positive.Sum(p => p.ConcMolar.Value);

			//Нормировка молярных концентраций на вводимый объём пробы анализируемых образцов нефти
			var concMolar2 = sumConcMolar/count;

			//Температура кипения
			var temperature = double.NaN;
			if (isCalcTemperature)
			{
				var firstTemp = positive.FirstOrDefault()?.Doubles.Value5 ?? double.NaN;
				// If the peaks' temperatures differ, the result is the ConcMolar-weighted mean, or
				// NaN when the weights sum to zero. If they all match, the shared value is used.
				if (positive.Any(p => !p.Doubles.Value5.IsEqual(firstTemp)))
				{
					var sumTemp = positive.Sum(p => p.ConcMolar.Value * p.Doubles.Value5);
					temperature = (sumConcMolar.IsZero()) ? double.NaN : (sumTemp / sumConcMolar);
				}
				else
				{
					temperature = firstTemp;
				}
			}

			// All peaks are written, including negative ones that were left out of the sum.
			foreach (var peak in allPeaks)
			{
				peak.ConcMolar2.Value = concMolar2;
				if (isCalcTemperature)
				{
					//Записываем температуру фракции
					peak.Doubles.Value5 = temperature;
				}
			}

			return concMolar2;
		}

		/// <summary>
		/// Расчет массовой концентрации компонента в пробе в % массовых долях
		/// </summary>
		private static void GetMassConc(List<PeakWrapper> allPeaks, bool isByFraction = false, List<PeakWrapper> allIndividualPeaks = null)
		{
			// Without a separate individual-peak list, the peaks themselves are used for molar
			// masses, and group molar masses are not used in the second loop.
			var isGroup = true;
			if (allIndividualPeaks == null)
			{
				allIndividualPeaks = allPeaks;
				isGroup = false;
			}

			var countOfChrom = allPeaks.Select(p => p.ChromId).Distinct().Count();
			var sumMolarMass = 0.0;

			foreach (var group in allPeaks.GroupBy(p => p.Name))
			{
				var peaksOfChrom = allPeaks.Where(p => string.IsNullOrEmpty(group.Key) ? string.IsNullOrEmpty(p.Name) : p.Name == group.Key);
				if (!peaksOfChrom.Any())
				{
					continue;
				}

				var peak = peaksOfChrom.FirstOrDefault();

				if (peak == null)
				{
					continue;
				}

				// Peaks whose name has no molar mass are flagged, but they still go through the
				// sums below with NaN.
				if (double.IsNaN(peak.MolarMass(Id, double.NaN)))
				{
					foreach (var p in peaksOfChrom)
					{
						p.Extras.AddOrSet(PeakWithoutMolarMass, true);
					}
				}

				if (isByFraction)
				{
					foreach (var temperatureFraction in peaksOfChrom.GroupBy(p => p.Doubles.Value2))
					{
						var byFraction = peaksOfChrom.Where(p => double.IsNaN(temperatureFraction.Key) ? double.IsNaN(p.Doubles.Value2) : p.Doubles.Value2.IsEqual(temperatureFraction.Key));

						if (byFraction.Count() < 1)
						{
							continue;
						}

						// Peaks in one fraction are grouped by their molar mass. A single mass
						// lets the fraction be weighted directly.
						var countOfDiffMolarMass = byFraction.GroupBy(p => p.MolarMass(Id, double.NaN));
						if (countOfDiffMolarMass.Count() == 1)
						{
							//Фракция из одного компонента
							var individual = byFraction.FirstOrDefault();
							if (individual != null)
							{
								sumMolarMass += individual.ConcMolar2.Value * countOfDiffMolarMass.FirstOrDefault().Key;
							}
						}
						else
						{
							//Для каждой молярной массы своя фракция
							var concMolarOfFraction = 0.0;
							foreach (var molarMass in countOfDiffMolarMass)
							{
								var byFractionAndMolarMass = byFraction.Where(p => p.MolarMass(Id, double.NaN).IsEqual(molarMass.Key));
								if (byFractionAndMolarMass.Count() >= 1)
								{
									// This call overwrites ConcMolar2 of the peaks of this mass
									// with their own average before weighting.
									var concMolarOfIj2 = CalcConcMolar2(byFractionAndMolarMass, countOfChrom);
									concMolarOfFraction += concMolarOfIj2*molarMass.Key;
								}
							}

							foreach (var i in byFraction)
							{
								// Every peak of a mixed-mass fraction stores the fraction's whole
								// mass-weighted total, which the second loop uses in place of its
								// own product.
								i.Extras.AddOrSet(AvgConcMolarByMolarMass, concMolarOfFraction);
							}

							sumMolarMass += concMolarOfFraction;
						}
					}

					continue;
				}

				// Outside fraction mode, the name's first peak carries the averaged ConcMolar2
				// that CalcConcMolar2 gave all its peaks.
				var molarMassGroup = GetMolarMassGroup(peak.Name, allIndividualPeaks, isGroup);
				sumMolarMass += peak.ConcMolar2.Value * molarMassGroup;
			}

			foreach (var group in allPeaks.GroupBy(g => g.ChromId))
			{
				var peaksOfChrom = allPeaks.Where(p => p.ChromId == group.Key && p.ConcMolar.Value >= 0);
				if (!peaksOfChrom.Any())
				{
					continue;
				}

				// The per-chromatogram denominator always uses each peak's own molar mass, even
				// when group masses are used in the numerator.
				var sumMolarMassConcMolar = peaksOfChrom.Sum(p => p.MolarMass(Id, double.NaN) * p.ConcMolar.Value);

				foreach (var peak in peaksOfChrom)
				{
					var molarMass = isGroup
						? GetMolarMassGroup(peak.Name, allIndividualPeaks, isGroup)
						: peak.MolarMass(Id, double.NaN);
					// For example, A (60, M=100) and B (40, M=200) give a denominator of 14000, so
					// A gets 600000/14000 ≈ 42.86 and B ≈ 57.14.
					peak.ConcMass = 100 * peak.ConcMolar.Value * molarMass / sumMolarMassConcMolar;
					var concMolarOfIj =
						isByFraction ? peak.Extras.GetExtraValue(AvgConcMolarByMolarMass, peak.ConcMolar2.Value*molarMass) 
						: peak.ConcMolar2.Value * molarMass;
					peak.ConcMass2 = 100*concMolarOfIj/sumMolarMass;
				}
			}
		}

		private static List<PeakWrapper> GetPeaksFractions(CombineData data, 
			CombineSettings settings, List<PeakWrapper> allCalibratedPeaks)
		{
			var oldPackage = data.Package;
			// Without a reference, no fractions can be built and an empty list is returned.
			var reference = CombineHelper.GetReference(settings.Calculations, Id, "");
			if (reference == null)
			{
				return new List<PeakWrapper>();
			}

			// The defaults are 45 to 60 for the first fraction with a step of 10, unless the
			// settings give other values.
			var firstFractionBegin = settings.Calculations.GetValue(_calcName, FirstFractionBegin, 45.0);
			var firstFractionEnd = settings.Calculations.GetValue(_calcName, FirstFractionEnd, 60.0);
			var temperatureStep = settings.Calculations.GetValue(_calcName, TemperatureStep, 10.0);
			var tail = settings.Calculations.GetValue(_calcName, TailChannel, Resources.DistillationNormDetectorDefault);

			var settingsTemp = new TemperatureFractionsProcessorSettings
			{
				FirstFractionBegin = firstFractionBegin,
				FirstFractionEnd = firstFractionEnd,
				TemperatureStep = temperatureStep,
				Reference = reference,
				Tail = tail
			};

			var returnPeaks = new List<PeakWrapper>();
			var pluginData = new PluginData {Package = data.Package};

			// The main chromatogram goes first, so it is the one restored after the loop.
			var chroms = new Chromatograms {pluginData.Package.Chromatogram};
			foreach (var c in pluginData.Package.Chromatograms)
			{
				chroms.Add(c);
			}

			if (chroms.Count() < 1)
			{
				return returnPeaks;
			}

			foreach (var chrom in chroms)
			{
				// pluginData shares data.Package, so this reassignment also changes data.Package's
				// current chromatogram until it is restored below.
				pluginData.Package.Chromatogram = chrom;
				TemperatureFractionsProcessor.Run(pluginData, settingsTemp);

				foreach (var channel in pluginData.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
				{
					foreach (var peak in channel.Peaks)
					{
						// Internal standards are always kept. Single-injection components are kept
						// only when marked permanent.
						if (peak.Identification == PeakIdentification.InternalStandard)
						{
							returnPeaks.Add(new PeakWrapper(pluginData.Package.Chromatogram, channel, peak));
							continue;
						}
						if (IsOnce(peak))
						{
							//Постоянные вводимые компоненты добавляем всегда
							if (!peak.IsPermanent)
							{
								continue;
							}

							returnPeaks.Add(new PeakWrapper(pluginData.Package.Chromatogram, channel, peak));
							continue;
						}

						// Unnamed peaks take their name and group from Standard, so that fraction
						// peaks can be grouped by name later.
						if (string.IsNullOrEmpty(peak.Name))
						{
							peak.Group = peak.Standard ?? "";
							peak.Name = peak.Standard ?? "";
						}

						returnPeaks.Add(new PeakWrapper(pluginData.Package.Chromatogram, channel, peak));
					}
				}
			}

			// This puts the main chromatogram back on the shared package before the concentrations
			// are calculated.
			pluginData.Package.Chromatogram = chroms.FirstOrDefault();
			data.Package = oldPackage;
			//Рассчитываем концентрандю в фракциях и общуюконцентрацию
			CalcConcentration(data, allCalibratedPeaks, returnPeaks);
			// The && binds first, so a peak is kept if its concentration is positive, or if it has
			// a name while null components are output.
			returnPeaks = returnPeaks.Where(
				p => p.Conc.Value > 0 || DataPreparation.IsOutputNullComponents && !string.IsNullOrEmpty(p.Name)).ToList();
			//Делаем нормировку
			CalcConc2(returnPeaks, true);
			// The order matters: CalcConc2 fills Conc2, which the normalization copies into
			// ConcMolar2, and GetMassConc reads the averaged molar values. The range warning is
			// off here.
			NormalizationInputConc(data, returnPeaks, false, true);
			GetMassConc(returnPeaks, true);
			// The result is sorted by fraction key and then by fraction temperature.
			return returnPeaks.OrderBy(p => p.Doubles.Value2).ThenBy(p => p.Doubles.Value5).ToList() ;
		}
	}
}
