/*
 * Supplies default parameters for the calculation named by Id and builds a report section from
 * combined chromatogram data. GetReportSection stores the caller's name in the static _calcName,
 * sets up the section header and settings view, and returns an empty section when the chromatogram
 * number is zero. Otherwise it binds DHA settings to the reference found by Id and builds a final
 * object. It computes carbon/hydrogen numbers from that object's peaks and renders either
 * fatal-error or normal tables. Finally it appends errors and stores the peaks in data.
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
    public class Astm7900_35_2025
    {
        /// <summary>
        /// Статический идентификатор расчета
        /// </summary>
        public const string Id = "Astm7900_35_2025";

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
            // Settings are created anew on each call, so changing a returned object leaves later
            // defaults unaffected. Only the reference, rounding and report-section parameters are
            // locked and carry an Action. Report sections default to showing all seventeen listed
            // entries, and the rounding value "F3" is a .NET fixed-point format string giving
            // "12.346" for 12.34567.
            var result = new CalculationSettings
            {
                Id = Id,
                Version = Version,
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
            // A single static field per class, so each call replaces the name left by an earlier
            // call, and this call's steps read the new value.
            _calcName = calcName;

            // The caller's name sets the title and new-page flag, while the reference below is
            // found through the constant Id.
            var result = new ReportSection
            {
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Runs before the chromatogram check, so it is reached even when the section comes
            // back empty.
            Dha.ShowSettings(result, settings, _calcName);

            if(data.Package.Chromatogram.Number == 0)
            {
                // The early return skips error appending and data.AddResult, so no result is
                // stored for this name.
                return result.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var sett = Dha.GetDhaSettings(settings, _calcName);
            var reference = CombineHelper.GetReference(settings.Calculations, Id); //эталон на основании id текущего расчета

            // These four assignments are made on sett before CreateFinalObject gets it, with part
            // normalization off.
            sett.Refs = reference;
            sett.CalcId = Id;
            sett.Astm7900 = true;
            sett.DetectPartNormalization = false;

            var finalObject = Dha.CreateFinalObject(data, settings, sett, reference);

            DataPreparation.GetAllPeaks(data, settings);

            // Needs finalObject.PeaksForSending, so it must follow CreateFinalObject; GetAllPeaks
            // above returns nothing that is kept.
            var hydrNumbers = Dha.GetCarHydrNumbers(Id, finalObject.PeaksForSending, reference);

            // The inner table returned here is used only by the normal branch's ShowTables call.
            var innerTable = Dha.ShowCnHydrNumber(hydrNumbers, result, sett);

            finalObject.CarbHydrNumber = hydrNumbers;

            // A whitespace-only message still counts as non-empty and selects the fatal-error
            // tables; null or empty selects the normal ones.
            if(!string.IsNullOrEmpty(finalObject.FatalErrorMessage))
            {
                Dha.ShowAllTablesWithFatalError(result, finalObject, sett);
            }
            else
            {
                Dha.ShowTables(result, finalObject, innerTable, sett);
            }

            // Errors are appended after either branch has finished.
            CombineHelper.AddErrors2ReportSection(data, _calcName, result);

            // Peaks are stored under the caller's name even after a fatal error; only the early
            // return bypasses this.
            data.AddResult(_calcName, finalObject.PeaksForSending);
            return result;
        }
    }
}
