/*
 * Computes per-component concentrations, uncertainties and acceptability verdicts for peak shapes
 * measured over several chromatograms, changing the shared PeakShape and CoeffGrad objects in
 * place. PrepareToCalc builds one CoeffGrad per chromatogram peak and sets the calculation-route
 * flags, and NonNormalizedMolarsCalc reads those flags to fill ConcMolar.
 * GetPPFDAndUndetectedSum215 totals the PPFD and undetected amounts per chromatogram, which
 * NormalizedMolarsCalc and NormalizedAveragesMolarsCalc use to produce normalized per-chromatogram
 * and averaged values. CalcUncert, CalcNormSample and ShapesToGroups read those averages to set
 * uncertainties and range checks, and names that fail a check are appended to lists the caller
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public partial class MI_313939_31_665_2023
	{

		/// <summary>
		/// Merges shapes into groups and returns one new aggregate PeakShape per group; the input
		/// shapes keep only their new Group value. Throws if calcChroms is empty or if a shape
		/// outside the control list has no PeaksCalc entries.
		/// </summary>
		public static List<PeakShape> ShapesToGroups(List<PeakShape> peaksShapes, List<Chromatogram.Model.Chromatogram> calcChroms, ReferencePackage reference, List<string> less32Components, List<string> noRange10PerComponents)
		{
			List<PeakShape> result = new List<PeakShape>();
			List<string> groups = new List<string>();

			// The earliest-dated chromatogram decides which peak represents a shape when the shape
			// has peaks from several chromatograms.
			Chromatogram.Model.Chromatogram chrFirstDate = calcChroms.OrderBy(d => d.AnalyseDate).First();

			// Shapes matching any of these sixteen components through a reference synonym always
			// form a group of their own.
			List<string> namesControl = new List<string>() {
			            	"Метан",
							"Этан",
							"Пропан",
							"Изобутан",
							"н-Бутан",
							"Изопентан",
							"н-Пентан",
							"Неопентан",
							"Диоксид углерода",
							"Гелий",
							"Водород",
							"Кислород",
							"Азот",
							"Сероводород",
							"Метилмеркаптан",
							"Этилмеркаптан",
			            };

			foreach (PeakShape pS in peaksShapes)
			{
				if (namesControl.Any(n => CombineBase.IsRefSynonim(reference, n, pS.Name)))
				{
					pS.Group = pS.Name;
				}
				else
				{
					PeakWrapper repPeakInControlChromat = pS.PeaksCalc[0];
					if (pS.PeaksCalc.Count > 1)
                    {
						try
						{
							// First throws when no peak comes from the earliest chromatogram; the
							// empty catch then keeps PeaksCalc[0] as the representative.
							repPeakInControlChromat = pS.PeaksCalc.Where(n => n.ChromNumber == chrFirstDate.Number).First();
						}
						catch (Exception)
						{
						}
                    }
					// A non-empty group name on the representative peak wins; otherwise the peak
					// name becomes the group, so ungrouped components still get a key.
					pS.Group = (repPeakInControlChromat.Group != null & repPeakInControlChromat.Group != "") ? repPeakInControlChromat.Group : repPeakInControlChromat.Name;
				}
				groups.Add(pS.Group);

			}
			// Duplicate group names collapse so that each group gets exactly one dictionary entry
			// and one result shape.
			groups = groups.Distinct().ToList();

			Dictionary<string, List<PeakShape>> groupPS = new Dictionary<string, List<PeakShape>>();
			foreach (string gr in groups)
			{
				groupPS.Add(gr, new List<PeakShape>());
			}
			foreach(KeyValuePair<string, List<PeakShape>> gr in groupPS)
            {
				gr.Value.AddRange(peaksShapes.Where(g => g.Group == gr.Key));
            }
			foreach (KeyValuePair<string, List<PeakShape>> gr in groupPS)
			{
				double avConc = 0;
				double avConcN = 0;
				double Cmin = 0;
				double Cmax = 0;
                double rangeP = 0;
				double normV = 0;
				double extDelta = 0;

                // Each group holds at least one shape, so Last() is safe; table settings and
                // limits are taken from the group's last member.
                bool InTable2 = gr.Value.Last().InTable2;
                List<double> DataTable2 = gr.Value.Last().DataTable2;
                List<double> DataTable2Range = gr.Value.Last().DataTable2Range;
                bool InTable45 = gr.Value.Last().InTable45;
                List<double> TZDataTable45 = gr.Value.Last().TZDataTable45;
                bool InTable60 = gr.Value.Last().InTable60;
                List<double> TZDataTable60 = gr.Value.Last().TZDataTable60;

				List<double> Cmins = new List<double>();
				List<double> Cmaxs = new List<double>();
				List<CoeffGrad> coeffGs = new List<CoeffGrad>();
				Dictionary<double, List<double>> concsByChrom = new Dictionary<double, List<double>>();

				// Member uncertainties combine as root-sum-square, e.g. 3 and 4 give 5.
				extDelta = Math.Sqrt(gr.Value.Sum(ex => ex.ExtendedUncertDelta * ex.ExtendedUncertDelta));

				foreach (PeakShape pS in gr.Value)
				{
					// Only positive concentrations enter the average, so missing or zero members
					// do not pull the group mean down.
					if (pS.MolarConc > 0)
					{
						avConc += pS.MolarConc;
					}
					if (pS.MolarConcN > 0)
					{
						avConcN += pS.MolarConcN;
					}

					Cmins.Add(pS.Cmin);
					Cmaxs.Add(pS.Cmax);

					foreach (CoeffGrad ct in pS.CoeffsAnalysis)
					{
						// Every chromatogram seen in any member gets a key, even if none of its
						// values is positive; such a chromatogram later yields a ConcMolarNorm of
						// 0 through FirstOrDefault.
						if (!concsByChrom.ContainsKey(ct.ChromNumber))
						{
							concsByChrom.Add(ct.ChromNumber, new List<double>());
						}
					}

					foreach (CoeffGrad c in pS.CoeffsAnalysis)
					{
						if (c.ConcMolarNorm > 0)
						{
							concsByChrom[c.ChromNumber].Add(c.ConcMolarNorm);
						}
					}
				}
				// Values of the group members in one chromatogram are collapsed to their mean
				// before being copied into coeffGs, one entry per chromatogram.
				foreach (KeyValuePair<double, List<double>> cij in concsByChrom)
				{
					if (cij.Value.Count > 1)
					{
						// For example, members with 2.0 and 3.0 in one chromatogram leave a single
						// 2.5.
						double dcCon = cij.Value.Sum() / cij.Value.Count;
						cij.Value.Clear();
						cij.Value.Add(dcCon);
					}
					coeffGs.Add(new CoeffGrad() { Name = gr.Key, ChromNumber = cij.Key, ConcMolarNorm = cij.Value.FirstOrDefault() });
				}
				// When no member has a positive value the division is 0/0, giving NaN, which the
				// checks below reset to 0.
				avConc = avConc / gr.Value.Where(m => m.MolarConc > 0).ToList().Count;
				avConcN = avConcN / gr.Value.Where(m => m.MolarConcN > 0).ToList().Count;
				if (Double.IsNaN(avConc))
				{
					avConc = 0;
				}
				if (Double.IsNaN(avConcN))
				{
					avConcN = 0;
				}
				Cmin = Cmins.Min();
				Cmax = Cmaxs.Max();
				// The group range spans from the smallest member minimum to the largest member
				// maximum.
				rangeP = Math.Abs(Cmax - Cmin);
				// TZDataTable60 holds lower bound, upper bound and percent; with avConc 2 inside
				// the bounds and a percent of 10, normV is 0.2.
				if (InTable60 && (avConc >= TZDataTable60[0] && avConc <= TZDataTable60[1]))
				{
					normV = 0.01 * TZDataTable60[2] * avConc;
				}
				else
				{
					normV = Double.NaN;
				}
				if (rangeP > normV)
				{
					string acceptab = Resources.CommonUnacceptable;
				}
				else
				{
					string acceptab = Resources.CommonAcceptable;
				}

				// The aggregate gets an empty PassportGradConcs list, so the passport-based range
				// check in GetAcceptabilityNormSample cannot refresh CminGr or CmaxGr for it.
				result.Add(new PeakShape()
				{
					Name = gr.Key,
                    Group = gr.Key,
                    NeedGroup = true,
                    MolarMass = gr.Value.Last().MolarMass,

                    RangeCalc = rangeP,
                    NormativeCalc = normV,
                    MolarConc = avConc,
                    MolarConcN = avConcN,
                    ExtendedUncertDelta = extDelta,
                    CoeffsAnalysis = coeffGs,
                    PassportGradConcs = new List<double>(),

                    AcceptabilityNormSample = "",
                    ConcStandard = gr.Value.Last().ConcStandard,
                    ConcDelta = gr.Value.Last().ConcDelta,
                    MolarConcRound = 0d,

					InTable2 = InTable2,
                    DataTable2 = DataTable2,
                    DataTable2Range = DataTable2Range,
					InTable45 = InTable45,
					TZDataTable45 = TZDataTable45,
                    InTable60 = InTable60,
                    TZDataTable60 = TZDataTable60,

					Cmin = Cmin,
					Cmax = Cmax
				});
			}

            foreach (PeakShape pS in result)
            {
				// Range, norm and verdict are recomputed here for every group shape.
				GetAcceptabilityNormSample(pS, less32Components, noRange10PerComponents);
			}

			return result;
		}

		/// <summary>
		/// Sets RangeCalc, NormativeCalc and AcceptabilityNormSample on one shape, and appends its
		/// name to less32Components when too few chromatograms support the check, or to
		/// noRange10PerComponents when the PPFD concentration falls outside the passport range.
		/// </summary>
		private static void GetAcceptabilityNormSample(PeakShape pS, List<string> less32Components, List<string> noRange10PerComponents)
        {
			pS.RangeCalc = (pS.Cmax - pS.Cmin);

			if (pS.InTable60 && (pS.MolarConc >= pS.TZDataTable60[0] && pS.MolarConc <= pS.TZDataTable60[1]))
			{
				pS.NormativeCalc = 0.01 * pS.TZDataTable60[2] * pS.MolarConc;
			}
			else
			{
				pS.NormativeCalc = Double.NaN;
			}
			// Range and norm are compared through DeltaValueRounded objects built with 2, not as
			// raw doubles.
			DeltaValueRounded groupR = new DeltaValueRounded(pS.RangeCalc, pS.RangeCalc, 2);
			DeltaValueRounded groupNormativeRaw = new DeltaValueRounded(pS.NormativeCalc, pS.NormativeCalc, 2);
			// A NaN norm never satisfies this comparison, so the verdict is Acceptable until the
			// branches below override it.
			if (groupR.Value > groupNormativeRaw.Value)
			{
				pS.AcceptabilityNormSample = Resources.CommonUnacceptable;
			}
			else
			{
				pS.AcceptabilityNormSample = Resources.CommonAcceptable;
			}

			// Sulfur components controlled by their own calibration need at least three
			// chromatograms; other table-60 components need two; components outside table 60 are
			// reported as uncontrolled with no norm.
			if (pS.ControlToCalcSulfurK && pS.PPFD && pS.InTable60)
			{
				if (pS.CoeffsAnalysis.Count < 3)
				{
					pS.NormativeCalc = Double.NaN;
					pS.AcceptabilityNormSample = Resources.CommonUnacceptable;
					less32Components.Add(pS.Name);
				}
			}
			else
			if (pS.InTable60)
			{
				if (pS.CoeffsAnalysis.Count < 2)
				{
					pS.NormativeCalc = Double.NaN;
					pS.AcceptabilityNormSample = Resources.CommonUnacceptable;
					less32Components.Add(pS.Name);
				}
			}
			else
			{
				pS.NormativeCalc = Double.NaN;
				pS.AcceptabilityNormSample = Resources.Gost53367UnControlled;
			}

			// Passport gradation limits replace CminGr and CmaxGr only when the shape has passport
			// concentrations.
			if (pS.PassportGradConcs.Count > 0)
			{
				pS.CminGr = pS.PassportGradConcs.Min();
				pS.CmaxGr = pS.PassportGradConcs.Max();
			}
			if (pS.PPFD)
			{
				if (pS.CminGr > 0 && pS.CmaxGr > 0)
				{
					// The passport limits go through the same factor used for mass-to-molar
					// conversion in NonNormalizedMolarsCalc and are widened by 10 percent; e.g.
					// CminGr 10 and molar mass 34 give a lower limit of about 0.000636.
					if (!(0.9 * pS.CminGr * 0.002404 / pS.MolarMass <= pS.MolarConc && pS.MolarConc <= 1.1 * pS.CmaxGr * 0.002404 / pS.MolarMass))
					{
						if (pS.MolarConc > 0)
						{
							noRange10PerComponents.Add(pS.Name);
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills Concs and the Cmin/Cmax span from each shape's normalized per-chromatogram values,
		/// then judges every shape. Concs is appended to, not replaced.
		/// </summary>
		public static List<PeakShape> CalcNormSample(List<PeakShape> peaksShapes, bool ignoreZeroConc, List<string> less32Components, List<string> noRange10PerComponents)
		{
			foreach (PeakShape pS in peaksShapes)
			{
				if (ignoreZeroConc)
				{
					pS.Concs.AddRange(pS.CoeffsAnalysis.Where(c => c.ConcMolarNorm > 0).Select(s => s.ConcMolarNorm));
				}
				else
				{
					pS.Concs.AddRange(pS.CoeffsAnalysis.Select(s => s.ConcMolarNorm));
				}

				// With no values, Cmin and Cmax keep whatever they held before.
				if (pS.Concs.Count > 0)
				{
					pS.Cmin = pS.Concs.Min();
					pS.Cmax = pS.Concs.Max();
				}
				GetAcceptabilityNormSample(pS, less32Components, noRange10PerComponents);
			}
			less32Components = less32Components.Distinct().ToList();
			noRange10PerComponents = noRange10PerComponents.Distinct().ToList();
			return peaksShapes;
		}

		/// <summary>
		/// Sets ExtendedUncertDelta for each shape, either from the table-45 percentage or, without
		/// table data, from the peak uncertainties.
		/// </summary>
		public static List<PeakShape> CalcUncert(List<PeakShape> peaksShapes, List<string> uncertCalcSettings, Mi2024UncertaintyOMR uncertSet)
		{
			foreach (PeakShape pS in peaksShapes)
			{
				if (pS.InTable45 && pS.TZDataTable45.Count > 0)
				{
					// TZDataTable45 holds lower bound, upper bound and percent, so inside the
					// bounds the uncertainty is that percent of the concentration.
					if (pS.MolarConc >= pS.TZDataTable45[0] && pS.MolarConc <= pS.TZDataTable45[1])
					{
						pS.ExtendedUncertDelta = 0.01 * pS.TZDataTable45[2] * pS.MolarConc;
					}
					else
					{
						// Out-of-range nonzero concentrations are reported to the caller; the
						// uncertSet mode then decides the value, and a mode matching none of the
						// three branches leaves it unchanged.
						if (pS.MolarConc != 0)
						{
							uncertCalcSettings.Add(pS.Name);
						}
						if (uncertSet == Mi2024UncertaintyOMR.Approximation)
						{
							pS.ExtendedUncertDelta = 0.01 * pS.TZDataTable45[2] * pS.MolarConc;
						}
						if (uncertSet == Mi2024UncertaintyOMR.LessMore)
						{
							// Below the lower bound the uncertainty is pinned to the bound, e.g.
							// bounds 1 to 5 at 2 percent and a concentration of 0.5 give 0.02.
							if (pS.MolarConc < pS.TZDataTable45[0])
							{
								pS.ExtendedUncertDelta = 0.01 * pS.TZDataTable45[2] * pS.TZDataTable45[0];
							}
							if (pS.MolarConc > pS.TZDataTable45[1])
							{
								pS.ExtendedUncertDelta = 0.01 * pS.TZDataTable45[2] * pS.MolarConc;
							}
						}
						if (uncertSet == Mi2024UncertaintyOMR.NoCalc)
						{
							pS.ExtendedUncertDelta = Double.NaN;
						}
					}
				}
				else
				{
					double summFuncts = 0;
					double extDelta = 0;
					for (int i = 0; i < pS.PeaksCalc.Count; i++)
					{
						double pConcDelt = pS.PeaksCalc[i].Conc.Delta;
						if (Common.IsNull(pConcDelt) || pConcDelt.IsZero())
						{
							// Missing or zero peak deltas are replaced by 0.1 so that 1/d² stays
							// finite.
							pConcDelt = 0.1;
						}
						double funct = 1 / (pConcDelt * pConcDelt);
						summFuncts = summFuncts + funct;
					}
					// The result is sqrt(n / Σ1/d²); deltas 0.1 and 0.2 give 100 + 25 = 125 and
					// sqrt(2/125) ≈ 0.126. An empty PeaksCalc gives 0/0, which is NaN.
					extDelta = Math.Sqrt(pS.PeaksCalc.Count / summFuncts);
					pS.ExtendedUncertDelta = extDelta;
				}
			}
			uncertCalcSettings = uncertCalcSettings.Distinct().ToList();
			return peaksShapes;
		}

		/// <summary>
		/// Averages each shape's per-chromatogram normalized values into MolarConcN, then derives
		/// MolarConc by rescaling non-PPFD shapes for the share taken by the sulfur and undetected
		/// totals.
		/// </summary>
		public static List<PeakShape> NormalizedAveragesMolarsCalc(List<PeakShape> peaksShapes, bool ignoreZeroConc, double averageSulfursSum, double averageUndetectedSum)
		{
			foreach (PeakShape pS in peaksShapes)
			{
				if (ignoreZeroConc)
				{
					// With no positive values this is 0/0, leaving MolarConcN as NaN.
					pS.MolarConcN = pS.CoeffsAnalysis.Where(conc => conc.ConcMolarNorm > 0).Sum(conc => conc.ConcMolarNorm) / pS.CoeffsAnalysis.Where(conc => conc.ConcMolarNorm > 0).ToList().Count;
				}
				else
				{
					pS.MolarConcN = pS.CoeffsAnalysis.Sum(conc => conc.ConcMolarNorm) / pS.CoeffsAnalysis.Count;
				}

				if (!pS.PPFD)
				{
					// E.g. MolarConcN 90 with sulfur 0.5 and undetected 0.5 gives 90 × 99 / 100 =
					// 89.1.
					pS.MolarConc = (pS.MolarConcN * (100 - averageSulfursSum - averageUndetectedSum)) / 100;
				}
				else
				{
					pS.MolarConc = pS.MolarConcN;
				}

			}
			return peaksShapes;
		}
		/// <summary>
		/// Normalizes non-PPFD coefficients per chromatogram; both dictionaries need a key for
		/// every ChromNumber present or the lookup throws. PPFD coefficients keep the ConcMolarNorm
		/// set earlier.
		/// </summary>
		public static List<PeakShape> NormalizedMolarsCalc(List<PeakShape> peaksShapes, Dictionary<double, double> sulfursSum, Dictionary<double, double> undetectedsSum)
		{
			foreach (PeakShape pS in peaksShapes)
			{
				foreach (var c in pS.CoeffsAnalysis)
				{
					double sulfurPPFDSum = sulfursSum[c.ChromNumber];
					double undictedSum = undetectedsSum[c.ChromNumber];
					if (!pS.PPFD)
					{
						// The coefficient is first scaled to the share left after the sulfur and
						// undetected totals of its chromatogram.
						c.ConcMolarNorm = (c.ConcMolar * (100 - sulfurPPFDSum - undictedSum)) / 100;
						double sumMolarsNorm = 0;
						foreach (PeakShape pp in peaksShapes)
						{
							// The denominator sums raw ConcMolar of every shape, PPFD ones
							// included, in the same chromatogram, skipping NaN values.
							sumMolarsNorm += pp.CoeffsAnalysis.Where(cn => cn.ChromNumber == c.ChromNumber && !Double.IsNaN(cn.ConcMolar)).Sum(cm => cm.ConcMolar);
						}
						// E.g. ConcMolar 40 with sulfur 1 gives 39.6; over a chromatogram total of
						// 99 it becomes 40.
						c.ConcMolarNorm = c.ConcMolarNorm / sumMolarsNorm * 100;
					}
				}
			}
			return peaksShapes;
		}

		/// <summary>
		/// Fills the two caller-supplied dictionaries with per-chromatogram totals; Add throws if a
		/// chromatogram number repeats or a key is already present.
		/// </summary>
		public static void GetPPFDAndUndetectedSum215(List<PeakShape> peaksShapes, Dictionary<double, double> sulfursSum, Dictionary<double, double> undetectedSum, List<Chromatogram.Model.Chromatogram> calcChroms)
		{
			foreach (Chromatogram.Model.Chromatogram ch in calcChroms)
			{
				sulfursSum.Add(ch.Number, 0);
				undetectedSum.Add(ch.Number, 0);
			}
			foreach (PeakShape pS in peaksShapes)
			{
				if (pS.PPFD)
				{
					foreach (CoeffGrad cs in pS.CoeffsAnalysis)
					{
						// Sulfur totals use the PPFD coefficients' ConcMolarNorm, which
						// NonNormalizedMolarsCalc sets equal to ConcMolar.
						sulfursSum[cs.ChromNumber] += cs.ConcMolarNorm;
					}
					// Undetected amounts are counted only for PPFD shapes, because this check sits
					// inside the PPFD branch.
					if (pS.Undetected)
					{
						foreach (CoeffGrad cs in pS.CoeffsAnalysis)
						{
							undetectedSum[cs.ChromNumber] += cs.ConcMolar;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets ConcMolar for every coefficient along the first matching route in this chain; names
		/// lacking a positive molar mass on the PPFD routes are appended to molarMassErrors.
		/// </summary>
		public static List<PeakShape> NonNormalizedMolarsCalc(List<PeakShape> peaksShapes, List<string> molarMassErrors)
		{
			foreach (PeakShape pS in peaksShapes)
			{

				foreach (CoeffGrad cf in pS.CoeffsAnalysis)
				{
					if (cf.Calc215 && pS.ControlToCalcSulfurK)
					{
						cf.PPFD = true;
						// Inverts a log-log calibration: with area 1000, K0 1 and K1 2 this gives
						// 1, so the mass is 10 / V.
						double molFromLg2 = (Math.Log10(cf.Area) - pS.K0) / pS.K1;
						cf.ConcMass = Math.Pow(10, molFromLg2) / cf.V; //массовая концентрация, г/м3
						if (pS.MolarMass > 0)
						{
							cf.ConcMolar = (cf.ConcMass * 0.002404) / pS.MolarMass;
							cf.ConcMolarNorm = cf.ConcMolar;
						}
						else
						{
							cf.ConcMolar = Double.NaN;
							molarMassErrors.Add(pS.Name);
						}
					}
					else
					if (cf.OtherIsPPFD)
					{
						cf.PPFD = true;
						if (pS.MolarMass > 0)
						{
							// The shape must have a peak from this coefficient's chromatogram;
							// FirstOrDefault returns null otherwise, and reading its Conc then
							// throws.
							PeakWrapper p = pS.PeaksCalc.Where(n => n.ChromNumber == cf.ChromNumber).FirstOrDefault();
							cf.ConcMolar = (p.Conc.Value * 0.002404) / pS.MolarMass; //мольная концентрация, % мол.
							cf.ConcMolarNorm = cf.ConcMolar;
						}
						else
						{
							cf.ConcMolar = Double.NaN;
							molarMassErrors.Add(pS.Name);
						}
					}
					else
					if (cf.IsSulfurs3NoPPFD) //H2S, CH4S, C2H6S кроме метода ПФПД
					{
						PeakWrapper p = pS.PeaksCalc.Where(n => n.ChromNumber == cf.ChromNumber).FirstOrDefault();
						cf.ConcMolar = p.Conc.Value;
					}
					else
					if (cf.Calc213 && pS.ControlToCalcK)
					{
						cf.ConcMolar = pS.KAver * cf.Area / cf.V;
					}
					else
					if (cf.Calc214)
					{
						cf.ConcMolar = cf.K * cf.Area / cf.V;
					}
					else
					{
						PeakWrapper p = pS.PeaksCalc.Where(n => n.ChromNumber == cf.ChromNumber).FirstOrDefault();
						cf.ConcMolar = p.Conc.Value;
					}
				}
                // One PPFD coefficient is enough to mark the whole shape as PPFD, which later
                // excludes it from normalization.
                if (pS.CoeffsAnalysis.Any(p => p.PPFD))
                {
					pS.PPFD = true;
				}
				
			}
			return peaksShapes;
		}

		/// <summary>
		/// Rebuilds CoeffsAnalysis from the peaks, with one coefficient per peak, then resolves the
		/// calculation routes and sulfur detector flags that NonNormalizedMolarsCalc reads.
		/// </summary>
		public static List<PeakShape> PrepareToCalc(List<PeakShape> peaksShapes, ReferencePackage reference)
		{
			foreach (PeakShape pS in peaksShapes)
			{
				pS.CoeffsAnalysis = new List<CoeffGrad>();
				foreach (PeakWrapper pW in pS.PeaksCalc)
				{
					pS.CoeffsAnalysis.Add(new CoeffGrad()
					{
						Name = pW.Name,
						ChromNumber = pW.ChromNumber,
						ChromDate = pW.ChromDate,
						ConcStandard = pW.ConcStandard.Value == 0 ? double.NaN : pW.ConcStandard.Value,
						AbsoluteDelta = pW.ConcStandard.Delta == 0 ? double.NaN : pW.ConcStandard.Delta,
						Formula = new ChemFormulaInfo(pW.Formula(Id)),
						Function = pW.Function,
						Detector = pW.Detector,
						Area = pW.Area,
						K = 0,
						Kk = double.NaN,
						V = pW.Volume,
						Calc213 = false,
                        Calc214 = false,
                        Calc215 = false,
                        Equation = "",
                        GradComponents = new List<PeakTuple>(),
						OrdinalNumber = pW.OrdinalNumber,
						X = 0,
						Y = 0,
						PPFD = false,
                        Undetectable = (pW.Identification == PeakIdentification.Undetected) ? true : false,
                        ConcMass = 0,
						ConcMolar = 0,
                        ConcMolarNorm = 0,
						OtherIsPPFD = false,
                        IsSulfurs3NoPPFD = false,
                    });
				}
			}
			foreach (PeakShape pS in peaksShapes)
			{
				foreach (CoeffGrad cS in pS.Coeffs)
				{
					// Flags become mutually exclusive with priority 213, then 214, then 215,
					// because each check sees the flags the previous one cleared.
					if (cS.Calc213)
					{
						cS.Calc214 = false;
						cS.Calc215 = false;
					}
					if (cS.Calc214)
					{
						cS.Calc213 = false;
						cS.Calc215 = false;
					}
					if (cS.Calc215)
					{
						cS.Calc214 = false;
						cS.Calc213 = false;
					}
				}
				// Routes 213 and 215 need every coefficient, route 214 needs only one; All is also
				// true on an empty list.
				pS.Calc213 = pS.Coeffs.All(c => c.Calc213);
				pS.Calc214 = pS.Coeffs.Any(c => c.Calc214);
				pS.Calc215 = pS.Coeffs.All(c => c.Calc215);
				pS.Undetected = pS.CoeffsAnalysis.All(c => c.Undetectable);
            }
			foreach (PeakShape pS in peaksShapes)
			{
				if (pS.Calc214)
				{
					// The shape then shares the Coeffs list itself, so later changes to these
					// coefficients also show in Coeffs.
					pS.CoeffsAnalysis = pS.Coeffs;
				}
				foreach (CoeffGrad cS in pS.CoeffsAnalysis)
				{

					cS.Calc213 = pS.Calc213;
					cS.Calc214 = pS.Calc214;
					cS.Calc215 = pS.Calc215;

					// A non-sulfur component read on a PFD or PPFD detector, matched
					// case-insensitively, is marked for conversion from its peak concentration,
					// and the shape loses its own sulfur calibration.
					if (!(CombineBase.IsRefSynonim(reference, "сероводород", pS.Name) || CombineBase.IsRefSynonim(reference, "метилмеркаптан", pS.Name) || CombineBase.IsRefSynonim(reference, "этилмеркаптан", pS.Name)) &&
						(cS.Detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) || cS.Detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
					{
						cS.OtherIsPPFD = true;
						pS.ControlToCalcSulfurK = false;
					}

					// The three sulfur components read on any other detector take their peak
					// concentration unchanged.
					if ((CombineBase.IsRefSynonim(reference, "сероводород", pS.Name) || CombineBase.IsRefSynonim(reference, "метилмеркаптан", pS.Name) || CombineBase.IsRefSynonim(reference, "этилмеркаптан", pS.Name))  &&
						!(cS.Detector.ToLower().Contains(Resources.Gost34723DetectorPFD.ToLower()) || cS.Detector.ToLower().Contains(Resources.Gost34723DetectorPPFD.ToLower())))
					{
						cS.IsSulfurs3NoPPFD = true;
                        pS.ControlToCalcSulfurK = false;
					}
				}
			}
			return peaksShapes;
		}
	}
}
