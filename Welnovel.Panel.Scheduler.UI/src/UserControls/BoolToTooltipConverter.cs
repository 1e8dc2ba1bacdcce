/*
 * Turns a bound value into a tooltip: a value equal to boxed true gives no tooltip (null), while
 * anything else, null included, gives the EventEditAbility resource text.
 */
using System;
using System.Globalization;
using Welnovel.Panel.Scheduler.UI.Properties;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public class BoolToTooltipConverter : ConverterBase<BoolToTooltipConverter>
    {
        #region Public methods

        public override object Convert(object value, Type targetType, object parameter, 
                                       CultureInfo culture)
        {
            return Equals(true, value) ? null : Resources.EventEditAbility;
        }

        #endregion
    }
}
