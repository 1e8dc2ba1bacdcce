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
            // A non-status value gives null, leaving the brush unset.
            if (!(value is SchedulerEventStatus))
                return null;
            switch ((SchedulerEventStatus)value)
            {
                case SchedulerEventStatus.Ready:
                    return Brushes.Transparent;
                case SchedulerEventStatus.Running:
                    return Brushes.Lime;
                case SchedulerEventStatus.Completed:
                    return Brushes.PowderBlue;
                case SchedulerEventStatus.OperationComplete:
                    return Brushes.Red;
                default:
                    // A status value outside these four throws, so a new status needs a colour
                    // here.
                    throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
