/*
 * Turns DataGridCheckBoxColumn into a helper for the variable column. The check box it makes is
 * centred vertically, right-aligned and left out of the tab order, and its IsChecked is bound
 * through a patched copy of the caller's binding. When an edit starts with the Space key, the
 * check box is toggled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    internal class InternalDataGridCheckBoxColumn : DataGridCheckBoxColumn, IInternalDataGridColumn
    {
        #region Pathes

        /// <summary>
        /// Set on the first patch; later calls return this instance whatever binding they pass in.
        /// </summary>
        private BindingBase _binding;

        private BindingBase PatchBinding(BindingBase binding)
        {
            var bind = binding as Binding;
            // Bindings that aren't a plain Binding pass through unchanged and aren't cached.
            if (bind == null) { return binding; }
            // Only path, converter and converter parameter are copied. The PropertyChanged trigger
            // writes each click to the source at once, not when the cell commits.
            return _binding ?? (_binding = new Binding(bind.Path.Path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Converter = bind.Converter, ConverterParameter = bind.ConverterParameter });
        }
        private FrameworkElement PatchElement(FrameworkElement element, BindingBase binding)
        {
            var checkBox = element as CheckBox;
            if (checkBox == null) { return element; }

            checkBox.VerticalAlignment = VerticalAlignment.Center;
            checkBox.HorizontalAlignment = HorizontalAlignment.Right;
            checkBox.IsTabStop = false;
            System.Windows.Data.BindingOperations.SetBinding(checkBox, CheckBox.IsCheckedProperty, PatchBinding(binding));
            return checkBox;
        }

        FrameworkElement IInternalDataGridColumn.GenerateElement(DataGridCell cell, object dataItem, BindingBase binding) { return PatchElement(base.GenerateElement(cell, dataItem), binding); }
        FrameworkElement IInternalDataGridColumn.GenerateEditingElement(DataGridCell cell, object dataItem, BindingBase binding) { return PatchElement(base.GenerateEditingElement(cell, dataItem), binding); }

        object IInternalDataGridColumn.PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var checkBox = editingElement as CheckBox;
            // A Space key press that starts the edit also toggles the value; a null IsChecked
            // stays null, because !null is null.
            if (checkBox != null && Keyboard.IsKeyDown(Key.Space))
            {
                checkBox.IsChecked = !checkBox.IsChecked;
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        #endregion Pathes
    }
}
