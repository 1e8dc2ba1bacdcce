/*
 * Static lookup and queue-building helpers over the built-in process and edit plugins passed to
 * Init, plus the custom processes of CustomProgramming.Instance. The Get* methods filter plugins
 * by Use and Order, and FindProcess searches built-in plugins before custom ones. The extension
 * methods insert missing processes into a list at positions allowed by each plugin's Order. Init
 * must run before the other members, and the members that touch custom processes also need
 * CustomProgramming.InitInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public static class ProcessesUtils
    {
        public const string FormulaProcess = "Welnovel.Chromatogram.FormulaCalculator.Process";
        public const string Analytic31MSDSpectr = "Analytic31MSDSpectr";
        /// <summary>
        /// Called on every read of PluginData, so each read gets the getter's current value.
        /// </summary>
        private static Func<PluginData> _pluginDataGetter;
        private static IEnumerable<IProcessPlugin> _processPlugins;
        private static IEnumerable<IEditPlugin> _editPlugins;
        public static void Init(IEnumerable<IProcessPlugin> processPlugins, IEnumerable<IEditPlugin> editPlugins, Func<PluginData> pluginDataGetter, IEnumerable<String> errorProcess)
        {
            _processPlugins = processPlugins;
            _editPlugins = editPlugins;
            _pluginDataGetter = pluginDataGetter;
            ErrorProcess = errorProcess;
        }
        public static void InitProcess(Process process)
        {
            (FindProcess(process.Id) as IPluginInit)?.Init(PluginData, process.Extras);
        }
        public static IEnumerable<string> ErrorProcess { get; private set; }
        public static PluginData PluginData
        {
            get
            {
                return _pluginDataGetter();
            }
        }
        public static IEnumerable<IProcessPlugin> GetQueueProcess()
        {
            // Queue processes have a process-capable Use, an Order of zero or less, and are not
            // report processes. Union drops items repeated across the built-in and custom results.
            return _processPlugins.Where(IsQueueProcess).Union(CustomProgramming.Instance.Processes.Where(IsQueueProcess));
        }
        private static bool IsQueueProcess(IProcessPlugin a)
        {
            return (a.Use == PluginUse.Process || a.Use == PluginUse.TempAndProcess || a.Use == PluginUse.All) && a.Order <= 0 && !a.IsReportProcess();
        }
        public static bool IsFormulaCalcProcess(string id)
        {
            return String.Equals(id, FormulaProcess, StringComparison.InvariantCultureIgnoreCase);
        }
        public static bool IsFormulaCalcProcess(IPluginInfo info)
        {
            return IsFormulaCalcProcess(info.Id);
        }
        public static IEnumerable<IProcessPlugin> GetSingleProcess()
        {
            // Unlike the queue set, Order is ignored here and Use may also be Single.
            return _processPlugins.Where(IsSingleProcess).Union(CustomProgramming.Instance.Processes.Where(IsSingleProcess));
        }
        private static bool IsSingleProcess(IProcessPlugin a)
        {
            return (a.Use == PluginUse.Process || a.Use == PluginUse.Single || a.Use == PluginUse.All) && !a.IsReportProcess();
        }
        public static IEnumerable<IProcessPlugin> GetExportProcess()
        {
            // Only built-in plugins with Use All are included here, not custom processes.
            return _processPlugins.Where(a => a.Use == PluginUse.All && !a.IsReportProcess());
        }
        public static IEnumerable<IProcessPlugin> GetDefaultQueue()
        {
            // A positive Order marks a default process, and they are returned sorted ascending, so
            // orders 3, 1, 2 come back as 1, 2, 3.
            return _processPlugins.Where(a => a.Order > 0).OrderBy(a => a.Order);
        }
        public static void TryInitSettings(IProcessPlugin plugin, PluginData data, Extras settings)
        {
            (plugin as IPluginInitSettings)?.InitSettings(data, settings);
        }
        public static IProcessPlugin FindProcess(string processId)
        {
            // A built-in plugin wins over a custom process with the same Id, and null is returned
            // when neither matches.
            return _processPlugins.FirstOrDefault(a => a.Id == processId) ?? CustomProgramming.Instance.Processes.FirstOrDefault(a => a.Id == processId);
        }
        public static IEditPlugin FindEditProcess(string processId)
        {
            return _editPlugins.FirstOrDefault(a => a.Id == processId);
        }
        public static object GetUserControl(IEditPlugin plugin, PluginData data, Extras extras)
        {
            if (plugin == null)
            {
                return null;
            }
            // A plugin implementing IEditPluginSingle is asked for its single control instead of
            // the general one.
            return plugin is IEditPluginSingle ?
                    (plugin as IEditPluginSingle).GetSingleUserControl(data, extras) : plugin.GetUserControl(data, extras);
        }
        public static object GetUserControl(string processId, PluginData data, Extras extras)
        {
            return GetUserControl(FindEditProcess(processId), data, extras);
        }
        public static int Order(string processId)
        {
            var find = FindProcess(processId);
            if (find != null)
            {
                return find.Order;
            }
            // An unknown Id counts as Order 0, which GetAvailiblePositions treats as allowed
            // anywhere.
            return 0;
        }
        public static void EnsureDefaultProcess(this Processes process)
        {
            foreach (var defProcess in GetDefaultQueue())
            {
                if (!process.Any(a => a.Id == defProcess.Id))
                {
                    // Preferred position 0 places each missing default at the earliest slot its
                    // Order allows.
                    AddProcess(defProcess.Id, process, 0);
                }
            }
        }
        public static void EnsureFormulaCalcProcess(this IList<Process> processes)
        {
            if (!processes.Any(a => IsFormulaCalcProcess(a.Id)))
            {
                // The preferred position is the count of non-report processes, which lands just
                // before the reports when they sit at the end. For example, four processes
                // including one report give position 3.
                var countP = processes.Count(a => !IsReportProcess(a.Id));
                AddProcess(FormulaProcess, processes, countP);
            }
        }
        public const int ReportProcessOrder = int.MaxValue - 100;
        public const string FastReportProcessId = "Rennodex.Chromatogram.FReport.Process";
        public const string SmartReportProcessId = "Rennodex.Chromatogram.SmartReport.Process";
        public static void EnsureReportProcess(this IList<Process> processes, Extras extras)
        {
            // An existing smart report is reused, otherwise a new one is appended at the end.
            // Non-null extras replace its Extras, and null keeps the current ones.
            var reportProcess = processes.FirstOrDefault(a => IsSmartReportProcess(a.Id));
            if (reportProcess == null)
            {
                reportProcess = new Process(SmartReportProcessId);
                processes.Add(reportProcess);
            }
            if (extras != null)
            {
                reportProcess.Extras = extras;
            }
        }
        public static Process AddProcess(string processId, IList<Process> processes, int preferPosition)
        {
            // The positions allowed by Order are computed first, and the one closest to
            // preferPosition is chosen.
            var position = SelectPosition(GetAvailiblePositions(processId, processes), preferPosition);
            var process = new Process(processId);
            processes.Insert(position, process);
            return process;
        }
        public static void ClearProcess(Process process)
        {
            try
            {
                if (process == null) return;
                // Only built-in plugins are searched. A null process, an unmatched Id or a plugin
                // without IPluginInit is skipped, and any error from Clear is logged.
                var plugin = _processPlugins.FirstOrDefault(a => a.Id == process.Id) as IPluginInit;
                if (plugin == null) return;
                plugin.Clear(PluginData);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }
        /// <summary>
        /// When the absolute Order is 0, every index is allowed. Otherwise it collects indices
        /// whose entries have an absolute Order at least as large, stopping after the first
        /// strictly larger one, and the list end is always added. For example, order 2 against list
        /// orders 0, 2, 5, 1 gives positions 1, 2, 4.
        /// </summary>
        private static List<int> GetAvailiblePositions(string processId, IList<Process> processes)
        {
            var list = processes;
            if (list == null) return new List<int>();
            var order = Math.Abs(Order(processId));
            var positions = new List<int>();
            for (var i = 0; i < list.Count; i++)
            {
                var o = Math.Abs(Order(list[i].Id));
                if (order == 0 || order <= o)
                {
                    positions.Add(i);
                    if (order > 0 && order < o)
                    {
                        break;
                    }
                }
            }    
            positions.Add(list.Count);
            return positions;
        }
        private static int SelectPosition(IEnumerable<int> positions, int curPos)
        {
            // Picks the position nearest curPos, and on a tie the earlier one wins because only a
            // strictly smaller distance replaces it. For example, positions 1, 2, 4 with curPos 3
            // give 2, and an empty input gives 0.
            int result = 0, min = int.MaxValue;
            foreach (var i in positions)
            {
                var d = Math.Abs(curPos - i);
                if (d < min)
                {
                    min = d;
                    result = i;
                }
            }
            return result;
        }
        public static bool IsReportProcess(this IProcessPlugin processPlugin)
        {
            return IsReportProcess(processPlugin.Id);
        }
        public static bool IsReportProcess(String id)
        {
            // Both the fast and smart report Ids count as reports, while IsSmartReportProcess
            // matches only the smart one.
            return (id == FastReportProcessId) || (id == SmartReportProcessId);
        }
        public static bool IsSmartReportProcess(String id)
        {
            return (id == SmartReportProcessId);
        }
    }
}
