/*
 * Produces one report section for a hydrocarbon mixture: component molar and mass shares,
 * saturated vapour pressure at chosen temperatures, and absolute density at chosen temperatures,
 * each with an uncertainty. GetReportSection drives every step. It loads peaks, merges them by
 * name into PeakComponent objects matched to reference components, and converts their
 * concentrations. It then pulls per-temperature fugacity and density tables from those components,
 * interpolates them linearly to temperatures the tables lack, and renders the share, density and
 * pressure tables. The helpers pass results by changing the same PeakComponent list, so
 * concentrations must be settled before pressure and density read them, and static fields reset at
 * the start of GetReportSection carry per-report state between helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Every member is static; a report is built by calling GetReportSection, and the public
    /// helpers below hold the numeric steps it relies on.
    /// </summary>
    public class Gost28656_2019
    {
        /// <summary>
        /// Setting keys: DefaultSettings creates parameters under these names and GetReportSection
        /// reads them back by the same strings, so each name must stay identical in both places.
        /// </summary>
        private const string InputUnitsMol = "Gost34858InputData";
        private const string Gost28656DensityTemperature = "Gost28656DensityTemperature";
        private const string Gost28656PressureTemperature = "Gost28656PressureTemperature";
        private const string ConcunitPartOfOne = "ConcUnit_PartOfOne";
        private const string UnsaturatedComposition = "CommonUnsaturatedComposition";
        private const string Normalization = "CommonNormalization";
        private const string ConcType28656Const = "Gost28656ConcType";
        /// <summary>
        /// Identifies this calculation: it selects the reference component list, is passed to the
        /// reference and synonym lookups, and prefixes the per-peak extra value that IsUnsaturated
        /// reads.
        /// </summary>
        public const string Id = "Gost28656_2019";
        public const int Version = 1;
        /// <summary>
        /// Names of components whose fugacity is still NaN after CalcPressure tries to fill the gap
        /// by interpolating between neighbouring temperatures; they end up in one pressure note.
        /// </summary>
        private static List<string> noFugComps = new List<string>();
        /// <summary>
        /// Filled by CalcP0 in step with noFugPress: the same index holds a component name here and
        /// the pressure text of its NaN fugacity row there, so both lists must grow and be cleared
        /// together.
        /// </summary>
        private static List<string> noFugPressComps = new List<string>();
        private static List<string> noFugPress = new List<string>();
        /// <summary>
        /// Peaks of the report being built; GetReportSection assigns and filters it and
        /// PreparePeaks reads it, so PreparePeaks only works after GetReportSection has set it.
        /// </summary>
        private static List<PeakWrapper> _allPeaks;
        private static string _calcName;

        /// <summary>
        /// Default parameter set for a new calculation. The values here (rounding F4, density
        /// temperatures -20 and 15, pressure temperatures -35, -30, -20 and 45, mass concentration
        /// type, percent unit, unsaturated output and normalization on) repeat the fallback
        /// arguments GetReportSection passes when reading settings, so change both together.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 6,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // Locked to the embedded reference; GetReportSection reads this parameter
                        // into RefFile.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.Reference,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = InputUnitsMol,
                        Value = Resources.MenuChromatograms,
                        Values = new List<string>
                        {
                            Resources.MenuChromatograms, Resources.En27941DinEn, Resources.En27941,
                            Resources.Iso6974_2000, Resources.Gost10679_2019, Resources.Gost31369_2008,
                            Resources.Gost31369_2021, Resources.Gost31371_7_2020, Resources.En27941Gost,
                            Resources.Gost33012_2014b, Resources.Gost54484_2011, Resources.Gost57975_1_2017,
                            Resources.En27941Dstu, Resources.Mi131_2014_18560, Resources.Mvi263_12,
                            Resources.RRaldeza59_2010,
                            Resources.MI_313939_31_665_2023
                        },
                        Action = ActionId.Select,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = ConcType28656Const,
                        Value = Gost28656ConcType.Mass
                    },
                    new Parameter
                    {
                        Name = "CommonConcUnit",
                        Value = ConcUnit.Percent
                    },
                    new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F4",
                        Action = ActionId.Round,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = Gost28656DensityTemperature,
                        Value = "-20;15"
                    },
                    new Parameter
                    {
                        Name = Gost28656PressureTemperature,
                        Value = "-35;-30;-20;45"
                    },
                    new Parameter
                    {
                        Name = UnsaturatedComposition,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = Normalization,
                        Value = true
                    },
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = false
                    }
                }
            };
        }

        /// <summary>
        /// Builds the whole section. It returns early with an empty section and a message when no
        /// chromatogram is selected or no peaks are found; otherwise it adds, in this order, the
        /// reference check, the settings summary, the share table, the density table and the
        /// pressure table, then the section-level messages and collected errors.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Kept for the settings lookups and section name below.
            _calcName = calcName;
            var result = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // These lists and the shared pressure and density message lists outlive a single call,
            // so they are emptied first; otherwise notes from an earlier report would be printed
            // again.
            noFugComps.Clear();
            noFugPressComps.Clear();
            noFugPress.Clear();
            MessagesErrors.PressureErrors = new List<string>();
            MessagesErrors.DensityErrors = new List<string>();

            // Chromatogram number zero is treated as nothing selected.
            if (data.Package.Chromatogram.Number == 0)
            {
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // The chosen input source; when it is not the chromatogram entry and the helper flags
            // it as external, the concentrations supplied with those peaks later replace the
            // computed shares.
            string inputUnit = CombineBase.GetValue(settings.Calculations, _calcName, InputUnitsMol, "");
            _allPeaks = CombineHelper.GetInputData(data, inputUnit, out var isExternalUnit);
            // When the chosen source gives no peaks, the prepared chromatogram peaks are used
            // instead.
            if (_allPeaks == null || _allPeaks.Count < 1)
            {
                _allPeaks = DataPreparation.GetAllPeaks(data, settings);
            }
            if (_allPeaks.Count == 0)
            {
                return result.ReturnEmptySection(Resources.Gost28656NoCalcPeaks);
            }

            // Only peaks with a positive concentration remain; the emptiness check above runs
            // before this filter, so the list may be empty from here on.
            _allPeaks = _allPeaks.Where(c => c.Conc != null && c.Conc.Value > 0.0).ToList();

            var properties = new[] { "MolarMass", "Extras" };
            // Loads molar masses and the extra values read by IsUnsaturated into these peaks;
            // PreparePeaks reads both, so this must come first.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, properties, _allPeaks, true);

            // The reference check subsection is the first one in the report.
            result.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, _allPeaks));

            // The last argument of each read matches the default declared in DefaultSettings;
            // NoCalcDensity starts false and DensityFromHandBook sets it when any component lacks
            // density data.
            var settingsGost = new Gost28656Settings
            {
                Round = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F4"),
                ConcType = CombineBase.GetValue(settings.Calculations, _calcName, ConcType28656Const, Gost28656ConcType.Mass),
                ConcUnit = CombineBase.GetValue(settings.Calculations, _calcName, "CommonConcUnit", ConcUnit.Percent),
                DensityTemperature = CombineBase.GetValue(settings.Calculations, _calcName, Gost28656DensityTemperature, "-20;15"),
                PressureTemperature = CombineBase.GetValue(settings.Calculations, _calcName, Gost28656PressureTemperature, "-35;-30;-20;45"),
                ShowHydrocarbons = CombineBase.GetValue(settings.Calculations, _calcName, UnsaturatedComposition, true),
                Normalization = CombineBase.GetValue(settings.Calculations, _calcName, Normalization, true),
                RefFile = CombineBase.GetValue(settings.Calculations, _calcName, "CommonReference", Resources.CommonEmbedded),
                NoCalcDensity = false
            };

            // Commas are turned into dots before the temperature lists are split on semicolons and
            // parsed with double.Parse, so "-20;15,5" becomes "-20;15.5".
            settingsGost.DensityTemperature = settingsGost.DensityTemperature.Replace(",", ".");
            settingsGost.PressureTemperature = settingsGost.PressureTemperature.Replace(",", ".");

            // Test or no-rounding runs use the round-trip format; every later rounding step checks
            // for "R" and then keeps full precision instead of calling Math.Round or a fixed
            // format.
            if (settings.IsTestMode || settings.IsNotRound)
            {
                settingsGost.Round = "R"; //удаление округлений
            }

            // Reference components stored under this calculation's Id; CreatePeaks1 matches peaks
            // against its Value list.
            var resultReference = data.References.FirstOrDefault(r => r.Key == Id);

            // Normalization is applied only to chromatogram input; external sources keep their
            // concentrations as given.
            if (inputUnit == Resources.MenuChromatograms && settingsGost.Normalization)
            {
                _allPeaks = CombineHelper.GetAllNormalizedPeaks(_allPeaks);
            }

            //ПОДГОТОВКА ПИКОВ
            //получение данных по пикам
            var peaksComponents = CreatePeaks2(resultReference, data);

            //УСТАНОВКА КОМПОНЕНТОВ
            //первичная координация данных полученных из хроматограмм с компонентами
            //уже своими у данного расчета

            var messagesCalcPeaks = new List<string>();
            var messagesCalcPeaks2 = new List<string>();

            // Sorts problems into two lists: peaks with no matched reference component, and
            // matched components whose molar mass is zero, null-like or NaN. The concentration
            // conversions skip any component without MolarMass > 0, so these names are warned
            // about under the share table.
            foreach (var peakComp in peaksComponents)
            {
                if (peakComp.Component == null)
                {
                    messagesCalcPeaks.Add(peakComp.Name);
                }
                else
                {
                    if (peakComp.MolarMass == 0 || Common.IsNull(peakComp.MolarMass) || double.IsNaN(peakComp.MolarMass))
                    {
                        messagesCalcPeaks2.Add(peakComp.Name);
                    }
                }
            }

            messagesCalcPeaks = messagesCalcPeaks.Distinct().ToList();
            messagesCalcPeaks2 = messagesCalcPeaks2.Distinct().ToList();

            //МОЛЯРНАЯ МАССА / МАССОВАЯ КОНЦЕНТРАЦИЯ

            bool proportions;
            bool isMolarFraction;
            List<double> endTotalSumMcFin;

            // Sets MolarConcentration and MassConcentration on every component and returns the
            // totals list in the layout [0] molar sum, [1] unsaturated mass sum, [2] unsaturated
            // molar sum, [3] mass sum; GetMassMolarTable reads it by these indices.
            MassMolarCalculating(peaksComponents, settingsGost, out proportions, out isMolarFraction, out endTotalSumMcFin);

            //ДАВЛЕНИЕ
            //взятие данных из справочника и их формирование

            List<FormulaFugacity> fugPlus45FormulaFugacity;
            List<FormulaFugacity> fugMinus20FormulaFugacity;
            List<FormulaFugacity> fugMinus30FormulaFugacity;
            List<FormulaFugacity> fugMinus35FormulaFugacity;
            List<FormulaFugacity> fugEmptyFormulaFugacity;
            List<HydrocarbonDensity> hydrocarbonDensities;
            List<string> noFugNotes2;
            List<string> noDensityComponentsTemp;
            string notCriticErrorTempPresNoFugacity;

            // Splits each component's reference rows into fugacity lists for 45, -20, -30 and -35,
            // builds a zero-fugacity template for extra temperatures, creates the empty density
            // lists that DensityFromHandBook fills later, and returns notes on components lacking
            // fugacity data.
            FugacityFromHandBook(peaksComponents, out fugPlus45FormulaFugacity, out fugMinus20FormulaFugacity, out fugMinus30FormulaFugacity, out fugMinus35FormulaFugacity, out fugEmptyFormulaFugacity, out hydrocarbonDensities, out noFugNotes2, out notCriticErrorTempPresNoFugacity, out noDensityComponentsTemp);

            // All missing-fugacity notes become one multi-line pressure message.
            if (noFugNotes2.Count > 0)
            {
                var errFug = string.Join("\n", noFugNotes2.ToArray());
                MessagesErrors.PressureErrors.Add(errFug);
            }

            // External input: shares are replaced by the molar and mass values supplied with the
            // input peaks, the unit is forced to percent, and the totals are rebuilt in the same
            // four-slot layout, so the table shows the source's numbers rather than converted
            // ones.
            if (inputUnit != Resources.MenuChromatograms && isExternalUnit)
            {
                settingsGost.ConcUnit = ConcUnit.Percent;

                double finalSumMc = 0;
                double finalSumMf = 0;
                double finalSumMolar = 0;
                double finalSumMass = 0;
                endTotalSumMcFin.Clear();
                foreach (PeakComponent pC in peaksComponents)
                {
                    // Components are matched back to input peaks by name; component names were
                    // taken from _allPeaks by PreparePeaks, so a peak of that name exists.
                    PeakWrapper peak = _allPeaks.FirstOrDefault(n => n.Name == pC.Name);
                    if (pC.Name == peak.Name)
                    {
                        pC.MolarConcentration = peak.ConcMolar2.Value;
                        pC.MassConcentration = peak.ConcMass2.Value;
                    }
                }

                int roundNumToInt;
                // Decimal count for the unsaturated sums is the digits of the rounding format:
                // "F4" gives 4. "R" has no digits and leaves 0, but then rounding is skipped
                // below.
                var roundStr = String.Join("", settingsGost.Round.Where(c => Char.IsDigit(c)));
                Int32.TryParse(roundStr, out roundNumToInt);
                // Unsaturated components add to their own molar and mass sums as well as to the
                // overall sums.
                foreach (var pc in peaksComponents)
                {
                    if (pc.IsUnsaturated)
                    {
                        finalSumMass += pc.MassConcentration;
                        finalSumMolar += pc.MolarConcentration;
                    }
                    finalSumMf += pc.MolarConcentration;
                    finalSumMc += pc.MassConcentration;
                }

                // Only the unsaturated sums are rounded here; the table formats every sum with
                // four decimals.
                if (settingsGost.Round != "R")
                {
                    finalSumMass = Math.Round(finalSumMass, roundNumToInt);
                    finalSumMolar = Math.Round(finalSumMolar, roundNumToInt);
                }

                // Same slot order as NewCalcMolarFraction and NewCalcMassConcentration produce:
                // molar sum, unsaturated mass, unsaturated molar, mass sum.
                endTotalSumMcFin.Add(finalSumMf);
                endTotalSumMcFin.Add(finalSumMass);
                endTotalSumMcFin.Add(finalSumMolar);
                endTotalSumMcFin.Add(finalSumMc);
            }

            // Output strings are formatted before CreateNormCompTable copies the values, so the
            // recalculations further down do not change the share table.
            RoundForOutput(peaksComponents, settingsGost.Round);

            var resMassMolarAll = CreateNormCompTable(peaksComponents);

            // For part-of-one output all shares are recomputed as fractions, which feeds the
            // pressure and density steps. The New methods append four more totals to the list they
            // receive and return it, while the table reads only the first four entries.
            if (settingsGost.ConcUnit == ConcUnit.PartOfOne)
            {
                proportions = true;
                CalcMassConcentration(proportions, 0.0, peaksComponents);
                CalcMolarFraction(proportions, 0.0, peaksComponents);
                endTotalSumMcFin = settingsGost.ConcType == Gost28656ConcType.Molar
                    ? NewCalcMolarFraction(proportions, 0.0, 0.0, peaksComponents, endTotalSumMcFin, settingsGost.Round)
                    : NewCalcMassConcentration(proportions, 0.0, 0.0, peaksComponents, endTotalSumMcFin, settingsGost.Round);
            }

            //ФУГИТИВНОСТЬ
            //выбор формулы фугитивности и подсчет фугитивности, исходя из температуры

            FugacityProcessingAndInterpolation(settingsGost, fugPlus45FormulaFugacity, fugMinus20FormulaFugacity, fugMinus30FormulaFugacity, fugMinus35FormulaFugacity, fugEmptyFormulaFugacity, out var collFf, out var inputTemperatureCol, out var inappropriateNonGostTemperature, out var notCriticErrorTempPres);

            //НАСЫЩЕННОЕ ДАВЛЕНИЕ ПАРОВ
            //подсчет насыщеннного давления паров

            CalcPressure(settingsGost, peaksComponents, collFf, inputTemperatureCol, inappropriateNonGostTemperature, out var finalPresRound, out var vapourPressureMessages, notCriticErrorTempPresNoFugacity, notCriticErrorTempPres);

            // Vapour pressure notes join the shared pressure message list that GetPressureTable
            // prints.
            foreach (var messageVapourPressureScalar in vapourPressureMessages)
            {
                MessagesErrors.PressureErrors.Add(messageVapourPressureScalar);
            }

            //ПЛОТНОСТЬ АБСОЛЮТНАЯ
            // сопоставление плотности
            // интерполяция исходных данных

            DensityFromHandBook(peaksComponents, hydrocarbonDensities, noDensityComponentsTemp, settingsGost);
            // For molar input, mass shares are recomputed as fractions and isMolarFraction is
            // cleared before density, so CalcDensityNew divides 1 rather than 100 by the sum of
            // mass share over density.
            if (settingsGost.ConcType == Gost28656ConcType.Molar)
            {
                proportions = true;
                isMolarFraction = false;
                CalcMassConcentration(proportions, 0.0, peaksComponents);
                CalcMolarFraction(proportions, 0.0, peaksComponents);
                endTotalSumMcFin = NewCalcMolarFraction(proportions, 0.0, 0.0, peaksComponents, endTotalSumMcFin, settingsGost.Round);
            }

            // Density at the configured temperatures, interpolating component densities to
            // temperatures that lie between the reference's tabulated ones.
            DensityProcessinAndInterpolation(settingsGost, peaksComponents, hydrocarbonDensities, isMolarFraction, proportions, noDensityComponentsTemp,
                out var tempForCalculate, out var notCriticErrorTempDen, out var densityMessages, out var finalDensRound);

            // ВЫВОД РЕЗУЛЬТАТОВ ТАБЛИЦАХ И ИХ ЗАПИСЬ

            result.SubSections.Add(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, null));

            // External sources are always shown with percent headings.
            if (isExternalUnit)
            {
                settingsGost.ConcUnit = ConcUnit.Percent;
            }

            // GetMassMolarTable always returns a new subsection, so the molar-mass warning below
            // can be attached to it.
            var massMolarTable = GetMassMolarTable(resMassMolarAll, settingsGost, endTotalSumMcFin);
            if (massMolarTable != null) result.SubSections.Add(massMolarTable);
            if (messagesCalcPeaks2.Count > 0)
            {
                var warnMessage = string.Format(Resources.Gost28656NoMolarMass, string.Join(", ", messagesCalcPeaks2));
                massMolarTable.Messages.AddCell(warnMessage, "R");
            }

            // Configured temperatures fix the row order of the density and pressure tables;
            // computed values are matched to them by their text form.
            var pressureTemperature = settingsGost.PressureTemperature.Split(';').Select(double.Parse).ToList();
            var densityTemperature = settingsGost.DensityTemperature.Split(';').Select(double.Parse).ToList();

            // ТАБЛИЦА С ДАННЫМИ ПО ПЛОТНОСТИ

            if (finalDensRound.Count > 0)
            {
                // Rows exist only for configured temperatures that have a computed result; the
                // others are left out.
                var densityTable = GetDensityTable(finalDensRound, densityMessages, densityTemperature);
                if (densityTable != null) result.SubSections.Add(densityTable);
            }

            // ТАБЛИЦА С ДАННЫМИ ПО ДАВЛЕНИЮ

            if (finalPresRound.Count > 0)
            {
                // CalcPressure can add the same missing-fugacity message once for each
                // temperature, so duplicates are removed before the table prints them.
                MessagesErrors.PressureErrors = MessagesErrors.PressureErrors.Distinct().ToList();

                var pressureTable = GetPressureTable(finalPresRound, pressureTemperature);
                if (pressureTable != null) result.SubSections.Add(pressureTable);
            }

            // Section messages are started afresh and carry the names of peaks that matched no
            // reference component.
            result.Messages = new Cells();
            if (messagesCalcPeaks.Count > 0)
            {
                var warnMess = Resources.Gost28656ComponentRefMiss + " " + String.Join(", ", messagesCalcPeaks.Select(x => x.ToString()).ToArray()) + ".";
                result.Messages.AddCell(warnMess, "R");
            }

            // The calculation's collected errors are added to the section as the last step.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result, true);
            return result;
        }

        /// <summary>
        /// Share table: one row per component with molar and mass shares formatted by the rounding
        /// setting, then a sum row and, when unsaturated output is on, an unsaturated row.
        /// totalSumConc must hold at least four values in the layout [0] molar sum, [1] unsaturated
        /// mass, [2] unsaturated molar, [3] mass sum.
        /// </summary>
        private static ReportSubSection GetMassMolarTable(IEnumerable<ResultPeaksMassMolar> resMassMolar, Gost28656Settings settings, IList<double> totalSumConc)
        {
            var massMolarTable = new ReportSubSection { Id = "IndComp", Name = Resources.Gost28656ComponentShares, Style = TableStyle.StripHorizontal, Table = new ReportTable() };
            string strMolar = CombineHelper.GetConcHeader(ConcType.Molar, ConcUnit.Percent);
            string strMass = CombineHelper.GetConcHeader(ConcType.Mass, ConcUnit.Percent);
            // For part-of-one output the percent sign in both headings is replaced by the
            // lower-cased unit text; a missing resource gives an empty replacement.
            if (settings.ConcUnit == ConcUnit.PartOfOne)
            {
                string concUnitPartOfOne = Resources.ResourceManager.GetString(ConcunitPartOfOne) ?? "";
                strMolar = strMolar.Replace("%", concUnitPartOfOne.ToLower());
                strMass = strMass.Replace("%", concUnitPartOfOne.ToLower());
            }
            // формирование столбцов таблицы
            massMolarTable.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);

            massMolarTable.AddKeyAndSimpleHeader("Molar", strMolar);
            massMolarTable.AddKeyAndSimpleHeader("Mass", strMass);

            // для пошагового добавления строк в таблицу
            foreach (var i in resMassMolar)
            {
                // Rows use the numeric copies, not the preformatted strings, so they follow
                // settings.Round directly.
                var partMolar = i.MolarConcentrationDouble.ToString(settings.Round);
                var partMass = i.MassConcentrationDouble.ToString(settings.Round);
                var tempRow = new Cells
                {
                    new Cell(i.Name, "R"),
                    new Cell(partMolar, CellStyle.None, "R"),
                    new Cell(partMass, CellStyle.None, "R")
                };
                massMolarTable.Table.Add(tempRow);
            }

            // Sum cells use four decimals whatever the rounding setting is.
            var totalRow = new Cells
            {
                new Cell(Resources.CommonSum,CellStyle.TableFinalRow,"R"),
                new Cell(totalSumConc[0].ToString("F4"),CellStyle.TableFinalRow,"R"),
                new Cell(totalSumConc[3].ToString("F4"),CellStyle.TableFinalRow,"R")
            };

            massMolarTable.Table.Add(totalRow);

            if (settings.ShowHydrocarbons)
            {
                // The molar column shows slot 2 and the mass column slot 1, the reverse of the
                // slot order in the totals list.
                var sumRow = new Cells
                {
                    new Cell(Resources.CommonUnsaturated,CellStyle.TableFinalRow,"R"),
                    new Cell(totalSumConc[2].ToString("F4"),CellStyle.TableFinalRow,"R"),
                    new Cell(totalSumConc[1].ToString("F4"),CellStyle.TableFinalRow,"R"),
                };
                massMolarTable.Table.Add(sumRow);
            }

            return massMolarTable;
        }

        /// <summary>
        /// Density table with one row per configured temperature that has a result, in configured
        /// order, followed by the density notes.
        /// </summary>
        private static ReportSubSection GetDensityTable(IEnumerable<FinalDensityRound> finalDensRound, IEnumerable<string> densityMessages, List<double> dTCol)
        {
            var densityTable = new ReportSubSection
            {
                Id = "Den",
                Name = Resources.Gost28656LqGasDensity,
                Style = TableStyle.StripHorizontal,
                IsNumerableMessages = false,
                AdditionalHeaders = new List<string>(),
                Table = new ReportTable()
            };
            // A row skeleton is made for each configured temperature and matched to computed
            // results by identical text from double.ToString; temperatures with no result keep an
            // empty list and are skipped when the table is filled.
            var finalDensRoundNew = new List<FinalDensityRound>();
            foreach (var t in dTCol)
            {
                finalDensRoundNew.Add(new FinalDensityRound
                {
                    Temperature = t.ToString(),
                    Densities = new List<string>()
                });
            }

            foreach (var t in finalDensRoundNew)
            {
                foreach (var t1 in finalDensRound)
                {
                    if (t.Temperature == t1.Temperature)
                    {
                        t.Densities = t1.Densities;
                    }
                }
            }

            // формирование дополнительного ("верхнего") заголовка для столбцов с повторяющимися заголовками
            densityTable.AdditionalHeaders.Add(Resources.Gost28656Temperature);
            // Upper header spans: the temperature column, then three density entries covering the
            // value, ± and uncertainty columns.
            densityTable.AdditionalHeaders.Add(Resources.Gost28656Density);
            densityTable.AdditionalHeaders.Add(Resources.Gost28656Density);
            densityTable.AdditionalHeaders.Add(Resources.Gost28656Density);

            densityTable.AddKeyAndSimpleHeader("Temperature", Resources.Gost28656Temperature);

            densityTable.AddKeyAndSimpleHeader("DensityValue", Resources.Gost28656DensityValue);
            densityTable.AddKeyAndSimpleHeader("PlusMinus", "±");
            densityTable.AddKeyAndSimpleHeader("DensityUncertainty", Resources.Gost28656UncertaintyValue);

            // заполнение таблицы значениями
            foreach (var t in finalDensRoundNew)
            {
                // Densities holds the value and then the uncertainty, as produced by RoundDensity.
                if (t.Densities.Count > 0)
                    densityTable.Table.Add(new Cells
                    {
                        new Cell(t.Temperature, CellStyle.Normal, "R"),
                        new Cell(t.Densities[0], CellStyle.Normal, "R"),
                        new Cell("±", CellStyle.Normal, "R"),
                        new Cell(t.Densities[1], CellStyle.Normal, "R")
                    });
            }

            // добавление ошибок
            foreach (var t in densityMessages)
            {
                densityTable.Messages.AddCell(t, "R");
            }

            return densityTable;
        }

        /// <summary>
        /// Pressure table built like the density table, with absolute pressure, over-pressure, ±
        /// and uncertainty columns; its notes come from the shared pressure message list.
        /// </summary>
        private static ReportSubSection GetPressureTable(IEnumerable<FinalPressureRound> finalPresRound, List<double> pTCol)
        {
            var pressureTable = new ReportSubSection
            {
                Id = "Pres",
                Name = Resources.Gost28656VaporPressure,
                Style = TableStyle.StripHorizontal,
                AdditionalHeaders = new List<string>(),
                IsNumerableMessages = false,
                Table = new ReportTable()
            };

            // формирование дополнительного ("верхнего") заголовка для столбцов с повторяющимися заголовками
            pressureTable.AdditionalHeaders.Add(Resources.Gost28656Temperature);
            // One absolute-pressure header, then three over-pressure headers spanning value, ± and
            // uncertainty.
            pressureTable.AdditionalHeaders.Add(Resources.Gost28656VaporPressureAbsolute);
            pressureTable.AdditionalHeaders.Add(Resources.Gost28656VaporPressureOver);
            pressureTable.AdditionalHeaders.Add(Resources.Gost28656VaporPressureOver);
            pressureTable.AdditionalHeaders.Add(Resources.Gost28656VaporPressureOver);

            pressureTable.AddKeyAndSimpleHeader("Temperature", Resources.Gost28656Temperature);
            pressureTable.AddKeyAndSimpleHeader("VaporPressureAbsolute", Resources.Gost28656VaporPressureAbsolute);
            pressureTable.AddKeyAndSimpleHeader("VaporPressureOverValue", Resources.Gost28656OverPressureValue);
            pressureTable.AddKeyAndSimpleHeader("PlusMinus", "±");
            pressureTable.AddKeyAndSimpleHeader("VaporPressureOverUncertainty", Resources.Gost28656OverPressureUncertainty);

            // Row skeleton per configured temperature; results are matched by temperature text,
            // and temperatures without a result keep an empty list and produce no row.
            var pressuresRound = new List<FinalPressureRound>();
            foreach (var t in pTCol)
            {
                pressuresRound.Add(new FinalPressureRound
                {
                    Temperature = t.ToString(),
                    Pressures = new List<string>()
                });
            }

            foreach (var t in pressuresRound)
            {
                foreach (var t1 in finalPresRound)
                {
                    if (t.Temperature == t1.Temperature)
                    {
                        t.Pressures = t1.Pressures;
                    }
                }
            }

            // заполнение таблицы значениями
            foreach (var t in pressuresRound)
            {
                if (t.Pressures.Count > 0)
                {
                    // Non-negative temperatures get a leading space; the text parsed here is what
                    // double.ToString produced in the same culture.
                    if (Convert.ToDouble(t.Temperature) >= 0)
                        t.Temperature = " " + t.Temperature;

                    // Pressures holds absolute pressure, over-pressure and uncertainty strings, as
                    // produced by RoundPressure.
                    var cell = new Cells
                    {
                        new Cell(t.Temperature, CellStyle.Normal, "R"),
                        new Cell(t.Pressures[0], CellStyle.Normal, "R"),
                        new Cell(t.Pressures[1], CellStyle.Normal, "R"),
                        new Cell("±", CellStyle.Normal, "R"),
                        new Cell(t.Pressures[2], CellStyle.Normal, "R")
                    };
                    pressureTable.Table.Add(cell);
                }
            }

            // добавление замечаний / ошибок
            foreach (var t in MessagesErrors.PressureErrors)
            {
                pressureTable.Messages.AddCell(t, "R");
            }

            return pressureTable;
        }

        /// <summary>
        /// Converts the averaged input concentrations into both molar and mass shares on each
        /// component and returns the totals list. proportions is true for part-of-one output
        /// (shares sum to 1) and false for percent (shares sum to 100).
        /// </summary>
        private static void MassMolarCalculating(List<PeakComponent> peaksComponents, Gost28656Settings settingsGost,
            out bool proportions, out bool isMolarFraction, out List<double> totalSumConc)
        {
            //данный параметр используется для проверки содержания как моль. долей, так и массового содержания
            proportions = true;
            double finalSumMf = 0;
            double finalSumMolar = 0;
            double finalSumMc = 0;
            double finalSumMass = 0;

            totalSumConc = new List<double>();

            isMolarFraction = true;

            // ConcType says what the input concentrations are. For molar input, mass shares come
            // from concentration × molar mass and molar shares are then rebuilt from mass ÷ molar
            // mass; for mass input the reverse. Example, molar input A 50 (M 16) and B 50 (M 44):
            // raw masses 800 and 2200 give 26.67% and 73.33%; dividing back by M gives 1.667 each,
            // so 50% and 50%.
            switch (settingsGost.ConcType)
            {
                case Gost28656ConcType.Molar:
                    proportions = settingsGost.ConcUnit == ConcUnit.PartOfOne;
                    isMolarFraction = true;
                    CalcMassConcentration(proportions, finalSumMc, peaksComponents);
                    CalcMolarFraction(proportions, finalSumMf, peaksComponents);
                    totalSumConc = NewCalcMolarFraction(proportions, finalSumMolar, 0.0, peaksComponents, totalSumConc, settingsGost.Round);
                    break;
                case Gost28656ConcType.Mass:
                    proportions = settingsGost.ConcUnit == ConcUnit.PartOfOne;
                    isMolarFraction = false;
                    CalcMassConcentration(proportions, finalSumMc, peaksComponents);
                    CalcMolarFraction(proportions, finalSumMf, peaksComponents);
                    totalSumConc = NewCalcMassConcentration(proportions, finalSumMass, 0.0, peaksComponents, totalSumConc, settingsGost.Round);
                    break;
            }
        }

        /// <summary>
        /// Builds one PeakComponent per peak from _allPeaks, then merges them by name and matches
        /// each to a reference component.
        /// </summary>
        private static List<PeakComponent> CreatePeaks2(KeyValuePair<string, List<Component>> referenceComponents, CombineData data)
        {
            var stringPeaks2 = new List<string>();
            // PreparePeaks also fills stringPeaks2 with every peak name, repeats included, which
            // CreatePeaks1 deduplicates.
            var peaksComponents1 = PreparePeaks(ref stringPeaks2);

            var peaksComponents = CreatePeaks1(peaksComponents1, stringPeaks2, referenceComponents, data);
            return peaksComponents;
        }

        private static List<PeakComponent> CreatePeaks1(List<PeakComponent> peaksComponents1, List<string> stringPeaks2,
            KeyValuePair<string, List<Component>> referenceComponents, CombineData data)
        {
            // One component per distinct peak name, with all concentrations starting at zero.
            var peaksComponents = stringPeaks2.Distinct().Select(strPks => new PeakComponent
            {
                Name = strPks,
                AverageConcentration = 0.0,
                MolarConcentration = 0.0,
                MassConcentration = 0.0,
                OutputMolarConcentration = "",
                OutputMassConcentration = ""
            }).ToList();

            foreach (var pC in peaksComponents)
            {
                if (pC == null) continue;
                // Sums concentration and count over every peak of the same name; group, molar mass
                // and the unsaturated flag come from the last such peak.
                foreach (var pks in peaksComponents1.Where(all => pC.Name == all.Name))
                {
                    pC.AverageConcentration += pks.AverageConcentration;
                    pC.PeakQuantity += pks.PeakQuantity;
                    pC.Group = pks.Group;
                    pC.MolarMass = pks.MolarMass;
                    pC.IsUnsaturated = pks.IsUnsaturated;
                }
            }

            foreach (var pC in peaksComponents)
            {
                // Average concentration per name; each name came from at least one peak, so
                // PeakQuantity is at least 1. Example: two peaks of one name with 1.0 and 1.4 give
                // 2.4 / 2 = 1.2.
                pC.AverageConcentration = pC.AverageConcentration / pC.PeakQuantity;
            }

            //сопоставление пиков с компонентами справочника по синонимам и именам
            foreach (var pC in peaksComponents)
            {
                // A synonym match is checked against every reference component, so a later synonym
                // overrides an earlier one; name matching runs only while no component is set,
                // comparing the lower-cased or exact peak name with each listed name.
                foreach (var refC in referenceComponents.Value)
                {
                    if (CombineBase.IsRefSynonim(data, Id, pC.Name, refC.Name))
                    {
                        pC.Component = refC;
                    }
                    if (pC.Component != null) continue;
                    foreach (var names in refC.Names)
                    {
                        if (pC.Name.ToLower() == names || pC.Name == names)
                        {
                            pC.Component = refC;
                        }
                    }
                }
            }

            //сопоставление пиков по группе - вторая попытка
            foreach (var pC in peaksComponents.Where(pC => pC.Component == null))
            {
                // Second pass only for still unmatched peaks: the peak's group is compared
                // case-insensitively with the reference names, and the last match wins.
                foreach (var refC in referenceComponents.Value)
                {
                    foreach (var names in refC.Names)
                    {
                        if (String.Equals(pC.Group, names, StringComparison.CurrentCultureIgnoreCase))
                        {
                            pC.Component = refC;
                        }
                        else if (pC.Group.ToLower() == names.ToLower())
                        {
                            pC.Component = refC;
                        }
                    }
                }
            }

            return peaksComponents;
        }

        private static List<PeakComponent> PreparePeaks(ref List<string> stringPeaks2)
        {
            // The ref argument is replaced with a new list, so the caller's list is whatever this
            // method builds.
            stringPeaks2 = new List<string>();
            var peaksComponents1 = new List<PeakComponent>();
            foreach (var item in _allPeaks)
            {
                item.Formula(Id);

                var conc = Math.Abs(item.Conc.Value) > 0.000000001 | !double.IsNaN(item.Conc.Value) ? item.Conc.Value : item.Conc2.Value;

                stringPeaks2.Add(item.Name);

                peaksComponents1.Add(new PeakComponent
                {
                    Name = item.Name,
                    AverageConcentration = conc,
                    Group = item.Group.IsNull() ? "" : item.Group,
                    MassConcentration = 0,
                    MolarConcentration = 0,
                    MolarMass = item.MolarMass(Id),
                    IsUnsaturated = IsUnsaturated(item, Id),
                    PeakQuantity = 1 //обычное значение: минимальное количество равное единице
                });
            }

            return peaksComponents1;
        }

        /// <summary>
        /// Copies each component's numeric shares and preformatted strings into result rows; names
        /// are distinct, so each row receives exactly one component.
        /// </summary>
        private static List<ResultPeaksMassMolar> CreateNormCompTable(List<PeakComponent> peaksComponents)
        {
            var pMMAfterZeroes = peaksComponents.Select(pks => new ResultPeaksMassMolar
            {
                Name = pks.Name,
                MassConcentration = "",
                MolarConcentration = "",
                MassConcentrationDouble = 0,
                MolarConcentrationDouble = 0
            }).ToList();

            foreach (var pCst2 in pMMAfterZeroes)
            {
                foreach (var pC in peaksComponents.Where(pC => pCst2.Name == pC.Name))
                {
                    pCst2.MassConcentrationDouble = pC.MassConcentration;
                    pCst2.MolarConcentrationDouble = pC.MolarConcentration;

                    pCst2.MassConcentration = pC.OutputMassConcentration;
                    pCst2.MolarConcentration = pC.OutputMolarConcentration;
                }
            }
            return pMMAfterZeroes;
        }

        /// <summary>
        /// Reads each matched component's temperature–pressure–fugacity table into lists for 45,
        /// -20, -30 and -35, builds the zero-fugacity template for extra temperatures from the -20
        /// rows, and collects notes on components without fugacity data. The density outputs are
        /// only created empty here.
        /// </summary>
        private static void FugacityFromHandBook(List<PeakComponent> peaksComponents,
            out List<FormulaFugacity> fugPlus45FormulaFugacity, out List<FormulaFugacity> fugMinus20FormulaFugacity,
            out List<FormulaFugacity> fugMinus30FormulaFugacity, out List<FormulaFugacity> fugMinus35FormulaFugacity, out List<FormulaFugacity> fugEmptyFormulaFugacity, 
            out List<HydrocarbonDensity> hydrocarbonDensities,
            out List<string> noFugNotes, out string notCriticErrorTempPresNoFugacity, out List<string> noDensityComponentsTemp)
        {
            var fug45 = new List<FugacityLpgp>();
            var fugMinus20 = new List<FugacityLpgp>();
            var fugMinus30 = new List<FugacityLpgp>();
            var fugMinus35 = new List<FugacityLpgp>();
            hydrocarbonDensities = new List<HydrocarbonDensity>();
            noDensityComponentsTemp = new List<string>();

            foreach (var box in peaksComponents)
            {
                // A component either has its own rows copied or, when unmatched or without a
                // table, gets one NaN row per temperature so it is reported as missing.
                if (box.Component != null && box.Component.Temperatures2Pressures2Fugacities.Count > 0)
                {
                    //в исходных данных может присутствовать только одна любая из таблиц
                    foreach (var t2P2F in box.Component.Temperatures2Pressures2Fugacities)
                    {
                        // Temperatures are compared within 1e-9; rows at other temperatures are
                        // ignored. A component whose table lacks a temperature simply has no rows
                        // there and is not reported as missing for it.
                        if (Math.Abs(t2P2F.Temperature - 45.0) < 0.000000001)
                        {
                            var pressure = t2P2F.Pressure;
                            var fugacity = t2P2F.Fugacity;
                            fug45.Add(new FugacityLpgp {Key = box.Name, Formula = box.Component.Formula, Pressure = pressure, Fugacity = fugacity});
                        }
                        if (Math.Abs(t2P2F.Temperature - -20) < 0.000000001)
                        {
                            var pressure = t2P2F.Pressure;
                            var fugacity = t2P2F.Fugacity;
                            fugMinus20.Add(new FugacityLpgp {Key = box.Name, Formula = box.Component.Formula, Pressure = pressure, Fugacity = fugacity });
                        }
                        if (Math.Abs(t2P2F.Temperature - (-30)) < 0.000000001)
                        {
                            var pressure = t2P2F.Pressure;
                            var fugacity = t2P2F.Fugacity;
                            fugMinus30.Add(new FugacityLpgp { Key = box.Name, Formula = box.Component.Formula, Pressure = pressure, Fugacity = fugacity });
                        }
                        if (Math.Abs(t2P2F.Temperature - (-35)) < 0.000000001)
                        {
                            var pressure = t2P2F.Pressure;
                            var fugacity = t2P2F.Fugacity;
                            fugMinus35.Add(new FugacityLpgp {Key = box.Name, Formula = box.Component.Formula, Pressure = pressure, Fugacity = fugacity });
                        }

                    }
                }
                else
                {
                    // NaN pressure and fugacity mark the placeholder rows that the missing-data
                    // checks below look for.
                    fug45.Add(new FugacityLpgp {Key = box.Name, Formula = "", Pressure = Double.NaN, Fugacity = Double.NaN});
                    fugMinus20.Add(new FugacityLpgp { Key = box.Name, Formula = "", Pressure = Double.NaN, Fugacity = Double.NaN });
                    fugMinus30.Add(new FugacityLpgp { Key = box.Name, Formula = "", Pressure = Double.NaN, Fugacity = Double.NaN });
                    fugMinus35.Add(new FugacityLpgp { Key = box.Name, Formula = "", Pressure = Double.NaN, Fugacity = Double.NaN });
                }
            }

            fugPlus45FormulaFugacity = new List<FormulaFugacity>();
            fugMinus20FormulaFugacity = new List<FormulaFugacity>();
            fugMinus30FormulaFugacity = new List<FormulaFugacity>();
            fugMinus35FormulaFugacity = new List<FormulaFugacity>();
            fugEmptyFormulaFugacity = new List<FormulaFugacity>();

            var allPeaksStringCol = new List<string>();
            var missingDataStringCol = new List<string>();
            var noFugCols = new List<string>();

            notCriticErrorTempPresNoFugacity = "";

            // Template for extra temperatures: the key and pressure of every -20 row with fugacity
            // 0. Interpolated temperatures therefore exist only at the pressures listed for -20.
            foreach (var t in fugMinus20)
            {
                foreach (var box in peaksComponents.Where(box => box.Name == t.Key))
                {
                    fugEmptyFormulaFugacity.Add(new FormulaFugacity
                    {
                        Key = box.Name,
                        Fugacity = 0.0,
                        Pressure = t.Pressure,
                        Temperature = 0.0
                    });
                }
            }

            foreach (var t in fug45)
            {
                // A row is missing data only when both pressure and fugacity are NaN, which is how
                // the placeholder rows look.
                if (double.IsNaN(t.Pressure) && double.IsNaN(t.Fugacity))
                {
                    missingDataStringCol.Add(t.Key);
                }

                foreach (var box in peaksComponents)
                {
                    allPeaksStringCol.Add(box.Name);
                    if (box.Name != t.Key) continue;
                    fugPlus45FormulaFugacity.Add(new FormulaFugacity
                    {
                        Key = box.Name,
                        Fugacity = t.Fugacity,
                        Pressure = t.Pressure,
                        Temperature = 45.0
                    });
                }
            }

            // Every component name is added, so the intersection is the deduplicated list of names
            // missing data at 45.
            var allPeaksStringCol2 = allPeaksStringCol.Distinct().ToList();
            noFugCols = missingDataStringCol.Distinct().ToList();
            var intersectNotesTempPlus45 = allPeaksStringCol2.Intersect(noFugCols).ToList();
            allPeaksStringCol.Clear();
            missingDataStringCol.Clear();

            foreach (var t in fugMinus20)
            {
                if (double.IsNaN(t.Pressure) && double.IsNaN(t.Fugacity))
                {
                    missingDataStringCol.Add(t.Key);
                }

                foreach (var box in peaksComponents)
                {
                    allPeaksStringCol.Add(box.Name);
                    if (box.Name != t.Key) continue;
                    fugMinus20FormulaFugacity.Add(new FormulaFugacity
                    {
                        Key = box.Name,
                        Fugacity = t.Fugacity,
                        Pressure = t.Pressure,
                        Temperature = -20
                    });
                }
            }

            var allPeaksStringCol20 = allPeaksStringCol.Distinct().ToList();
            noFugCols = missingDataStringCol.Distinct().ToList();
            var intersectNotesTempMinus20 = allPeaksStringCol20.Intersect(noFugCols).ToList();

            allPeaksStringCol.Clear();
            missingDataStringCol.Clear();

            foreach (var t in fugMinus30)
            {
                if (double.IsNaN(t.Pressure) && double.IsNaN(t.Fugacity))
                {
                    missingDataStringCol.Add(t.Key);
                }

                foreach (var box in peaksComponents)
                {
                    allPeaksStringCol.Add(box.Name);
                    if (box.Name != t.Key) continue;
                    fugMinus30FormulaFugacity.Add(new FormulaFugacity
                    {
                        Key = box.Name,
                        Fugacity = t.Fugacity,
                        Pressure = t.Pressure,
                        Temperature = -30
                    });
                }
            }

            var allPeaksStringCol30 = allPeaksStringCol.Distinct().ToList();
            noFugCols = missingDataStringCol.Distinct().ToList();
            var intersectNotesTempMinus30 = allPeaksStringCol30.Intersect(noFugCols).ToList();

            allPeaksStringCol.Clear();
            missingDataStringCol.Clear();

            foreach (var t in fugMinus35)
            {
                if (double.IsNaN(t.Pressure) && double.IsNaN(t.Fugacity))
                {
                    missingDataStringCol.Add(t.Key);
                }

                foreach (var box in peaksComponents)
                {
                    allPeaksStringCol.Add(box.Name);
                    if (box.Name != t.Key) continue;
                    fugMinus35FormulaFugacity.Add(new FormulaFugacity
                    {
                        Key = box.Name,
                        Fugacity = t.Fugacity,
                        Pressure = t.Pressure,
                        Temperature = -35
                    });
                }
            }

            var allPeaksStringCol35 = allPeaksStringCol.Distinct().ToList();
            noFugCols = missingDataStringCol.Distinct().ToList();
            var intersectNotesTempMinus35 = allPeaksStringCol35.Intersect(noFugCols).ToList();

            // Turns the four missing lists into notes; the result is empty when no component lacks
            // data at any temperature.
            noFugNotes = FindPeaksNoFug2(peaksComponents, intersectNotesTempPlus45.ToList(),
                intersectNotesTempMinus20.ToList(), intersectNotesTempMinus30.ToList(), intersectNotesTempMinus35.ToList());

            allPeaksStringCol.Clear();
            missingDataStringCol.Clear();
        }

        /// <summary>
        /// Splits the configured pressure temperatures into tabulated ones (45, -20, -30, -35),
        /// extra ones strictly between -35 and 45, and ones outside that range. For each extra
        /// temperature it adds a fugacity collection whose values are interpolated linearly between
        /// the nearest tabulated temperatures, row by row at the same component and pressure.
        /// </summary>
        private static void FugacityProcessingAndInterpolation(
            Gost28656Settings settingsGost, 
            List<FormulaFugacity> fugPlus45FormulaFugacity,
            List<FormulaFugacity> fugMinus20FormulaFugacity, 
            List<FormulaFugacity> fugMinus30FormulaFugacity,
            List<FormulaFugacity> fugMinus35FormulaFugacity, 
            List<FormulaFugacity> fugEmptyFormulaFugacity,
            out List<CollFormulaFugacity> collFf, 
            out List<double> inputTemperatureCol,
            out List<double> inappropriateNonGostTemperature,
            out string notCriticErrorTempPres)
        {
            var inputTemperatureStr = settingsGost.PressureTemperature;
            // A blank setting falls back to the four tabulated temperatures.
            if (inputTemperatureStr.Trim() == "")
            {
                inputTemperatureStr = "-35;-30;-20;45";
            }

            //определение - какие были введены и входящие ли они в таблицы
            var defaultTemperatureGostCol = "-35;-30;-20;45".Split(';').Select(double.Parse).ToList().Distinct().ToList();
            // Repeated temperatures are removed, so each yields at most one result row.
            inputTemperatureCol = inputTemperatureStr.Split(';').Select(double.Parse).ToList().Distinct().ToList();


            var appropriateGostTemperature = new List<double>(); //ГОСТовские температуры
            inappropriateNonGostTemperature  = new List<double>(); //не ГОСТовские температуры

            //сертификация входных значений по температурам
            foreach (var t in inputTemperatureCol)
            {
                // Example: "-35;-25;50" gives -25 as an extra temperature and 50 as out of range;
                // -35 is tabulated and lands in neither list.
                if (t < 45.0 && t != -20.0 && t != -30.0 && t > -35)
                {
                    appropriateGostTemperature.Add(t);
                }
                else
                {
                    if (t != 45.0 && t != -20.0 && t != -30.0 && t != -35)
                    {
                        inappropriateNonGostTemperature.Add(t);
                    }
                }
            }
            appropriateGostTemperature = appropriateGostTemperature.Distinct().ToList();
            inappropriateNonGostTemperature = inappropriateNonGostTemperature.Distinct().ToList();
            // The note lists the extra temperatures, each followed by "; ".
            var notCriticErrorTemp = Resources.Gost28656NoteTempPres;

            if (appropriateGostTemperature.Count > 0)
            {
                //подставление значений
                string tableCol = "";
                foreach (var v in appropriateGostTemperature)
                {
                    tableCol = tableCol + v.ToString() + "; ";
                }

                notCriticErrorTemp = string.Format(notCriticErrorTemp, tableCol);
            }
            else
            {
                notCriticErrorTemp = "";
            }

            string notCriticErrorPres = Resources.Gost28656notCriticErrorTempPres;
            if (inappropriateNonGostTemperature.Count > 0)
            {
                string messageSupport = "";
                foreach (var t in inappropriateNonGostTemperature)
                {
                    messageSupport = messageSupport + t.ToString() + ", ";
                }

                // The two removals strip the trailing ", ": "50, -40, " becomes "50, -40".
                messageSupport = messageSupport.Remove(messageSupport.Length - 1, 1);
                messageSupport = messageSupport.Remove(messageSupport.Length - 1, 1);
                notCriticErrorPres = string.Format(notCriticErrorPres, messageSupport);
            }
            else
            {
                notCriticErrorPres = "";
            }

            notCriticErrorTempPres = notCriticErrorPres;
            // resultTemperatureCol is the same list object as defaultTemperatureGostCol, so the
            // extra temperatures are added to that list.
            var resultTemperatureCol = defaultTemperatureGostCol;

            if (appropriateGostTemperature.Count > 0)
            {
                resultTemperatureCol.AddRange(appropriateGostTemperature);
            }

            resultTemperatureCol.Sort();

            collFf = new List<CollFormulaFugacity>();
            List<FormulaFugacity> fugCol2 = new List<FormulaFugacity>();
            List<FormulaFugacity> fugCol3 = new List<FormulaFugacity>();
            // Tabulated collections are added before any extra one, so when the scan below reaches
            // an extra temperature's rows the lower and upper neighbour collections have already
            // been picked up.
            collFf.Add(new CollFormulaFugacity { NewFugs = fugPlus45FormulaFugacity, Temperature = 45 });
            collFf.Add(new CollFormulaFugacity { NewFugs = fugMinus20FormulaFugacity, Temperature = -20 });
            collFf.Add(new CollFormulaFugacity { NewFugs = fugMinus30FormulaFugacity, Temperature = -30 });
            collFf.Add(new CollFormulaFugacity { NewFugs = fugMinus35FormulaFugacity, Temperature = -35 });

            if (appropriateGostTemperature.Count > 0)
            {
                //создается кластер, в котором вычисляются температуры
                foreach (var t in appropriateGostTemperature)
                {
                    for (int i = 0; i < resultTemperatureCol.Count; i++)
                    {
                        if (t == resultTemperatureCol[i])
                        {
                            // Lower neighbour is the highest tabulated temperature below t; t is
                            // above -35, so at least one exists. Example: t = -25 gives -30.
                            var minimalTemp = new List<double> { 45.0, -20.0, -30.0, -35.0 }.Where(d => d < t).Max();
                            double maximalTemp;
                            if (resultTemperatureCol[i + 1] == 45 && resultTemperatureCol[i + 1] == -20 &&
                                resultTemperatureCol[i + 1] == -30 && resultTemperatureCol[i + 1] == -35)
                            {
                                maximalTemp = resultTemperatureCol[i + 1];
                            }
                            else
                            {
                                // Upper neighbour is the next tabulated temperature above t.
                                // Example: t = -25 gives -20.
                                double maximalTempInt = HelpCount(t);
                                maximalTemp = resultTemperatureCol[resultTemperatureCol.IndexOf(maximalTempInt)];
                            }

                            // Fresh rows from the template at temperature t, starting with
                            // fugacity 0 and overwritten by interpolation below.
                            var fugTemper = fugEmptyFormulaFugacity.Select(ffe => new FormulaFugacity { Fugacity = 0.0, Key = ffe.Key, Pressure = ffe.Pressure, Temperature = t }).ToList();


                            collFf.Add(new CollFormulaFugacity { NewFugs = fugTemper, Temperature = t });

                            // Walks every collection and row: rows at the lower and upper
                            // neighbour temperature select those collections, and rows at t are
                            // filled from them.
                            foreach (var col in collFf)
                            {
                                foreach (var fugCols in col.NewFugs)
                                {
                                    if (fugCols != null)
                                    {
                                        if (fugCols.Temperature == minimalTemp)
                                        {
                                            fugCol2 = col.NewFugs;
                                        }
                                        if (fugCols.Temperature == maximalTemp)
                                        {
                                            fugCol3 = col.NewFugs;
                                        }

                                        if (fugCols.Temperature == t)
                                        {
                                            foreach (var pTf in fugCol2)
                                            {
                                                if (pTf != null)
                                                {
                                                    foreach (var nTf in fugCol3.Where(nTf => Math.Abs(fugCols.Pressure - pTf.Pressure) < 0.000000001 & fugCols.Key == pTf.Key & 
                                                        Math.Abs(fugCols.Pressure - nTf.Pressure) < 0.000000001 &  fugCols.Key == nTf.Key & 
                                                        Math.Abs(nTf.Pressure - pTf.Pressure) < 0.000000001 & nTf.Key == pTf.Key))
                                                    {
                                                        // Linear in temperature between the neighbour values
                                                        // for the same component and pressure (within 1e-9).
                                                        // Example: 0.2 at -30 and 0.3 at -20 give 0.25 at
                                                        // -25. Rows with no match in both neighbours keep
                                                        // fugacity 0.
                                                        fugCols.Fugacity = InterpolationForData(col.Temperature, minimalTemp, maximalTemp, pTf.Fugacity,
                                                            nTf.Fugacity);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Solves the saturated vapour pressure for each configured temperature that is tabulated
        /// or interpolated. NaN fugacities are first filled by interpolation between neighbouring
        /// selected temperatures; then ConvergencePressure finds the pressure at which the
        /// mole-fraction-weighted fugacity sum meets the pressure, and the result is rounded to
        /// strings with notes.
        /// </summary>
        private static void CalcPressure(Gost28656Settings settingsGost, List<PeakComponent> peaksComponents, List<CollFormulaFugacity> collFf, List<double> inputTemperatureCol, List<double> inappropriateNonGostTemperature, 
            out List<FinalPressureRound> finalPresRound, out List<string> vapourPressureMessages, string notCriticErrorTempPresNoFugacity, string notCriticErrorTempPres)
        {
            var fugsLessTempSorted = collFf.OrderBy(c => c.Temperature);

            // Temperatures outside the supported range are dropped; the rest are looked up among
            // the fugacity collections.
            var refCol = inputTemperatureCol.Except(inappropriateNonGostTemperature).ToList();

            //выборка необходимых по температуре данных в формуле фугитивности
            var fugColCalcVapPress = new List<CollFormulaFugacity>();
            // Keeps the collections whose temperature was configured, in configured order.
            foreach (var temperature in refCol)
            {
                foreach (var fugColTempCheck in fugsLessTempSorted)
                {
                    if (fugColTempCheck.Temperature == temperature)
                    {
                        fugColCalcVapPress.Add(new CollFormulaFugacity { NewFugs = fugColTempCheck.NewFugs, Temperature = temperature });
                    }
                }
            }

            var finalPres = new List<FinalPressure>();
            var presColSpecial = new List<double>(); //итоговый столбец с давлениями
            var vapourPressureMessagesExtra = new List<FugDataChecking>();
            var dTcOl = new List<double>();
            foreach (var col2 in fugColCalcVapPress)
            {
                foreach (var fug in col2.NewFugs)
                {
                    // Rows with NaN fugacity are recorded with their name, pressure and
                    // temperature so a value can be interpolated from neighbouring temperatures.
                    if (double.IsNaN(fug.Fugacity))
                    {
                        vapourPressureMessagesExtra.Add(new FugDataChecking
                        {
                            Name = fug.Key,
                            Pressure = fug.Pressure,
                            Temperature = fug.Temperature,
                            TemperatureLess = Double.NaN,
                            TemperatureMore = Double.NaN,
                            FugLess = Double.NaN,
                            FugMore = Double.NaN
                        });
                    }
                }
                dTcOl.Add(col2.Temperature);
            }
            //удаление повторов
            dTcOl = dTcOl.Distinct().OrderBy(t => t).ToList();

            for (int i = 0; i < vapourPressureMessagesExtra.Count; i++)
            {
                for (int t = 0; t < dTcOl.Count; t++)
                {
                    if (vapourPressureMessagesExtra[i].Temperature == dTcOl[t])
                    {
                        // At either end of the sorted list the index falls outside it; the
                        // exception is swallowed and that neighbour stays NaN.
                        try
                        {
                            vapourPressureMessagesExtra[i].TemperatureLess = dTcOl[t - 1];
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            vapourPressureMessagesExtra[i].TemperatureMore = dTcOl[t + 1];
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Neighbour fugacities come from rows of the same component at exactly the same
            // pressure.
            foreach (var fugVPEVCol in vapourPressureMessagesExtra)
            {
                foreach (var refTemperature in fugColCalcVapPress)
                {
                    foreach (var dataTemperature in refTemperature.NewFugs)
                    {
                        if ((dataTemperature.Key == fugVPEVCol.Name) && (dataTemperature.Pressure == fugVPEVCol.Pressure))
                        {
                            if (fugVPEVCol.TemperatureLess == dataTemperature.Temperature)
                            {
                                fugVPEVCol.FugLess = dataTemperature.Fugacity;
                            }
                            if (fugVPEVCol.TemperatureMore == dataTemperature.Temperature)
                            {
                                fugVPEVCol.FugMore = dataTemperature.Fugacity;
                            }
                        }
                    }
                }
            }

            // Fills NaN fugacities in place from the recorded neighbours; a missing neighbour
            // leaves NaN and the component is reported.
            foreach (var fugEvColVP in fugColCalcVapPress)
            {
                foreach (var fugs in fugEvColVP.NewFugs)
                {
                    if (double.IsNaN(fugs.Fugacity))
                    {
                        var fugChecked = vapourPressureMessagesExtra.Where(n => n.Name == fugs.Key && n.Temperature == fugs.Temperature &&
                                                                    n.Pressure == fugs.Pressure).FirstOrDefault();

                        if (fugChecked != null)
                        {
                            fugs.Fugacity = InterpolationForData(fugChecked.Temperature, fugChecked.TemperatureLess,
                                fugChecked.TemperatureMore, fugChecked.FugLess, fugChecked.FugMore);
                            if (double.IsNaN(fugs.Fugacity))
                            {
                                noFugComps.Add(fugChecked.Name);
                            }
                        }
                    }
                }
            }

            noFugComps = noFugComps.Distinct().ToList();
            if (noFugComps.Count > 0)
            {
                MessagesErrors.PressureErrors.Add(string.Format(Resources.Gost28656NoFugComps, string.Join(", ", noFugComps.Distinct())));
            }

            // The pressure balance uses molar shares as fractions, whatever the output unit.
            var pressurePeaks = settingsGost.ConcUnit == ConcUnit.PartOfOne
                ? peaksComponents
                : peaksComponents.Select(p => new PeakComponent { Name = p.Name, MolarConcentration = p.MolarConcentration / 100 }).ToList();

            // Each temperature is solved on its own; a temperature whose table has only one
            // distinct pressure, or whose solve throws, gets no row.
            foreach (var fugVapourColTps in fugColCalcVapPress)
            {
                bool isResult = true;
                List<double> absolutePressureCol = GenerateAbsolutePressure(fugVapourColTps.NewFugs);

                if (absolutePressureCol.Count > 1)
                {
                    // The search starts from the last two distinct pressures in table order.
                    double pmax = absolutePressureCol[absolutePressureCol.Count - 1];
                    double pmin = absolutePressureCol[absolutePressureCol.Count - 2];

                    // An exception leaves isResult false, and the temperature is skipped without a
                    // message.
                    try
                    {
                        presColSpecial = ConvergencePressure(absolutePressureCol, pmin, pmax, fugVapourColTps.NewFugs, pressurePeaks);
                    }
                    catch (Exception)
                    {
                        //давление не рассчитано
                        isResult = false;
                    }

                    if (isResult == true)
                    {
                        finalPres.Add(new FinalPressure
                        {
                            Temperature = fugVapourColTps.Temperature,
                            Pressures = presColSpecial
                        });

                        // Uncertainty is recomputed for every entry collected so far, then raised
                        // to at least 0.01; recomputing earlier entries gives the same values,
                        // since they depend only on each entry's over-pressure.
                        InterpolationUp(finalPres);
                        FinalinterpolationUp(finalPres);

                        // One note per NaN fugacity row met by CalcP0; repeats across temperatures
                        // are removed in GetReportSection.
                        if (noFugPressComps.Count > 0)
                        {
                            for (int i = 0; i < noFugPressComps.Count; i++)
                            {
                                MessagesErrors.PressureErrors.Add(string.Format(Resources.Gost28656NoFugPressComps, noFugPress[i], noFugPressComps[i]));
                            }

                        }
                    }

                }
            }

            var combinedMessageVapourPressureVertical = finalPres;
            if (notCriticErrorTempPresNoFugacity != "")
            {
                notCriticErrorTempPres = notCriticErrorTempPres + "\n" + notCriticErrorTempPresNoFugacity;
                notCriticErrorTempPres = notCriticErrorTempPres + "\n" + Resources.CommonAdd2Reference;
            }

            // Each temperature becomes three strings (absolute pressure, over-pressure,
            // uncertainty), or three dashes when the solve gave NaN.
            finalPresRound = new List<FinalPressureRound>();

            foreach (var messages in combinedMessageVapourPressureVertical)
            {
                var pressureToRound = new List<string>();
                // округление всех содержимых выходной переменной - таблицы с давлениями
                RoundPressure(messages.Pressures, pressureToRound, settingsGost.Round);

                finalPresRound.Add(new FinalPressureRound
                {
                    Temperature = messages.Temperature.ToString(),
                    Pressures = pressureToRound
                });
            }

            vapourPressureMessages = new List<string>();
            if (notCriticErrorTempPres != null & notCriticErrorTempPres != "")
            {
                vapourPressureMessages.Add(notCriticErrorTempPres);
            }
        }

        /// <summary>
        /// Adds a density row per component and tabulated temperature to hydrocarbonDensities. A
        /// zero density becomes NaN and the component is noted; a component without a reference
        /// match or density table gets one NaN row and sets NoCalcDensity, which makes every
        /// density output a dash.
        /// </summary>
        private static void DensityFromHandBook(List<PeakComponent> peaksComponents, List<HydrocarbonDensity> hydrocarbonDensities, List<string> noDensityComponentsTemp, Gost28656Settings settingGost)
        {
            foreach (var pks in peaksComponents)
            {
                if (pks.Component != null)
                {
                    if (pks.Component.Temperatures2AbsoluteDensities.Count != 0)
                    {
                        foreach (var col in pks.Component.Temperatures2AbsoluteDensities)
                        {
                            //column with density
                            var dens = col.AbsoluteDensity;

                            // Only a zero density takes the else branch; a NaN density is neither
                            // greater nor less than zero and also ends there.
                            if (dens > 0 || dens < 0)
                            {
                                hydrocarbonDensities.Add(new HydrocarbonDensity
                                {
                                    Key = pks.Name,
                                    Temperature = col.Temperature,
                                    Density = dens
                                });
                            }
                            else
                            {
                                hydrocarbonDensities.Add(new HydrocarbonDensity
                                {
                                    Key = pks.Name,
                                    Temperature = col.Temperature,
                                    Density = Double.NaN
                                });
                                noDensityComponentsTemp.Add(pks.Name);
                            }
                        }
                    }
                    else
                    {
                        // One component without a density table is enough to suppress density for
                        // the whole mixture.
                        settingGost.NoCalcDensity = true;
                        hydrocarbonDensities.Add(new HydrocarbonDensity
                        {
                            Key = pks.Name,
                            Temperature = Double.NaN,
                            Density = Double.NaN
                        });
                        noDensityComponentsTemp.Add(pks.Name);
                    }
                }
                else
                {
                    settingGost.NoCalcDensity = true;
                    hydrocarbonDensities.Add(new HydrocarbonDensity
                    {
                        Key = pks.Name,
                        Temperature = Double.NaN,
                        Density = Double.NaN
                    });
                    noDensityComponentsTemp.Add(pks.Name);
                }
            }

            noDensityComponentsTemp = noDensityComponentsTemp.Distinct().ToList();
        }

        /// <summary>
        /// Groups component densities by temperature, interpolates them to extra temperatures
        /// strictly between -50 and 50 that are not on the 5-degree grid, and computes mixture
        /// density and uncertainty for each configured temperature that is on the grid or
        /// interpolated. Temperatures outside that range are excluded and named in a note.
        /// </summary>
        private static void DensityProcessinAndInterpolation(Gost28656Settings settingsGost, List<PeakComponent> peaksComponents, List<HydrocarbonDensity> hydrocarbonDensities,
            bool isMolarFraction, bool proportions, List<string> noDensityComponentsTemp, out List<double> tempForCalculate,
             out string notCriticErrorTempDen, out List<string> densityMessages, out List<FinalDensityRound> finalDensRound)
        {
            notCriticErrorTempDen = Resources.Gost28656ComponentRefMiss2;

            tempForCalculate = new List<double>();

            var inputTemperatureStr = settingsGost.DensityTemperature;
            
            // Distinct tabulated temperatures in first-seen order; NaN placeholders collapse into
            // a single NaN entry.
            var uniqueTemperatureArray = GenerateTemperature(hydrocarbonDensities);

            var collHydrocarbonDensity = new List<CollHydrocarbonDensity>();
            // One collection per tabulated temperature, holding copies of the rows at that
            // temperature.
            foreach (var t in uniqueTemperatureArray)
            {
                var hydroCar = new List<HydrocarbonDensity>();
                foreach (var hyd in hydrocarbonDensities)
                {
                    if (Math.Abs(hyd.Temperature - t) < 0.000000001)
                    {
                        hydroCar.Add(new HydrocarbonDensity {Key = hyd.Key, Temperature = hyd.Temperature, Density = hyd.Density});
                    }
                }
                collHydrocarbonDensity.Add(new CollHydrocarbonDensity {Temperature = t, NewDens = hydroCar});
            }

            // A blank setting falls back to -20 and 15.
            if (inputTemperatureStr.Trim() == "")
            {
                inputTemperatureStr = "-20;15";
            }

            var inputTemperatureCol =
                inputTemperatureStr.Split(';').Select(x => double.Parse(x)).ToList();
            inputTemperatureCol.Sort();

            var appropriateGostTemperature = new List<double>();
            var inappropriateNonGostTemperature = new List<double>();

            //сертификация входных значений по температурам
            foreach (var t in inputTemperatureCol)
            {
                // Example: "-20;17;60" gives 17 as an extra temperature and 60 as out of range;
                // -20 is on the grid and lands in neither list.
                if (t < 50.0 && t != -45 && t != -40 && t != -35 && t != -30 &&
                    t != -25 && t != -20 && t != -15 && t != -10 && t != -5 &&
                    t != 0 && t != 5 && t != 10 && t != 15 && t != 20 && t != 25 &&
                    t != 30 && t != 35 && t != 40 && t != 45 && t > -50)
                {
                    appropriateGostTemperature.Add(t);
                }
                else
                {
                    if (t != 50 && t != -45 && t != -40 && t != -35 && t != -30 && t != -25 && t != -20 &&
                        t != -15 && t != -10 && t != -5 && t != 0 && t != 5 && t != 10 && t != 15 && t != 20 && t != 25
                        && t != 30 && t != 35 && t != 40 && t != 45 && t != -50)
                    {
                        inappropriateNonGostTemperature.Add(t);
                    }
                }
            }

            if (appropriateGostTemperature.Count > 0)
            {
                foreach (var t in appropriateGostTemperature)
                {
                    // Placeholder rows at density 0 for each component, filled by interpolation
                    // below; being added after the tabulated collections, they are reached in the
                    // scan only after the neighbours are picked up.
                    var extraDens = peaksComponents.Select(pC => new HydrocarbonDensity
                    {
                        Key = pC.Name,
                        Temperature = t,
                        Density = 0.0
                    }).ToList();
                    collHydrocarbonDensity.Add(new CollHydrocarbonDensity { Temperature = t, NewDens = extraDens });
                }
            }

            var allPeaksStringCol = "";

            // The note names every component and the out-of-range temperatures, each list without
            // its trailing ", ".
            if (inappropriateNonGostTemperature.Count > 0)
            {
                foreach (var v in peaksComponents)
                {
                    allPeaksStringCol = allPeaksStringCol + v.Name + ", ";
                }

                allPeaksStringCol = allPeaksStringCol.Remove(allPeaksStringCol.Length - 1, 1);
                allPeaksStringCol = allPeaksStringCol.Remove(allPeaksStringCol.Length - 1, 1);

                var messageSupport = "";
                foreach (var t in inappropriateNonGostTemperature)
                {
                    messageSupport = messageSupport + t.ToString() + ", ";
                }

                messageSupport = messageSupport.Remove(messageSupport.Length - 1, 1);
                messageSupport = messageSupport.Remove(messageSupport.Length - 1, 1);

                notCriticErrorTempDen = string.Format(notCriticErrorTempDen, allPeaksStringCol, messageSupport);
            }
            else
            {
                notCriticErrorTempDen = "";
            }

            
            // resultTemperature is the same list as uniqueTemperatureArray; extra temperatures are
            // added to it before sorting.
            var resultTemperature = uniqueTemperatureArray;
            if (appropriateGostTemperature.Count > 0)
            {
                resultTemperature.AddRange(appropriateGostTemperature.Select(oNgt => (double) oNgt));
            }

            resultTemperature.Sort();
            // Configured temperatures that are computed: all except those out of range.
            tempForCalculate = inputTemperatureCol.Except(inappropriateNonGostTemperature).ToList();

            var densityCol = new List<HydrocarbonDensity>();
            var densityCol2 = new List<HydrocarbonDensity>();

            //заполнение плотностей
            if (appropriateGostTemperature.Count > 0)
            {
                foreach (var t in appropriateGostTemperature)
                {
                    for (int i = 0; i < resultTemperature.Count; i++)
                    {
                        if (Math.Abs(t - resultTemperature[i]) < 0.000000001)
                        {
                            // Lower neighbour is the highest temperature below t that is not
                            // itself an extra temperature, i.e. the nearest tabulated one; NaN
                            // entries never compare below t.
                            var minimalTemp = resultTemperature.Where(d => d < t && !appropriateGostTemperature.Contains(d)).Max();
                            double maximalTemp;
                            if (Math.Abs(resultTemperature[i + 1] - 50.0) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 45) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 40) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 35) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 30) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 25) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 20) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 15) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 10) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - 5) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1]) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -5) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -10) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -15) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -20) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -25) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -30) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -35) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -40) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -45) < 0.000000001 &&
                                Math.Abs(resultTemperature[i + 1] - -50) < 0.000000001)
                            {
                                maximalTemp = resultTemperature[i + 1];
                            }
                            else
                            {
                                // Upper neighbour is the next 5-degree grid point above t, located
                                // in the tabulated list. Example: t = 17 gives 20.
                                double maximalTempInt = HelpCountDen(t);
                                maximalTemp = resultTemperature[resultTemperature.IndexOf(maximalTempInt)];
                            }

                            foreach (var col in collHydrocarbonDensity)
                            {
                                foreach (var dens in col.NewDens)
                                {
                                    if (Math.Abs(dens.Temperature - minimalTemp) < 0.000000001)
                                    {
                                        densityCol = col.NewDens;
                                    }

                                    if (Math.Abs(dens.Temperature - maximalTemp) < 0.000000001)
                                    {
                                        densityCol2 = col.NewDens;
                                    }

                                    if (Math.Abs(dens.Temperature - t) < 0.000000001)
                                    {
                                        foreach (var dP in densityCol)
                                        {
                                            foreach (var nTf in densityCol2)
                                            {
                                                if ((dens.Key == dP.Key & dens.Key == nTf.Key) & (nTf.Key == dP.Key))
                                                {
                                                    // Linear in temperature between neighbour densities
                                                    // of the same component. Example: 510 at 15 and 500
                                                    // at 20 give 506 at 17.
                                                    dens.Density =
                                                        InterpolationForData(col.Temperature, minimalTemp, maximalTemp,
                                                          dP.Density, nTf.Density);
                                                }

                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            //добавление интерполированных плотностей
            if (appropriateGostTemperature.Count > 0 )
            {
                // Interpolated non-zero densities are added to hydrocarbonDensities so
                // GetHydrocarbonCollection finds them by temperature; rows left at 0 are not
                // added.
                foreach (var t in appropriateGostTemperature)
                {
                    foreach (var col in collHydrocarbonDensity)
                    {
                        if (Math.Abs(t - col.Temperature) < 0.000000001)
                        {
                            foreach (var dens in col.NewDens)
                            {
                                if (Math.Abs(dens.Density) > 0.000000001)
                                {
                                    hydrocarbonDensities.Add(new HydrocarbonDensity
                                    {
                                        Key = dens.Key,
                                        Temperature = t,
                                        Density = dens.Density
                                    });
                                }
                            }
                        }
                    }
                }
            }

            var finalDensity = new List<FinalDensity>();

            //вывод плотностей
            foreach (var t in tempForCalculate)
            {
                // When any component lacks density data, every temperature gets NaN value and
                // uncertainty, shown as dashes.
                if (settingsGost.NoCalcDensity)
                {
                    finalDensity.Add(new FinalDensity
                    {
                        Densities = new List<double> { Double.NaN, Double.NaN },
                        Temperature = t
                    });
                }
                else
                {
                    // Only components with a row at this temperature enter the mixture sum.
                    var hydrocarbonDensValues = GetHydrocarbonCollection(peaksComponents, hydrocarbonDensities, t);
                    var calcDensityResult = CalcDensityNew(peaksComponents, hydrocarbonDensValues, isMolarFraction, proportions);
                    finalDensity.Add(new FinalDensity
                    {
                        Densities = calcDensityResult,
                        Temperature = t
                    });
                }
            }

            finalDensRound = new List<FinalDensityRound>();
            densityMessages = new List<string>();
            var tableCheckNote = "";
            foreach (var fD in finalDensity)
            {
                foreach (var fD2 in fD.Densities)
                {
                    if (fD2 <= 480.0 && fD2 >= 800.0 && !double.IsNaN(fD2))
                    {
                        tableCheckNote = Resources.Gost28656Table1Note;
                    }
                }

                // Densities always holds two values here, value then uncertainty.
                var roundDensity = RoundDensity(fD.Densities[0], fD.Densities[1], settingsGost.Round);
                finalDensRound.Add(new FinalDensityRound
                {
                    Temperature = fD.Temperature.ToString(),
                    Densities = roundDensity
                });
            }

            if (tableCheckNote != "")
            {
                densityMessages.Add(tableCheckNote);
            }
            if (notCriticErrorTempDen != null & notCriticErrorTempDen != "")
            {
                densityMessages.Add(notCriticErrorTempDen);
            }
            // Components with zero or missing densities are listed once each.
            if (noDensityComponentsTemp.Count > 0)
            {
                densityMessages.Add(string.Format(Resources.Gost28656NoDensityComponentsString, string.Join(", ", noDensityComponentsTemp.Distinct())));
            }
        }

        /// <summary>
        /// Turns a rounded delta into text: positive infinity becomes "∞", and an empty value
        /// string becomes zero formatted with two decimals.
        /// </summary>
        private static string GetString1(DeltaValueRounded deltaValueRounded)
        {
            var firstString = "";
            if (double.IsPositiveInfinity(deltaValueRounded.Value))
            {
                firstString = "∞";
            }
            else
            {
                firstString = deltaValueRounded?.ValueString;
            }
            if (firstString == "")
            {
                firstString = (0).ToString("f2");
            }

            return firstString;
        }

        /// <summary>
        /// Mixture density from mass shares: 1 (fractions) or 100 (percent) divided by the sum of
        /// share ÷ component density, followed by an uncertainty from piecewise linear bands.
        /// Example with percent: 60 / 500 + 40 / 580 = 0.18897, density 100 / 0.18897 = 529.2. A
        /// NaN component density makes the result NaN.
        /// </summary>
        public static List<double> CalcDensityNew(List<PeakComponent> peakComponents, List<HydrocarbonDensity> density, bool isMolarFraction, bool proportions)
        {
            var result = new List<double>();

            double upper = 0.0;
            double down = 0.0;

            var total = double.NaN;

            foreach (var densityComponent in density)
            {
                if (densityComponent != null)
                {
                    foreach (var peakComponent in peakComponents.Where(peakComponent => peakComponent.Name == densityComponent.Key))
                    {
                        upper = peakComponent.MassConcentration / densityComponent.Density;
                    }

                    down = down + upper;
                }
            }

            // proportions must match the unit of MassConcentration, otherwise the density is off
            // by a factor of 100.
            down = proportions ? 1 / down : 100 / down;

            // ошибка для плотности с интерполяцией верхних границ расширенной неопределенности и плотностей
            if (down < 476.6)
            {
                // Below 476.6 the uncertainty is fixed at 0.1.
                total = 0.1;
            }
            else if (down >= 476.6 && down < 480 || down >= 480 && down <= 530)
            {
                // From 476.6 to 530: 0.0179 × density − 8.381; 529.2 gives 1.09.
                total = 0.0179 * down - 8.381;
            }
            else if (down > 530 && down <= 560)
            {
                total = 0.0119 * down - 5.14;
            }
            else if (down > 560 && down <= 800 || down > 800)
            {
                total = 0.0171 * down - 8.104;
            }

            // Result order is density then uncertainty, as RoundDensity and the table expect.
            result.Add(down);
            result.Add(total);

            return result;
        }

        /// <summary>
        /// Formats density and uncertainty with one decimal, or round-trip under "R"; a NaN density
        /// gives two dashes.
        /// </summary>
        public static List<string> RoundDensity(double density, double up, string round)
        {
            var densityToRoundResult = new List<string>();
            if (double.IsNaN(density))
            {
                densityToRoundResult.Add("-");
                densityToRoundResult.Add("-");
            }
            else
            {
                var roundFormat = "F1";

                if (round == "R")
                {
                    roundFormat = "R";
                }

                var upstring = density.ToString(roundFormat);
                var downstring = up.ToString(roundFormat);

                densityToRoundResult.Add(upstring);
                densityToRoundResult.Add(downstring);
            }

            return densityToRoundResult;
        }

        /// <summary>
        /// Pairs density rows with components by name at the given temperature (within 1e-9),
        /// naming each result row after the component.
        /// </summary>
        public static List<HydrocarbonDensity> GetHydrocarbonCollection(List<PeakComponent> peaksComponents,
            List<HydrocarbonDensity> densityHydrocarbonCol, double temperature)
        {
            return (from densityHydrocarbon in densityHydrocarbonCol
                    from peakComponent in peaksComponents
                    where peakComponent.Name == densityHydrocarbon.Key &
                          Math.Abs(densityHydrocarbon.Temperature - temperature) < 0.000000001
                    select new HydrocarbonDensity
                    {
                        Density = densityHydrocarbon.Density,
                        Key = peakComponent.Name,
                        Temperature = densityHydrocarbon.Temperature
                    }).ToList();
        }

        /// <summary>
        /// Returns the next 5-degree grid point above value from -50 to 50. Example: 17 gives 20;
        /// -3 gives 0. Value must be below 50 or the index passes the end of the list.
        /// </summary>
        public static double HelpCountDen(double value)
        {
            var helpFillCol = new List<double> { -50.0, -45.0, -40.0, -35.0, -30.0, -25.0, -20.0, -15.0, -10.0, -5.0, 0.0, 50.0, 45.0, 40.0, 35.0, 30.0, 25.0, 20.0, 15.0, 10.0, 5.0, 0.0, value };
            helpFillCol.Sort();
            int inde = helpFillCol.IndexOf(value);
            inde = inde + 1;
            return helpFillCol[inde];
        }

        /// <summary>
        /// Distinct temperatures in first-seen order; Distinct treats NaN values as equal, so
        /// placeholders give one entry.
        /// </summary>
        public static List<double> GenerateTemperature(List<HydrocarbonDensity> densityHydrocarbon)
        {
            return densityHydrocarbon.Select(den => den.Temperature).ToList().Distinct().ToList();
        }

        /// <summary>
        /// Appends each peak name found in denCol to noDenPeaks, each followed by ", ".
        /// </summary>
        public static string FindPeaksNoDen(List<PeakComponent> peaks, List<string> denCol, string noDenPeaks)
        {
            foreach (var peak in peaks)
            {
                foreach (var denP in denCol)
                {
                    if (peak.Name != denP)
                        continue;

                    noDenPeaks = noDenPeaks + peak.Name + ", ";
                }
            }

            return noDenPeaks;
        }
        
        /// <summary>
        /// Uncertainty of over-pressure (slot 1) into slot 2 for temperatures without their own
        /// bands. Example: 0.1 gives 0.271 × 0.1 − 0.003 = 0.0241; below 0.06 it is 0.01.
        /// </summary>
        public static void InterpolationUpNoTemp(List<double> finalResult)
        {
            if (finalResult[1] < 0.06)
            {
                finalResult[2] = 0.01;
            }
            if (finalResult[1] >= 0.06 & finalResult[1] <= 0.12)
            {
                finalResult[2] = 0.271 * finalResult[1] - 0.003;
            }
            if (finalResult[1] > 0.12 & finalResult[1] <= 0.2)
            {
                finalResult[2] = 0.291 * finalResult[1] - 0.005;
            }
            if (finalResult[1] > 0.2 & finalResult[1] <= 0.5)
            {
                finalResult[2] = 0.079 * finalResult[1] + 0.037;
            }
            if (finalResult[1] > 0.5 & finalResult[1] <= 1)
            {
                finalResult[2] = 0.082 * finalResult[1] + 0.035;
            }
            if (finalResult[1] > 1 && finalResult[1] <= 2)
            {
                finalResult[2] = 0.115 * finalResult[1] + 0.002;
            }
            if (finalResult[1] > 2)
            {
                finalResult[2] = 0.115 * finalResult[1] + 0.002;
            }
        }

        /// <summary>
        /// Raises any uncertainty below 0.01 to 0.01, including entries left at 0 by
        /// InterpolationUp.
        /// </summary>
        public static void FinalinterpolationUp(List<FinalPressure> finalPr)
        {
            foreach (var fPr in finalPr.Where(fPr => fPr.Pressures[2] < 0.01))
            {
                fPr.Pressures[2] = 0.01;
            }
        }
        
        /// <summary>
        /// Uncertainty per tabulated temperature, each with its own bands of over-pressure; values
        /// outside a temperature's bands keep slot 2 unchanged. Example at -20: 0.15 gives 0.291 ×
        /// 0.15 − 0.005 = 0.039. Other temperatures use InterpolationUpNoTemp.
        /// </summary>
        public static void InterpolationUp(List<FinalPressure> finalPr)
        {
            foreach (var fPr in finalPr)
            {
                var fPrint = fPr.Temperature;
                switch (fPrint)
                {
                    case 45:
                        if (fPr.Pressures[1] > 0.2 & fPr.Pressures[1] <= 0.5)
                        {
                            fPr.Pressures[2] = 0.079 * fPr.Pressures[1] + 0.037;
                        }
                        else if (fPr.Pressures[1] > 0.5 & fPr.Pressures[1] <= 1)
                        {
                            fPr.Pressures[2] = 0.082 * fPr.Pressures[1] + 0.035;
                        }
                        else if (fPr.Pressures[1] > 1 & fPr.Pressures[1] <= 2)
                        {
                            fPr.Pressures[2] = 0.115 * fPr.Pressures[1] + 0.002;
                        }
                        break;
                    case -20:
                        if (fPr.Pressures[1] > 0.06 & fPr.Pressures[1] <= 0.12)
                        {
                            fPr.Pressures[2] = 0.271 * fPr.Pressures[1] - 0.003;
                        }
                        else if (fPr.Pressures[1] > 0.12 & fPr.Pressures[1] <= 0.2)
                        {
                            fPr.Pressures[2] = 0.291 * fPr.Pressures[1] - 0.005;
                        }
                        else if (fPr.Pressures[1] > 0.2 & fPr.Pressures[1] <= 0.5)
                        {
                            fPr.Pressures[2] = 0.079 * fPr.Pressures[1] + 0.037;
                        }
                        break;
                    case -30:
                        if (fPr.Pressures[1] > 0.06 & fPr.Pressures[1] <= 0.12)
                        {
                            fPr.Pressures[2] = 0.271 * fPr.Pressures[1] - 0.003;
                        }
                        else if (fPr.Pressures[1] > 0.12 & fPr.Pressures[1] <= 0.2)
                        {
                            fPr.Pressures[2] = 0.291 * fPr.Pressures[1] - 0.005;
                        }
                        break;
                    case -35:
                        if (fPr.Pressures[1] > 0.06 & fPr.Pressures[1] <= 0.12)
                        {
                            fPr.Pressures[2] = 0.271 * fPr.Pressures[1] - 0.003;
                        }
                        else if (fPr.Pressures[1] > 0.12 & fPr.Pressures[1] <= 0.2)
                        {
                            fPr.Pressures[2] = 0.291 * fPr.Pressures[1] - 0.005;
                        }
                        break;
                    default:
                        InterpolationUpNoTemp(fPr.Pressures);
                        break;
                }
            }
        }

        /// <summary>
        /// Formats all three pressures with two decimals, or round-trip under "R"; a NaN absolute
        /// pressure gives three dashes and ends early.
        /// </summary>
        public static void RoundPressure(List<double> pressuresCollection, List<string> pressuresCollectionString, string round)
        {
            if (double.IsNaN(pressuresCollection[0]))
            {
                pressuresCollectionString.Add("-");
                pressuresCollectionString.Add("-");
                pressuresCollectionString.Add("-");
                return;
            }
            var roundFormat = "F2";

            if (round == "R")
            {
                roundFormat = "R";
            }

            pressuresCollectionString.AddRange(pressuresCollection.Select(t => t.Round(roundFormat)));
        }

        /// <summary>
        /// Sum of mole share × fugacity over the table rows at pressure pr (within 1e-9). Example:
        /// shares 0.5 and 0.5 with fugacities 0.6 and 0.9 give 0.75. Rows with NaN fugacity but a
        /// real pressure are recorded in the shared lists.
        /// </summary>
        public static double CalcP0(double pr, List<FormulaFugacity> fugTable, List<PeakComponent> peaks)
        {
            double conc = 0.0;
            double concConc = 0.0;
            foreach (var ff in fugTable)
            {
                if (!(Math.Abs(ff.Pressure - pr) > 0.000000001))
                {
                    foreach (var pC in peaks)
                    {
                        if (!(pC.Name != ff.Key))
                        {
                            concConc = pC.MolarConcentration * ff.Fugacity;
                            if (Double.IsNaN(ff.Fugacity) && !double.IsNaN(ff.Pressure))
                            {
                                noFugPressComps.Add(ff.Key);
                                noFugPress.Add(ff.Pressure.ToString());
                            }
                        }
                    }
                    conc += concConc;
                }
            }
            return conc;
        }
        
        /// <summary>
        /// Looks for the pressure where CalcP0(p) equals p. It walks the distinct pressures from
        /// the end while CalcP0 at the lower bound stays at or below it, then interpolates the root
        /// linearly between pmin and pmax. Example: pmin 0.5, pmax 1.0, sums 0.7 and 0.8 give 0.5 +
        /// 0.5 × 0.2 / 0.4 = 0.75, over-pressure 0.65.
        /// </summary>
        public static List<double> ConvergencePressure(List<double> absolutePressure, double pmin, double pmax,
            List<FormulaFugacity> fugColl, List<PeakComponent> peaks)
        {
            var r0 = CalcP0(pmin, fugColl, peaks);
            var pRes = 0.0;
            var pResult = 0.0;
            var forFinalResult = new List<double>();

            for (int j = (absolutePressure.Count - 1); j >= 0; j--)
            {
                // The window moves one step down the pressure list; at the first entry both bounds
                // become that pressure.
                if (r0 <= pmin)
                {
                    pmax = absolutePressure[j];
                    if (j == 0)
                    {
                        pmin = absolutePressure[j];
                    }
                    else
                    {
                        pmin = absolutePressure[j - 1];
                    }
                    r0 = CalcP0(pmin, fugColl, peaks);
                }
                else
                {
                    var rN = CalcP0(pmax, fugColl, peaks);
                    var mina = r0 - pmin;
                    var maxa = rN - pmax;
                    pRes = pmin + (pmax - pmin) * (mina / (mina - maxa));
                    // Over-pressure is taken as the absolute value less 0.1.
                    pResult = pRes - 0.1;
                }
            }

            // Returned as absolute pressure, over-pressure and a zero uncertainty that
            // InterpolationUp fills in; both pressures pass through Math.Abs.
            forFinalResult.Add(Math.Abs(pRes));
            forFinalResult.Add(Math.Abs(pResult));
            forFinalResult.Add(0);

            return forFinalResult;
        }

        /// <summary>
        /// Distinct pressures in table order; the last two bound the first search window.
        /// </summary>
        public static List<double> GenerateAbsolutePressure(List<FormulaFugacity> fugColl)
        {
            return fugColl.Select(t => t.Pressure).Distinct().ToList();
        }

        /// <summary>
        /// Linear interpolation of y at x between (x1, y1) and (x2, y2); equal x1 and x2 return 0.
        /// Example: x 17 between 15 (510) and 20 (500) gives 506.
        /// </summary>
        public static double InterpolationForData(double x, double x1, double x2, double y1, double y2)
        {
            if (Math.Abs(x2 - x1) < 0.000000001)
            {
                return 0;
            }

            double firstCount = x - x1;
            double secondCount = x2 - x1;
            double thirdCount = y2 - y1;
            double necessaryValue = firstCount / secondCount;
            double result = thirdCount * necessaryValue;
            return y1 + result;
        }

        /// <summary>
        /// Returns the next tabulated pressure temperature above value. Example: -25 gives -20.
        /// Value must be below 45 or the index passes the end of the list.
        /// </summary>
        public static double HelpCount(double value)
        {
            var helpFillCol = new List<double> { 45.0, -20.0, -30.0, -35.0, value };
            helpFillCol.Sort();
            int inde = helpFillCol.IndexOf(value);
            inde = inde + 1;
            return helpFillCol[inde];
        }

        /// <summary>
        /// Joins the names found in fugCol with ", ", strips the last separator and appends the
        /// fugacity text and the temperature, e.g. "A, B … -20°C". At least one name must match,
        /// since two characters are removed.
        /// </summary>
        public static string GetEndString(List<PeakComponent> peaks, List<string> fugCol, double temperature)
        {
            var allPesk = "";

            foreach (var b in peaks)
            {
                if (b == null) continue;
                foreach (var f in fugCol.Where(fC => b.Name == fC))
                {
                    allPesk = allPesk + f + ", ";
                }
            }

            allPesk = allPesk.Remove(allPesk.Length - 1, 1);
            allPesk = allPesk.Remove(allPesk.Length - 1, 1);
            allPesk = allPesk + " " + Resources.Gost28656FugitivityForTemperature + " " + temperature + "°C";
            return allPesk;
        }

        /// <summary>
        /// Builds missing-fugacity notes: a header, then one line per temperature that has missing
        /// components. When only the header remains the list is cleared, so the caller receives an
        /// empty list and adds no message.
        /// </summary>
        public static List<string> FindPeaksNoFug2(List<PeakComponent> peaks, List<string> fugColPlus45,
            List<string> fugColMinus20, List<string> fugColMinus30, List<string> fugColMinus35)
        {
            {
                //для каждого пика и для каждой температуры определить - есть такой материал или нет
                var resNote = new List<string>();

                //формирование заголовка
                string notes = Resources.Gost28656ComponentRefMiss + " ";
                resNote.Add(notes);

                var endResult = "";

                if (fugColPlus45.Count > 0)
                {
                    endResult = GetEndString(peaks, fugColPlus45, 45);
                    if (endResult != "")
                    {
                        resNote.Add(endResult);
                    }
                }

                if (fugColMinus20.Count > 0)
                {
                    endResult = GetEndString(peaks, fugColMinus20, -20);
                    if (endResult != "")
                    {
                        resNote.Add(endResult);
                    }
                }

                if (fugColMinus30.Count > 0)
                {
                    endResult = GetEndString(peaks, fugColMinus30, -30);
                    if (endResult != "")
                    {
                        resNote.Add(endResult);
                    }
                }

                if (fugColMinus35.Count > 0)
                {
                    endResult = GetEndString(peaks, fugColMinus35, -35);
                    if (endResult != "")
                    {
                        resNote.Add(endResult);
                    }
                }

                if (resNote.Count > 1)
                {
                    //заполнение
                    resNote.Add(" " + Resources.Gost28656CalcMayBeIncorrect);
                }
                else
                {
                    resNote.Clear();
                }
                return resNote;
            }
        }

        /// <summary>
        /// Appends one formatted note per peak found in fugCol and records the temperature once for
        /// each match.
        /// </summary>
        public static string FindPeaksNoFug(List<PeakComponent> peaks, List<string> fugCol, string noFugPeaks,
            double temp, List<double> peakStringCheckForFugFinal)
        {
            foreach (var b in peaks)
            {
                if (b == null) continue;
                foreach (var f in fugCol.Where(fC => b.Name == fC))
                {
                    noFugPeaks += string.Format(Resources.Gost28656NoFugPeaks, b.Name, temp);
                    peakStringCheckForFugFinal.Add(temp);
                }
            }

            return noFugPeaks;
        }

        /// <summary>
        /// Makes the formatted shares add up to sum: the largest value absorbs any excess and the
        /// smallest any shortfall, separately for mass and molar. Example: 60.01 and 40.00 with sum
        /// 100 lower 60.01 to 60.00. Skipped in test mode or when normalization is off.
        /// </summary>
        public static void DataNormalization(List<ResultPeaksMassMolar> resMassMolar, string res, bool testMode, bool dataNorm, double sum)
        {
            double before = 0;
            double before2 = 0;

            if (testMode) return;
            if (!dataNorm) return;
            
            foreach (var rMM in resMassMolar)
            {
                before = before + Convert.ToDouble(rMM.MassConcentration);
                before2 = before2 + Convert.ToDouble(rMM.MolarConcentration);
            }

            if (before > sum)
            {
                var getMaxMass = resMassMolar.Select(rM => Convert.ToDouble(rM.MassConcentration)).ToList();
                getMaxMass[(getMaxMass.IndexOf(getMaxMass.Max()))] = getMaxMass[getMaxMass.IndexOf(getMaxMass.Max())] - (before - sum);

                for (int i = 0; i < resMassMolar.Count; i++)
                {
                    resMassMolar[i].MassConcentration = getMaxMass[i].ToString(res);
                }
            }
            if (before < sum)
            {
                var getMinMass = resMassMolar.Select(rM => Convert.ToDouble(rM.MassConcentration)).ToList();
                getMinMass[(getMinMass.IndexOf(getMinMass.Min()))] = getMinMass[getMinMass.IndexOf(getMinMass.Min())] + (sum - before);

                for (int i = 0; i < resMassMolar.Count; i++)
                {
                    resMassMolar[i].MassConcentration = getMinMass[i].ToString(res);
                }
            }
            if (before2 > sum)
            {
                var getMaxMole = resMassMolar.Select(rM => Convert.ToDouble(rM.MolarConcentration)).ToList();
                getMaxMole[(getMaxMole.IndexOf(getMaxMole.Max()))] = getMaxMole[getMaxMole.IndexOf(getMaxMole.Max())] - (before2 - sum);

                for (int i = 0; i < resMassMolar.Count; i++)
                {
                    resMassMolar[i].MolarConcentration = getMaxMole[i].ToString(res);
                }
            }
            if (before2 < sum)
            {
                var getMinMole = resMassMolar.Select(rM => Convert.ToDouble(rM.MolarConcentration)).ToList();
                getMinMole[(getMinMole.IndexOf(getMinMole.Min()))] = getMinMole[getMinMole.IndexOf(getMinMole.Min())] + (sum - before2);

                for (int i = 0; i < resMassMolar.Count; i++)
                {
                    resMassMolar[i].MolarConcentration = getMinMole[i].ToString(res);
                }
            }
        }

        /// <summary>
        /// Stores each share as text in the given format ahead of copying into the share table.
        /// </summary>
        public static void RoundForOutput(List<PeakComponent> peaksComponents, string res)
        {
            foreach (var pC in peaksComponents)
            {
                pC.OutputMolarConcentration = pC.MolarConcentration.ToString(res);
                pC.OutputMassConcentration = pC.MassConcentration.ToString(res);
            }
        }

        /// <summary>
        /// Mass shares from concentration × molar mass, normalized to 1 or 100. Example: 50 × 16
        /// and 50 × 44 give 800 and 2200, so 26.67% and 73.33%. Components without positive
        /// concentration and molar mass keep their previous value in the sum step.
        /// </summary>
        public static double CalcMassConcentration(bool molarPr, double finalSumMc, List<PeakComponent> peaksComponents)
        {
            double allConcNew2 = 0.0;

            foreach (var pC in peaksComponents)
            {
                if (pC.AverageConcentration > 0 && pC.MolarMass > 0)
                {
                    var tempValue = pC.AverageConcentration * pC.MolarMass;
                    pC.MassConcentration = tempValue;
                    allConcNew2 += pC.MassConcentration;
                }
            }

            foreach (var pC in peaksComponents)
            {
                // A near-zero total sets every share to 0 and avoids dividing by it.
                if (Math.Abs(allConcNew2 - 0) < 0.000001)
                {
                    pC.MassConcentration = 0;
                }
                else
                {
                    pC.MassConcentration = pC.MassConcentration / allConcNew2;

                    if (!molarPr)
                    {
                        pC.MassConcentration = pC.MassConcentration * 100;
                    }

                    finalSumMc = finalSumMc + pC.MassConcentration;
                }
            }

            return finalSumMc;
        }

        /// <summary>
        /// Molar shares from concentration ÷ molar mass, normalized to 1 or 100; the same
        /// zero-total rule as CalcMassConcentration applies.
        /// </summary>
        public static double CalcMolarFraction(bool molarPr, double finalSumMf, List<PeakComponent> peaksComponents)
        {
            double allConcNew2 = 0.0;
            foreach (var pC in peaksComponents.Where(peakComponent => peakComponent.AverageConcentration > 0 & peakComponent.MolarMass > 0))
            {
                var tempValue = pC.AverageConcentration / pC.MolarMass;
                pC.MolarConcentration = tempValue;
                allConcNew2 += pC.MolarConcentration;
            }
            foreach (var pC in peaksComponents)
            {
                if (Math.Abs(allConcNew2 - 0) < 0.000001)
                {
                    pC.MolarConcentration = 0;
                }
                else
                {
                    pC.MolarConcentration = pC.MolarConcentration / allConcNew2;

                    if (!molarPr)
                    {
                        pC.MolarConcentration = pC.MolarConcentration * 100;
                    }

                    finalSumMf = finalSumMf + pC.MolarConcentration;
                }
            }

            return finalSumMf;
        }

        /// <summary>
        /// Rebuilds molar shares from mass shares ÷ molar mass, normalized, then appends the totals
        /// in the layout molar sum, unsaturated mass, unsaturated molar, mass sum. Temp holds each
        /// quotient between the two loops.
        /// </summary>
        public static List<double> NewCalcMolarFraction(bool molarPr, double finalSumMf, double finalSumMass, List<PeakComponent> peaksComponents,
           List<double> total, string roundSumUnsaturatedHydrocarbons)
        {
            double allConcNew2 = 0.0;

            int roundNumToInt;
            // Decimal count for the unsaturated sums is the digits of the rounding format, e.g. 4
            // for "F4".
            var roundStr = String.Join("", roundSumUnsaturatedHydrocarbons.Where(c => Char.IsDigit(c)));
            Int32.TryParse(roundStr, out roundNumToInt);
            double sumRaw = 0;
            double totMol = 0;

            foreach (var pC in peaksComponents)
            {
                if (pC.AverageConcentration > 0 && pC.MolarMass > 0)
                {
                    var tempValue = pC.MassConcentration / pC.MolarMass;
                    pC.Temp = tempValue;
                    allConcNew2 += pC.Temp;
                }
            }

            foreach (var pC in peaksComponents)
            {
                if (Math.Abs(allConcNew2 - 0) < 0.000001)
                {
                    pC.MolarConcentration = 0;
                }
                else
                {
                    pC.MolarConcentration = pC.Temp / allConcNew2;

                    if (!molarPr)
                    {
                        pC.MolarConcentration = pC.MolarConcentration * 100;
                    }

                    if (pC.IsUnsaturated)
                    {
                        sumRaw += pC.MassConcentration;
                        totMol += pC.MolarConcentration;
                    }
                    finalSumMf = finalSumMf + pC.MolarConcentration;
                    finalSumMass = finalSumMass + pC.MassConcentration;
                }
            }

            // Only the unsaturated sums are rounded; "R" keeps them unrounded.
            if (roundSumUnsaturatedHydrocarbons != "R")
            {
                sumRaw = Math.Round(sumRaw, roundNumToInt);
                totMol = Math.Round(totMol, roundNumToInt);
            }

            total.Add(finalSumMf);
            total.Add(sumRaw);
            total.Add(totMol);
            total.Add(finalSumMass);
            return total;
        }

        /// <summary>
        /// Rebuilds mass shares from molar share × molar mass, normalized, then appends totals in
        /// the same four-slot layout as NewCalcMolarFraction.
        /// </summary>
        public static List<double> NewCalcMassConcentration(bool molarPr, double finalSumMc, double finalSumMolar, List<PeakComponent> peaksComponents,
            List<double> total, string roundSumUnsaturatedHydrocarbons)
        {
            double allConcNew2 = 0.0;

            int roundNumToInt;
            var roundStr = String.Join("", roundSumUnsaturatedHydrocarbons.Where(c => Char.IsDigit(c)));
            Int32.TryParse(roundStr, out roundNumToInt);

            double sumRaw = 0;
            double totMol = 0;
            foreach (var pC in peaksComponents)
            {
                if (pC.AverageConcentration > 0 && pC.MolarMass > 0)
                {
                    var tempValue = pC.MolarConcentration * pC.MolarMass;
                    pC.Temp = tempValue;
                    allConcNew2 += pC.Temp;
                }
            }

            foreach (var pC in peaksComponents)
            {
                if (Math.Abs(allConcNew2 - 0) < 0.000001)
                {
                    pC.MassConcentration = 0;
                }
                else
                {
                    pC.MassConcentration = pC.Temp / allConcNew2;

                    if (!molarPr)
                    {
                        pC.MassConcentration = pC.MassConcentration * 100;
                    }

                    if (pC.IsUnsaturated)
                    {
                        sumRaw += pC.MassConcentration;
                        totMol += pC.MolarConcentration;
                    }

                    // finalSumMc gathers molar shares and finalSumMolar mass shares, so slot 0
                    // holds the molar sum and slot 3 the mass sum as the share table expects.
                    finalSumMc = finalSumMc + pC.MolarConcentration;
                    finalSumMolar = finalSumMolar + pC.MassConcentration;
                }
            }

            if (roundSumUnsaturatedHydrocarbons != "R")
            {
                sumRaw = Math.Round(sumRaw, roundNumToInt);
                totMol = Math.Round(totMol, roundNumToInt);
            }

            total.Add(finalSumMc);
            total.Add(sumRaw);
            total.Add(totMol);
            total.Add(finalSumMolar);

            return total;
        }
        /// <summary>
        /// A peak counts as unsaturated only when its extra value under this calculation's Id plus
        /// "Unsaturated" is exactly "1".
        /// </summary>
        public static bool IsUnsaturated(PeakWrapper peak, string id)
        {
            var unsatStr = peak.Extras.GetExtraValue<string>(id + "Unsaturated", "");
            return unsatStr == "1";
        }
    }
}
