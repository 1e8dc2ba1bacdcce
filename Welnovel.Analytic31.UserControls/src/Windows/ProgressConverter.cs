/*
 * Maps a double to true when it lies outside the range 0 to 1 and to false inside it, for use as a
 * WPF value converter through a shared instance.
 */
using System;
using System.Globalization;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Windows
{
    public class ProgressConverter : ValueConverter
    {
        private static ProgressConverter _instance;

        public static ProgressConverter Instance
        {
            // Created on first access and reused afterwards.
            get { return _instance ?? (_instance = new ProgressConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed double; any other type fails the unboxing cast.
            var source = (double) value;

            // For example, 1.5 or -0.2 gives true, while 0, 0.4 and 1 give false.
            return source < 0 || source > 1;
        }
    }
}
