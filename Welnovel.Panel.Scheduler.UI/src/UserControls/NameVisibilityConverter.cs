/*
 * Shows the element only for a null or empty name; a non-string value also counts as empty through
 * the as cast, so it shows too.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    internal class NameVisibilityConverter : ConverterBase<NameVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string)
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }
}
