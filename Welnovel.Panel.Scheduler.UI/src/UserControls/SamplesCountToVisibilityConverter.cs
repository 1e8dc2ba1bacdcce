/*
 * Shows an element only when the bound int is greater than 1. Zero, one and non-int values
 * collapse it.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Scheduler.Tasks.Analysis;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class SamplesCountToVisibilityConverter : ConverterBase<SamplesCountToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && ((int)value) > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
