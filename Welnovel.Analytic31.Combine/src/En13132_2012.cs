/*
 * Builds one report section that checks repeatability of component concentrations across several
 * chromatogram runs. GetReportSection drives the process. It stores the calculation name in the
 * shared static _calcName, which the helpers read for their settings lookups, so it must run
 * before them. It then loads reference data and trims the reference error message. GetPeakWrappes
 * groups the peaks by component name and attaches each run's density. Calc converts between mass
 * and volume concentrations, averages them, takes their range and looks up a limit for each
 * component. TableReport renders the mass and volume tables from that result, each followed by a
 * list of internal standards.
 */
namespace Welnovel.Analytic31.Combine.Calculations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using Chromatogram.Model;
    using Base;
    using CalculationSettings = Welnovel.Analytic31.Combine.Base.CalculationSettings;
    using CommonClasses;
    using Properties;
    using ReportHelper;

    public class En13132_2012
    {
        /// <summary>
        /// Limits by concentration band, with Min exclusive and Max inclusive, searched first match
        /// first using the component's average. An average of 1.0 falls in (0.0999999, 1] with
        /// limit 0.05, and 1.2 falls in (1, 3] with limit 0.1. An average of 0.1 is still included
        /// because 0.1 &gt; 0.0999999. An average at or below that value, or above 15, matches no
        /// row, so the limit becomes NaN and the report shows no normative.
        /// </summary>
        static readonly En13132Norm[] _en13132Norms = new[]
        {
            new En13132Norm {Min = 0.0999999, Max = 1, Norm = 0.05},
            new En13132Norm {Min = 1, Max = 3, Norm = 0.1},
            new En13132Norm {Min = 3, Max = 5, Norm = 0.1},
            new En13132Norm {Min = 5, Max = 7, Norm = 0.2},
            new En13132Norm {Min = 7, Max = 9, Norm = 0.2},
            new En13132Norm {Min = 9, Max = 11, Norm = 0.2},
            new En13132Norm {Min = 11, Max = 13, Norm = 0.3},
            new En13132Norm {Min = 13, Max = 15, Norm = 0.3}
        };

        /// <summary>
        /// Single band for the averaged oxygen mass, (1.4999999, 3] with limit 0.08. Any oxygen
        /// average outside it is reported with no normative.
        /// </summary>
        static readonly En13132Norm[] _en13132NormsOxy = new[]
        {
            new En13132Norm { Min = 1.4999999, Max = 3, Norm = 0.08 }
        };

        public const string Id = "En13132_2012";
        public const int Version = 1;
       
        /// <summary>
        /// Settings key that chooses whether the measured concentration is read as mass or as
        /// volume.
        /// </summary>
        const string En13132ConcTypeKey = "En13132ConcType";
        /// <summary>
        /// Extra key under which GetPeakWrappes stores each run's density on its peaks. Calc and
        /// FindStandards read it back from there.
        /// </summary>
        const string En13132DensityConst = "315Density";
        /// <summary>
        /// Extra key read from each chromatogram to get that run's density.
        /// </summary>
        public const string DensityConst = "Density";
        public const string OxygenTotalConst = "OxygenTotal";
        public const string CommonReportSections = "CommonReportSections";
        private const double MassOxygenAtom = 15.9994;
        /// <summary>
        /// Set by GetReportSection and read by TableReport, Calc and CorrectionErrorMessage, so
        /// those only see the right settings after GetReportSection has run.
        /// </summary>
        static string _calcName;


        public static CalculationSettings DefaultSettings()
        {
            // Default parameter set: the reference and rounding entries are locked, and the
            // concentration type starts as mass with all report sections shown.
            return new CalculationSettings
               {
                   Id = Id,
                   Version = 12,
                   IsActive = true,
                   IsEnabled = true,
                   Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>
                                    {
                                        new Parameter
                                        {
                                            // GetCalculationSettingsForReport marks this value as
                                            // changed or original by comparing it with
                                            // Resources.CommonEmbedded.
                                            Name = "CommonReference",
                                            IsLock =true,
                                            Action = ActionId.ListReference,
                                            Value = Resources.CommonEmbedded
                                        },
                                        new Parameter
                                        {
                                            Name = En13132ConcTypeKey,
                                            Value = En13132ConcType.Mass
                                        },
                                        new Parameter
                                        {
                                            Name = CommonReportSections,
                                            Value = Resources.CommonReportShowAll,
                                            Values = new List<string> {Resources.En13132Chroms, Resources.En13132Mass, Resources.En13132Volume},
                                            Action = ActionId.ListCorrectIntMultiple
                                        },
                                        new Parameter
                                        {
                                            Name = "CommonRounding",
                                            Value = "F3",
                                            Action = ActionId.ListStringRounding,
                                            IsLock = true,
                                        },
                                        new Parameter
                                        {
                                            Name = "CommonNewPdfPage",
                                            Value = true
                                        },
                                        new Parameter
                                        {
                                            Name=  Resources.DhaKeys,
                                            Value = En13132Keys.Empty,
                                        }
                                    }
               };
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must be stored first because every helper called below looks up its settings by this
            // name.
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // A chromatogram number of 0 is treated as nothing selected, and an empty section is
            // returned before any calculation.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var allPeaks = data.AllPeaks;
            
            // Names the reference fields requested for the peaks. Calc later reads the formula and
            // extras from the peaks.
            var commonFilters = new[]
            {
                "Formula",
                "Temperatures2AbsoluteDensities",
                "Extras"
            };

            // Runs before CorrectionErrorMessage, which reads the reference error extra under
            // _calcName, and before Calc, which reads formulas and extras from these peaks.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, commonFilters,
                                            allPeaks, true);

            reportSection.AddSubSection(CombineHelper.CheckRefComponents(settings, Id, _calcName, new List<PeakWrapper>[] { allPeaks }));

            // Trims the reference error text before AddErrors2ReportSection reports it further
            // down.
            CorrectionErrorMessage(data, allPeaks);
            var peakWrList = GetPeakWrappes(data, settings, allPeaks);
            // Calc fills the per-run and per-component values in place, so both table passes below
            // share one result.
            var res = Calc(settings, peakWrList);
            bool showChrom = false, showMass = false, showVolume = false;
            // An empty default leaves every show flag false, so only the settings table and errors
            // are emitted.
            var reportSections = CombineBase.GetValue(settings.Calculations, _calcName,CommonReportSections, "");

            // The setting may hold either the raw key or its localized text for show all.
            // Otherwise each section is chosen by a substring match. A value containing the
            // chromatogram and mass captions, for example, shows those two sections but not the
            // volume one.
            if (reportSections == "CommonReportShowAll" || reportSections == Resources.CommonReportShowAll)
            {
                showChrom = true; showMass = true; showVolume = true;
            }
            else
            {
                if (reportSections.Contains(Resources.En13132Chroms))
                {
                    showChrom = true;
                }

                if (reportSections.Contains(Resources.En13132Mass))
                {
                    showMass = true;
                }

                if (reportSections.Contains(Resources.En13132Volume))
                {
                    showVolume = true;
                }
            }

            //Technique and method parameters
            reportSection.AddSubSection(GetCalculationSettingsForReport(settings, Id));

            if (showChrom)
            {
                reportSection.AddSubSection(OutputChromatograms(data));
            }

            if (showMass)
            {
                // Each TableReport call returns two subsections, the result table and the internal
                // standard list, and both are added in that order.
                foreach (var item in TableReport(data, true, res, settings))
                {
                    reportSection.AddSubSection(item);
                }
            }

            if (showVolume)
            {
                foreach (var item in TableReport(data, false, res, settings))
                {
                    reportSection.AddSubSection(item);
                }
            }

            // Errors are appended after the tables so they appear at the end of the section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);

            CombineBase.OutputTestData(data, settings.IsTestMode, allPeaks, Id, "");
            // Publishes the peaks, now carrying the density extras, under this calculation's name.
            data.AddAllPeaksResult(_calcName, allPeaks);
            return reportSection;
        }

        static ReportSubSection OutputChromatograms(CombineData data)
        {
            // One row per chromatogram in number order. Each row holds the analysis date, "#" with
            // the number, and the sample name, shown under three empty headers.
            var table = new ReportTable();
            foreach (var chromatogram in data.Package.AllChromatograms.OrderBy(c => c.Number).ToList())
            {
                var cells = Cells.Get(string.Format("{0:yyyy-MM-dd HH:mm:ss}", chromatogram.AnalyseDate) + " ",
                                      string.Format("#{0}",chromatogram.Number), chromatogram.Sample.Name);
                table.Add(cells);
            }

            return new ReportSubSection
            {
                Id = "CalcChr",
                Name = Resources.En13132Chroms,
                IsNumerableMessages = false,
                Table = table,
                SimpleHeaders = new List<string> { string.Empty, string.Empty, string.Empty },
                Style = TableStyle.ReportFormat,
                IsColSpan = true
            };
        }
        //Mass and Volume Reports
        static List<ReportSubSection> TableReport(CombineData data, bool isMassTable, Res res, CombineSettings settings)
        {
            // Builds the result table for one unit, either mass or volume as chosen by
            // isMassTable, and then a separate table listing the internal standards. Both values
            // and formatting come from the Res produced by Calc and the rounding format string.
            var reportList = new List<ReportSubSection>();
            var rounding = CombineBase.GetValue(settings.Calculations, _calcName, "CommonRounding", "");
            var units = isMassTable ? Resources.En13132ConcType_Mass.ToLower() : Resources.En13132ConcType_Volume.ToLower();
            var store = isMassTable ? Resources.En13132ConcType_Mass.ToLower() : Resources.En13132ConcType_Volume.ToLower();
            var resultCaption = isMassTable ? Resources.En13132ResultMass : Resources.En13132ResultVolume;
            var nameSectionId = isMassTable ? "IndCompMass" : "IndCompVol";
            var concName = Resources.CommonConcentration + ", " + units;
            var averageName = Resources.CommonAverage + ", " + store;

            var reportSubSection = new ReportSubSection
                                       {
                                           Id = nameSectionId,
                                           Name = resultCaption,
                                           Style = TableStyle.ReportCompRecFormat, 
                                           SimpleHeaders = new List<string>(),
                                           AdditionalHeaders = new List<string>(),
                                           Table = new ReportTable(),
                                           Messages = new Cells(),
                                           IsNumerableMessages = false
                                       };

            // Sorted by number, matching the ChromNumber order that GetPeakWrappes gives each
            // component's runs, so the per-run columns line up with these headers.
            var chromatograms = data.Package.AllChromatograms.OrderBy(c => c.Number).ToArray();
            
            // AdditionalHeaders repeats the concentration caption once per chromatogram, while
            // SimpleHeaders uses "#number" per run when there is more than one run.
            reportSubSection.AdditionalHeaders.Add(Resources.CommonComponent);
            reportSubSection.AdditionalHeaders.AddRange(Enumerable.Repeat(concName, chromatograms.Length));
            reportSubSection.AdditionalHeaders.Add(averageName);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonRange);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonNormative);
            reportSubSection.AdditionalHeaders.Add(Resources.CommonAcceptability);

            reportSubSection.SimpleHeaders.Add(Resources.CommonComponent);

            if (chromatograms.Length>1)
            {
                reportSubSection.SimpleHeaders.AddRange(chromatograms.Select(c => string.Format("#{0}", c.Number)));
            }
            else
            {
                reportSubSection.SimpleHeaders.Add(concName);
            }

            reportSubSection.SimpleHeaders.Add(averageName);
            reportSubSection.SimpleHeaders.Add(Resources.CommonRange);
            reportSubSection.SimpleHeaders.Add(Resources.CommonNormative);
            reportSubSection.SimpleHeaders.Add(Resources.CommonAcceptability);

            // Sum of the shown components' averages, written in the total row under the average
            // column.
            var totalRec = 0.0; 
            var m = new MessagesStDen { Standards = new List<string>(), Densities = new List<string>() };
            var isMassPercent = CombineBase.GetValue<En13132ConcType>(settings.Calculations, _calcName, En13132ConcTypeKey, En13132ConcType.Mass) == En13132ConcType.Mass;
            // The standards are taken from the runs of the first shown component. If no component
            // is shown, that argument is null and the standards list stays empty.
            m = FindStandards(res.PeaksWr, res.PeaksWr.FirstOrDefault(s => s.Show), isMassPercent, m);

            foreach (var pWr in res.PeaksWr.Where(s => s.Show))
            {
                var name = pWr.Name;
                // The rounding setting is a numeric format string. With "F3", 1.23456 renders as
                // "1.235".
                var averValue = isMassTable ? pWr.AverageMass.ToString(rounding) : pWr.AverageVolume.ToString(rounding);
                var rangeValue = isMassTable ? pWr.RangeMass.ToString(rounding) : pWr.RangeVolume.ToString(rounding);
                var normMaxValue = "";
                // Calc stores NaN when the average falls in no band. That case prints "-", and its
                // acceptability text is replaced below.
                var nMaxValue = (isMassTable ? pWr.NormMass : pWr.NormVolume);

                normMaxValue = double.IsNaN(nMaxValue) ? "-" : nMaxValue.ToString();

                var acceptabilityValue = isMassTable ? pWr.AcceptabilityMass : pWr.AcceptabilityVolume;
                
                if (double.IsNaN(nMaxValue))
                {
                    acceptabilityValue = Resources.En13132NoNormative;
                }

                var cells = new Cells(new Cell(name, "R"));
                totalRec += isMassTable ? pWr.AverageMass : pWr.AverageVolume;

                // One cell per run, placeholder runs added by GetPeakWrappes included, so each row
                // has the same number of run cells as the header.
                foreach (PeakWrapper item in pWr.PeaksValues)
                {
                    var concValue = "0";

                    // If reading the value throws, the cell keeps "0".
                    try
                    {
                        concValue = isMassTable ? item.ConcMass.Value.ToString(rounding) : item.ConcVolume.Value.ToString(rounding);
                    }
                    catch { }

                    cells.AddCell(concValue);
                }

                cells.AddCell(averValue);
                cells.AddCell(rangeValue);
                cells.AddCell(normMaxValue);
                cells.AddCell(acceptabilityValue);
                reportSubSection.Table.Add(cells);
            }
            //Total Row
            var totalRow = new Cells(new Cell(Resources.En13132Total, CellStyle.Bold, "R"));
            // Blank cells under every run column push the total into the average column. The three
            // cells after it cover range, norm and acceptability.
            for (int i = 0; i < chromatograms.Length; i++)
            {
                totalRow.AddCell("", CellStyle.Left);
            }

            totalRow.AddCell(totalRec, CellStyle.Bold, rounding);
            totalRow.AddCell("", CellStyle.Left);
            totalRow.AddCell("", CellStyle.Left);
            totalRow.AddCell("", CellStyle.Left);
            reportSubSection.Table.Add(totalRow); 
            
            // Entries without a chromatogram id are dropped. The result is stored back into res,
            // so the second table pass gets the same list.
            res.PeaksOxy = res.PeaksOxy.Where(ch => ch.ChromId != null).OrderBy(c => c.ChromId).ToList();

            var chromGrouping = res.PeaksOxy.GroupBy(ch => ch.ChromId);

            var averageRowName = Resources.En13132OxygenMass;

            var oxyFirst = new List<double>();
            var averageRow = new Cells(new Cell(averageRowName, "R"));

            // One cell per chromatogram id with the sum of all components' oxygen parts in that
            // run. The same mass-based oxygen values are used in both the mass and volume tables.
            foreach (var oxyNumbers in chromGrouping)
            {
                averageRow.AddCell(oxyNumbers.Sum(oP => oP.OxygenPart).ToString(rounding));
                oxyFirst.Add(oxyNumbers.Sum(oP => oP.OxygenPart));
            }

            if (oxyFirst.Count > 0)
            {
                // For example, run sums 2.1 and 2.3 give an average of 2.2 and a range of 0.2. The
                // average falls in (1.4999999, 3] with limit 0.08, and 0.2 > 0.08 gives the
                // not-acceptable result.
                var averOxy = oxyFirst.Sum() / oxyFirst.Count;
                var rangeValueOxy = Math.Abs(oxyFirst.Max() - oxyFirst.Min());
                var nNum = _en13132NormsOxy.FirstOrDefault(n => averOxy > n.Min && averOxy <= n.Max);
                var nMax = nNum != null ? (double?)nNum.Norm : null;

                // With no band, the comparison against NaN is false. That result is then
                // overwritten with the no-normative text.
                var acceptabilityValueOxy = CombineHelper.GetAcceptability(rangeValueOxy <= (nMax ?? double.NaN));
                // Invariant culture keeps the decimal point regardless of the current culture.
                var normMaxValueOxy = nMax != null ? nMax.Value.ToString(CultureInfo.InvariantCulture) : "-";

                if (nMax == null)
                {
                    acceptabilityValueOxy = Resources.En13132NoNormative;
                }

                averageRow.AddCell(averOxy, CellStyle.Left, rounding);
                averageRow.AddCell(rangeValueOxy, CellStyle.Left, rounding);
                averageRow.AddCell(normMaxValueOxy, CellStyle.Left);
                averageRow.AddCell(acceptabilityValueOxy,CellStyle.Left);
                reportSubSection.Table.Add(averageRow);
            }

            reportList.Add(reportSubSection);

            var reportStdSection = new ReportSubSection
            {
                Id = nameSectionId,
                Name = "",
                Style = TableStyle.ReportFormat,
                IsNumerableMessages = false,
                SimpleHeaders = new List<string>(),
                IsColSpan = true,
                Table = new ReportTable(),
                Messages = new Cells(),
            };

            // 31 blank headers match the 31 cells of each row below: caption, standard text, 28
            // spacers and density.
            reportStdSection.SimpleHeaders.AddRange(Enumerable.Repeat(String.Empty, 31));        

            // Standards and Densities are parallel lists that FindStandards fills in pairs, so
            // index i refers to the same peak in both.
            for (int i = 0; i < m.Standards.Count; i++)
            {
                var istdMass = "";
                // Only the first row carries the internal standard caption; later rows leave it
                // blank.
                if (i == 0)
                {
                    istdMass = string.Format(Resources.En13132Istd, "");
                }

                var trStd = new Cells(new Cell(istdMass, CellStyle.Left));
                trStd.AddCell(m.Standards[i], CellStyle.Left);

                for (int j = 0; j < 28; j++)
                {
                    trStd.AddCell("", CellStyle.Left);
                }

                trStd.AddCell(m.Densities[i], CellStyle.Left);

                reportStdSection.Table.Add(trStd);
            }

            reportList.Add(reportStdSection);

            return reportList;
        }

        static ReportSubSection GetCalculationSettingsForReport(CombineSettings settings, string id, string[] exclude = null)
        {
            // These parameters control layout or keys, not the calculation, so they are left out
            // of the settings table. The caller can add more names through exclude.
            List<string> excludeParams = new List<string> { "CommonNewPdfPage", CommonReportSections, Resources.DhaKeys }; 
           
            if (exclude != null)
            {
                excludeParams.AddRange(exclude);
            }

              var reportSubSection = new ReportSubSection
                        {
                            Name = Resources.CommonSettings,
                            Style = TableStyle.ReportNoHeaders
                        };

            // Looks the settings up by id rather than by _calcName. When none is found, the
            // section is returned with no table.
            var currentSettings = settings.Calculations.FirstOrDefault(c => c.Id == id);
            if (currentSettings == null)
            {
                return reportSubSection;
            }

            var table = new ReportTable();
            foreach (Parameter item in currentSettings.Parameters.Where(p => !excludeParams.Contains(p.Name)))
            {
                var props = GetParamsAsStringList(item);

                // Parameters with no displayable value are skipped. This includes enums whose
                // EnumString has no resource, because the value becomes null.
                if (props.Count < 2 || string.IsNullOrEmpty(props[1])) continue;
                if (props[0] == Resources.CommonReference)
                {
                    // Appends a changed or original marker, depending on whether the reference
                    // differs from the embedded one.
                    props[1] += props[1] != Resources.CommonEmbedded ? Resources.CommonReferenceChanged : Resources.CommonReferenceOriginal;
                }
                table.Add(new Cells(props.ToArray()));
            }

            reportSubSection.Table = table;

            return reportSubSection;
        }

        //Calculations settings for report
        static List<string> GetParamsAsStringList(Parameter param)
        {
            // The first entry is the localized parameter name, and the second is its localized or
            // formatted value.
            var result = new List<string> { Resources.ResourceManager.GetString(param.Name) };

            var value = string.Empty;

            // Enum values, such as the concentration type, match none of the typed cases and fall
            // to default, where their EnumString is localized.
            switch (param.Value)
            {
                case int i:
                    value = i.ToString();
                    break;
                case double d:
                    value = d.Round("F3");
                    break;
               case string r:
                   value = r;
                    break;
                case bool b:
                    value = b ? Resources.CommonYes : Resources.CommonNo;
                    break;
                default:
                    if (!string.IsNullOrEmpty(param.EnumString))
                    {
                        value = Resources.ResourceManager.GetString(param.EnumString);
                    }

                    break;
            }

            // Puts a space after every comma and then collapses doubled spaces. "a,b" becomes "a,
            // b", and "a, b" first becomes "a,  b" and then "a, b". A null value passes through as
            // null.
            result.Add(value?.Replace(",", ", ").Replace("  ", " "));
            return result;
        }

        static MessagesStDen FindStandards(List<PeakWr> peaks, PeakWr pks, bool isMassPercentSettings, MessagesStDen messageStDens)
        {
            List<PeakWrapper> listIStd = new List<PeakWrapper>();
            // Builds one "Standard ChromId" string per run of the given component. These name the
            // internal standard used in each run.
            var standards = pks?.PeaksValues?.Select(s => s.Standard + " " + s.ChromId).ToList();

            if (standards != null && standards.Count > 0)
            {
                // Matching is by substring. A component is taken when its name occurs in a
                // standard string, and then only its runs whose ChromId occurs in that same string
                // are kept.
                foreach (var allPeaksWr in peaks)
                {
                    //Внутренние Стандарты
                    foreach (var ISTDs in standards.Where(s => s.Contains(allPeaksWr.Name)))
                    {
                        listIStd.AddRange(allPeaksWr.PeaksValues.Where(p => ISTDs.Contains(p.ChromId)));
                    }
                }
            }

            // Sorted by standard name so the list order does not depend on component order.
            listIStd = listIStd.OrderBy(s => s.Standard).ToList();
            if (listIStd.Count > 0)
            {
                foreach (var item in listIStd)
                {
                    // The unit follows the concentration type setting, not the table being drawn,
                    // so both tables show the same unit text.
                    var nomMeasureUnit = !isMassPercentSettings ? Resources.En13132Volume.ToLower() : Resources.En13132Mass.ToLower();

                    var messageEtalon = "#" + item.ChromNumber + " " + item.Name + " " + item.ConcStandard.Value + " " + nomMeasureUnit;
                    var messageDensity = "-";

                    try {
                        // A missing key yields null, which prints as empty text. An exception
                        // leaves "-".
                        messageDensity = item.Extras.FirstOrDefault(s => s.Key == En13132DensityConst)?.Value.ToString();
                    }
                    catch { }

                    messageDensity = Resources.En13132DensitySample + " " + messageDensity + " " +
                                     Resources.Gost31369DensityAbsSi;
                    
                    messageStDens.Standards.Add(messageEtalon);
                    messageStDens.Densities.Add(messageDensity);
                }
            }

            return messageStDens;
        }

        static Res Calc(CombineSettings settings, List<PeakWr> peaks)
        {
            Res res = new Res();
            List<PeakOxy> peakOxyList = new List<PeakOxy>();
            // Decides whether the measured Conc is a mass or a volume concentration. The other one
            // is derived from densities.
            bool isMassPercent = CombineBase.GetValue<En13132ConcType>(settings.Calculations, _calcName, En13132ConcTypeKey, En13132ConcType.Mass) == En13132ConcType.Mass;

            // Scratch lists for one component's range. They are cleared after each component so
            // values do not carry over.
            List<double> massConc = new List<double>();
            List<double> volConc = new List<double>();

            foreach (var pks in peaks)
            {
                // The component is selected by its first run that has an internal standard, in
                // chromatogram number order. A component with no such peak is excluded from every
                // table.
                var firstPeak = pks.PeaksValues.FirstOrDefault(p => !string.IsNullOrEmpty(p.Standard));
                if (firstPeak == null)
                {
                    pks.Show = false;
                    continue;
                }

                var standardDensity = double.NaN;
                var density = double.NaN;
                var molarMass = double.NaN;
                // The oxygen part here uses 16.0 per atom. OxygenPart uses MassOxygenAtom instead.
                var atomicWeigthOxy = 16.0;
                ChemFormulaInfo fi = new ChemFormulaInfo(firstPeak.Formula(Id));
                // The oxygen count comes from the selected peak's formula and applies to every run
                // of the component.
                int countOxy = fi.AtomCount("O");



                try
                {
                    // The standard density is read once from the selected peak and used for
                    // every run of this component; a missing or unparsable value hides the whole
                    // component instead of producing NaN concentrations.
                    standardDensity = Convert.ToDouble(firstPeak.Extras.FirstOrDefault(k => k.Key == "En13132_2012Density")?.Value ?? throw new InvalidOperationException());
                }
                catch
                {
                    pks.Show = false;
                    continue;
                }

                // A formula whose molar mass cannot be computed hides the component.
                try
                {
                    molarMass = fi.MolarMass;
                }
                catch
                {
                    pks.Show = false;
                    continue;
                }

                // Every run is processed, placeholder runs included. Those have no density extra,
                // so the read below throws for them.
                foreach (var pch in pks.PeaksValues)
                {
                    // density is declared outside this loop. If the read throws, it keeps the
                    // previous run's value, or NaN for the first run. A missing key converts to 0.
                    // The comparison of a double with null is never true, so the result is the
                    // converted value.
                    try
                    {
                        density = Convert.ToDouble((Convert.ToDouble(pch.Extras.FirstOrDefault(k => k.Key == En13132DensityConst)?.Value) == null ? (object)null : (object)Convert.ToDouble(pch.Extras.FirstOrDefault(k => k.Key == En13132DensityConst)?.Value)));
                    }
                    catch { }

                    // In mass mode, volume = mass × run density / standard density. For example,
                    // mass 2.0, run density 0.75 and standard density 0.79 give volume ≈ 1.899. In
                    // volume mode, mass = volume × standard density / run density, so 2.0 gives ≈
                    // 2.107.
                    if (isMassPercent)
                    {
                        pch.ConcMass.Value = pch.Conc.Value;
                        pch.ConcVolume.Value = pch.ConcMass.Value * density / standardDensity;
                    }
                    else
                    {
                        pch.ConcVolume.Value = pch.Conc.Value;
                        pch.ConcMass.Value = pch.ConcVolume.Value * standardDensity / density;
                    }
                    pks.AverageMass += pch.ConcMass.Value;
                    pks.AverageVolume += pch.ConcVolume.Value;

                     massConc.Add(pch.ConcMass.Value);
                     volConc.Add(pch.ConcVolume.Value);
                     // The oxygen part is mass × 16 × atom count / molar mass. One oxygen atom,
                     // molar mass 88.15 and mass 10 give ≈ 1.815. A NaN result is recorded as 0.
                     if (countOxy > 0)
                    {
                        var samp = pch.ConcMass.Value * ((atomicWeigthOxy * countOxy) / molarMass);
                        if (double.IsNaN(samp))
                        {
                            samp = 0;
                        }
                        peakOxyList.Add(new PeakOxy { Name = pch.Name, ChromId = pch.ChromId, OxygenPart = samp });
                    }
                    else
                    {
                        // A component without oxygen is hidden, but its averages, ranges and norms
                        // are still computed below.
                        pks.Show = false;
                    }
                }
                // Divides by the number of runs, placeholders included.
                pks.AverageMass = pks.AverageMass / pks.PeaksValues.Count;
                pks.AverageVolume = pks.AverageVolume / pks.PeaksValues.Count;

                // Range is max minus min over this component's runs only, because the lists were
                // cleared after the previous component.
                pks.RangeMass = Math.Abs(massConc.Max() - massConc.Min());
                pks.RangeVolume = Math.Abs(volConc.Max() - volConc.Min());
                massConc.Clear();
                volConc.Clear();

                // The band is found from the average. An average mass of 4.2 falls in (3, 5] with
                // limit 0.1. No band gives NaN, so the comparison below is false.
                var nNum = _en13132Norms.FirstOrDefault(n => pks.AverageMass > n.Min && pks.AverageMass <= n.Max);
                pks.NormMass = nNum?.Norm ?? double.NaN;
                var nNum1 = _en13132Norms.FirstOrDefault(n => pks.AverageVolume > n.Min && pks.AverageVolume <= n.Max);
                pks.NormVolume = nNum1?.Norm ?? double.NaN;
                pks.AcceptabilityMass = CombineHelper.GetAcceptability(pks.RangeMass <= pks.NormMass);
                pks.AcceptabilityVolume = CombineHelper.GetAcceptability(pks.RangeVolume <= pks.NormVolume);
            }

            res.PeaksWr = peaks;
            // Oxygen entries are sorted by chromatogram id. TableReport groups them by that id to
            // build the oxygen row.
            res.PeaksOxy = peakOxyList.OrderBy(ch => ch.ChromId).ToList();

            return res;
        }

        static List<PeakWr> GetPeakWrappes(CombineData data, CombineSettings settings, List<PeakWrapper> allPeaks)
        {
            // A peak belongs to a chromatogram when both the analysis date and the number match.
            // The run's density is then copied onto the peak as an extra.
            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                foreach (var pp in allPeaks)
                {
                    if (chromatogram.AnalyseDate != pp.ChromDate ||
                        chromatogram.Number != pp.ChromNumber)
                        continue;

                    // Stays 0 when the density conversion throws. A missing key also converts to
                    // 0.
                    var density = 0.00;

                    try
                    {
                        density = Convert.ToDouble((Convert.ToDouble(chromatogram.Extras.FirstOrDefault(k => k.Key == DensityConst)?.Value) == null ? (object)null : (object)Convert.ToDouble(chromatogram.Extras.FirstOrDefault(k => k.Key == DensityConst)?.Value)));
                    }
                    catch { }

                    // Written on every matching peak so that Calc and FindStandards can read the
                    // run density from the peak itself.
                    pp.AddExtra(En13132DensityConst, density, "");
                }
            }

            var peakWrList = new List<PeakWr>();
            var namePeaks = new List<string>();

            foreach (var allPeaksWr in allPeaks)
            {
                namePeaks.Add(allPeaksWr.Name);
            }

            //select Distinct Name
            namePeaks = namePeaks.Distinct().ToList();

            foreach (var name in namePeaks)
            {
                // Starts as shown and acceptable. The average fields start at 0 because Calc
                // accumulates into them before dividing.
                peakWrList.Add(new PeakWr
                {
                    Name = name,
                    PeaksValues = new List<PeakWrapper>(),
                    AverageMass = 0.0,
                    AverageVolume = 0.0,
                    RangeMass = 0.0,
                    RangeVolume = 0.0,
                    NormMass = 0.0,
                    NormVolume = 0.0,
                    AcceptabilityMass = Resources.CommonAcceptable,
                    AcceptabilityVolume = Resources.CommonAcceptable,
                    Show = true,
                });
            }

            foreach (var pks in peakWrList)
            {
                foreach (var pp in allPeaks.Where(allPks => pks.Name == allPks.Name))
                {
                    pks.PeaksValues.Add(pp);
                }
            }

            //добавление хроматограм если нет пики с ними
            var chromList = data.Package.AllChromatograms.OrderBy(c => c.Number).ToArray();

            // A component with fewer runs than chromatograms gets placeholder runs for the missing
            // numbers. The placeholders have empty concentrations and no standard or extras.
            // Numbers are compared as strings.
            foreach (var pks in peakWrList)
            {
                if (pks.PeaksValues.Count < chromList.Length)
                {
                    var chromList2 = chromList.Select(n => n.Number.ToString()).ToList();
                    var peakList2 = pks.PeaksValues.Select(n => n.ChromNumber.ToString()).ToList();

                    foreach (var number in chromList2.Except(peakList2).ToList())
                    {
                        pks.PeaksValues.Add(new PeakWrapper
                        {
                            Name = pks.Name,
                            ChromNumber = Convert.ToInt32(number),
                            ConcMass = new DeltaValue(),
                            ConcVolume = new DeltaValue(),
                            Conc = new DeltaValue()
                        });
                    }
                }
                // Sorted by chromatogram number so that run columns and the range follow the
                // header order.
                pks.PeaksValues = pks.PeaksValues.OrderBy(c => c.ChromNumber).ToList();
            }

            // Fills ChromId only where it is still null, which includes the placeholders. Existing
            // ids are kept.
            foreach (var pks in peakWrList)
            {
                foreach (var pch in pks.PeaksValues)
                {
                    foreach (var chrom in chromList)
                    {
                        if (pch.ChromNumber != chrom.Number || pch.ChromId != null)
                            continue;

                        pch.ChromId = ModelExtension.GetId(chrom);
                    }
                }
            }

            return peakWrList;
        }

        /// <summary>
        /// Расчет [C(O)]
        /// </summary>
        static double OxygenPart(ChemFormulaInfo formula)
        {
            // Atom count × 15.9994 / molar mass. One oxygen atom with molar mass 46.07 gives ≈
            // 0.347.
            return formula.AtomCount("O") * MassOxygenAtom / formula.MolarMass;
        }

        static void CorrectionErrorMessage(CombineData data, List<PeakWrapper> allPeaks)
        {
            // The extra is expected to hold "prefix: name, name"; with no extra or empty text,
            // nothing changes.
            var extra = data.Extras.FirstOrDefault(e => e.Key == _calcName + "ErrorReferenceNotData");
            if (extra == null || String.IsNullOrEmpty((string)extra.Value))
            {
                return;
            }

            var errorMessage = (string)extra.Value;
            // Only the first two colon-separated parts are used. Text after a second colon is
            // dropped from the rebuilt message.
            var messages = errorMessage.Split(new[] { ':' });
            if (messages.Length < 2) return;

            List<string> skipNames = new List<string>();
            //сюда попадут только пики, которые не участвуют в расчете
            foreach (var group in allPeaks.GroupBy(p => p.Name))
            {
                var first = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (first == null)
                {
                    skipNames.Add(group.Key);
                    continue;
                }

                bool isStandard = string.IsNullOrEmpty(first.Standard) ? true : false;
                ChemFormulaInfo formula = new ChemFormulaInfo(first.Formula(Id));
                if (formula.AtomCount("O") <= 0 || isStandard!=false)
                {
                    skipNames.Add(group.Key);
                }
            }

            // Normalizes ", " to "," before splitting and removes skipped names. For example, "No
            // data: A, B, C", where B has no oxygen, becomes "No data: A, C".
            var peakNames = messages[1].Trim().Replace(", ", ",").Split(new[] { ',' }).Where(n=>!skipNames.Contains(n)).ToArray();
            // If every name was skipped, the extra is removed, so no reference error is reported
            // at all.
            if (peakNames.Length < 1)
            {
                data.Extras.Remove(extra);
                return;
            }

            errorMessage = messages[0] + ": " + string.Join(", ", peakNames);
            extra.Value = errorMessage;
        }
    }
}
