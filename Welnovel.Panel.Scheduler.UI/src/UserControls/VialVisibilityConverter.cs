/*
 * Hides the vial element for plugins that implement ICustomVialPlugin. Every other value, null
 * included, stays visible.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class VialVisibilityConverter : ConverterBase<VialVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ICustomVialPlugin ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
