/*
 * Value converters for bindings: one flips a boolean in both directions, and the other shows a
 * baseline file path as its bare file name.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Checkup.Process.Properties;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    class InverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a bool, so any other value, null included, throws.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }

    class BaseLineFileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileName = value as string;
            // A null or empty path shows the resource's not-set text. Otherwise the directory and
            // extension are dropped, so runs/base.chr shows as base.
            return string.IsNullOrEmpty(fileName) ? Resources.BaseLineFileNameConverter_Convert_NotSet : System.IO.Path.GetFileNameWithoutExtension(fileName);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
