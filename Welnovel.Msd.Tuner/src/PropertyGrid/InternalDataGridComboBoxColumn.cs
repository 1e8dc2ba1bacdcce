/*
 * Turns DataGridComboBoxColumn into an enum picker. The combo box it makes gets a transparent
 * border and a padding of 1, is filled with every value of the enum type of dataItem, and has
 * SelectedItem bound to the caller's binding. The display element is also right-aligned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    internal class InternalDataGridComboBoxColumn : DataGridComboBoxColumn, IInternalDataGridColumn
    {
        #region Pathes

        private static FrameworkElement PatchElement(FrameworkElement element, BindingBase binding, object dataItem)
        {
            var comboBox = element as ComboBox;
            if (comboBox == null) { return element; }

            comboBox.BorderBrush = Brushes.Transparent;
            comboBox.Padding = new Thickness(1);

            // dataItem is the TargetValue, not the row; its run-time type gives the list, and a
            // null or non-enum value leaves the list empty.
            if (dataItem != null)
            {
                var type = dataItem.GetType();
                if (type.IsEnum)
                {
                    // Enum.GetValues returns one entry for each named member, so aliased values
                    // show up more than once.
                    foreach (var value in Enum.GetValues(type))
                    {
                        comboBox.Items.Add(value);
                    }
                }
            }
            // The binding is set after the items are in place, so the bound value can be matched
            // against them.
            System.Windows.Data.BindingOperations.SetBinding(comboBox, Selector.SelectedItemProperty, binding);
            return comboBox;
        }
        FrameworkElement IInternalDataGridColumn.GenerateElement(DataGridCell cell, object dataItem, BindingBase binding)
        {
            var element = base.GenerateElement(cell, dataItem);
            // Only the display element is aligned here; the editing element keeps its default
            // alignment.
            element.HorizontalAlignment = HorizontalAlignment.Right;
            return PatchElement(element, binding, dataItem);
        }
        FrameworkElement IInternalDataGridColumn.GenerateEditingElement(DataGridCell cell, object dataItem, BindingBase binding) { return PatchElement(base.GenerateEditingElement(cell, dataItem), binding, dataItem); }

        /// <summary>
        /// Needs nothing beyond the base behaviour.
        /// </summary>
        object IInternalDataGridColumn.PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs) { return base.PrepareCellForEdit(editingElement, editingEventArgs); }

        #endregion Pathes
    }
}
