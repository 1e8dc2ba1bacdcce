/*
 * Shows scroll buttons only when the content is wider than the space available for it.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class ScrollButtonsVisibilityConverter : MultiConverterBase<ScrollButtonsVisibilityConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (values.Length < 2) return Visibility.Collapsed;
            var actualWidth = System.Convert.ToDouble(values[0]);
            var extentWidth = System.Convert.ToDouble(values[1]);
            // For example, an actual width of 300 and an extent of 450 give Visible, while equal
            // widths give Collapsed.
            return (actualWidth < extentWidth) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
