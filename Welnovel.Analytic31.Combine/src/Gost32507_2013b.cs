/*
 * Supplies the default parameters and builds the report section for the calculation with Id
 * "Gost32507_2013b", whose settings also list the Id "Gost52714_0_2018". The report flow records
 * the calc name in a static field, shows the settings, and returns an empty section when no
 * chromatogram is present. Otherwise the reference package, found by Id and calc name, is attached
 * to the DHA settings along with the Id before the final result object is built. The numbers from
 * Dha.GetCarHydrNumbers are shown and stored, the tables are drawn in fatal-error or normal mode,
 * and collected errors are appended last.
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
    /// Public, with only static members; the shown code calls it through the class name alone.
    /// </summary>
    public class Gost32507_2013b
    {
        public const string Id = "Gost32507_2013b";
        public const int Version = 1;
        /// <summary>
        /// Overwritten at the start of each GetReportSection call and shared by all callers, so it
        /// holds the name from the most recent call.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Second entry in the Ids array of the default settings; it is not read anywhere else in
        /// this class.
        /// </summary>
        private const string Gost52714 = "Gost52714_0_2018";

        public static CalculationSettings DefaultSettings()
        {
            // A new object per call, filled by property assignments; its Version is the literal
            // 11, separate from the class constant Version.
            var settings = new CalculationSettings();
            settings.Id = Id;
            // Ids carries both this calculation's Id and Gost52714, so the one settings object is
            // tagged with two identifiers.
            settings.Ids = new string[] { Id, Gost52714 };
            settings.Version = 11;
            settings.IsActive = true;
            settings.IsEnabled = true;
            // Same parameter names, defaults and locks as the DefaultSettings of Gost32507_2013a;
            // the reference, rounding and report-section entries are locked.
            settings.Parameters = new ObservableCollection<Parameter>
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
                };

            return settings;
        }

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var section = new ReportSection
                {
                    Name = CombineHelper.GetName(_calcName),
                    IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                    SubSections = new List<ReportSubSection>()
                };

            // Runs before the chromatogram check, so the early empty result still includes the
            // settings.
            Dha.ShowSettings(section, settings, _calcName);

            // A Number of 0 ends the method here with a message; the reference, tables and error
            // list are then skipped.
            if (data.Package.Chromatogram.Number == 0)
            {
                return section.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            DhaSettings dhaSettings = Dha.GetDhaSettings(settings, _calcName);
            // Unlike Gost32507_2013a, the calc name is passed as the third argument to the
            // reference lookup.
            ReferencePackage reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);
            dhaSettings.Refs = reference;
            dhaSettings.CalcId = Id;
            // dhaSettings already carries Refs and CalcId when the final object is built from it.
            ReportObjectDha finalObject = Dha.CreateFinalObject(data, settings, dhaSettings, reference);
            DataPreparation.GetAllPeaks(data, settings, ChromFilter.All);

            // Numbers are computed from the final object's peaks, shown as their own subsection,
            // then stored back on finalObject; that subsection is passed to ShowTables.
            List<double> numbers = Dha.GetCarHydrNumbers(Id, finalObject.PeaksForSending, reference);
            ReportSubSection cnHydrRepeatabilitySection = Dha.ShowCnHydrNumber(numbers, section, dhaSettings);
            finalObject.CarbHydrNumber = numbers;

            // Any non-empty FatalErrorMessage selects the fatal-error display, which is not given
            // the number subsection.
            if (!string.IsNullOrEmpty(finalObject.FatalErrorMessage))
                Dha.ShowAllTablesWithFatalError(section, finalObject, dhaSettings);
            else
                Dha.ShowTables(section, finalObject, cnHydrRepeatabilitySection, dhaSettings);

            // Reached on both paths, appending collected errors after the tables.
            CombineHelper.AddErrors2ReportSection(data, _calcName, section, true);

            return section;
        }
    }
}
