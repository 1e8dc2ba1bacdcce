/*
 * Shares column width, display order and visibility among every DataGrid that has this storage set
 * through the attached Storage property. Setting that property hooks the grid's Loaded and
 * Unloaded events, so the grid is subscribed only while it is loaded. Subscribing binds each
 * column's Width, and usually its Visibility, to the ColumnStorages entry for the column's id, and
 * applies the stored display index. A column reorder in one grid is written into ColumnStorages
 * and copied to the other subscribed grids, and selecting rows in one grid clears the selection in
 * the others. Columns can opt out of stored visibility, or take their visibility from a scheduler
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
  public class SequenceStorage : NotifyPropertyChanged
  {
    #region Private Fields

    /// <summary>
    /// Grids that are currently subscribed. This list is used to copy column order and to clear
    /// selection across grids, and to find the grid that owns a changed column collection. Every
    /// subscribe is preceded by an unsubscribe, so a grid is listed once.
    /// </summary>
    private readonly List<DataGrid> _subscribers = new List<DataGrid>();

    /// <summary>
    /// Per-column state, indexed by the id string from ColumnId.GetColumnId. The Width and
    /// Visibility binding paths built in BindColumn use the same id inside their indexer.
    /// </summary>
    private ColumnStorages _columnStorages = new ColumnStorages();

    #endregion 

    /// <summary>
    /// Internal. Within the shown code, SequenceStorageManager creates an instance when none can be
    /// read from the profile.
    /// </summary>
    internal SequenceStorage()
    {
    }

    #region Properties
    public ColumnStorages ColumnStorages
    {
      get { return _columnStorages; }
      set { SetProperty(ref _columnStorages, value, "ColumnStorages"); }
    }

    #endregion 

    #region Attached Properties

    /// <summary>
    /// Attached to a column. When it is true, BindColumn does not bind the column's Visibility and
    /// UnBindColumn does not clear it, so that column's visibility is neither stored nor restored.
    /// </summary>
    public static readonly DependencyProperty StorageVisibilityDisabledProperty =
DependencyProperty.RegisterAttached("StorageVisibilityDisabled", typeof(bool), typeof(SequenceStorage), new PropertyMetadata(false));

    public static void SetStorageVisibilityDisabled(DependencyObject element, bool value)
    {
      element.SetValue(StorageVisibilityDisabledProperty, value);
    }

    public static bool GetStorageVisibilityDisabled(DependencyObject element)
    {
      return (bool)element.GetValue(StorageVisibilityDisabledProperty);
    }

    /// <summary>
    /// Attached to a column. A non-empty value names a property under
    /// Profile.SchedulerManager.Scheduler.Settings, and the column's Visibility is then bound to
    /// that setting through BooleanToVisibilityConverter instead of to ColumnStorages.
    /// </summary>
    public static readonly DependencyProperty SchedulerSettingsVisibilityPathProperty =
DependencyProperty.RegisterAttached("SchedulerSettingsVisibilityPath", typeof(string), typeof(SequenceStorage), new PropertyMetadata(null));

    public static void SetSchedulerSettingsVisibilityPath(DependencyObject element, string value)
    {
      element.SetValue(SchedulerSettingsVisibilityPathProperty, value);
    }

    public static string GetSchedulerSettingsVisibilityPath(DependencyObject element)
    {
      return (string)element.GetValue(SchedulerSettingsVisibilityPathProperty);
    }

    /// <summary>
    /// Attaching a storage to a DataGrid through this property is what wires the grid up;
    /// StorageChanged handles each assignment.
    /// </summary>
    public static readonly DependencyProperty StorageProperty =
      DependencyProperty.RegisterAttached("Storage", typeof(SequenceStorage), typeof(SequenceStorage),
        new FrameworkPropertyMetadata(null, StorageChanged));

    /// <summary>
    /// Only DataGrid targets are handled; other elements keep the value, but nothing is wired. The
    /// old storage releases the grid before the new storage takes it. Setting null only
    /// unsubscribes the grid and leaves the Loaded and Unloaded handlers in place; those handlers
    /// then find no storage.
    /// </summary>
    private static void StorageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var target = d as DataGrid;

      if (target == null)
        {
          return;
        }

      var old = e.OldValue as SequenceStorage;

      if (old != null)
        {
          old.UnSubscribeDataGrid(target);
        }

      var storage = e.NewValue as SequenceStorage;

      if (storage == null)
        {
          return;
        }

      // The grid binds to its current storage on every Loaded and is released on Unloaded.
      target.Loaded -= DataGridLoaded;
      target.Loaded += DataGridLoaded;
      target.Unloaded -= DataGridUnloaded;
      target.Unloaded += DataGridUnloaded;

      // A grid that is already loaded will not raise Loaded for this assignment, so it is
      // subscribed here instead. The unsubscribe first keeps the grid from being listed twice.
      if (target.IsLoaded)
        {
          storage.UnSubscribeDataGrid(target);
          storage.SubscribeDataGrid(target);
        }
    }

    /// <summary>
    /// The storage is read when the event fires, so the grid always joins whichever storage is
    /// attached at that moment. Because Loaded can fire again, the unsubscribe comes before the
    /// subscribe to keep a single entry and a single set of handlers.
    /// </summary>
    private static void DataGridLoaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = (DataGrid)sender;
      var storage = GetStorage(dataGrid);
      if (storage == null)
        {
          return;
        }

      storage.UnSubscribeDataGrid(dataGrid);
      storage.SubscribeDataGrid(dataGrid);
    }

    private static void DataGridUnloaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = (DataGrid)sender;
      var storage = GetStorage(dataGrid);
      if (storage != null)
        {
          storage.UnSubscribeDataGrid(dataGrid);
        }
    }

    /// <summary>
    /// Each -= comes before its += so that handlers stay single after repeated subscribes. After
    /// the handlers are attached, the existing columns are bound to storage.
    /// </summary>
    private void SubscribeDataGrid(DataGrid dataGrid)
    {
      _subscribers.Add(dataGrid);
      dataGrid.Columns.CollectionChanged -= DataGridColumnsCollectionChanged;
      dataGrid.Columns.CollectionChanged += DataGridColumnsCollectionChanged;
      dataGrid.ColumnDisplayIndexChanged -= DataGridDisplayIndexChanged;
      dataGrid.ColumnDisplayIndexChanged += DataGridDisplayIndexChanged;

      dataGrid.SelectionChanged -= DataGridSelectionChanged;
      dataGrid.SelectionChanged += DataGridSelectionChanged;

      BindColumns(dataGrid, dataGrid.Columns);
    }

    /// <summary>
    /// Only changes that add items clear the other grids. UnselectAll raises SelectionChanged on
    /// those grids with nothing added, and this check stops that from cascading back.
    /// </summary>
    private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      if (e.AddedItems.Count == 0)
        {
          return;
        }

      foreach (var dataGrid in _subscribers.Where(s => s != sender))
        {
          dataGrid.UnselectAll();
        }
    }

    /// <summary>
    /// Detaches all three handlers and clears the column bindings, which is the reverse of
    /// SubscribeDataGrid and BindColumns.
    /// </summary>
    private void UnSubscribeDataGrid(DataGrid dataGrid)
    {
      _subscribers.Remove(dataGrid);
      dataGrid.Columns.CollectionChanged -= DataGridColumnsCollectionChanged;
      dataGrid.ColumnDisplayIndexChanged -= DataGridDisplayIndexChanged;
      dataGrid.SelectionChanged -= DataGridSelectionChanged;
      UnBindColumns(dataGrid.Columns);
    }

    /// <summary>
    /// First records the display index of every column in the reordered grid into ColumnStorages.
    /// Then, for each other subscribed grid, its handler is detached while indexes are applied, so
    /// the copied moves are not recorded again and bounced back; finally re-attaches the handler
    /// even if something throws.
    /// </summary>
    private void DataGridDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
    {
      var dataGrid = sender as DataGrid;
      if (dataGrid == null)
        {
          return;
        }

      foreach (var column in dataGrid.Columns)
        {
          ColumnStorages[ColumnId.GetColumnId(column)].DisplayIndex = column.DisplayIndex;
        }

      foreach (var item in _subscribers.Where(s => !Equals(s, dataGrid)))
        {
          item.ColumnDisplayIndexChanged -= DataGridDisplayIndexChanged;
          try
            {
              // Columns are applied in ascending display order. Each target index is clamped to
              // the other grid's own column count: a source index of 7 in a grid with 5 columns
              // becomes 4.
              foreach (var column in dataGrid.Columns.OrderBy(c => c.DisplayIndex))
                {
                  // Columns are matched by id, and a column that the other grid lacks is skipped.
                  var match = item.Columns.FirstOrDefault(c => ColumnId.GetColumnId(c) == ColumnId.GetColumnId(column));
                  if (match != null)
                    {
                      try
                        {
                          match.DisplayIndex = Math.Min(Math.Max(0, column.DisplayIndex), item.Columns.Count - 1);
                        }
                      catch (System.Exception exception)
                        {
                          // A failure on one column is logged, and the remaining columns and grids
                          // are still processed.
                          EventsLogger.Error(this, exception, "{5c274c37-0cfa-4ea3-a23f-087c3ac3ae7e}");
                        }
                    }
                }
            }
          finally
            {
              item.ColumnDisplayIndexChanged += DataGridDisplayIndexChanged;
            }
        }
    }

    public static void SetStorage(DependencyObject element, SequenceStorage value)
    {
      element.SetValue(StorageProperty, value);
    }

    public static SequenceStorage GetStorage(DependencyObject element)
    {
      return (SequenceStorage)element.GetValue(StorageProperty);
    }

    /// <summary>
    /// The owning grid is found by comparing each subscriber's Columns with the sender. Every
    /// column in that collection is then bound again, not only the columns that were added.
    /// </summary>
    private void DataGridColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      var dataGrid = _subscribers.FirstOrDefault(s => Equals(s.Columns, sender));

      BindColumns(dataGrid, sender as IEnumerable<DataGridColumn>);
    }

    private void BindColumns(DataGrid dataGrid, IEnumerable<DataGridColumn> columns)
    {
      // Each column is paired with its ColumnStorages entry and bound in descending order of the
      // stored DisplayIndex, so the last stored position is placed first. The indexer is read for
      // every column, including the columns that BindColumn will skip.
      foreach (var kv in from c in columns select new KeyValuePair<DataGridColumn, ColumnStorage>(c, ColumnStorages[ColumnId.GetColumnId(c)]) into kv orderby kv.Value.DisplayIndex descending select kv)
    {
      BindColumn(dataGrid, kv.Key, kv.Value);
    }
    }

    private void UnBindColumns(IEnumerable<DataGridColumn> columns)
    {
      foreach (var column in columns)
      {
        UnBindColumn(column);
      }
    }

    private void UnBindColumn(DataGridColumn column)
    {
      BindingOperations.ClearBinding(column, DataGridColumn.WidthProperty);
      BindingOperations.ClearBinding(column, DataGridColumn.DisplayIndexProperty);

      // Visibility is cleared only when BindColumn would have set it, which is when storage of
      // visibility is not disabled.
      if (!(bool)column.GetValue(StorageVisibilityDisabledProperty))
        {
          BindingOperations.ClearBinding(column, DataGridColumn.VisibilityProperty);
        }
    }

    private void BindColumn(DataGrid dataGrid, DataGridColumn column, ColumnStorage storage)
    {
      // Columns that ColumnId marks as custom-storable are left untouched.
      if (column == null || ColumnId.GetIsCustomStorable(column))
        {
          return;
        }

      string columnId = ColumnId.GetColumnId(column);

      if (storage == null)
        {
          return;
        }

      // The display name comes from the ColumnName attached property; if that is empty, the header
      // is used, but only when the header is a string.
      storage.Name = column.GetValue(ColumnId.ColumnNameProperty) as string;
      if (string.IsNullOrEmpty(storage.Name))
        {
          storage.Name = column.Header as string;
        }
      storage.IsInitialized = true;

      // On the first binding, the column's own Visibility and Width seed the storage. After that
      // the stored values reach the column through the bindings below.
      if (storage.IsFirstTimeStorage)
        {
          storage.Visibility = column.Visibility;
          storage.Width = column.Width;
          storage.IsFirstTimeStorage = false;
        }

      string visibilityPath = (string)column.GetValue(SchedulerSettingsVisibilityPathProperty);

      if (!string.IsNullOrEmpty(visibilityPath))
        {
          // Profile is read dynamically. When a visibility path is set, the getter and setter
          // placed on the storage read and write the scheduler's UseInstrumentMethod setting.
          dynamic profile = ProfileStorage.Instance.Profile;
          if (profile != null)
            {
              var scheduler =
                profile.SchedulerManager as Model.SchedulerManager;

              storage.VisibilityGetter = () => scheduler.Scheduler.Settings.UseInstrumentMethod ? Visibility.Visible : Visibility.Collapsed;
              storage.VisibilitySetter = visibility => scheduler.Scheduler.Settings.UseInstrumentMethod = visibility == Visibility.Visible;
            }
        }

      // Two-way with PropertyChanged as the trigger, so every width change made on the column,
      // such as a drag resize, is written into storage at once.
      var widthBinding = new Binding(string.Format("ColumnStorages[{0}].Width", columnId))
      {
        Source = this,
        Mode = BindingMode.TwoWay,
        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
      };

      BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, widthBinding);

      // The handler is detached while the stored index is applied, so this restore is not taken as
      // a user reorder that would be written back and copied to other grids. Example: a stored 9
      // with 6 columns becomes 5.
      dataGrid.ColumnDisplayIndexChanged -= DataGridDisplayIndexChanged;

      try
        {
          column.DisplayIndex = Math.Min(storage.DisplayIndex, dataGrid.Columns.Count - 1);
        }
      finally
        {
          dataGrid.ColumnDisplayIndexChanged += DataGridDisplayIndexChanged;
        }

      if (!(bool)column.GetValue(StorageVisibilityDisabledProperty))
        {
          Binding visibilityBinding;
          // A column with a visibility path follows that scheduler setting through
          // BooleanToVisibilityConverter; any other column binds two-way to its stored Visibility.
          if (!string.IsNullOrEmpty(visibilityPath))
            {
              visibilityBinding = new Binding(string.Format("Profile.SchedulerManager.Scheduler.Settings.{0}", visibilityPath))
              {
                Source = ProfileStorage.Instance,
                Converter = new BooleanToVisibilityConverter()
              };
            }
          else
            {
              visibilityBinding = new Binding(string.Format("ColumnStorages[{0}].Visibility", columnId))
              {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
              };
            }

          BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, visibilityBinding);
        }
    }
    #endregion
  }
}
