/*
 * Decides a parameter's visibility from three bound values: a graphic flag, a hidden flag and a
 * ParamInfo.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    internal class VisibilityConverter : MultiConverterBase<VisibilityConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three values, or any unset value, leaves the target unchanged.
            if (values.Length < 3 || values.Any(v => v == DependencyProperty.UnsetValue)) return Binding.DoNothing;

            var isHidden = values[1] is bool && (bool) values[1];
            var isGraphic = values[0] is bool && (bool) values[0];

            var paramInfo = values[2] as ParamInfo;
            var hidePanelSpecific = paramInfo != null && paramInfo.Name.StartsWith("#"); 

            // && binds tighter than ||, so a hidden, non-graphic item collapses. Any name starting
            // with "#" also collapses, whatever the flags; non-bool flags count as false.
            return !isGraphic && isHidden || hidePanelSpecific
                       ? Visibility.Collapsed
                       : Visibility.Visible;
        }
    }
}
