/*
 * Turns a bound Channel into a solid brush built from the int stored under "Color" in its Extras.
 * Any other value, null included, gives black. ConvertBack returns null, so the binding only works
 * one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers
{
    public class ChannelToColorConverter: MarkupExtension, IValueConverter
    {
        private static readonly Lazy<ChannelToColorConverter> Instance = new Lazy<ChannelToColorConverter>();

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ch = value as Channel;

            if (ch == null)
                return Brushes.Black;

            // -16777216 traced through ColorExtension.ToColor gives A=255 and R=G=B=0.
            return new SolidColorBrush(ColorExtension.ToColor(ch.Extras.Value<int>("Color", -16777216)));
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        { return null; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Instance.Value;
        }
    }
}
