/*
 * A binding converter that shows an element only when the bound value's text matches the converter
 * parameter, ignoring case.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.MsdSetup
{
    class UniversalVisibilityConverter : ConverterBase<UniversalVisibilityConverter>
    {
        /// <summary>
        /// Shows the target when the text of the value equals the parameter, ignoring case.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value always collapses, even when the parameter is also null.
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            var text = value.ToString() ?? string.Empty;
            // A null parameter compares as empty text, so a value whose ToString is empty is
            // shown.
            var expected = (parameter == null ? null : parameter.ToString()) ?? string.Empty;

            return string.Equals(text, expected, StringComparison.InvariantCultureIgnoreCase)
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }
    }
}
