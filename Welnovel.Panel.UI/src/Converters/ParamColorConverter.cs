/*
 * Picks a text brush from four bound values in priority order: a true values[3] gives dark gray,
 * then a true values[2] gives red, then the colour string in values[0], with blue (when values[1]
 * is true) or black as the fallback.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace Welnovel.Panel.UI.Converters
{
    internal class ParamColorConverter : Common.Helpers.MultiConverterBase<ParamColorConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush defaultResult = new SolidColorBrush(Colors.Black);
            // With fewer than four values the result is always black.
            if (values.Length < 4)
                return defaultResult;

            if (values[3] is bool && (bool)values[3])
                return new SolidColorBrush(Colors.DarkGray);

            if (values[2] is bool && (bool)values[2])
                return new SolidColorBrush(Colors.Red);

            // Blue is only a fallback: a valid colour string overrides it, so ["#FF00FF00", true,
            // false, false] gives green.
            if (values[1] is bool && (bool)values[1])
                defaultResult = new SolidColorBrush(Color.FromRgb(0, 0, 255));

            string colorValue = values[0] as string;

            if (String.IsNullOrEmpty(colorValue))
                return defaultResult;

            try
            {
                // An unparseable string is swallowed by the empty catch, leaving the blue or black
                // fallback; a null parse result gives black.
                defaultResult = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(colorValue) ?? Colors.Black));
            }
            catch (Exception)
            {
            }

            return defaultResult;
        }
    }
}
