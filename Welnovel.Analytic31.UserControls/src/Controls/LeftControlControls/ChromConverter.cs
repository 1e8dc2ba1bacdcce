/*
 * Formats a chromatogram caption for a multi-binding. When the base check on the bound values
 * fails it returns a fixed resource string, otherwise it returns the first value alone or a
 * formatted number built from it.
 */
using System;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.LeftControlControls
{
    public class ChromConverter : MultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, 
            CultureInfo culture)
        {
            if (!MakeStandartCheck(values)) return Resources.ChromConverter_Convert_История;
            // The third bound value acts as a flag: when true, the first value is shown unchanged
            // and the second is ignored.
            if ((bool)values[2]) return values[0];
            return String.Format(Resources.ChromConverter_Convert_Number, values[0], values[1]);
        }
    }
}
