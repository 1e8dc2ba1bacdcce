/*
 * Converts bound values to a brush and falls back to NotFoundIcon when nothing usable arrives. The
 * single-value Convert passes any non-null value through unchanged. The multi-value Convert picks
 * between its first two values. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Controls.Common;
using System.Globalization;

namespace Welnovel.Analytic31.UserControls
{
    public class BrushConverter : ValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// If left null, a missing brush converts to null.
        /// </summary>
        public Brush NotFoundIcon { get; set; }

        /// <summary>
        /// Returns NotFoundIcon only when the value is null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                return value;

            return NotFoundIcon;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // With fewer than two values the target keeps its current value, and any values after
            // the second are ignored.
            if (values.Length < 2)
                return Binding.DoNothing;

            Brush preferred = values[0] as Brush;
            Brush fallback = values[1] as Brush;

            // values[0] is preferred, then values[1], then NotFoundIcon; a value that is not a
            // Brush counts as missing.
            if (preferred == null)
            {
                preferred = fallback ?? NotFoundIcon;
            }

            return preferred;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must stay one-way, since any convert-back call
            // throws.
            throw new NotImplementedException();
        }
    }
}
