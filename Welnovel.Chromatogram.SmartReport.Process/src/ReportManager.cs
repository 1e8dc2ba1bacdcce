/*
 * Holds the report-related process plugins chosen by a fixed list of ids, plus a snapshot of all
 * edit plugins. Both are taken from PluginFactory once, when the class is first used, and can then
 * be looked up by id.
 */
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.SmartReport.Process.Controls;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    using IProcessPlugin = Model.IProcessPlugin;
    using IEditPlugin = Model.IEditPlugin;

    public static class ReportManager
    {
        private static readonly string[] _processesId = 
        {
            "Rennodex.Chromatogram.Report2.Id",
            Process.Id,
            "Rennodex.Chromatogram.Export2Excel.Id"
        };

        private static readonly IProcessPlugin[] _processes;
        private static readonly IEditPlugin[] _edits;

        static ReportManager()
        {
            // Ids are resolved in list order and any id with no loaded plugin is dropped, so
            // Processes keeps that order but may hold fewer than three entries.
            _processes = _processesId.Select(id => PluginFactory.Processes.FirstOrDefault(p => p.Id == id)).Where(p => p != null).ToArray();
            _edits = PluginFactory.Edits.ToArray();            
        }

        public static IProcessPlugin[] Processes
        {
            get { return _processes; }
        }

        public static IEditPlugin[] Edits
        {
            get { return _edits; }
        }

        /// <summary>
        /// Returns null when no plugin matches; the id comparison is exact and case-sensitive.
        /// </summary>
        public static IProcessPlugin GetProcess(string id)
        {
            return Processes.FirstOrDefault(p => p.Id == id);
        }

        public static IEditPlugin GetEdit(string id)
        {
            return Edits.FirstOrDefault(p => p.Id == id);
        }
    }
}
