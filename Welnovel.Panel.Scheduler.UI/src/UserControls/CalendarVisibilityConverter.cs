using System;
using System.Windows;
using System.Globalization;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class CalendarVisibilityConverter : ConverterBase<CalendarVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Calendar events show the calendar part; a non-enum value, null included,
            // hides it.
            return value is SchedulerEventType && (SchedulerEventType) value == SchedulerEventType.Calendar
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }
}
