/*
 * Returns true only when the value equals DataGridSelectionUnit.FullRow, so null and other units
 * give false.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class IsDragSourceConverter : ConverterBase<IsDragSourceConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DataGridSelectionUnit.FullRow.Equals(value);
        }
    }
}
