/*
 * Converter that leaves both target and source untouched in either direction. Binding.DoNothing
 * tells the binding engine to skip the transfer instead of writing any value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class DiapConverter : ConverterBase<DiapConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
