/*
 * Declares an internal contract for building a DataGrid cell's display and editing elements from a
 * data item and a caller-supplied binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Msd.Tuner.PropertyGrid
{
    #region IInternalDataGridColumn Interface

    internal interface IInternalDataGridColumn
    {
        FrameworkElement GenerateElement( DataGridCell cell, Object dataItem, BindingBase binding );
        FrameworkElement GenerateEditingElement( DataGridCell cell, Object dataItem, BindingBase binding );
        /// <summary>
        /// Readies the editing element for edit, given the routed event that began editing, and
        /// returns an untyped value.
        /// </summary>
        Object PrepareCellForEdit( FrameworkElement editingElement, RoutedEventArgs editingEventArgs );
    }

    #endregion
}
