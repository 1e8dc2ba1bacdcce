/*
 * Chooses a cell editor for each row from the value type of that row. When a row is a
 * PropertyItem<T>, its TargetValue is read by reflection and passed, together with the column's
 * Binding, to a helper column: a check box for bool, a combo box for enums and a button for
 * ICommand types. Any other T gets a text element built on the TargetValue, and rows that aren't a
 * generic PropertyItem go to the base text column. PrepareCellForEdit picks the helper by the
 * control type, and BindIsReadOnly links a control's IsEnabled to the grid's IsReadOnly through a
 * converter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Msd.Tuner.Converters;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    internal static class DataGridVariableColumnExtension
    {
        #region Pathes

        /// <summary>
        /// One converter instance, shared by every IsEnabled binding that BindIsReadOnly creates.
        /// </summary>
        private static readonly IValueConverter BooleanInversion = new BooleanToBooleanConverter();

        /// <summary>
        /// Returns the same target so the call can be chained onto the result of a Generate call.
        /// </summary>
        public static FrameworkElement BindIsReadOnly(this FrameworkElement target, System.Windows.Controls.DataGrid source)
        {
            // The source is the DataGrid itself, so changing IsReadOnly later updates every
            // element bound here.
            System.Windows.Data.BindingOperations.SetBinding(target, UIElement.IsEnabledProperty, new Binding("IsReadOnly") { Source = source, Converter = BooleanInversion });
            return target;
        }

        #endregion Pathes
    }

    internal class DataGridVariableColumn : DataGridTextColumn
    {
        #region Pathes

        /// <summary>
        /// Each column has its own helper instances; the check box helper caches the first binding
        /// it patches, so helpers can't be shared between columns.
        /// </summary>
        private readonly IInternalDataGridColumn _columnCheckBox = new InternalDataGridCheckBoxColumn();
        private readonly IInternalDataGridColumn _columnComboBox = new InternalDataGridComboBoxColumn();
        private readonly IInternalDataGridColumn _columnCommand  = new InternalDataGridCommandColumn();

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (dataItem != null)
            {
                var type = dataItem.GetType();
                // Only a closed PropertyItem<T> passes this test; a non-generic PropertyItem row
                // falls through to the base column.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PropertyItem<>))
                {
                    // T is known only at run time, so TargetValue is read by reflection; the
                    // helpers get this value, not the row, as their dataItem.
                    var method = type.GetProperty("TargetValue").GetValue(dataItem, null);
                    // T picks the editor: PropertyItem<bool> gives a check box, an enum T a combo
                    // box, and a double T the base text element.
                    type = type.GetGenericArguments()[0];
                    if (type == typeof(bool)) { return _columnCheckBox.GenerateEditingElement(cell, method, Binding).BindIsReadOnly(DataGridOwner); }
                    if (type.IsEnum) { return _columnComboBox.GenerateElement(cell, method, Binding); }
                    // IsAssignableFrom also matches types that implement ICommand, such as
                    // PropertyCommand.
                    if (typeof(ICommand).IsAssignableFrom(type)) { return _columnCommand.GenerateElement(cell, method, Binding).BindIsReadOnly(DataGridOwner); }
                    return base.GenerateElement(cell, method);
                }
            }
            return base.GenerateElement(cell, dataItem);
        }
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (dataItem != null)
            {
                var type = dataItem.GetType();
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PropertyItem<>))
                {
                    var method = type.GetProperty("TargetValue").GetValue(dataItem, null);
                    type = type.GetGenericArguments()[0];
                    if (type == typeof(bool)) { return _columnCheckBox.GenerateEditingElement(cell, method, Binding).BindIsReadOnly(DataGridOwner); }
                    if (type.IsEnum) { return _columnComboBox.GenerateEditingElement(cell, method, Binding); }
                    if (typeof(ICommand).IsAssignableFrom(type)) { return _columnCommand.GenerateEditingElement(cell, method, Binding).BindIsReadOnly(DataGridOwner); }
                    return base.GenerateEditingElement(cell, method);
                }
            }
            return base.GenerateElement(cell, dataItem);
        }

        /// <summary>
        /// The editor's control type tells which helper made it, so each helper prepares its own
        /// controls.
        /// </summary>
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement is CheckBox) { return _columnCheckBox.PrepareCellForEdit(editingElement, editingEventArgs); }
            if (editingElement is ComboBox) { return _columnComboBox.PrepareCellForEdit(editingElement, editingEventArgs); }
            if (editingElement is Button  ) { return _columnCommand.PrepareCellForEdit(editingElement, editingEventArgs); }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        #endregion Pathes
    }
}
