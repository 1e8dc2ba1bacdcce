/*
 * Short readers for the DataGridStorage attached properties and for the grid's default collection
 * view.
 */
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog.Helpers
{
    // ReSharper disable once InconsistentNaming
    static class DataGridExtension
    {
        public static ICollectionView GetView(this DataGrid dataGrid)
        {
            // Returns null when ItemsSource is null, and callers check for that before touching
            // sort descriptions.
            return CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
        }

        public static ApplicationSettingsBase GetSettings(this DataGrid dataGrid)
        {
            // Uses as, so a value of another type reads as null, while DataGridStorage.GetSettings
            // casts and throws.
            return dataGrid.GetValue(DataGridStorage.SettingsProperty) as ApplicationSettingsBase;
        }

        public static string StorageName(this DataGrid dataGrid)
        {
            return (string) dataGrid.GetValue(DataGridStorage.StorageNameProperty);
        }

        public static string PrestoredColumn(this DataGrid dataGrid)
        {
            return (string) dataGrid.GetValue(DataGridStorage.PreSortedColumnProperty);
        }
    }
}
