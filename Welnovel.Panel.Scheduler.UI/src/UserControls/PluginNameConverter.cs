/*
 * Returns the first bound value if it is a string, otherwise null. Any further values are ignored.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class PluginNameConverter : MultiConverterBase<PluginNameConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values[0] as string;
        }
    }
}
