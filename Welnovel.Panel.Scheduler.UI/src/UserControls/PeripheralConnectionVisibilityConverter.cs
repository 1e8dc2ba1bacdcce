/*
 * Shows a connection element only for the plugin kind named by the parameter: "Direct" for
 * direct-connected plugins, "Instrument" for all others.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class PeripheralConnectionVisibilityConverter : ConverterBase<PeripheralConnectionVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A passive plugin never shows the element, and neither does a null value.
            if (value is IPassivePeripheralPlugin)
                return Visibility.Collapsed;
            if (value == null) return Visibility.Collapsed;  // связанные с приборов вида Direct еще не подключились, опрашивать их еще раано
            var isDirect = value is IDirectConnectedPlugin;
            if (isDirect && Equals(parameter, "Direct"))
                return Visibility.Visible;
            // Any parameter other than the two names collapses the element.
            return !isDirect && Equals(parameter, "Instrument") ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
