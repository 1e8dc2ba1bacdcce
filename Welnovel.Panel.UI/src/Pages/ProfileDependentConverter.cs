/*
 * Passes values[1] through only when values[2] is true, and returns null otherwise.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    internal class ProfileDependentConverter : MultiConverterBase<ProfileDependentConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (values.Length < 3) return null;
            // A missing or non-bool third value counts as false, so the result is null.
            return (values[2] as bool?).GetValueOrDefault() ? values[1] : null;
        }
    }
}
