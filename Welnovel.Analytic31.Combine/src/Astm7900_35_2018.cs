/*
 * Supplies default parameters for the calculation named by Id and converts combined chromatogram
 * data into a report section. GetReportSection saves the caller's name in the static _calcName,
 * builds the section header and settings view, and gives back an empty section when the
 * chromatogram number is zero. Otherwise it binds DHA settings to the reference looked up by Id
 * and builds a final object. It derives carbon/hydrogen numbers from that object's peaks and shows
 * either fatal-error or normal tables. It then appends errors and stores the peaks in data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// ASTM 7900 DHA расчет программный
    /// </summary>
    public class Astm7900_35_2018
    {
        /// <summary>
        /// Статический идентификатор расчета
        /// </summary>
        public const string Id = "Astm7900_35_2018";

        /// <summary>
        /// Текущая версия расчета
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// Наименование расчета
        /// </summary>
        private static string _calcName;

        /// <summary>
        /// Генерация настроек расчета для режима Analytic Auto по-умолчанию
        /// </summary>
        public static CalculationSettings DefaultSettings()
        {
            // Each call builds a new settings object, so edits to one result never reach later
            // defaults. Only the reference, rounding and report-section parameters are locked and
            // carry an Action. The report-section parameter starts at showing all seventeen listed
            // sections, and the rounding value "F3" is a .NET fixed-point format string, turning
            // 12.34567 into "12.346".
            var result = new CalculationSettings
            {
                Id = Id,
                Version = 10,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Parameter>
                {
                    new Parameter
                    {
                        Name = "CommonReference",
                        IsLock = true,
                        Action = ActionId.CommonReferenceDha,
                        Value = Resources.CommonEmbedded
                    },
                    new Parameter
                    {
                        Name = "DhaDetector",
                        Value = DhaDetector.NoFilter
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
                        Action = ActionId.DhaRounding,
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
                        Action = ActionId.DhaReportSections,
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
            return result;
        }

        /// <summary>
        /// Получение готового раздела для вывода в PDF
        /// </summary>
        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            // One static field serves the whole class, so each call overwrites the name from the
            // previous call before any step below reads it.
            _calcName = calcName;

            // The title and new-page flag use the caller's name, whereas the reference lookup
            // below uses the constant Id.
            var result = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Placed before the chromatogram check, so settings are shown even for an empty
            // section.
            Dha.ShowSettings(result, settings, _calcName);

            if(data.Package.Chromatogram.Number == 0)
            {
                // This exit skips error appending and data.AddResult, so no result is recorded for
                // this name.
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var sett = Dha.GetDhaSettings(settings, _calcName);
            var reference = CombineHelper.GetReference(settings.Calculations, Id); //эталон на основании id текущего расчета

            // These four values are set on sett before CreateFinalObject receives it, with part
            // normalization disabled.
            sett.Refs = reference;
            sett.CalcId = Id;
            sett.Astm7900 = true;
            sett.DetectPartNormalization = false;

            var finalObject = Dha.CreateFinalObject(data, settings, sett, reference);

            DataPreparation.GetAllPeaks(data, settings);

            // Uses finalObject.PeaksForSending, so it has to run after CreateFinalObject;
            // GetAllPeaks above keeps no return value here.
            var hydrNumbers = Dha.GetCarHydrNumbers(Id, finalObject.PeaksForSending, reference);

            // The inner table returned here reaches ShowTables only on the normal branch.
            var innerTable = Dha.ShowCnHydrNumber(hydrNumbers, result, sett);

            finalObject.CarbHydrNumber = hydrNumbers;

            // Any non-empty message, including whitespace, routes to the fatal-error tables; null
            // or empty routes to the normal ones.
            if(!string.IsNullOrEmpty(finalObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(result, finalObject, sett);
            }
            else
            {
                Dha.ShowTables(result, finalObject, innerTable, sett);
            }

            // Runs after both branches, so errors follow the tables.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result);

            // Peaks are stored under the caller's name even when a fatal error occurred; only the
            // early return skips this.
            data.AddResult(_calcName, finalObject.PeaksForSending);
            return result;
        }
    }
}
