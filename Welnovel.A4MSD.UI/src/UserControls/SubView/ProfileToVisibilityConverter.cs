/*
 * Multi-value converter that shows an element when values[0] equals 1 or values[1] is true, and
 * collapses it otherwise. A single shared instance is created lazily on first access.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    public class ProfileToVisibilityConverter : MultiValueConverter
    {
        private static ProfileToVisibilityConverter _instance;
        public static ProfileToVisibilityConverter Instance
        {
            get { return _instance ?? (_instance = new ProfileToVisibilityConverter()); }
        }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // When the base check fails, returns Binding.DoNothing so the target keeps its current
            // value.
            if( ! MakeStandartCheck(values))
                return System.Windows.Data.Binding.DoNothing;

            // The cast requires values[0] to be a boxed int and values[1] a boxed bool. Example: 2
            // and false give Collapsed, 1 and false give Visible.
            var use32Profile = (int)values[0] == 1;
            var useHigherProfiles = (bool)values[1];

            return use32Profile || useHigherProfiles ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
