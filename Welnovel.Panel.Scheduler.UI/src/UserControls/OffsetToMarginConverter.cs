/*
 * Turns a double offset into a left-only margin, e.g. 35.5 gives a Thickness of 35.5, 0, 0, 0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    /// <summary>
    /// Конвертирует смещение в маржин слева
    /// </summary>
    internal class OffsetToMarginConverter : ConverterBase<OffsetToMarginConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null offset leaves the target unchanged; a boxed value of another type, such as an
            // int, makes the unboxing cast throw.
            if (value == null)
                return Binding.DoNothing;
            return new Thickness((double) value, 0, 0, 0);
        }
    }
}
