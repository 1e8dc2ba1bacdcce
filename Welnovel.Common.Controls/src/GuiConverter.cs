/*
 * Turns a double into a size chosen by target type. For Visibility it gives Visible only when the
 * value is null, and for Thickness it scales four factors. GridLength and any other target take
 * value times parameter. Any exception, such as a value that is not a boxed double, yields
 * Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class GuiConverter : IValueConverter
    {
        private static GuiConverter _instance;
        public static GuiConverter Instance
        {
            get { return _instance ?? (_instance = new GuiConverter()); }
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (targetType == typeof(Visibility))
                {
                    return value == null ? Visibility.Visible : Visibility.Collapsed;
                }

                if (targetType == typeof(Thickness))
                {
                    // The parameter is "left|top|right|bottom" factors. With value 2 and
                    // "1|0|1|0", the thickness is 2,0,2,0. The factors are parsed with the
                    // invariant culture.
                    string[] s = ((string)parameter).Split('|');
                    double vl = ((double)value);

                    return new Thickness(
                        vl * double.Parse(s[0], CultureInfo.InvariantCulture),
                        vl * double.Parse(s[1], CultureInfo.InvariantCulture),
                        vl * double.Parse(s[2], CultureInfo.InvariantCulture),
                        vl * double.Parse(s[3], CultureInfo.InvariantCulture)
                    );
                }

                // A double parameter is used directly. A string parameter is parsed in the
                // invariant culture.
                double val = (((double)value) *
                    ((parameter is double) ? (double)parameter : double.Parse(parameter as string, CultureInfo.InvariantCulture)));

                // E.g. value 1.5 and parameter "20" give 30, which GridLength reads as 30 pixels.
                if (targetType == typeof(GridLength))
                {
                    return new GridLength(val);
                }
                else
                {
                    return val;
                }
            }
            catch (Exception)
            {
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
