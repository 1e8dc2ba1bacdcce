/*
 * Passes the first bound value through unchanged and ignores the rest.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class VolumeConverter : MultiConverterBase<VolumeConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values[0];
        }
    }
}
