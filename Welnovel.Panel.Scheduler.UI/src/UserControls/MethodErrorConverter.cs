/*
 * Decides whether a method-error marker is visible. Visible means the method file was not found.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class MethodErrorConverter : MultiConverterBase<MethodErrorConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var info = values[0] as AnalysisSampleInfo;
            var methodName = values[1] as string;
            // With four or more values, the bound name in values[1] is checked as a path and then
            // under info.Project/.methods. With fewer values, the name comes from
            // info.GetMethodName().
            if (values.Length > 3)
            {
                return info == null || string.IsNullOrEmpty(methodName) || File.Exists(methodName) || File.Exists(Path.Combine(info.Project, ".methods", methodName)) ? Visibility.Collapsed : Visibility.Visible;
            }
            var projectMethod = info?.GetMethodName();
            // Null info or an empty name collapses the marker, so only a named method that cannot
            // be found shows it.
            return (info == null || string.IsNullOrEmpty(projectMethod) || File.Exists(projectMethod) || File.Exists(Path.Combine(info.Project, ".methods", projectMethod))) ? Visibility.Collapsed : Visibility.Visible;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
