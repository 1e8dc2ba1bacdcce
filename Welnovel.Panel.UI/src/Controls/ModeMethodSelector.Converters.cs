/*
 * Three WPF value converters: one reduces a path to its bare file name, and two turn a string into
 * Visible or Collapsed.
 */
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace Welnovel.Panel.UI.Controls
{
    internal class FileWithoutExtensionConverter : ConverterBase<FileWithoutExtensionConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-string input becomes an empty string, so the result is empty instead of
            // an exception; for example C:\m\run.mthx gives run.
            return System.IO.Path.GetFileNameWithoutExtension(value as string ?? "");
        }
    }

    internal class FavoriteVisibilityConverter : ConverterBase<FavoriteVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (path == null)
            {
                return Visibility.Collapsed;
            }
            // Only rooted paths such as C:\m\a.mthx are shown; a bare name like a.mthx collapses.
            return System.IO.Path.IsPathRooted(path) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    internal class SelectMethodVisibilityConverter : ConverterBase<SelectMethodVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible exactly when the value is null, empty or not a string.
            return string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
