/*
 * Builds a report section with a table of component concentrations in mass, molar, gas-volume and
 * liquid-volume form, together with any input or reference-data messages. Components come either
 * from peaks in chromatograms or from another calculation chosen as the input source.
 * GetReportSection drives the whole path. The static fields and the shared MessagesErrors lists
 * carry state between its steps. Errors are reset at the start of each report and read only when
 * the table is built, so CheckInputConcs and RecalcConcs must run before ReportComposition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm2421_2021
    {
        public const string Id = "Astm2421_2021";
        public const int Version = 1;
        const string InputUnitsMol = "Gost34858InputData";
        const string Temperature = "Gost31369MeasurementTemperature";
        const string Pressure = "RRaldeza59Pressure";
        const string IndCompConst = "IndComp";

        /// <summary>
        /// These fields are static, so every call to GetReportSection overwrites them and they keep
        /// the values of the most recent report.
        /// </summary>
        static string _calcName;
        static string _document;
        static List<PeakWrapper> _allPeaks;

        /// <summary>
        /// Returns a new settings object on each call. The input-source parameter offers
        /// chromatograms plus a fixed list of source calculations, and its default of chromatograms
        /// makes GetReportSection compute concentrations from peaks.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
            {
                new Parameter{Name = nameof(CalculationSettings.CommonReference), IsLock = true, Action = ActionId.CommonReference, Value = Resources.CommonEmbedded},
                new Parameter{Name = InputUnitsMol, Value = Resources.MenuChromatograms,
                           Values = new List<string>{
                               Resources.MenuChromatograms, Resources.En27941DinEn,
                                Resources.En27941, Resources.Iso6974_2000, Resources.Gost10679_2019, Resources.Gost31369_2008,
                                Resources.Gost31369_2021, Resources.Gost31371_7_2020, Resources.En27941Gost, Resources.Gost33012_2014b,
                                Resources.Gost54484_2011, Resources.Gost57975_1_2017, Resources.En27941Dstu, Resources.Mi131_2014_18560,
                                Resources.Mvi263_12, Resources.RRaldeza59_2010, Resources.MI_313939_31_665_2023
                            }, Action = ActionId.IndCompConc, IsLock = true },
                new Parameter{Name = nameof(CalculationSettings.CommonConcType), Value = Gost34858ConcType.Molar},//концентрация
                new Parameter{Name = nameof(CalculationSettings.CommonConcUnit), Value = ConcUnit.Percent},//единица измерения концентрации в %
                new Parameter{Name = nameof(CalculationSettings.CommonRounding), IsLock = true, Action = ActionId.Rounding, Value = "F4"},//округление результатов
                new Parameter{Name = Temperature,
                             Value = "15,6°С (60°F)", IsLock = true}, //температура измерения
                new Parameter{Name = Pressure, Value = 101.325, IsLock = true}, //давление измерения при температуре Temperature
                new Parameter{Name = nameof(CalculationSettings.CommonNewPdfPage), Value = true},
            }
            };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            _document = CombineHelper.GetName(_calcName);
            var section = new ReportSection
            {
                Id = Id,
                Name = _document,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
            };
            // Errors are reset per report, RefError included, so a value from an earlier
            // run cannot reach this report.
            MessagesErrors.InputDataErrors = new List<string>();
            MessagesErrors.RefError = null;
            // With no chromatogram selected, the section holds only the not-selected message and
            // gets no settings table.
            if (data.Package.Chromatogram.Number == 0)
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);

            var inputData = CombineBase.GetValue<string>(settings.Calculations, _calcName, InputUnitsMol, "");
            bool allPeaksNull;
            _allPeaks = CombineHelper.GetInputData(data, inputData, out allPeaksNull);
            // A null or empty result falls back to every peak from calibration and sample
            // chromatograms.
            if (_allPeaks == null || _allPeaks.Count < 1)
                _allPeaks = DataPreparation.GetAllPeaks(data, settings, ChromFilter.CalibrationsAndSamples);
            // Reference data is loaded onto the peaks here because RecalcConcs later needs
            // MolarMass and RelDens on each component.
            string[] brief = { "MolarMass", "Extras", "Formula" };
            CombineHelper.GetReferenceData(data,
                settings.Calculations, Id, _calcName, brief, _allPeaks, true);

            var calculationSettings = Gost34858_2022.GetSettings(settings, _calcName);

            // The InputData text is searched for the chromatogram option. Peaks get concentrations
            // computed only in that case; otherwise the values come from the source and are
            // checked by CheckInputConcs.
            if (calculationSettings.InputData.Contains(Resources.MenuChromatograms))
                Gost34858_2022.CalcConcentrations(_allPeaks, calculationSettings);

            var peakComponents = Gost34858_2022.GetComponents(_allPeaks, Id);

            if (!calculationSettings.InputData.Contains(Resources.MenuChromatograms))
                CheckInputConcs(peakComponents, calculationSettings);

            // Scale for Normalization: 100 when results are in percent, 1 for any other unit such
            // as part of one.
            int x = calculationSettings.Units == ConcUnit.Percent ? 100 : 1;

            peakComponents = Gost34858_2022.Normalization(peakComponents, x);
            // RecalcConcs derives the other columns from the configured one, so it runs between
            // two Normalization calls with the same scale x: the first acts on the input values,
            // the second on the converted ones.
            peakComponents = RecalcConcs(peakComponents, calculationSettings);
            peakComponents = Gost34858_2022.Normalization(peakComponents, x);
            Gost34858_2022.SumProcess(peakComponents, calculationSettings, x); //групповые суммы и суммы дополнительных компонентов
            // The overall sum row is appended after SumProcess, so it is the last row of the
            // table.
            peakComponents = AddSums(peakComponents);

            // The settings table comes before the composition table in the section.
            section.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName));
            section.SubSections.Add(ReportComposition(peakComponents, calculationSettings));

            return section;
        }

        /// <summary>
        /// Adds one row whose four concentration columns are plain totals over every entry already
        /// in the list, whatever added it. The list is changed in place and also returned. Example:
        /// molar values 60 and 40 add 100 to the molar value the sum row starts with from
        /// CreateAdditionalComponent.
        /// </summary>
        public static List<Gost34858Component> AddSums(List<Gost34858Component> peakComponents)
        {
            var sumPeakComponent = Gost34858_2022.CreateAdditionalComponent(Resources.CommonSum);
            foreach (var peak in peakComponents)
            {
                sumPeakComponent.MolarConc += peak.MolarConc;
                sumPeakComponent.MassConc += peak.MassConc;
                sumPeakComponent.LiqConc += peak.LiqConc;
                sumPeakComponent.GasConc += peak.GasConc;
            }
            peakComponents.Add(sumPeakComponent);
            return peakComponents;
        }

        /// <summary>
        /// Fills in the three columns not given by settings.Conc from the given one, using
        /// MolarMass, RelDens and the factor L derived from them. A Conc outside the four handled
        /// types leaves only L set. Components with a NaN MolarMass or RelDens are named in
        /// RefError, which replaces any earlier RefError.
        /// </summary>
        public static List<Gost34858Component> RecalcConcs(List<Gost34858Component> peakComponents, Gost34858SettingsGost settings)
        {
            var nanNames = new List<string>();
            foreach (var comp in peakComponents)
            {
                // L is set for every component before the branch because the molar, gas and liquid
                // conversions use it; a NaN MolarMass or RelDens makes L NaN as well.
                comp.L = comp.MolarMass / comp.RelDens * 4.22526889336408e-5;
                if (double.IsNaN(comp.MolarMass) | double.IsNaN(comp.RelDens))
                    nanNames.Add(comp.Name);
                if (settings.Conc == Gost34858ConcType.Molar)
                {
                    // Example for molar input: MolarConc 2 with MolarMass 16 gives MassConc 32,
                    // GasConc 2 and LiqConc 2 × L.
                    comp.MassConc = comp.MolarConc * comp.MolarMass;
                    comp.GasConc = comp.MolarConc;
                    comp.LiqConc = comp.MolarConc * comp.L;
                }
                else if (settings.Conc == Gost34858ConcType.Mass)
                {
                    comp.MolarConc = comp.MassConc / comp.MolarMass;
                    // Mass input gives the molar and gas columns the same value, MassConc /
                    // MolarMass; the liquid column uses RelDens directly, not L.
                    comp.GasConc = comp.MassConc / comp.MolarMass;
                    comp.LiqConc = comp.MassConc / comp.RelDens;
                }
                else if (settings.Conc == Gost34858ConcType.Gas)
                {
                    comp.MolarConc = comp.GasConc;
                    comp.MassConc = comp.GasConc * comp.MolarMass;
                    comp.LiqConc = comp.GasConc * comp.L;
                }
                else if (settings.Conc == Gost34858ConcType.Liq)
                {
                    // Liquid input undoes the L factor for both the molar and gas columns, so
                    // those two come out equal.
                    comp.MolarConc = comp.LiqConc / comp.L;
                    comp.MassConc = comp.LiqConc * comp.RelDens;
                    comp.GasConc = comp.LiqConc / comp.L;
                }
            }
            if (nanNames.Count > 0)
                MessagesErrors.RefError = string.Format(Resources.AstmD2421NoRefData, string.Join(", ", nanNames));
            return peakComponents;
        }

        /// <summary>
        /// Checks each input source only for the columns it supplies. Every NaN in one of those
        /// columns adds that column's lower-cased header to nanNames, not the component name. A
        /// settings.Conc outside the supplied columns adds the bad-input message. Example: a
        /// Gost31369 source with Conc set to Liq is reported as bad input, since that branch
        /// accepts only molar, mass and gas.
        /// </summary>
        public static void CheckInputConcs(List<Gost34858Component> peakComponents, Gost34858SettingsGost settings)
        {
            var nanNames = new List<string>();
            // These sources are checked for the molar column only, so any Conc other than Molar is
            // rejected.
            if (settings.InputData == Resources.Iso6974_2000 | settings.InputData == Resources.Gost31371_7_2020 | settings.InputData == Resources.Mvi263_12 | settings.InputData == Resources.RRaldeza59_2010 | settings.InputData == Resources.MI_313939_31_665_2023)
            {
                foreach (var comp in peakComponents)
                {
                    if (double.IsNaN(comp.MolarConc))
                        nanNames.Add(Resources.Gost34858RepColMol.ToLower());
                }
                if (settings.Conc != Gost34858ConcType.Molar)
                    MessagesErrors.InputDataErrors.Add(Resources.AstmD2421BadInputData);
            }
            else if (settings.InputData == Resources.Gost10679_2019)
            {
                foreach (var comp in peakComponents)
                {
                    if (double.IsNaN(comp.MolarConc))
                        nanNames.Add(Resources.Gost34858RepColMol.ToLower());
                    if (double.IsNaN(comp.MassConc))
                        nanNames.Add(Resources.Gost34858RepColMass.ToLower());
                    if (double.IsNaN(comp.LiqConc))
                        nanNames.Add(Resources.Gost34858RepColVolLiq.ToLower());
                }
                if (settings.Conc != Gost34858ConcType.Molar & settings.Conc != Gost34858ConcType.Mass & settings.Conc != Gost34858ConcType.Liq)
                    MessagesErrors.InputDataErrors.Add(Resources.AstmD2421BadInputData);
            }
            else if (settings.InputData == Resources.Gost31369_2008 | settings.InputData == Resources.Gost31369_2021)
            {
                foreach (var comp in peakComponents)
                {
                    if (double.IsNaN(comp.MolarConc))
                        nanNames.Add(Resources.Gost34858RepColMol.ToLower());
                    if (double.IsNaN(comp.MassConc))
                        nanNames.Add(Resources.Gost34858RepColMass.ToLower());
                    if (double.IsNaN(comp.GasConc))
                        nanNames.Add(Resources.Gost34858RepColVolGas.ToLower());
                }
                if (settings.Conc != Gost34858ConcType.Molar & settings.Conc != Gost34858ConcType.Mass & settings.Conc != Gost34858ConcType.Gas)
                    MessagesErrors.InputDataErrors.Add(Resources.AstmD2421BadInputData);
            }
            else
            {
                // Any source not matched above is checked for the molar and mass columns.
                foreach (var comp in peakComponents)
                {
                    if (double.IsNaN(comp.MolarConc))
                        nanNames.Add(Resources.Gost34858RepColMol.ToLower());
                    if (double.IsNaN(comp.MassConc))
                        nanNames.Add(Resources.Gost34858RepColMass.ToLower());
                }
                if (settings.Conc != Gost34858ConcType.Molar & settings.Conc != Gost34858ConcType.Mass)
                    MessagesErrors.InputDataErrors.Add(Resources.AstmD2421BadInputData);
            }

            //удаление повторяющихся и общий текст
            MessagesErrors.InputDataErrors = MessagesErrors.InputDataErrors.Distinct().ToList();
            // Several components with NaN in the same column collapse to one mention of that
            // column in the final message.
            nanNames = nanNames.Distinct().ToList();
            if (nanNames.Count > 0)
                MessagesErrors.InputDataErrors.Add(string.Format(Resources.AstmD2421NoInputData, string.Join(", ", nanNames)));
        }

        /// <summary>
        /// Column headers are unit labels for part of one and percent labels otherwise. Rows list
        /// mass, molar, gas and liquid in that order. After the rows, the input errors and then
        /// RefError are added as messages.
        /// </summary>
        static ReportSubSection ReportComposition(List<Gost34858Component> peakComponents, Gost34858SettingsGost settings)
        {
            List<string> columns;
            if (settings.Units == ConcUnit.PartOfOne)
                columns = new List<string> { Resources.CommonComponent, Resources.AstmD2421UnitMass, Resources.AstmD2421UnitMolar, Resources.AstmD2421UnitGas, Resources.AstmD2421UnitLiq };
            else
                columns = new List<string> { Resources.CommonComponent, Resources.AstmD2421PercMass, Resources.AstmD2421PercMolar, Resources.AstmD2421PercGas, Resources.AstmD2421PercLiq };
            var result = new ReportSubSection
            {
                Id = IndCompConst,
                Name = Resources.CommonNormalizedComposition,
                Style = TableStyle.NumberedColumns,
                IsNumerableMessages = false,
                SimpleHeaders = columns,
                Table = new ReportTable(),
            };
            var cellStyle = CellStyle.Normal;
            var fractionStyle = CellStyle.BorderedCenterNumber;

            // settings.Round is passed as each numeric cell's digits argument.
            var digits = settings.Round;

            foreach (var peak in peakComponents)
            {
                // A group entry switches both the name style and the number style to bold.
                if (peak.IsGroup)
                {
                    cellStyle = CellStyle.Bold;
                    fractionStyle = CellStyle.Bold;
                }
                var calc = new Cells(
                        new Cell(peak.Name, cellStyle, "R"),
                        new Cell(peak.MassConc, fractionStyle, digits),
                        new Cell(peak.MolarConc, fractionStyle, digits),
                        new Cell(peak.GasConc, fractionStyle, digits),
                        new Cell(peak.LiqConc, fractionStyle, digits));
                result.Table.Add(calc);
            }
            // добавление вывода ошибок если они есть.
            if (MessagesErrors.InputDataErrors != null && MessagesErrors.InputDataErrors.Count > 0)
            {
                // These are the messages CheckInputConcs added and deduplicated for this report.
                foreach (var err in MessagesErrors.InputDataErrors)
                { result.Messages.AddCell(err, "R"); }
            }
            if (MessagesErrors.RefError != null)
                result.Messages.AddCell(MessagesErrors.RefError, "R");
            return result;
        }
    }
}
