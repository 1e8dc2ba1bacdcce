/*
 * Combines two bound values into one boolean that is false only when both equal boxed true; null
 * or non-boolean values count as not true, so (true, null) gives true.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    public class EventIsEditableConverter : MultiConverterBase<EventIsEditableConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            var userCanEdit = Equals(values[0], true);
            var readOnly = Equals(values[1], true);
            return !userCanEdit || !readOnly;
        }
    }
}
