/*
 * Shows a group only when the second value is a non-empty name and the first value's items hold at
 * least one Param outside the CoreParameters category.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using Welnovel.Panel.Common;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Converters
{
    class GroupVisibilityConverter : MultiConverterBase<GroupVisibilityConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
                return System.Windows.Data.Binding.DoNothing;

            if (string.IsNullOrEmpty(values[1] as string))
                return Visibility.Collapsed;

            var items = values[0] as IEnumerable;
            if (items == null)
                return Visibility.Collapsed;

            // Items that are not Param are ignored, and an empty collection makes All true, so an
            // empty group stays collapsed.
            return items.OfType<Param>().All(p => p.Info.Category.HasFlag(ParamCategory.CoreParameters))
                ? Visibility.Collapsed
                : Visibility.Visible;
        }
    }
}
