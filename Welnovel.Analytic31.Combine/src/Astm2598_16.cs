/*
 * Builds one report section that turns chromatogram peaks into a normalized composition and
 * derives three properties from it: a blended vapour pressure, a relative density and an octane
 * number. The composition is given as liquid-volume, gas-volume, molar and mass fractions.
 * GetReportSection drives the run. It stores the calculation name and peaks in static fields and
 * reads the options. It then turns peaks into components that carry reference factors and records
 * missing-factor messages in MessagesErrors. Finally it fills every concentration field before the
 * table and property methods read them. Each property is a sum of component factors weighted by
 * liquid volume fraction. The table rows can be balanced to total 100 or 1, and are followed by a
 * sum row and an optional unsaturated row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds no instance state: every member is static, and run state lives in the static fields
    /// below and in MessagesErrors.
    /// </summary>
    public class Astm2598_16
    {
        /// <summary>
        /// Also passed to the reference lookups and to Formula(Id), and it prefixes the Extras keys
        /// read in GetComponentsForCalc.
        /// </summary>
        public const string Id = "Astm2598_16";
        public const string Astm2598CtPkAstm = "Astm2598CtPkAstm";
        
        /// <summary>
        /// Parameter keys written by DefaultSettings and read back by GetSettings through the same
        /// constants, so a key's string value controls both sides at once.
        /// </summary>
        private const string RoundPartialValues = "Astm2598RoundPartialValues";
        private const string IgnoreComponents = "Astm2598IgnoreComps";
        private const string RoundConst = "Astm2598Round";
        private const string RoundInputConst = "Astm2598RoundInput";
        private const string ShowUnsaturated = "Astm2598ShowUnsaturated";
        private const string ShowUnsaturatedCompositionConst = "Astm2598UnsaturatedComposition";
        private const string MaxConcCorrectionConst = "Astm2598MaxConcCorrection";

        /// <summary>
        /// Id values given to the result subsection and to the composition subsection.
        /// </summary>
        private const string ResultConst = "Pres";
        private const string MassMolarLiqGasConst = "IndComp";
        /// <summary>
        /// Run state set by GetReportSection and read by GetSettings, the report helpers and the
        /// closing AddAllPeaksResult call. Each run overwrites it, so only the latest run's name
        /// and peaks are held.
        /// </summary>
        private static string _calcName;
        private static List<PeakWrapper> _allPeaks;

        /// <summary>
        /// Default option set: concentrations are read as gas-phase volume in percent, the output
        /// format is F3, and the parameter names are the keys GetSettings looks up.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Ids = new[] { Id, Astm2598CtPkAstm },
                Version = 9,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.UseControl_ReferenceForIdenticalElements,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = "CommonConcType",
                        Value = Astm2598ConcentrationType.VolumeInGasPhase
                    },
                    new Parameter
                    {
                        Name = "CommonConcUnit",
                        Value = ConcUnit.Percent
                    },
                    new Parameter
                    {
                        Name = RoundConst,
                        Value = "F3",
                        Action = ActionId.SetPrecision,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = RoundInputConst,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = ShowUnsaturated,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = ShowUnsaturatedCompositionConst,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = MaxConcCorrectionConst,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = RoundPartialValues,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = IgnoreComponents,
                        Value = false
                    },
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = true
                    }
                }
            };
        }

        /// <summary>
        /// The order of steps matters because each step reads what an earlier one wrote. Components
        /// are built only after GetReferenceData has run on the same peaks. Missing-factor messages
        /// are stored before the result subsection reads them. Every concentration field is filled
        /// before the table and the property sums use it.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must be set before anything else, because GetSettings and the name and report
            // helpers read it.
            _calcName = calcName;

            var name = CombineHelper.GetName(_calcName);
            var reportSection = new ReportSection
            {
                Name = name, IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };
            // MessagesErrors is static and GetErrors writes it only when a factor is missing, so
            // clearing it keeps messages from an earlier run out of this section.
            MessagesErrors.DensityError = "";
            MessagesErrors.PressureError = "";
            MessagesErrors.OctaneNumberError = "";
            // With no chromatogram selected the section comes back holding only a message, and no
            // peaks or components are built.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var settingsGost = GetSettings(settings);

            // Sample and mix peaks only; this one list is shared by the reference lookup, the
            // component building and the peaks result recorded at the end.
            _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.SampleAndMix);

            // Reference tables fetched for the peaks; GetComponentsForCalc later reads factors
            // from Extras under keys built as Id plus a table-like suffix.
            var tablesNames = new[]{"Formula", "MolarMass", "OctaneNumberMotor", "VapourPressure", "Extras"};
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, tablesNames, _allPeaks, true);
            reportSection.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, _allPeaks));
            // One component per distinct peak name, with NaN wherever a reference factor is
            // absent.
            var components = GetComponentsForCalc(_allPeaks);
            // Runs before input rounding and conversion; it looks only at NaN factors, which those
            // later steps do not change.
            GetErrors(components, settingsGost.IgnoreComponents);

            if(settingsGost.RoundInput)
            {
                foreach(var component in components)
                {
                    // Rounds by formatting with the Round format and parsing back. For example,
                    // 12.34567 with F3 becomes "12.346" and then 12.346, and this rounded value
                    // feeds every conversion below.
                    component.InputConcentration = Convert.ToDouble(component.InputConcentration.ToString(settingsGost.Round));
                }
            }

            // ToList makes a new list over the same component objects, so the fields set inside
            // are what the table and GetResult read next.
            PrepareConcentrations(components.ToList(), settingsGost);
            // SumProc corrections made while building this table change only table rows; GetResult
            // below still sums the components' own fractions.
            var peaksComponentsShowTable = CreateNormalizeCompositionTable(components, settingsGost);
            var curResult = GetResult(components, settingsGost);

            var newSettings = CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null);
            reportSection.AddSubSection(newSettings);
            var massMolarTable = GetMassMolarLiqGasTable(peaksComponentsShowTable, settingsGost);
            if(massMolarTable != null)
            {
                reportSection.AddSubSection(massMolarTable);
            }
            // Overload taking the CalcResult: IsNotRound decides whether vapour pressure is
            // rounded and fixed formats are applied.
            reportSection.AddSubSection(GetResult(curResult, settings.IsNotRound));
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
            // Records the peak list for this calculation name on the shared data after the section
            // is complete.
            data.AddAllPeaksResult(_calcName, _allPeaks);
            return reportSection;
        }

        /// <summary>
        /// Lays out the three properties as name/value rows and appends each missing-factor message
        /// from this run with the "R" tag. When noRoundCommon is true the format strings stay
        /// empty, which .NET formats like the general format. In that case VaporPressure keeps the
        /// unrounded sum copied in the other GetResult.
        /// </summary>
        private static ReportSubSection GetResult(CalcResult result, bool noRoundCommon)
        {
            var subSectionPartResult = new ReportSubSection
            {
                Id = ResultConst,
                Name = "",
                IsNumerableMessages = false,
                Style = TableStyle.NameAndValue
            };
            var f0 = "";
            var f3 = "";
            var f1 = "";
            if(!noRoundCommon)
            {
                // Overwrites VaporPressure on the passed result with RoundHelper.RoundUp applied
                // to the unrounded sum with 7 as argument.
                result.VaporPressure = RoundHelper.RoundUp(result.VaporPressureNotRounded, 7);
                f0 = "F0";
                f3 = "F3";
                f1 = "F1";
            }
            var resultsList = new ReportTable
            {
                new Cells
                {
                       // The first value uses default formatting and the psi value in brackets
                       // uses F0 when rounding is on, so a psi of 50.4 shows as 50.
                       Resources.Astm2598VaporPressureOver,
                       string.Format("{0} ({1})", result.VaporPressure, result.VaporPressurePsi.ToString(f0))
                },
                new Cells
                {
                      Resources.Astm2598RelativeDensity,
                      result.RelativeDensity.ToString(f3)
                },
                new Cells
                {
                       Resources.Astm2598OctaneNumber,
                       result.OctaneNumber.ToString(f1)
                }
            };

            // Messages are appended in pressure, density, octane order, one cell each.
            if (MessagesErrors.PressureError.IsNotNull())
            {
                subSectionPartResult.Messages.AddCell(MessagesErrors.PressureError, "R");
            }
            if (MessagesErrors.DensityError.IsNotNull())
            {
                subSectionPartResult.Messages.AddCell(MessagesErrors.DensityError, "R");
            }
            if (MessagesErrors.OctaneNumberError.IsNotNull())
            {
                subSectionPartResult.Messages.AddCell(MessagesErrors.OctaneNumberError, "R");
            }
            
            subSectionPartResult.Table = resultsList;
            return subSectionPartResult;
        }

        /// <summary>
        /// Turns the rows from CreateNormalizeCompositionTable, including its sum and unsaturated
        /// rows, into a grid with five keyed columns. Cells are the preformatted strings, so the
        /// Round setting has already fixed the digits shown.
        /// </summary>
        private static ReportSubSection GetMassMolarLiqGasTable(IEnumerable<ResultPeaksLiqGasMolarMass> peaksComponentsShowTable, Astm2598Settings settings)
        {
            var subSectionMaxEqualityOfActions = new ReportSubSection
                {
                    Id = MassMolarLiqGasConst,
                    Name = Resources.CommonNormalizedComposition,
                    Style = TableStyle.GridWithHeader
                };

            // Any unit other than percent is labelled with the lower-cased part-of-one text.
            var concUnitStr = settings.ConcUnit == ConcUnit.Percent ? "%" : Resources.ConcUnit_PartOfOne.ToLower();
            subSectionMaxEqualityOfActions.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSectionMaxEqualityOfActions.AddKeyAndSimpleHeader("ConcVolumeLq", string.Format(Resources.Astm2598ConcVolumeLq, concUnitStr));
            subSectionMaxEqualityOfActions.AddKeyAndSimpleHeader("ConcVolumeGas", string.Format(Resources.Astm2598ConcVolumeGas, concUnitStr));
            subSectionMaxEqualityOfActions.AddKeyAndSimpleHeader("ConcMolar", string.Format(Resources.Astm2598ConcMolar, concUnitStr));
            subSectionMaxEqualityOfActions.AddKeyAndSimpleHeader("ConcMass", string.Format(Resources.Astm2598ConcMass, concUnitStr));

            var resultsList = new ReportTable();
            foreach (var component in peaksComponentsShowTable)
            {
                resultsList.Add(new Cells
                    {
                        component.Name,
                        component.LiqConcentration,
                        component.GasConcentration,
                        component.MolarConcentration,
                        component.MassConcentration
                    });
            }
            subSectionMaxEqualityOfActions.Table = resultsList;

            if (settings.ShowUnsaturatedComposition)
            {
                // Collects names of rows flagged unsaturated; Distinct drops repeats, and no
                // message is added when none are flagged.
                var unsaturatedComponents = peaksComponentsShowTable.Where(pc => pc.IsUnsaturated).Select(n => n.Name).ToList();
                if (unsaturatedComponents.Count > 0)
                {
                    subSectionMaxEqualityOfActions.Messages.AddCell(string.Format(Resources.Astm2598UnsaturatedCompositionComponents, string.Join(", ", unsaturatedComponents.Distinct())), "R");
                }
            }
            return subSectionMaxEqualityOfActions;
        }

        /// <summary>
        /// Forces each of the four columns to total 100 for percent, or 1 otherwise, by adding the
        /// shortfall to that column's largest value. Values are parsed back from the formatted
        /// strings, so the correction works on rounded numbers, and both the double and string
        /// fields are rewritten. Any exception is swallowed; a parse failure in the first loop
        /// leaves every row unchanged.
        /// </summary>
        public static void SumProc(List<ResultPeaksLiqGasMolarMass> components,Astm2598Settings settings)
        {
            var sum = (settings.ConcUnit == ConcUnit.Percent) ? 100 : 1;
            try
            {
                var moll = new List<double>();
                var mass = new List<double>();
                var liq = new List<double>();
                var gas = new List<double>();
                for (int i = 0; i < components.Count; i++)
                {
                    moll.Add(Convert.ToDouble(components[i].MolarConcentration));
                    mass.Add(Convert.ToDouble(components[i].MassConcentration));
                    liq.Add(Convert.ToDouble(components[i].LiqConcentration));
                    gas.Add(Convert.ToDouble(components[i].GasConcentration));
                }
                // Each column is corrected on its own, so a different row may absorb the
                // difference in each column.
                moll = SumCh(moll, sum);
                mass = SumCh(mass, sum);
                liq = SumCh(liq, sum);
                gas = SumCh(gas, sum);
                for (int i = 0; i < components.Count; i++)
                {
                    components[i].MolarConcentrationDouble = moll[i];
                    components[i].MassConcentrationDouble = mass[i];
                    components[i].LiqConcentrationDouble = liq[i];
                    components[i].GasConcentrationDouble = gas[i];
                    components[i].MolarConcentration = moll[i].ToString(settings.Round);
                    components[i].MassConcentration = mass[i].ToString(settings.Round);
                    components[i].LiqConcentration = liq[i].ToString(settings.Round);
                    components[i].GasConcentration = gas[i].ToString(settings.Round);
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Adjusts the list in place and returns the same list. The sum skips NaN; if it differs
        /// from rightSum even by floating-point noise, the whole difference goes to the first
        /// occurrence of the maximum. Example: 33.333 three times against 100 sums to 99.999, so
        /// the first entry becomes about 33.334. An empty list makes Max throw.
        /// </summary>
        public static List<double> SumCh(List<double> concs,int rightSum)
        {
            var currSum = concs.Where(c => !double.IsNaN(c)).Sum();
            if (currSum != rightSum)
            {
                var maxValue = concs.Max();
                var dif = rightSum - currSum;
                var ind = concs.IndexOf(maxValue);            
                maxValue += dif;
                concs[ind] = maxValue;
            }
            return concs;
        }

        /// <summary>
        /// All four properties are computed from the same component fractions; VaporPressure starts
        /// equal to the unrounded sum and is replaced only if the report overload rounds it.
        /// </summary>
        private static CalcResult GetResult(List<Component1> components, Astm2598Settings settingsGost)
        {
            var result = new CalcResult
            {
                VaporPressureNotRounded = CalcVaporPressure(components, settingsGost),
                VaporPressurePsi = CalcVaporPressurePsi(components, settingsGost),
                RelativeDensity = CalcRelativeDensity(components, settingsGost),
                OctaneNumber = CalcOctaneNumber(components, settingsGost)
            };
            result.VaporPressure = result.VaporPressureNotRounded;    
            return result;
        }

        /// <summary>
        /// Reads each option for the current _calcName, so GetReportSection must have set the name
        /// before this call.
        /// </summary>
        private static Astm2598Settings GetSettings(CombineSettings settings)
        {
            return new Astm2598Settings
            {
                ConcType = settings.Calculations.GetValue<Astm2598ConcentrationType>(_calcName, "CommonConcType", Astm2598ConcentrationType.VolumeInGasPhase),
                ConcUnit = settings.Calculations.GetValue<ConcUnit>(_calcName, "CommonConcUnit", ConcUnit.Percent),
                Round = settings.Calculations.GetValue<string>(_calcName, RoundConst, "F3"),
                RoundInput = settings.Calculations.GetValue<bool>(_calcName, RoundInputConst, true),
                ShowUnsaturated = settings.Calculations.GetValue<bool>(_calcName, ShowUnsaturated, true),
                ShowUnsaturatedComposition = settings.Calculations.GetValue<bool>(_calcName, ShowUnsaturatedCompositionConst, false),
                RoundPartialPressure = settings.Calculations.GetValue<bool>(_calcName, RoundPartialValues, true),
                IgnoreComponents = settings.Calculations.GetValue<bool>(_calcName, IgnoreComponents, false),
                MaxConcCorrection = settings.Calculations.GetValue<bool>(_calcName, MaxConcCorrectionConst, true)
            };
        }

        /// <summary>
        /// Liquid-volume-weighted sum of octane numbers, e.g. 0.6 × 90 + 0.4 × 100 = 94. With
        /// IgnoreComponents, components without a value are left out and the remaining weights are
        /// not rescaled. Otherwise one NaN makes the result NaN, and GetErrors has already stored
        /// the matching message.
        /// </summary>
        private static double CalcOctaneNumber(ICollection<Component1> components, Astm2598Settings settings)
        {
            if (settings.IgnoreComponents)
            {
                return components.Where(c => !Double.IsNaN(c.OctaneNumber)).Sum(c => c.OctaneNumber * c.LiquidVolumePartConcentration);
            }
            return components.Sum(c => c.OctaneNumber * c.LiquidVolumePartConcentration);
        }

        /// <summary>
        /// Same weighting and NaN handling as the octane sum, applied to relative density.
        /// </summary>
        private static double CalcRelativeDensity(ICollection<Component1> components, Astm2598Settings settings)
        {
            if (settings.IgnoreComponents)
            {
                return components.Where(c => !Double.IsNaN(c.RelativeDensity)).Sum(c => c.LiquidVolumePartConcentration * c.RelativeDensity);
            }
            return components.Sum(c => c.LiquidVolumePartConcentration * c.RelativeDensity);
        }

        /// <summary>
        /// Magnitudes of 10 or more round to a whole number and smaller ones to one decimal, with
        /// halves away from zero: 12.5 gives 13, 3.25 gives 3.3, -10.5 gives -11.
        /// </summary>
        private static double RoundPsiVaporPressure(double source)
        {
            if (Math.Abs(source) >= 10)
            {
                return Math.Round(source, MidpointRounding.AwayFromZero);
            }
            return Math.Round(source, 1, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Each factor is divided by 6.89475729, rounded by RoundPsiVaporPressure, then weighted by
        /// liquid volume fraction. With RoundPartialPressure, each weighted term also goes through
        /// RoundHelper.RoundUp with 1 before summing. Example without partial rounding: factor 200
        /// gives 29.0075…, rounded to 29, and times 0.5 gives 14.5.
        /// </summary>
        private static double CalcVaporPressurePsi(ICollection<Component1> components, Astm2598Settings settings)
        {
            if (settings.IgnoreComponents)
            {           
                return components.Where(c => !Double.IsNaN(c.VaporPressureFactor)).Sum(c => settings.RoundPartialPressure
                    ? RoundHelper.RoundUp(RoundPsiVaporPressure(c.VaporPressureFactor / 6.89475729) * c.LiquidVolumePartConcentration, 1)
                    : RoundPsiVaporPressure(c.VaporPressureFactor / 6.89475729) * c.LiquidVolumePartConcentration);
            }
            return components.Sum(c => settings.RoundPartialPressure
                    ? RoundHelper.RoundUp(RoundPsiVaporPressure(c.VaporPressureFactor / 6.89475729) * c.LiquidVolumePartConcentration, 1)
                    : RoundPsiVaporPressure(c.VaporPressureFactor / 6.89475729) * c.LiquidVolumePartConcentration);
        }

        /// <summary>
        /// Same weighting on the raw factor, with no division or psi-style rounding; with
        /// RoundPartialPressure each term goes through RoundHelper.RoundUp with 7. GetResult stores
        /// this as VaporPressureNotRounded.
        /// </summary>
        private static double CalcVaporPressure(ICollection<Component1> components, Astm2598Settings settings)
        {
            if (settings.IgnoreComponents)
            {
                return components.Where(c => !Double.IsNaN(c.VaporPressureFactor)).Sum(c => settings.RoundPartialPressure
                    ? RoundHelper.RoundUp(c.VaporPressureFactor * c.LiquidVolumePartConcentration, 7)
                    : c.VaporPressureFactor * c.LiquidVolumePartConcentration);
            }
            return components.Sum(c => settings.RoundPartialPressure
                ? RoundHelper.RoundUp(c.VaporPressureFactor * c.LiquidVolumePartConcentration, 7)
                : c.VaporPressureFactor * c.LiquidVolumePartConcentration);
        }

        /// <summary>
        /// Builds one row per distinct component name, holding double and formatted values in the
        /// chosen unit. It then optionally balances the columns with SumProc and appends a sum row,
        /// plus a row of unsaturated totals if ShowUnsaturated is set. A unit that is neither
        /// percent nor part of one leaves the strings empty.
        /// </summary>
        public static List<ResultPeaksLiqGasMolarMass> CreateNormalizeCompositionTable(List<Component1> components,
            Astm2598Settings settingsGost)
        {
            var result = components.Select(component => component.Name).ToList().Distinct().ToList()
                .Select(strComp =>
                    new ResultPeaksLiqGasMolarMass
                        {
                            Name = strComp,
                            LiqConcentration = "",
                            GasConcentration = "",
                            MassConcentration = "",
                            MolarConcentration = "",
                        }).ToList();
            var rt = settingsGost.Round;
            foreach (var row in result)
            {
                // Every component with the row's name is visited and the last match wins, though
                // GetComponentsForCalc already keeps one component per name.
                foreach (var component in components)
                {
                    if (row.Name != component.Name)
                    {
                        continue;
                    }
                    row.IsUnsaturated = component.IsUnsaturated;
                    if (settingsGost.ConcUnit == ConcUnit.PartOfOne)
                    {
                        row.GasConcentrationDouble  = component.GasVolumePartConcentration;
                        row.LiqConcentrationDouble  = component.LiquidVolumePartConcentration;
                        row.MassConcentrationDouble = component.MassPartConcentration;
                        row.MolarConcentrationDouble = component.MolarPartConcentration;

                        row.GasConcentration = component.GasVolumePartConcentration.ToString(rt);
                        row.LiqConcentration = component.LiquidVolumePartConcentration.ToString(rt);
                        row.MassConcentration = component.MassPartConcentration.ToString(rt);
                        row.MolarConcentration = component.MolarPartConcentration.ToString(rt);
                    }
                    if (settingsGost.ConcUnit == ConcUnit.Percent)
                    {
                        row.GasConcentrationDouble = component.GasVolumePercentsConcentration;
                        row.LiqConcentrationDouble = component.LiquidVolumePercentsConcentration;
                        row.MassConcentrationDouble = component.MassPercentsConcentration;
                        row.MolarConcentrationDouble = component.MolarPercentsConcentration;

                        row.GasConcentration = component.GasVolumePercentsConcentration.ToString(rt);
                        row.LiqConcentration = component.LiquidVolumePercentsConcentration.ToString(rt);
                        row.MassConcentration = component.MassPercentsConcentration.ToString(rt);
                        row.MolarConcentration = component.MolarPercentsConcentration.ToString(rt);
                    }
                }
            }
            
            // Runs before the sum row is added, so the sums below include any correction.
            if (settingsGost.MaxConcCorrection)
            {
                SumProc(result, settingsGost);
            }
            // The double fields match the shown strings only after SumProc rewrote them; without
            // it they are the unrounded fractions, so the sum row can differ slightly from the
            // column of shown values.
            var sumLiqD = result.Sum(l => l.LiqConcentrationDouble);
            var sumGasD = result.Sum(g => g.GasConcentrationDouble);
            var sumMolarD = result.Sum(mol => mol.MolarConcentrationDouble);
            var sumMassD = result.Sum(mass => mass.MassConcentrationDouble);

            var round = settingsGost.Round;
            //Add sum
            result.Add(new ResultPeaksLiqGasMolarMass
            {
               Name = Resources.CommonSum, 
               LiqConcentrationDouble = sumLiqD,
               LiqConcentration = sumLiqD.ToString(round),
               GasConcentrationDouble = sumGasD,
               GasConcentration = sumGasD.ToString(round),
               MolarConcentrationDouble = sumMolarD,
               MolarConcentration = sumMolarD.ToString(round),
               MassConcentrationDouble = sumMassD,
               MassConcentration = sumMassD.ToString(round),
            });
            // Computed after the sum row was added, over rows flagged unsaturated; the indices
            // below follow the returned order liquid, gas, molar, mass.
            var sum = SumUnsaturatedComponentsConcentrations(result);
            var sumLiq = sum[0];
            var sumGas = sum[1];
            var sumMolar = sum[2];
            var sumMass = sum[3];

            if (settingsGost.ShowUnsaturated)
            {
                //Add Unsaturated
                result.Add(new ResultPeaksLiqGasMolarMass
                {
                    Name = Resources.Astm2598Unsaturated,
                    LiqConcentrationDouble = sumLiq,
                    LiqConcentration = sumLiq.ToString(round),
                    GasConcentrationDouble = sumGas,
                    GasConcentration = sumGas.ToString(round),
                    MolarConcentrationDouble = sumMolar,
                    MolarConcentration = sumMolar.ToString(round),
                    MassConcentrationDouble = sumMass,
                    MassConcentration = sumMass.ToString(round),
                });
            }
            return result;
        }
        
        /// <summary>
        /// Returns totals in the fixed order liquid, gas, molar, mass; callers read them by index,
        /// so that order must hold even though mass is computed before molar.
        /// </summary>
        private static List<double> SumUnsaturatedComponentsConcentrations(List<ResultPeaksLiqGasMolarMass> components)
        {
            var sumLiq = components.Where(pc => pc.IsUnsaturated).Sum(pc => pc.LiqConcentrationDouble);
            var sumGas = components.Where(pc => pc.IsUnsaturated).Sum(pc => pc.GasConcentrationDouble);
            var sumMass = components.Where(pc => pc.IsUnsaturated).Sum(pc => pc.MassConcentrationDouble);
            var sumMolar = components.Where(pc => pc.IsUnsaturated).Sum(pc => pc.MolarConcentrationDouble);

            return new List<double>()
                {
                    sumLiq, sumGas, sumMolar, sumMass
                };
        }
        
        /// <summary>
        /// Collects distinct names of components whose vapour pressure, density or octane factor is
        /// NaN, and stores one message per property in the static MessagesErrors. ignoreComponents
        /// picks the wording: Ignore texts when the sums skip those components, NoCalc texts when
        /// the sums would become NaN. A property with nothing missing keeps the empty message set
        /// at the start of the run.
        /// </summary>
        private static void GetErrors(List<Component1> components, bool ignoreComponents)
        {
            var compPressureWithoutFactors = components.Where(c => double.IsNaN(c.VaporPressureFactor)).Select(c => c.Name).ToList().Distinct().ToList();
            var compDensityWithoutFactors = components.Where(c => double.IsNaN(c.RelativeDensity)).Select(c => c.Name).ToList().Distinct().ToList();
            var compOctNumberWithoutFactors = components.Where(c => double.IsNaN(c.OctaneNumber)).Select(c => c.Name).ToList().Distinct().ToList();

            if (ignoreComponents)
            {
                if (compDensityWithoutFactors.Count > 0)
                {
                    MessagesErrors.DensityError = string.Format(Resources.Astm2598ErrorDenIgnore, string.Join(", ", compDensityWithoutFactors));
                }
                if (compPressureWithoutFactors.Count > 0)
                {
                    MessagesErrors.PressureError = string.Format(Resources.Astm2598ErrorPressIgnore, string.Join(", ", compPressureWithoutFactors));
                }
                if (compOctNumberWithoutFactors.Count > 0)
                {
                    MessagesErrors.OctaneNumberError = string.Format(Resources.Astm2598ErrorOctNumIgnore, string.Join(", ", compOctNumberWithoutFactors));
                }
            }
            else
            {
                if (compDensityWithoutFactors.Count > 0)
                {
                    MessagesErrors.DensityError = string.Format(Resources.Astm2598ErrorDenNoCalc, string.Join(", ", compDensityWithoutFactors));
                }
                if (compPressureWithoutFactors.Count > 0)
                {
                    MessagesErrors.PressureError = string.Format(Resources.Astm2598ErrorPressNoCalc, string.Join(", ", compPressureWithoutFactors));
                }
                if (compOctNumberWithoutFactors.Count > 0)
                {
                    MessagesErrors.OctaneNumberError = string.Format(Resources.Astm2598ErrorOctNumNoCalc, string.Join(", ", compOctNumberWithoutFactors));
                }
            }
        }

        /// <summary>
        /// Maps each peak to a component with all concentration fields zeroed, reading its
        /// reference factors from Extras with NaN as the fallback. DistinctBy keeps only the first
        /// peak of each name, so a repeated compound contributes one input concentration.
        /// </summary>
        private static List<Component1> GetComponentsForCalc(List<PeakWrapper> allPeaks)
        {
            var listComp = new List<Component1>();
            foreach (var comp in allPeaks)
            {
                // Conc2 is used when it is neither zero within 1e-15 nor NaN; otherwise Conc is
                // used. For example, Conc2 0 and Conc 12.5 give 12.5.
                var inputConcentration = !comp.Conc2.Value.IsZero(1e-15) && !double.IsNaN(comp.Conc2.Value) ? comp.Conc2.Value : comp.Conc.Value;
                listComp.Add(new Component1
                {
                    Name = comp.Name,
                    Formula = comp.Formula(Id),
                    GasVolumePartConcentration = 0,
                    GasVolumePercentsConcentration = 0,
                    InputConcentration = inputConcentration,
                    LiquidVolumePartConcentration = 0,
                    LiquidVolumePercentsConcentration = 0,
                    MassPartConcentration = 0,
                    MassPercentsConcentration = 0,
                    MolarMass = comp.Extras.GetExtraValue("Astm2598_16MolarMass", double.NaN),
                    MolarPartConcentration = 0,
                    MolarPercentsConcentration = 0,
                    RelativeDensity = Convert.ToDouble(comp.Extras.GetExtraValue("Astm2598_16Density", "NaN")),
                    VaporPressureFactor = comp.Extras.GetExtraValue("Astm2598_16VapourPressure", double.NaN),
                    OctaneNumber = comp.Extras.GetExtraValue("Astm2598_16OctaneNumberMotor", double.NaN)
                });
            }
            listComp = listComp.DistinctBy(n => n.Name).ToList();
            return listComp;
        }

        /// <summary>
        /// 25 percent gives 0.25, 0.25 part of one gives 25, equal units return the value
        /// unchanged, and any other source unit yields 0.
        /// </summary>
        private static double GetConcentration(double sourceConcentration, ConcUnit sourceUnits, ConcUnit targetUnits)
        {
            if (sourceUnits == targetUnits)
            {
                return sourceConcentration;
            }
            switch (sourceUnits)
            {
                case ConcUnit.Percent:
                    return sourceConcentration / 100;
                case ConcUnit.PartOfOne:
                    return sourceConcentration * 100;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Factor proportional to molar mass over relative density. The ratio helpers below apply
        /// it to every term of both numerator and sum, so the constant cancels and only mw/drLq
        /// matters. A NaN or zero density or molar mass makes the shared sum NaN or infinite.
        /// </summary>
        private static double CalcL(Component1 component)
        {
            var mw = component.MolarMass;
            var drLq = component.RelativeDensity;
            return 0.0000422520384894976 * (mw / drLq);
        }

        /// <summary>
        /// Input weighted by L, divided by the same weighted sum over all components, so the
        /// results total 1 and the input unit cancels. Example: inputs 50 and 50 with L
        /// proportional to 2 and 3 give 100/250 = 0.4 and 0.6.
        /// </summary>
        private static double FromMolarAndGasVolumeToLiquidVolume(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration * CalcL(component)) / components.Sum(c => c.InputConcentration * CalcL(c));
        }

        /// <summary>
        /// Inverse weighting: input divided by L, normalized by the matching sum over all
        /// components.
        /// </summary>
        private static double FromLiquidVolumeToGasVolume(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration / CalcL(component)) / components.Sum(c => c.InputConcentration / CalcL(c));
        }

        /// <summary>
        /// Input divided by relative density and normalized; PrepareConcentrations uses it for the
        /// liquid volume fraction when the input is by mass.
        /// </summary>
        private static double FromMassToGasVolume(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration / component.RelativeDensity) /
                   components.Sum(c => c.InputConcentration / c.RelativeDensity);
        }

        /// <summary>
        /// Input times relative density, normalized so the results total 1.
        /// </summary>
        private static double FromLiquidVolumeToMass(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration * component.RelativeDensity) /
                   components.Sum(c => c.InputConcentration * c.RelativeDensity);
        }

        /// <summary>
        /// Example: inputs 60 and 40 with molar masses 16 and 30 give 960 and 1200, so the
        /// fractions are 960/2160 ≈ 0.444 and ≈ 0.556.
        /// </summary>
        private static double FromMolarOrGasVolumeToMass(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration * component.MolarMass) /
                   components.Sum(c => c.InputConcentration * c.MolarMass);
        }

        /// <summary>
        /// Input divided by molar mass and normalized; for mass input it supplies both the molar
        /// and the gas volume fraction.
        /// </summary>
        private static double FromMassToMolarOrGasVolume(IEnumerable<Component1> components, Component1 component)
        {
            return (component.InputConcentration / component.MolarMass) /
                   components.Sum(c => c.InputConcentration / c.MolarMass);
        }

        /// <summary>
        /// Fills all eight concentration fields of every component from InputConcentration
        /// according to ConcType. The field matching the input type is the input converted to part
        /// of one; the rest come from the ratio helpers, which total 1 whatever the input unit.
        /// Each helper call sums over the whole list, so work grows with the square of the
        /// component count.
        /// </summary>
        private static void PrepareConcentrations(IList<Component1> components, Astm2598Settings settings)
        {
            foreach (var component in components)
            {
                double molarVolume, massPart, liquidVolume, gasVolume;
                switch (settings.ConcType)
                {
                    case Astm2598ConcentrationType.Molar:
                        molarVolume = GetConcentration(component.InputConcentration, settings.ConcUnit, ConcUnit.PartOfOne);
                        massPart = FromMolarOrGasVolumeToMass(components, component);
                        liquidVolume = FromMolarAndGasVolumeToLiquidVolume(components, component);
                        gasVolume = molarVolume;
                        break;
                    case Astm2598ConcentrationType.Mass:
                        massPart = GetConcentration(component.InputConcentration, settings.ConcUnit, ConcUnit.PartOfOne);
                        molarVolume = FromMassToMolarOrGasVolume(components, component);
                        liquidVolume = FromMassToGasVolume(components, component);
                        gasVolume = FromMassToMolarOrGasVolume(components, component);
                        break;
                    case Astm2598ConcentrationType.VolumeInGasPhase:
                        gasVolume = GetConcentration(component.InputConcentration, settings.ConcUnit, ConcUnit.PartOfOne);
                        liquidVolume = FromMolarAndGasVolumeToLiquidVolume(components, component);
                        massPart = FromMolarOrGasVolumeToMass(components, component);
                        molarVolume = gasVolume;
                        break;
                    case Astm2598ConcentrationType.VolumeInLiquidPhase:
                        liquidVolume = GetConcentration(component.InputConcentration, settings.ConcUnit, ConcUnit.PartOfOne);
                        massPart = FromLiquidVolumeToMass(components, component);
                        gasVolume = FromLiquidVolumeToGasVolume(components, component);
                        molarVolume = gasVolume;
                        break;
                    default:
                        // An unlisted ConcType stops the whole run with
                        // ArgumentOutOfRangeException.
                        throw new ArgumentOutOfRangeException();
                }

                component.MassPartConcentration = massPart;
                // Each percent field is its part value times 100, taken before the divisions
                // below.
                component.MassPercentsConcentration = GetConcentration(massPart, ConcUnit.PartOfOne, ConcUnit.Percent);
                component.MolarPartConcentration = molarVolume;
                component.MolarPercentsConcentration = GetConcentration(molarVolume, ConcUnit.PartOfOne, ConcUnit.Percent);
                component.LiquidVolumePartConcentration = liquidVolume;
                component.LiquidVolumePercentsConcentration = GetConcentration(liquidVolume, ConcUnit.PartOfOne, ConcUnit.Percent);
                component.GasVolumePartConcentration = gasVolume;
                component.GasVolumePercentsConcentration = GetConcentration(gasVolume, ConcUnit.PartOfOne, ConcUnit.Percent);
            }

            // Only part-of-one input continues past this point.
            if (settings.ConcUnit != ConcUnit.PartOfOne)
            {
                return;
            }

            // Each block divides by 100 the part fields that the switch copied straight from the
            // input for that type; fields from the ratio helpers and all percent fields stay as
            // set in the loop.
            if (settings.ConcType == Astm2598ConcentrationType.Mass)
            {
                foreach (var comp in components)
                {
                    comp.MassPartConcentration /= 100;
                }
            }
            if (settings.ConcType == Astm2598ConcentrationType.Molar)
            {
                foreach (var comp in components)
                {
                    comp.MolarPartConcentration /= 100;
                    comp.GasVolumePartConcentration /= 100;
                }
            }
            if (settings.ConcType == Astm2598ConcentrationType.VolumeInGasPhase)
            {
                foreach (var comp in components)
                {
                    comp.GasVolumePartConcentration /= 100;
                    comp.MolarPartConcentration /= 100;
                }
            }
            if (settings.ConcType == Astm2598ConcentrationType.VolumeInLiquidPhase)
            {
                foreach (var comp in components)
                {
                    comp.LiquidVolumePartConcentration /= 100;
                }
            }
        }
    }
}
