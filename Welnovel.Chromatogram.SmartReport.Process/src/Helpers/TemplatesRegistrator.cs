/*
 * Adds the built-in report templates to a plugin's template list. Each template pairs a resource
 * name with resource template data. A template is added only when no existing template has that
 * name, so user-provided templates and repeated calls are not duplicated.
 */
using System.Linq;
using Welnovel.Chromatogram.Model;
using Res = Welnovel.Chromatogram.SmartReport.Process.Properties.Resources;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public static class TemplatesRegistrator
    {
        public static void RegisterTemplates(PluginData data)
        {
            TryAddTemplate(data, Res.Process_Spectrum, Res.SlaveSpectrum);
            TryAddTemplate(data, Res.Process_ExtraParams, Res.SlaveTableExtra);
            TryAddTemplate(data, Res.Process_Chromatotgram, Res.SlaveGraph);
            TryAddTemplate(data, Res.Process_MsQual, Res.SlaveTableMsQual);
            TryAddTemplate(data, Res.Process_Calibration, Res.SlaveCalibration);
            TryAddTemplate(data, Res.Process_Groups, Res.SlaveTableGroup);
            TryAddTemplate(data, Res.Process_GroupsDetail, Res.SlaveTableGroupDetail);
            TryAddTemplate(data, Res.Process_Peaks, Res.SlaveTablePeak);
            TryAddTemplate(data, Res.Process_InstrumentInfo, Res.SlaveInstrumentMethod);
            TryAddTemplate(data, Res.Process_SampleInfo, Res.SlaveSampleInfo);
            TryAddTemplate(data, Res.Process_ComponentSpectrum, Res.SlaveComponentSpectrum);
        }

        /// <summary>
        /// Each new template is inserted at index 0. In the list above, the one registered last
        /// (ComponentSpectrum) ends up first among the newly added ones. No call passes
        /// defaultSettings, so it stays null.
        /// </summary>
        private static void TryAddTemplate(PluginData data, string name, byte[] template, string defaultSettings = null)
        {
            if (data.ReportTemplates.All(rt => rt.Name != name))
            {
                data.ReportTemplates.Insert(0, new Welnovel.Chromatogram.Model.ReportTemplate(name, template) { DefaultSettings = defaultSettings });
            }
        }
    }
}
