/*
 * Turns a scheduler task status into a WPF Visibility for bindings, choosing one of two states
 * from whether the status is Processing and whether a converter parameter was supplied.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Normal parameterless use shows the element only while analysing; any parameter inverts that.
    /// </summary>
    class StatusToVisibilityConverter : ConverterBase<StatusToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-status values and every status other than Processing fall through to the
            // last return.
            if (value is SchedulerTaskStatus && ((SchedulerTaskStatus)value) == SchedulerTaskStatus.Processing)
                return parameter != null ? Visibility.Collapsed : Visibility.Visible;
            // Example: a finished status with no parameter gives Collapsed, and with any parameter
            // gives Visible.
            return parameter != null ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
