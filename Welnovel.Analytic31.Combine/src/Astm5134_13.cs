/*
 * Builds the default settings and the report section for the calculation named by Id.
 * GetReportSection stores the calculation name in a static field and creates a section that shows
 * the settings. If the package has no chromatogram, it returns an empty section. Otherwise it
 * fills the Dha settings with the reference and Id, builds a result object, and computes the
 * numbers from Dha.GetCarHydrNumbers. It then renders either the fatal-error tables or the normal
 * tables, and appends the package errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    class Astm5134_13
    {
        /// <summary>
        /// Id is the settings Id and also the key passed to GetReference and GetCarHydrNumbers, so
        /// changing it changes which reference and data are matched.
        /// </summary>
        public const string Id = "Astm5134_13";
        public const int Version = 1;

        /// <summary>
        /// Holds the name from the latest GetReportSection call and is set at the start of that
        /// call, before any use.
        /// </summary>
        private static String _calcName;

        /// <summary>
        /// Returns a new settings object on each call, so one caller's edits to its parameters do
        /// not reach another caller's defaults.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // The report-sections parameter defaults to show-all, and its Values list holds the
            // individual sections that can be chosen instead.
            return new CalculationSettings
            {
                Id = Id,
                Version = 9,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter {Name = "CommonReference", IsLock = true,Action = ActionId.FileDialog ,
                        Value = Resources.CommonEmbedded },
                    new Parameter {Name = "DhaDetector", Value = DhaDetector.NoFilter},
                    new Parameter {Name = "DhaNormalizationDetectPart", Value = false},
                    new Parameter {Name = "DhaCalibrationFactor", Value = 1.0},
                    new Parameter {Name = "DhaOilDensity", Value = 0.85},
                    new Parameter {Name = "DhaToGroupCPlus", Value = true},
                    new Parameter {Name = "DhaGroupPlus", Value = 7},
                    new Parameter {Name = "DhaOctaneNumForUnidentified", Value = false},
                    new Parameter {Name = "CommonRounding", Value = "F3", Action = ActionId.Double, IsLock = true},
                    new Parameter {Name = "DhaDetailedReportSections", Value = Resources.CommonReportShowAll,
                        Values = new List<String>(){Resources.DhaSettingss,Resources.En13132Chroms,Resources.DhaPmIndex,Resources.DhaChemicalComposition,
                        Resources.DhaMassTable, Resources.DhaVolumeTable, Resources.DhaMolarTable, Resources.CommonRepeatability, 
                        Resources.DhaHydrocarbonContentGroup,Resources.DhaOxygenates, Resources.DhaDensityMolarMassPressure, Resources.DhaBoilingTemperature,
                        Resources.DistillationCompositionFractions, Resources.CommonReferenceOctaneNumberMotor,
                        Resources.DhaHydrocarbonRatiosString, Resources.DistillationPeaks, Resources.DhaPeaksGroups}, Action = ActionId.List, IsLock = true},
                    new Parameter {Name = "DhaReportType", Value = DhaReportType.Detailed},
                    new Parameter {Name = "CommonNewPdfPage", Value = false},
                    {new Parameter {Name = Resources.DhaKeys, Value = DhaKeys.Empty} }
                }
            };
        }

        /// <summary>
        /// Returns calculation section.
        /// </summary>
        /// <param name="data">Combine data.</param>
        /// <param name="settings">Setting.</param>
        /// <param name="calcName">Name of package occurred in calculations.</param>
        /// <returns>Calculation section.</returns>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, String calcName)
        {
            _calcName = calcName;
            // Both the section name and the new-page flag are derived from the calculation name,
            // not from Id.
            var section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            // Settings are added before the chromatogram check, so even the empty section returned
            // below carries them.
            Dha.ShowSettings(section, settings, _calcName);
            // A chromatogram number of zero means none is selected, and the method returns before
            // any calculation runs.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }
            var dhaSettings = Dha.GetDhaSettings(settings, _calcName);
            var refss = CombineHelper.GetReference(settings.Calculations, Id, "");
            // The reference and Id are stored on dhaSettings so that the later Dha calls receiving
            // dhaSettings can read them.
            dhaSettings.Refs = refss;
            dhaSettings.CalcId = Id;
            var resultData = Dha.CreateFinalObject(data, settings, dhaSettings, refss);
            // Runs after CreateFinalObject and before GetCarHydrNumbers reads
            // resultData.PeaksForSending.
            DataPreparation.GetAllPeaks(data, settings, ChromFilter.DataPackageRemover);
            var carHydrNumbers = Dha.GetCarHydrNumbers(Id, resultData.PeaksForSending, refss);
            // This subsection is passed to ShowTables only in the normal path, not in the
            // fatal-error path.
            var subSectionCarbHydrNumber = Dha.ShowCnHydrNumber(carHydrNumbers, section, dhaSettings);
            resultData.CarbHydrNumber = carHydrNumbers;

            // Any non-empty fatal message selects the error rendering in place of the normal
            // tables.
            if (!String.IsNullOrEmpty(resultData.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(section, resultData, dhaSettings);
            }
            else
            {
                Dha.ShowTables(section, resultData, subSectionCarbHydrNumber, dhaSettings);
            }

            // Errors are appended after all tables, so they appear at the end of the section.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);
            return section;
        }

    }
}
