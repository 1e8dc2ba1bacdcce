/*
 * Produces the detailed hydrocarbon report in stages: default parameters first, then a
 * GetReportSection call that shows settings, stops early without a selected chromatogram, and
 * otherwise builds the Dha final object, the carbon number part and either normal or fatal-error
 * tables. The class Id, not the instance name, selects the reference and is handed to the Dha
 * helpers as CalcId and for the carbon number lookup. The instance name keys the Dha settings, the
 * errors and the stored peaks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Detailed hydrocarbon analysis report sharing its whole flow with En15199_4_0_2015, differing
    /// only in Id.
    /// </summary>
    public class En15199_4_35_2015
    {
        #region Fields

        public const string Id = "En15199_4_35_2015";
        /// <summary>
        /// DefaultSettings sets its Version from the literal 1 rather than from this constant, so
        /// changing one leaves the other as it was.
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Assigned first thing in GetReportSection; every later read in that method sees the name
        /// passed to the current call.
        /// </summary>
        private static string _calcName;

        #endregion

        #region Methods

        /// <summary>
        /// Defaults for the detailed analysis; the reference, rounding and section list are locked
        /// against editing.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            return new CalculationSettings
            {
                Id = Id,
                Version = 1,
                IsActive = true,
                IsEnabled = true,

                Parameters = new ObservableCollection<Parameter>
                             {
                                    new Parameter
                                    {
                                        // Defaults to the embedded-reference resource text; the
                                        // lookup in GetReportSection goes through
                                        // CombineHelper.GetReference under the class Id, not
                                        // through this parameter's name.
                                        Name    = CombineConst.CommonReference,
                                        IsLock  = true,
                                        Action  = ActionId.Reference,
                                        Value   = Resources.CommonEmbedded
                                    },

                                    new Parameter
                                    {
                                        Name  = CombineConst.DhaDetector,
                                        Value = DhaDetector.NoFilter
                                    },

                                    new Parameter
                                    {
                                        Name  = CombineConst.DhaOilDensity,
                                        Value = 0.85d
                                    },

                                    new Parameter
                                    {
                                        Name  = CombineConst.DhaToGroupCPlus,
                                        Value = true
                                    },

                                    new Parameter
                                    {
                                        Name  = CombineConst.DhaGroupPlus,
                                        Value = 7
                                    },

                                    new Parameter
                                    {
                                        Name  = CombineConst.DhaOctaneNumForUnidentified,
                                        Value = false
                                    },

                                    new Parameter
                                    {
                                        Name   = "CommonRounding",
                                        Value  = "F3",
                                        Action = ActionId.Combobox,
                                        IsLock = true
                                    },

                                    new Parameter
                                    {
                                        Name    = CombineConst.DhaDetailedReportSections,
                                        Value   = Resources.CommonReportShowAll,
                                        Values  = new List<string>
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
                                        Action  = ActionId.CheckList,
                                        IsLock  = true
                                    },

                                    new Parameter
                                    {
                                        Name  = "DhaReportType",
                                        Value = DhaReportType.Detailed
                                    },
                                    new Parameter
                                    {
                                        Name  = "CommonNewPdfPage",
                                        Value = false
                                    },

                                    new Parameter
                                    {
                                        Name = Resources.DhaKeys,
                                        Value = DhaKeys.Empty
                                    },
                             }
            };
        }


        /// <summary>
        /// Returns via ReturnEmptySection, holding only what ShowSettings added, when no
        /// chromatogram is selected; otherwise fills the section with the carbon number part, the
        /// tables and the errors, and stores the final peaks in data under the instance name.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // Stored statically for the Dha helpers' use, so concurrent calls with different names
            // would overwrite each other.
            _calcName = calcName;

            // Title and page-break flag come from the instance name, so separate instances of this
            // calculation can be titled and paged differently.
            var result = new ReportSection
            {
                Name         = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections  = new List<ReportSubSection>()
            };

            // Settings are shown before the chromatogram check so they appear even in an empty
            // report.
            Dha.ShowSettings(result, settings, _calcName);

            // Returning here also skips AddResult, leaving data with no peaks for this name.
            if (data.Package.Chromatogram.Number == 0)
            {
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            // The four assignments that follow overwrite the matching fields of these settings,
            // whatever the instance holds for them.
            var calcParameters = Dha.GetDhaSettings(settings, _calcName);

            // The reference is looked up under the class Id rather than the instance name.
            var referencePackage = CombineHelper.GetReference(settings.Calculations, Id, "");

            // The reference package is also passed directly to CreateFinalObject and to the carbon
            // number lookup, besides sitting in calcParameters.
            calcParameters.Refs    = referencePackage;
            calcParameters.CalcId  = Id;
            calcParameters.Astm7900= true;

            // Switched off before calcParameters is passed to CreateFinalObject, so the final
            // object is built with part-normalization detection off.
            calcParameters.DetectPartNormalization = false;

            // The final object must be built before peak gathering and carbon number work, which
            // read its PeaksForSending.
            var reportObject = Dha.CreateFinalObject(data, settings, calcParameters, referencePackage);

            // Called with ChromFilter.Non once the final object exists; its return, if any, is not
            // used here.
            DataPreparation.GetAllPeaks(data, settings, ChromFilter.Non);

            // Keyed by the class Id and fed from the final object's peaks together with the same
            // reference package.
            var carbHydrNumber = Dha.GetCarHydrNumbers(Id, reportObject.PeaksForSending, referencePackage);

            // The subsection returned here reaches only ShowTables; the fatal-error branch ignores
            // it.
            var reportSection = Dha.ShowCnHydrNumber(carbHydrNumber, result, calcParameters);

            // Set after the carbon number part is shown and before either table branch, so both
            // see CarbHydrNumber filled in.
            reportObject.CarbHydrNumber = carbHydrNumber;

            // When a fatal error was recorded, the tables are still emitted, in their error form,
            // instead of being skipped.
            if (!string.IsNullOrEmpty(reportObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(result, reportObject, calcParameters);
            }
            else
            {
                Dha.ShowTables(result, reportObject, reportSection, calcParameters);
            }

            // Error entries for the instance name are added after the tables, whichever branch
            // ran.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result, true);

            // Peaks are registered as this calculation's result after the report is built so other
            // calculations can use them.
            data.AddResult(_calcName, reportObject.PeaksForSending);


            return result;
        }


        #endregion
    }
}
