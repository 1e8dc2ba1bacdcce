/*
 * Maps a bool binding value to a brush, red for true and transparent for false, with one lazily
 * created shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Welnovel.Controls.Common;
using CultureInfo = System.Globalization.CultureInfo;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols {
    public class BackgroudConverter : ValueConverter {
        private static BackgroudConverter _instance;

        public static BackgroudConverter Instance{
            get{ return _instance ?? (_instance = new BackgroudConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must be a boxed bool; the cast throws on null or on any other type.
            if(!(bool)value) return Brushes.Transparent;
            return Brushes.Red;
        }
    }
}
