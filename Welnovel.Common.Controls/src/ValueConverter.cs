/*
 * Base for one-way converters: derived classes supply Convert, and ConvertBack throws
 * NotImplementedException unless overridden.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public abstract class ValueConverter : IValueConverter
    {
        public abstract object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture);

        public virtual object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
