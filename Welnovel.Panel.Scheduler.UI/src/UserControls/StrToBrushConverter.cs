/*
 * Turns a bound string into a brush through StringToBrushConverter. A value that is not a string
 * reaches the helper as null.
 */
using System;
using System.Globalization;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class StrToBrushConverter : ConverterBase<StrToBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StringToBrushConverter.Convert(value as string);
        }
    }
}
