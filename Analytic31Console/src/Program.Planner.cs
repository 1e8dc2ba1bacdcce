using System;
using System.Linq;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;

namespace Analytic31Console
{
    /// <summary>
    /// The scheduler's side of the console: the extensions that can run in the planner, their
    /// description file and the run of one of them from a parameter file.
    /// </summary>
    partial class Program
    {
        /// <summary>
        /// The planner extensions loaded from the Extension folder (or the extensions cache), each
        /// with the types its ExtensionAttr attributes give (Common when it has none).
        /// </summary>
        static PlannerExtension[] GetPlannerExtensions()
        {
            Extensions.Init(Paths.Extension, true);
            return Extensions.Calculations.Where(a => a.IsPlannerCalc).Select(a => new PlannerExtension {
                Name = a.Name,
                Id = a.Id,
                Group = a.Group,
                // An extension loaded from the cache carries its attributes on the instance it loads.
                Type = (a is CacheCalculation ? ((CacheCalculation)a).Instance : a).GetType().GetCustomAttributes(typeof(ExtensionAttr), true).Cast<ExtensionAttr>().Select(t => t.Type).DefaultIfEmpty(ExtensionType.Common).Aggregate((x, y) => x | y)
            }).ToArray();
        }

        static void ShowPlanerExtensionInfo()
        {
            foreach (var extension in GetPlannerExtensions()) {
                Console.WriteLine(PlannerDelimiter);
                Console.WriteLine(@"Id: {0}", extension.Id);
                Console.WriteLine(@"Название: {0}", extension.Name);
                Console.WriteLine(@"Группа: {0}", extension.Group);
                Console.WriteLine(@"Тип: {0}", extension.Type);
            }
            Console.WriteLine(PlannerDelimiter);
        }

        static void BuildPlannerExtensionInfo()
        {
            var extensions = GetPlannerExtensions();
            Planner.Save(extensions);
            Console.WriteLine(@"Записано расширений: {0}", extensions.Length);
        }

        /// <summary>
        /// Runs the extension that the parameter file names, with the plan settings saved by the
        /// planner editor and the chromatograms as its first group; the exit code is the plan
        /// result. The report runs when the plan's report settings ask for it.
        /// </summary>
        static ConsoleResult ExecuteCalculation(string param)
        {
            ConsoleParam consoleParam;
            var result = Parse(param, out consoleParam);
            if (result != ConsoleResult.Ok) {
                return result;
            }

            var extensionInfo = GetPlannerExtensions().FirstOrDefault(a => a.Id == consoleParam.ExtensionId);
            if (extensionInfo == null) {
                PlannerMessage.WriteLine(@"Расширение '{0}' не найдено", consoleParam.ExtensionId);
                return ConsoleResult.ExtensionNotFound;
            }

            var extension = Extensions.GetExtension(extensionInfo.Id);
            var settings = extension.CreateSettings();
            var reportSettings = new Extras();
            var storage = new UniversalStorage();
            settings.RegisterIn(storage);
            storage.RegisterExtras(Extensions.GetReportSettingsId(settings.IdCalculation), () => reportSettings, a => reportSettings = a);
            if (!String.IsNullOrEmpty(consoleParam.SettingsFileName)) {
                storage.LoadFromFile(consoleParam.SettingsFileName);
            }
            settings.GroupsInfo[0].Chromatograms = consoleParam.Chromatograms.ToList();
            // The project of the plan's chromatograms (<project>\.chromatograms\<file>), as the selector sets it.
            settings.GroupsInfo[0].Project = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(consoleParam.Chromatograms.FirstOrDefault()));

            var planerResult = extension.PlannerCalc(settings, new CalculationObject(null));
            if (planerResult == null) {
                return ConsoleResult.ChromatogramsError;
            }

            if (reportSettings.GetExecuteReport()) {
                var pluginData = new PluginData();
                Extensions.SetupExtensionResult(pluginData, settings, planerResult.ReportResult);
                Extensions.SetupReportTemplates(pluginData, settings);
                Extensions.ExecuteReport(pluginData, reportSettings);
            }
            return ToConsoleResult(planerResult.PlanResult);
        }
    }
}
