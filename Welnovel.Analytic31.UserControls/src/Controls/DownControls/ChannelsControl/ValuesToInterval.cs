/*
 * Formats two bound numbers as a 'from - to' interval, using the f3 format for each.
 */
#region references

using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Controls.Common;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class ValuesToInterval : MultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MakeStandartCheck(values, 2))
            {
                return Binding.DoNothing;
            }
            try
            {
                string from = DoubleValidationConverter.ToString(values[0], "f3");
                string to = DoubleValidationConverter.ToString(values[1], "f3");
                // The result is null only when both sides format to empty. If just one side is
                // empty, the dash still appears with that side blank.
                if (string.IsNullOrEmpty(from) && string.IsNullOrEmpty(to))
                {
                    return null;
                }
                return string.Format("{0} - {1}", from, to);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
