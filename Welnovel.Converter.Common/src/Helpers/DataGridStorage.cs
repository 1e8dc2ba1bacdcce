/*
 * Keeps a WPF DataGrid's column widths and display order in a user setting of an
 * ApplicationSettingsBase. Once a grid has both Settings and StorageName attached, a string user
 * setting with that name is created if needed, its XML is parsed into a GridColumnsStorage held in
 * a static name-keyed map, and each column's Width and DisplayIndex are bound two-way to its
 * ColumnStorage entry when the grid is loaded. When the settings object saves, every storage in
 * the map is turned back into XML and written into it. A change to such a setting from elsewhere
 * drops the bindings and reloads, while the static _isSaving flag stops the writes made during
 * saving from causing that reload.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Welnovel.Converter.Common.Helpers
{
    /// <summary>
    /// Wraps the column index so the storage indexer does not clash with List's int indexer.
    /// </summary>
    public class DataGridColumnIndex
    {
        /// <summary>
        /// The column's position in DataGrid.Columns, matched against ColumnStorage.Index.
        /// </summary>
        public int Value
        {
            get;
            set;
        }
    }

    [Serializable]
    public class ColumnStorage : INotifyPropertyChanged
    {
        private int _displayIndex;
        private ListSortDirection? _sortDirection;
     
        /// <summary>
        /// DataGridLength is stored as its four parts because the XML serializer writes only the
        /// plain properties below.
        /// </summary>
        [XmlIgnore]
        public DataGridLength Width {
            get 
            {
                return new DataGridLength(WValue, WType, WDesiredValue, WDisplayValue);
            }
            set 
            {
                WValue = value.Value;
                WType = value.UnitType;
                WDesiredValue = value.DesiredValue;
                WDisplayValue = value.DisplayValue;
                OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// The four parts of Width that the XML serializer writes in its place; setting them
        /// directly raises no change notice, only the Width setter does.
        /// </summary>
        public double WDisplayValue { get; set;}
        public double WDesiredValue { get; set; }
        public DataGridLengthUnitType WType { get; set; }
        public double WValue { get; set; }

        public int DisplayIndex {
            get { return _displayIndex; }
            set 
            {
                _displayIndex = value;
                OnPropertyChanged("DisplayIndex");
            }
        }

        public ListSortDirection? SortDirection {
            get { return _sortDirection; }
            set
            {
                _sortDirection = value;
                OnPropertyChanged("SortDirection");
            }
        }
        /// <summary>
        /// Position in DataGrid.Columns of the column this entry belongs to; GridColumnsStorage
        /// finds entries by it, not by their place in the list.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Keeps the listeners, such as bindings, out of binary serialization; the XML serializer
        /// does not write events either.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [Serializable]
    public class GridColumnsStorage : List<ColumnStorage> 
    {
        /// <summary>
        /// Looks up by column Index, not list position, and adds a default entry when none exists,
        /// so the getter can grow the list.
        /// </summary>
        public ColumnStorage this[DataGridColumnIndex index]
        {
            get 
            {
                // Linear search; if two entries share an Index, the first one wins.
                var result = this.FirstOrDefault(cs => cs.Index == index.Value);
                if(result == null)
                {
                    result = new ColumnStorage() { Index = index.Value };
                    Add(result);
                }
                return result;
            }
        }
        /// <summary>
        /// Run-time link back to the grid, used to clear its bindings on reload; the XML serializer
        /// writes only the items of a collection type, so this is not stored.
        /// </summary>
        public DataGrid DataGrid { get; set; }
    }

    public static class StringSerializer
    {
        public static T Deserialize<T>(string source)
        {
            // Null or empty text and any parse failure both give default(T); callers must handle
            // null.
            if (string.IsNullOrEmpty(source)) return default(T);
            var xs = new XmlSerializer(typeof(T));

            try
            {
                // The reader neither processes a DTD nor resolves external references, so the
                // parse reads only the given text.
                using (var stringReader = new StringReader(source))
                using (var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (T)xs.Deserialize(xmlReader);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static String Serialize<T>(T source)
        {
            // A StringWriter reports UTF-16, so the XML declaration written here names that
            // encoding.
            var xs = new XmlSerializer(typeof(T));
            var builder = new System.Text.StringBuilder();
            using (var stringWriter = new StringWriter(builder))
            {
                xs.Serialize(stringWriter, source);
            }
            return builder.ToString();
        }
    }

    public class DataGridStorage
    {
        /// <summary>
        /// Attached properties that bind a DataGrid's column widths and order to a string user
        /// setting named by StorageName.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.RegisterAttached("Settings", typeof(ApplicationSettingsBase), typeof(DataGridStorage), new FrameworkPropertyMetadata(null, SettingsChanged));
        /// <summary>
        /// One storage per storage name; loading a name again replaces its entry, and only entries
        /// in this map are written when settings save.
        /// </summary>
        private static readonly Dictionary<string, GridColumnsStorage> Storages = new Dictionary<string, GridColumnsStorage>();
        public static readonly DependencyProperty StorageNameProperty = DependencyProperty.RegisterAttached("StorageName", typeof(string), typeof(DataGridStorage), new FrameworkPropertyMetadata(null, StorageNameChanged)); 
        public static readonly DependencyProperty PreSortedColumnProperty = DependencyProperty.RegisterAttached("PreSortedColumn", typeof(string), typeof(DataGridStorage), new PropertyMetadata(null));

        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null) return;

            var oldSettings = e.OldValue as ApplicationSettingsBase;
            if(oldSettings != null) 
            {
                oldSettings.SettingsSaving -= SettingsSaving;
                oldSettings.PropertyChanged -= GridSettingsChanged;
            }

            var settings = e.NewValue as ApplicationSettingsBase;
            if(settings != null) 
            {
                settings.SettingsSaving += SettingsSaving;
                settings.PropertyChanged += GridSettingsChanged;
            }

            // Re-runs loading with the current storage name, since the name may have been set
            // before the settings.
            StorageNameChanged(d, new DependencyPropertyChangedEventArgs(StorageNameProperty, "", dataGrid.GetValue(StorageNameProperty)));
        }

        /// <summary>
        /// These static Get/Set pairs let XAML use Settings and StorageName as attached properties
        /// on a DataGrid.
        /// </summary>
        public static void SetSettings(DataGrid dataGrid, ApplicationSettingsBase value)
        {
            dataGrid.SetValue(SettingsProperty, value);
        }

        public static ApplicationSettingsBase GetSettings(DataGrid dataGrid)
        {
            return (ApplicationSettingsBase)dataGrid.GetValue(SettingsProperty);
        }

        public static void SetStorageName(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(StorageNameProperty, value);
        }

        public static string GetStorageName(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(StorageNameProperty);
        }

        /// <summary>
        /// True only while SettingsSaving writes storages; GridSettingsChanged and
        /// StorageNameChanged return at once while it is set.
        /// </summary>
        static bool _isSaving;
        private static void StorageNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Loading needs both a name and settings, so whichever of the two attached properties
            // is set second does the work, reaching this method either directly or through
            // SettingsChanged.
            var tableName = (string)e.NewValue;
            if (string.IsNullOrEmpty(tableName)) return;
            // Skips reloading while settings are being written, as each write raises
            // PropertyChanged.
            if (_isSaving) return;
            var dataGrid = d as DataGrid;
            if (dataGrid == null) return;
            var settings = dataGrid.GetSettings();
            if (settings == null) return;
            if (e.NewValue == null) return;
            // The setting is created at run time as a user-scoped string, so no designer-declared
            // property is needed.
            if(settings.Properties[tableName] == null) {
                // The default value is empty text, so a name that was never saved reads as "" and
                // loads an empty storage.
                settings.Properties.Add(new SettingsProperty(
                                            tableName, typeof(string),
                                            settings.Providers["LocalFileSettingsProvider"], false,
                                            "", SettingsSerializeAs.String,
                                            new SettingsAttributeDictionary {{typeof (UserScopedSettingAttribute), new UserScopedSettingAttribute()}}, false, false));
            }

            // A value that is not a string also becomes empty text.
            var oldData = settings[tableName] as string ?? "";
            // A missing or unreadable setting starts an empty storage.
            var gridStorage = StringSerializer.Deserialize<GridColumnsStorage>(oldData) ?? new GridColumnsStorage();
            // Linked so that GridSettingsChanged can later find the grid to clear and reload.
            gridStorage.DataGrid = dataGrid;
            Storages[tableName] = gridStorage;
            // If the grid is already loaded, its columns exist now; otherwise binding waits for
            // Loaded, which also rebinds every time the grid is loaded again.
            if (dataGrid.IsLoaded)
            {
                SubscribeDataGrid(dataGrid, gridStorage);
            }
            // A new delegate is made each call, so the -= does not remove a handler added by an
            // earlier call; each call adds one more Loaded handler.
            RoutedEventHandler dataGridOnLoaded = (sender, args) => SubscribeDataGrid(sender as DataGrid, gridStorage);
            dataGrid.Loaded -= dataGridOnLoaded;
            dataGrid.Loaded += dataGridOnLoaded;
        }

        public static void SetPreSortedColumn(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(PreSortedColumnProperty, value);
        }

        public static string GetPreSortedColumn(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(PreSortedColumnProperty);
        }

        private static void GridSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            GridColumnsStorage gridColumnsStorage;
            if (_isSaving) return;
            // Only names that a grid has loaded are acted on; PropertyChanged for any other
            // setting is ignored.
            if (!Storages.TryGetValue(e.PropertyName, out gridColumnsStorage)) return;
            if (gridColumnsStorage == null) return;            
            // Bindings are cleared first, so the columns are not left tied to entries of the
            // storage about to be replaced.
            UnSubscribeDataGrid(gridColumnsStorage.DataGrid);
            // An outside change to the setting reloads the storage from the new value.
            StorageNameChanged(gridColumnsStorage.DataGrid, new DependencyPropertyChangedEventArgs(StorageNameProperty, null, e.PropertyName));
        }

        /// <summary>
        /// Runs inside the settings object's SettingsSaving, so the written values are part of the
        /// save that raised it.
        /// </summary>
        private static void SettingsSaving(object sender, CancelEventArgs e)
        {
            // An exception from any write ends the remaining writes and goes no further than this
            // method.
            try
            {
                var settings = sender as ApplicationSettingsBase;
                if (settings == null) return;
                // Set before writing, because each assignment below raises PropertyChanged; the
                // finally clears it even when a write throws.
                _isSaving = true;
                try
                {
                    foreach (var d in Storages)
                    {
                        settings[d.Key] = StringSerializer.Serialize(d.Value);
                    }
                }
                finally
                {
                    _isSaving = false;
                }
            }
            catch
            {
                
            }
        }
        
        /// <summary>
        /// Missing entries are created by the GridColumnsStorage indexer, so afterwards every
        /// column has an entry in the storage.
        /// </summary>
        private static void SubscribeDataGrid(DataGrid dataGrid, GridColumnsStorage gridColumnsStorage)
        {
            // Columns are taken last to first.
            foreach (var column in dataGrid.Columns.Reverse())
            {
                // Entries are keyed by the column's position in Columns, so reordering columns in
                // XAML maps old settings onto other columns.
                var columnSettings = gridColumnsStorage[new DataGridColumnIndex{Value = dataGrid.Columns.IndexOf(column)}];
                // Clamps a stored index to the current column count, as DataGrid rejects a
                // DisplayIndex past the last column.
                columnSettings.DisplayIndex = Math.Min(dataGrid.Columns.Count - 1, columnSettings.DisplayIndex);
                
                // TwoWay with a PropertyChanged trigger: binding first pushes the stored width
                // into the column, then each user resize writes the new width back into the entry
                // at once, ready for the next save.
                var widthBinding = new Binding("Width")
                {
                    Source = columnSettings,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, widthBinding);
                // Display order works the same way; with 5 columns, a stored DisplayIndex of 7 was
                // clamped above to 4 before this first push.
                var displayIndexBinding = new Binding("DisplayIndex")
                {
                    Source = columnSettings,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                BindingOperations.SetBinding(column, DataGridColumn.DisplayIndexProperty, displayIndexBinding);
            }

            var prestoredColumn = dataGrid.Columns.FirstOrDefault(c => c.SortDirection != null);
        }

        /// <summary>
        /// Clears bindings only; the ColumnStorage entries keep their last values in Storages until
        /// replaced. A failure on one column does not stop the loop over the others.
        /// </summary>
        private static void UnSubscribeDataGrid(DataGrid dataGrid)
        {
            foreach (var column in dataGrid.Columns)
            {
                try
                {
                    BindingOperations.ClearBinding(column, DataGridColumn.WidthProperty);
                    BindingOperations.ClearBinding(column, DataGridColumn.SortDirectionProperty);
                    BindingOperations.ClearBinding(column, DataGridColumn.DisplayIndexProperty);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Shortcuts for reading the DataGridStorage attached properties.
    /// </summary>
    static class DataGridExtension
    {
        /// <summary>
        /// The default view of ItemsSource, which is the view that sorting and filtering act on.
        /// </summary>
        public static ICollectionView GetView(this DataGrid dataGrid)
        {
            return CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
        }

        /// <summary>
        /// Unlike DataGridStorage.GetSettings, which casts, this uses as, so a value of another
        /// type reads as null; StorageNameChanged calls this form.
        /// </summary>
        public static ApplicationSettingsBase GetSettings(this DataGrid dataGrid)
        {
            return dataGrid.GetValue(DataGridStorage.SettingsProperty) as ApplicationSettingsBase;
        }

        public static string StorageName(this DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(DataGridStorage.StorageNameProperty);
        }
       
        public static string PrestoredColumn(this DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(DataGridStorage.PreSortedColumnProperty);
        }
    }
}
