/*
 * Maps a SchedulerEventType to the visibility of time-based elements, collapsing them for any
 * other type and for a non-enum value, null included.
 */
using System;
using System.Windows;
using System.Globalization;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class TimeVisibilityConverter : ConverterBase<TimeVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With the "Days" parameter only Time events show the element; without it, OnceTime
            // events show it too.
            if (parameter as string == "Days")
            {
                return value is SchedulerEventType && (SchedulerEventType) value == SchedulerEventType.Time
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
            // E.g. OnceTime is Visible here but Collapsed with the "Days" parameter, and Calendar
            // is Collapsed either way.
            return value is SchedulerEventType &&
                   ((SchedulerEventType) value == SchedulerEventType.Time ||
                    (SchedulerEventType) value == SchedulerEventType.OnceTime)
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }
}
