/*
 * Two converters map a bound peripheral name to a Visibility by looking its plugin up in
 * PeripheralPluginManager.Instance.
 */
using System;
using System.Windows;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class ConnectionVisibilityConverter : ConverterBase<ConnectionVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var peripheralName = value as string;
            // Visible for a non-empty name whose lookup result is not an IPassivePeripheralPlugin,
            // so a null result also shows.
            return (!string.IsNullOrEmpty(peripheralName) && !(PeripheralPluginManager.Instance[peripheralName] is IPassivePeripheralPlugin))
                ? Visibility.Visible 
                : Visibility.Collapsed;
        }
    }

    internal class DirrectConnectedVisibilityConverter : ConverterBase<DirrectConnectedVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var peripheralName = value as string;
            // An empty or null name skips the lookup, and only an IDirectConnectedPlugin makes the
            // element visible.
            var plugin = string.IsNullOrEmpty(peripheralName) ? null : PeripheralPluginManager.Instance[peripheralName];
            return (plugin is IDirectConnectedPlugin) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
