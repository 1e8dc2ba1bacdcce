using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Peripheral.Common.UI;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class TabVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Missing visibility type defaults to OnlyInAdminMode; a missing manual-mode value counts as
            // Collapsed.
            var visibilityType = (values[0] as VisibilityType? ?? VisibilityType.OnlyInAdminMode);
            var isConnected = true.Equals(values[1]);
            var isManualMode = (values[2] as Visibility? ?? Visibility.Collapsed);
            // The tab shows only in manual mode; Always ignores the connection state,
            // OnlyInAdminMode needs a connection.
            return ((visibilityType == VisibilityType.OnlyInAdminMode && isConnected && isManualMode == Visibility.Visible) || (visibilityType == VisibilityType.Always && isManualMode == Visibility.Visible)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
