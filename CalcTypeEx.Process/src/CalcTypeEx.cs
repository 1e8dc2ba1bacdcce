/*
 * Sets the chromatogram's calculation type from plugin settings: Run wraps the plugin id, data and
 * extras in a settings object, then assigns a new CalcType to the package's chromatogram.
 */
using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Analytic3.SourceProcess;

namespace CalcTypeEx
{
    [PluginExport("Welnovel.Chromatogram.CalcTypeEx.Id")]
    public class CalcTypeEx : BaseProcess
    {
        public const string id = "Rennodex.Chromatogram.CalcTypeEx.Id";
        public CalcTypeEx()
            : base(Properties.Resources.ProcessName)
        {
            Order = -20;
            Use = PluginUse.ToolBar;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
            Id = id;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var set = new CalcTypeExSettings(Id, data, settings);

            // A setting of "None", which is also the settings default, gives a null Id; any other
            // string passes through unchanged.
            data.Package.Chromatogram.CalcType = new CalcType { Id = set.CalcType == "None" ? null : set.CalcType };
        }


        public override void Init(PluginData data, Extras settings)
        {
        }
    }
}
