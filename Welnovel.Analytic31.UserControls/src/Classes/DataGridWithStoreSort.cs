/*
 * Attaches to a DataGrid, takes over its header-click sorting, and exposes both the sort and the
 * column layout as a storable value. Sort state lives in _sortColumns, with one entry per column
 * (1 ascending, -1 descending, 0 none), and in _sortDescriptions, the ordered descriptions applied
 * to the grid's default collection view. Header clicks update both. Sort pushes them to the view
 * and to the column glyphs, and SortInformation records them as text. CurrentValue serializes the
 * columns plus SortInformation to a Base64 string and restores them, then sorts again. Dispose
 * detaches the handlers and drops the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class DataGridWithStoreSort : IUniversalStorageElement, IDisposable
    {
        /// <summary>
        /// Set to true on the grid while Sort refreshes the view, and back to false afterwards;
        /// GetIsSorting reads it.
        /// </summary>
        public static readonly DependencyProperty IsSortingProperty =
            DependencyProperty.RegisterAttached("IsSorting", typeof (bool), typeof (DataGridWithStoreSort),
                                                new PropertyMetadata(false));

        /// <summary>
        /// When true, ItemsSource changes run Sort directly; when false, they go through
        /// _asyncRuner.
        /// </summary>
        private readonly bool _sync;
        private readonly AsyncRuner _asyncRuner;
        private DataGrid _dataGrid;
        /// <summary>
        /// Indexed like _dataGrid.Columns. Null means no sort state, in which case Sort clears
        /// every column's glyph.
        /// </summary>
        private int[] _sortColumns;

        private List<SortDescription> _sortDescriptions = new List<SortDescription>();

        public DataGridWithStoreSort(DataGrid dataGrid, bool sync)
        {
            _dataGrid = dataGrid;
            Key = GetDataGridKey(dataGrid);

            _sync = sync;

            if (!sync)
            {
                _asyncRuner = new AsyncRuner(Sort, false, 100);
            }

            int count;
            // Seeds the sort state from whatever SortDirection the columns already show.
            _sortColumns = GetSortColumns(out count);

            // Removing the handler before adding it keeps this instance's handler from being
            // attached twice.
            _dataGrid.Sorting -= DataGridSorting;
            _dataGrid.Sorting += DataGridSorting;
            GuiUtils.Subscribe(ItemsControl.ItemsSourceProperty,
                               typeof (DataGrid), _dataGrid, ItemsSourceChanged, true);

            // Captures each column's starting layout once, so that an empty stored value can
            // restore it.
            FillDefaultValues();
        }

        /// <summary>
        /// Text form of the sort as "directions|order", for example "1;0;-1|2;0". SetStringSort
        /// parses the same form.
        /// </summary>
        public string SortInformation { get; private set; }

        /// <summary>
        /// Example: with _sortColumns [1,0,-1] and descriptions for columns 2 then 0, the first
        /// part "1;0;-1;" becomes "1;0;-1|". Then "2;0;" is appended and the final semicolon is
        /// dropped, giving "1;0;-1|2;0". With no descriptions, the trailing "|" is what gets
        /// dropped, leaving "1;0;-1".
        /// </summary>
        private string GetStringSort()
        {
            if (_sortColumns == null)
            {
                return string.Empty;
            }

            var res = _sortColumns.Aggregate("", (current, value) => current + value + ";");

            res = res.Substring(0, res.Length - 1) + "|";

            // Descriptions are mapped back to columns by SortMemberPath. Descriptions with no
            // matching column are left out of the order part.
            res = _sortDescriptions.Select(sortDescription => _dataGrid.Columns.FirstOrDefault(dataGridColumn => sortDescription.PropertyName == dataGridColumn.SortMemberPath))
                                 .Where(clm => !CommonClasses.Common.IsNull(clm))
                                 .Select(clm => _dataGrid.Columns.IndexOf(clm))
                                 .Aggregate(res, (current, i) => current + i + ";");

            return res.Substring(0, res.Length - 1);
        }

        private void ResetInfo()
        {
            _sortColumns = null;
            _sortDescriptions.Clear();
            SortInformation = string.Empty;
        }

        /// <summary>
        /// Restores _sortColumns and _sortDescriptions from a string built by GetStringSort,
        /// without touching the grid, so Sort must run afterwards. Input equal to the current
        /// SortInformation, empty input, or input that "|" does not split into exactly two parts
        /// leaves the state as it was. Any exception is swallowed at whatever point was reached.
        /// </summary>
        public void SetStringSort(string sortInformation)
        {
            try
            {
                if (sortInformation == SortInformation)
                {
                    return;
                }

                if (string.IsNullOrEmpty(sortInformation))
                {
                    return;
                }

                var parses = sortInformation.Split(new[] {'|'}).ToList();
                if (parses.Count != 2)
                {
                    return;
                }

                var addInfo = parses[0].Split(new[] {';'}).ToList();

                var sortClms = new int[addInfo.Count];
                int i = 0, s = 0;
                // Unparseable direction entries become 0. s counts the non-zero entries, and that
                // count must equal the number of order entries.
                foreach (int value in addInfo.Select(v =>
                                                         {
                                                             int res;
                                                             if (!int.TryParse(v, out res))
                                                                 res = 0;
                                                             return res;
                                                         }))
                {
                    sortClms[i++] = value;
                    if (value != 0)
                        s++;
                }

                _sortColumns = sortClms;
                int count = _sortColumns.Count();

                parses = parses[1].Split(new[] {';'}).ToList();
                // A mismatch clears the sort state. For example, "1;0;-1|2" marks two sorted
                // columns but gives one order entry; a direction list longer than the grid's
                // column list also clears it.
                if (parses.Count != s || _dataGrid.Columns.Count != count)
                {
                    ResetInfo();
                    return;
                }

                var list = new List<int>();
                _sortDescriptions.Clear();
                foreach (string p in parses)
                {
                    int idx;
                    if (!int.TryParse(p, out idx))
                        idx = -1;

                    // An order index that is out of range, repeated, or points at a column with
                    // direction 0 clears the whole state.
                    if (idx < 0 || idx >= count || list.Contains(idx))
                    {
                        ResetInfo();
                        return;
                    }
                    if (_sortColumns[idx] == 0)
                    {
                        ResetInfo();
                        return;
                    }
                    list.Add(idx);
                    DataGridColumn column = _dataGrid.Columns[idx];
                    // Columns the user cannot sort stay marked in _sortColumns but get no
                    // description.
                    if (column.CanUserSort)
                    {
                        _sortDescriptions.Add(ToSortDescription(column));
                    }
                }

                // Set only after every index has passed its checks. The rejection paths above
                // leave SortInformation empty through ResetInfo.
                SortInformation = sortInformation;
            }
            catch (Exception)
            {
            }
        }

        public static void SetIsSorting(DataGrid element, bool value)
        {
            element.SetValue(IsSortingProperty, value);
        }

        public static bool GetIsSorting(DataGrid element)
        {
            return (bool) element.GetValue(IsSortingProperty);
        }

        /// <summary>
        /// An ItemsSource change re-applies the stored sort, except when the grid has no items.
        /// </summary>
        private void ItemsSourceChanged(object sender, EventArgs e)
        {
            var table = sender as DataGrid;
            if (table != null)
                if (table.Items.Count == 0)
                    return;
            AsyncSort();
        }

        private void AsyncSort()
        {
            if (_sync)
            {
                Sort(null);
                return;
            }
            _asyncRuner.AsyncExecute(null);
        }

        /// <summary>
        /// Marks every column unsorted and applies that to the view. Setting Handled stops the
        /// DataGrid's own sorting from running.
        /// </summary>
        private void ClearSort(DataGridSortingEventArgs e)
        {
            for (int i = 0; _sortColumns != null && i < _sortColumns.Length; i++)
                _sortColumns[i] = 0;
            _sortDescriptions.Clear();
            Sort(null);
            e.Handled = true;
            SortInformation = GetStringSort();
        }

        /// <summary>
        /// Replaces the DataGrid's built-in header-click sorting. Ctrl+click clears all sorting;
        /// otherwise the clicked column's direction moves one step and the view is re-sorted.
        /// </summary>
        private void DataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                ClearSort(e);
                return;
            }
            int count;
            // Re-read from the glyphs so the state matches what the columns showed before this
            // click. count is the number of columns currently sorted.
            _sortColumns = GetSortColumns(out count);

            int index = _dataGrid.Columns.IndexOf(e.Column);
            if (index >= 0)
            {
                // The cycle is none, then ascending, then descending, then ascending again. The
                // exception is descending on the only sorted column, which clears the sort
                // instead.
                switch (_sortColumns[index])
                {
                    case -1:
                        if (count == 1)
                        {
                            ClearSort(e);
                            return;
                        }
                        _sortColumns[index] = 1;
                        break;
                    case 0:
                        _sortColumns[index] = 1;
                        break;
                    case 1:
                        _sortColumns[index] = -1;
                        break;
                }
            }

            // Built from the view's current descriptions, so earlier sorted columns keep their
            // priority and a newly sorted column goes last.
            _sortDescriptions = GetSortDescriptions(e.Column);
            Sort(null);
            e.Handled = true;
            SortInformation = GetStringSort();
        }

        /// <summary>
        /// Pushes the stored state to the column glyphs and to the default collection view. After
        /// Dispose, _dataGrid is null and this returns at once.
        /// </summary>
        public void Sort(object value)
        {
            if (CommonClasses.Common.IsNull(_dataGrid))
            {
                return;
            }

            if (_dataGrid.Dispatcher == null)
            {
                return;
            }
            
            //Если метод вызвали не из потока, в котором содержится DataGrid.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        Sort(value);
                    }));
                return;
            }

            _dataGrid.CancelEdit();
            _dataGrid.CancelEdit();
            _dataGrid.CancelEdit();

            // With null state every glyph is cleared. Otherwise, columns beyond the array's length
            // keep their current glyph.
            if (CommonClasses.Common.IsNull(_sortColumns))
            {
                foreach (DataGridColumn column in _dataGrid.Columns)
                {
                    column.SortDirection = null;
                }
            }
            else
            {
                int i = 0;
                foreach (DataGridColumn column in _dataGrid.Columns)
                {
                    if (i == _sortColumns.Length)
                        break;
                    column.SortDirection = ToSortDirection(_sortColumns[i++]);
                }
            }

            // With no view, for example when ItemsSource is null, only the glyphs are updated.
            var view = CollectionViewSource.GetDefaultView(_dataGrid.ItemsSource);
            if (CommonClasses.Common.IsNull(view))
            {
                return;
            }

            _dataGrid.SetValue(IsSortingProperty, true);
            view.SortDescriptions.Clear();

            // Descriptions from GetFirstSort come first, then the stored ones, then those from
            // GetLastSort, so the first group takes precedence in the view.
            AddSortDescription(view.SortDescriptions, _dataGrid.GetFirstSort());

            foreach (SortDescription sortDescription in _sortDescriptions)
            {
                view.SortDescriptions.Add(sortDescription);
            }

            AddSortDescription(view.SortDescriptions, _dataGrid.GetLastSort());

            view.Refresh();
            _dataGrid.SetValue(IsSortingProperty, false);
        }

        private void AddSortDescription(SortDescriptionCollection dest, IEnumerable<SortDescription> source)
        {
            if (dest == null || source == null)
            {
                return;
            }

            foreach (SortDescription sortDescription in source)
            {
                dest.Add(sortDescription);
            }
        }

        /// <summary>
        /// Maps ascending to 1, descending to -1 and none to 0. ToSortDirection does the reverse
        /// and treats any positive value as ascending.
        /// </summary>
        private int ToInt(ListSortDirection? source)
        {
            if (CommonClasses.Common.IsNull(source))
            {
                return 0;
            }

            return source == ListSortDirection.Ascending ? 1 : -1;
        }

        private ListSortDirection? ToSortDirection(int source)
        {
            return source == 0
                       ? null
                       : (ListSortDirection?) (source > 0 ? ListSortDirection.Ascending : ListSortDirection.Descending);
        }

        /// <summary>
        /// Takes the column's current entry in _sortColumns. A column outside the array, or one
        /// with entry 0, gets ListSortDirection's default value, Ascending.
        /// </summary>
        private SortDescription ToSortDescription(DataGridColumn column)
        {
            var index = _dataGrid.Columns.IndexOf(column);
            ListSortDirection? direction = null;
            if (index >= 0 && index < _sortColumns.Count())
            {
                direction = ToSortDirection(_sortColumns[index]);
            }

            return new SortDescription(column.SortMemberPath, direction.GetValueOrDefault());
        }

        /// <summary>
        /// Snapshot of the columns' SortDirection glyphs, one entry per column, with count set to
        /// how many are sorted. Returns null with count 0 when there is no grid.
        /// </summary>
        private int[] GetSortColumns(out int count)
        {
            count = 0;
            if (CommonClasses.Common.IsNull(_dataGrid))
            {
                return null;
            }

            var rs = new int[_dataGrid.Columns.Count];
            int i = 0;
            foreach (DataGridColumn column in _dataGrid.Columns)
            {
                int value = ToInt(column.SortDirection);
                count += Math.Abs(value);
                rs[i++] = ToInt(column.SortDirection);
            }
            return rs;
        }

        /// <summary>
        /// Keeps, in their existing order, the view's descriptions whose column is still marked
        /// sorted, giving the clicked column its new direction. The clicked column is appended when
        /// it was not sorted before, or when the kept list does not cover every sorted column.
        /// Example: with B then A in the view and a new column C clicked, B and A are kept and C is
        /// appended last.
        /// </summary>
        private List<SortDescription> GetSortDescriptions(DataGridColumn column)
        {
            var rs = new List<SortDescription>();

            if (CommonClasses.Common.IsNull(_dataGrid))
            {
                return rs;
            }

            var view = CollectionViewSource.GetDefaultView(_dataGrid.ItemsSource);
            if (CommonClasses.Common.IsNull(view) || CommonClasses.Common.IsNull(_sortColumns))
            {
                return rs;
            }

            var count = _sortColumns.Count();
            // Returns an empty list when the state length and the column count disagree.
            if (count != _dataGrid.Columns.Count)
            {
                return rs;
            }

            var exists = new List<DataGridColumn>();
            for (int j = 0; j < count; j++)
            {
                if (_sortColumns[j] != 0)
                {
                    exists.Add(_dataGrid.Columns[j]);
                }
            }

            foreach (SortDescription sortDescription in view.SortDescriptions)
            {
                DataGridColumn clm =
                    _dataGrid.Columns.FirstOrDefault(
                        dataGridColumn => sortDescription.PropertyName == dataGridColumn.SortMemberPath);
                if (!CommonClasses.Common.IsNull(clm) && exists.Contains(clm))
                {
                    rs.Add(clm == column ? ToSortDescription(column) : sortDescription);
                }
            }

            if (!exists.Contains(column) || rs.Count == 0 || rs.Count != exists.Count)
            {
                rs.Add(ToSortDescription(column));
            }

            return rs;
        }

        /// <summary>
        /// Storage key for each grid: "StoreSort " followed by the value of the grid's GetId.
        /// </summary>
        public static string GetDataGridKey(DataGrid dataGrid)
        {
            return "StoreSort " + dataGrid.GetId();
        }

        public void Dispose()
        {
            if (!_sync)
            {
                _asyncRuner.Dispose();
            }

            _dataGrid.Sorting -= DataGridSorting;
            GuiUtils.Subscribe(ItemsControl.ItemsSourceProperty,
                               typeof (DataGrid), _dataGrid, ItemsSourceChanged, false);
            _dataGrid = null;
        }

        #region IUniversalStorageElement Members

        public string Key { get; private set; }

        /// <summary>
        /// An empty string, which the CurrentValue setter treats as "reset to defaults".
        /// </summary>
        public object DefaultValue
        {
            get { return string.Empty; }
        }

        private void FillDefaultValues()
        {
            foreach (DataGridColumn column in _dataGrid.Columns)
            {
                ColumnAttrBase.CreateDefaultValue(column);
            }
        }

        public object CurrentValue
        {
            get
            {
                // The getter serializes the current column layout plus SortInformation as a Base64
                // string through Serializer.
                var data = StoredData.FromDataGrid(_dataGrid);
                data.SortInformation = SortInformation;
                return Serializer.SerializeToBase64String(data);
            }
            set
            {
                var xml = value as string;
                // An empty or non-string value returns the columns to the layouts captured at
                // construction and clears the sort state before sorting again.
                if (string.IsNullOrEmpty(xml))
                {
                    // ResetToDefault uses the new StoredData only to check that the grid has
                    // columns; the values it applies come from ColumnExtension.
                    StoredData.FromDataGrid(_dataGrid).ResetToDefault(_dataGrid);
                    ResetInfo();
                    SortInformation = null;
                    AsyncSort();
                    return;
                }
                try
                {
                    // A value that fails to deserialize or apply is logged, and the grid stays as
                    // it was at the point of failure.
                    var data = Serializer.DeserializeFromBase64String<StoredData>(xml);
                    data.ApplyToDataGrid(_dataGrid);
                    SetStringSort(data.SortInformation);
                    AsyncSort();
                }
                catch (Exception e)
                {
                    StaticLog.Log(e, false);
                }
            }
        }

        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Reloads from ValueFunc, or resets to defaults when no ValueFunc is set.
        /// </summary>
        public void Refresh()
        {
            CurrentValue = ValueFunc == null ? DefaultValue : ValueFunc(this);
        }

        #endregion
    }
}
