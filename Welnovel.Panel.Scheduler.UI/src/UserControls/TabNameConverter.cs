/*
 * Builds a device tab's title from nine bound values. An int in values[3] selects the long form,
 * otherwise the device number is -1 and the short form "{0}-name" is used, where name is a
 * non-empty values[4], else values[1], else values[2].
 */
using Welnovel.Panel.Scheduler.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class TabNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Получение номера перифирийного устройства
            int deviceNumber = (values[3] as int?) ?? -1;
            // Получение идентификатора плагина
            string pluginId = values[8] as string;
            // Получение имени перифирийного устройства
            string deviceName = values[4] as string;
            deviceName = string.IsNullOrEmpty(deviceName) ? null : deviceName;
            if (deviceNumber >= 0)
            {
                // Format puts the suffix ({3}) before the name ({2}). The suffix is "3" for the
                // plugin id compared here, otherwise the first set value of values[7], values[5],
                // values[6], else "4"; e.g. "Tab", 2, name "Pump", values[7] "X" give
                // "Tab-2-X-Pump".
                return String.Format("{0}-{1}-{3}-{2}",
                                     values[0],
                                     values[3],
                                     deviceName ?? values[1] ?? values[2],
                                     deviceNumber < 0
                                         ? (object)""
                                         : (pluginId != "Welnovel.Periphery.AS2M") 
                                            ? (values[7] != DependencyProperty.UnsetValue ? values[7] : (values[5] == DependencyProperty.UnsetValue ? (values[6] == DependencyProperty.UnsetValue ? "4" : values[6]) : values[5]))
                                            : "3");
            }
            return String.Format("{0}-{1}", values[0], deviceName ?? values[1] ?? values[2]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
