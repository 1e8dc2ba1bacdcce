/*
 * Builds per-compound PeakShape objects from individual peak wrappers, flags which shapes need
 * coefficient control, attaches reference-table rows to them, computes resolution between
 * neighbouring compounds and builds passport sections for the report. CreatePasportWrappers makes
 * one shape per distinct peak name and fills its CoeffGrad list; the check methods then set flags
 * on those shapes by compound synonym and detector name. For resolution, MiPreliminaryWork first
 * attaches each peak's channel samples as an extra under a fixed key, which MiFindResolution and
 * its helpers read back. MiCreateWrappersAndFindResolution then pairs each compound with the next
 * name in a channel-ordered list and averages the pair resolutions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Data;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Welnovel.UI.Chart;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class MI_313939_31_665_2023
    {
		#region methodology for calculating peak areas THE SAME AS USED IN methodology ГОСТ 31371.2-2008

		/// <summary>
		/// Applies only to shapes whose name is a synonym of hydrogen sulfide, methyl mercaptan or
		/// ethyl mercaptan, and only to coefficients whose detector name contains either detector
		/// resource string, compared case-insensitively. Such a shape switches from ControlToCalcK
		/// to ControlToCalcSulfurK.
		/// </summary>
		private static List<PeakShape> IsSulfurControlCheck(List<PeakShape> peaksShapes, ReferencePackage reference)
		{
			foreach (var p in peaksShapes)
			{
				if (CombineBase.IsRefSynonim(reference, "сероводород", p.Name) ||
					CombineBase.IsRefSynonim(reference, "метилмеркаптан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "этилмеркаптан", p.Name))
				{
					foreach (var ss in p.Coeffs)
					{
						if (ss.Detector.ToLower().Contains(Properties.Resources.Gost34723DetectorPFD.ToLower()) ||
							ss.Detector.ToLower().Contains(Properties.Resources.Gost34723DetectorPPFD.ToLower()))
						{
							p.ControlToCalcSulfurK = true;
							p.ControlToCalcK = false;
							// GradSulfursConcCol keeps duplicate concentrations. CollectionCV
							// stores concentration times volume, so 2.0 with V 0.5 gives 1.0.
							p.GradSulfursConcCol.Add(ss.ConcStandard);
							p.CollectionCV.Add(ss.ConcStandard * ss.V);
                        }
					}
				}
				// Runs for every shape, not just the sulfur ones, so equal C·V products collapse
				// to one entry and the first occurrence keeps its place.
				p.CollectionCV = p.CollectionCV.Distinct().ToList();
			}
			return peaksShapes;
		}

		/// <summary>
		/// Looks each shape up in Table45 and then in Table60, so one shape can gain rows from both
		/// tables.
		/// </summary>
		private static List<PeakShape> CheckTablesTZ(List<PeakShape> peaksShapes, ReferencePackage reference)
		{
			foreach (var p in peaksShapes)
			{
				GetDataFromTable(p, Table45, 45, reference);
				GetDataFromTable(p, Table60, 60, reference);
			}
			return peaksShapes;
		}

		/// <summary>
		/// Sets ControlToCalcK for synonyms of methane, ethane, propane, isobutane, n-butane and
		/// CO2. No shape is ever reset to false here, so flags set earlier are kept.
		/// </summary>
		private static List<PeakShape> CheckTables(List<PeakShape> peaksShapes, ReferencePackage reference)
		{
			foreach (var p in peaksShapes)
			{
                if (CombineBase.IsRefSynonim(reference, "метан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "этан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "пропан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "изо-бутан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "н-бутан", p.Name) ||
					CombineBase.IsRefSynonim(reference, "co2", p.Name))
					p.ControlToCalcK = true;
			}
			return peaksShapes;
		}
		//из ТАБЛИЦЫ 45 добавим данные для расчета К в пиковую обертку питча
		private static void GetDataFromTable(PeakShape pS, Dictionary<string, List<List<double>>> table, int tableNumber, ReferencePackage reference)
		{
			// The peak name is passed as the reference name and the table key as the candidate
			// synonym, both lower-cased. If nothing matches, FirstOrDefault returns a default pair
			// whose Value is null, and that sends the shape to the fallback branch.
			KeyValuePair<string, List<List<double>>> data =
				table.FirstOrDefault(r => CombineBase.IsRefSynonim(reference, pS.Name.ToLower(), r.Key.ToLower()));
			if (data.Value != null)
			{
				if (tableNumber == 1)
				{
					pS.InTable1 = true;
				}
				if (tableNumber == 2)
				{
					pS.InTable2 = true;
					pS.DataTable2.AddRange(data.Value[1]);
					pS.DataTable2Range.AddRange(data.Value[0]);
				}
				if (tableNumber == 5)
				{
					pS.InTable5 = true;
					pS.DataTable5.AddRange(data.Value[1]);
				}
				if (tableNumber == 8)
				{
					pS.InTable8 = true;
					pS.DataTable8.AddRange(data.Value[1]);
				}
				// Row 0 and then row 1 are appended to the same list, so TZDataTable45 holds both
				// rows back to back. With rows of 3 values each, indexes 0–2 are row 0 and 3–5 are
				// row 1.
				if (tableNumber == 45)
				{
					pS.InTable45 = true;
					pS.TZDataTable45.AddRange(data.Value[0]);
					pS.TZDataTable45.AddRange(data.Value[1]);
				}
                if (tableNumber == 60)
				{
					pS.InTable60 = true;
					pS.TZDataTable60.AddRange(data.Value[0]);
					pS.TZDataTable60.AddRange(data.Value[1]);
				}
			}
			else
			{
                // Fallback for hydrocarbons that have no row of their own. Six carbons use the
                // first key containing the hexane name, seven use heptane, and more than seven use
                // octane. A hydrocarbon with fewer than six carbons gets no data and keeps
                // InTable45 and InTable60 false.
                if ((tableNumber == 45 || tableNumber == 60) && pS.Formula.IsHydrocarbon)
				{
					int carbonCount = pS.Formula.AtomCount("C");
					var target = tableNumber == 45 ? pS.TZDataTable45 : pS.TZDataTable60;
                    if (carbonCount == 6)
                    {
                        if (tableNumber == 45) pS.InTable45 = true; else pS.InTable60 = true;
                        // First throws if the table has no key containing this text.
                        var row = table.First(r => r.Key.ToLower().Contains("гексан")).Value;
                        target.AddRange(row[0]);
                        target.AddRange(row[1]);
                    }
                    if (carbonCount == 7)
                    {
                        if (tableNumber == 45) pS.InTable45 = true; else pS.InTable60 = true;
                        var row = table.First(r => r.Key.ToLower().Contains("гептан")).Value;
                        target.AddRange(row[0]);
                        target.AddRange(row[1]);
                    }
                    if (carbonCount > 7)
                    {
                        if (tableNumber == 45) pS.InTable45 = true; else pS.InTable60 = true;
                        var row = table.First(r => r.Key.ToLower().Contains("октан")).Value;
                        target.AddRange(row[0]);
                        target.AddRange(row[1]);
                    }
				}
			}
		}
		/// <summary>
		/// Builds the shapes and their coefficient lists, then marks coefficients from the two
		/// detectors whose resource names are checked. IsSulfurControlCheck and
		/// GetPasportReportTable later rely on this PPFD flag.
		/// </summary>
		private static List<PeakShape> CreatePasportWrappers(List<PeakWrapper> peaks, List<Chromatogram.Model.Chromatogram> gradChroms)
		{
			List<PeakShape> pStandards = CreatePeaksShapes(peaks);
			pStandards = AddGradPeaksToShapes(pStandards, peaks);
			foreach (var pS in pStandards)
			{
				foreach (CoeffGrad cS in pS.Coeffs)
				{
					if (cS.Detector.ToLower().Contains(Properties.Resources.Gost34723DetectorPFD.ToLower()) ||
						cS.Detector.ToLower().Contains(Properties.Resources.Gost34723DetectorPPFD.ToLower()))
					{
						cS.PPFD = true;
					}
				}
			}
			return pStandards;
		}
		private static List<PeakShape> AddGradPeaksToShapes(List<PeakShape> shapes, List<PeakWrapper> peaks)
		{
			foreach (var pS in shapes)
			{
				// Coeffs is rebuilt from scratch, so calling this twice does not duplicate
				// coefficients, but PeaksGrad keeps growing.
				pS.Coeffs = new List<CoeffGrad>();
				foreach (var p in peaks)
				{
					if (pS.Name == p.Name)
					{
						pS.PeaksGrad.Add(p);
						// When several peaks carry a non-empty standard, the last one in list
						// order wins.
						if (p.Standard.IsNotNull() && p.Standard != "")
						{
							pS.ExternalStandard = p.Standard;
						}
						// One coefficient is added per peak wrapper with the same name. A zero
						// concentration or delta becomes NaN, so the passport table treats it as
						// invalid: NaN > 0 is false.
						pS.Coeffs.Add(new CoeffGrad()
										{
											Name = p.Name,
											ChromNumber = p.ChromNumber,
											ChromDate = p.ChromDate,
											ConcStandard = (p.ConcStandard.Value== 0) ? double.NaN : p.ConcStandard.Value,
											AbsoluteDelta = (p.ConcStandard.Delta == 0) ? double.NaN : p.ConcStandard.Delta,
											Formula = new ChemFormulaInfo(p.Formula(Id)),
											Function = (p.Function),
											Detector = (p.Detector),
											Area = p.Area,
											K = 0,
											Kk = double.NaN,
											V = p.Volume,
											Calc213 = false,
											Calc214 = false,
											Calc215 = false,
											Equation = "",
											GradComponents = new List<PeakTuple>(),
											NormativeGrad = 0d,
											OrdinalNumber = p.OrdinalNumber,
											X = 0d,
											Y = 0d,
											PPFD = false,
											ConcMass = 0,
											ConcMolar = 0,
											ConcMolarNorm = 0,
                                            OtherIsPPFD = false,
											IsSulfurs3NoPPFD = false,
										});
					}
				}
			}
			return shapes;
		}

		/// <summary>
		/// The first pass makes one shape per distinct name, in the order the names first appear.
		/// Nearly every field is set to an empty list or a neutral value, so later code can append
		/// to it without null checks.
		/// </summary>
		private static List<PeakShape> CreatePeaksShapes(List<PeakWrapper> peaks)
		{
			var shapes = new List<PeakShape>();
			foreach (string name in peaks.Select(p => p.Name).Distinct().ToList())
			{
				shapes.Add(new PeakShape()
				{
					Name = name,
					ExternalStandard = "",
					Group = "",
					NeedGroup = false,
					ConcStandard = 0d,
					ConcDelta = 0d,
					ExtendedUncertDelta = 0d,
					AbsUncertainty = double.NaN,
					Formula = new ChemFormulaInfo(),
					PeaksGrad = new List<PeakWrapper>(),
					PeaksCalc = new List<PeakWrapper>(),
					Coeffs = new List<CoeffGrad>(),
					CoeffsOnly = new List<double>(),
					PassportGradConcs = new List<double>(),
					NormativesGradOnly = new List<double>(),
					KMax = 0d,
					KMin = 0d,
					KAver = double.NaN,
					RangeGrad = 0d,
					RangeCalc = double.NaN,
					AcceptabilityNormSample = "",
					NormativeGrad = double.NaN,
					NormativeCalc = double.NaN,
					Cmin = 0d,
					Cmax = 0d,
					CmaxGr = 0d,
					CminGr = 0d,
					Concs = new List<double>(),
					MolarConc = 0d,
					MolarConcRound = 0d,
					MolarConcN = 0d,
					MassConc = 0d,
					MolarMass = 0d,
					AcceptabilityGrad = "",
					InTable1 = false,
					InTable2 = false,
					InTable5 = false,
					InTable8 = false,
					InTable45 = false,
					InTable60 = false,
					DataTable2 = new List<double>(),
					DataTable2Range = new List<double>(),
					DataTable5 = new List<double>(),
					DataTable8 = new List<double>(),
					TZDataTable45 = new List<double>(),
					TZDataTable60 = new List<double>(),
					OrdNumber = 0,
					Time = 0d,
					ControlToCalcK = false,
					SulfCgradMax = 0d,
					SulfCgradMin = 0d,
					GradSulfursConcCol = new List<double>(),
					ControlToCalcSulfurK = false,
					NoEquation = false,
					CollectionCV = new List<double>(),
					XAver = 0d,
					YAver = 0d,
					K0 = 0d,
					K1 = 0d,
					Equations = new List<string>(),
					Calc213 = false,
					Calc214 = false,
					Calc215 = false,
					PPFD = false,
					Undetected = false,
					NoMakeGrad = false,	
                    OperControlK = double.NaN,
                    OperControlKk = double.NaN,
                    OperControlAcceptability = "",
				});
			}
			// Each matching wrapper overwrites ConcStandard, ConcDelta and MolarMass, so the shape
			// ends up with the values of the last wrapper of that name. Every matching wrapper is
			// still added to PeaksCalc.
			foreach (var p in shapes)
			{
				foreach (var pw in peaks)
				{
					if (p.Name == pw.Name)
					{
						p.ConcStandard = pw.ConcStandard.Value;
						p.ConcDelta = pw.ConcStandard.Delta;
						p.PeaksCalc.Add(pw);
						p.MolarMass = pw.MolarMass(Id, 0d);
					}
				}
			}
			return shapes;
		}
		

		#region methodology for processing data pertaining to the MI standard

		/// <summary>
		/// создаем обертки, объединяющие отдельные пики в соответсвии с названиями веществ
		/// находим требуемое разрешение
		/// </summary>
		private static List<PeakShape> MiCreateWrappersAndFindResolution(List<PeakWrapper> allIndividualPeaks,
			List<Channel> channelsCol, int firstChromNumber)
		{
			// Only peaks from the chromatogram numbered firstChromNumber are used; every later
			// step works on this filtered list.
			allIndividualPeaks = allIndividualPeaks.Where(n => n.ChromNumber == firstChromNumber).ToList();
			var namesOfCompounds = new List<string>();
			var channelsNames = new List<string>();
			foreach (var p in allIndividualPeaks)
            {
				channelsNames.Add(p.Detector);
            }
			// Each distinct detector name becomes one channel entry that holds the distinct
			// compound names seen on it.
			channelsNames = channelsNames.Distinct().ToList();
			var channelsPeaksCollection = new List<MiChannelsPeaks>();
			foreach (var c in channelsNames)
            {
				channelsPeaksCollection.Add(new MiChannelsPeaks()
                {
					Channel = c,
					Peaks = new List<string>(),
					SamplesData = new Chromatogram.Model.Samples()
				});
            }
			foreach (var cp in channelsPeaksCollection)
			{
				foreach (var p in allIndividualPeaks)
                {
					if (cp.Channel == p.Detector)
                    {
						cp.Peaks.Add(p.Name);
                    }
				}
				cp.Peaks = cp.Peaks.Distinct().ToList();
			}
			// Channels with more distinct compounds come first. This sets the order of
			// namesOfCompounds, and so which compounds get paired.
			channelsPeaksCollection = channelsPeaksCollection.OrderByDescending(p => p.Peaks.Count).ToList();
			foreach (var cp in channelsPeaksCollection)
            {
				foreach (var c in channelsCol)
                {
					if (cp.Channel == c.Name)
                    {
						cp.SamplesData = c.Samples;
                    }
                }
            }
			//список всех пиков в отдельных детекторах будет списком всех имеющихся веществ
			//будем рассчитывать дайдственое разделение только два пика вместе!!!!!!
			foreach (var cp in channelsPeaksCollection)
			{
                foreach (var s in cp.Peaks)
                {
					namesOfCompounds.Add(s);
				}
			}
			// Distinct keeps the first occurrence, so a compound seen on two channels takes its
			// place from the channel with more compounds.
			namesOfCompounds = namesOfCompounds.Distinct().ToList();
			var peakShapes = new List<PeakShape>();
			// Each compound is paired with the next name in the list. For names A, B, C the shapes
			// are (A, B), (B, C) and (C, "").
			for (int i = 0; i < namesOfCompounds.Count; i++)
            {
				if (i < namesOfCompounds.Count - 1)
                {
					peakShapes.Add(new PeakShape()
					{
						Name = namesOfCompounds[i],
						Name2 = namesOfCompounds[i + 1],
						PeaksWrappers = new List<List<PeakWrapper>>(),
						SamplesData = new Chromatogram.Model.Samples()
					});
				}
                else
                {
					peakShapes.Add(new PeakShape()
					{
						Name = namesOfCompounds[i],
						Name2 = "",
						PeaksWrappers = new List<List<PeakWrapper>>(),
						SamplesData = new Chromatogram.Model.Samples()
					});
				}
			}
			foreach (var peakSh in peakShapes)
            {
				foreach (var p in allIndividualPeaks)
                {
					if (peakSh.Name == p.Name)
                    {
						// Each peak of the first compound starts its own wrapper, one per
						// chromatogram entry.
						peakSh.PeaksWrappers.Add(new List<PeakWrapper>() { p });
					}
                }
            }
			foreach (var peakSh in peakShapes)
			{
				foreach (var p in allIndividualPeaks)
				{
					if (peakSh.Name2 == p.Name)
					{
						foreach (var pW in peakSh.PeaksWrappers)
                        {
							// The second compound's peak joins a wrapper only when both peaks come
							// from the same chromatogram (same ChromId), so a wrapper may stay at
							// one peak.
							if (pW[0].ChromId == p.ChromId)
							{
								pW.Add(p);
							}
						}
					}
				}
			}
			foreach (var peakSh in peakShapes)
			{
				foreach (var cp in channelsPeaksCollection)
				{
					foreach (var n in cp.Peaks)
                    {
						if (peakSh.Name == n)
                        {
							// If a compound is found on more than one channel, the last matching
							// channel's samples are kept.
							peakSh.SamplesData = cp.SamplesData;
						}
					}
				}
			}
            foreach (var peakSh in peakShapes)
            {
				double sumRes = 0;
				int pairCount = 0;
                foreach (var p in peakSh.PeaksWrappers)
                {
					// Only wrappers holding both peaks count. If none do, pairCount stays 0 and
					// 0/0 makes the resolution NaN.
					if (p.Count > 1)
                    {
						pairCount++;
						var peakA = p[0];
						var peakB = p[1];
						// Null detectors are replaced by "" so that two peaks both lacking a
						// detector still compare as equal.
						if (peakA.Detector == null)
						{
							peakA.Detector = "";
						}
						if (peakB.Detector == null)
						{
							peakB.Detector = "";
						}
						if (peakA.Detector == peakB.Detector)
						{
							try
							{
								double resolution = MiFindResolution(peakA, peakB, peakSh.SamplesData);
								sumRes += resolution;
							}
							catch (Exception)
							{
								sumRes = double.NaN;
							}			
						}
						else
						{
							sumRes = double.NaN;
						}
					}
                }
				// The sum is divided by the count of wrappers that hold both peaks. One NaN from a
				// failed or cross-detector pair makes the whole average NaN.
				peakSh.Resolution = sumRes / pairCount;
				//невозможно посчитать среднее
                if (peakSh.Name2 == "")
                {
					// The last compound has no partner, so its resolution is forced to NaN
					// whatever the loop produced.
					peakSh.Resolution = double.NaN;
				}
            }		
			return peakShapes;
		}
		/// <summary>
		/// рассчет разрешения двух пиков
		/// </summary>
		/// <param name="peakExA">левый пик</param>
		/// <param name="peakExB">правый пик</param>
		/// <param name="_samples">сэмплы пиков в одном детекторе</param>
		private static double MiFindResolution(PeakWrapper peakExA, PeakWrapper peakExB, Samples _samples)
		{
			var peakB = peakExB.Points;
			var peakA = peakExA.Points;

			Line lineB;
			int beginIndexB; int endIndexB;
			// Each baseline runs from the peak's begin point to its end point in sample-index
			// coordinates, and the width helper measures heights from it.
			lineB = MiGetLine(peakExB, out beginIndexB, out endIndexB, _samples);
			Line lineA;
			int beginIndexA; int endIndexA;
			lineA = MiGetLine(peakExA, out beginIndexA, out endIndexA, _samples);

			var coeff = 1.177;
			var partH = 0.5;
			//случай с перекрытием пиков 
			if (Math.Abs(peakA.End.Time - peakB.Begin.Time) < 1e-9)
			{
				var samples = peakExA.Extras.GetExtraValue<Samples>("MI_313939_31_665_2023Samples", _samples);
				// valueToCheck is the smaller of the two signal heights above each peak's own
				// baseline at the shared boundary.
				var ttt = Math.Abs(samples.Data[endIndexA] - lineA.X2Y(endIndexA)); 
				var ttts = Math.Abs(samples.Data[beginIndexB] - lineB.X2Y(beginIndexB));
                double valueToCheck = ttt < ttts ? ttt : ttts;
				if (valueToCheck > 0)
				{
					var peakAHeight = peakExA.Height;
					var partAheight = 0.5 * peakAHeight;
					var peakBHeight = peakExB.Height;
					var partBheight = 0.5 * peakBHeight;
					// The switch compares that height with fractions of the smaller peak. For
					// heights 100 and 40: a boundary value of 22 is above 20 (half of 40) but not
					// above 24.28 (0.607·40), giving coeff 1 and 0.607. A value of 25 exceeds
					// both, giving coeff 0.5 and 0.882. A value of 20 or less leaves the defaults
					// 1.177 and 0.5.
					if (Math.Min(partAheight, partBheight) < valueToCheck)
					{
						var partA = 0.607 * peakAHeight;
						var partB = 0.607 * peakBHeight;

						if (Math.Min(partA, partB) < valueToCheck)
						{
							coeff = 0.5;
							partH = 0.882;
						}
						else
						{
							coeff = 1;
							partH = 0.607;
						}
					}
				}
            }
			var timeB = MiGetPartHeightWidth(peakExB, lineB, beginIndexB, endIndexB, partH, _samples);
			var timeA = MiGetPartHeightWidth(peakExA, lineA, beginIndexA, endIndexA, partH, _samples);

			// For example, apex times 2.0 and 2.5 with widths 0.1 each and the default coefficient
			// give 1.177·0.5/0.2 = 2.9425.
			double resolution = coeff * (peakB.Top.Time - peakA.Top.Time) / (timeB + timeA);
			return resolution;
		}
		/// <summary>
		/// определение индексов пиков
		/// </summary>
		/// <param name="peakEx">пик</param>
		/// <param name="beginIndex">индекс начала пика</param>
		/// <param name="endIndex">индекс конца пика</param>
		/// <param name="_samples">сэмплы</param>
		private static Line MiGetLine(PeakWrapper peakEx, out int beginIndex, out int endIndex, Samples _samples)
		{
			// Uses the samples attached by MiPreliminaryWork under this key, with the passed
			// channel samples as the second argument.
			var samples = peakEx.Extras.GetExtraValue<Samples>("MI_313939_31_665_2023Samples", _samples);

			beginIndex = samples.TimeToIndex(peakEx.Points.Begin.Time);
			endIndex = samples.TimeToIndex(peakEx.Points.End.Time);
			// Both indexes are clamped into the sample range, so X2Y and Data lookups in the
			// callers stay inside the array.
			if (beginIndex < 0)
			{
				beginIndex = 0;
			}
			if (endIndex >= samples.Data.Count)
			{
				endIndex = samples.Data.Count - 1;
			}
			// X is the sample index, not time, so callers must evaluate the line with indexes
			// (X2Y(i)).
			return new Line(beginIndex, peakEx.Points.Begin.Response, endIndex, peakEx.Points.End.Response);
		}
		/// <summary>
		/// Определение начала и конца пика, соответствущих его части_height
		/// </summary>
		/// <param name="peakEx">пик</param>
		/// <param name="line">касательная, проведенная через точки начала и конца пика</param>
		/// <param name="beginIndex">индекс начала пика</param>
		/// <param name="endIndex">индекс конца пика</param>
		/// <param name="part">часть высоты пика</param>
		/// <param name="_samples">сэмплы</param>
		private static double MiGetPartHeightWidth(PeakWrapper peakEx, Line line, int beginIndex, int endIndex, double part, Samples _samples)
		{
			var peak = peakEx;
			var samples = peakEx.Extras.GetExtraValue<Samples>("MI_313939_31_665_2023Samples", _samples);

			// level is an absolute height, for example 0.5·80 = 40 for a half-height width.
			double level = peak.Height * part;
			int left = beginIndex, right = endIndex;
			// While left still equals beginIndex, the scan looks for a sample at least level above
			// the baseline. After that, the first sample below level closes the range at the index
			// before it.
			for (int i = beginIndex; i < endIndex; i++)
			{
				var dist = Math.Abs(samples.Data[i] - line.X2Y(i));
				if (left == beginIndex)
				{
					if (dist >= level)
						left = i;
				}
				else
				{
					if (dist < level)
					{
						right = i - 1;
						break;
					}
				}
			}
			// If the signal never falls back below level, right stays at endIndex. If the level is
			// never reached, the width spans the whole peak. The index distance is converted to a
			// time difference.
			return samples.IndexToTime(right) - samples.IndexToTime(left);
		}
		/// <summary>
		/// подготовительная работа
		/// </summary>
		/// <param name="data">исходные данные</param>
		/// <param name="allIndividualPeaks">отдельный пик</param>
		public static List<Channel> MiPreliminaryWork(CombineData data, List<PeakWrapper> allIndividualPeaks)
		{
			var channelsCol = new List<Channel>();
			int i = 0;
			//находим первую хроматографическую последовательность
			while (i < 1)
			{
				var c = data.Package.AllChromatograms.ToList()[i];
				foreach (var channel in c.Channels)
				{
					foreach (var peak in allIndividualPeaks)
					{
						// A peak gets this channel's samples only when analysis date, chromatogram
						// number and detector name all match. Other peaks keep whatever extra they
						// had.
						if (peak.ChromDate == c.AnalyseDate && peak.ChromNumber == c.Number && peak.Detector == channel.Name)
						{
							peak.Extras.AddOrSet(new Extra() { Key = "MI_313939_31_665_2023Samples", Group = Samples, Value = channel.Samples });
						}
					}
					// Every channel of that chromatogram is returned, including channels with no
					// matching peaks.
					channelsCol.Add(channel);
				}
				++i;
			}
			return channelsCol;
		}
		#endregion
		private static string ConvertForReport(double number, string round = "R")
		{
			if (Double.IsNaN(number))
			{
				// NaN values are shown as a dash; other numbers use the given format string,
				// round-trip "R" by default.
				return "-";
			}
			return number.ToString(round);
		}

		private static ReportSubSection OutputChromatograms(IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, string name, string id)
		{
			var errorsSection = new ReportSubSection
			{
				Id = id,
				Name = name,
				Style = TableStyle.Table1_NoBorders
			};
			var lines = chromatograms.Select(c => Path.GetFileName(c.Provider.UnPrefix())).ToList();
			// The list is padded with empty strings to a multiple of three so that every table row
			// has exactly three cells.
			while (lines.Count % 3 != 0)
			{
				lines.Add("");
			}
			var table = new ReportTable();
			var nCompoundNumberInLine = lines.Count / 3;
			for (int i = 0; i < nCompoundNumberInLine; i++)
			{
				var cells = new Cells();
				for (int j = 0; j < 3; j++)
				{
					// Cells are filled column by column: with 7 files padded to 9, there are 3
					// rows, and row 0 shows files 0, 3 and 6. An empty list gives an empty table.
					cells.AddCell(lines[i + j * nCompoundNumberInLine] + "&nbsp;&nbsp;&nbsp;", "R");
				}
				table.Add(cells);
			}
			errorsSection.Table = table;
			return errorsSection;
		}

		private static ReportSubSection GetPasportHeader(List<Chromatogram.Model.Chromatogram> gCh)
		{
			var pasportRep = new ReportSubSection();
			pasportRep.IsNumerableMessages = false;
			pasportRep.Id = PasportGradConst;
			pasportRep.Name = Properties.Resources.Mi2024TablePassportGrad;
			var samples = new List<string>();
			// Each distinct sample name becomes one message cell, in order of first appearance.
			foreach (var ch in gCh)
			{
				samples.Add(ch.Sample.Name);
			}
			samples = samples.Distinct().ToList();
			foreach (var s in samples)
			{
				pasportRep.Messages.AddCell(s, "R");
			}
			return pasportRep;
		}

		private static ReportSubSection GetPasportReportTable(List<PeakShape> peaks, List<Chromatogram.Model.Chromatogram> gCh, string round)
		{
			var pasportRep = new ReportSubSection
			{
				Id = PasportGradConst,
				Style = TableStyle.Table1_Borders,
				Table = new ReportTable(),
				GroupForColumns = { 0, 1, 2, 3}
			};
			pasportRep.AddKeyAndSimpleHeader(ComponentConst, Properties.Resources.CommonComponent);
			pasportRep.AddKeyAndSimpleHeader(MolarConst, Properties.Resources.CommonConcentration);
			pasportRep.AddKeyAndSimpleHeader(UncertaintyConst, Properties.Resources.Mi2024TabPGAbsUncertainty);
			pasportRep.AddKeyAndSimpleHeader(ConcUnitsConst, Properties.Resources.Mi2024TabPGUnitsOfMeasurement);

			int intCounter = 0;
			foreach (var p in peaks)
			{
				// A shape is marked PPFD if any of its coefficients carries the detector flag set
				// in CreatePasportWrappers.
				if (p.Coeffs.Any(pS => pS.PPFD))
				{
					p.PPFD = true;
				}
				var peakIsGood = true;
				// Coefficients are visited from lowest to highest concentration. The first one
				// with a non-positive or NaN area or concentration stops all later rows for that
				// peak, though rows already added stay.
				foreach (var ss in p.Coeffs.OrderBy(c => c.ConcStandard))
				{
					if (ss.Area > 0 && ss.ConcStandard > 0 && peakIsGood)
					{
						var pasportConc = ss.ConcStandard;
						var pasportUncert = ss.AbsoluteDelta;
						var pasportConcString = new Gost31371GSOValueRounded(pasportConc, pasportUncert).ConcString;
						var pasportUncertString = new Gost31371GSOValueRounded(pasportConc, pasportUncert).UncertString;
						var concUnits = ss.PPFD ? Properties.Resources.Mi2024ConcUnit : Properties.Resources.Mi2024TabPGMol;
						// The leading space alternates with intCounter, which advances only for
						// peaks whose coefficients all passed, including peaks with no
						// coefficients.
						pasportConcString = ((intCounter % 2 == 0) ? " " : string.Empty) + pasportConcString;
						pasportUncertString = ((intCounter % 2 == 0) ? " " : string.Empty) + pasportUncertString;
						concUnits = ((intCounter % 2 == 0) ? " " : string.Empty) + concUnits;
						pasportRep.Table.Add(new Cells(
							new[] { 
								new Cell(ss.Name, "R"),
								new Cell(pasportConcString, "R"),
								new Cell(pasportUncertString, "R"),
								new Cell(concUnits, "R"),
							}));
						p.PassportGradConcs.Add(pasportConc);
					}
					else
					{ 
						peakIsGood = false;
					}
				}
                if (peakIsGood)
                {
                    intCounter++;
                }
			}

            var namesForMessage = new List<string>();
            foreach (var c in peaks)
			{
				if (c.PPFD && c.PassportGradConcs.Count > 0)
				{
					var maxConc = c.PassportGradConcs.Max();
					var minConc = c.PassportGradConcs.Min();
					// The check is written as !(ratio <= 10), so a NaN ratio also lists the
					// compound. For passport concentrations 0.5 and 8 the ratio is 16, so the name
					// is reported.
					if (!(maxConc / minConc <= 10))
					{
                        namesForMessage.Add(c.Name);
					}
				}
            }
            if (namesForMessage.Count > 0)
            {
                pasportRep.Messages.AddCell(string.Format(Properties.Resources.Mi2024TabPGMessage, string.Join(", ", namesForMessage.Distinct())), "R");
            }

			// Returns null instead of an empty section when no coefficient produced a row.
			if (pasportRep.Table.Count == 0)
			{
				return null;
			}
			return pasportRep;
		}

		#endregion
	}
}
