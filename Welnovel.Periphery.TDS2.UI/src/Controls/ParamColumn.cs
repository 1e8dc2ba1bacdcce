/*
 * DataGrid text column that builds a different editor for each row according to the Param's Info,
 * and binds that editor to the column's Binding. Checks run in order: ProgInfo gets a notice,
 * EnumInfo gets a combo box, and then Info.Type decides between string (or no type), bool, double,
 * int, and a text box fallback.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    public class ParamColumn : DataGridTextColumn
    {
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var param = dataItem as Param;
            // Rows that are not a Param get an empty element, so nothing is shown.
            if (param == null) { return new FrameworkElement(); }
            ParamInfo info = param.Info;
            if (info is ProgInfo)
            {
                return new TextBlock { Text = "Prog not supported" };
            }
            var enInfo = info as EnumInfo;
            if (enInfo != null)
            {
                var comb = new ComboBox { ItemsSource = enInfo.Names };
                // The binding targets SelectedIndex, so the bound value is a position in Names,
                // not a name.
                comb.SetBinding(Selector.SelectedIndexProperty, Binding);
                return comb;
            }
            // IsAssignableFrom(typeof(string)) is also true for object and for interfaces that
            // string implements; for example, Type = object gets a plain TextBox here, before the
            // bool check.
            if (info.Type == null ||info.Type.IsAssignableFrom(typeof(string)))
            {
                var tb = new TextBox();
                tb.SetBinding(TextBox.TextProperty, Binding);
                return tb;
            }
            if (info.Type == typeof(bool))
            {
                var chkb = new CheckBox();
                chkb.SetBinding(ToggleButton.IsCheckedProperty, Binding);
                return chkb;
            }
            // For a RangeInfo, the bounds become the box's Min and Max and the tooltip shows them,
            // e.g. "0...100".
            if (info.Type.IsAssignableFrom(typeof(double)))
            {
                var tb = new DoubleTextBox { StringFormat = info.Format };
                var ranInfo = info as RangeInfo;
                if (ranInfo != null)
                {
                    tb.Min = Convert.ToDouble(ranInfo.Minimum);
                    tb.Max = Convert.ToDouble(ranInfo.Maximum);
                    tb.ToolTip = $"{ranInfo.Minimum}...{ranInfo.Maximum}";
                }
                tb.SetBinding(DoubleTextBox.ValueProperty, Binding);
                return tb;
            }
            // Int params get no range limits, even when their Info is a RangeInfo.
            if (info.Type.IsAssignableFrom(typeof(int)))
            {
                var tb = new IntTextBox();
                tb.SetBinding(IntTextBox.ValueProperty, Binding);
                return tb;
            }
            else
            {
                var tb = new TextBox();
                tb.SetBinding(TextBox.TextProperty, Binding);
                return tb;
            }
        }
    }
}
