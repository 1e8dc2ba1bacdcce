/*
 * Keeps one ColumnHandler per column Key and grid for each registered DataGrid whose storage type
 * matches the one given at construction. It follows DataGridExtension.RegisteredDataGrid,
 * attaching grids that are added and detaching removed ones, whose handlers are then dropped.
 * Attaching waits for the grid's Initialized event if needed, then also watches the column
 * collection so columns added later are handled. Each keyed column's attached properties are
 * merged into its handler, and the handler's defaults are stored after every merge. Dotted
 * property paths are resolved to handlers by a suffix match on SortMemberPath.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Documents;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class ColumnHandlers
    {
        /// <summary>
        /// Only grids whose DataGridExtension storage equals this value are attached.
        /// </summary>
        private StorageType _storageType;
        /// <summary>
        /// Handlers for all attached grids; AddToControl keeps at most one entry per pair of Key
        /// and DataGrid.
        /// </summary>
        private readonly List<ColumnHandler> _handlers;

        internal ColumnHandlers(StorageType storageType)
        {
            _storageType = storageType;
            _handlers = new List<ColumnHandler>();
            var dataGrids = DataGridExtension.RegisteredDataGrid;
            // Subscribed before existing grids are walked and not removed in this class, so
            // registrations are followed for this object's lifetime.
            dataGrids.CollectionChanged += (sender, args) =>
            {
                // Only one branch runs per change: when NewItems is present, OldItems is not
                // looked at.
                if (args.NewItems != null)
                {
                    foreach (var dataGrid in args.NewItems)
                    {
                        AddToControl((DataGrid)dataGrid);
                    }
                }
                else if (args.OldItems != null)
                {
                    foreach (var dataGrid in args.OldItems)
                    {
                        RemoveFromControl((DataGrid)dataGrid);
                    }
                }
            };
            // Grids registered before this object existed are attached here; AddToControl skips
            // those of another storage type.
            foreach (var dataGrid in dataGrids)
            {
                AddToControl(dataGrid);
            }
        }

        /// <summary>
        /// Switches every matching grid to the #DefaultProfile profile first, then has each handler
        /// restore its stored defaults. Any exception is logged and swallowed, so the handlers
        /// after the one that threw are not restored.
        /// </summary>
        public void RestoreDefaultValues()
        {
            try
            {
                foreach (var dataGrid in DataGridExtension.RegisteredDataGrid)
                {
                    if (DataGridExtension.GetStorage(dataGrid) == _storageType)
                    {
                        DataGridExtension.SetActiveProfile(dataGrid, "#DefaultProfile");
                    }
                }
                foreach (var handler in _handlers)
                {
                    handler.RestoreDefaultValues();
                }
            }
            catch (System.Exception exc)
            {
                StaticLog.Log(exc, false);
            }
        }

        public void RemoveFromControl(DataGrid dataGrid)
        {
            dataGrid.Columns.CollectionChanged -= ColumnsCollectionChanged;
            dataGrid.PreviewMouseDown -= dataGrid_PreviewMouseDown;
            // ToList takes a snapshot of the matches, so removing from _handlers does not change
            // the sequence being enumerated.
            foreach (var handler in _handlers.Where(a=>a.DataGrid==dataGrid).ToList())
            {
                handler.UnSubscribeAll();
                _handlers.Remove(handler);
            }
        }

        /// <summary>
        /// Columns are read only once the grid is initialized; until then the work is deferred to
        /// DataGridInitialized.
        /// </summary>
        public void AddToControl(DataGrid dataGrid)
        {
            if (DataGridExtension.GetStorage(dataGrid) != _storageType) return;
            if (dataGrid.IsInitialized)
            {
                InternalAddToControl(dataGrid);
            }
            else
            {
                // Removing before adding keeps a single subscription if AddToControl runs more
                // than once before initialization.
                dataGrid.Initialized -= DataGridInitialized;
                dataGrid.Initialized += DataGridInitialized;
            }
        }

        void DataGridInitialized(object sender, EventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            // Unsubscribes first, so this runs once per grid.
            dataGrid.Initialized -= DataGridInitialized;
            InternalAddToControl(dataGrid);
        }

        private void InternalAddToControl(DataGrid dataGrid)
        {
            // Remove-then-add, so attaching the same grid again does not double the event
            // handlers.
            dataGrid.Columns.CollectionChanged -= ColumnsCollectionChanged;
            dataGrid.Columns.CollectionChanged += ColumnsCollectionChanged;
            dataGrid.PreviewMouseDown -= dataGrid_PreviewMouseDown;
            dataGrid.PreviewMouseDown += dataGrid_PreviewMouseDown;
            AddToControl(dataGrid, dataGrid.Columns);
        }

        /// <summary>
        /// A middle click on a grid with a selected item scrolls that item into view and places a
        /// DataGridAdorner over its row; other buttons, or no selection, leave the event untouched.
        /// </summary>
        private void dataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            AdornerLayer adornerLayer;
            DataGridRow dataGridRow;
            var dGrid = sender as DataGrid;
            if (dGrid != null && (e.ChangedButton == MouseButton.Middle))
            {
                var model = dGrid.SelectedItem;
                if (model == null) return;
                // Marked handled before the checks below, so the middle click is consumed even
                // when no adorner is shown.
                e.Handled = true;
                dGrid.ScrollIntoView(model);
                dataGridRow =
                    dGrid.ItemContainerGenerator.ContainerFromItem(model) as DataGridRow;
                adornerLayer = AdornerLayer.GetAdornerLayer(dGrid);

                if (adornerLayer == null || dataGridRow == null) return;

                // The 100 ms sleep runs on a worker thread, and RunWorkerCompleted then creates
                // the adorner, raised on the UI thread when the worker is started from it.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, args) => System.Threading.Thread.Sleep(100);
                worker.RunWorkerCompleted += (o, args) => new DataGridAdorner(adornerLayer, dGrid, dataGridRow);
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Assumes every column in one change belongs to the same grid, which is found as the
        /// registered grid that owns the changed column collection.
        /// </summary>
        private void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var added = e.NewItems;
            // Only added columns are processed; a change with no new items is ignored.
            if (added == null || added.Count == 0) return;
            var dataGridColumns = added.Cast<DataGridColumn>().ToArray();
            var ownerGrid = DataGridExtension.RegisteredDataGrid.FirstOrDefault(g => g.Columns == sender);
            AddToControl(ownerGrid, dataGridColumns);
        }

        /// <summary>
        /// Columns are processed in order, and that order decides which column's Name and Group the
        /// handler keeps.
        /// </summary>
        public void AddToControl(DataGrid dataGrid, IEnumerable<DataGridColumn> columns)
        {
            foreach (var column in columns)
            {
                AddToControl(dataGrid, column);
            }
        }

        private void AddToControl(DataGrid dataGrid, DataGridColumn dataGridColumn)
        {
            // Columns without a Key are not managed at all and do not even get the DataGrid
            // attached property.
            var key = ColumnHandlerProps.GetKey(dataGridColumn);
            if (string.IsNullOrEmpty(key)) return;
            ColumnHandlerProps.SetDataGrid(dataGridColumn, dataGrid);
            // An explicit Name wins; otherwise a string Header is used, else null.
            string name = ColumnHandlerProps.GetName(dataGridColumn) ?? dataGridColumn.Header as string;
            var group = ColumnHandlerProps.GetGroup(dataGridColumn);
            // Columns with the same Key in one grid share a handler; the same Key in another grid
            // gets its own handler.
            var columnHandler = _handlers.FirstOrDefault(a => a.Key == key && a.DataGrid == dataGrid);
            if (columnHandler == null)
            {
                columnHandler = new ColumnHandler(key, dataGrid, false);
                _handlers.Add(columnHandler);
            }
            string fixedFormat = ColumnHandlerProps.GetFixedFormat(dataGridColumn);
            // Once any column sets a fixed format, FixedFormat stays true; a later fixed format
            // replaces Format, but a later default format does not.
            if (!string.IsNullOrEmpty(fixedFormat))
            {
                columnHandler.FixedFormat = true;
                columnHandler.Format = DigitFormat.FromString(fixedFormat);
            }
            if (!columnHandler.FixedFormat)
            {
                string defaultFormat = ColumnHandlerProps.GetDefaultFormat(dataGridColumn);
                if (!string.IsNullOrEmpty(defaultFormat))
                {
                    columnHandler.Format = DigitFormat.FromString(defaultFormat);
                }
            }

            // Checked only while HaveFormat is false, so once one column reports a non-null Format
            // value it stays true.
            if (!columnHandler.HaveFormat && ColumnHandlerProps.GetHaveFormat(dataGridColumn))
            {
                columnHandler.HaveFormat = CommonClasses.Common.GetValue(dataGridColumn, "Format") != null;
            }

            // IsPermanent and CanChangeName are OR-ed across columns: any column with true sets
            // them and none clears them.
            if (!columnHandler.IsPermanent)
            {
                columnHandler.IsPermanent = ColumnHandlerProps.GetIsPermanent(dataGridColumn);
            }

            // IsVisible is AND-ed: if the first of two columns keyed "Sum" is Collapsed, IsVisible
            // becomes false and the second, visible column leaves it false.
            if (columnHandler.IsVisible)
            {
                columnHandler.IsVisible = dataGridColumn.Visibility != Visibility.Collapsed &&
                                          ColumnHandlerProps.GetDefaultVisible(dataGridColumn);
            }

            if (!columnHandler.CanChangeName)
            {
                columnHandler.CanChangeName = ColumnHandlerProps.GetCanChangeName(dataGridColumn);
            }

            // Name and Group take the first non-null value seen.
            if (columnHandler.Name == null)
            {
                columnHandler.Name = name;
            }
            if (columnHandler.Group == null)
            {
                columnHandler.Group = group;
            }

            columnHandler.AddColumn(dataGridColumn);
            // Defaults are stored after every column, so they reflect the state merged so far,
            // this column included.
            columnHandler.StoreDefaultValues();
        }

        /// <summary>
        /// Empties the handler list only; grid event subscriptions stay in place, so later column
        /// additions create new handlers.
        /// </summary>
        public void Clear()
        {
            _handlers.Clear();
        }

        /// <summary>
        /// Static: reads each column's ColumnHandler attached property, so it works for any grid;
        /// each handler appears once, in the order of its first column.
        /// </summary>
        public static List<ColumnHandler> GetFrom(DataGrid dataGrid)
        {
            List<ColumnHandler> columnHandlers = new List<ColumnHandler>();
            foreach (var column in dataGrid.Columns)
            {
                ColumnHandler columnHandler = ColumnHandlerProps.GetColumnHandler(column);
                if (columnHandler != null && !columnHandlers.Contains(columnHandler))
                {
                    columnHandlers.Add(columnHandler);
                }
            }
            return columnHandlers;
        }

        /// <summary>
        /// Builds the suffix of the path made of its last level+1 segments and returns every
        /// handler with a column whose non-empty SortMemberPath ends with it. For
        /// "Order.Customer.Name", level 0 gives "Name", level 1 "Customer.Name", level 2 the whole
        /// path and level 3 an empty list.
        /// </summary>
        public List<ColumnHandler> FindColumnHanlers(string path, int level)
        {
            List<ColumnHandler> result = new List<ColumnHandler>();
            try
            {
                string[] columns = path.Split(new[] { '.' });
                int total = columns.Count();
                string val = string.Empty;
                // The level asks for more segments than the path has, so nothing can match.
                if (total - level - 1 < 0) return result;
                for (int i = total - level - 1; i < total; i++)
                {
                    val = val + columns[i] + ".";
                }
                // Drops the trailing dot added by the loop.
                val = val.Substring(0, val.Length - 1);
                foreach (var handler in _handlers)
                {
                    // A plain string suffix test, so "Name" also matches a sort path of
                    // "LastName".
                    if (handler.Columns.Select(column => column.SortMemberPath).Where(sortPath => !string.IsNullOrEmpty(sortPath)).Any(sortPath => sortPath.EndsWith(val)))
                    {
                        result.Add(handler);
                    }
                }
            }
            catch (Exception exc)
            {
                // A null path throws in Split; the exception is logged and whatever was gathered
                // so far is returned.
                StaticLog.Log(exc, false);
            }
            return result;
        }
    }
}
