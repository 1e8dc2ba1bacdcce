/*
 * One-way converter that wraps a list of strings in a BindingCollectionWrapper so it can serve as
 * a bindable collection, such as ExTableControl.ColumnsSource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog.TableControls
{
    internal class StringCollectionConverter : ConverterBase<StringCollectionConverter>
    {
        /// <summary>
        /// Binding.DoNothing leaves the target unchanged when the value is not an
        /// IList&lt;string&gt;, including null.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var collection = value as IList<string>;
            if(collection != null)
            {
                return new BindingCollectionWrapper<string>(collection);
            }

            return Binding.DoNothing;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings that use this converter must stay
            // one-way.
            throw new NotSupportedException();
        }
    }
}
