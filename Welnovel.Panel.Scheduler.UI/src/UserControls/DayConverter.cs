/*
 * Converts between a combined SchedulerDayOfWeek value and the checked state of one day's control,
 * which is passed in as the converter parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Scheduler.Model;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class DayConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that isn't a SchedulerDayOfWeek falls back to Monday, and so does the
            // control's DataContext below.
            var era = value is SchedulerDayOfWeek ?((SchedulerDayOfWeek)value):SchedulerDayOfWeek.Monday;
            var dayControl = parameter as FrameworkElement;
            if (dayControl == null)
            {
                return false;
            }
            var day = dayControl.DataContext is SchedulerDayOfWeek ? ((SchedulerDayOfWeek)dayControl.DataContext) : SchedulerDayOfWeek.Monday;
            // True only when every bit of the control's day is present in the combined value.
            return (era & day) == day;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = value is bool && ((bool)value);
            var dayControl = parameter as FrameworkElement;
            if (dayControl == null)
            {
                return false;
            }
            var day = dayControl.Tag is SchedulerDayOfWeek ? ((SchedulerDayOfWeek)dayControl.Tag) : SchedulerDayOfWeek.Monday;
            var daysOfWeek = dayControl.DataContext is SchedulerDayOfWeek ? ((SchedulerDayOfWeek)dayControl.DataContext) : SchedulerDayOfWeek.Monday;
            // Checking ORs the Tag day into the DataContext value; unchecking XORs it, which
            // removes the day when it is already present.
            return b ? day | daysOfWeek : day ^ daysOfWeek;
        }
    }
}
