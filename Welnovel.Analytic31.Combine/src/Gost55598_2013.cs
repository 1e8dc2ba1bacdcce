/*
 * Builds a report section that classifies a gas sample from its component concentrations and
 * prints a four-part code for it. GetReportSection loads peaks from the chosen input source,
 * falling back to raw chromatogram peaks, keeps one peak per name and gets reference formula and
 * molar-mass data for them. It then checks and tags hydrocarbon peaks by carbon count. Next it
 * sums the weighted C3+ and C5+ hydrocarbons and the N2/CO2/O2 share, and maps each sum onto a
 * class number. The text results travel through a shared three-slot list into the report tables.
 * The static _calcName links the entry point to GetSettings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;

using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

using System.Linq;
using Welnovel.UI.Chart;
using System;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost55598_2013
    {
        /// <summary>
        /// Also serves as the prefix of the peak extra keys, so Id + CConst3Const gives
        /// "Gost55598_2013CConst3".
        /// </summary>
        public const string Id = "Gost55598_2013";
        public const int Version = 1;
        /// <summary>
        /// Suffixes joined to Id to form extra keys on peaks. MolarMass is read from the peaks, and
        /// CConst3/CConst5 are written by PeaksProcessing and read by CalcHydrocarbonsSum.
        /// </summary>
        private const string MolarMassConst = "MolarMass";
        private const string CConst3Const = "CConst3";
        private const string CConst5Const = "CConst5";

        private const string ConcUnit = "Gost55598TypeOfConcentrationUnit";
        private const string InputUnitsMol = "Gost55598InputUnitsMol";
        private const string ShowInputDataTable = "Gost55598ShowInputDataTable";
        private const string C5Calc = "Gost55598C5Calc";
        private const string PNGDeterminationMethod = "Gost55598PNGDeterminationMethod";
        private const string ClassPNG = "Gost55598ClassPNG";
        private const string TypePNG = "Gost55598TypePNG";
        private const string StandardMeasurementConditions = "Gost55598StandardMeasurementConditions";
        /// <summary>
        /// Set by GetReportSection before anything else runs and read by GetSettings. Because it is
        /// static, it holds the name of the most recent call.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Defaults for a new calculation entry. When a parameter is missing, GetSettings falls
        /// back to its own values, which differ here: Class1/Type1 there versus Class4/Type4 here.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
                {
                    Id = Id,
                    Version = 15,
                    IsActive = true,
                    IsEnabled = true,
                    Parameters = new ObservableCollection<Parameter>
                        {
                            new Parameter
                                {
                                    Name = "CommonReference",
                                    IsLock = true,
                                    Action = ActionId.BrowseReferenceMenu,
                                    Value = Properties.Resources.CommonEmbedded
                                },
                            new Parameter
                                {
                                    Name = InputUnitsMol,
                                    Value = Properties.Resources.Gost31371_7_2020,
                                    Values = new List<string>{Properties.Resources.MenuChromatograms,
                                                              Properties.Resources.Iso6974_2000,
                                                              Properties.Resources.Gost31371_7_2020,
                                                              Properties.Resources.Gost57975_1_2017,
                                                              Properties.Resources.RRaldeza59_2010,},
                                    Action = ActionId.List,
                                    IsLock = true
                                },
                            new Parameter
                                {
                                    Name = ShowInputDataTable,
                                    Value = true,
                                },
                            new Parameter
                                {
                                    Name = C5Calc,
                                    Value = false,
                                },
                            new Parameter
                                {
                                    Name = PNGDeterminationMethod,
                                    Value = Properties.Resources.Gost53367_2009,
                                },
                            new Parameter
                                {
                                    Name = ClassPNG,
                                    Value = Gost55598ClassPNG.Class4,
                                },
                            new Parameter
                                {
                                    Name = TypePNG,
                                    Value = Gost55598TypePNG.Type4,
                                },
                            new Parameter
                                {
                                    Name = StandardMeasurementConditions,
                                    Value = Properties.Resources.Gost55598SMCData,
                                    IsLock = true
                                },
                            new Parameter
                                {
                                    Name = "CommonRounding",
                                    Value = "F4",
                                    Action = ActionId.String,
                                    IsLock = true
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
        /// Runs the steps in a fixed order. First come input loading and deduplication, then
        /// reference data, then the molar-mass check and carbon tagging. The sums and report tables
        /// come last. PeaksProcessing must run before CalcHydrocarbonsSum, because the sum only
        /// counts peaks carrying the extras it adds.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must be set before GetSettings and the CombineBase lookups below, which read the
            // settings under this name.
            _calcName = calcName;
            var section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };

            // With no chromatograms selected, the section holds only a message and no tables.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Properties.Resources.NotSelectedChromatograms);
            }

            var allPeaks = new List<PeakWrapper>();

            // The selected input source name, for example the chromatogram menu entry or a
            // composition calculation. It picks both the data set and whether a method name
            // appears in the results table.
            var inputDataName = CombineBase.GetValue(settings.Calculations, _calcName, InputUnitsMol, "");

            var noCalc = false;
            bool noWeight;
            allPeaks = CombineHelper.GetInputData(data, inputDataName, out noWeight);

            // When the chosen source yields no peaks, the code falls back to positive chromatogram
            // peaks and sets noCalc. From then on, every concentration read uses Conc2 instead of
            // ConcMolar2.
            if (allPeaks == null || allPeaks.Count < 1)
            {
                allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.Positive);
                noCalc = true;
            }

            // Collapses to one peak per name before reference lookup. Later steps therefore see
            // each component once.
            allPeaks = PreparationResult(allPeaks);

            // Asks the reference data for the formula and molar mass of each peak. PeaksCheck and
            // CalcHydrocarbonsSum later read the molar mass as the extra Id + MolarMassConst.
            var extraItems = new[] { "Formula", MolarMassConst };
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extraItems, allPeaks, true);

            var sett = GetSettings(settings, inputDataName);

            // "R" is passed on as the rounding string. The sum methods then print default
            // unrounded text, and the composition table gets "R" as its cell format.
            if (settings.IsNotRound)
            {
                sett.Round = "R";
            }

            var peaksWithoutMolarMass = new List<string>();
            var checkOk = true;

            // Any hydrocarbon peak without a molar mass blocks the hydrocarbon sum. valPNG then
            // stays NaN and is printed as "_" in the final code.
            PeaksCheck(allPeaks, peaksWithoutMolarMass);
            if (peaksWithoutMolarMass.Count > 0)
            {
                checkOk = false;
            }

            PeaksProcessing(allPeaks);

            var valPNG = double.NaN;
            // Shared output slots: [0] is the C3+ total text, [1] the C5+ text and [2] the
            // N2/CO2/O2 text. Slots 0 and 1 stay empty when checkOk is false.
            var sumList = new List<string> { "", "", "" };

            if (checkOk)
            {
                var hydrocarbonSum = CalcHydrocarbonsSum(allPeaks, sumList, noCalc, sett.Round);
                valPNG = DeterminatePNGType(hydrocarbonSum);
            }

            // Computed whether or not the molar-mass check passed, since it uses no molar masses.
            var notHydrocarbonSum = CalcNotHydrocarbonsSum(allPeaks, sumList, noCalc, sett.Round);

            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName,
                new[] { PNGDeterminationMethod, ClassPNG, TypePNG, "CommonNewPdfPage" }));

            // Warns only when a named source other than the chromatogram menu gave no data and the
            // fallback was used.
            if (noCalc & inputDataName != Properties.Resources.MenuChromatograms)
            {
                section.Messages.AddCell(string.Format(Properties.Resources.Gost55598NoCalcError, inputDataName), CellStyle.Normal, "R");
            }

            if (sett.ShowInputDataTable)
            {
                var subSection = PNGCompositionReport(allPeaks, sett, noCalc);
                if (subSection != null)
                {
                    section.SubSections.Add(subSection);
                }
            }

            // Passes valPNG (first code digit, or NaN) and the class from the N2/CO2/O2 sum (third
            // digit) to the summary table builder.
            var subSection2 = ComponentsCompositionReport(sett, sumList, valPNG, notHydrocarbonSum, peaksWithoutMolarMass, noCalc);
            if (subSection2 != null)
            {
                section.SubSections.Add(subSection2);
            }

            return section;
        }

        private static ReportSubSection ComponentsCompositionReport(Gost55598SettingsGost settings, List<string> sumList, double typePNG, double groupPNG, List<string> peaksWithoutMolarMass, bool noCalc)
        {
            var subSection = new ReportSubSection
            {
                Id = "AddCalc",
                Name = "",
                Style = TableStyle.SubSection,
                Table = new ReportTable(),
                IsNumerableMessages = false

            };

            string c3 = sumList[0];
            string c5 = sumList[1];
            string inert = sumList[2];
            // The method column is filled only when the data came from a named source rather than
            // the chromatogram menu. It is blanked again on fallback.
            string methodString = settings.NeedDeterminationMethod ? settings.InputData : "";

            if (noCalc)
            {
                methodString = "";
            }

            subSection.AddKeyAndSimpleHeader("Indicator", Properties.Resources.Gost55598Indicator);
            subSection.AddKeyAndSimpleHeader("Value", Properties.Resources.Gost55598Value);
            subSection.AddKeyAndSimpleHeader("DeterminationMethod", Properties.Resources.Gost55598DeterminationMethod);

            List<ResPNG> sRes = new List<ResPNG>();
            sRes.Add(new ResPNG { Indicator = Properties.Resources.Gost55598C3, Value = c3, Method = methodString });
            // The C5+ row appears only when the C5Calc parameter is on. The C5+ sum itself is
            // always computed.
            if (settings.CalcC5Plus)
            {
                sRes.Add(new ResPNG { Indicator = Properties.Resources.Gost55598C5, Value = c5, Method = methodString });
            }
            sRes.Add(new ResPNG { Indicator = Properties.Resources.Gost55598NonFlammableComponents, Value = inert, Method = methodString });

            foreach (ResPNG r in sRes)
            {
                var r1 = new Cells(new Cell(r.Indicator, "R"), new Cell(r.Value, "R"), new Cell(r.Method, "R"));
                subSection.Table.Add(r1);
            }

            // Names are deduplicated here for the message. The list itself may hold repeats.
            if (peaksWithoutMolarMass.Count > 0)
            {
                subSection.Messages.AddCell(String.Format(Properties.Resources.Gost55598MolarMassError, string.Join(", ", peaksWithoutMolarMass.Distinct())), "R");
            }

            // NaN means the hydrocarbon sum was skipped, so "_" stands in that code position. A
            // double such as 2.0 prints as "2".
            var typePNG2 = Double.IsNaN(typePNG) ? "_" : typePNG.ToString();
            var groupPNG2 = groupPNG.ToString();
            string CPNG = "";
            string CPNGtext = "";
            string TPNG = "";
            string TPNGtext = "";
            string NSSL;

            // Maps the configured enum to the digit used in the code and the text used in the
            // message. CPNG stays empty for any value not listed.
            switch (settings.ClassPNG)
            {
                case Gost55598ClassPNG.Class1:
                    CPNG = "1";
                    CPNGtext = Properties.Resources.Gost55598ClassPNG_Class1;
                    break;
                case Gost55598ClassPNG.Class2:
                    CPNG = "2";
                    CPNGtext = Properties.Resources.Gost55598ClassPNG_Class2;
                    break;
                case Gost55598ClassPNG.Class3:
                    CPNG = "3";
                    CPNGtext = Properties.Resources.Gost55598ClassPNG_Class3;
                    break;
                case Gost55598ClassPNG.Class4:
                    CPNG = "4";
                    CPNGtext = Properties.Resources.Gost55598ClassPNG_Class4;
                    break;
            }

            switch (settings.TypePNG)
            {
                case Gost55598TypePNG.Type1:
                    TPNG = "1";
                    TPNGtext = Properties.Resources.Gost55598TypePNG_Type1;
                    break;
                case Gost55598TypePNG.Type2:
                    TPNG = "2";
                    TPNGtext = Properties.Resources.Gost55598TypePNG_Type2;
                    break;
                case Gost55598TypePNG.Type3:
                    TPNG = "3";
                    TPNGtext = Properties.Resources.Gost55598TypePNG_Type3;
                    break;
                case Gost55598TypePNG.Type4:
                    TPNG = "4";
                    TPNGtext = Properties.Resources.Gost55598TypePNG_Type4;
                    break;
            }

            var Message1 = Properties.Resources.Gost55598ClassPNG + ": " + CPNGtext + ", " + settings.PNGDeterminationMethod;
            subSection.Messages.AddCell(Message1, "R");
            var Message2 = Properties.Resources.Gost55598TypePNGText + ": " + TPNGtext + ", " + Properties.Resources.Gost55598Gost22387;
            subSection.Messages.AddCell(Message2, "R");
            subSection.Messages.AddCell("\n", "R");
            // Digit order: hydrocarbon class, configured class, N2/CO2/O2 class, configured type.
            NSSL = Properties.Resources.Gost55598PNG + ": " + typePNG2 + "." + CPNG + "." + groupPNG2 + "." + TPNG + " " + Properties.Resources.Gost55598_2013;
            subSection.Messages.AddCell(NSSL, "R");


            return subSection;
        }

        /// <summary>
        /// Lists each component name once with its concentration, taken from Conc2 on fallback and
        /// ConcMolar2 otherwise.
        /// </summary>
        private static ReportSubSection PNGCompositionReport(List<PeakWrapper> allPeaks, Gost55598SettingsGost settings, bool noCalc)
        {
            var subSection = new ReportSubSection
            {
                Id = "IndComp",
                Name = Properties.Resources.Gost55598PNGComposition,
                Style = TableStyle.SubSection,
                Table = new ReportTable()
            };

            var round = settings.Round;

            // Collects the distinct names in first-seen order, so rows follow the peak order.
            var pNames = new List<string>();
            foreach (var p in allPeaks)
            {
                pNames.Add(p.Name);
            }
            pNames = pNames.Distinct().ToList();
            var pConc = new List<double>(new double[pNames.Count]);

            // Adds up all peaks sharing a name. After PreparationResult only one peak per name is
            // left, so each total is that single peak's value.
            for (var i = 0; i < pNames.Count; i++)
            {
                foreach (var p in allPeaks)
                {
                    if (p.Name == pNames[i])
                    {
                        if (noCalc)
                        {
                            pConc[i] += p.Conc2.Value;
                        }
                        else
                        {
                            pConc[i] += p.ConcMolar2.Value;
                        }
                    }
                }
            }
            subSection.AddKeyAndSimpleHeader("Component", Properties.Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("Molar", Properties.Resources.Gost55598Mol);

            for (var i = 0; i < pNames.Count; i++)
            {
                var r = new Cells(new Cell(pNames[i], "R"), new Cell(pConc[i], round));
                subSection.Table.Add(r);
            }

            return subSection;
        }

        /// <summary>
        /// Groups peaks by name and keeps only the first peak of each group. Later peaks with the
        /// same name are dropped, not added. Each kept peak gets its primary
        /// Conc/ConcMolar/ConcMass/ConcVolume replaced by new values copied from the matching *2
        /// fields.
        /// </summary>
        private static List<PeakWrapper> PreparationResult(List<PeakWrapper> allPeaks)
        //Не поддерживает двойные имена...
        {
            var all2 = new List<PeakWrapper>();
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                // Finds the first peak in the original list with this name, which is the same as
                // the group's first element.
                var pik = allPeaks.FirstOrDefault(p => p.Name == group.Key);

                if (pik != null)
                {
                    pik.Conc = new DeltaValue { Value = pik.Conc2.Value, Delta = pik.Conc2.Delta };
                    pik.ConcMolar = new DeltaValue { Value = pik.ConcMolar2.Value, Delta = pik.ConcMolar2.Delta };
                    pik.ConcMass = new DeltaValue { Value = pik.ConcMass2.Value, Delta = pik.ConcMass2.Delta };
                    pik.ConcVolume = new DeltaValue { Value = pik.ConcVolume2.Value, Delta = pik.ConcVolume2.Delta };

                    all2.Add(pik);
                }
            }
            return all2;
        }
        /// <summary>
        /// Sums the N2, CO2 and O2 concentrations and writes their text to sumList[2]. It then
        /// returns a class from 1 to 4 based on that sum. Only exact formula strings count, and
        /// peaks with no formula are skipped.
        /// </summary>
        private static double CalcNotHydrocarbonsSum(List<PeakWrapper> allPeaks, List<string> sumList, bool noCalc, string round)
        {
            var s = 0.0;
            foreach (var peak in allPeaks)
            {
                if (peak.ChemFormula != null)
                {
                    if (((peak.ChemFormula.Formula == "N2") | (peak.ChemFormula.Formula == "CO2") | (peak.ChemFormula.Formula == "O2")))
                    {
                        var x2 = peak.Conc2.Value;

                        if (noCalc)
                        {
                            x2 = peak.Conc2.Value;
                        }
                        else
                        {
                            x2 = peak.ConcMolar2.Value;
                        }
                        s = s + x2;
                    }
                }
            }

            // Value below 0.01 is printed with two significant digits ("G2"), otherwise with two
            // decimals ("F2"). The parsed text, not the raw sum, is what gets classified. Example:
            // 8.456 prints "8.46", so value is 8.46 and the class is 3.
            var oldValue = s;
            var value = Math.Round(oldValue);
            var newValue = 1.0;
            // The two conditions cover every non-NaN sum, so the initial Math.Round value is
            // always replaced.
            if (oldValue < 0.01)
            {
                value = Convert.ToDouble(oldValue.ToString("G2"));
                sumList[2] = oldValue.ToString("G2");
            }
            if (oldValue >= 0.01)
            {
                value = Convert.ToDouble(oldValue.ToString("F2"));
                sumList[2] = oldValue.ToString("F2");
            }

            // In unrounded mode only the displayed text changes. The class is still chosen from
            // the rounded value.
            if (round == "R")
            {
                sumList[2] = oldValue.ToString("");
            }




            // Ranges: below 0.01 gives 1, 0.01–7.0 gives 2, 7.01–15.0 gives 3 and 15.01 and up
            // gives 4. With two-decimal values there is no gap between ranges above 0.01.
            if ((value >= 0.01) & (value <= 7.0))
            {
                newValue = 2.0;
            }

            if ((value >= 7.01) & (value <= 15.0))
            {
                newValue = 3.0;
            }

            if (value >= 15.01)
            {
                newValue = 4.0;
            }

            return newValue;
        }

        /// <summary>
        /// Maps the weighted hydrocarbon total to a class. It rounds to an integer first: up to 100
        /// gives 1, 101–200 gives 2, 201–350 gives 3 and 351 or more gives 4. Math.Round rounds
        /// halves to even, so 100.5 becomes 100 and gives class 1, while 150.4 becomes 150 and
        /// gives 2.
        /// </summary>
        private static double DeterminatePNGType(double x)
        {
            var x1 = Math.Round(x);
            var z = 1.0;
            if ((x1 >= 101.0) & (x1 <= 200.0))
            {
                z = 2.0;
            }
            if ((x1 >= 201.0) & (x1 <= 350.0))
            {
                z = 3.0;
            }
            if (x1 >= 351.0)
            {
                z = 4.0;
            }
            return z;
        }

        /// <summary>
        /// For each peak with a molar mass, adds concentration × molar mass × a fixed factor. Peaks
        /// tagged CConst3 (3–4 carbons) go into sum1 and those tagged CConst5 (5 or more) into
        /// sum2. sumList[0] gets sum1 + sum2 and sumList[1] gets sum2 alone. The total is returned
        /// for DeterminatePNGType.
        /// </summary>
        private static double CalcHydrocarbonsSum(List<PeakWrapper> allPeaks, List<string> sumList, bool noCalc, string round)
        {
            var sum1 = 0.0;
            var sum2 = 0.0;

            foreach (var peak in allPeaks)
            {
                // This literal equals Id + MolarMassConst, the same key PeaksCheck tests.
                var mPeak = Convert.ToDouble(peak.Extras.GetExtraValue("Gost55598_2013MolarMass", double.NaN));
                var cConst3 = double.NaN;
                var cConst5 = double.NaN;

                // Only whether the tag exists matters. The stored carbon count is read but not
                // used in the sums.
                var extraByC3 = peak.Extras[Id + CConst3Const];
                if (extraByC3 != null)
                {
                    cConst3 = Convert.ToDouble(extraByC3.Value);
                }
                var extraByC5 = peak.Extras[Id + CConst5Const];
                if (extraByC5 != null)
                {
                    cConst5 = Convert.ToDouble(extraByC5.Value);
                }
                var x2 = peak.Conc2.Value;

                if (noCalc)
                {
                    x2 = peak.Conc2.Value;
                }
                else
                {
                    x2 = peak.ConcMolar2.Value;
                }

                // Untagged peaks, such as methane, ethane or non-hydrocarbons, add nothing even
                // when they have a molar mass.
                if (!Double.IsNaN(mPeak))
                {
                    if (!Double.IsNaN(cConst3))
                    {
                        var sum1Temp = x2 * mPeak;
                        sum1 = sum1 + 0.4157139887757223 * sum1Temp;
                    }


                    if (!Double.IsNaN(cConst5))
                    {
                        var sum2Temp = x2 * mPeak;
                        sum2 = sum2 + 0.4157139887757223 * sum2Temp;
                    }
                }
            }
            var total = sum1 + sum2;

            // "F0" prints whole numbers, so 123.6 shows as "124". The returned total keeps full
            // precision.
            if (round == "R")
            {
                sumList[0] = (sum1 + sum2).ToString("");
                sumList[1] = sum2.ToString("");
            }
            else
            {
                sumList[0] = (sum1 + sum2).ToString("F0");
                sumList[1] = sum2.ToString("F0");
            }

            return total;
        }

        /// <summary>
        /// Tags each peak whose formula text contains both "C" and "H" by its carbon atom count. It
        /// uses CConst3 for 3 or 4 carbons and CConst5 for 5 or more. Peaks with fewer than 3
        /// carbons get no tag. AddOrSet keeps a second call from adding a duplicate entry.
        /// </summary>
        private static void PeaksProcessing(List<PeakWrapper> allPeaks)
        {
            foreach (var peak in allPeaks)
            {
                if (peak.ChemFormula != null && (peak.ChemFormula.Formula.Contains("C") && peak.ChemFormula.Formula.Contains("H")))
                {
                    foreach (var atom in peak.ChemFormula.Atoms)
                    {
                        if (atom.Name == "C")
                        {
                            if (atom.Count >= 3 && atom.Count < 5)
                            {
                                peak.Extras.AddOrSet(new Extra { Key = Id + CConst3Const, Group = Id + CConst3Const, Value = atom.Count });
                            }
                            if (atom.Count >= 5)
                            {
                                peak.Extras.AddOrSet(new Extra { Key = Id + CConst5Const,  Group = Id + CConst5Const, Value = atom.Count });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the caller's list the name of every peak matched by the same "C" and "H" text
        /// test whose molar-mass extra is missing. A non-empty list makes GetReportSection skip the
        /// hydrocarbon sum.
        /// </summary>
        private static void PeaksCheck(List<PeakWrapper> allPeaks, List<string> peaksWithoutMolarMass)
        {
            foreach (var peak in allPeaks)
            {
                if (peak.ChemFormula != null && (peak.ChemFormula.Formula.Contains("C") && peak.ChemFormula.Formula.Contains("H")))
                {
                    if (Double.IsNaN(peak.Extras.GetExtraValue(Id + MolarMassConst, double.NaN)))
                    {
                        peaksWithoutMolarMass.Add(peak.Name);
                    }
                }
            }
            peaksWithoutMolarMass = peaksWithoutMolarMass.Distinct().ToList();
        }

        /// <summary>
        /// Collects the configured parameters into one object, reading them under the name stored
        /// in _calcName. The fallbacks apply only when a parameter is absent.
        /// </summary>
        private static Gost55598SettingsGost GetSettings(CombineSettings settings, string inputDataName)
        {
            // The chromatogram menu source is the only one that hides the determination method
            // column.
            var needMethod = inputDataName != Properties.Resources.MenuChromatograms;
            return new Gost55598SettingsGost
            {
                ShowInputDataTable = CombineBase.GetValue(settings.Calculations, _calcName, ShowInputDataTable, true),
                CalcC5Plus = CombineBase.GetValue(settings.Calculations, _calcName, C5Calc, false),
                ClassPNG = CombineBase.GetValue(settings.Calculations, _calcName, ClassPNG, Gost55598ClassPNG.Class1),
                TypePNG = CombineBase.GetValue(settings.Calculations, _calcName, TypePNG, Gost55598TypePNG.Type1),
                NeedDeterminationMethod = needMethod,
                InputData = inputDataName,
                PNGDeterminationMethod = CombineBase.GetValue(settings.Calculations, _calcName, PNGDeterminationMethod, Properties.Resources.Gost53367_2009),
                Round = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "F4")
            };
        }

    }

    /// <summary>
    /// One row of the indicator table: label, formatted value and method text.
    /// </summary>
    public class ResPNG
    {
        public string Indicator;
        public string Value;
        public string Method;

    }

    /// <summary>
    /// Parameter values resolved once per report by GetSettings and passed to the table builders.
    /// </summary>
    public class Gost55598SettingsGost
    {
        public bool ShowInputDataTable;
        public bool CalcC5Plus;
        public Gost55598ClassPNG ClassPNG;
        public Gost55598TypePNG TypePNG;
        public bool NeedDeterminationMethod;
        public string PNGDeterminationMethod;
        public string InputData;
        public string Round;
    }
}
