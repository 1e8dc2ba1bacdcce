/*
 * Builds the report section for a sulfur-compound calculation that measures hydrogen sulfide and
 * two mercaptans by gas chromatography, with the option of keeping every peak instead.
 * GetReportSection drives the whole flow. It collects peak wrappers from the calibration, control
 * and sample chromatograms. It then converts calibration concentrations into amounts and fits
 * log-log calibration functions, checks a control sample against its standard, and computes
 * per-component concentrations with repeatability ranges. The steps share state by changing peaks
 * and chromatograms in place and by writing Id-prefixed extras, so CreatePeaks, CalcSampleMass,
 * CreatePackage, CalcControlSample and QuanCalc must run in that order. The static _calcName links
 * GetReportSection to QuanCalc.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Windows;
using System.Windows.Forms;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Application = System.Windows.Application;
using Cells = Welnovel.ReportHelper.Cells;
using ComboBox = System.Windows.Controls.ComboBox;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Every member is static, and the only mutable state is the static _calcName field, which all
    /// calls share.
    /// </summary>
    public class Gost32918_2014
    {
        /// <summary>
        /// Serves as the settings id and as the prefix of every extra key this class writes on
        /// peaks. For example, Id + ControlConc gives the key "Gost32918_2014ControlConc".
        /// </summary>
        public const string Id = "Gost32918_2014";
        /// <summary>
        /// These are the three other calculation ids listed in DefaultSettings.Ids. QuanCalc also
        /// compares Gost50802_2021 with _calcName to decide whether to print the mercaptan sum row.
        /// </summary>
        private const string Gost50802_95 = "Gost50802_95";
        private const string Gost50802_2021 = "Gost50802_2021";
        private const string Gost33690_2015 = "Gost33690_2015";
        /// <summary>
        /// Keys of settings parameters read through CombineBase.GetValue. The unit and diluent gas
        /// chosen under them drive the conversions in CreatePackage and CalcControlSample.
        /// </summary>
        private const string Gost32918ConcSource = "Gost32918ConcSource";
        private const string Gost32918DiluentGasKey = "Gost32918DiluentGas";
        public const string Gost32918ControlSample = "Gost32918ControlSample";
        /// <summary>
        /// Chromatogram extra keys. Pressure and Temperature feed GetMolarVolume and Density feeds
        /// CalcSampleMass. QuanCalc reads the density by the literal "315Density" rather than
        /// through this constant.
        /// </summary>
        private const string Pressure = "315Pressure";
        private const string Temperature = "315Temperature";
        private const string Density = "315Density";
        private const string DisplayCalibration = "Gost32918DisplayCalibration";
        /// <summary>
        /// These names are column keys in the control table. Prefixed with Id, most of them are
        /// also the extra keys written by CalcRepeatability and CalcControlSample. ControlAccuracy
        /// and ControlConcStandardSource appear only as column keys.
        /// </summary>
        private const string ControlConcStandardSource = "ControlConcStandardSource";
        private const string ControlConcStandard = "ControlConcStandard";
        private const string ControlConc = "ControlConc";
        private const string ControlAccuracy = "ControlAccuracy";
        private const string ControlAccuracyNorm = "ControlAccuracyNorm";
        private const string ConcNg = "ConcNg";
        private const string MassControlSample = "MassControlSample";
        /// <summary>
        /// Name of the reference extra that GetCompressFactor reads. It is also one of the two
        /// fields requested from GetReferenceData.
        /// </summary>
        private const string CompressFactor = "CompressFactor";
        /// <summary>
        /// Settings parameter that both settings tables in the report leave out. Its default is
        /// Gost32918Keys.Empty.
        /// </summary>
        private const string PassportKeys = "Gost32918Keys";
        /// <summary>
        /// Each entry covers a concentration band from Min to Max, and Norm is the allowed value
        /// for that band. CalcRepeatability looks up the band of the control standard and QuanCalc
        /// looks up the band of the sample average. The bands are contiguous and scanned in order,
        /// with only the first one inclusive at its lower end. Example: a value of 20 falls in
        /// 10..30 and gets 6.3.
        /// </summary>
        public static readonly SulfurRepeatability[] Norm32918 = new[]
        {
            new SulfurRepeatability {Min = 1, Max = 3, Norm = 0.7},
            new SulfurRepeatability {Min = 3, Max = 10, Norm = 2.2},
            new SulfurRepeatability {Min = 10, Max = 30, Norm = 6.3},
            new SulfurRepeatability {Min = 30, Max = 50, Norm = 10.0},
            new SulfurRepeatability {Min = 50, Max = 100, Norm = 20},
            new SulfurRepeatability {Min = 100, Max = 150, Norm = 25},
            new SulfurRepeatability {Min = 150, Max = 300, Norm = 35}
        };

        /// <summary>
        /// Returned when the section name contains "50802". This table starts at 2, so values
        /// between 1 and 2, which Norm32918 would norm, stay unnormed here.
        /// </summary>
        public static readonly SulfurRepeatability[] Norm50802 = new[]
        {
            new SulfurRepeatability {Min = 2, Max = 3, Norm = 1.0},
            new SulfurRepeatability {Min = 3, Max = 10, Norm = 1.5},
            new SulfurRepeatability {Min = 10, Max = 30, Norm = 3.0},
            new SulfurRepeatability {Min = 30, Max = 50, Norm = 5.0},
            new SulfurRepeatability {Min = 50, Max = 100, Norm = 8},
            new SulfurRepeatability {Min = 100, Max = 150, Norm = 13},
            new SulfurRepeatability {Min = 150, Max = 200, Norm = 17}
        };
        /// <summary>
        /// Holds the same bands and norms as Norm50802 in a separate array.
        /// GetSulfurRepeatabilities returns it for section names containing "33690".
        /// </summary>
        public static readonly SulfurRepeatability[] Norm33690 = new[]
        {
            new SulfurRepeatability {Min = 2, Max = 3, Norm = 1.0},
            new SulfurRepeatability {Min = 3, Max = 10, Norm = 1.5},
            new SulfurRepeatability {Min = 10, Max = 30, Norm = 3.0},
            new SulfurRepeatability {Min = 30, Max = 50, Norm = 5.0},
            new SulfurRepeatability {Min = 50, Max = 100, Norm = 8},
            new SulfurRepeatability {Min = 100, Max = 150, Norm = 13},
            new SulfurRepeatability {Min = 150, Max = 200, Norm = 17}
        };

        /// <summary>
        /// Written at the start of GetReportSection and read by QuanCalc. A direct call to QuanCalc
        /// therefore sees whichever name the last GetReportSection call left here.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Returns a new settings object on each call, with version 2 and the four ids this
        /// calculation answers to. The parameter names are the keys later read by
        /// CombineBase.GetValue, so renaming one here breaks those lookups.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // Defaults are composition mode, mg/m3 units, nitrogen as diluent and F2 rounding. The
            // report section list holds the four subsection names that GetReportSection looks for
            // with Contains.
            return new CalculationSettings
            {
                Id = Id,
                Ids = new[] { Id, Gost50802_95, Gost50802_2021, Gost33690_2015 },
                Version = 2,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonReference", IsLock = true, Action = ActionId.ManuallyProcedureSelfReference,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                        {Name = "CompositionOrCalibration", Value = CompositionOrCalibration.Composition},
                    new Parameter
                        {Name = "CommonCalibrationChromatograms", Value = string.Empty, Action = ActionId.ManuallyChromatogramsByPurpose, IsLock = true},
                    new Parameter {Name = Gost32918ControlSample, Value = string.Empty, Action = ActionId.ManuallyChromatogramsByPurpose, IsLock = true},
                    new Parameter {Name = Gost32918ConcSource, Value = Gost32918Conc.Mgm3},
                    new Parameter {Name = Gost32918DiluentGasKey, Value = Gost32918DiluentGas.Nitrogen},
                    new Parameter {Name = "CommonRounding", Value = "F2", Action = ActionId.ManuallyRounding, IsLock = true},
                    new Parameter { Name = "CommonReportSections", Value = Resources.CommonReportShowAll, Values = new List<string> { Resources.CommonSettings, Resources.Gost32918Control, Resources.Gost32918Calibration, Resources.Gost32918QuanCalc }, Action = ActionId.ManuallyReportSecions },
                    new Parameter {Name = "CommonNewPdfPage", Value = true},
                    new Parameter { Name = PassportKeys, Value = Gost32918Keys.Empty },
                }
            };
        }

        /// <summary>
        /// Returns the complete report section for calcName. When no calibration chromatograms are
        /// selected, it returns only the settings subsection and placeholder error subsections.
        /// Otherwise it prepares three peak lists (calibration, control and automatic samples),
        /// runs the calibration and control calculations, and adds subsections in a fixed order:
        /// errors, settings, control, calibration, then quantitation. Error messages and test
        /// output are added last.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // The calc name is kept in a static field that QuanCalc reads, so concurrent calls
            // with different names would interfere.
            _calcName = calcName;
            var sectionName = CombineHelper.GetName(_calcName);
            var rs = new ReportSection
            {
                Name = sectionName,
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>(),
                Messages = new Cells()
            };
            // The norm table is chosen from the display name of the section, not from calcName. A
            // renamed section can therefore switch tables.
            var repeatabilities = GetSulfurRepeatabilities(sectionName);
            // The quantitation parts are built only in composition mode. In calibration mode the
            // section holds only settings, control and calibration.
            var isQuanCalc = CombineBase.GetValue(settings.Calculations, _calcName, "CompositionOrCalibration", CompositionOrCalibration.Composition) == CompositionOrCalibration.Composition;
            // Reference fields that GetReferenceData copies onto each of the three peak lists.
            // Later steps read the molar mass from the peaks through MolarMass and the Id-prefixed
            // extra.
            var extra = new[] { "MolarMass", CompressFactor };
            var calibrationChromatograms = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, "CommonCalibrationChromatograms");
            // selectedSections is a single string, so the Contains checks below are substring
            // matches. The show-all choice is recognized both by its key and by its localized
            // text.
            var selectedSections = CombineBase.GetValue(settings.Calculations, _calcName, "CommonReportSections", string.Empty);
            var isSelectedAll = selectedSections.Contains("CommonReportShowAll") || selectedSections.Contains(Resources.CommonReportShowAll);
            // Если хроматограмма для калибровки не выбрана то возвращем пустой раздел
            if (calibrationChromatograms.Count < 1)
            {
                // This settings table hides only PassportKeys. The full path further down also
                // hides the two chromatogram list parameters.
                if (isSelectedAll  || selectedSections.Contains(Resources.CommonSettings))
                {
                    rs.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName, new[] { PassportKeys }));
                }
                if (isSelectedAll || selectedSections.Contains(Resources.Gost32918Control))
                {
                    // Both control subsections get the same not-selected error, and their ids
                    // match those used on the full path.
                    rs.AddSubSection(SectionWithErrorOnTop(Resources.Gost32918Control, "Ctrl",
                        Resources.CommonCalibrationChromatogramsNotSelect));
                    rs.AddSubSection(SectionWithErrorOnTop(Resources.Gost32918ControlAverageConc, "GradCtrl",
                        Resources.CommonCalibrationChromatogramsNotSelect));
                }

                if (isSelectedAll || selectedSections.Contains(Resources.Gost32918Calibration))
                {
                    rs.AddSubSection(SectionWithErrorOnTop(Resources.Gost32918Calibration, "Grad",
                        Resources.CommonCalibrationChromatogramsNotSelect));
                }
                // Without calibration chromatograms no functions were fitted, so the quantitation
                // part carries only the missing-functions text.
                if (isQuanCalc)
                {
                    if (isSelectedAll || selectedSections.Contains(Resources.Gost32918QuanCalc))
                    {
                        rs.AddSubSection(SectionWithErrorOnTop(Resources.Gost32918QuanCalc, "IndComp",
                            Resources.Gost328198NoCalibrationFunctionsFound));
                    }
                }
                return rs;
            }
            // Collects error texts that are checked once, after CreatePackage and both QuanCalc
            // calls have run.
            var errorsForSection = new ErrorsForSection(); 

            // Builds comma lists of calibration chromatogram numbers, and of peak names, whose
            // permanent peaks have a zero or negative concentration.
            var errorPeaks = CheckCalibrationChromatograms(calibrationChromatograms);
            var s = string.Join(", ", errorPeaks);
            var chromatogramsEmpty = GetNamesEmpty(calibrationChromatograms);
            var s1 = string.Join(", ", chromatogramsEmpty.Distinct().ToList());
            var hasErrorPeaks = errorPeaks.Any();
            // Global switch read from DataPreparation. When it is set, every peak is kept instead
            // of only the three sulfur components.
            var outputNullComponents = DataPreparation.IsOutputNullComponents;
            // Reference used for the synonym matching in the three filters below. A peak is kept
            // when its name is a synonym of H2S, CH3SH or C2H5SH.
            var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);
            var allPeaks = DataPreparation.GetAllPeaks(calibrationChromatograms, settings);
            var mercaptanPeaks = new List<PeakWrapper>();
            // Unless null components are shown, only hydrogen sulfide and the two mercaptans
            // (matched by reference synonym) are processed.
            if (!outputNullComponents)
            {
                mercaptanPeaks = allPeaks.Where(p =>
                        CombineBase.IsRefSynonim(reference, p.Name, "H2S")
                        || CombineBase.IsRefSynonim(reference, p.Name, "CH3SH")
                        || CombineBase.IsRefSynonim(reference, p.Name, "C2H5SH"))
                    .ToList();
            }
            else
            {
                mercaptanPeaks = allPeaks;
            }
            // Attaches the reference values to the calibration wrappers. CreatePackage later reads
            // their molar mass and writes their ConcStandard.
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extra, mercaptanPeaks, true);

            // Control chromatograms come from the Gost32918ControlSample parameter. Only the first
            // of them sets the molar volume in CalcControlSample, but the peaks of all of them are
            // processed.
            var chromatogramsControl = CombineBase.GetAdditionalChromatograms(settings.Calculations, data, _calcName, Gost32918ControlSample);
            var allPeaksControl = DataPreparation.GetAllPeaks(chromatogramsControl, settings);
            var mercaptanPeaksControl = new List<PeakWrapper>();
            if (!outputNullComponents)
            {
                mercaptanPeaksControl = allPeaksControl.Where(p =>
                        CombineBase.IsRefSynonim(reference, p.Name, "H2S")
                        || CombineBase.IsRefSynonim(reference, p.Name, "CH3SH")
                        || CombineBase.IsRefSynonim(reference, p.Name, "C2H5SH"))
                    .ToList();
            }
            else
            {
                mercaptanPeaksControl = allPeaksControl;
            }
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extra, mercaptanPeaksControl,
                true);

            // Sample peaks come only from chromatograms in the package's auto group. CreatePeaks
            // may still add wrappers for them below.
            var allPeaksAuto = DataPreparation.GetAllPeaks(data, settings, ChromFilter.OnlyAutoGroup);
            var mercaptanPeaksAuto = new List<PeakWrapper>();
            if (!outputNullComponents)
            {
                mercaptanPeaksAuto = allPeaksAuto.Where(p =>
                        CombineBase.IsRefSynonim(reference, p.Name, "H2S")
                        || CombineBase.IsRefSynonim(reference, p.Name, "CH3SH")
                        || CombineBase.IsRefSynonim(reference, p.Name, "C2H5SH"))
                    .ToList();
            }
            else
            {
                mercaptanPeaksAuto = allPeaksAuto;
            }
            // Order matters: peaks are completed first, then masses are scaled, then reference
            // data is attached. CreatePeaks must precede CalcSampleMass so the added peaks are
            // also scaled.
            CreatePeaks(data, Id, mercaptanPeaksAuto, mercaptanPeaks);
            CalcSampleMass(data, mercaptanPeaksAuto);
            CombineHelper.GetReferenceData(data, settings.Calculations, Id, _calcName, extra, mercaptanPeaksAuto, true);
            // These are the unit in which calibration concentrations were entered and the diluent
            // gas. Both pass unchanged to CreatePackage and CalcControlSample.
            var concType = CombineBase.GetValue(settings.Calculations, calcName, Gost32918ConcSource, Gost32918Conc.Mgm3);
            var diluentGas = CombineBase.GetValue(settings.Calculations, _calcName, Gost32918DiluentGasKey,
                Gost32918DiluentGas.Nitrogen);
            // CreatePackage converts calibration concentrations in place and fits the functions,
            // which CalcControlSample and both QuanCalc calls read. It must run before them.
            var peakControlSupplier =
                CreatePackage(data, Id, calibrationChromatograms, mercaptanPeaks, concType, diluentGas, errorsForSection);
            // Writes the control extras (ControlConc and the others) that QuanCalc for "Ctrl" and
            // CalibrationControl read back.
            CalcControlSample(Id, data, settings,
                peakControlSupplier.Chromatogram, chromatogramsControl.FirstOrDefault(),
                mercaptanPeaksControl, repeatabilities, concType, diluentGas);
            // Both quantitation subsections are built whether or not they are selected. Each is
            // added further down only if its section is selected.
            var quantControl = QuanCalc(data, settings, Id, _calcName, mercaptanPeaksControl, peakControlSupplier,
                "Ctrl",
                repeatabilities, errorsForSection);
            var quantAuto = QuanCalc(data, settings, Id, _calcName, mercaptanPeaksAuto, peakControlSupplier, "IndComp",
                repeatabilities, errorsForSection);
            // The errors are collected during CreatePackage and QuanCalc, so this check must
            // follow both calls.
            if (!string.IsNullOrEmpty(errorsForSection.CalibrationFunctionNotFound) ||
                !string.IsNullOrEmpty(errorsForSection.EmptyConc) || !string.IsNullOrEmpty(errorsForSection.NoMolarMass))
            {
                // The errors subsection comes first whenever it has content, whatever sections are
                // selected.
                rs.AddSubSection(SectionWithErrors("Errors", errorsForSection));
            }

            if (isSelectedAll || selectedSections.Contains(Resources.CommonSettings))
            {
                // On this path the two chromatogram-list parameters are hidden from the settings
                // table along with PassportKeys.
                rs.AddSubSection(CombineHelper.GetCalculationSettingsForReport(settings, _calcName,
                    new[] { "CommonCalibrationChromatograms", Gost32918ControlSample, PassportKeys}));
            }
            if (isSelectedAll || selectedSections.Contains(Resources.Gost32918Control))
            {
                // Lists the calibration and control chromatograms using the helper from
                // StoRaldeza56_ReportBuilder, under the id "GradChr".
                rs.AddSubSection(StoRaldeza56_ReportBuilder.GetCalibrationInformationSubSection(data, "GradChr",
                    Resources.Gost32918ControlSection, calibrationChromatograms, chromatogramsControl));
                // Control results are shown only when a package exists and control peaks were
                // found. Otherwise the control part shows only the chromatogram list.
                if (peakControlSupplier != null && mercaptanPeaksControl.Count() > 0)
                {
                    rs.AddSubSection(quantControl);
                    rs.AddSubSection(CalibrationControl(data, settings, Id, _calcName, mercaptanPeaksControl,
                        "GradCtrl",
                        concType, settings.IsTestMode));
                }
            }
            if (isSelectedAll || selectedSections.Contains(Resources.Gost32918Calibration))
            {
                // CalibrationResult writes its own error message when the package is null.
                rs.AddSubSection(CalibrationResult(peakControlSupplier, "Grad", Resources.Gost32918Calibration,
                    mercaptanPeaks));
            }
            if (isQuanCalc)
            {
                if (isSelectedAll || selectedSections.Contains(Resources.Gost32918QuanCalc))
                {
                    // The quantitation part starts with a table describing all chromatograms in
                    // the package, followed by the concentration table.
                    rs.AddSubSection(SectionWithMessageOnTop(Resources.Gost32918QuanCalc, "QuanCalc", data, 
                        DistillationBaseReportBuilder.GetChromatogramsInfo(data.Package.AllChromatograms, null)));
                    rs.AddSubSection(quantAuto);
                }
            }
            // сообщения об ошибках. Их добавляем в самом конце независимо от выбранных разделов
            CombineHelper.AddErrors2ReportSection(data, _calcName, rs, true);
            // Writes test output only in test mode. The sample peaks are then stored as this
            // calculation's result, carrying the density-scaled volumes and extras set above.
            CombineBase.OutputTestData(data, settings.IsTestMode, mercaptanPeaksAuto, Id);
            data.AddAllPeaksResult(_calcName, mercaptanPeaksAuto);
            return rs;
        }

        /// <summary>
        /// Makes a subsection with an empty table and one error message for each non-empty field of
        /// errors. The order is missing function, empty concentration, then missing molar mass.
        /// </summary>
        public static ReportSubSection SectionWithErrors(string subSectionId, ErrorsForSection errors)
        {
            var subSection = new ReportSubSection
            {
                Id = subSectionId,
                Name = Resources.Gost32918NameErrorSection,
                Style = TableStyle.SingleRow,
                Messages = new Cells(),
                Table = new ReportTable(),
                AdditionalHeaders = new List<string>()
            };
            if (!string.IsNullOrEmpty(errors.CalibrationFunctionNotFound))
            {
                subSection.Messages.AddCellError(errors.CalibrationFunctionNotFound);
            }

            if (!string.IsNullOrEmpty(errors.EmptyConc))
            {
                subSection.Messages.AddCellError(errors.EmptyConc);
            }
            if (!string.IsNullOrEmpty(errors.NoMolarMass))
            {
                subSection.Messages.AddCellError(errors.NoMolarMass);
            }
            return subSection;
        }

        /// <summary>
        /// Makes a subsection with an empty table and a single message. Only the id "QuanCalc" gets
        /// the message as plain text. Ids such as "IndComp", which GetReportSection passes, get it
        /// in error style.
        /// </summary>
        public static ReportSubSection SectionWithErrorOnTop(string name, string subSectionId, string errorString)
        {
            var subSection = new ReportSubSection
            {
                Id = subSectionId,
                Name = name,
                Style = TableStyle.SingleRow,
                Messages = new Cells(),
                Table = new ReportTable(),
                AdditionalHeaders = new List<string>()
            };
            if (subSectionId == "QuanCalc")
            {
                subSection.Messages.AddCell(errorString);
            }
            else
            {
                subSection.Messages.AddCellError(errorString);
            }

            return subSection;
        }

        /// <summary>
        /// Concatenates the rows of every given table, in order, into one table under three empty
        /// simple headers, with column spanning and unnumbered messages. No messages are added.
        /// </summary>
        public static ReportSubSection SectionWithMessageOnTop(string name, string subSectionId, CombineData data, params ReportTable[] chromatogramsInfo)
        {
            var table = new ReportTable();
            foreach (var reportTable in chromatogramsInfo)
            {
                foreach (var cells in reportTable)
                {
                    table.Add(cells);
                }
            }
            var subSection = new ReportSubSection
            {
                Name = name,
                IsNumerableMessages = false,
                Table = table,
                SimpleHeaders = new List<string>() { string.Empty, string.Empty, string.Empty},
                Style = TableStyle.Standart,
                IsColSpan = true,
                Messages = new Cells()
            };
            return subSection;
        }

        /// <summary>
        /// Returns chromatogram numbers as strings, in the order they are first found. Only
        /// integrable channels and permanent peaks are checked.
        /// </summary>
        public static IEnumerable<string> CheckCalibrationChromatograms(List<Chromatogram.Model.Chromatogram> calibrationChromatograms)
        {
            var peakIds = new List<int>();
            foreach (var chromatograms in calibrationChromatograms)
            {
                foreach (var channel in chromatograms.Channels.Where(c => c.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        // Collects each chromatogram number once if any of its permanent peaks has
                        // a non-positive concentration.
                        if (peak.Concentration.Value <= 0 && !peakIds.Contains(chromatograms.Number))
                        {
                            peakIds.Add(chromatograms.Number);
                        }
                    }
                }
            }
            return peakIds.Select(e => e.ToString());
        }

        /// <summary>
        /// Works like CheckCalibrationChromatograms but returns peak names and keeps duplicates. A
        /// name appears once for each chromatogram and channel where it is non-positive, and the
        /// caller applies Distinct.
        /// </summary>
        public static IEnumerable<string> GetNamesEmpty(List<Chromatogram.Model.Chromatogram> calibrationChromatograms)
        {
            var peakIds = new List<string>();
            foreach (var chromatograms in calibrationChromatograms)
            {
                foreach (var channel in chromatograms.Channels.Where(c => c.IsIntegrable))
                {
                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        if (peak.Concentration.Value <= 0)
                        {
                            peakIds.Add(peak.Name);
                        }
                    }
                }
            }
            return peakIds.Select(e => e.ToString());
        }

        /// <summary>
        /// Fills gaps in the sample peak list. For each package chromatogram it adds wrappers for
        /// calibrated components that exist on the detector channel but are missing from allPeaks.
        /// The list is changed in place, which is how the caller's list grows before CalcSampleMass
        /// runs.
        /// </summary>
        private static void CreatePeaks(CombineData data, string id, List<PeakWrapper> allPeaks,
            List<PeakWrapper> allCalibratedPeaks)
        {
            // Falls back to a fixed detector name when no calibrated peaks exist.
            var detector = allCalibratedPeaks.FirstOrDefault()?.Detector ?? "ПФД-1";
            // Distinct names are used, so a component seen in several chromatograms counts once.
            // Example: three samples with H2S and CH3SH give two names.
            var allPeaksIds = allPeaks.Select(p => p.Name).Distinct().ToArray();
            var allCalibratedPeaksIds = allCalibratedPeaks.Select(p => p.Name).Distinct().ToArray();
            // Nothing is added when the sample peaks already have as many distinct names as the
            // calibrated peaks. This compares counts only, not names.
            if (allPeaksIds.Length == allCalibratedPeaksIds.Length)
                return;

            foreach (var chromatogram in data.Package.AllChromatograms)
            {
                // A chromatogram without a channel named after the detector gets no wrappers
                // added.
                var channel = chromatogram.Channels.FirstOrDefault(c => c.Name == detector);
                if (channel == null)
                    continue;
                foreach (var name in allCalibratedPeaksIds)
                {
                    // Adds a wrapper for each calibrated component a chromatogram has on the
                    // detector channel but that is missing from the filtered list. Later
                    // calculations then see every calibrated component in every sample
                    // chromatogram.
                    var peak = allPeaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, id, p.Name, name) && p.ChromId == chromatogram.Id);
                    if (peak == null)
                    {
                        var peakChannel = channel.Peaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, id, p.Name, name));
                        if (peakChannel != null)
                        {
                            // The new wrapper is added straight to allPeaks, so a later name in
                            // the loop can already find it.
                            var peakWrapper = new PeakWrapper(chromatogram, channel, peakChannel);
                            allPeaks.Add(peakWrapper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts each calibration peak's concentration into an amount for the chosen unit,
        /// copies it into the matching wrapper's ConcStandard, adds placeholder peaks to the first
        /// chromatogram, then builds the package and fits the calibration. Returns the package
        /// whose Chromatogram holds the fitted functions. The calibration chromatograms are changed
        /// in place: their purpose, concentrations, functions and sample volume.
        /// </summary>
        public static ChromatogramPackage CreatePackage(CombineData data, string id, List<Chromatogram.Model.Chromatogram> calibrationChromatograms, List<PeakWrapper> allCalibratedPeaks, Gost32918Conc concType, Gost32918DiluentGas diluentGas, ErrorsForSection errors = null)
        {
            if (errors == null)
            {
                errors = new ErrorsForSection();
            }
            // The diluent molar mass is read from the fixed table and used only by the PpmMass
            // case.
            double diluentGasMolarMass = GetDiluentGasMolarMass(diluentGas);
            var peaksWithoutMolarMass = new List<string>();
            // The lowest-numbered calibration chromatogram is the anchor whose channels receive
            // the placeholder peaks. An empty list returns null, so callers must handle a null
            // package.
            var first = calibrationChromatograms.OrderBy(ch => ch.Number).FirstOrDefault();
            if (first == null)
                return null;
            // Every chromatogram in the list is marked as a calibration chromatogram before its
            // peaks are converted.
            foreach (var cal in calibrationChromatograms)
            {
                cal.Purpose = ChromatogramPurpose.Calibration;
                // Molar volume is computed per chromatogram from its own pressure and temperature
                // extras. It is used by the ppm and volume percent cases.
                var volume = GetMolarVolume(cal);
                foreach (var channel in cal.Channels.Where(c => c.IsIntegrable))
                {
                    // A channel that the first chromatogram lacks is skipped entirely, so its
                    // peaks keep their old concentration and calibration function.
                    var chFirst = first.Channels.FirstOrDefault(ch => ch.Name == channel.Name);
                    if (chFirst == null)
                        continue;
                    foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                    {
                        // Every calibration peak gets a fresh log-log polynomial with a free
                        // intercept, replacing any function it had.
                        peak.CalibrationFunc = new PolynomialCalibrationFunction { IsLogarithmic = true, IsK0Zero = false };
                        // Matches the wrapper by exact name and chromatogram id, not by synonym. A
                        // peak without a wrapper still gets the new function but keeps its
                        // unconverted concentration.
                        var allCalPeak = allCalibratedPeaks.FirstOrDefault(p => p.Name == peak.Name && cal.Id == p.ChromId);
                        
                        if (allCalPeak != null)
                        {
                            double mm = allCalPeak.MolarMass(id, Double.NaN);
                            if ((double.IsNaN(mm)) && (!peaksWithoutMolarMass.Contains(peak.Name)))
                            {
                                peaksWithoutMolarMass.Add(peak.Name);
                            }
                            // Example for Mgm3: a concentration of 10 with a sample volume of 500
                            // becomes 10 * 0.5 = 5. Cases not listed leave the value unchanged.
                            switch (concType)
                            {
                                case Gost32918Conc.Mgm3:
                                    // Each calibration concentration is converted to an absolute
                                    // amount using the sample volume before fitting. The volume is
                                    // then set to 1 at the end of the outer loop, so running this
                                    // again on the same chromatograms would convert twice.
                                    peak.Concentration.Value = peak.Concentration.Value *
                                                               (cal.Sample.Volume.Value / 1000);
                                    break;
                                // Example: a concentration of 10, molar mass 34, volume 1 and
                                // molar volume 24.04 give 10 * 34 * 1 / (24.04 * 1000) ≈ 0.01414.
                                case Gost32918Conc.PpmVolume:
                                case Gost32918Conc.PpmMolar:
                                    // For ppm units the amount is concentration * M * V / (Vm *
                                    // 1000). A NaN molar mass turns the concentration into NaN,
                                    // and that peak's name is reported in NoMolarMass.
                                    peak.Concentration.Value = peak.Concentration.Value * mm *
                                                               cal.Sample.Volume.Value / (volume * 1000);
                                    break;
                                // PpmMass uses the diluent's molar mass instead of the
                                // component's. A missing component molar mass does not change the
                                // value here, but the name is still listed in NoMolarMass.
                                case Gost32918Conc.PpmMass:
                                    peak.Concentration.Value = peak.Concentration.Value * diluentGasMolarMass *
                                                               cal.Sample.Volume.Value / (volume * 1000);
                                    break;
                                // Example: 0.1 with molar mass 34, volume 1 and molar volume 24.04
                                // gives 0.1 * 10 * 34 / 24.04 ≈ 1.414.
                                case Gost32918Conc.VolPercent:
                                    // Volume percent is ten thousand ppm, so 10 * mm * V / Vm here
                                    // matches 10000 * mm * V / (Vm * 1000).
                                    peak.Concentration.Value = peak.Concentration.Value * 10 * mm *
                                                               cal.Sample.Volume.Value / volume;
                                    break;
                            }

                            // The wrapper receives the converted amount, not the value as entered.
                            allCalPeak.ConcStandard.Value = peak.Concentration.Value;
                            // Searches the first chromatogram's channel by exact name. When the
                            // component is missing there, the placeholder below is added so that
                            // the package has a peak for it.
                            var chPeak = chFirst.Peaks.FirstOrDefault(p => p.Name == peak.Name);
                            if (chPeak == null)
                            {
                                var newPeak = new Chromatogram.Model.Peak();
                                newPeak.Name = peak.Name;
                                newPeak.CalibrationFunc = new PolynomialCalibrationFunction
                                { IsLogarithmic = true, IsK0Zero = false };
                                // Placeholder peak that gives the first calibration chromatogram a
                                // slot for a component it lacks. CalibrationResult skips rows
                                // marked with this extra.
                                newPeak.Extras.Add(new Chromatogram.Model.Extra { Key = "FakePeakAddedToFirstChromatogram", Value = true });
                                chFirst.Peaks.Add(newPeak);
                            }
                        }
                    }
                }

                // Resets the volume after conversion so that the calibration treats the converted
                // concentration as the amount itself.
                cal.Sample.Volume.Value = 1;
            }
            // Lists every component without a molar mass once, in order of discovery, and replaces
            // any earlier NoMolarMass text.
            if (peaksWithoutMolarMass.Count > 0)
            {
                var noMolarMassPeaks = string.Format(Resources.Gost32918NoMolarMass, string.Join(", ", peaksWithoutMolarMass));
                errors.NoMolarMass = noMolarMassPeaks;
            }
            // The package built from the calibration chromatograms. Its Chromatogram is where
            // CalibrationResult, CalcControlSample and QuanCalc read the fitted functions from.
            var peakControlSupplier = Welnovel.Analytic31.Combine.CombineExtension.AddChromatogramToPackage(calibrationChromatograms);
            // Inverse relation is set before Calibration.Run, so the fit is run with this setting.
            peakControlSupplier.Chromatogram.ProcessCalibration.UseInverseRelation = true;

            var gost32918 = new ProcessCalibration();
            // Runs with an empty callback. The functions and statistics on each peak are read
            // after this call returns.
            Calibration.Run(peakControlSupplier, gost32918, () => { });
            return peakControlSupplier;
        }

        /// <summary>
        /// Finds the diluent gas by synonym in the reference list stored under id and returns its
        /// molar mass, or NaN when the list or entry is missing. CalcControlSample uses this
        /// lookup, while CreatePackage uses the fixed table in GetDiluentGasMolarMass.
        /// </summary>
        private static double GetMolarMass(string id, CombineData data, Gost32918DiluentGas diluentGas)
        {
            var list = data.References.FirstOrDefault(r => r.Key == id).Value;
            var mm = list?.FirstOrDefault(c => CombineBase.IsRefSynonim(data, id, c.Name, diluentGas.ToString()))?.MolarMass;
            return mm ?? double.NaN;
        }

        /// <summary>
        /// Called for each calibration chromatogram in CreatePackage and for the first control
        /// chromatogram in CalcControlSample.
        /// </summary>
        private static double GetMolarVolume(Chromatogram.Model.Chromatogram chromatogram)
        {
            // A missing or zero pressure falls back to 101.325 and a missing or zero temperature
            // to 20. This keeps the division below away from zero, but a negative pressure is not
            // guarded.
            var pressure = chromatogram.Extras.GetExtraValue(Pressure, 101.325);

            if (pressure == 0)
            {
                pressure = 101.325;
            }

            var temperature = chromatogram.Extras.GetExtraValue(Temperature, 20.0);

            if (temperature == 0)
            {
                temperature = 20.0;
            }

            // Ideal-gas molar volume scaled from 0 °C and 101.325 kPa to the chromatogram's
            // conditions. Example: 20 °C at 101.325 kPa gives 22.4 * 293.15 / 273.15 ≈ 24.04.
            return 22.4 * ((273.15 + temperature) / 273.15) * 101.325 / pressure;
        }

        /// <summary>
        /// Returns the tuples that PeakTuple.ParallelPeaks gives for this peak, channel, package
        /// and purpose. Each tuple holds a chromatogram and its peak, which may be null. A null or
        /// non-permanent peak, or one whose owner channel or package cannot be found, yields an
        /// empty array. The optional arguments replace the owner lookups.
        /// </summary>
        private static IEnumerable<PeakTuple> GetParallelPeaks(Chromatogram.Model.Peak peak,
            ChromatogramPurpose purpose, Chromatogram.Model.Channel chan = null, ChromatogramPackage pack = null)
        {
            if (peak == null || !peak.IsPermanent)
                return new PeakTuple[0];
            var Channel = chan ?? peak.FindOwner<Chromatogram.Model.Channel>();
            var chromatogramPackage = pack ?? peak.FindOwner<ChromatogramPackage>();
            if (chromatogramPackage == null || Channel == null)
                return new PeakTuple[0];
            // Orders the package's own chromatogram first, then tuples that have a peak, then the
            // newest analyses.
            return PeakTuple.ParallelPeaks(peak, Channel, chromatogramPackage, purpose)
                .OrderBy(a => a.Chromatogram != chromatogramPackage.Chromatogram)
                .ThenBy(a => a.Peak == null)
                .ThenByDescending(a => a.Chromatogram.AnalyseDate).ToArray();
        }

        private static double GetCompressFactor(string id, CombineData data, string component)
        {
            var compFactor = 1.0;

            var refDic = data.References.FirstOrDefault(r => r.Key == id);
            // FirstOrDefault on key-value pairs returns the default pair when nothing matches, so
            // a null Key means no reference list exists for id.
            if (refDic.Key == null)
                return compFactor;
            var refItem = refDic.Value.FirstOrDefault(c => CombineBase.IsRefSynonim(data, id, c.Name, component));

            if (refItem == null)
                return compFactor;
            // A missing compress factor extra defaults to 1, as do a missing reference and a
            // missing component.
            var value = refItem.Extras.FirstOrDefault(e => e.Name == CompressFactor)?.Value ?? "1.0";
            compFactor = value.ToDouble();

            return compFactor;
        }

        /// <summary>
        /// For each control peak, takes the calibrated amount from the fitted function and divides
        /// it by the control sample mass to get a concentration. It then converts the stored
        /// standard into the same unit and stores concentration, standard, norm, calibrated amount
        /// and sample mass as Id-prefixed extras on the peak. Nothing is returned, and
        /// CalibrationControl and QuanCalc read these extras afterwards.
        /// </summary>
        public static void CalcControlSample(string id, CombineData data, CombineSettings settings, Chromatogram.Model.Chromatogram chromatogramCalibration,
            Chromatogram.Model.Chromatogram chromatogramControl, List<PeakWrapper> allControlPeaks,
            SulfurRepeatability[] sulfurRepeatabilities, Gost32918Conc concType, Gost32918DiluentGas diluentGas)
        {
            // With no control chromatogram or no control peaks, no extras are written, so later
            // lookups return their NaN defaults.
            if (chromatogramControl == null || allControlPeaks.Count() < 1)
            {
                return;
            }
            // Rounding for the stored amount and mass is fixed at F1, independent of the
            // CommonRounding setting.
            string roundingResult = "F1";
            // All three values describe the diluent gas, not the component. The molar volume comes
            // from the control chromatogram's own pressure and temperature.
            var molarMass = GetMolarMass(id, data, diluentGas);
            var molarVolume = GetMolarVolume(chromatogramControl);
            var compressFactor = GetCompressFactor(id, data, diluentGas.ToString());
            foreach (var controlPeak in allControlPeaks)
            {
                // Assumes the calibration package has a channel named after the control peak's
                // detector; FirstOrDefault would return null otherwise. Peaks with a zero
                // calibration concentration are skipped.
                var controlCalibratedPeak = chromatogramCalibration.Channels
                    .FirstOrDefault(c => c.Name == controlPeak.Detector).Peaks
                    .FirstOrDefault(p => p.Name == controlPeak.Name);
                if (controlCalibratedPeak == null || controlCalibratedPeak.Concentration.Value.IsZero())
                {
                    continue;
                }
                var function = (controlCalibratedPeak.CalibrationFunc as PolynomialCalibrationFunction);
                // Если линейная функция, K0 и так должно быть
                if (function.K.Count < 2)
                {
                    continue;
                }
                var functionK1 = function.K[1];
                var functionK0 = function.K[0];
                // The calibration is logarithmic: lg(Area) = K0 + K1 * lg(Q). Solving for lg(Q)
                // gives Y, and 10^Y is the calibrated amount. K1 of zero yields infinity or NaN.
                var Y = (Math.Log10(controlPeak.Area) - functionK0) / functionK1; // Ищем концентрацию на полученной калибровке
                var uG = Math.Pow(10, Y); // Содержания серии в пробе, ррm

                // Mass of the sample, where controlPeak.Volume is scaled by molarMass /
                // molarVolume. Example: nitrogen 28.01286, volume 1, molar volume 24.04 gives Gg ≈
                // 28.01286 * 0.001 / 24.04 ≈ 0.001165.
                var Gg = molarMass * controlPeak.Volume * 0.001 / molarVolume;
                // Example: uG 0.01 with Gg 0.001165 gives X ≈ 8.58.
                var X = uG / Gg; // Содержания серии в поверочной газовой смеси, ррм 
                // перевод в нужные единицы
                var standardCons = controlPeak.ConcStandard.Value;
                switch (concType)
                {
                    case Gost32918Conc.Mgm3:
                        // Converts the stored standard concentration to the unit used for X.
                        // Example: standardCons 10 with factor 1 and nitrogen gives 10 * 1000 *
                        // 8.314 * 293.15 / (28.01286 * 101325) ≈ 8.59.
                        standardCons = standardCons * compressFactor * 1000 * 8.314 * 293.15 / (molarMass * 101325);
                        break;
                    case Gost32918Conc.PpmVolume:
                        var peakCompressFactor = GetCompressFactor(id, data, controlPeak.Name);
                        // Scales by the ratio of the peak's molar mass to the diluent's, corrected
                        // by the diluent and peak compress factors. A missing peak molar mass
                        // gives 0 here, so standardCons becomes 0.
                        standardCons = standardCons * compressFactor * controlPeak.MolarMass(id, 0) /
                                       (molarMass * peakCompressFactor);
                        break;
                    // Uses the same molar-mass ratio as PpmVolume, but without compress factors.
                    case Gost32918Conc.PpmMolar:
                        standardCons = standardCons * controlPeak.MolarMass(id, 0) / molarMass;
                        break;
                    case Gost32918Conc.VolPercent:
                        // Volume percent carries an extra factor of 10000 on top of the molar-mass
                        // ratio. PpmMass falls through the switch unchanged.
                        standardCons = standardCons * controlPeak.MolarMass(id, 0) * 10000 / molarMass;
                        break;
                }

                // Stores the measured concentration together with the converted standard and the
                // norm for the standard's band.
                CalcRepeatability(sulfurRepeatabilities, standardCons, X, controlPeak);
                // IsNotRound stores the full values. Otherwise the amount and mass are rounded to
                // one decimal before storing.
                if (settings.IsNotRound)
                {
                    controlPeak.AddExtra(Id + ConcNg, uG);
                    controlPeak.AddExtra(Id + MassControlSample, Gg);
                }
                else
                {
                    controlPeak.AddExtra(Id + ConcNg, uG.RoundedDouble(roundingResult));
                    controlPeak.AddExtra(Id + MassControlSample, Gg.RoundedDouble(roundingResult));
                }
            }
        }
        /// <summary>
        /// The "50802" check runs first, so a name containing both numbers gets Norm50802.
        /// </summary>
        private static SulfurRepeatability[] GetSulfurRepeatabilities(string document)
        {
            // The table is chosen by the section name, so the name must contain "50802" or "33690"
            // to select those norms. Any other name gets Norm32918.
            if (document.Contains("50802"))
            {
                return Norm50802;
            }
            else if (document.Contains("33690"))
            {
                return Norm33690;
            }
            return Norm32918;
        }
        /// <summary>
        /// Finds the norm for concStandard's band and stores conc, concStandard and the norm as
        /// Id-prefixed extras on the peak. Example with Norm32918: a standard of 3 matches the
        /// inclusive first band 1..3 and gets 0.7, while 3.5 gets 2.2.
        /// </summary>
        private static void CalcRepeatability(SulfurRepeatability[] sulfurRepeatabilities, double concStandard, double conc,
            PeakWrapper peak)
        {
            // Если в таблице не найдено заначение
            double norm = double.NaN;
            foreach (var t in sulfurRepeatabilities)
            {
                // The first band includes its lower bound and the later bands exclude it, so a
                // boundary value such as 3 falls into the lower band, never both. A value outside
                // every band leaves norm as NaN, which is reported as unnormed.
                if (t == sulfurRepeatabilities.FirstOrDefault()) // Для первого значения - включительно
                {
                    if (t.Min <= concStandard && concStandard <= t.Max)
                    {
                        norm = t.Norm;
                        break;
                    }
                }
                else if (t.Min < concStandard && concStandard <= t.Max)
                {
                    norm = t.Norm;
                    break;
                }
            }

            peak.AddExtra(Id + ControlConc, conc);
            peak.AddExtra(Id + ControlConcStandard, concStandard);
            peak.AddExtra(Id + ControlAccuracyNorm, norm);
        }

        private static void CalcSampleMass(CombineData data, List<PeakWrapper> allPeaks)
        {
            foreach (var peak in allPeaks)
            {
                // Считаем массу пробы как [т.е. mg H2S/m3 = mg H2S / (v*p)]
                var chromatogram = data.Package.AllChromatograms.FirstOrDefault(c => c.Id == peak.ChromId);
                // Wrappers whose chromatogram id is not in the package keep their volume
                // unchanged.
                if (chromatogram == null)
                    continue;

                var density = chromatogram.Extras.GetExtraValue(Density, 0.85);

                if (density == 0)
                {
                    density = 0.85; // макс. плотность газового конденсата
                }

                // Multiplies the peak volume by density, so it must run exactly once per wrapper
                // and before QuanCalc divides by it. Missing or zero density uses 0.85.
                peak.Volume = peak.Volume * density;
            }
        }

        /// <summary>
        /// Fixed molar mass per diluent gas. Any value not listed falls back to the nitrogen
        /// figure.
        /// </summary>
        private static double GetDiluentGasMolarMass(Gost32918DiluentGas diluentGas)
        {
            switch (diluentGas)
            {
                case Gost32918DiluentGas.Argon:
                    return 39.948;
                case Gost32918DiluentGas.Nitrogen:
                    return 28.01286;
                case Gost32918DiluentGas.Helium:
                    return 4.002602;
                case Gost32918DiluentGas.Methane:
                    return 16.04;
                case Gost32918DiluentGas.Ethane:
                    return 30.07;
                case Gost32918DiluentGas.Propane:
                    return 44.1;
                default:
                    return 28.01286;
            }
        }

        /// <summary>
        /// Builds the calibration table with one row per real calibration peak and chromatogram,
        /// grouped by component. The first row of each group carries the function text and chart,
        /// and R2 and RSD come from the fitted statistics. Rows are ordered by molar mass, taken
        /// from the peak extra or, when allCalibratedPeaks is given, from a wrapper with the same
        /// name.
        /// </summary>
        public static ReportSubSection CalibrationResult(ChromatogramPackage package, string id, string name, List<PeakWrapper> allCalibratedPeaks = null)
        {
            var subSection = new ReportSubSection
            {
                Id = id,
                Name = name,
                Messages = new Cells()
            };

            if (package == null)
            {
                subSection.Messages.AddCellError(Resources.CommonCalibrationChromatogramsNotSelect);
                return subSection;
            }
            subSection.Style = TableStyle.SingleRow;
            subSection.Table = new ReportTable();
            // Groups the component, R2, RSD and chart columns, which each hold one value per
            // component.
            subSection.GroupForColumns = new List<int> { 0, 4, 5, 6 };
            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader("Number", "#");
            subSection.AddKeyAndSimpleHeader("Amount", Resources.Gost32918CalibrationAmount);
            subSection.AddKeyAndSimpleHeader("Area", Resources.Gost32918Area);
            subSection.AddKeyAndSimpleHeader("R2", Resources.Gost32918_2014Determination);
            subSection.AddKeyAndSimpleHeader("RSD", Resources.MainCalibrationRSD);
            subSection.AddKeyAndSimpleHeader("Chart", Resources.Gost32918CalibrationFunction);

            // Flattens the peaks of every channel, placeholders included, and orders them by
            // ordinal number, apex or retention time, then calculation index.
            var peaks = package.Chromatogram.Channels.SelectMany(channel => channel.Peaks,
                        (channel, peak) => new CalibrationPeakWithMolarMass(peak, channel, package.Chromatogram, peak.Extras.GetExtraValue("Gost32918_2014MolarMass", Double.NaN)))
                .OrderBy(p => p.Peak.OrdinalNumber).ThenBy(p => p.Peak.Points?.Top?.Time ?? p.Peak.Retention.Time.Value)
                .ThenBy(p => p.Peak.Calculation.Index)
                .ToArray();

            if (allCalibratedPeaks != null)
            {
                foreach (var peak in peaks)
                {
                    var peakWrapper = allCalibratedPeaks.FirstOrDefault(p => p.Name == peak.Peak.Name);
                    if (peakWrapper != null)
                    {
                        // Replaces the extra-based molar mass. A matching wrapper without a molar
                        // mass sets NaN.
                        var mm = peakWrapper.MolarMass(Id, Double.NaN);
                        peak.MolarMass = mm;
                    }
                }
            }
            // OrderBy on doubles places NaN molar masses before all numbers, so components without
            // a molar mass come first.
            foreach (var calibrationPeak in peaks.OrderBy(p => p.MolarMass))
            {
                // No channel or package is passed, so the owners are found from the peak itself.
                var parallelPeaks = GetParallelPeaks(calibrationPeak.Peak, ChromatogramPurpose.Calibration);
                var statistics = (calibrationPeak.Peak.CalibrationFunc as ICalibrationStatistics)?.Statistics;
                var r2 = statistics?.Determination ?? double.NaN;
                var rsd = statistics?.RelativeStandardDeviation ?? double.NaN;
                bool isFirst = true;
                var title = calibrationPeak.Peak.CalibrationFunc.FuncToString(null);
                Bitmap chart = null;
                var chartSettings = new ChartSettings()
                {
                    Width = 200,
                    Height = 150,
                    LabelX = "Lg(" + Resources.Gost32918Q + ")",
                    LabelY = "Lg(" + Resources.Gost32918S + ")"
                };
                // The chart is drawn through the WPF application dispatcher. Without a running
                // Application, chart stays null and only the function text is shown.
                if (Application.Current != null && Application.Current.Dispatcher != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        chart = ReportChart.GetCalibrationChart(calibrationPeak.Peak, chartSettings);
                    }));

                }
                var base64Chart = chart?.Bitmap2Base64() ?? "";
                // The chart is embedded in the cell as a base64 PNG image at 200 by 150, matching
                // the chart settings.
                var chartString = !string.IsNullOrEmpty(base64Chart) ? $"<img src=\"data:image/png;base64,{base64Chart}\" width=\"{200}\" height=\"{150}\"/>" : "";
                var titleAndChart = title + "<br/>" + chartString;
                // Rows follow chromatogram numbers. Tuples without a peak and placeholder peaks
                // are skipped, so isFirst stays true until the first printed row.
                foreach (var peakTuple in parallelPeaks.OrderBy(p => p.Chromatogram.Number))
                {
                    if (peakTuple.Peak == null || CombineHelper.IsExtraExist(peakTuple.Peak.Extras, "FakePeakAddedToFirstChromatogram"))
                        continue;
                    var rowCells = new Cells();
                    var concentration = peakTuple.Peak.Concentration.Value;
                    rowCells.AddCell(peakTuple.Peak.Name);
                    rowCells.AddCell(peakTuple.Chromatogram.Number);
                    rowCells.AddCell(concentration, "F2");
                    rowCells.AddCell(peakTuple.Peak.Calculation.Area, "F3");
                    rowCells.AddCell(r2, "F3");
                    rowCells.AddCell(rsd, "F3");
                    // Only the first printed row of a component carries the function text and
                    // chart.
                    rowCells.AddCell(isFirst ? titleAndChart : subSection.AsPrev());
                    subSection.Table.Add(rowCells);
                    isFirst = false;
                }
            }
            // The note is appended after the table whatever rows were produced.
            subSection.Messages.AddCell(Resources.Gost32918CalibrationNote);

            return subSection;
        }

        /// <summary>
        /// Builds the control acceptance table. For each control component it averages the
        /// ControlConc extras over its peaks, compares the absolute difference from the stored
        /// standard with the norm, and marks the row acceptable, unacceptable or unnormed. The
        /// extras come from CalcControlSample, so that method must run first. Missing extras give
        /// NaN and blank cells.
        /// </summary>
        public static ReportSubSection CalibrationControl(CombineData data, CombineSettings settings, string id, string calcName, List<PeakWrapper> controlPeaks, string subSectionId,
            Gost32918Conc concUnit, bool isTestMode)
        {
            var subSection = new ReportSubSection
            {
                Id = subSectionId,
                Name = Resources.Gost32918Control,
                Style = TableStyle.SingleRow,
                Messages = new Cells(),
                Table = new ReportTable(),
                AdditionalHeaders = new List<string>()
            };

            // An empty control list yields only the not-selected error, with no table rows.
            if (controlPeaks.Count < 1)
            {
                subSection.Messages.AddCellError(Resources.Gost32918ControlChromatogramNotSelected);
                return subSection;
            }

            // The header for the source-unit column is looked up by a resource name built from the
            // enum, for example "Gost32918Conc_Mgm3".
            var concUnitStringFormat = Resources.ResourceManager.GetString($"Gost32918Conc_{concUnit}");
            subSection.AdditionalHeaders.Add(Resources.CommonComponent);
            subSection.AdditionalHeaders.Add($"{Resources.Gost32918ConсStandard}");
            subSection.AdditionalHeaders.Add(Resources.Gost32918ConсStandard);
            subSection.AdditionalHeaders.Add(Resources.Gost32918Conс);
            // Test mode adds the calibrated amount and sample mass columns. Headers and row cells
            // must be added in the same order for the columns to line up.
            if (isTestMode)
            {
                subSection.AdditionalHeaders.Add("Mng");
                subSection.AdditionalHeaders.Add("Msample");
            }
            subSection.AdditionalHeaders.Add(Resources.Gost32918Accuracy);
            subSection.AdditionalHeaders.Add(Resources.Gost32918AccuracyNorm);
            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability);
            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            subSection.AddKeyAndSimpleHeader(ControlConcStandardSource, concUnitStringFormat);
            subSection.AddKeyAndSimpleHeader(ControlConcStandard, Resources.Gost32918PpmMass);
            subSection.AddKeyAndSimpleHeader(ControlConc, Resources.Gost32918Conс);
            if (isTestMode)
            {
                subSection.AddKeyAndSimpleHeader(ConcNg, "Mng");
                subSection.AddKeyAndSimpleHeader(MassControlSample, "Msample");
                subSection.GroupForColumns = new List<int> { 4 };
            }
            subSection.AddKeyAndSimpleHeader(ControlAccuracy, Resources.Gost32918Accuracy);
            subSection.AddKeyAndSimpleHeader(ControlAccuracyNorm, Resources.Gost32918AccuracyNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);
            var isPassed = true;
            controlPeaks = controlPeaks.OrderBy(p => p.Extras.GetExtraValue("Gost32918_2014MolarMass", Double.NaN))
                .ToList();

            // The distinct component names set the row order, one row per name.
            var components = controlPeaks.OrderBy(p => p.MolarMass(Gost32918ConcSource)).Select(p => p.Name).Distinct();
            // The rounding format is read from the CommonRounding setting and defaults to F1 when
            // it is absent.
            var roundingResult = CombineBase.GetValue(settings.Calculations, calcName, "CommonRounding", "F1");
            foreach (var name in components)
            {
                // Peaks are matched to a component by reference synonym, so differently named
                // peaks of one component share a row.
                var peaks = controlPeaks.Where(p => CombineBase.IsRefSynonim(data, id, p.Name, name));
                var first = peaks.FirstOrDefault();
                if (first == null)
                    continue;
                // NaN values from peaks that CalcControlSample skipped are left out. If none
                // remain, the average is NaN and the accuracy is NaN too.
                var roundedPeaks = peaks.Select(p => p.Extras.GetExtraValue(Id + ControlConc, double.NaN)).Where(v => !Double.IsNaN(v)).ToArray();
                var average = roundedPeaks.Length > 0 ? roundedPeaks.Average() : double.NaN;
                var standardCons = first.Extras.GetExtraValue(Id + ControlConcStandard, double.NaN);
                // Example: an average of 8.7 against a standard of 8.59 gives 0.11, which is
                // compared with the norm after rounding.
                var accuracy = Math.Abs(average - standardCons);
                var accuracyRoundedTable = settings.IsNotRound ? accuracy : accuracy.RoundedDouble(roundingResult);
                // StoRaldeza56 allows 15% of the standard. The other ids use the norm stored by
                // CalcRepeatability.
                var accuracyNorm = id == "StoRaldeza56" ?
                    standardCons * 0.15 : first.Extras.GetExtraValue(Id + ControlAccuracyNorm, double.NaN);
                // A NaN norm is reported as unnormed and does not fail the check. Only an
                // unacceptable row fails the overall control.
                var acc = double.IsNaN(accuracyNorm)
                    ? Resources.Gost32918Unnormed
                    : accuracyRoundedTable <= accuracyNorm
                        ? Resources.CommonAcceptable
                        : Resources.Gost32918Unacceptable;
                var styleCell = CellStyle.Regular;
                if (acc == Resources.Gost32918Unacceptable)
                {
                    isPassed = false;
                    styleCell = CellStyle.RedColor;
                }

                var rowCells = new Cells();
                rowCells.AddCell(name);
                // Shows the peak's ConcStandard in its source unit with up to six decimals. A NaN
                // value prints blank.
                var standartChl = first.ConcStandard.Value;
                rowCells.AddCell(double.IsNaN(standartChl) ? "" : standartChl.ToString("0.0#####"));
                rowCells.AddCell(double.IsNaN(standardCons)
                            ? new Cell("")
                            : new Cell(standardCons, roundingResult));
                rowCells.AddCell(double.IsNaN(average)
                            ? new Cell("")
                            : new Cell(average, "F1"));
                if (isTestMode)
                {
                    rowCells.AddCell(first.Extras.GetExtraValue(Id + ConcNg, double.NaN));
                    rowCells.AddCell(first.Extras.GetExtraValue(Id + MassControlSample, double.NaN));
                }
                rowCells.AddCell(double.IsNaN(accuracy)
                            ? new Cell("")
                            : new Cell(accuracy, roundingResult));
                rowCells.AddCell(double.IsNaN(accuracyNorm)
                            ? new Cell("")
                            : new Cell(accuracyNorm, "F1"));
                rowCells.AddCell(acc, styleCell);
                subSection.Table.Add(rowCells);
            }

            // The date printed is that of the first peak after the molar-mass sort.
            var firstPeak = controlPeaks.FirstOrDefault();
            if (firstPeak != null)
            {
                var s = string.Format(Resources.Gost32918CalibrationControlDate, firstPeak.ChromDate.ToString("yyyy-MM-dd HH:mm:ss"));
                subSection.Messages.AddCell(s);
            }
            // The overall verdict is shown in error style when any row was unacceptable.
            var accStyle = isPassed ? CellStyle.Regular : CellStyle.Error;
            subSection.Messages.AddCell(isPassed
                ? Resources.Gost32918CalibrationAcceptable
                : Resources.Gost32918CalibrationUnacceptable, accStyle);

            return subSection;
        }

        /// <summary>
        /// Builds a table of concentrations per component and chromatogram number, with average,
        /// range, range norm and acceptance. For sample ids each value is the calibrated amount
        /// divided by the density-scaled volume, while control ids reuse the stored ControlConc
        /// extra. For one calculation it also adds a mercaptan sum row, followed by a
        /// missing-function message and density notes.
        /// </summary>
        public static ReportSubSection QuanCalc(CombineData data,
            CombineSettings settings, string id, string calcName, List<PeakWrapper> allPeaks,
            ChromatogramPackage calibrationPackage, string subSectionId,
            SulfurRepeatability[] sulfurRepeatabilities,
            ErrorsForSection errors = null)
        {
            if (errors == null)
            {
                errors = new ErrorsForSection();
            }
            // Any id containing "Ctrl" counts as control, which includes "GradCtrl".
            var isControl = subSectionId.Contains("Ctrl");
            var AddErorNoCalibrationFunction = false;
            var ListErorNoCalibrationFunction = new List<string>();
            var subSection = new ReportSubSection
            {
                Id = subSectionId,
                Name = isControl ? Resources.Gost32918ControlAverageConc : "",
                Style = TableStyle.SingleRow,
                Table = new ReportTable(),
                IsNumerableMessages = false,
                AdditionalHeaders = new List<string>()
            };
            if (allPeaks.Count < 1)
            {
                if (isControl)
                {
                    subSection.Messages.AddCellError(Resources.Gost32918ControlChromatogramNotSelected);
                    return subSection;
                }
                subSection.Messages.AddCellError(Resources.Gost32918AnalisysChromatogramNotSelected);
                return subSection;
            }
            // One column per distinct chromatogram number in ascending order, and each component
            // row gets one cell per number.
            var chromatogramsNumbers = allPeaks.Select(p => p.ChromNumber).OrderBy(a => a).Distinct().ToArray();
            // calibrationPackage must be non-null here. GetReportSection reaches this call only
            // after finding calibration chromatograms.
            var peaks = calibrationPackage.Chromatogram.Channels.Where(c => c.IsIntegrable).SelectMany(c => c.Peaks);
            subSection.AdditionalHeaders.Add(Resources.CommonComponent);
            // The chromatogram columns and the average column share one group header text.
            subSection.AdditionalHeaders.AddRange(Enumerable.Repeat(Resources.Gost32918Conc, chromatogramsNumbers.Length + 1));
            subSection.AdditionalHeaders.Add(Resources.Gost32918Range);
            subSection.AdditionalHeaders.Add(Resources.Gost32918RangeNorm);
            subSection.AdditionalHeaders.Add(Resources.CommonAcceptability);
            subSection.AddKeyAndSimpleHeader("Component", Resources.CommonComponent);
            foreach (var num in chromatogramsNumbers)
                subSection.AddKeyAndSimpleHeader($"Num{num}", $"#{num}");
            subSection.AddKeyAndSimpleHeader("ConcAvg", Resources.CommonAverage);
            subSection.AddKeyAndSimpleHeader("Range", Resources.Gost32918Range);
            subSection.AddKeyAndSimpleHeader("RangeNorm", Resources.Gost32918RangeNorm);
            subSection.AddKeyAndSimpleHeader("Acceptability", Resources.CommonAcceptability);

            var roundingResult = CombineBase.GetValue(settings.Calculations, calcName, "CommonRounding", "F1");
            // Sorting by molar mass decides row order and which peak is found first for each
            // chromatogram.
            allPeaks = allPeaks.OrderBy(p => p.Extras.GetExtraValue("Gost32918_2014MolarMass", Double.NaN)).ToList();
            var components = allPeaks.Select(p => p.Name).Distinct();
            List <string> messageDensity = new List<string>();            
            // Accumulates the averages of the two mercaptans, which are used only for the sum row
            // below.
            double v_CH3SH_C2H5SH = 0;
            foreach (var name in components)
            {
                var rowCells = new Cells();
                rowCells.AddCell(name);
                // Min and max start at the extremes, so the first value sets both.
                double concMin = double.MaxValue;
                double concMax = double.MinValue;
                var concsForAverage = new List<double>();
                foreach (var chromatogramNumber in chromatogramsNumbers)
                {
                    // Uses at most one peak per component and chromatogram number, the first one
                    // in molar-mass order.
                    var peak = allPeaks
                        .FirstOrDefault(p => ((CombineBase.IsRefSynonim(data, id, p.Name, name)) &&
                                             (chromatogramNumber == p.ChromNumber)));
                    // The peak's volume has already been multiplied by density in CalcSampleMass.
                    // A missing peak gives NaN.
                    var SumVolume = peak?.Volume ?? Double.NaN;
                    double density;
                    bool isErrorDensity = false;
                    try
                    {
                        // The extra value is cast directly to double. A non-double value throws
                        // and falls back to 0.85 with a warning message.
                        density = (double)(data.Package.AllChromatograms
                                .FirstOrDefault(c => c.Number == chromatogramNumber)?.Extras.FirstOrDefault(e => e.Key == "315Density")?.Value ?? 0.85);
                    }
                    catch
                    {
                        density = 0.85;
                        isErrorDensity = true;
                    }
                    
                    if (density == 0)
                    {
                        density = 0.85;
                        isErrorDensity = true;
                    }
                    // Keeps one note per chromatogram number and density value, in its warning
                    // form when the default was used.
                    string messageSet = isErrorDensity ? string.Format(Resources.Gost32918DensityMsgWarn, chromatogramNumber, density.ToString("0.000")) : string.Format(Resources.Gost32918DensityMsg, chromatogramNumber, density.ToString("0.000"));
                    if (!messageDensity.Contains(messageSet))
                    {                      
                        messageDensity.Add(messageSet);                       
                    }
                    if (peak != null)
                    {
                        // The function is found by synonym among the package peaks, so sample and
                        // calibration names may differ.
                        var function = (peaks.FirstOrDefault(p => CombineBase.IsRefSynonim(data, id, p.Name, peak.Name))
                                            ?.CalibrationFunc as PolynomialCalibrationFunction);
                        // Если линейная функция, K0 и так должно быть
                        if ((function == null ) || (function.K.Count < 2))
                        {

                            // For control rows a missing function leaves a blank cell without
                            // adding a message.
                            if (!isControl)
                            {
                                AddErorNoCalibrationFunction = true;
                                ListErorNoCalibrationFunction.Add(name);
                            }
                                
                            rowCells.AddCell("");
                            // Skipping here keeps this chromatogram out of the average and out of
                            // the range, unlike an absent peak, which adds zero.
                            continue;
                        }

                        var functionK1 = function.K[1];
                        var functionK0 = function.K[0];
                        var Y = (Math.Log10(peak.Area) - functionK0) / functionK1; // Ищем концентрацию на полученной калибровке
                        // Control rows reuse the concentration from CalcControlSample. Sample rows
                        // divide the calibrated amount by the density-scaled volume.
                        var X = isControl
                            ? peak.Extras.GetExtraValue(Id + ControlConc, double.NaN)
                            : Math.Pow(10, Y) / SumVolume;
                        concsForAverage.Add(X);
                        if (X < concMin)
                        {
                            concMin = X;
                        }

                        if (X > concMax)
                        {
                            concMax = X;
                        }
                        // NaN values, such as a missing ControlConc on control rows, print as
                        // blank cells.
                        rowCells.AddCell(Double.IsNaN(X) ? new Cell("") : new Cell(X, roundingResult));
                    }
                    else
                    {
                        // A chromatogram without the component counts as zero in the average but
                        // is left out of the min and max range.
                        concsForAverage.Add(0);
                        rowCells.AddCell(0);
                    }
                }
                // Zeros added for absent peaks are included in this average.
                var average = CombineHelper.AverageBySettings(concsForAverage, settings, val => val);
                // The average cell is bold and fixed at one decimal, regardless of CommonRounding.
                var averageCell = new Cell(average, CellStyle.Bold, "F1");
                if (!isControl)
                {
                    // Averages below the first band or above the last band are shown as "<min" or
                    // ">max". The value used for norm and acceptance stays numeric.
                    var minRep = sulfurRepeatabilities.FirstOrDefault()?.Min ?? double.NaN;
                    if (average < minRep)
                    {
                        averageCell.ValueString = $"&lt;{minRep:F1}";
                    }

                    var maxRep = sulfurRepeatabilities.LastOrDefault()?.Max ?? double.NaN;
                    if (average > maxRep)
                    {
                        averageCell.ValueString = $"&gt;{maxRep:F1}";
                    }
                }
                rowCells.AddCell(averageCell);

                if (CombineBase.IsRefSynonim(data, id, name, "CH3SH") || CombineBase.IsRefSynonim(data, id, name, "C2H5SH"))
                {
                    v_CH3SH_C2H5SH += average;
                }

                // If every value was skipped, concMax - concMin is -infinity and the range cell is
                // left blank.
                var range = Math.Abs(concMax - concMin);
                rowCells.AddCell(double.IsInfinity(range) || double.IsNaN(range)
                    ? new Cell("")
                    : new Cell(range, roundingResult));
                // Если в таблице не найдено заначение
                double norm = double.NaN;
                // Same banding as CalcRepeatability, applied to the average concentration instead
                // of the standard.
                foreach (var t in sulfurRepeatabilities)
                {
                    if (t == sulfurRepeatabilities.FirstOrDefault()) // Для первого значения - включительно
                    {
                        if ((t.Min <= average) && (average <= t.Max))
                        {
                            norm = t.Norm;
                            break;
                        }
                    }
                    else if ((t.Min < average) && (average <= t.Max))
                    {
                        norm = t.Norm;
                        break;
                    }
                }

                // The norm is shown with one decimal and left blank when no band matched.
                rowCells.AddCell(Double.IsNaN(norm) ? new Cell("") : new Cell(norm, "F1"));
                // Acceptance compares the range rounded to the report format, so the decision
                // matches the printed figure unless IsNotRound is set.
                var rangeRounded = settings.IsNotRound ? range : range.RoundedDouble(roundingResult);
                var acc = double.IsNaN(norm)
                    ? Resources.Gost32918Unnormed
                    : rangeRounded <= norm ? Resources.CommonAcceptable : Resources.Gost32918Unacceptable;
                var styleCell = acc == Resources.Gost32918Unacceptable ? CellStyle.RedColor : CellStyle.Regular;
                rowCells.AddCell(acc, styleCell);
                subSection.Table.Add(rowCells);
            }

            // Only the 50802-2021 calculation prints the mercaptan sum, with values below 4 (after
            // rounding) shown as "<4.0".
            if (!isControl && _calcName == Gost50802_2021)
            {
                Cells rowCells = new Cells();
                // Example: averages of 2.46 and 1.51 sum to 3.97 and round to 4.0, which prints as
                // 4. A sum of 3.94 rounds to 3.9 and the row shows <4.0.
                var worldSum = settings.IsNotRound ? v_CH3SH_C2H5SH : v_CH3SH_C2H5SH.RoundedDouble("F1");
                if (worldSum >= 4)
                {
                    rowCells.AddCell(Resources.Gost32918MercaptanesSum, CellStyle.Italic, "R");
                    // One blank per chromatogram column keeps the sum under the average column,
                    // and three trailing blanks fill the range, norm and acceptability columns.
                    foreach (var num in chromatogramsNumbers)
                    {
                        rowCells.AddCell("");
                    }

                    rowCells.AddCell($"{worldSum}", CellStyle.Italic | CellStyle.Bold, "R");
                    rowCells.AddCell("");
                    rowCells.AddCell("");
                    rowCells.AddCell("");
                    subSection.Table.Add(rowCells);
                }
                else
                {
                    rowCells.AddCell(Resources.Gost32918MercaptanesSum, CellStyle.Italic, "R");
                    foreach (var num in chromatogramsNumbers)
                    {
                        rowCells.AddCell("");
                    }
                    // The cell gets the plain text, and ValueString gets the HTML-escaped form.
                    var cell = new Cell($"<4.0", CellStyle.Italic | CellStyle.Bold, "R");
                    cell.ValueString = "&lt;4.0";
                    rowCells.AddCell(cell);
                    rowCells.AddCell("");
                    rowCells.AddCell("");
                    rowCells.AddCell("");
                    subSection.Table.Add(rowCells);
                }
            }

            if (AddErorNoCalibrationFunction)
            {
                // Names are deduplicated because each chromatogram without a function adds the
                // name again.
                ListErorNoCalibrationFunction = ListErorNoCalibrationFunction.Distinct().ToList();
                var EmptyCalibrationFunctionComponent = string.Join(", ", ListErorNoCalibrationFunction);
                subSection.Messages.AddCell(string.Format(Resources.Gost32918CalibrationFunctionNotFound, EmptyCalibrationFunctionComponent));
            }
            // Density notes are shown only for sample rows.
            if (!isControl)
            {

                foreach (string s in messageDensity)
                {
                    subSection.Messages.AddCell(s);
                }
                
            }
            return subSection;
        }
    }
}
