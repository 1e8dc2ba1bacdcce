/*
 * Shows the element only when the bound object implements IPowerSupport; any other object, null
 * included, collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Поддерживает выключение прибора
    /// </summary>
    internal class SwitchOffVisibilityConverter : ConverterBase<SwitchOffVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is IPowerSupport)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }
    }
}
