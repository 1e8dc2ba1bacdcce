/*
 * Fills a text template with passport field values from a sample. The project's settings are
 * loaded to get its passport fields. The sample info is then copied into a new chromatogram so
 * each field path can be read from it. Each "%OriginalName%" tag is replaced with that field's
 * value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class SampleInfoTemplateConverter : MultiConverterBase<SampleInfoTemplateConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var template = values[0] as string;
            if (string.IsNullOrEmpty(template))
                return null;
            var info = values[1] as AnalysisSampleInfo;
            if (info == null)
                return null;

            var projectStorage = new UniversalStorage();
            // The project config is read from disk on every conversion.
            projectStorage.Load(TasksControl.GetConfigFileName(info.Project));
            var chromatogram = new Chromatogram.Model.Chromatogram();
            info.CopyToChromatogram(chromatogram, "");
            foreach (var passportField in new ProjectSettings(projectStorage).PassportFields.Fields)
            {
                var value = Welnovel.Analytic31.CommonClasses.Common.GetValue(chromatogram, passportField.FullPath);
                // Values are turned into text with their type's TypeDescriptor converter. A null
                // value replaces the tag with an empty string.
                value = value == null ? null : TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value);
                // string.Replace is ordinal and case-sensitive. For example, "Vial %Name%" with
                // Name="S1" gives "Vial S1", and tags that match no field are left as written.
                template = template.Replace(GetTag(passportField.OriginalName), (value != null ? value : "").ToString());
            }
            return template;
        }

        private static string GetTag(string source)
        {
            return string.Format("%{0}%", source);
        }
    }
}
