/*
 * A DataGrid column that draws each cell from two bindings supplied by the user of the column. In
 * display mode the cell is a TextBlock whose text MSDComboBoxTextConverter builds from the item
 * list and the selected value. In edit mode the cell is an MSDComboBox bound to the same two
 * bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.UI.UserControls.SubControls
{
    public class MSDComboBoxColumn : DataGridColumn
    {
        public Binding SelectedValueBinding { get; set; }

        public Binding ItemsBinding { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var block = new TextBlock();
            var mBinding = new MultiBinding
                {
                    Converter = MSDComboBoxTextConverter.Instance
                };
            // MultiBinding passes values to the converter in the order the bindings were added.
            // The converter therefore receives the items first and the selected value second, and
            // the order must match what it expects.
            mBinding.Bindings.Add(ItemsBinding);
            mBinding.Bindings.Add(SelectedValueBinding);

            BindingOperations.SetBinding(
                block,
                TextBlock.TextProperty, 
                mBinding);
            return block;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var cmb = new MSDComboBox();

            // SelectedValueProperty binds two-way by default, so a choice made in the editor flows
            // back to the row's source.
            BindingOperations.SetBinding(cmb, MSDComboBox.SelectedValueProperty, SelectedValueBinding);
            BindingOperations.SetBinding(cmb, MSDComboBox.ItemsProperty, ItemsBinding);
            return cmb;
        }
    }
}
