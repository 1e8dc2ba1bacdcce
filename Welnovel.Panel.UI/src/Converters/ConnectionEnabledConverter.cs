/*
 * Multi-binding converter that yields true when the first value is the same profile object as the
 * second, the active profile, or when no profile is active.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Converters
{
    class ConnectionEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2) return null;

            var profile = values[0] as Profile.Profile;
            var activeProfile = values[1] as Profile.Profile;

            // The object cast forces a reference comparison; e.g. with active profile A, profile A
            // gives true and profile B gives false.
            return (object)profile == activeProfile || activeProfile == null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }
    }
}
