/*
 * Holds one serialized cache entry per calculation Id. It groups the calculation's assembly and
 * type name with its optional settings editor and report templates, so proxies can be built
 * without loading those assemblies.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public class ExtensionCache
    {

        public string Id { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }

        public string Icon { get; set; }

        public string SettingsTypeName { get; set; }
        public SettingsEditorType SettingsEditorType { get; set; }
        public string ExtensionTypeName { get; set; }

        public bool CalcInView { get; set; }

        public string FileNameExtension { get; set; }
        public string FileNameSettingsEdit { get; set; }

        public List<CacheRepTemplate> ReportTemplates { get; set; }
    }
}
