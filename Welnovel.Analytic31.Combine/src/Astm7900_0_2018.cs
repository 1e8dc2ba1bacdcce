/*
 * Supplies default parameters for the calculation named by Id and turns combined chromatogram data
 * into a report section. GetReportSection records the caller's name in the static _calcName,
 * builds the section header and settings view, and returns an empty section when the chromatogram
 * number is zero. Otherwise it binds DHA settings to the reference found by Id and builds a final
 * object. It derives carbon/hydrogen numbers from that object's peaks and renders either the
 * fatal-error tables or the normal tables. It then appends errors and stores the peaks in data.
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
    public class Astm7900_0_2018
    {
        /// <summary>
        /// Статический идентификатор расчета
        /// </summary>
        public const string Id = "Astm7900_0_2018";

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
            // A new settings object is built on every call, so editing one result leaves later
            // defaults untouched. Only the reference, rounding and report-section parameters are
            // locked and carry an Action. The report-section parameter defaults to showing all
            // seventeen listed sections, and the rounding value "F3" is a .NET fixed-point format
            // string, so 12.34567 formats as "12.346".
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
            // This is a single static field for the class, so each call overwrites the name left
            // by the previous call, and the steps below read this call's value.
            _calcName = calcName;

            // The title and new-page flag come from the caller's name, while the reference lookup
            // below uses the constant Id, so the two use different keys.
            var result = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Runs before the chromatogram check, so settings are handed over even when the
            // section ends up empty.
            Dha.ShowSettings(result, settings, _calcName);

            if(data.Package.Chromatogram.Number == 0)
            {
                // This early exit skips error appending and data.AddResult, so no result is stored
                // for this name.
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var sett = Dha.GetDhaSettings(settings, _calcName);
            var reference = CombineHelper.GetReference(settings.Calculations, Id); //эталон на основании id текущего расчета

            // These four assignments land on sett before CreateFinalObject receives it, with part
            // normalization switched off.
            sett.Refs = reference;
            sett.CalcId = Id;
            sett.Astm7900 = true;
            sett.DetectPartNormalization = false;

            var finalObject = Dha.CreateFinalObject(data, settings, sett, reference);

            DataPreparation.GetAllPeaks(data, settings);

            // Reads finalObject.PeaksForSending, so it has to follow CreateFinalObject; nothing
            // returned by GetAllPeaks above is kept.
            var hydrNumbers = Dha.GetCarHydrNumbers(Id, finalObject.PeaksForSending, reference);

            // The returned inner table is passed on only by the normal branch; the fatal-error
            // branch does not use it.
            var innerTable = Dha.ShowCnHydrNumber(hydrNumbers, result, sett);

            finalObject.CarbHydrNumber = hydrNumbers;

            // A null or empty message selects the normal tables; any other text, even whitespace,
            // selects the fatal-error tables.
            if(!string.IsNullOrEmpty(finalObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(result, finalObject, sett);
            }
            else
            {
                Dha.ShowTables(result, finalObject, innerTable, sett);
            }

            // Errors are appended on both branches, after the tables are shown.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result);

            // Peaks are stored under the caller's name even after a fatal error; of the two
            // returns, only the early one skips this.
            data.AddResult(_calcName, finalObject.PeaksForSending);
            return result;
        }
    }
}
