/*
 * Shows an element only when its bound value is non-null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class OperationVisibilityConverter : ConverterBase<OperationVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset value leaves the target as it is instead of collapsing it; any other value,
            // null included, decides the visibility.
            if (value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
