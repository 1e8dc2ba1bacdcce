/*
 * Supplies the default parameter set and builds the report section for the calculation with Id
 * "Gost32507_2013a". GetReportSection records the calc name in a static field, adds the settings
 * output, and stops with an empty section when the package holds no chromatogram. Otherwise it
 * attaches the reference package and Id to the DHA settings and builds the final result object. It
 * then shows the numbers from Dha.GetCarHydrNumbers, fills the tables in fatal-error or normal
 * mode, and appends the collected errors last.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds only static members, and the shown code reaches each of them through the class name.
    /// </summary>
    internal class Gost32507_2013a
    {
        /// <summary>
        /// Builds a new settings object on each call, so a caller may edit its parameters without
        /// affecting later defaults. Its Version is the literal 9, not the class constant Version.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // The reference, rounding and report-section parameters are marked IsLock; the
            // report-section entry starts at the show-all value and offers the listed resource
            // names through a multi-select action.
            var settings = new CalculationSettings
            {
                Id = Gost32507_2013a.Id,
                Version = 9,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                   new Parameter{ Name = "CommonReference", IsLock = true, Action = ActionId.SetReference, Value = Resources.CommonEmbedded },
                   new Parameter{ Name = "DhaDetector", Value = DhaDetector.NoFilter },
                   new Parameter{ Name = "DhaNormalizationDetectPart", Value = false },
                   new Parameter{ Name = "DhaCalibrationFactor", Value = 1.0 },
                   new Parameter{ Name = "DhaOilDensity", Value = 0.85 },
                   new Parameter{ Name = "DhaToGroupCPlus", Value = true },
                   new Parameter{ Name = "DhaGroupPlus", Value = 7 },
                   new Parameter{ Name = "DhaOctaneNumForUnidentified", Value = false },
                   new Parameter{ Name = "CommonRounding", Value = "F3", Action = ActionId.DecimalFormat, IsLock = true },
                   new Parameter{ Name = "DhaDetailedReportSections", Value = Resources.CommonReportShowAll, Values = new List<string>{ Resources.DhaSettingss,
                                                                                                                                    Resources.En13132Chroms,
                                                                                                                                    Resources.DhaPmIndex,
                                                                                                                                    Resources.DhaChemicalComposition,
                                                                                                                                    Resources.DhaMassTable,
                                                                                                                                    Resources.DhaVolumeTable,
                                                                                                                                    Resources.DhaMolarTable,
                                                                                                                                    Resources.CommonRepeatability,
                                                                                                                                    Resources.DhaHydrocarbonContentGroup,
                                                                                                                                    Resources.DhaOxygenates,
                                                                                                                                    Resources.DhaDensityMolarMassPressure,
                                                                                                                                    Resources.DhaBoilingTemperature,
                                                                                                                                    Resources.DistillationCompositionFractions,
                                                                                                                                    Resources.CommonReferenceOctaneNumberMotor,
                                                                                                                                    Resources.DhaHydrocarbonRatiosString,
                                                                                                                                    Resources.DistillationPeaks,
                                                                                                                                    Resources.DhaPeaksGroups }, Action = ActionId.MultiSelect, IsLock = true },
                   new Parameter{ Name = "DhaReportType", Value = DhaReportType.Detailed },
                   new Parameter{ Name = "CommonNewPdfPage", Value = false },
                   new Parameter{ Name = Resources.DhaKeys, Value = DhaKeys.Empty },
                }
            };

            return settings;
        }

        /// <summary>
        /// Used as the settings Id, as the key for the reference lookup, as DhaSettings.CalcId and
        /// as the first argument to Dha.GetCarHydrNumbers, so all four stay tied to one value.
        /// </summary>
        public const string Id = "Gost32507_2013a";
        public const int Version = 1;
        /// <summary>
        /// Static and overwritten at the start of every GetReportSection call, so it holds the name
        /// passed to the most recent call and is shared by all callers.
        /// </summary>
        private static string _calcName;

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var section = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Settings are shown before the chromatogram check, so even the empty-section result
            // carries them.
            Dha.ShowSettings(section, settings, _calcName);

            // With no chromatogram selected, the method returns early with a message; no reference
            // is loaded and AddErrors2ReportSection is not reached.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            DhaSettings dhaSettings = Dha.GetDhaSettings(settings, _calcName);
            // The third argument is an empty string here rather than the calc name.
            ReferencePackage reference = CombineHelper.GetReference(settings.Calculations, Id, "");
            dhaSettings.Refs = reference;
            dhaSettings.CalcId = Id;
            // Refs and CalcId are set on dhaSettings before this call, so the final object is
            // built with them.
            ReportObjectDha finalObject = Dha.CreateFinalObject(data, settings, dhaSettings, reference);
            DataPreparation.GetAllPeaks(data, settings, ChromFilter.All);

            // The numbers are shown first and stored on finalObject afterwards; the subsection
            // returned by ShowCnHydrNumber is handed to ShowTables on the normal path.
            List<double> numbers = Dha.GetCarHydrNumbers(Id, finalObject.PeaksForSending, reference);
            ReportSubSection cnHydrRepeatabilitySection = Dha.ShowCnHydrNumber(numbers, section, dhaSettings);
            finalObject.CarbHydrNumber = numbers;

            // A non-empty FatalErrorMessage switches to the fatal-error display, which does not
            // receive the subsection from ShowCnHydrNumber.
            if (!string.IsNullOrEmpty(finalObject.FatalErrorMessage))
                Dha.ShowAllTablesWithFatalError(section, finalObject, dhaSettings);
            else
                Dha.ShowTables(section, finalObject, cnHydrRepeatabilitySection, dhaSettings);

            // Runs on both display paths, so collected errors are appended after the tables.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);

            return section;
        }
    }
}
