/*
 * Builds the default settings and the report section for a detailed hydrocarbon analysis
 * calculation, and hands nearly all the work to the Dha helpers. GetReportSection first records
 * the calculation name in a static field and shows the settings. It then stops with an empty
 * section when no chromatogram is selected. Otherwise it builds the DHA settings and attaches the
 * reference package. It creates the final result object, gathers peaks and computes
 * carbon/hydrogen numbers, then renders either the fatal-error tables or the normal tables before
 * appending collected errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Astm6730_19
    {
        #region Const

        public const string Id = "Astm6730_19";
        public const int Version = 1;
        /// <summary>
        /// Static and shared by every call: each GetReportSection call overwrites it first, and the
        /// later steps of that call read it instead of the parameter.
        /// </summary>
        private static string _calcName;

        #endregion

        public static CalculationSettings DefaultSettings()
        {
            // The settings object's Version is set separately from the class constant. The locked
            // parameters are the embedded reference, the rounding format and the report-section
            // selector. With DhaToGroupCPlus true and DhaGroupPlus 7, grouping into a C-plus group
            // starts at 7.
            var settings = new CalculationSettings
            {
                Id = Id,
                Version = 9,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter { Name = "CommonReference", IsLock = true, Action=ActionId.ReferenceEmbedded, Value = Resources.CommonEmbedded},
                    new Parameter { Name = "DhaDetector", Value = DhaDetector.NoFilter },
                    new Parameter { Name = "DhaNormalizationDetectPart", Value = false},
                    new Parameter { Name = "DhaCalibrationFactor", Value = 1.0},
                    new Parameter { Name = "DhaOilDensity", Value = 0.850},
                    new Parameter { Name = "DhaToGroupCPlus", Value = true},
                    new Parameter { Name = "DhaGroupPlus", Value = 7 },
                    new Parameter { Name = "DhaOctaneNumForUnidentified", Value = false },
                    new Parameter { Name = "CommonRounding", Value = "F3", Action=ActionId.Rounding, IsLock = true},
                    new Parameter { Name = "DhaDetailedReportSections", Value = Resources.CommonReportShowAll, Values = new List<string>{ Resources.DhaSettingss, Resources.En13132Chroms, Resources.DhaPmIndex, Resources.DhaChemicalComposition, Resources.DhaMassTable, Resources.DhaVolumeTable, Resources.DhaMolarTable, Resources.CommonRepeatability, Resources.DhaHydrocarbonContentGroup, Resources.DhaOxygenates, Resources.DhaDensityMolarMassPressure, Resources.DhaBoilingTemperature, Resources.DistillationCompositionFractions, Resources.CommonReferenceOctaneNumberMotor, Resources.DhaHydrocarbonRatiosString, Resources.DistillationPeaks, Resources.DhaPeaksGroups}, Action = ActionId.ReportSectionsSelector, IsLock = true},
                    new Parameter { Name = "DhaReportType", Value = DhaReportType.Detailed },
                    new Parameter { Name = "CommonNewPdfPage", Value = false},
                    new Parameter { Name = Resources.DhaKeys , Value=DhaKeys.Empty},
                }
            };

            return settings;
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Runs before the chromatogram check, so the settings are shown even when the method
            // returns an empty section.
            Dha.ShowSettings(reportSection, settings, _calcName);
            // A package chromatogram numbered 0 counts as no selection, and only the "not
            // selected" message is returned.
            if (data.Package.Chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var dhaSettings = Dha.GetDhaSettings(settings, _calcName);
            // The reference is looked up by the class Id with an empty calculation name. The same
            // package is stored in dhaSettings.Refs and passed to CreateFinalObject, so both see
            // one reference.
            var refPackage = CombineHelper.GetReference(settings.Calculations, Id, "");
            dhaSettings.Refs = refPackage;
            dhaSettings.CalcId = Id;
            var reportObjectDha = Dha.CreateFinalObject(data, settings, dhaSettings, refPackage);

            DataPreparation.GetAllPeaks(data, settings);

            // The numbers come from the final object's PeaksForSending. They are stored back on
            // the object only after ShowCnHydrNumber has produced its subsection, which is passed
            // on to the normal table path.
            var numbers = Dha.GetCarHydrNumbers(Id, reportObjectDha.PeaksForSending, refPackage);

            var cHydrSs = Dha.ShowCnHydrNumber(numbers, reportSection, dhaSettings);
            reportObjectDha.CarbHydrNumber = numbers;

            // A non-empty FatalErrorMessage selects the fatal-error rendering, and the normal
            // tables are skipped entirely.
            if (!string.IsNullOrEmpty(reportObjectDha.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(reportSection, reportObjectDha, dhaSettings);
            }
            else
            {
                Dha.ShowTables(reportSection, reportObjectDha, cHydrSs, dhaSettings);
            }

            // Errors are appended last, with the flag set to true, after all tables are in the
            // section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
            return reportSection;
        }
    }
}
