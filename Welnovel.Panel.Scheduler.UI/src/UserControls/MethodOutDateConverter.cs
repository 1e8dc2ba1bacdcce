/*
 * Always returns Collapsed, whatever values are bound.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class MethodOutDateConverter : MultiConverterBase<MethodOutDateConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Visibility.Collapsed;
        }
    }
}
