/*
 * Plugin entry point for the smart report export, giving the host its name, icon, group and order.
 * Init adds sample passport fields to the global settings. Run registers the report templates into
 * the data and then passes the data, settings, log and parallel options to the report processor.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.Controls;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using System.Threading.Tasks;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    using Properties;

    public class Process : IProcessPlugin, IPluginInfo, IPluginMetadata, IPluginInit
    {
        public const string Id = "Rennodex.Chromatogram.SmartReport.Process";
        /// <summary>
        /// One above int.MinValue, which is the lowest value short of the minimum itself.
        /// </summary>
        public const int Order = -2147483647;

        public string Name
        {
            get { return Resources.ProcessName; }
        }

        public string Icon
        {
            get { return Resources.Plugin_Icon; }
        }

        string IPluginMetadata.Id { get { return Id; } }
        int IPluginInfo.Order { get { return Order; } }
        public PluginUse Use { get { return PluginUse.Active; } }

        public string Group
        {
            // Unlike Name, the group is literal text and does not come from Resources.
            get { return "Export"; }
        }
        public string Description
        {
            get { return Name; }
        }

        public void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel)
        {
            // Registration runs on every call and finishes before ReportProcessor.Run receives the
            // same data object.
            TemplatesRegistrator.RegisterTemplates(data);
            ReportProcessor.Run(data, settings, log, parallel);
        }

        public void Init(PluginData data, Extras extras)
        {
            SetPassportFields();
        }

        /// <summary>
        /// Left empty, so the passport fields added in Init stay in the global settings.
        /// </summary>
        public void Clear(PluginData data)
        {
        }

        /// <summary>
        /// Adds two fixed string fields at orders 100 and 110 to the global plugin fields. It then
        /// adds a menu item grouping four double fields, each defaulting to 0.0, at orders 300 to
        /// 330. Because everything goes into Storage.GlobalSettings, it is shared by every reader
        /// of those settings.
        /// </summary>
        private static void SetPassportFields()
        {
            Storage.GlobalSettings.PluginFields.AddFixedField("SamplerId")
                   .SetName(Resources.SampleInfoSampler)
                   .SetValueType(PassportValueType.String)
                   .SetOrder(100);
            Storage.GlobalSettings.PluginFields.AddFixedField("SamplingConditions")
                   .SetName(Resources.SampleInfoConditions)
                   .SetValueType(PassportValueType.String)
                   .SetOrder(110);

            PassportMenuItem menu = Storage.GlobalSettings.PluginFields.CreateMenuItem(new[] { new MenuItemCaption("SampleInfoCombineDist", Resources.SampleInfoCombineDist) });

            PassportField k1 = new PassportField("K1")
                .SetName(Resources.SampleInfoCombineDistK1)
                .SetValueType(PassportValueType.Double)
                .SetDefaultValue(0.0)
                .SetOrder(300);
            PassportField istdMassPercents = new PassportField("InternalStandardMassPercents")
                 .SetName(Resources.SampleInfoCombineDistIstdMass)
                 .SetValueType(PassportValueType.Double)
                 .SetDefaultValue(0.0)
                 .SetOrder(310);
            PassportField massTotalWeight = new PassportField("315TotalWeight")
                 .SetName(Resources.SampleInfoCombineDistTotalWeight)
                 .SetValueType(PassportValueType.Double)
                 .SetDefaultValue(0.0)
                 .SetOrder(320);
            PassportField massWeight = new PassportField("315Weight")
                 .SetName(Resources.SampleInfoCombineDistWeight)
                 .SetValueType(PassportValueType.Double)
                 .SetDefaultValue(0.0)
                 .SetOrder(330);

            menu.AddPassportField(k1, null);
            menu.AddPassportField(istdMassPercents, null);
            // The last two fields each get a one-item list, TotalWeight and Weight, while the
            // first two pass null.
            menu.AddPassportField(massTotalWeight, new List<string> { "TotalWeight" });
            menu.AddPassportField(massWeight, new List<string> { "Weight" });
        }
    }
}
