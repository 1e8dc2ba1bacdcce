/*
 * Chooses red or black text for a sample's method name, depending on whether its method can be
 * found.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class MethodErrorColorConverter : MultiConverterBase<MethodErrorColorConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var info = values[0] as AnalysisSampleInfo;
            var methodName = values[1] as string;
            // With four or more values, values[3] is the project. Red appears only when info is
            // present and both the method name and the project are empty.
            if (values.Length > 3)
            {
                var project = values[3] as string;
                return info != null && string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(project) ? Brushes.Red : Brushes.Black;
            }
            var projectMethod = info?.GetMethodName();
            // Otherwise black is used when info is null or the name is empty. It is also used when
            // the method name from info exists as a path, or exists under the project's ".methods"
            // folder. In any other case the text is red.
            return info == null || string.IsNullOrEmpty(methodName) || File.Exists(projectMethod) || (projectMethod != null && File.Exists(Path.Combine(info.Project, ".methods", projectMethod))) ? Brushes.Black : Brushes.Red;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
