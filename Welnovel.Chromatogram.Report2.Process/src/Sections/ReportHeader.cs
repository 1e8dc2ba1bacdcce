/*
 * Produces the report's title block. Default declares two parameters: a title text and a layout
 * JSON string edited in an advanced editor. GetReportSection reads both and, when the JSON
 * deserializes to a HeaderLayout, lets that layout render the header for the chromatogram's user.
 * Otherwise it wraps the title in a plain h1 header div.
 */
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;
using System;
using Welnovel.Chromatogram.Report2.Process;
using System.Collections.ObjectModel;
using System.Web.Script.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Report2.Properties;

// ReSharper disable once CheckNamespace
namespace Welnovel.Chromatogram.Report2.Sections
{
    using ReportHelper = Welnovel.Chromatogram.Report2.Process.ReportHelper;

    public class ReportHeader
    {
        public const string Id = "ReportHeader";
        public const string ReportHeaderLayout = "ReportHeaderLayout";

        public static int Version { get; set; }

        public static SettingsSection Default()
        {
            // Sets the static Version first, so the returned section and the property agree.
            Version = 2;

            SettingsSection settings = new SettingsSection
            {
                Version = Version,
                Id = Id,
                Name = Id,
                IsActive = true,

                Parameters = new ObservableCollection<Parameter>{
                    new Parameter { Name = Id, IsMovable = false, Value = Resources.ReportHeaderTitleDefault },
                    new Parameter {
                                    Name = ReportHeaderLayout,
                                    IsMovable = false,
                                    IsLock = true,
                                    Value = "",
                                    Action = ActionId.AdvancedEditor
                                }
                }
            };

            // Copies Name into Id for each parameter, so both parameters keep the constant they
            // were declared with as their Id.
            foreach (Parameter parameter in settings.Parameters)
            {
                parameter.Id = parameter.Name;
            }

            return settings;
        }

        public static ReportSection GetReportSection(PluginData data, SettingsSection settingsSection)
        {
            // ReSharper disable once LocalizableElement
            const string headerTemplate = "<div class=\"header\"><h1>{0}</h1></div>";

            // The title is stored under a parameter whose name equals the section Id, as declared
            // in Default.
            string headerTitle = ReportHelper.GetValue(settingsSection, Id, "");
            string headerLayoutJson = ReportHelper.GetValue(settingsSection, ReportHeaderLayout, "");

            JavaScriptSerializer ser = new JavaScriptSerializer();
            HeaderLayout layout = ser.Deserialize<HeaderLayout>(headerLayoutJson);
            // A null layout falls back to the fixed h1 markup. The title is inserted as-is, so any
            // HTML it contains reaches the page unchanged.
            string html = layout == null ? string.Format(headerTemplate, headerTitle) : layout.GetHtmlByHeaderLayout(data.Package.Chromatogram.User);

            return new ReportSection
            {
                Html = html
            };
        }
    }
}
