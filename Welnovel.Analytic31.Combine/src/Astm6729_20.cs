/*
 * Produces the ASTM 6729-20 report by handing each step to the Dha helper. DefaultSettings lists
 * the locked reference and rounding controls, detector and grouping options, and a sections
 * selector. GetReportSection stores the calculation name in a static field and shows the settings.
 * It returns an empty section when no chromatogram is selected. Otherwise it builds the DHA
 * settings and final object, collects peaks and the numbers from Dha.GetCarHydrNumbers, and
 * renders the tables on either the normal path or the fatal-error path.
 */
using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;
using System.Collections.Generic;


namespace Welnovel.Analytic31.Combine.Calculations
{
	public class Astm6729_20
	{
		#region Public
		public const string Id = "Astm6729_20";
        public const int Version = 1;

        /// <summary>
        /// Shared by every call. It is set first in GetReportSection and read by the steps after
        /// it, so it holds the name from the most recent call.
        /// </summary>
        static string _calcName;

		/// <summary>
		/// The settings carry Version 9 as a literal rather than the Version constant above. The
		/// last parameter takes its Name from Resources.DhaKeys, while the others use literal
		/// names.
		/// </summary>
		public static CalculationSettings DefaultSettings() =>
            new CalculationSettings
            {
                Id = Id,
                Version = 9,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        // Locked reference control; it starts on the value of
                        // Resources.CommonEmbedded.
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.ReferenceControl,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = "DhaDetector",
                        Value = DhaDetector.NoFilter
                    },
                    new Parameter
                    {
                        Name = "DhaNormalizationDetectPart",
                        Value = false
                    },
                    new Parameter
                    {
                        Name = "DhaCalibrationFactor",
                        Value = 1d
                    },
                    new Parameter
                    {
                        Name = "DhaOilDensity",
                        Value = 0.85
                    },
                    new Parameter
                    {
                        Name = "DhaToGroupCPlus",
                        Value = true
                    },
                    new Parameter
                    {
                        Name = "DhaGroupPlus",
                        Value = 7
                    },
                    new Parameter
                    {
                        Name = "DhaOctaneNumForUnidentified",
                        Value = false
                    },
                    new Parameter
                    {
                        Name = "CommonRounding",
                        Value = "F3",
                        Action = ActionId.RoundFormatControl,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = "DhaDetailedReportSections",
                        Value = Resources.CommonReportShowAll,
                        Values = new List<string>
                        {
                            Resources.DhaSettingss,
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
                            Resources.DhaPeaksGroups
                        },
                        Action = ActionId.ComplexSelectorControl,
                        IsLock = true
                    },
                    new Parameter
                    {
                        Name = "DhaReportType",
                        Value = DhaReportType.Detailed
                    },
                    new Parameter
                    {
                        Name = "CommonNewPdfPage",
                        Value = false
                    },
                    new Parameter
                    {
                        Name = Resources.DhaKeys,
                        Value = DhaKeys.Empty
                    }
                }
            };

		/// <summary>
		/// Order matters here. dhaSettings must get Refs and CalcId before Dha.CreateFinalObject,
		/// and the section info from ShowCnHydrNumber feeds ShowTables.
		/// </summary>
		public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Must come first, because every later call in this method reads _calcName.
            _calcName = calcName;
            // Built before the chromatogram check so that ReturnEmptySection has a section to
            // return.
            var reportSection = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };
            
            // Settings are shown before the chromatogram check.
            Dha.ShowSettings(reportSection, settings, _calcName);
            var chromatogram = data.Package.Chromatogram;
            // Number 0 is treated as no chromatogram selected.
            if (chromatogram.Number == 0)
            {
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }
            
            var dhaSettings = Dha.GetDhaSettings(settings, _calcName);
            // The reference is looked up by Id with an empty calculation name, not by _calcName.
            var reference = CombineHelper.GetReference(settings.Calculations,  Id, "");
            dhaSettings.Refs = reference;
            dhaSettings.CalcId = Id;
            // Receives dhaSettings only after Refs and CalcId have been set on it.
            var reportObject = Dha.CreateFinalObject(data, settings, dhaSettings, reference);
            // Called for its effect on data; any return value is not used.
            DataPreparation.GetAllPeaks(data, settings, ChromFilter.All);
            // Built from the final object's PeaksForSending and the same reference.
            var hydNumbers =
                Dha.GetCarHydrNumbers(Id, reportObject.PeaksForSending, reference);
            // The returned section info is passed to ShowTables on the normal path.
            var cn13132SectionInfo = Dha.ShowCnHydrNumber(hydNumbers, reportSection, dhaSettings);
            // Stored after ShowCnHydrNumber has used it, so the table calls below find it on
            // reportObject.
            reportObject.CarbHydrNumber = hydNumbers;
            // A non-empty FatalErrorMessage switches to the error rendering, which does not
            // receive cn13132SectionInfo.
            if (!string.IsNullOrEmpty(reportObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(reportSection, reportObject, dhaSettings);
            }
            else
            {
                Dha.ShowTables(reportSection, reportObject, cn13132SectionInfo, dhaSettings);
            }

            // Passes true as the last argument, where the 6352 report passes false.
            CombineHelper.AddErrors2ReportSection(data, _calcName, reportSection, true);
            return reportSection;
        }
		#endregion
	}
}
