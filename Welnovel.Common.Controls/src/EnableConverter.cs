/*
 * Returns true only for a boxed true, or, when the parameter parses as true, only for a boxed
 * false; any other value gives false, e.g. parameter "True" and value false give true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public class EnableConverter : IValueConverter
    {
        private static EnableConverter _instance;
        public static EnableConverter Instance
        {
            get { return _instance ?? (_instance = new EnableConverter()); }
        }

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // The parameter must be a string that bool.Parse accepts, such as "True" or "false";
            // any other text throws.
            return
                parameter != null && bool.Parse((string)parameter)
                ? false.Equals(value)
                : true.Equals(value);
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // DoNothing leaves the source value unchanged.
            return Binding.DoNothing;
        }
    }
}
