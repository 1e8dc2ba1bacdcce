/*
 * Builds this plugin's editor control for a chromatogram package. Each entry point first registers
 * the package's report templates, then wraps a new SmartReportSettings (built from the extras, the
 * chromatogram's user info, a TemplatesManager and, for the later two, GUI settings) in a
 * ReportSettingsManager. GetUserControl and GetUserControl2 return a fresh Ui each call, differing
 * only in whether processes with "Report2" in their id are listed. GetUserControl3 instead reuses
 * one cached Ui and carries its previously chosen template id over to the new settings.
 */
using System;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;

namespace Welnovel.Chromatogram.SmartReport.Process.UI
{
    public class ProcessUi : IEditPlugin, IPluginMetadata
    {
        Ui _instance;
        public string Id => "Rennodex.Chromatogram.SmartReport.Process";

        public object GetUserControl(PluginData data, Extras extras)
        {
            TemplatesRegistrator.RegisterTemplates(data);
            var manager = new ReportSettingsManager(new SmartReportSettings(extras,
                data.Package.Chromatogram.UserInfo,
                new TemplatesManager(data.ReportTemplates, data.ReportTemplatesPath), null));
            return new Ui { PluginData = data, Extras = extras, ReportSettingsManager = manager, IsShowReport2 = false };
        }
        public object GetUserControl2(PluginData data, Extras extras, Extras guiSettings)
        {
            TemplatesRegistrator.RegisterTemplates(data);
            var manager = new ReportSettingsManager(new SmartReportSettings(extras,
                data.Package.Chromatogram.UserInfo,
                new TemplatesManager(data.ReportTemplates, data.ReportTemplatesPath), guiSettings));
            return new Ui  { PluginData = data, Extras = extras, ReportSettingsManager = manager , IsShowReport2 = true};
        }
        public Ui Intance
        {
            // Created lazily on first use and then shared by every GetUserControl3 call;
            // IsShowReport2 is never assigned on it, so its process list gets no filter.
            get { return _instance ?? (_instance = new Ui()); }
        }

        public object GetUserControl3(PluginData data, Extras extras, Extras guiSettings)
        {
            TemplatesRegistrator.RegisterTemplates(data);
            var manager = new ReportSettingsManager(new SmartReportSettings(extras,
                data.Package.Chromatogram.UserInfo,
                new TemplatesManager(data.ReportTemplates, data.ReportTemplatesPath), guiSettings));

            // Read before the manager is replaced, because assigning a new manager to Ui disposes
            // the old one.
            var templateId = Intance.ReportSettingsManager?.Settings.TemplateId;
            Intance.ReportSettingsManager = manager;

            // A null or empty previous id leaves the template id of the new settings untouched.
            if (!String.IsNullOrEmpty(templateId))
            {
                Intance.ReportSettingsManager.Settings.TemplateId = templateId;
            }

            Intance.PluginData = data;
            Intance.Extras = extras;
            return Intance;
        }
    }
}
