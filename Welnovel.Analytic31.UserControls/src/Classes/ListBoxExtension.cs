/*
 * Attached properties that let a ListBox keep its selection across ItemsSource replacements.
 * Setting StorePath hooks two things: SelectionChanged, which stores the value read at that path
 * from the selected item in the internal Selected property, and an ItemsSource watcher. The
 * watcher looks for an item with the same value and selects it, falling back to the first item.
 * The watcher is detached on Unloaded and reattached on Loaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Extensions for ListBox, which provides saving selection item´s between transition and<para></para>
    /// uses selection property insted of x:Name="listCurve" to get items that was selected
    /// </summary>
    public static class ListBoxExtension
    {
        /// <summary>
        /// Path to object, by wich will identify Selected item, if wasn´t specified, will be used master object
        /// Whith the same name will be restored previously selection
        /// </summary>
        public static readonly DependencyProperty StorePathProperty =
            DependencyProperty.RegisterAttached("StorePath",
                typeof(string), typeof(ListBoxExtension),
                new PropertyMetadata(null, OnStorePathChanged));

        /// <summary>
        /// Holds the stored key value, not the item, so a matching item in a new collection can be
        /// found by value.
        /// </summary>
        internal static readonly DependencyProperty SelectedProperty =
            DependencyProperty.RegisterAttached("Selected",
                typeof(object), typeof(ListBoxExtension));

        #region Setters/Getters

        /// <summary/>
        public static void SetStorePath(this ListBox element, string value)
        {
            element.SetValue(StorePathProperty, value);
        }
        /// <summary/>
        public static string GetStorePath(ListBox element)
        {
            return (string)element.GetValue(StorePathProperty);
        }

        internal static void SetSelected(ListBox element, object value)
        {
            element.SetValue(SelectedProperty, value);
        }
        internal static object GetSelected(ListBox element)
        {
            return element.GetValue(SelectedProperty);
        }

        #endregion Setters/Getters

        private static void OnStorePathChanged
                    (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as ListBox;
            if (dataGrid == null) return;

            // Each handler is removed before it is added, so setting StorePath again does not
            // attach duplicates.
            dataGrid.SelectionChanged -= ListSelectionChanged;
            dataGrid.SelectionChanged += ListSelectionChanged;

            var dpd = System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));

            dpd.RemoveValueChanged(dataGrid, ItemsSourceChanged);
            dpd.AddValueChanged(dataGrid, ItemsSourceChanged);

            // The ItemsSource watch is released while the list is unloaded and restored when it
            // is loaded again.
            dataGrid.Unloaded -= ListUnloaded;
            dataGrid.Unloaded += ListUnloaded;
            dataGrid.Loaded -= ListLoaded;
            dataGrid.Loaded += ListLoaded;
        }

        private static void ListUnloaded(object sender, RoutedEventArgs e)
        {
            System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid))
                .RemoveValueChanged(sender, ItemsSourceChanged);
        }

        private static void ListLoaded(object sender, RoutedEventArgs e)
        {
            var dpd = System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(ItemsControl.ItemsSourceProperty, typeof(DataGrid));

            dpd.RemoveValueChanged(sender, ItemsSourceChanged);
            dpd.AddValueChanged(sender, ItemsSourceChanged);
        }

        private static void ItemsSourceChanged(object sender, System.EventArgs e)
        {
            RestoreSelection((ListBox) sender);
        }

        private static void RestoreSelection(ListBox list)
        {
            var prevSelection = GetSelected(list);
            var storePath = GetStorePath(list);

            var src = list.Items;

            // Nothing happens without a StorePath. With an empty list the loop finds no item, and
            // the selection is left as it is.
            if (src == null || string.IsNullOrEmpty(storePath))
                return;

            var selection = list.SelectedItem;

            // When nothing has been stored yet, the current selection's key is stored for later
            // calls.
            if (prevSelection == null && selection != null)
                StoreSelection(list, selection, storePath);

            object item = null;
            object first = null;
            // The first item whose value at storePath equals the stored key is chosen; without a
            // match, the first item is used. Example: a stored key of 5 picks the item whose path
            // value is 5, or the first item if none has it.
            foreach (var o in src)
            {
                if (first == null)
                    first = o;

                var value = CommonClasses.Common.GetValue(o, storePath);

                if (value != null && value.Equals(prevSelection))
                {
                    item = o;
                    break;
                }
            }

            item = item ?? first;

            if (item != null)
            {
                // Changing SelectedItem here also raises SelectionChanged, which records the new
                // item's key.
                list.SelectedItem = item;
                list.ScrollIntoView(item);
            }
        }

        private static void StoreSelection(ListBox list, object item, string storePath)
        {
            var srcValue = CommonClasses.Common.GetValue(item, storePath);

            // An item with no value at the path leaves the previously stored key in place.
            if (srcValue == null)
                return;
            SetSelected(list, srcValue);
        }

        private static void ListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;

            // If the item that lost selection is no longer in Items, the collection was changed
            // under it. The stored key is then kept for RestoreSelection rather than overwritten.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                var item = e.RemovedItems[0];

                if (!listBox.Items.Contains(item))
                    return;
            }

            var selection = listBox.SelectedItem;
            StoreSelection(listBox, selection, GetStorePath(listBox));
        }
    }
}
