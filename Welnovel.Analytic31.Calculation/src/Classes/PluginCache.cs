/*
 * Settable record for one plugin in the cache file. Save fills one entry per plugin Id, merging a
 * process plugin and an edit plugin that share that Id. LoadCache builds wrappers from the
 * entries, and ProcessType and EditType pick the wrapper class.
 */
namespace Welnovel.Analytic31.Calculation.Classes
{
    using System.Xml.Serialization;
    using Welnovel.Chromatogram.Model;

    public class PluginCache
    {
        public string Id { get; set; }

        public int Order { get; set; }

        public PluginUse Use { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public string Group { get; set; }

        public string Description { get; set; }

        public bool NeedChromatogramChart { get; set; }

        public string ProcessTypeName { get; set; }

        public string EditTypeName { get; set; }

        public string FileNameProcess { get; set; }

        public string FileNameEdit { get; set; }

        public ProcessType ProcessType { get; set; }

        public string PassportFields { get; set; }

        public EditType EditType { get; set; }
    }
}
