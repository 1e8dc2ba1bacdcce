/*
 * Attached behavior that fills a DataGrid with text columns for the strings in ColumnsSource and
 * sorts those columns itself. Setting the property hooks the grid's Sorting event and builds the
 * columns. An observable source also rebuilds them whenever its collection changes. Each column
 * binds to the Extras indexer of the row item. Clicking its header replaces the default sort with
 * a StringDoubleComparer over the matching Extras entry of each Component.
 */
using Welnovel.Reference.Dialog.Helpers;
using System.Windows;
using System.Collections;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using System.Windows.Data;
using System.Collections.Specialized;

namespace Welnovel.Reference.Dialog
{
    public static class DataGridDynamicColumnsBehavior
    {
        public static readonly DependencyProperty ColumnsSourceProperty = DependencyProperty.RegisterAttached("ColumnsSource", typeof(IEnumerable<string>), typeof(DataGridDynamicColumnsBehavior), new FrameworkPropertyMetadata(null, ColumnsSourceChanged));

        public static void SetColumnsSource(DataGrid element, IEnumerable<string> value)
        {
            element.SetValue(ColumnsSourceProperty, value);
        }

        public static IEnumerable<string> GetColumnsSource(DataGrid element)
        {
            return (IEnumerable<string>)element.GetValue(ColumnsSourceProperty);
        }

        private static void ColumnsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = dependencyObject as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // Removing before adding keeps one Sorting handler per grid even when ColumnsSource is
            // set repeatedly.
            dataGrid.Sorting -= Sorting;
            dataGrid.Sorting += Sorting;

            IEnumerable<string> columnsSource = e.NewValue as IEnumerable<string>;
            if (columnsSource == null)
            {
                return;
            }

            var notify = columnsSource as INotifyCollectionChanged;
            if (notify != null)
            {
                // Any add, remove or reset in an observable source rebuilds all external columns
                // from the whole sequence.
                notify.CollectionChanged += (sender, eventArgs) => CreateColumns(dataGrid, columnsSource);
            }

            CreateColumns(dataGrid, columnsSource);
        }

        // custom sorting of external columns
        private static void Sorting(object sender, DataGridSortingEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            var column = e.Column as ExternalColumn;
            if (column == null)
            {
                return;
            }

            // Marking the event handled stops the grid's built-in sort, so only the custom
            // comparer below orders the rows.
            e.Handled = true;

            // An unsorted or descending column becomes ascending, and an ascending one becomes
            // descending.
            var newSortDirection = column.SortDirection != ListSortDirection.Ascending
                ? ListSortDirection.Ascending
                : ListSortDirection.Descending;
            column.SortDirection = newSortDirection;

            // The cast expects the items' default view to be a ListCollectionView, since
            // CustomSort exists only there.
            var itemsSource = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);

            // The header text is turned back into a resource key and the Extra text removed,
            // giving the name matched against each Extras entry; rows without that entry yield
            // null and so compare as strings.
            var extra = ((String)column.Header).GetResourceKey("").Replace("Extra", "");
            var comparer = new StringDoubleComparer(newSortDirection, o => ((Component)o).Extras.FirstOrDefault(c => c.Name == extra)?.Value);

            itemsSource.CustomSort = comparer;
        }

        private static void CreateColumns(DataGrid dataGrid, IEnumerable<string> columns)
        {
            // ToList snapshots the columns so removing them does not alter the collection being
            // enumerated; only columns this behavior created are removed.
            foreach (var column in dataGrid.Columns.OfType<ExternalColumn>().ToList())
            {
                dataGrid.Columns.Remove(column);
            }

            foreach (var column in columns.Where(c => !string.IsNullOrEmpty(c)))
            {
                var extraColumnToInsert = new ExternalColumn { Header = column };
                // A comma inside a WPF indexer path separates arguments, so it is escaped with a
                // caret: the name A,B gives the path Extras[A^,B].
                var b = new Binding($"Extras[{column.Replace(",", "^,")}]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
                // The header becomes the localized text stored under Extra plus the name when one
                // exists, otherwise the raw name.
                extraColumnToInsert.Header = Properties.Resources.ResourceManager.GetString("Extra" + column) ?? column;
                extraColumnToInsert.Binding = b;
                dataGrid.Columns.Insert(dataGrid.Columns.Count, extraColumnToInsert);
            }
        }
    }
}
