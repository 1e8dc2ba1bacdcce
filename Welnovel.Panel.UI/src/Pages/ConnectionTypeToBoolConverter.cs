/*
 * Converts a ConnectionType to a bool for the kind named by the converter parameter, "COM" or
 * "TCP", and back. Any other parameter, including null, converts to false.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class ConnectionTypeToBoolConverter : ConverterBase<ConnectionTypeToBoolConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var connectionType = (ConnectionType) value;
            switch ((string) parameter)
            {
                case "COM":
                    // True only when the bound type matches the parameter; for example Tcp with
                    // "COM" gives false.
                    return connectionType == ConnectionType.Com;
                case "TCP":
                    return connectionType == ConnectionType.Tcp;
                default:
                    return false;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((string) parameter)
            {
                case "COM":
                    // A false value returns UnsetValue, so it writes nothing back; only true sets
                    // the type named by the parameter.
                    return (bool) value ? ConnectionType.Com : DependencyProperty.UnsetValue;
                case "TCP":
                    return (bool) value ? ConnectionType.Tcp : DependencyProperty.UnsetValue;
                default:
                    return DependencyProperty.UnsetValue;
            }
        }
    }
}
