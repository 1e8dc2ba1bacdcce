/*
 * Adds one to a bound int for display, for example turning a 0-based index 4 into 5.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class IncrementConverter : ConverterBase<IncrementConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? nullableInt = value as int?;
            int? val = ((nullableInt.HasValue) ? new int?(nullableInt.GetValueOrDefault() + 1) : null);
            // A value that is not an int leaves val null, and GetValueOrDefault then returns 0.
            return val.GetValueOrDefault();
        }
    }
}
