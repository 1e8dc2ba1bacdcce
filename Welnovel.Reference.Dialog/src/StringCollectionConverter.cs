/*
 * Binding converter that wraps a string list in a BindingCollectionWrapper, so the view binds to
 * the wrapper. Any other value leaves the target unchanged, and converting back throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog
{
    class StringCollectionConverter : ConverterBase<StringCollectionConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any IList<string> matches, and string arrays match as well because they implement
            // that interface.
            if (value is IList<string> list)
                return new BindingCollectionWrapper<string>(list);

            return Binding.DoNothing;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
