/*
 * Maps a SchedulerEventStatus to the brush that marks it, from transparent for Waiting to red for
 * Disabled.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class StatusBrushConverter : ConverterBase<StatusBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a status, null included, gives null and so no brush.
            if (!(value is SchedulerEventStatus))
                return null;
            switch ((SchedulerEventStatus)value)
            {
                case SchedulerEventStatus.Waiting:
                    return Brushes.Transparent;
                case SchedulerEventStatus.Processing:
                    return Brushes.Lime;
                case SchedulerEventStatus.Finished:
                    return Brushes.PowderBlue;
                case SchedulerEventStatus.Disabled:
                    return Brushes.Red;
                // A status outside the four handled values, e.g. an undefined number cast to the
                // enum, makes the converter throw.
                default:
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
