/*
 * Shared static helpers for the combined special calculations: settings persistence, support
 * archives, reference data, concentration conversion and report building. SaveSettings records
 * "project;name" in LastUsed.csv under SettingsDir and writes an XML store. LoadSettings finds
 * that name through GetLastUsedSettingsName and passes the file to LoadCalculations, which brings
 * outdated calculations up to current defaults. Enum parameter values cross serialization as
 * EnumString text made by SetEnumString and read back by GetValueFromEnumString. Reference values
 * reach peaks through GetReference, GetRefComponentCombined and GetComponentInfoLikeExtras, which
 * stores them in peak extras under the id followed by the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;
using Welnovel.Reference.Dialog;
using Welnovel.ReportHelper;
using OfficeOpenXml;
using Process = System.Diagnostics.Process;

namespace Welnovel.Analytic31.Combine
{
    /// <summary>
    /// Every member is static. The only static state that changes is the HalvedDeltas table;
    /// everything else persists through files under SettingsDir and the data folders.
    /// </summary>
    public static class CombineHelper
    {
        /// <summary>
        /// Names of parameters held in calculation settings, read through CombineBase.GetValue
        /// together with a calculation name. CommonReference also forms resource keys, as
        /// CommonReference plus a reference key, for the missing-data messages in GetReferenceData.
        /// </summary>
        public const string CommonReference = "CommonReference";
        public const string CommonChromatogramBlank = "CommonChromatogramBlank";
        public const string CommonNewPdfPage = "CommonNewPdfPage";
        public const string CommonCombustionTemperature = "CommonCombustionTemperature";
        public const string CommonMeasurementTemperature = "CommonMeasurementTemperature";
        public const string CommonNormalization = "CommonNormalization";
        public const string CommonMaxConcCorrectionTo100 = "CommonMaxConcCorrectionTo100";
        public const string CommonReportSections = "CommonReportSections";
        public const string CommonInputDataFromCalc = "CommonInputDataFromCalc";
        public const string CommonShowInputData = "CommonShowInputData";
        public const string CompositionOrCalibrationKey = "CompositionOrCalibration";

        /// <summary>
        /// Keys passed to Component.GetValue in GetComponentInfoLikeExtras. Each value found is
        /// stored in the peak's extras under the calculation id followed by the key, so MolarMass
        /// for id X becomes the extra XMolarMass.
        /// </summary>
        public const string RefFormula = "Formula";
        public const string RefMolarMass = "MolarMass";
        public const string RefCn = "CarbonAtomsNumber";
        public const string RefDensity = "Density";
        public const string RefOctaneNumber = "OctaneNumber";
        public const string RefOctaneNumberMotor = "OctaneNumberMotor";
        public const string RefBoilingTemperature = "BoilingTemperature";
        public const string RefCriticalPressure = "CriticalPressure";
        public const string RefCriticalTemperature = "CriticalTemperature";
        public const string RefVapourPressure = "VapourPressure";
        public const string RefTemperatures2Pressures = "Temperatures2Pressures";
        public const string RefTemperatures2CompressFactors = "Temperatures2CompressFactors";
        public const string RefTemperatures2SumFactors = "Temperatures2SumFactors";
        public const string RefTemperatures2HighCombustionHeats = "Temperatures2HighCombustionHeats";
        public const string RefTemperatures2LowCombustionHeats = "Temperatures2LowCombustionHeats";
        public const string RefTemperatures2AbsoluteDensities = "Temperatures2AbsoluteDensities";
        public const string RefTemperatures2Pressures2Fugacities = "Temperatures2Pressures2Fugacities";
        public const string RefSn = "SulfurAtomsNumber";
        public const string RefOnce = "Once";
        /// <summary>
        /// Key that makes GetComponentInfoLikeExtras copy every named extra of a reference
        /// component, rather than one fixed property.
        /// </summary>
        public const string Extras = "Extras";

        public const string RefExOctNumMass = "OctNumMass";
        public const string RefExOctNumMolar = "OctNumMolar";
        public const string RefExOctNumVolLiq = "OctNumVolLiq";
        public const string RefExDensity20 = "Density20";
        public const string RefExDensity156 = "Density156";

        /// <summary>
        /// Column keys for the peak table built in GetCustomTableColumns. The same text is stored
        /// as the first tab-separated field that GetCustomColumns reads back.
        /// </summary>
        public const string PeakParamTime = "Time";
        public const string PeakParamIndex = "Index";
        public const string PeakParamHeight = "Height";
        public const string PeakParamArea = "Area";
        public const string PeakParamStandard = "Standard";
        public const string PeakParamFunction = "Function";
        public const string PeakParamConc = "Conc";
        public const string PeakParamUncert = "Uncert";
        public const string PeakParamUnit = "Unit";
        public const string PeakParamTheorPlates = "Plates";
        public const string PeakParamTheorPlatesPerMeter = "Plates/m";
        public const string PeakParamWidth = "Width h/2";
        public const string PeakParamAsymmetry = "Asymmetry";
        public const string PeakParamResolution = "Resolution";
        public const string PeakParamSignalNoise = "SignalNoise";
        public const string PeakParamRange = "Range";
        public const string PeakParamRangePercent = "Range%";
        public const string PeakParamRsdTime = "RsdTime";
        public const string PeakParamRsdArea = "RsdArea";
        public const string PeakParamRsdHeight = "RsdHeight";
        public const string PeakParamRsdConc = "RsdConc";
        public const string PeakParamDetector = "Detector";

        public const string RangeAbsNorm = "RangeAbsNorm";
        public const string RangeRelNorm = "RangeRelNorm";
        /// <summary>
        /// Name of the reference table that UnitConvert searches for conversion rows.
        /// </summary>
        private const string RefExUnits = "Units";

        /// <summary>
        /// Appended to a calculation name, and then to a parameter name, to build the message keys
        /// written when a reference lacks data.
        /// </summary>
        public const string ErrorReferenceNotData = "ErrorReferenceNotData";

        public const string Notes = "Notes";
        /// <summary>
        /// Group passed with the missing-reference-data messages in GetReferenceData.
        /// </summary>
        public const string Errors = "Errors";
        /// <summary>
        /// Suffix of the extras that hold a table row's uncertainty, as id + key + temperature +
        /// Uncert. It is also the key of the uncertainty table column.
        /// </summary>
        public const string Uncert = "Uncert";

        /// <summary>
        /// Pixel density used by GetPdfWidth to turn page sizes given in centimetres into pixels.
        /// </summary>
        public const int DpiDefault = 96;

        /// <summary>
        /// Ids joined by spaces into one string. IsPaid tests an id with string.Contains on this
        /// text, so any substring of the joined list counts as listed, not only a whole id.
        /// </summary>
        private static readonly string NotPaidIds = string.Join(" ", new[]
        {
            "ChromatogramChart",
            "CommonInfo",
            "Convergence",
            "DataPreparation",
            "Distillation",
            "Dha",
            "InputData",
            "Gost32918_2014",
            "MainResult",
            "MainCalibration",
            "InstrumentMethod",
            "ReportEngine",
            "ReportHeader",
            "En13132_2012",
            "Sto03776_2016",
            "UserSignature",
            "Lims"
        });

        // C:\ProgramData\Welnovel\Analytic31\SpecialCalcs
        private static readonly string _settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Welnovel\Analytic31\SpecialCalcs");

        /// <summary>
        /// Creates the folder on each read when it is missing. A failure to create it is only
        /// logged, so callers still get the path and their own file operations report the error.
        /// </summary>
        public static string SettingsDir
        {
            get
            {
                try
                {
                    if (!Directory.Exists(_settingsDir))
                    {
                        Directory.CreateDirectory(_settingsDir);
                    }
                }
                catch (Exception e)
                {
                    StaticLog.LogError($"CombineHelper | SettingsDir | {e.Message}");
                }
                return _settingsDir;
            }
        }

        /// <summary>
        /// Looks the key up in the resources for the current UI culture. When no string exists it
        /// returns the key itself, so an untranslated key shows as raw text instead of null.
        /// </summary>
        public static string GetName(this string key)
        {
            return Properties.Resources.ResourceManager.GetString(key) ?? key;
        }

        /// <summary>
        /// Searches the active calculations by id first, then asks for default settings. It does so
        /// only when the id is one of AllCalcIds, because FirstOrDefault on that list yields either
        /// the id itself or null. Returns a dash when neither lookup finds anything; otherwise
        /// returns the localized name, or the raw Name when no resource holds it.
        /// </summary>
        public static string GetName(this CombineSettings settings, string id)
        {
            var calcSettings = settings.Calculations.FirstOrDefault(c => c.Id == id) ??
                               settings.GetCalculationSettings(settings.AllCalcIds.FirstOrDefault(i => i == id));
            if (calcSettings == null) return "–";
            return Properties.Resources.ResourceManager.GetString(calcSettings.Name) ?? calcSettings.Name;
        }

        /// <summary>
        /// Reverse lookup over the current UI culture's resource set, with fallback to parent
        /// cultures. Returns the first key whose text equals value exactly and whose name contains
        /// keyPrefix; an empty prefix accepts any key. When two keys hold the same text, the one
        /// the enumerator yields first wins. No match gives an empty string.
        /// </summary>
        public static string GetResourceKey(this string value, string keyPrefix = "")
        {
            ResourceSet resourceSet = Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            IDictionaryEnumerator enumerator = resourceSet.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string key = enumerator.Key as string;
                string resource = enumerator.Value as string;
                if (key != null && resource != null)
                {
                    if (string.IsNullOrEmpty(keyPrefix) || key.Contains(keyPrefix))
                    {
                        if (resource == value)
                        {
                            return key;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Decodes a column layout stored as one settings string: rows are split on newline and
        /// fields on tab, as key, rounding format and display name. A row "Conc\tF3\tConc %"
        /// becomes one column. Rows with fewer than three fields, including an empty settings
        /// string, are skipped, and further fields are ignored.
        /// </summary>
        public static IEnumerable<CustomTableColumn> GetCustomColumns(this CombineSettings settings, string calcName, string key)
        {
            var list = new List<CustomTableColumn>();
            var columnsString = CombineBase.GetValue(settings.Calculations, calcName, key, "");
            foreach (var item in columnsString.Split('\n'))
            {
                var values = item.Split('\t');
                if (values.Length >= 3)
                {
                    list.Add(new CustomTableColumn { Key = values[0], Round = values[1], Name = values[2] });
                }
            }
            return list;
        }

        /// <summary>
        /// NaN readings count as zero. With isAverageWithoutZero set, zeros are left out, including
        /// those former NaNs. For 2, NaN, 4 the result is 3 with the flag and 2 without it. When
        /// nothing remains, def is returned, since Average throws on an empty list.
        /// </summary>
        public static double AverageBySettings<T>(this IEnumerable<T> items, bool isAverageWithoutZero, Func<T, double> getValue, double def = double.NaN)
        {
            var values = new List<double>();

            foreach(var item in items) {
                var value = getValue(item);
                if (double.IsNaN(value)) { value = 0; }
                if (isAverageWithoutZero && Welnovel.Reference.Helpers.NumericExtension.IsZero(value)) { continue; }
                values.Add(value);
            }
            if(!values.Any()) { return def; }
            return values.Average();
        }

        /// <summary>
        /// Reads the average-without-zero flag from the DataPreparation calculation and delegates
        /// to the overload above. A missing calculation or flag yields NaN rather than def, and the
        /// cast requires the stored value to be a bool.
        /// </summary>
        public static double AverageBySettings<T>(this IEnumerable<T> items, CombineSettings settings, Func<T, double> getValue, double def = double.NaN)
        {
            var dataPreparation = settings.Calculations.FirstOrDefault(c => c.Id == "DataPreparation");
            if(dataPreparation == null) { return double.NaN; }
            var avgFlag = dataPreparation.Parameters.FirstOrDefault(p => p.Name == "DataPreparationAverageWithoutZero");
            if(avgFlag == null) { return double.NaN; }
            var avgWithoutZeros = (bool)avgFlag.Value;
            return AverageBySettings(items, avgWithoutZeros, getValue, def);
        }

        /// <summary>
        /// Maps a localized input-data name back to a calculation id and returns that calculation's
        /// stored peak results, with isInputDataFromCalc set to true. The chromatograms menu entry,
        /// an empty name, an unknown name, or absent or empty results all give null with the flag
        /// false.
        /// </summary>
        public static List<PeakWrapper> GetInputData(Analytic31.Combine.Base.CombineData data, string inputDataName, out bool isInputDataFromCalc)
        {
            if (string.IsNullOrEmpty(inputDataName) || inputDataName == Properties.Resources.MenuChromatograms)
            {
                isInputDataFromCalc = false;
                return null;
            }

            // The display name is mapped back to a resource key through the current UI culture's
            // resource set. A name the set does not hold leaves a default entry with a null Key.
            var inputDataCalcNameDictionaryEntry = Properties.Resources.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true)
                .OfType<DictionaryEntry>()
                .FirstOrDefault(dictionaryEntry => dictionaryEntry.Value.ToString() == inputDataName);

            var inputDataCalcId = inputDataCalcNameDictionaryEntry.Key;
            if (inputDataCalcId == null)
            {
                isInputDataFromCalc = false;
                return null;
            }

            // When no entry has this key, the checks below fail and the method returns null.
            var allPeaksResultsKey = data.AllPeaksResults.FirstOrDefault(d => d.Key == inputDataCalcId.ToString());
            if (allPeaksResultsKey.IsNotNull() && allPeaksResultsKey.Value != null && allPeaksResultsKey.Value.Count > 0)
            {
                isInputDataFromCalc = true;
                // Delta is halved in place on the shared result objects, once per object.
                // Example: 0.4 becomes 0.2, and a second call leaves it at 0.2.
                foreach (var peakWrapper in allPeaksResultsKey.Value)
                {
                    if (peakWrapper.Conc != null && MarkDeltaHalved(peakWrapper.Conc))
                    {
                        peakWrapper.Conc.Delta /= 2;
                    }
                    if (peakWrapper.ConcMolar != null && MarkDeltaHalved(peakWrapper.ConcMolar))
                    {
                        peakWrapper.ConcMolar.Delta /= 2;
                    }
                }
                // The stored list is returned, not a copy, so callers work on the same peak
                // objects that other calculations read.
                return allPeaksResultsKey.Value;
            }
            else
            {
                isInputDataFromCalc = false;
                return null;
            }
        }

        /// <summary>
        /// Remembers which concentration objects already had their delta halved. Keys are compared
        /// by reference and do not keep the objects alive. An entry therefore disappears once its
        /// result object is collected, and a fresh result object is halved once again.
        /// </summary>
        private static readonly ConditionalWeakTable<object, object> HalvedDeltas = new ConditionalWeakTable<object, object>();

        /// <summary>
        /// Returns true and records the object the first time it is seen; every later call for it
        /// returns false. The lock makes the check and the add one step, since Add throws for a key
        /// already present.
        /// </summary>
        private static bool MarkDeltaHalved(object value)
        {
            lock (HalvedDeltas)
            {
                if (HalvedDeltas.TryGetValue(value, out _)) return false;
                HalvedDeltas.Add(value, new object());
                return true;
            }
        }

        /// <summary>
        /// Builds the full column catalog offered for peak tables: 22 named columns, then ten
        /// formula-result columns and ten number columns, 42 in all. Only the concentration column
        /// is shown by default. Each call creates new objects, so callers may change IsDisplay
        /// freely.
        /// </summary>
        public static ObservableCollection<CustomTableColumn> GetCustomTableColumns()
        {
            var columns = new ObservableCollection<CustomTableColumn>
            {
                new CustomTableColumn { IsDisplay = false, Key = PeakParamTime, Round = "F3", Name = Properties.Resources.PeakParamTime },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamIndex, Round = "F3", Name = Properties.Resources.PeakParamIndex },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamHeight, Round = "F3", Name = Properties.Resources.PeakParamHeight },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamArea, Round = "F3", Name = Properties.Resources.PeakParamArea },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamStandard, Round = "", Name = Properties.Resources.PeakParamStandard },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamFunction, Round = "", Name = Properties.Resources.PeakParamFunction },
                new CustomTableColumn { IsDisplay = true, Key = PeakParamConc, Round = "F3", Name = Properties.Resources.PeakParamConc },
                new CustomTableColumn { IsDisplay = false, Key = Uncert, Round = "", Name = Properties.Resources.ConvergenceRangeType_Uncert },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamUnit, Round = "", Name = Properties.Resources.PeakParamUnit },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamTheorPlates, Round = "F3", Name = Properties.Resources.PeakParamPlates },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamTheorPlatesPerMeter, Round = "F3", Name = Properties.Resources.PeakParamPlatesPerMeter },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamWidth, Round = "F3", Name = Properties.Resources.PeakParamWidth },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamAsymmetry, Round = "F3", Name = Properties.Resources.PeakParamAsymmetry },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamResolution, Round = "F3", Name = Properties.Resources.PeakParamResolution },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamSignalNoise, Round = "F3", Name = Properties.Resources.PeakParamSignalNoise },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRange, Round = "G2", Name = Properties.Resources.PeakParamRange },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRangePercent, Round = "G2", Name = Properties.Resources.PeakParamRangePercent },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRsdTime, Round = "F3", Name = Properties.Resources.PeakParamRsdTime },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRsdArea, Round = "F3", Name = Properties.Resources.PeakParamRsdArea },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRsdHeight, Round = "F3", Name = Properties.Resources.PeakParamRsdHeight },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamRsdConc, Round = "F3", Name = Properties.Resources.PeakParamRsdConc },
                new CustomTableColumn { IsDisplay = false, Key = PeakParamDetector, Round = "", Name = Properties.Resources.PeakParamDetector },
            };
            // Keys run from Res0 to Res9 and from Num0 to Num9. The display name is the resource
            // text followed by the index.
            for (var i = 0; i < 10; i++)
                columns.Add(new CustomTableColumn { IsDisplay = false, Key = $"Res{i}", Round = "F3", Name = $"{Properties.Resources.PeakParamFResult} {i}" });
            for (var i = 0; i < 10; i++)
                columns.Add(new CustomTableColumn { IsDisplay = false, Key = $"Num{i}", Round = "F3", Name = $"{Properties.Resources.PeakParamNum} {i}" });
            return columns;
        }

        /// <summary>
        /// Writes the project's last-used entry first, then the XML store named after the cleaned
        /// settings name in SettingsDir. Nothing happens for null settings or calculations, or for
        /// an empty project or name. Any failure is rethrown as a plain Exception carrying the
        /// original message and the original's inner exception.
        /// </summary>
        public static void SaveSettings(CombineSettings settings, string project, string name)
        {
            try
            {
                if (settings?.Calculations == null || string.IsNullOrEmpty(project) || string.IsNullOrEmpty(name))
                {
                    return;
                }
                // if project starts with "file:" - cut it off
                if (project.Contains("file:"))
                {
                    project = project.UnPrefix();
                }

                if (!Directory.Exists(SettingsDir))
                {
                    Directory.CreateDirectory(SettingsDir);
                }

                // Запоминает последние использованный настройки для проектов
                string lastUsedPath = Path.Combine(SettingsDir, "LastUsed.csv");
                // project;settings
                var lines = File.Exists(lastUsedPath)
                    ? File.ReadAllLines(lastUsedPath).Where(l => !l.Contains(project)).ToList()
                    : new List<string>();
                // Characters invalid in file names are removed, so the CSV entry and the XML file
                // name agree; GetLastUsedSettingsName later appends .xml to the stored name.
                name = CleanFileName(name);
                // Every earlier line containing the project text was dropped when the file was
                // read, so the project ends up with one entry, appended last.
                lines.Add($"{project};{name}");
                File.WriteAllLines(lastUsedPath, lines, Encoding.UTF8);

                // Called for its effect only: it writes EnumString into every parameter holding an
                // enum-like value, which LoadCalculations needs to restore typed values. The
                // Base64 text it returns is discarded.
                SaveCalculationsAsString(settings.Calculations);
                var fileName = Path.Combine(SettingsDir, $"{name}.xml");
                Serializer.SerializeToXml(new CombineSettingsStore(name, project, settings.Calculations), fileName);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Returns the settings file name last saved for a project, taken from the first
        /// LastUsed.csv line that contains the project text. The line "proj;Mine" yields
        /// "Mine.xml". A missing file, no matching line, or a line without a separator yields an
        /// empty string.
        /// </summary>
        public static string GetLastUsedSettingsName(string project)
        {
            var lastUsedPath = Path.Combine(SettingsDir, "LastUsed.csv");
            if (!File.Exists(lastUsedPath))
            {
                return "";
            }
            var line = File.ReadAllLines(lastUsedPath).FirstOrDefault(l => l.Contains(project));
            if (line == null)
            {
                return "";
            }
            var chunks = line.Split(';');
            if (chunks.Length <= 1)
            {
                return "";
            }
            return chunks[1] + ".xml";
        }

        /// <summary>
        /// Always returns a store. It falls back to the project's default when there is no
        /// last-used name, no file, or any exception. When the loaded list holds a ReportEngine
        /// calculation, that calculation is moved to the front and the others keep their order.
        /// </summary>
        public static CombineSettingsStore LoadSettings(CombineSettings settings, string project)
        {
            project = project.UnPrefix();
            try
            {
                var lastUsedSettingsName = GetLastUsedSettingsName(project);
                if (string.IsNullOrEmpty(lastUsedSettingsName)) { return CombineSettingsStore.Default(project); }
                var name = Path.Combine(SettingsDir, lastUsedSettingsName);
                if (!File.Exists(name)) { return CombineSettingsStore.Default(project); }
                var calcs = LoadCalculations(settings, name);
                var reportEngine = calcs.FirstOrDefault(c => c.Id == "ReportEngine");
                if (reportEngine == null) { return new CombineSettingsStore(lastUsedSettingsName, project, calcs); }
                var index = calcs.IndexOf(reportEngine);
                if(index == 0) { return new CombineSettingsStore(lastUsedSettingsName, project, calcs); }
                calcs.RemoveAt(index);
                calcs.Insert(0, reportEngine);
                return new CombineSettingsStore(lastUsedSettingsName, project, calcs);
            }
            catch
            {
                return CombineSettingsStore.Default(project);
            }
        }

        /// <summary>
        /// Loads a stored calculation list and brings it up to date. A file that fails to
        /// deserialize becomes the default store, and a store whose Version is not 1 is replaced by
        /// DefaultCalculations, each with a notice. A calculation whose version differs from its
        /// default, or whose id was renamed, gets the default id, version and parameters and loses
        /// its saved values; those names are listed in one message. Enum values are then restored
        /// from EnumString.
        /// </summary>
        public static ObservableCollection<CalculationSettings> LoadCalculations(CombineSettings settings, string settingsPath)
        {
            CombineSettingsStore settingsStore;
            var settingsName = Path.GetFileNameWithoutExtension(settingsPath);
            try
            {
                settingsStore = Serializer.DeserializeFromXml<CombineSettingsStore>(settingsPath);
            }
            catch
            {
                settingsStore = CombineSettingsStore.Default(settingsName);
                MessageBox.Show(Properties.Resources.CommonSettingsResetInfo, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            var isResetAll = settingsStore.Version != 1;
            var calculations = isResetAll ? CombineSettings.DefaultCalculations() : settingsStore.Calculations;
            if (isResetAll)
            {
                MessageBox.Show(Properties.Resources.CommonSettingsResetInfo, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            var calcNames = new List<string>();
            var defaultCalcs =
                settings.AllCalcIds.Concat(new[] {"Distillation", "Dha"}).Select(settings.GetCalculationSettings);
            // Candidate defaults are DefaultCalculations first, then the settings for every known
            // id plus Distillation and Dha. The lookup below takes the first match, so a
            // DefaultCalculations entry wins over a per-id entry with the same Id.
            var newCalcs = CombineSettings.DefaultCalculations().Concat(defaultCalcs).ToArray();
            foreach (var calculation in calculations)
            {
                if (calculation == null) continue;
                // Renamed ids are mapped through OldCalcIds2New, and the default is then looked up
                // by the new id.
                bool isOldCalcId = settings.OldCalcIds2New.TryGetValue(calculation.Id, out string newCalcId);

                var defaultSettingsCalc = newCalcs.FirstOrDefault(c => c.Id == (isOldCalcId ? newCalcId : calculation.Id));
                // Calculations with no default keep their settings; only the enum restore below
                // touches them.
                if (defaultSettingsCalc != null)
                {
                    if ((calculation?.Version != defaultSettingsCalc.Version) || isOldCalcId)
                    {
                        if (isOldCalcId)
                        {
                            try
                            { // Перемещение папки со старыми реактивами, удаление реактивов с меньшей версией
                                // Reference files live in a folder named after the calculation id,
                                // so a renamed id moves its folder. The move happens only when the
                                // new folder does not exist yet. Errors are ignored, so loading
                                // the same store a second time does not fail here.
                                var oldRefDir = Path.Combine(Chromatogram.Model.Helpers.Analytic3DataPath.References, calculation.Id);
                                var newRefDir = Path.Combine(Chromatogram.Model.Helpers.Analytic3DataPath.References, defaultSettingsCalc.Id);
                                if (Directory.Exists(oldRefDir) && !Directory.Exists(newRefDir))
                                    Directory.Move(oldRefDir, newRefDir);
                            } catch (Exception) { } // Скорее всего, уже перемещено
                            // Taking Ids and Name from the default makes the migrated calculation
                            // match a new one of that id.
                            calculation.Id = defaultSettingsCalc.Id;
                            calculation.Ids = defaultSettingsCalc.Ids;
                            calculation.Name = defaultSettingsCalc.Name;
                        }

                        calculation.Version = defaultSettingsCalc.Version;
                        var defaultParameters = defaultSettingsCalc.Parameters;
                        // A Name that differs from the Id marks a separately named copy. Its
                        // parameters are requested by id and name, and the id's defaults are used
                        // when that request returns null.
                        if (calculation.Name != calculation.Id)
                        {
                            var advSettingsParameters = settings.GetCalculationParameters(calculation.Id, calculation.Name);
                            if (advSettingsParameters != null)
                            {
                                defaultParameters = advSettingsParameters;
                            }
                        }
                        calculation.Parameters = defaultParameters;
                        // The localized name is collected for the notice. A name without a
                        // resource adds null, which string.Join writes as an empty line.
                        calcNames.Add(Properties.Resources.ResourceManager.GetString(calculation.Name));
                    }
                }

                // Runs for every calculation, migrated or not. A parameter with EnumString gets
                // its Value replaced by the parsed enum, or by null when the type cannot be found.
                foreach (var parameter in calculation.Parameters)
                {
                    if (!string.IsNullOrEmpty(parameter.EnumString))
                    {
                        parameter.Value = GetValueFromEnumString(parameter.EnumString);
                    }
                }

            }
            // One message lists every calculation whose parameters were reset, one per line.
            if (calcNames.Count > 0)
            {
                string names = string.Join("\n", calcNames);
                MessageBox.Show(
                    string.Format(Properties.Resources.MessageChangeCalcs, names), 
                    Properties.Resources.Attention, 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Exclamation
                    );
            }
            return calculations;
        }

        /// <summary>
        /// Records EnumString for each parameter whose value is not a double, string, bool or int,
        /// then serializes the whole collection to Base64. The parameters passed in are changed in
        /// place.
        /// </summary>
        public static string SaveCalculationsAsString(ObservableCollection<CalculationSettings> calculations)
        {
            foreach (var calculation in calculations)
            {
                foreach (var parameter in calculation.Parameters)
                {
                    string enumString = SetEnumString(parameter.Value);
                    if (!string.IsNullOrEmpty(enumString))
                    {
                        parameter.EnumString = enumString;
                    }
                }
            }

            return Serializer.SerializeToBase64String(calculations);
        }

        /// <summary>
        /// Inverse of SaveCalculationsAsString: deserializes the Base64 text and turns each
        /// non-empty EnumString back into an enum value.
        /// </summary>
        public static ObservableCollection<CalculationSettings> LoadCalculationsFromString(string calculationAsString)
        {
            var calculations = Serializer.DeserializeFromBase64String<ObservableCollection<CalculationSettings>>(calculationAsString);

            foreach (var calculation in calculations)
            {
                foreach (var parameter in calculation.Parameters)
                {
                    if (!string.IsNullOrEmpty(parameter.EnumString))
                        parameter.Value = GetValueFromEnumString(parameter.EnumString);
                }
            }
            return calculations;
        }

        /// <summary>
        /// Gathers what support needs into SettingsDir\Temp and zips it with the archiver next to
        /// External.BrowserPath. The contents are an optional error.txt, the current settings XML,
        /// the Images, Repeatability and Uncertainty folders, the project's chromatogram files, and
        /// files named by file-wizard parameters. Loose files and folders are removed afterwards,
        /// leaving only the zip. Without isError the path is shown and the file opened; with
        /// isError the message is formatted for HTML paragraphs and returned.
        /// </summary>
        public static string SaveChromatograms(CombineData data, CombineSettings settings, bool isError, string error = "")
        {
            var message = isError ? Properties.Resources.MessageError : Properties.Resources.MessageInfo;
            var browserDir = Path.GetDirectoryName(External.BrowserPath) ?? "";
            var path7Za = Path.Combine(browserDir, @"utils\7za.exe");
            // Without the archiver nothing is written, and the returned message reports the
            // archive failure with the given error.
            if (!File.Exists(path7Za))
            {
                return string.Format(Properties.Resources.MessageErrorArchiveFail, error);
            }

            // Files named by file-wizard parameters are searched in the project's .chromatograms
            // folder. All chromatogram copies go to a folder named after the project folder.
            var dirTarget = Path.Combine(data.Project, ".chromatograms");
            var dirSourceName = Path.GetFileName(data.Project);
            var outDir = Path.Combine(SettingsDir, "Temp");
            var dirSource = Path.Combine(outDir, dirSourceName);
            var dirSettings = Path.Combine(outDir, "Settings");
            // The archive is named after the current local time, to the second.
            var toFile = $@"{outDir}\{DateTime.Now:yyyy-MM-dd HH-mm-ss}.zip";

            try
            {
                // Очищаем предыдущие файлы
                if (!Directory.Exists(outDir)) { Directory.CreateDirectory(outDir); }
                if (!Directory.Exists(dirSettings)) { Directory.CreateDirectory(dirSettings); }
                // Zips from earlier runs are deleted, so the folder about to be archived holds
                // none of them.
                foreach (var f in Directory.GetFiles(outDir, @"*.zip")) { File.Delete(f); }

                // Записываем ошибку, если имеется
                if (!string.IsNullOrEmpty(error)) { File.WriteAllText(Path.Combine(outDir, "error.txt"), error, Encoding.UTF8); }

                // Сохраняем настройки
                Serializer.SerializeToXml(new CombineSettingsStore(settings.SettingsName, data.Project, settings.Calculations), Path.Combine(dirSettings, $"{settings.SettingsName}.xml"));

                // Переносим дополнительные мат-лы пользователя
                foreach (var t in new[] { "Images", "Repeatability", "Uncertainty" })
                {
                    // Each folder is copied flat into Settings\<folder>; its subfolders are not
                    // copied.
                    var dir = Path.Combine(SettingsDir, t);
                    if (Directory.Exists(dir))
                    {
                        foreach (var f in Directory.GetFiles(dir))
                        {
                            var name = Path.GetFileName(f) ?? "";
                            var to = Path.Combine(dirSettings, t, name);
                            FileCopySafe(f, to);
                        }
                    }
                }

                // Переносим файлы ход-рамм
                foreach (var chrom in data.Package.AllChromatograms)
                {
                    // Only chromatogram files that exist on disk are copied. FileCopySafe logs any
                    // copy that fails, and the loop moves on.
                    var chrFile = chrom.Provider.UnPrefix();
                    if (!File.Exists(chrFile)) { continue; }
                    var name = Path.GetFileName(chrFile) ?? "";
                    var to = Path.Combine(dirSource, name);
                    FileCopySafe(chrFile, to);
                }

                // Переносим ход-ию по контр раcтвору
                foreach (var calc in settings.Calculations)
                {
                    foreach (var calcParam in calc.Parameters)
                    {
                        if (calcParam.Action != ActionId.FileWizard || calcParam.ValueEx == null)
                        {
                            continue;
                        }

                        // ValueEx holds file names separated by '|'. Each is used as a search
                        // pattern in .chromatograms, and only the first match is copied; a pattern
                        // with no match is skipped.
                        var chromatFileNames = calcParam.ValueEx.Split('|');
                        foreach (var chromatFileName in chromatFileNames)
                        {
                            var files = Directory.GetFiles(dirTarget, chromatFileName).ToArray();
                            if (files.Length < 1) { continue; }
                            var chrFile = files[0];
                            var name = Path.GetFileName(chrFile) ?? "";
                            var to = Path.Combine(dirSource, name);
                            FileCopySafe(chrFile, to);
                        }
                    }
                }

                // Создаём архив
                var cmd = "a \"" + toFile + "\" \"" + outDir + "\"";
                // The target zip and the Temp folder are both quoted, so paths with spaces
                // survive. The call blocks until the archiver exits.
                var p = new Process
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = path7Za,
                        Arguments = cmd
                    }
                };
                p.Start();
                p.WaitForExit();

                // Удаляем временные файлы и папки
                foreach (var file in Directory.GetFiles(outDir, @"*", SearchOption.AllDirectories).Where(f => !f.Contains(".zip")))
                {
                    // Paths containing ".zip" anywhere are kept, so the new archive survives the
                    // cleanup.
                    File.Delete(file);
                }
                // Longer paths are deleted first, so subfolders go before their parents. The
                // non-recursive Delete works because the loop above has already emptied them.
                foreach (var d in Directory.GetDirectories(outDir, @"*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
                {
                    Directory.Delete(d);
                }

            }
            catch (Exception e)
            {
                // The exception text becomes HTML: it is appended as a paragraph, and each newline
                // closes one paragraph and opens the next.
                message = string.Format(Properties.Resources.MessageErrorArchiveFail, error) + ("<p>" + e.Message + "</p>").Replace("\n", "</p><p>");
            }

            if (!isError)
            {
                message += "\n" + toFile;
                MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Utils.ShowFile(toFile);
            }
            else
            {
                // In the error case, the message template receives the archive path with doubled
                // backslashes and the error split into paragraphs.
                message = string.Format(message, toFile.Replace("\\", "\\\\"), error.Replace("\n", "</p><p>"));
            }

            return message;

        }

        /// <summary>
        /// Restores a support archive. The chosen zip is copied to SettingsDir\Temp and extracted
        /// into SettingsDir with overwrite. Archives made by SaveChromatograms hold the Temp
        /// folder, so their Settings folder lands in Temp\Settings. Its contents are copied into
        /// SettingsDir with relative paths kept, and Temp is then removed with everything else in
        /// it. Any failure is shown in a message box.
        /// </summary>
        public static void GetDataFromSupport()
        {
            // диалоговое окно для открытия zip
            var ofd = new System.Windows.Forms.OpenFileDialog
            {
                Filter = @"ZIP files|*.zip"
            };
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(ofd.FileName))
            {
                return;
            }

            try
            {
                var outDir = Path.Combine(SettingsDir, "Temp");
                if (!Directory.Exists(outDir))
                {
                    Directory.CreateDirectory(outDir);
                }
                var browserDir = Path.GetDirectoryName(External.BrowserPath) ?? "";
                var path7Za = Path.Combine(browserDir, @"utils\7za.exe");

                // Распаковываем архив
                var srcFileName = Path.Combine(outDir, Path.GetFileName(ofd.FileName));
                File.Copy(ofd.FileName, srcFileName, true);
                var cmd = "x -y \"" + srcFileName + "\" -o" + SettingsDir;
                var p = new Process
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = path7Za,
                        Arguments = cmd,
                        UseShellExecute = false
                    }
                };
                p.Start();
                p.WaitForExit();

                // Копируем настройки
                var dirFrom = Path.Combine(outDir, "Settings");
                foreach (var fileFrom in Directory.GetFiles(dirFrom, @"*", SearchOption.AllDirectories))
                {
                    // Swapping the Temp\Settings prefix for SettingsDir keeps relative paths.
                    // Temp\Settings\Images\a.png lands in SettingsDir\Images\a.png, and a settings
                    // XML replaces one of the same name.
                    var fileTo = fileFrom.Replace(dirFrom, SettingsDir);
                    FileCopySafe(fileFrom, fileTo);
                }

                // Удаляем временные файлы
                Directory.Delete(outDir, true);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Exports the project's chromatograms to a workbook the user names. Files are copied into
        /// SettingsDir\Temp\&lt;project folder&gt;. Every .chrx there gets a sheet with header
        /// values, a peak table and raw channel samples, and the copies are deleted after saving.
        /// Errors are shown in a message box.
        /// </summary>
        public static void SaveXlsxTestA4(CombineData data, CombineSettings settings)
        {
            try
            {
                var sfd = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = @"XLSX|*.xlsx"
                };
                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }

                // Copy chromatogram files in tmp folder
                var dirTarget = Path.Combine(data.Project, ".chromatograms");
                var dirSourceName = Path.GetFileName(data.Project);
                var tmpDir = Path.Combine(Path.Combine(SettingsDir, "Temp"), dirSourceName);

                // Переносим файлы ход-рамм
                foreach (var chrom in data.Package.AllChromatograms)
                {
                    var chrFile = chrom.Provider.UnPrefix();
                    if (!File.Exists(chrFile)) { continue; }
                    var name = Path.GetFileName(chrFile) ?? "";
                    var to = Path.Combine(tmpDir, name);
                    FileCopySafe(chrFile, to);
                }

                // Переносим ход-ию по контр раcтвору
                foreach (var calc in settings.Calculations)
                {
                    foreach (var calcParam in calc.Parameters)
                    {
                        if (calcParam.Action != ActionId.FileWizard || calcParam.ValueEx == null) { continue; }

                        var chromatFileNames = calcParam.ValueEx.Split('|');
                        foreach (var chromatFileName in chromatFileNames)
                        {
                            var files = Directory.GetFiles(dirTarget, chromatFileName).ToArray();
                            if (files.Length < 1) { continue; }
                            var chrFile = files[0];
                            var name = Path.GetFileName(chrFile) ?? "";
                            var to = Path.Combine(tmpDir, name);
                            FileCopySafe(chrFile, to);
                        }
                    }
                }

                var excel = new ExcelPackage(new FileInfo(sfd.FileName));
                var wb = excel.Workbook;
                // Only the .chrx copies are read here, and only those are deleted after saving.
                var chromatFiles = Directory.GetFiles(tmpDir, "*.chrx");
                foreach (var chromatFile in chromatFiles)
                {
                    var package = ChromatogramPackageSerializer.Deserialize(chromatFile, ChromatogramPackageDepth.FullPackage);
                    // Analysis chromatograms use their number as the sheet name; others get a #
                    // prefix. An existing sheet with that name is reused and overwritten from the
                    // first row.
                    var wsName = package.Chromatogram.Purpose == ChromatogramPurpose.Analysis ?
                        $"{package.Chromatogram.Number}" :
                        $"#{package.Chromatogram.Number}";
                    var ws = wb.Worksheets[wsName] ?? wb.Worksheets.Add(wsName);
                    // Row is incremented before each new line, so writing starts at row 1. Five
                    // key/value rows come first, then the "*peaks" marker on row 6, column titles
                    // on row 7, and peaks from row 8.
                    var row = 0;

                    ws.Cells[++row, 1].Value = "date";
                    ws.Cells[row, 2].Value = $"{package.Chromatogram.AnalyseDate:dd.MM.yyyy HH:mm}";
                    ws.Cells[++row, 1].Value = "calcType";
                    ws.Cells[row, 2].Value = package.Chromatogram.CalcType.Id ?? "";
                    ws.Cells[++row, 1].Value = "sample";
                    ws.Cells[row, 2].Value = package.Chromatogram.Sample.Name ?? "";
                    ws.Cells[++row, 1].Value = "volume";
                    ws.Cells[row, 2].Value = package.Chromatogram.Sample.Volume.Value;
                    ws.Cells[++row, 1].Value = "mainComponent";
                    ws.Cells[row, 2].Value = package.Chromatogram.ProcessQuantitation.Basic ?? "";
                    ws.Cells[++row, 1].Value = "*peaks";
                    ws.Cells[++row, 1].Value = "number";
                    ws.Cells[row, 2].Value = "name";
                    ws.Cells[row, 3].Value = "group";
                    ws.Cells[row, 4].Value = "timeStd";
                    ws.Cells[row, 5].Value = "time";
                    ws.Cells[row, 6].Value = "height";
                    ws.Cells[row, 7].Value = "area";
                    ws.Cells[row, 8].Value = "conc";
                    ws.Cells[row, 9].Value = "uncertainty";
                    ws.Cells[row, 10].Value = "concStd";
                    ws.Cells[row, 11].Value = "uncertStd";
                    ws.Cells[row, 12].Value = "identification";
                    ws.Cells[row, 13].Value = "detector";
                    ws.Cells[row, 14].Value = "standard";
                    foreach (var channel in package.Chromatogram.Channels.Where(c => c.IsIntegrable))
                    {
                        // Only permanent peaks of integrable channels are written, one channel
                        // after another.
                        foreach (var peak in channel.Peaks.Where(p => p.IsPermanent))
                        {
                            ws.Cells[++row, 1].Value = peak.OrdinalNumber;
                            ws.Cells[row, 2].Value = peak.Name;
                            ws.Cells[row, 3].Value = peak.Group;
                            ws.Cells[row, 4].Value = peak.Retention?.Time.Value;
                            ws.Cells[row, 5].Value = peak.Points?.Top.Time;
                            ws.Cells[row, 6].Value = peak.Calculation.Height;
                            ws.Cells[row, 7].Value = peak.Calculation.Area;
                            ws.Cells[row, 8].Value = peak.Calculation.Concentration.Value;
                            ws.Cells[row, 9].Value = peak.Calculation.Concentration.Delta;
                            ws.Cells[row, 10].Value = peak.Concentration.Value;
                            ws.Cells[row, 11].Value = peak.Concentration.Delta;
                            ws.Cells[row, 12].Value = $"{peak.Identification}".ToLower();
                            ws.Cells[row, 13].Value = channel.Name;
                            ws.Cells[row, 14].Value = peak.Standard;
                        }
                    }

                    ws.Cells[++row, 1].Value = "*channels";

                    var col = 1;
                    // Channel data starts on the row after "*channels": one column per channel,
                    // holding its name, then its frequency, then the samples.
                    var channelRow = row + 1;
                    foreach (var channel in package.Chromatogram.Channels.Where(c => c.IsIntegrable))
                    {
                        ws.Cells[channelRow, col].Value = channel.Name;
                        ws.Cells[channelRow + 1, col].Value = channel.Samples.Frequency;
                        var i = 0;
                        foreach (var d in channel.Samples.Data)
                        {
                            // With the marker on row R, channel names fill row R+1, frequencies
                            // row R+2, and sample i row R+3+i.
                            ws.Cells[channelRow + 2 + i, col].Value = d;
                            i++;
                        }
                        col++;
                    }
                }
                // Save writes the chosen file. The temp copies are deleted only after that, so a
                // failure earlier leaves them in place.
                excel.Save();
                foreach (var chromatFile in chromatFiles)
                {
                    File.Delete(chromatFile);
                }
                Directory.Delete(tmpDir);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chooses the reference by the CommonReference parameter of the calculation named name, or
        /// id when name is empty. The embedded choice, an empty path or a missing file loads the
        /// embedded resource id + "Ref". Otherwise the file References\&lt;id&gt;\&lt;table
        /// name&gt; is read. Any error returns the package built so far, which is empty when
        /// nothing loaded.
        /// </summary>
        public static Welnovel.Reference.ReferencePackage GetReference(this IEnumerable<CalculationSettings> calcs, string id, string name = "")
        {
            var calcName = string.IsNullOrEmpty(name) ? id : name;
            var referenceTableName = CombineBase.GetValue(calcs, calcName, CommonReference, Properties.Resources.CommonEmbedded);
            var referencePath = string.Empty;
            var export = new ReferencePackage();
            try
            {
                if (referenceTableName != Properties.Resources.CommonEmbedded)
                {
                    // The folder uses the id, not the calculation name, matching the folder that
                    // LoadCalculations moves when an id is renamed.
                    referencePath = Path.Combine(Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.References, id, referenceTableName);
                }
                if (string.IsNullOrEmpty(referencePath) || !File.Exists(referencePath))
                {
                    var fileBytes = (byte[])Properties.Resources.ResourceManager.GetObject(id + "Ref");
                    if (fileBytes != null)
                    {
                        export = ReferencePackage.Deserialize(fileBytes);
                    }
                }
                else
                {
                    export = ReferencePackage.Deserialize(referencePath);
                }
                return export;
            }
            catch (Exception)
            {
                return export;
            }
        }

        /// <summary>
        /// Loads only the embedded resource id + "Ref". A missing resource or a failed read gives
        /// an empty package.
        /// </summary>
        public static Welnovel.Reference.ReferencePackage GetEmbeddedReference(string id)
        {
            var export = new ReferencePackage();
            try
            {
                var fileBytes = (byte[])Properties.Resources.ResourceManager.GetObject(id + "Ref");
                if (fileBytes != null)
                {
                    export = ReferencePackage.Deserialize(fileBytes);
                }
                return export;
            }
            catch (Exception)
            {
                return export;
            }
        }

        /// <summary>
        /// Returns the reference components that have any name whose synonym form equals one of
        /// names, each component once and in reference order. A name whose conversion throws is
        /// skipped.
        /// </summary>
        public static List<Component> GetReferenceComponents(CombineData data, Welnovel.Reference.ReferencePackage reference, string id, ICollection<string> names)
        {
            var refComponents = new List<Component>();
            var synonyms = names.Select(n => n.ToSynonym()).ToList();
            foreach (var component in reference.Components)
            {
                foreach (var name in component.Names)
                {
                    try
                    {
                        if (synonyms.Contains(name.ToSynonym()))
                        {
                            if (refComponents.IndexOf(component) == -1)
                            {
                                refComponents.Add(component);
                            }
                        }
                    }
                    catch { }
                }
            }

            return refComponents;
        }

        /// <summary>
        /// For each named peak, finds its reference component, merged with its group's component
        /// when mergeComponentAndGroupRefs is set. It then copies the values for each key into the
        /// peak's extras. Peaks without a component, and values the reference lacks, add error
        /// messages keyed by calcName, ErrorReferenceNotData and the missing parameter. A complete
        /// Formula also sets the peak's ChemFormula.
        /// </summary>
        public static void GetReferenceData(this CombineData data, IEnumerable<CalculationSettings> calcs,
            string id, string calcName, string[] keys, ICollection<PeakWrapper> allPeaks = null, bool mergeComponentAndGroupRefs = true)
        {
            if (allPeaks == null)
            {
                allPeaks = data.AllPeaks;
            }
            var reference = GetReference(calcs, id, calcName);
            // Указываем, что исп. реф для id
            if (data.References.FirstOrDefault(r => r.Key == id).Value == null)
            {
                // Only the first call for an id registers its components in data.References; later
                // calls keep that list.
                data.References.Add(id, reference.Components.ToList());
            }

            foreach (var peak in allPeaks)
            {
                var groupName = mergeComponentAndGroupRefs ? peak.Group : string.Empty;
                if (string.IsNullOrEmpty(peak.Name))
                {
                    continue;
                }
                // The original peak name is used for matching, while the messages show the display
                // name.
                var refComponent = GetRefComponentCombined(reference, data, id, peak.NameOriginal, groupName);
                if (refComponent == null)
                {
                    data.Extras.Add2Messages(calcName + CombineHelper.ErrorReferenceNotData, Properties.Resources.CommonReferenceNoData,
                                             Properties.Resources.CommonReferenceComponent, peak.Name, CombineHelper.Errors);
                    continue;
                }
                foreach (var key in keys)
                {
                    var extras = data.Extras;
                    // Values are written before the check, so a missing scalar still leaves an
                    // extra in the peak: NaN for a number, null for a formula.
                    var notFilledParams = GetComponentInfoLikeExtras(id, key, refComponent, peak.Extras);

                    if (notFilledParams.Count > 0)
                    {
                        foreach (var notFilledParam in notFilledParams)
                        {
                            // For fixed keys the list holds the key itself; for the Extras key it
                            // holds the names of empty extras. Each missing item therefore gets
                            // its own message key, for example calcName + ErrorReferenceNotData +
                            // MolarMass.
                            extras.Add2Messages(calcName + CombineHelper.ErrorReferenceNotData + (notFilledParam != CombineHelper.Extras ? notFilledParam : string.Empty),
                                                Properties.Resources.CommonReferenceNoData, Properties.Resources.ResourceManager.GetString(CombineHelper.CommonReference + key)?.ToLower(), peak.Name,
                                                CombineHelper.Errors);
                        }
                    }
                    else if (key == RefFormula)
                    {
                        // The formula is read back from the extra just written under id + Formula.
                        var extName = id + key;
                        string formula = peak.Extras.GetExtraValue(extName, "");
                        peak.ChemFormula = new ChemFormulaInfo(formula);
                    }
                }
            }
        }

        /// <summary>
        /// Copies one kind of reference value into peak extras and returns the names of what is
        /// missing. Scalars go under id + key; table rows go under id + key + the row's
        /// temperature. Uncertainties for compress factors, sum factors and high combustion heats
        /// go under that key + Uncert. Fugacities go under id + T + temperature + P + pressure. An
        /// empty table, NaN or empty value counts as missing; CarbonAtomsNumber never does, and
        /// unlisted keys write and report nothing.
        /// </summary>
        static List<string> GetComponentInfoLikeExtras(string id, string key, Component refComponent, Welnovel.Chromatogram.Model.Extras peakExtras)
        {
            object value;
            bool isError = false;
            var notFilledParams = new List<string>(0);
            switch (key)
            {
                case RefFormula:
                    value = refComponent.GetValue(key) as string;
                    peakExtras.AddOrSet(id + key, value, "");
                    isError = string.IsNullOrEmpty((string)value);
                    break;
                case RefCn:
                    // A carbon count that is not an int is stored as 0 and is not reported.
                    value = (refComponent.GetValue(key) is int) ? (int)refComponent.GetValue(key) : 0;
                    peakExtras.AddOrSet(id + key, value, "");
                    break;
                case RefMolarMass:
                case RefOctaneNumber:
                case RefOctaneNumberMotor:
                case RefBoilingTemperature:
                case RefCriticalPressure:
                case RefCriticalTemperature:
                case RefVapourPressure:
                    // A missing value becomes NaN, which is stored and then reported.
                    value = refComponent.GetValue(key) ?? double.NaN;
                    peakExtras.AddOrSet(id + key, value, "");
                    isError = double.IsNaN((double)value);
                    break;
                case RefTemperatures2CompressFactors:
                    var t2CompressFactors = (ObservableCollection<Temperature2CompressFactor>)refComponent.GetValue(key);
                    isError = t2CompressFactors.Count < 1;
                    foreach (var t2CompressFactor in t2CompressFactors)
                    {
                        // A row at temperature 20 for id X gives XTemperatures2CompressFactors20
                        // and XTemperatures2CompressFactors20Uncert, with the temperature in its
                        // default text form.
                        peakExtras.AddOrSet(id + key + t2CompressFactor.Temperature, t2CompressFactor.CompressFactor, "");
                        peakExtras.AddOrSet(id + key + t2CompressFactor.Temperature + Uncert, t2CompressFactor.Uncertainty, "");
                    }
                    break;
                case RefTemperatures2SumFactors:
                    var t2SumFactors = (ObservableCollection<Temperature2SumFactor>)refComponent.GetValue(key);
                    isError = t2SumFactors.Count < 1;
                    foreach (var t2SumFactor in t2SumFactors)
                    {
                        peakExtras.AddOrSet(id + key + t2SumFactor.Temperature, t2SumFactor.SumFactor, "");
                        peakExtras.AddOrSet(id + key + t2SumFactor.Temperature + Uncert, t2SumFactor.Uncertainty, "");
                    }
                    break;
                case RefTemperatures2HighCombustionHeats:
                    var t2HighCHfactors = (ObservableCollection<Temperature2CombustionHeat>)refComponent.GetValue(key);
                    isError = t2HighCHfactors.Count < 1;
                    foreach (var t2highCh in t2HighCHfactors)
                    {
                        peakExtras.AddOrSet(id + key + t2highCh.Temperature, t2highCh.CombustionHeat, "");
                        peakExtras.AddOrSet(id + key + t2highCh.Temperature + Uncert, t2highCh.Uncertainty, "");
                     }
                    break;
                case RefTemperatures2LowCombustionHeats:
                    var t2LowCHfactors = (ObservableCollection<Temperature2CombustionHeat>)refComponent.GetValue(key);
                    isError = t2LowCHfactors.Count < 1;
                    foreach (var t2LowCh in t2LowCHfactors)
                    {
                        peakExtras.AddOrSet(id + key + t2LowCh.Temperature, t2LowCh.CombustionHeat, "");
                    }
                    break;
                case RefTemperatures2AbsoluteDensities:
                    var t2absoluteDensity = (ObservableCollection<Temperature2AbsoluteDensity>)refComponent.GetValue(key);
                    isError = t2absoluteDensity.Count < 1;
                    foreach (var t2absoluteDensit in t2absoluteDensity)
                    {
                        peakExtras.AddOrSet(id + key + t2absoluteDensit.Temperature, t2absoluteDensit.AbsoluteDensity, "");
                    }
                    break;
                case RefTemperatures2Pressures:
                    var t2pressure = (ObservableCollection<Temperature2Pressure>)refComponent.GetValue(key);
                    isError = t2pressure.Count < 1;
                    foreach (var t2pressur in t2pressure)
                    {
                        peakExtras.AddOrSet(id + key + t2pressur.Temperature, t2pressur.Pressure, "");
                    }
                    break;
                case RefTemperatures2Pressures2Fugacities:
                    var t2p2fugacity = (ObservableCollection<Temperature2Pressure2Fugacity>)refComponent.GetValue(key);
                    isError = t2p2fugacity.Count < 1;
                    foreach (var t2p2fugacit in t2p2fugacity)
                    {
                        // Fugacity keys leave out the key name: temperature 20 and pressure 5 give
                        // id + "T20P5".
                        string name = $"T{t2p2fugacit.Temperature}" + $"P{t2p2fugacit.Pressure}";
                        peakExtras.AddOrSet(id + name, t2p2fugacit.Fugacity, "");
                    }
                    break;
                case Extras:
                    foreach (var item in refComponent.Extras)
                    {
                        peakExtras.AddOrSet(id + item.Name, item.Value, "");
                        // Empty extras are still copied, and their names are returned for
                        // messages.
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            notFilledParams.Add(item.Name);
                        }
                    }
                    break;
                default:
                    break;
            }
            // For the Extras key, the missing names were already collected item by item.
            if (isError && key != Extras)
            {
                notFilledParams.Add(key);
            }
            return notFilledParams;
        }

        /// <summary>
        /// Returns the first component, in reference order, having any name that
        /// CombineBase.IsRefSynonim treats as the same as name for this id; null when none does.
        /// </summary>
        public static Component GetRefComponent(this IEnumerable<Component> refComponents, CombineData data, string id, string name)
        {
            return refComponents.FirstOrDefault(c => c.Names.Any(compName => CombineBase.IsRefSynonim(data, id, compName, name)));
        }

        /// <summary>
        /// Resolves a peak's component from its name and group. A peak named exactly like its group
        /// gets the group component. Otherwise it returns the name component, or the group
        /// component when there is none. When both exist and differ, the name component is
        /// completed in place: missing scalar properties filled, tables replaced when null or of a
        /// different row count, and group extras added when their name is absent. The change
        /// persists in the package and shares tables and extras with the group component.
        /// </summary>
        public static Component GetRefComponentCombined(this ReferencePackage reference, CombineData data, string id, string name, string group)
        {
            var groupRef = GetRefComponent(reference.Components, data, id, group);
            if (name == group && groupRef != null)
            {
                return groupRef;
            }

            var refComponent = GetRefComponent(reference.Components, data, id, name) ?? groupRef;
            if (refComponent == null || refComponent == groupRef || groupRef == null)
            {
                return refComponent;
            }

            if ((!refComponent.MolarMass.HasValue) && (groupRef.MolarMass.HasValue)) { refComponent.MolarMass = groupRef.MolarMass; }
            if ((refComponent.Formula == null) && (groupRef.Formula != null)) { refComponent.Formula = groupRef.Formula; }
            if ((!refComponent.CarbonAtomsNumber.HasValue) && (groupRef.CarbonAtomsNumber.HasValue)) { refComponent.CarbonAtomsNumber = groupRef.CarbonAtomsNumber; }
            if ((!refComponent.BoilingTemperature.HasValue) && (groupRef.BoilingTemperature.HasValue)) { refComponent.BoilingTemperature = groupRef.BoilingTemperature; }
            if ((!refComponent.OctaneNumber.HasValue) && (groupRef.BoilingTemperature.HasValue)) { refComponent.OctaneNumber = groupRef.OctaneNumber; }
            if ((!refComponent.OctaneNumberMotor.HasValue) && (groupRef.OctaneNumberMotor.HasValue)) { refComponent.OctaneNumberMotor = groupRef.OctaneNumberMotor; }
            if ((!refComponent.CriticalPressure.HasValue) && (groupRef.CriticalPressure.HasValue)) { refComponent.CriticalPressure = groupRef.CriticalPressure; }
            if ((!refComponent.CriticalTemperature.HasValue) && (groupRef.CriticalTemperature.HasValue)) { refComponent.CriticalTemperature = groupRef.CriticalTemperature; }
            if ((!refComponent.AcentricityFactor.HasValue) && (groupRef.AcentricityFactor.HasValue)) { refComponent.AcentricityFactor = groupRef.AcentricityFactor; }
            // Row counts decide, not contents: a name table with 3 rows is replaced by a group
            // table with 5 rows, and also by one with 2.
            if ((refComponent.Temperatures2CompressFactors == null) || (refComponent.Temperatures2CompressFactors.Count != groupRef.Temperatures2CompressFactors.Count))
            { refComponent.Temperatures2CompressFactors = groupRef.Temperatures2CompressFactors; }
            if ((refComponent.Temperatures2SumFactors == null) || (refComponent.Temperatures2SumFactors.Count != groupRef.Temperatures2SumFactors.Count))
            { refComponent.Temperatures2SumFactors = groupRef.Temperatures2SumFactors; }
            if ((refComponent.Temperatures2AbsoluteDensities == null) || (refComponent.Temperatures2AbsoluteDensities.Count != groupRef.Temperatures2AbsoluteDensities.Count))
            { refComponent.Temperatures2AbsoluteDensities = groupRef.Temperatures2AbsoluteDensities; }
            if ((refComponent.Temperatures2HighCombustionHeats == null) || (refComponent.Temperatures2HighCombustionHeats.Count != groupRef.Temperatures2HighCombustionHeats.Count))
            { refComponent.Temperatures2HighCombustionHeats = groupRef.Temperatures2HighCombustionHeats; }
            if ((refComponent.Temperatures2LowCombustionHeats == null) || (refComponent.Temperatures2LowCombustionHeats.Count != groupRef.Temperatures2LowCombustionHeats.Count))
            { refComponent.Temperatures2LowCombustionHeats = groupRef.Temperatures2LowCombustionHeats; }
            if ((refComponent.Temperatures2Pressures == null) || (refComponent.Temperatures2Pressures.Count != groupRef.Temperatures2Pressures.Count))
            { refComponent.Temperatures2Pressures = groupRef.Temperatures2Pressures; }
            if ((refComponent.Temperatures2Pressures2Fugacities == null) || (refComponent.Temperatures2Pressures2Fugacities.Count != groupRef.Temperatures2Pressures2Fugacities.Count))
            { refComponent.Temperatures2Pressures2Fugacities = groupRef.Temperatures2Pressures2Fugacities; }
            // The list is created even when the group has no extras, so callers can always
            // enumerate it.
            if (refComponent.Extras == null) { refComponent.Extras = new Welnovel.Reference.Extras(); }
            if (groupRef.Extras == null) { return refComponent; }
            foreach (var extra in groupRef.Extras)
            {
                if (refComponent.Extras.FirstOrDefault(e=>e.Name == extra.Name) == null)
                {
                    refComponent.Extras.Add(extra);
                }
            }
            return refComponent;
        }

        /// <summary>
        /// Builds a "RefCtrl" note listing peak names that match no reference synonym by name or by
        /// group. Each name appears once across all lists. Returns null when every peak is covered.
        /// </summary>
        public static ReportSubSection CheckRefComponents(CombineSettings settings, string id, string calcName, params List<PeakWrapper>[] peaksLists)
        {
            var refPackege = GetReference(settings.Calculations, id, calcName);
            var notFinded = new List<string>();
            var synonyms = new List<string>();
            foreach (var component in refPackege.Components)
            {
                synonyms.AddRange(component.Names.Select(name => name.ToSynonym()));
            }

            foreach (var peaks in peaksLists)
            {
                foreach (var peak in peaks)
                {
                    if (!synonyms.Contains(peak.Name.ToSynonym()) && !synonyms.Contains(peak.Group.ToSynonym()) && notFinded.Contains(peak.Name) == false)
                    {
                        notFinded.Add(peak.Name);
                    }
                }
            }

            if (notFinded.Count < 1)
            {
                return null;
            }

            var message = new Cells();
            message.AddCellStringWithList(Properties.Resources.MessageErrorNoComponentsInReference, notFinded, CellStyle.Note);
            return new ReportSubSection { Id = "RefCtrl", Messages = message };
        }

        /// <summary>
        /// Picks the reference editor columns for a calculation id. The first list of ids shows
        /// name, boiling temperature and uncertainty, and Distillation shows only FractionsCross.
        /// Ids not listed get name and group, like most listed ones.
        /// </summary>
        public static Columns GetReferenceColumns(string id)
        {
            switch (id)
            {
                case "Astm7213_15":
                case "Astm7213_23":
                case "Astm7169_18":
                case "Astm7169_23":
                case "Astm2887_22":
                case "Astm2887_24":
                case "Astm7500_15":
                case "Astm7500_24":
                case "Astm5442_17":
                case "Astm5307_07":
                case "En15199_2_2020":
                case "En15199_3_2021":
                case "StoRaldeza55A":
                case "StoRaldeza55B":
                case "StoRaldeza56":
                case "Gost57851_1_2017":
                case "Gost57851_2_2017":
                case "Gost57851_3_2017":
                    return Columns.Name |
                           Columns.BoilingTemperature |
                           Columns.Uncertainty;
                case "Astm2598_16":
                    return Columns.Name | Columns.Group |
                    Columns.BoilingTemperature | Columns.Uncertainty;
                case "Gost31369_2021":
                case "Gost32918_2014":
                    return Columns.Name | Columns.Group;
                case "Astm3588_98":
                case "En589_2008":
                case "En27941":
                case "Gost10679_2019":
                case "Gost10679_2019_1":
                case "Gost28656_2019":
                case "Gost34858_2022":
                case "Gost55598_2013":
                case "Gost31369_2008":
                case "Gost31371_7_2020":
                case "Gost31371_7_2020_1":
                case "Mvi263_12":
                case "Gost33012_2014b":
                case "Gost54484_2011":
                case "Iso15403":
                case "Iso8973":
                case "MI_313939_31_665_2023":
                    return Columns.Name | Columns.Group;
                case "Mi131_2014_18560":
                    return Columns.Name | Columns.Group;
                case "Gost27577_2000":
                    return Columns.Name | Columns.Group | Columns.Uncertainty;
                case "Gost52087_2018":
                    return Columns.Name | Columns.Group | Columns.Uncertainty;
                case "Gost34723_2021":
                    return Columns.Name | Columns.Group;
                case "Gost34723_2021_1":
                    return Columns.Name | Columns.Group;
                case "Distillation":
                    return Columns.FractionsCross;
                case "Gost57975_1_2017":
                    return Columns.Name | Columns.Group | Columns.MolarMassMass;
                default:
                    return Columns.Name | Columns.Group;
            }
        }

        /// <summary>
        /// Picks which extra reference tables a calculation id offers. Empty offers none, and any
        /// id not listed gets All.
        /// </summary>
        public static Tables GetReferenceTables(string id)
        {
            switch (id)
            {
                case "Distillation":
                case "Astm2598_16":
                    return Tables.Uncertainty | Tables.Fractions;
                case "Astm3588_98":
                    return Tables.Uncertainty | Tables.Group;
                case "En589_2008":
                    return Tables.Group | Tables.Uncertainty | Tables.Fractions;
                case "En27941":
                case "Gost52087_2018":
                case "Gost57975_1_2017":
                case "Gost54484_2011":
                case "Gost32918_2014":
                case "Gost55598_2013":
                    return Tables.Empty;
                case "Gost10679_2019":
                case "Gost10679_2019_1":
                case "Gost34858_2022":
                    return Tables.Uncertainty | Tables.Fractions;
                case "Gost27577_2000":
                    return Tables.Group | Tables.Uncertainty;
                case "Gost28656_2019":
                    return Tables.Uncertainty | Tables.CustomCorrelation;
                case "Gost31369_2008":
                case "Gost31371_7_2020":
                case "Gost31371_7_2020_1":
                case "Mvi263_12":
                    return Tables.Empty;
                case "Gost34723_2021":
                    return Tables.Uncertainty | Tables.Fractions;
                case "Gost34723_2021_1":
                    return Tables.Uncertainty | Tables.Fractions;
                case "Gost31369_2021":
                    return Tables.Group | Tables.Enthalpy;
                case "MI_313939_31_665_2023":
                    return Tables.Empty;
                case "Mi131_2014_18560":
                    return Tables.BoilingTemperature | Tables.Fractions;
                case "Gost33012_2014b":
                    return Tables.BoilingTemperature | Tables.Fractions;
                case "Iso15403":
                    return Tables.Uncertainty | Tables.Fractions;
                case "Iso8973":
                    return Tables.Uncertainty | Tables.Fractions;
                default:
                    return Tables.All;

            }
        }

        /// <summary>
        /// The same eighteen ids that get boiling temperature columns in GetReferenceColumns get
        /// this fixed table order. Every other id gets a new empty list.
        /// </summary>
        public static List<string> GetReferenceTableOrder(string id)
        {
            switch (id)
            {
                case "Astm7213_15":
                case "Astm7213_23":
                case "Astm7169_18":
                case "Astm7169_23":
                case "Astm7500_15":
                case "Astm7500_24":
                case "Astm2887_22":
                case "Astm2887_24":
                case "Astm5442_17":
                case "Astm5307_07":
                case "Gost57851_1_2017":
                case "StoRaldeza56":
                case "StoRaldeza55A":
                case "StoRaldeza55B":
                case "Gost57851_2_2017":
                case "Gost57851_3_2017":
                case "En15199_2_2020":
                case "En15199_3_2021":
                    return new List<string> { "Fractions", "ReferenceMaterial", "CustomCorrelation",
                        "Uncertainty", "Enthalpy" };
                default:
                    return new List<string> { };
            }
        }

        /// <summary>
        /// Those eighteen ids sort by boiling temperature; every other id sorts by Name.
        /// </summary>
        public static string GetSortedColumn(string id)
        {
            switch (id)
            {
                case "Astm7213_15":
                case "Astm7213_23":
                case "Astm7169_18":
                case "Astm7169_23":
                case "Astm7500_15":
                case "Astm7500_24":
                case "Astm2887_22":
                case "Astm2887_24":
                case "Astm5442_17":
                case "Astm5307_07":
                case "Gost57851_1_2017":
                case "StoRaldeza56":
                case "StoRaldeza55A":
                case "StoRaldeza55B":
                case "Gost57851_2_2017":
                case "Gost57851_3_2017":
                case "En15199_2_2020":
                case "En15199_3_2021":
                    return RefBoilingTemperature;
                default:
                    return "Name";
            }
        }

        public static double UnitConvert(this double value, ReferencePackage reference, string uFrom, string uTo)
        {
            var unitsTab = reference.GetTable(RefExUnits);
            var row = unitsTab.FirstOrDefault(ut => ut.Contains(uFrom) && ut.Contains(uTo));
            if (row == null || row.Count < 4) return value;
            var needIndex = row[0] == uFrom ? 2 : 3;
            var formula = row[needIndex];
            var u = row[0] == uFrom ? "U1" : "U2";

            value = (formula.Replace(u, value.Round("R"))).ToDouble();
            return value;
        }

        /// <summary>
        /// Rescales Conc and Conc2 of each chromatogram in place so each sums to 100 when the Conc
        /// sum exceeds 1, and to 1 otherwise. Conc values 30 and 20 sum to 50 and become 60 and 40;
        /// 0.3 and 0.2 become 0.6 and 0.4. The result lists peaks grouped by chromatogram, in order
        /// of first appearance. A zero sum gives NaN or infinity.
        /// </summary>
        public static List<PeakWrapper> GetAllNormalizedPeaks(this List<PeakWrapper> allPeaks)
        {
            var peaks = new List<PeakWrapper>();
            foreach (var group in allPeaks.GroupBy(g => g.ChromId))
            {
                var currentPeaks = allPeaks.Where(p => p.ChromId == group.Key).ToList();
                var sumConc = currentPeaks.Sum(p => p.Conc.Value);
                var sumConc2 = currentPeaks.Sum(p => p.Conc2.Value);
                // The multiplier chosen from the Conc sum also scales Conc2.
                var multiplier = sumConc > 1 ? 100 : 1;
                foreach (var peak in currentPeaks)
                {
                    peak.Conc.Value = multiplier * peak.Conc.Value / sumConc;
                    peak.Conc2.Value = multiplier * peak.Conc2.Value / sumConc2;
                }
                peaks.AddRange(currentPeaks.ToList());
            }
            return peaks;
        }

        /// <summary>
        /// Derives molar, mass and volume concentrations per chromatogram from Conc and Conc2, read
        /// as the type set by CommonConcType. It uses each peak's molar mass and its compress
        /// factor at CommonMeasurementTemperature. A first pass sums the weights for the
        /// chromatogram. A second pass divides each peak's weighted value by that sum and scales by
        /// 100 for percent, or 1 otherwise. Peaks change in place, and the same list is returned.
        /// </summary>
        public static List<PeakWrapper> GetMolarMassVolumeConc(this List<PeakWrapper> allPeaks, IEnumerable<CalculationSettings> calcs, string id, 
            string calcName, string defTemp = "20")
        {
            var concType = CombineBase.GetValue(calcs, calcName, "CommonConcType", ConcType.Molar);
            var concUnit = CombineBase.GetValue(calcs, calcName, "CommonConcUnit", ConcUnit.Percent);
            var dTemp = CombineBase.GetValue(calcs, calcName, CommonMeasurementTemperature, defTemp);
            var mPercent = concUnit == ConcUnit.Percent ? 100 : 1;
            foreach (var group in allPeaks.GroupBy(g => g.ChromId))
            {
                var currentPeaks = allPeaks.Where(p => p.ChromId == group.Key).ToList();
                double molarPdTemp = 0, molarPdNoTemp = 0, massPdTemp = 0,  volPdNoTemp = 0;
                double molarPd2Temp = 0, molarPd2NoTemp = 0, massPd2Temp = 0, volPd2NoTemp = 0;


                // Weights by input type. Molar input sums x·M for mass and x·z for volume. Mass
                // input sums w/M for molar and w·z/M for volume. Volume input sums v·M/z for mass
                // and v/z for molar.
                foreach (var peakWrapper in currentPeaks)
                {
                    var molarMass = peakWrapper.MolarMass(id);
                    var zDeltaDensity = peakWrapper.CompressFactor(id, dTemp);
                    var z = zDeltaDensity.Value;
                    switch (concType)
                    {
                        case ConcType.Mass:
                            molarPdNoTemp += peakWrapper.Conc.Value / molarMass;
                            molarPd2NoTemp += peakWrapper.Conc2.Value / molarMass;
                            massPdTemp += peakWrapper.Conc.Value * z / molarMass;
                            volPd2NoTemp += peakWrapper.Conc2.Value * z / molarMass;
                            break;
                        case ConcType.Molar:
                            molarPdTemp += peakWrapper.Conc.Value * molarMass;
                            molarPdNoTemp += peakWrapper.Conc.Value * z;
                            molarPd2Temp += peakWrapper.Conc2.Value * molarMass;
                            molarPd2NoTemp += peakWrapper.Conc2.Value * z;
                            break;
                        case ConcType.Volume:
                            massPdTemp += peakWrapper.Conc.Value * molarMass / z;
                            volPdNoTemp += peakWrapper.Conc.Value / z;
                            massPd2Temp += peakWrapper.Conc2.Value * molarMass / z;
                            volPd2NoTemp += peakWrapper.Conc2.Value / z;
                            break;
                    }
                }

                foreach (var peakWrapper in currentPeaks)
                {
                    var molarMass = peakWrapper.MolarMass(id);
                    var zDeltaDensity = peakWrapper.CompressFactor(id, dTemp);
                    switch (concType)
                    {
                        case ConcType.Mass:
                            peakWrapper.ConcMass = peakWrapper.Conc.Value;
                            peakWrapper.ConcMolar = mPercent * (peakWrapper.ConcMass.Value / molarMass) / molarPdNoTemp;
                            peakWrapper.ConcVolume = mPercent * peakWrapper.ConcMass.Value * zDeltaDensity.Value / molarMass / massPdTemp;


                            peakWrapper.ConcMass2 = peakWrapper.Conc2.Value;
                            peakWrapper.ConcMolar2 = mPercent * (peakWrapper.ConcMass2.Value / molarMass) / molarPd2NoTemp;
                            peakWrapper.ConcVolume2 = mPercent * peakWrapper.ConcMass2.Value * zDeltaDensity.Value / molarMass / volPd2NoTemp;
                            break;
                        case ConcType.Molar:
                            peakWrapper.ConcMolar = peakWrapper.Conc.Value;
                            // Molar values 50 and 50 with molar masses 16 and 30 give a sum of 800
                            // + 1500 = 2300. Mass percent is then 100·800/2300 ≈ 34.78 and
                            // 100·1500/2300 ≈ 65.22.
                            peakWrapper.ConcMass = mPercent * peakWrapper.ConcMolar.Value * molarMass / molarPdTemp;
                            peakWrapper.ConcVolume = mPercent * peakWrapper.ConcMolar.Value * zDeltaDensity.Value / molarPdNoTemp;

                            peakWrapper.ConcMolar2 = peakWrapper.Conc2.Value;
                            peakWrapper.ConcMass2 = mPercent * peakWrapper.ConcMolar2.Value * molarMass / molarPd2Temp;
                            peakWrapper.ConcVolume2 = mPercent * peakWrapper.ConcMolar2.Value * zDeltaDensity.Value / molarPd2NoTemp;
                            break;
                        case ConcType.Volume:
                            peakWrapper.ConcVolume = peakWrapper.Conc.Value;
                            // ConcMolar is computed from the ConcVolume just set above, as volume
                            // over compress factor.
                            peakWrapper.ConcMass = mPercent * (peakWrapper.ConcVolume.Value * molarMass / zDeltaDensity.Value) / massPdTemp;
                            peakWrapper.ConcMolar = mPercent * (peakWrapper.ConcVolume.Value / zDeltaDensity.Value) / volPdNoTemp;


                            peakWrapper.ConcVolume2 = peakWrapper.Conc2.Value;
                            peakWrapper.ConcMass2 = mPercent * (peakWrapper.ConcVolume2.Value * molarMass / zDeltaDensity.Value) / massPd2Temp;
                            peakWrapper.ConcMolar2 = mPercent * (peakWrapper.ConcVolume2.Value / zDeltaDensity.Value) / volPd2NoTemp;
                            break;
                    }
                }

            }
            return allPeaks;
        }

        /// <summary>
        /// True when any peak on an integrable channel has a positive Concentration, the value
        /// exported as concStd.
        /// </summary>
        public static bool IsConcStandardExist(this Chromatogram.Model.Chromatogram chromatogram)
        {
            return chromatogram.Channels.Where(c => c.IsIntegrable).Any(channel =>
                channel.Peaks.Any(peak => peak.Concentration.Value > 0));
        }

        /// <summary>
        /// Builds a report settings table from the calculation whose Name, or else Id, equals
        /// clacName. Page-break, section and rounding parameters are left out, along with names in
        /// exclude and rows with an empty value. When no calculation matches, the section comes
        /// back without a table.
        /// </summary>
        public static ReportSubSection GetCalculationSettingsForReport(
            this CombineSettings settings,
            string clacName, params string[] exclude)
        {
            var excludeParams = new List<string>() {
                CommonNewPdfPage,
                CommonReportSections,
                "CommonRounding" };
            if (exclude != null)
            {
                excludeParams.AddRange(exclude);
            }

            var section = new ReportSubSection()
            {
                Name = Properties.Resources.CommonSettings,
                Id = "CalcSettings",
                Style = TableStyle.Indefinite
            };

            var calcSettings = settings.Calculations.FirstOrDefault(c => c.Name == clacName) ??
                               settings.Calculations.FirstOrDefault(c => c.Id == clacName);

            if (calcSettings == null) return section;

            var reportTable = new ReportTable();
            foreach (var p in calcSettings.Parameters.Where(p => !excludeParams.Contains(p.Name)))
            {
                var row = GetParamsAsStringList(p);
                if (row.Count < 2) continue; // must contain name and value
                if (string.IsNullOrEmpty(row[1])) continue; // value must not be empty
                // The reference row gets a suffix showing whether a table other than the embedded
                // one is selected.
                if (row[0] == Properties.Resources.CommonReference)
                {
                    row[1] += row[1] != Properties.Resources.CommonEmbedded
                        ? Properties.Resources.CommonReferenceChanged
                        : Properties.Resources.CommonReferenceOriginal;
                }

                reportTable.Add(new Cells(row.ToArray()));
            }
            section.Table = reportTable;
            return section;
        }

        /// <summary>
        /// Formats a parameter as its localized name and value. Ints become text, doubles get three
        /// decimals via Round, strings stay unchanged, and bools become localized yes or no. Enum
        /// values go through their EnumString, which doubles as the resource key of the enum's
        /// display text. Commas get a following space and double spaces then collapse, so "a,b" and
        /// "a, b" both show as "a, b".
        /// </summary>
        static List<string> GetParamsAsStringList(Parameter param)
        {
            var row = new List<string> { Properties.Resources.ResourceManager.GetString(param.Name) };
            string value = string.Empty;
            switch (param.Value)
            {
                case int intVal:
                    value = intVal.ToString();
                    break;
                case double resultVal:
                    value = resultVal.Round("F3");
                    break;
                case string strVal:
                    value = strVal;
                    break;
                case bool boolVal:
                    value = boolVal ? Properties.Resources.CommonYes : Properties.Resources.CommonNo;
                    break;
                default:
                    if (!string.IsNullOrEmpty(param.EnumString))
                    {
                        value = Properties.Resources.ResourceManager.GetString(param.EnumString);
                    }
                    break;
            }

            row.Add(value.Replace(",", ", ").Replace("  ", " "));

            return row;
        }

        static Cells GetParamsAsCells(Parameter param)
        {
            var row = new Cells(Properties.Resources.ResourceManager.GetString(param.Name));
            string value = string.Empty;
            switch (param.Value)
            {
                case int intVal:
                    value = intVal.ToString();
                    break;
                case double resultVal:
                    value = resultVal.Round("F3");
                    break;
                case string strVal:
                    value = strVal;
                    break;
                case bool boolVal:
                    value = boolVal ? Properties.Resources.CommonYes : Properties.Resources.CommonNo;
                    break;
                default:
                    if (!string.IsNullOrEmpty(param.EnumString))
                    {
                        value = Properties.Resources.ResourceManager.GetString(param.EnumString);
                    }
                    break;
            }
            row.AddCell(value, "R");
            return row;
        }

        /// <summary>
        /// Copies a calculation's messages from data.Extras into the section: first Error-group
        /// entries whose Key contains calcName, then Note-group entries. Cell values keep their own
        /// style, and notes are added as error cells. When any note exists and isConclusion is set,
        /// a final line says the calculation is incorrect.
        /// </summary>
        public static void AddErrors2ReportSection(CombineData data, string calcName,
            ReportSection section, bool isConclusion = true)
        {
            var noteGroup = NoteType.Error.ToString();
            var errors = data.Extras.Where(e => e.Group == noteGroup && e.Key.Contains(calcName)).ToArray();
            var notes = data.Extras.Where(e => e.Group == NoteType.Note.ToString() && e.Key.Contains(calcName)).ToArray();
            section.Messages = section.Messages ?? new Cells();
            foreach (var error in errors)
            {
                if (error.Value is Cell cell)
                {
                    section.Messages.AddCell(cell);
                }
                else
                {
                    section.Messages.AddCell(error.Value, "R");
                }
            }
            foreach (var note in notes)
            {
                section.Messages.AddCellError(note.Value?.ToString());
            }

            if((notes.Length > 0) & isConclusion) { section.Messages.AddCellError(Properties.Resources.CommonCalculationIncorrect); }
            
        }

        /// <summary>
        /// A section is shown when CommonReportSections is empty or equals the show-all value, in
        /// localized or key form. It is also shown when the setting contains name as a substring.
        /// </summary>
        public static bool IsShowReportItem(this CombineSettings settings, string calcName, string name)
        {
            var needed = CombineBase.GetValue(settings.Calculations, calcName, CombineHelper.CommonReportSections, "");
            return string.IsNullOrEmpty(needed) || needed == Properties.Resources.CommonReportShowAll ||
                   needed == "CommonReportShowAll" || needed.Contains(name);
        }

        /// <summary>
        /// Adds the sub-section only when it exists and the calculation's settings enable it under
        /// key.
        /// </summary>
        public static void AddSubSection(this ReportSection reportSection, ReportSubSection reportSubSection,
            CombineSettings settings, string calcName, string key)
        {
            if (settings.IsShowReportItem(calcName, key) && reportSubSection != null)
            {
                reportSection.AddSubSection(reportSubSection);
            }
        }

        /// <summary>
        /// Forces each column except the first, which holds labels, to total 100, or 1 when its sum
        /// is 10 or less, by rewriting the largest value. In a column 60.1, 30.0, 10.0 the sum is
        /// 100.1 and the others total 40.0, so 60.1 becomes 100 − 40.0 = 60.0. Every cell whose
        /// text equals the largest one's is rewritten with round; a G format is swapped for R.
        /// </summary>
        public static List<List<string>> MaxConcCorrectionTo100(this List<List<string>> table, string round)
        {
            if (table.Count < 1)
            {
                return table;
            }
            var colsCount = table[0].Count;

            if (colsCount < 2)
            {
                return table;
            }

            for (int j = 1; j < colsCount; j++)
            {
                string maxValue = "";
                double temp = 0;
                double sum = 0;
                foreach (var row in table)
                {
                    // Cells that do not parse give NaN and count toward neither the sum nor the
                    // maximum.
                    string raw = row[j];
                    double value = raw.ToDoubleSafe();
                    if (!double.IsNaN(value))
                    {
                        sum += value;
                        // Only values above zero can become the maximum, and among equal values
                        // the first is kept.
                        if (value > temp)
                        {
                            temp = value;
                            maxValue = raw;
                        }
                    }

                }
                double temp2 = sum - temp;
                temp = ((sum > 10) ? 100 : 1) - temp2;
                if (round.ToUpper().Contains("G")) round = "R";
                foreach (var row in table)
                {
                    if (row[j] != maxValue) { continue; }
                    row[j] = temp.ToString(round);
                }
            }

            return table;
        }

        /// <summary>
        /// The same correction on a report table. It reads cells whose Value is a double and writes
        /// the new total back as a double, and it skips columns listed in excludeCols. Matching
        /// cells are found by their displayed text.
        /// </summary>
        public static ReportTable MaxConcCorrectionTo100(this ReportTable table, string round, int[] excludeCols = null)
        {
            if (table.Count < 1)
            {
                return table;
            }
            var colsCount = table[0].Count;

            if (colsCount < 2)
            {
                return table;
            }

            for (int j = 1; j < colsCount; j++)
            {
                if (excludeCols != null && excludeCols.Contains(j)) { continue; }
                string maxValue = "";
                double temp = 0;
                double sum = 0;
                foreach (var row in table)
                {
                    var cell = row[j];
                    double value = cell.Value as double? ?? double.NaN;
                    if (!double.IsNaN(value))
                    {
                        sum += value;
                        if (value > temp)
                        {
                            temp = value;
                            maxValue = cell.GetValue();
                        }
                    }

                }
                double temp2 = sum - temp;
                temp = ((sum > 10) ? 100 : 1) - temp2;
                if (round.ToUpper().Contains("G")) round = "R";
                foreach (var row in table)
                {
                    if (row[j].GetValue() != maxValue) { continue; }
                    row[j].Value = temp;
                }
            }

            return table;
        }

        /// <summary>
        /// Joins the localized concentration kind and the unit, for example the mass text followed
        /// by "%". Any type other than Mass or Volume reads as molar, and any unit other than
        /// PartOfOne as percent.
        /// </summary>
        public static string GetConcHeader(ConcType type, ConcUnit unit = ConcUnit.Percent)
        {
            var mStr = Properties.Resources.CommonMolar;
            if (type == ConcType.Mass) { mStr = Properties.Resources.CommonMass; }
            if (type == ConcType.Volume) { mStr = Properties.Resources.CommonVolume; }
            var uStr = "%";
            if (unit == ConcUnit.PartOfOne) { uStr = Properties.Resources.ConcUnit_PartOfOne.ToLower(); }
            return mStr + " " + uStr;
        }

        /// <summary>
        /// Localized acceptable or unacceptable text for a condition the caller has already
        /// evaluated.
        /// </summary>
        public static string GetAcceptability(this bool condition)
        {
            return condition ? Properties.Resources.CommonAcceptable : Properties.Resources.CommonUnacceptable ;
        }

        /// <summary>
        /// Both numbers are rounded with round before comparing, so values that round alike count
        /// as equal. An unknown condition gives unacceptable.
        /// </summary>
        public static string GetAcceptability(double first, ConditionType conditionType, double second, string round = "G2")
        {
            var firstRounded = ReportExt.RoundedDouble(first, round);
            var secondRounded = ReportExt.RoundedDouble(second, round);
            var isAcceptable = false;
            switch (conditionType)
            {
                case ConditionType.FirstLess:
                    isAcceptable = firstRounded < secondRounded;
                    break;
                case ConditionType.FirstLessOrEqual:
                    isAcceptable = firstRounded <= secondRounded;
                    break;
                case ConditionType.FirstMore:
                    isAcceptable = firstRounded > secondRounded;
                    break;
                case ConditionType.FirstMoreOrEqual:
                    isAcceptable = firstRounded >= secondRounded;
                    break;
            }
            var components = isAcceptable ?
                Properties.Resources.CommonAcceptable : Properties.Resources.CommonUnacceptable;
            return components;
        }

        /// <summary>
        /// Usable page width in pixels at 96 dpi: 21 cm in portrait or 29.7 cm in landscape, minus
        /// the left and right margins parsed from ReportPfdMargins, whose default is "1". Without
        /// settings, a fixed 19 cm is used.
        /// </summary>
        public static double GetPdfWidth(this IEnumerable<CalculationSettings> calcs)
        {
            if (calcs == null)
            {
                return ReportExt.ConvertCm2Px(19, DpiDefault);
            }

            var pdfOrientation = CombineBase.GetValue(calcs, "ReportEngine", "ReportPageOrientation", PageOrientation.Portrait);
            double pdfWidthPx = ReportExt.ConvertCm2Px(pdfOrientation == PageOrientation.Portrait ? 21 : 29.7, DpiDefault);
            var pdfMargin = new PageMargins(CombineBase.GetValue(calcs, "ReportEngine", "ReportPfdMargins", "1"), DpiDefault);
            return pdfWidthPx - pdfMargin.Left - pdfMargin.Right;
        }

        /// <summary>
        /// Builds an Extra with a group and passes it to the collection's own AddOrSet; the
        /// overload below does the same without a group.
        /// </summary>
        public static void AddOrSet(this Welnovel.Chromatogram.Model.Extras extras, string key, string group, object value, string name="")
        {
            extras.AddOrSet(new Welnovel.Chromatogram.Model.Extra
            {
                Key = key,
                Group = group,
                Name = name,
                Value = value
            });
        }
        public static void AddOrSet(this Welnovel.Chromatogram.Model.Extras extras, string key, object value, string name = "")
        {
            extras.AddOrSet(new Welnovel.Chromatogram.Model.Extra
            {
                Key = key,
                Name = name,
                Value = value
            });
        }
        /// <summary>
        /// True for ids not found in NotPaidIds; see that field for how matching works.
        /// </summary>
        public static bool IsPaid(this string id)
        {
            return !NotPaidIds.Contains(id);
        }

        /// <summary>
        /// Hashes the named DLL, taken from the folder of the executing assembly, with MD5 as
        /// lowercase hex without dashes. The result is compared with hashSigned after lowering it.
        /// A missing file keeps the dash, so it never matches. The pair carries the result and a
        /// message cell, styled as a note on mismatch.
        /// </summary>
        public static KeyValuePair<bool, Cell> Md5Hash(string dllName, string hashSigned)
        {
            string hashActually = "–";
            string pathToDll = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", dllName);
            if (File.Exists(pathToDll))
            {
                using (FileStream check = File.OpenRead(pathToDll))
                {
                    MD5CryptoServiceProvider sha1Check = new MD5CryptoServiceProvider();
                    byte[] bytes = new byte[check.Length];
                    check.Read(bytes, 0, (int)check.Length);
                    hashActually = BitConverter.ToString(sha1Check.ComputeHash(bytes)).ToLower().Replace("-", string.Empty);
                }
            }

            hashSigned = hashSigned.ToLower();
            bool isCorrect = hashActually == hashSigned;

            var message = isCorrect ? 
                string.Format(Properties.Resources.HashCorrect, hashActually) : 
                string.Format(Properties.Resources.HashIncorrect, hashActually, hashSigned, dllName);
            var style = isCorrect ? CellStyle.Normal : CellStyle.Note;

            return new KeyValuePair<bool, Cell>(isCorrect, new Cell(message, style, "R"));
        }

        /// <summary>
        /// Only this single id counts as distillation.
        /// </summary>
        public static bool IsDistillation(this string id)
        {
            return id == "Astm7169_11";
        }

        public static bool IsDha(this string id)
        {
            return false;
        }

        /// <summary>
        /// Encodes values other than double, string, bool or int as TypeName_Value, so
        /// ConcType.Mass becomes "ConcType_Mass". Null and those plain types give an empty string,
        /// which callers treat as no encoding.
        /// </summary>
        public static string SetEnumString(object value)
        {
            if (value == null) return string.Empty;
            string typeName = value.GetType().Name;
            string enumString = string.Empty;
            if (typeName != "Double" && typeName != "String" && typeName != "Boolean" && typeName != "Int32")
            {
                enumString = string.Format("{0}_{1}", typeName, value);
            }
            return enumString;
        }

        /// <summary>
        /// Inverse of SetEnumString. It splits on '_' and looks for the type name in the
        /// Calculations, Helper and root Combine namespaces, then parses the member name with
        /// Enum.Parse. Fewer than two parts or an unknown type give null, while an unknown member
        /// name throws. Text after a second underscore is ignored.
        /// </summary>
        public static object GetValueFromEnumString(string enumString)
        {
            if (string.IsNullOrEmpty(enumString))
            {
                return null;
            }
            var temp = enumString.Split('_');
            if (temp.Length < 2)
            {
                return null;
            }

            var type = Type.GetType("Welnovel.Analytic31.Combine.Calculations." + temp[0]) ??
                       Type.GetType("Welnovel.Analytic31.Combine.Helper." + temp[0]) ??
                       Type.GetType("Welnovel.Analytic31.Combine." + temp[0]);

            if (type == null)
            {
                return null;
            }
            return Enum.Parse(type, temp[1]);
        }

        /// <summary>
        /// Zero for both bounds means no limit and always passes; otherwise the range is inclusive.
        /// The value 5 passes 0 to 0 and 0 to 5 but fails 0 to 4.
        /// </summary>
        public static bool IsValueInRange(this double value, double min, double max)
        {
            return (Welnovel.Chromatogram.Model.Helpers.NumericExtension.IsZero(min) && Welnovel.Chromatogram.Model.Helpers.NumericExtension.IsZero(max)) ? true : value >= min && value <= max;
        }

        public static bool IsUncertAbs(this string key)
        {
            return string.IsNullOrEmpty(key) || key == "Gost31371_7_2020" || key == "Gost54484_2011";
        }

        /// <summary>
        /// Adds a line with the local timestamp, a tab and the error to Error.txt in path,
        /// rewriting the whole file each time. The folder must already exist.
        /// </summary>
        public static void ExportError(string path, string error)
        {
            error = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + error;
            string pathFile = Path.Combine(path, "Error.txt");
            if (File.Exists(pathFile))
            {
                var reportArray = File.ReadAllLines(pathFile).ToList();
                reportArray.Add(error);
                File.WriteAllLines(pathFile, reportArray, Encoding.UTF8);
            }
            else
            {
                File.WriteAllText(pathFile, error, Encoding.UTF8);
            }
        }

        /// <summary>
        /// History is saved only when the ReportEngine setting ReportSaveHistory is Yes; the
        /// default is No.
        /// </summary>
        public static bool IsNeedSaveHistory(this IEnumerable<CalculationSettings> calcs)
        {
            return CombineBase.GetValue(calcs, "ReportEngine", "ReportSaveHistory", ReportSaveHistory.No) == ReportSaveHistory.Yes;
        }
        
        /// <summary>
        /// A capital Cyrillic С, Н or О followed by anything other than a lowercase Cyrillic letter
        /// triggers the change. Every such capital in the name is then replaced by the Latin C, H
        /// or O it looks like, so a Cyrillic-typed СН4 becomes Latin CH4. Names where these letters
        /// only begin Cyrillic words are left alone.
        /// </summary>
        public static string ConvertCyrName(this string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            if (Regex.IsMatch(name, @"[СНО](?=[^а-я])"))
            {
                name = name.Replace("С", "C").Replace("Н", "H").Replace("О", "O");
            }
            return name;
        }

        /// <summary>
        /// Removes characters invalid in file names and cuts the result to 250 characters, so
        /// "a/b:c" becomes "abc".
        /// </summary>
        static string CleanFileName(this string filename)
        {
            var fn = filename;
            fn = string.Concat(fn.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
            if (fn.Length > 250) { fn = fn.Substring(0, 250); }
            return fn;
        }

        /// <summary>
        /// Copies with overwrite, creating the target folder first under SecureUser.TryImpersonate.
        /// Failures are only logged, so callers carry on with the next file.
        /// </summary>
        public static void FileCopySafe(string source, string target)
        {
            try
            {
                var targetFolder = Path.GetDirectoryName(target) ?? "";
                if (!Directory.Exists(targetFolder))
                {
                    using (SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(targetFolder);
                    }
                }
                File.Copy(source, target, true);
            }
            catch (Exception e)
            {
                StaticLog.LogError($"CombineHelper | FileCopySafe | {e.Message}");
            }
        }

        public static bool IsExtraExist(this Welnovel.Chromatogram.Model.Extras extras, string key)
        {
            return extras.FirstOrDefault(e => e.Key == key) != null;
        }

        /// <summary>
        /// Stores the record lines[1] in a monthly CSV named by the chromatogram's analyse date,
        /// under Reports\SpecialCalcsTrend\&lt;sampling location&gt;\&lt;calcName&gt;. lines[0] is
        /// written only when the month's file is new, and dots in the record become commas. An
        /// existing line containing the record's first field is replaced; otherwise the record is
        /// appended. The record is also appended to the previous month's file if that exists:
        /// always for a new file, otherwise only on day 01. Errors go to Error.txt in that folder.
        /// </summary>
        public static void SaveHistory(this CombineData data, string[] lines, string calcName)
        {
            // Throws before touching any file when no record line follows the header.
            if (lines.Length < 2)
            {
                throw new Exception($"Save history error: lines length < 2");
            }
            lines[1] = lines[1].Replace(".", ",");
            var filename = data.SamplingLocation2FileName();
            var dir = Path.Combine(Chromatogram.Model.Helpers.Analytic3DataPath.Reports, @"SpecialCalcsTrend", filename, calcName);
            try
            {
                if (!Directory.Exists(dir))
                {
                    using (SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                var date = data.Package.Chromatogram.AnalyseDate;
                // The day is read from characters 8 and 9 of the record, which expects the record
                // to start with a year-month-day date.
                var day = lines[1].Substring(8, 2);
                var path = GetHistoryFilePath(dir, date, false);

                if (File.Exists(path))
                {
                    var existedLines = File.ReadAllLines(path).ToList(); // Загружаем, полностью содержимое предыдущей части журнала 

                    // История значений SpecialCalcs
                    var dateInValues = lines[1].Split(';')[0];
                    // Lines are matched by substring on the record's first field, so a rerun for
                    // the same key overwrites its line instead of adding another.
                    var nameInHistory = existedLines.FirstOrDefault(l => l.Contains(dateInValues));
                    if (nameInHistory != null)
                    {
                        var index = existedLines.IndexOf(nameInHistory);
                        existedLines[index] = lines[1];
                    }
                    else
                    {
                        existedLines.Add(lines[1]); // Добавляем данные в конец
                    }
                    File.WriteAllLines(path, existedLines); // Записываем в файл

                    if (day != "01")
                        return;
                    path = GetHistoryFilePath(dir, date, true);

                    if (!File.Exists(path))
                        return; // Файла, с прошедшим месяцем нет - выходим
                    existedLines = File.ReadAllLines(path).ToList(); // Загружаем, полностью содержимое части журнала с предыдущим месяцем
                    existedLines.Add(lines[1]); // Добавляем данные в конец
                    File.WriteAllLines(path, existedLines); // Записываем в файл
                }
                else
                {
                    File.WriteAllLines(path, lines); // Если журнала с текущим месяцем нет - создаём его

                    path = GetHistoryFilePath(dir, date, true);

                    if (!File.Exists(path))
                        return; // Файла, с прошедшим месяцем нет - выходим
                    var existedLines = File.ReadAllLines(path).ToList(); // Загружаем, полностью содержимое части журнала с предыдущим месяцем
                    existedLines.Add(lines[1]); // Добавляем данные в конец
                    File.WriteAllLines(path, existedLines); // Записываем в файл
                }

            }
            catch (Exception e)
            {
                ExportError(dir, e.Message);
            }

        }
        /// <summary>
        /// Builds year-MM.csv for the date, or for the month before when needChangeMonth is set.
        /// Month 1 rolls back to month 12 of the previous year.
        /// </summary>
        private static string GetHistoryFilePath(string dir, DateTime date, bool needChangeMonth)
        {
            int year = date.Year;
            int month = date.Month;
            if (needChangeMonth)
            {
                if (month == 1)
                {
                    year--;
                    month = 12;
                }
                else
                {
                    month--; // предыдущая часть журнала
                }
            }

            var filename = $"{year}-{month:D2}.csv";
            return Path.Combine(dir, filename);
        }
    }


}
