/*
 * Inverts a bound boolean, but only when it equals CaseValue; any other input leaves the target
 * untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Converters
{
    public class BoolCaseConverter : ConverterBase<BoolCaseConverter>
    {
        public bool CaseValue { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true counts as true; null, false and non-bool values all become false,
            // so with CaseValue true a false input yields Binding.DoNothing.
            var bValue = true.Equals(value);
            return !bValue.Equals(CaseValue) ? Binding.DoNothing : !bValue;
        }
    }
}
