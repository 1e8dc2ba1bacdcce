/*
 * Finds extension objects (calculations, report templates and settings editors) either from a
 * cache or by scanning assemblies in a folder, and keeps them in static lists that are looked up
 * by id. Init must run first, because Calculations, ReportTemplates and SettingsEditControls stay
 * null until it assigns them and the lookups would then throw. When the objects come from the
 * cache, each calculation's settings and icon are filled in later, when it raises OnInitialized.
 * Otherwise they are filled in at once, and calculations that throw are dropped. The report
 * helpers copy settings and results into PluginData and run a report plugin made by a delegate
 * that can be set only once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Storage = Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public static class Extensions
    {
        /// <summary>
        /// Prefix of the storage key under which GetCalcMiddleReportExtras registers its Extras.
        /// </summary>
        public const string CalcMiddleId = "Welnovel.Analytic31.Calculation.CalculationMiddle";
        /// <summary>
        /// Ids of calculations marked as shown in view. Init only ever adds to this list, and
        /// IsCalcInView reads it.
        /// </summary>
        private static readonly List<string> CalcInView = new List<string>();
        /// <summary>
        /// Icons keyed by calculation id. Both Init paths overwrite an existing key, so the last
        /// icon written for an id is the one kept.
        /// </summary>
        private static readonly Dictionary<string, Icon> DicIcons = new Dictionary<string, Icon>();
        /// <summary>
        /// Pairs a created plugin instance with the path of the assembly file it came from.
        /// </summary>
        public class LoadedInfo
        {
            public object Instance { get; set; }
            public string FileName { get; set; }
        }

        /// <summary>
        /// The setter lambda rebinds the captured local. Later reads through the storage therefore
        /// see a replacement, but the object returned here stays the one created at registration.
        /// </summary>
        public static Extras GetCalcMiddleReportExtras()
        {
            var extras = new Extras();
            Storage.UniversalStorage.RegisterExtras(CalcMiddleId + "_reportExtras", () => extras, a => {extras = a;}, null);
            return extras;
        }

        /// <summary>
        /// True when the last Init took its load infos from ExtensionsCache, and false when it
        /// scanned the folder.
        /// </summary>
        public static bool IsCache { get; private set; }

        /// <summary>
        /// onlyCalculations narrows the folder scan to ICalculation types. It has no effect when
        /// the cache supplies the load infos.
        /// </summary>
        public static void Init(string appFolder, bool onlyCalculations = false)
        {
            // Set optimistically and reset to false only when the cache is off or returns null.
            IsCache = true;
            var useCache = Storage.GlobalSettings.UseCache;
            if (useCache)
            {
                StaticLog.LogInfo("Использование кэша для загрузки расширений.");
            }
            // A null result, whether the cache is disabled or has nothing, falls through to a full
            // folder scan.
            var loadInfos = useCache ? ExtensionsCache.Load(appFolder) : null;
            if (loadInfos == null)
            {
                IsCache = false;
                loadInfos = LoadPlugins(appFolder, "*.dll", onlyCalculations ? new[] { typeof(ICalculation) } : new[] { typeof(ICalculation), typeof(IReportTemplate), typeof(IExtensionSettingsEditor) });
                if (useCache)
                {
                    // Saves metadata about the freshly scanned plugins so that a later start can
                    // use the cache.
                    ExtensionsCache.SaveMetadata(loadInfos);
                }
            }
            // The three lists are replaced on each call, so nothing found by an earlier Init
            // survives.
            Calculations = new List<ICalculation>();
            ReportTemplates = new List<IReportTemplate>();
            SettingsEditControls = new List<IExtensionSettingsEditor>();
            // One instance can implement several interfaces and so land in more than one list.
            foreach (var loadInfo in loadInfos)
            {
                var plugin = loadInfo.Instance;
                var calc = plugin as ICalculation;
                if (calc != null)
                {
                    // A calculation whose Name is rejected is logged by Id and never added, so the
                    // later loops never see it.
                    if (Language.IsWrongName(calc.Name))
                    {
                        StaticLog.LogInfo("Расширение исключено {0}", calc.Id);
                    }
                    else
                    {
                        Calculations.Add(calc);
                    }
                }
                var template = plugin as IReportTemplate;
                if (template != null)
                {
                    // If registration throws, the template is logged and left out of
                    // ReportTemplates, and the loop goes on with the next plugin.
                    try
                    {
                        AllReportTemplates.RegisterTemplate(template);
                        ReportTemplates.Add(template);
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex, false);
                    }
                    
                }
                var controlEditor = plugin as IExtensionSettingsEditor;
                if (controlEditor != null)
                {
                    SettingsEditControls.Add(controlEditor);
                }
            }
            if (IsCache)
            {
                // The foreach casts each element to CacheCalculation. In cache mode every
                // calculation must be that type, or an InvalidCastException stops Init.
                foreach (CacheCalculation calculation in Calculations)
                {
                    if (calculation.CalcInView)
                    {
                        CalcInView.Add(calculation.Id);
                    }
                    // Settings and icons are not read yet. The handler does that once the
                    // calculation reports that it is initialized.
                    calculation.OnInitialized += calculation_OnInitialized;
                }
            }
            else
            {
                // Failures are collected apart and removed afterwards, because removing from
                // Calculations while enumerating it would throw.
                var wrongCalcs = new List<ICalculation>();
                foreach (var calc in Calculations)
                {
                    try
                    {
                        // A throw here or in the steps below drops the calculation. An id already
                        // added to CalcInView before the throw stays there.
                        var def = calc.GetSettings();
                        var calcId = calc.Id;
                        if (calc is ICalulationInView)
                        {
                            CalcInView.Add(calcId);
                        }

                        if (calc is IExtendedExtension)
                        {
                            DicIcons[calcId] = ((IExtendedExtension)calc).IconForDesctop;
                        }
                        InitSettings(calcId, def);
                    }
                    catch (Exception ex)
                    {
                        StaticLog.Log(ex, false);
                        wrongCalcs.Add(calc);
                    }
                }
                foreach (var wrongCalc in wrongCalcs)
                {
                    Calculations.Remove(wrongCalc);
                }
                StaticLog.LogInfo("Calculations={0}", Calculations.Count);
            }
        }

        /// <summary>
        /// Unsubscribes before initializing, so each cached calculation runs InitSettings only once
        /// even if it raises the event again.
        /// </summary>
        private static void calculation_OnInitialized(object obj)
        {
            var cc = (CacheCalculation)obj;
            cc.OnInitialized -= calculation_OnInitialized;
            InitSettings(cc);
        }

        /// <summary>
        /// Cache-path counterpart of the eager loop in Init. Here settings are filled before the
        /// icon is stored.
        /// </summary>
        private static void InitSettings(ICalculation calculation)
        {
            BaseSettings def = calculation.GetSettings();
            var calcId = calculation.Id;
            InitSettings(calcId, def);
            if (calculation is IExtendedExtension)
            {
                DicIcons[calcId] = ((IExtendedExtension)calculation).IconForDesctop;
            }
        }

        /// <summary>
        /// Linear search over the ids collected by Init.
        /// </summary>
        public static bool IsCalcInView(string extensionId)
        {
            return CalcInView.Contains(extensionId);
        }

        /// <summary>
        /// Returns null when no icon was stored for the id, including ids of calculations whose
        /// icon has not been loaded yet.
        /// </summary>
        public static Icon GetIconForDestop(string extensionId)
        {
            Icon icon;
            DicIcons.TryGetValue(extensionId, out icon);
            return icon;
        }

        /// <summary>
        /// Null-safe extension overload that defers to the id-based check.
        /// </summary>
        public static bool IsCalcInView(this ICalculation calculation)
        {
            if (calculation == null)
            {
                return false;
            }
            return IsCalcInView(calculation.Id);
        }

        /// <summary>
        /// Returns null for a null or empty id without searching. If ids repeat, the first
        /// calculation in load order wins.
        /// </summary>
        public static ICalculation GetExtension(string extensionId)
        {
            if (string.IsNullOrEmpty(extensionId))
            {
                return null;
            }
            return Calculations.FirstOrDefault((a) => a.Id == extensionId);
        }

        public static BaseSettings GetSettings(string extensionId)
        {
            var ext = GetExtension(extensionId);
            if (ext == null)
            {
                return null;
            }
            return ext.GetSettings();
        }

        /// <summary>
        /// The id is not checked for null, so a null id matches an editor whose IdCalculation is
        /// also null.
        /// </summary>
        public static IExtensionSettingsEditor GetSettingsEditControl(string extensionId)
        {
            return SettingsEditControls.FirstOrDefault(a => (a.IdCalculation == extensionId));
        }

        /// <summary>
        /// Resolves the calculation, then its settings, then the template id stored in its report
        /// settings, which may stay null, then the template from AllReportTemplates, and returns
        /// null as soon as any step yields nothing.
        /// </summary>
        public static IReportControl GetReportControl(string extensionId)
        {
            var ext = GetExtension(extensionId);
            if (ext == null)
            {
                return null;
            }
            var calcSet = (BaseSettings)ext.GetSettings();
            if (calcSet == null)
            {
                return null;
            }

            var setV2 = calcSet as IExtendedSettings;
            string reportTemplateId = null;
            if (setV2 != null)
            {
                var reportSet = setV2.GetReportSettings();
                if (reportSet != null)
                {
                    reportTemplateId = reportSet.ReportTemplateId;
                }
            }
            
            var report = AllReportTemplates.GetTemplate(ext.Id, reportTemplateId);
            if (report == null)
            {
                return null;
            }
            return report.GetReportControl(ext);
        }

        /// <summary>
        /// Fills a missing ReportTemplateId with the first template registered for the calculation,
        /// and never overwrites an id that is already set. For example, an empty id with templates
        /// A and B registered becomes A. Settings that are not IExtendedSettings, or that have no
        /// report settings, are left as they are.
        /// </summary>
        private static void InitSettings(string calculationId, BaseSettings settings)
        {
            var extSettings = settings as IExtendedSettings;
            if (extSettings == null)
            {
                return;
            }
            var reportSetting = extSettings.GetReportSettings();
            if (reportSetting == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(reportSetting.ReportTemplateId))
            {
                var report = AllReportTemplates.GetTemplates(calculationId).FirstOrDefault();
                if (report == null)
                {
                    return;
                }
                reportSetting.ReportTemplateId = report.Id;
            }

        }

        /// <summary>
        /// Only editors that also implement IExtensionPlannerSettingsEditor are considered, and the
        /// first match for the id is used.
        /// </summary>
        public static object GetPlannerSettingsEditControl(string calculationId)
        {
            var ext = SettingsEditControls.FirstOrDefault(a => a.IdCalculation==calculationId && a is IExtensionPlannerSettingsEditor)as IExtensionPlannerSettingsEditor;
            if (ext != null)
            {
                return ext.GetPlannerSettingsEditControl();
            }
            return null;
        }

        /// <summary>
        /// Null until Init assigns the lists.
        /// </summary>
        public static List<ICalculation> Calculations { get; private set; }
        public static List<IReportTemplate> ReportTemplates { get; private set; }
        public static List<IExtensionSettingsEditor> SettingsEditControls { get; private set; }

        /// <summary>
        /// Scans the folder and all of its subfolders. Each public, non-interface type that is
        /// assignable to a requested type is created through its parameterless constructor. A
        /// missing folder yields an empty list. A failure for one type is logged and skipped, and a
        /// failure for a whole file is logged wrapped with the file name.
        /// </summary>
        public static List<LoadedInfo> LoadPlugins(string folder, string pattern, Type[] loadTypes)
        {
            var plugins = new List<LoadedInfo>();

            StaticLog.LogInfo("Загрузка расширений из файлов папки='{0}'", folder);
            if (!Directory.Exists(folder))
            {
                StaticLog.LogInfo("Папка '{0}' - не найдена", folder);
                return plugins;
            }
            var files = Directory.EnumerateFiles(folder, pattern, SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    // Only public types are considered. Types of the file that cannot be loaded
                    // are skipped, the ones that did load are kept.
                    var assembly = Assembly.LoadFrom(file);
                    IEnumerable<Type> loaded;
                    try
                    {
                        loaded = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // Keeps the types that did load, since the exception leaves null entries
                        // for the ones that failed.
                        loaded = e.Types.Where(t => t != null);
                    }
                    var types = loaded.Where(a => a.IsPublic);
                    foreach (var type in types)
                    {
                        foreach (var loadType in loadTypes)
                        {
                            try
                            {
                                // A type matching several entries in loadTypes is instantiated once
                                // per match, so it produces separate instances. Abstract classes are
                                // not filtered out here, and their CreateInstance failure is caught
                                // below. A type whose fields cannot be loaded fails the check and
                                // is skipped alone.
                                if (loadType.IsAssignableFrom(type) && !type.IsInterface)
                                {
                                    var ext = Activator.CreateInstance(type);
                                    plugins.Add(new LoadedInfo { Instance = ext, FileName = file });
                                }
                            }
                            catch (Exception ex)
                            {
                                StaticLog.Log(ex, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    StaticLog.Log(new Analytic31Exception(file, ex), true);
                }
            }
            StaticLog.LogInfo("Загрузка расширений завершена ({0})", plugins.Count);
            return plugins;
        }

        /// <summary>
        /// For example, "Calc1" becomes "Calc1_reportSettings".
        /// </summary>
        public static string GetReportSettingsId(string extensionId)
        {
            return extensionId + "_reportSettings";
        }

        private const string ReportEnableExtra = "Analytic31ReportEnable";
        public static void SetExecuteReport(this Extras extras, bool value)
        {
            extras.SetExtra(ReportEnableExtra, value);
        }
        /// <summary>
        /// Returns false when the flag has never been set.
        /// </summary>
        public static bool GetExecuteReport(this Extras extras)
        {
            return extras.GetExtraValue(ReportEnableExtra, false);
        }
        /// <summary>
        /// Leaves an existing flag as it is, so this only supplies a default.
        /// </summary>
        public static void SetExecuteReportIfNoExists(this Extras extras, bool value)
        {
            extras.SetExtraIfNoExists(ReportEnableExtra, value);
        }

        /// <summary>
        /// An IExcel result is split, with its data under "Extension" and its workbook under
        /// "Extension_Excel". Any other result is stored unchanged under both keys. The package is
        /// null when the result neither is nor carries one.
        /// </summary>
        public static void SetupExtensionResult(PluginData pd, BaseSettings settings, object reportResult)
        {
            pd.ObjectTables["Extension_Settings"] = settings;
            var excel = reportResult as IExcel;
            if (excel == null)
            {
                pd.ObjectTables["Extension"] = reportResult;
                pd.ObjectTables["Extension_Excel"] = reportResult;
            }
            else
            {
                pd.ObjectTables["Extension"] = excel.Data;
                pd.ObjectTables["Extension_Excel"] = excel.Excel;
            }
            pd.Package = ToPackage(reportResult);
        }

        /// <summary>
        /// A wrapper implementing IPackage takes priority. Otherwise the result itself is cast,
        /// giving null if it is not a ChromatogramPackage.
        /// </summary>
        public static ChromatogramPackage ToPackage(object reportResult)
        {
            var package = reportResult as IPackage;
            if (package != null)
            {
                return package.Package;
            }
            else
            {
                return reportResult as ChromatogramPackage;
            }
            
        }

        /// <summary>
        /// Clears the existing templates first. The first template is appended, and each later one
        /// is inserted at index 0, so the final order is the reverse of the source. For example, A,
        /// B, C ends up as C, B, A.
        /// </summary>
        public static void SetupReportTemplates(PluginData pd, BaseSettings settings)
        {
            pd.ReportTemplates.Clear();
            pd.ReportTemplatesPath = Utils.GetReportTemplatesPath(settings.IdCalculation);
            pd.Program = Program.CalculationReporter;
            var setting = settings as ISmartReportExtensionSettings;
            if (setting != null)
            {
                foreach (ReportTemplate template in setting.ReportTemplates)
                {
                    if (!pd.ReportTemplates.Any())
                    {
                        pd.ReportTemplates.Add(template);
                    }
                    else
                    {
                        pd.ReportTemplates.Insert(0, template);
                    }
                }
            }
        }
        /// <summary>
        /// Factory used by ExecuteReport. It is expected to be assigned once at startup.
        /// </summary>
        private static Func<IProcessPlugin> _createReportPluginDelegate;
        public static Func<IProcessPlugin> CreateReportPluginDelegate
        {
            get { return _createReportPluginDelegate; }
            set
            {
                // Once a non-null delegate is stored, any further assignment throws. Assigning
                // null while the factory is unset leaves it still assignable.
                if (_createReportPluginDelegate != null)
                {
                    throw new Exception("Нельзя задвать делегат повторно CreateReportPluginDelegate"); 
                }
                _createReportPluginDelegate = value;
            }
        }

        /// <summary>
        /// CreateReportPluginDelegate must have been set, or invoking it throws. A fresh Messages
        /// is used when none is passed, and the plugin runs with default ParallelOptions.
        /// </summary>
        public static void ExecuteReport(PluginData pd, Extras reportSettings, Messages mess=null)
        {
            var rep = CreateReportPluginDelegate();
            var messages = mess ?? new Messages();
            rep.Run(pd, reportSettings, messages, new ParallelOptions());
        }
    }
}
