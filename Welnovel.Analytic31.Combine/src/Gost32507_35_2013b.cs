/*
 * Defines the default settings of a detailed hydrocarbon analysis calculation and builds its
 * report section. DefaultSettings supplies the parameter list, and GetReportSection reads the
 * combined settings back through the Dha helpers. It shows the settings, stops early when no
 * chromatogram is chosen, and builds the report object with the chosen reference. It then adds
 * carbon-number results and either the normal tables or the fatal-error tables, followed by
 * collected errors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Reference;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost32507_35_2013b
    {
        public const string Id = "Gost32507_35_2013b";
        private const string Gost52714 = "Gost52714_35_2018";
        private const string DhaMethod = "DhaMethod";

        public const int Version = 1;


        /// <summary>
        /// The field is static, so it is shared by every caller. GetReportSection overwrites it at
        /// the start of each call before any helper reads it.
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Each entry is a named default value. CommonReference, CommonRounding and
        /// DhaDetailedReportSections are locked and carry an Action id. The report-sections
        /// parameter also lists its selectable sections in Values and defaults to showing all of
        /// them.
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            var settings = new CalculationSettings();
            settings.Id = Id;
            settings.Ids = new[] {Id, Gost52714, DhaMethod};
            settings.Version = 12;
            settings.IsActive = true;
            settings.IsEnabled = true;
            settings.Parameters = new ObservableCollection<Parameter>
            {
                new Parameter {Name = "CommonReference", IsLock = true, Action = ActionId.ShowReferenceDialogBtn, Value = Resources.CommonEmbedded},
                new Parameter {Name = "DhaDetector", Value = DhaDetector.NoFilter},
                new Parameter {Name = "DhaNormalizationDetectPart", Value = false},
                new Parameter {Name = "DhaCalibrationFactor", Value = 1.0},
                new Parameter {Name = "DhaOilDensity", Value = 0.85},
                new Parameter {Name = "DhaToGroupCPlus", Value = true},
                new Parameter {Name = "DhaGroupPlus", Value = 7},
                new Parameter {Name = "DhaOctaneNumForUnidentified", Value = false},
                new Parameter
                {
                    Name = "CommonRounding",
                    Value = "F3",
                    Action = ActionId.DigitsRoundingComboBox,
                    IsLock = true
                },

                new Parameter
                {
                    Name = "DhaDetailedReportSections",
                    Value = Resources.CommonReportShowAll,
                    Values = new List<string> { 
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
                    Action = ActionId.ReportSections,
                    IsLock = true
                },
                new Parameter {Name = "DhaReportType", Value = DhaReportType.Detailed},
                new Parameter {Name = "CommonNewPdfPage", Value = false},
                new Parameter {Name = Resources.DhaKeys, Value = DhaKeys.Empty}
            };

            return settings;
        }

        /// <summary>
        /// The settings block is added before the chromatogram check, so an empty report still
        /// shows the settings used.
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;
            var result = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            Dha.ShowSettings(result, settings, _calcName); //настройки

            // A chromatogram Number of 0 means nothing is selected. The section then returns
            // holding only the settings and the NotSelectedChromatograms message.
            if (data.Package.Chromatogram.Number == 0)
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);

            var dhaSetting = Dha.GetDhaSettings(settings, _calcName);
            // The reference is resolved with this class's Id and the caller's calcName and is
            // stored in dhaSetting, together with CalcId, before CreateFinalObject receives both.
            var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);
            dhaSetting.Refs = reference;
            dhaSetting.CalcId = Id;
            ReportObjectDha reportObject =Dha.CreateFinalObject(data, settings, dhaSetting, reference);

            DataPreparation.GetAllPeaks(data, settings);
            // Carbon numbers are taken from the report object's PeaksForSending. They are shown in
            // the report and also stored back on the report object for the table output that
            // follows.
            var carHydr = Dha.GetCarHydrNumbers(Id, reportObject.PeaksForSending, reference);
            var carHydrResult = Dha.ShowCnHydrNumber(carHydr, result, dhaSetting);
            reportObject.CarbHydrNumber = carHydr;
            // A non-empty FatalErrorMessage switches to the error variant of the tables. Otherwise
            // the regular tables are drawn using the carbon-number result.
            if (!string.IsNullOrEmpty(reportObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(result, reportObject, dhaSetting);
            }
            else
            {
                Dha.ShowTables(result, reportObject, carHydrResult, dhaSetting);
            }
            // Errors are appended last, after all tables, on both branches.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result, true);
            return result;
        }


    }
}
