/*
 * A double column that, for rows whose Speed is NaN, shows and edits an empty element instead of a
 * number. A row without its own speed therefore has a blank cell that cannot be edited, while all
 * other rows use the base column.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Controls.Common;

namespace Welnovel.Panel.UI.Controls
{
    internal class SpeedDoubleColumn : DataGridDoubleColumn
    {
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var param = dataItem as ProgrammableParam;
            if (param != null && double.IsNaN(param.Speed))
            {
                return new FrameworkElement();
            }
            return base.GenerateEditingElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var param = dataItem as ProgrammableParam;
            if (param != null && double.IsNaN(param.Speed))
            {
                return new FrameworkElement();
            }
            return base.GenerateElement(cell, dataItem);
        }
    }
}
