/*
 * Formats a bound Param as its device name, a hyphen and its device number, so name "A" with
 * number 2 shows "A-2". Any other value shows a fixed message, and ConvertBack leaves the source
 * untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class ParamNameConverter : ConverterBase<ParamNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter,
                                       CultureInfo culture)
        {
            var param = value as Param;
            if (param == null) return "This is not Param";
            return string.Format("{0}-{1}",param.Info.Device.Name,
                                 param.Id.DeviceNumber);
        }

        public override object ConvertBack(object value, Type targetType, object parameter,
                                           CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
