/*
 * Maps a boolean flag to an expander behavior value.
 */
using System;
using System.Globalization;
using Welnovel.Panel.UI.Behaviors;
using Welnovel.Panel.UI.Common.Helpers;


namespace Welnovel.Panel.UI.Controls
{
    internal class GroupBehaviorConverter : ConverterBase<GroupBehaviorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives Off. False, null or any non-bool value gives On.
            return value is bool && (bool) value ? ExpanderBehavior.Off : ExpanderBehavior.On;
        }
    }
}
