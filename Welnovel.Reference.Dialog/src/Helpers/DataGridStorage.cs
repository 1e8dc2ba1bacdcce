/*
 * Saves each DataGrid's column widths, display order and sort direction into an application
 * settings object, one string setting per storage name. For ExternalColumn columns it also saves
 * visibility. Once both Settings and StorageName are attached to a grid, the saved XML is loaded
 * into a GridColumnsStorage, which is kept in a static dictionary keyed by storage name. When the
 * grid is loaded, two-way bindings tie each column to its ColumnStorage entry. When the settings
 * save, every dictionary entry is serialized back into its setting, and when such a setting
 * changes at any other time the grid is unbound and reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Reference.Dialog.Helpers
{
    public class DataGridStorage
    {
        /// <summary>
        /// True only while SettingsSaving runs. Writing settings[key] there raises PropertyChanged,
        /// and without this flag GridSettingsChanged would unbind and reload every grid in the
        /// middle of the save.
        /// </summary>
        private static bool _isSaving;

        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.RegisterAttached("Settings",
            typeof(ApplicationSettingsBase),
            typeof(DataGridStorage),
            new FrameworkPropertyMetadata(null, SettingsChanged));

        /// <summary>
        /// Moves the saving and change handlers from the old settings object to the new one, then
        /// replays the current storage name. The grid therefore loads whichever of Settings or
        /// StorageName is set last, because StorageNameChanged returns early while either one is
        /// missing.
        /// </summary>
        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid == null)
                return;

            var oldSettings = e.OldValue as ApplicationSettingsBase;
            if (oldSettings != null)
            {
                oldSettings.SettingsSaving -= SettingsSaving;
                oldSettings.PropertyChanged -= GridSettingsChanged;
            }

            var newSettings = e.NewValue as ApplicationSettingsBase;
            if (newSettings != null)
            {
                newSettings.SettingsSaving += SettingsSaving;
                newSettings.PropertyChanged += GridSettingsChanged;
            }

            StorageNameChanged(d, new DependencyPropertyChangedEventArgs(StorageNameProperty, "", dataGrid.GetValue(StorageNameProperty)));
        }
        
        public static void SetSettings(DataGrid dataGrid, ApplicationSettingsBase value)
        {
            dataGrid.SetValue(SettingsProperty, value);
        }

        /// <summary>
        /// Casts directly, so a value that is not a settings object throws here, while
        /// DataGridExtension.GetSettings returns null for it.
        /// </summary>
        public static ApplicationSettingsBase GetSettings(DataGrid dataGrid)
        {
            return (ApplicationSettingsBase) dataGrid.GetValue(SettingsProperty);
        }

        public static readonly DependencyProperty StorageNameProperty =
            DependencyProperty.RegisterAttached("StorageName",
            typeof(string),
            typeof(DataGridStorage),
            new FrameworkPropertyMetadata(null, StorageNameChanged));

        public static void SetStorageName(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(StorageNameProperty, value);
        }

        public static string GetStorageName(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(StorageNameProperty);
        }

        /// <summary>
        /// Loads the layout for a new storage name: deserializes the setting's XML, records it in
        /// Storages and binds the columns, either now or when the grid loads. A missing, empty or
        /// unreadable value gives an empty GridColumnsStorage. A null name is ignored, but an empty
        /// name throws.
        /// </summary>
        private static void StorageNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (_isSaving)
                return;

            var dataGrid = d as DataGrid;
            if (dataGrid == null)
                return;

            var settings = dataGrid.GetSettings();
            if (settings == null)
                return;

            if (e.NewValue == null)
                return;
            
            var storageName = (string)e.NewValue;
            if (string.IsNullOrEmpty(storageName))
                throw new Exception("Storage name is empty.");

            // Registers the name at run time as a user-scoped string with the
            // LocalFileSettingsProvider and an empty default, so the read below finds a property
            // and a new name starts empty.
            if (settings.Properties[storageName] == null)
                settings.Properties.Add(new SettingsProperty(storageName, typeof(string), settings.Providers["LocalFileSettingsProvider"], false, "", SettingsSerializeAs.String, new SettingsAttributeDictionary { { typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute() } }, false, false));

            var storageData = (string)settings[storageName];

            var gridStorage = StringSerializer.Deserialize<GridColumnsStorage>(storageData) ?? new GridColumnsStorage();
            gridStorage.DataGrid = dataGrid;
            // A second grid that uses the same storage name replaces the earlier entry, so only
            // the last grid's layout is written on save.
            Storages[storageName] = gridStorage;

            // A grid that is already loaded gets its columns bound at once; otherwise the Loaded
            // handler below does the binding.
            if (dataGrid.IsLoaded)
                SubscribeDataGrid(dataGrid, gridStorage);

            RoutedEventHandler handler = (sender, args) =>
                SubscribeDataGrid(sender as DataGrid, gridStorage);
            dataGrid.Loaded -= handler;
            dataGrid.Loaded += handler;
        }

        public static readonly DependencyProperty PreSortedColumnProperty =
            DependencyProperty.RegisterAttached("PreSortedColumn",
            typeof (string),
            typeof (DataGridStorage));

        public static void SetPreSortedColumn(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(PreSortedColumnProperty, value);
        }

        public static string GetPreSortedColumn(DataGrid dataGrid)
        {
            return (string) dataGrid.GetValue(PreSortedColumnProperty);
        }

        /// <summary>
        /// Runs when a settings property changes outside a save. If the property name is a known
        /// storage, the grid's bindings and sort are cleared and its layout is rebuilt from the
        /// setting's new value.
        /// </summary>
        private static void GridSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            GridColumnsStorage gridStorage;
            if (_isSaving)
                return;
            if (!Storages.TryGetValue(e.PropertyName, out gridStorage))
                return;

            if (gridStorage == null)
                return;

            UnSubscribeDataGrid(gridStorage.DataGrid);
            StorageNameChanged(gridStorage.DataGrid, new DependencyPropertyChangedEventArgs(StorageNameProperty, null, e.PropertyName));
        }
        
        /// <summary>
        /// Holds one entry per storage name for the whole process, across all grids and settings
        /// objects. Each key is also the name of the settings property that stores the entry.
        /// </summary>
        private static readonly Dictionary<string, GridColumnsStorage> Storages = new Dictionary<string, GridColumnsStorage>();

        /// <summary>
        /// Writes every recorded storage into the saving settings object as XML before the object
        /// saves. The flag is reset in finally, so a failed write does not leave later reloads
        /// switched off.
        /// </summary>
        private static void SettingsSaving(object sender, CancelEventArgs e)
        {
            var settings = sender as ApplicationSettingsBase;
            if (settings == null)
                return;

            _isSaving = true;
            try
            {
                foreach (var gridData in Storages)
                    settings[gridData.Key] = StringSerializer.Serialize(gridData.Value);
            } finally
            {
                _isSaving = false; 
            }
        }

        /// <summary>
        /// For each column, looks up its ColumnStorage entry by header and creates one if it is
        /// missing. It binds width, display index and sort direction two-way to that entry and caps
        /// the maximum width from the grid's ActualWidth. Last, it applies the first sorted column
        /// to the collection view.
        /// </summary>
        private static void SubscribeDataGrid(DataGrid dataGrid, GridColumnsStorage gridColumnsStorage)
        {
            DataGridColumn sortColumn = null;

            if (!gridColumnsStorage.Any(gcs => gcs.SortDirection != null))
            {
                // Used only when no saved entry has a sort direction: the column whose header
                // equals PreSortedColumn starts ascending.
                sortColumn = dataGrid.Columns.FirstOrDefault(dgc => (string)dgc.Header == (string)dataGrid.GetValue(PreSortedColumnProperty));
                if (sortColumn != null)
                    sortColumn.SortDirection = ListSortDirection.Ascending;
            }
            foreach (var dataGridColumn in dataGrid.Columns.Reverse())
            {
                // Entries are keyed by header text, so headers must be strings, since any other
                // type fails the cast. Two columns with the same header share one entry.
                var columnStorage = gridColumnsStorage[(string)dataGridColumn.Header];
                
                // The preset sort is written into the entry too, because the two-way binding set
                // below copies the entry's value onto the column and would otherwise reset the
                // sort to null.
                if (sortColumn == dataGridColumn) 
                    columnStorage.SortDirection = ListSortDirection.Ascending;
                // Clamps a saved index that is past the current column count; for example, a saved
                // 7 with 5 columns becomes 4.
                columnStorage.DisplayIndex = Math.Min(dataGrid.Columns.Count - 1, columnStorage.DisplayIndex);

                var widthBinding = new Binding("Width") { Source = columnStorage, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(dataGridColumn, DataGridColumn.WidthProperty, widthBinding);

                // MaxColumnWidthConverter sets the limit to the grid's width minus 50, so a width
                // of 600 gives 550. This binding is one-way.
                var maxWidthBinding = new Binding("ActualWidth") { Source = dataGrid, Converter = new MaxColumnWidthConverter() };
                BindingOperations.SetBinding(dataGridColumn, DataGridColumn.MaxWidthProperty, maxWidthBinding);
                
                var displayIndexBinding = new Binding("DisplayIndex") { Source = columnStorage, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(dataGridColumn, DataGridColumn.DisplayIndexProperty, displayIndexBinding);

                var sortDirectionBinding = new Binding("SortDirection") { Source = columnStorage, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(dataGridColumn, DataGridColumn.SortDirectionProperty, sortDirectionBinding);
                
                // Only ExternalColumn instances have their visibility saved; other columns keep
                // whatever visibility they are given.
                if (dataGridColumn is ExternalColumn)
                {
                    var visibilityBinding = new Binding("Visibility") { Source = columnStorage, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                    BindingOperations.SetBinding(dataGridColumn, DataGridColumn.VisibilityProperty, visibilityBinding);
                }
            }
            
            // Only the first column that has a direction adds a SortDescription, using its
            // SortMemberPath. Any other columns with a direction stay marked but are not applied
            // to the view.
            var dataGridColumnNeedSort = dataGrid.Columns.FirstOrDefault(c => c.SortDirection != null);
            if (dataGridColumnNeedSort == null)
                return;

            var view = dataGrid.GetView();
            if (view != null)
                view.SortDescriptions.Add(new SortDescription(dataGridColumnNeedSort.SortMemberPath, (ListSortDirection)dataGridColumnNeedSort.SortDirection));
        }

        /// <summary>
        /// Clears the view's sort descriptions and the width, sort-direction and display-index
        /// bindings, and ignores any exception. The max-width and visibility bindings stay in place
        /// until SubscribeDataGrid replaces them.
        /// </summary>
        private static void UnSubscribeDataGrid(DataGrid dataGrid)
        {
            try
            {
                var view = dataGrid.GetView();
                if (view != null)
                    view.SortDescriptions.Clear();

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
                        //ignored
                    }
                }
            }
            catch
            {
                //ignored
            }
        }
    }

    /// <summary>
    /// Saved layout of one column, matched by Name. PropertyChanged lets the two-way bindings carry
    /// changes in both directions.
    /// </summary>
    [Serializable]
    public class ColumnStorage : INotifyPropertyChanged
    {
        private int _displayIndex;
        private ListSortDirection? _sortDirection;
        private Visibility _visibility;
        
        /// <summary>
        /// The width is saved through the four W* properties below and rebuilt from them on each
        /// get. XmlIgnore stops the struct from also being written directly.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DataGridLength Width 
        {
            get { return new DataGridLength(WValue, WType, WDesiredValue, WDisplayValue); } 
            set 
            {
                WValue = value.Value;
                WType = value.UnitType;
                WDesiredValue = value.DesiredValue;
                WDisplayValue = value.DisplayValue;
                OnPropertyChanged("Width");
            } 
        }

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                _displayIndex = value;
                OnPropertyChanged("DisplayIndex");
            }
        }

        public ListSortDirection? SortDirection
        {
            get { return _sortDirection; }
            set
            {
                _sortDirection = value; 
                OnPropertyChanged("SortDirection");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Header text of the column; the string indexer of GridColumnsStorage looks entries up by
        /// it.
        /// </summary>
        public string Name { get; set; }
        public double WDisplayValue { get; set; }
        public double WDesiredValue { get; set; }
        
        public DataGridLengthUnitType WType { get; set; }
        public double WValue { get; set; }

        /// <summary>
        /// Keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized] 
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Column entries that are saved as the XML of one settings value. XmlSerializer writes only
    /// the list items of a collection type, so DataGrid is not saved and is set again after each
    /// load.
    /// </summary>
    [Serializable]
    public class GridColumnsStorage : List<ColumnStorage>
    {
        /// <summary>
        /// A header with no entry gets a new one, appended so it is saved on the next
        /// SettingsSaving. The new entry has a zero Auto width, index 0, no sort and Visible.
        /// </summary>
        public ColumnStorage this[string index]
        {
            get
            {
                var existing = this.FirstOrDefault(cs => cs.Name == index);
                if(existing == null)
                {
                    existing = new ColumnStorage { Name = index };
                    Add(existing);
                }
                return existing;
            }
        }

        public DataGrid DataGrid { get; set; }
    }

    internal class MaxColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) - 50;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Nothing is written back to ActualWidth.
            return Binding.DoNothing;
        }
    }
}
