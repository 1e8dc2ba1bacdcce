/*
 * Maps a bound value to a Brush resource found in the application's resources. ConvertBack returns
 * null, and ProvideValue shares one lazily created instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers
{
    public class StringToPictureConverter : MarkupExtension, IValueConverter
    {
        private static readonly Lazy<StringToPictureConverter> Instance = new Lazy<StringToPictureConverter>();

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Appends "Icon" to the value's text and looks up that key, so "Save" gives
            // "SaveIcon". A missing key or a resource that is not a Brush yields null.
            return Application.Current.TryFindResource(value + "Icon") as Brush;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { return null; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
