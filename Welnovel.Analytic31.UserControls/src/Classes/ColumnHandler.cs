/*
 * ColumnHandler groups one or more DataGrid columns under a key and drives the display state they
 * share: visibility, header name, digit format, result type and conditional background colouring.
 * Columns join through AddColumn, which binds each column's Format and ResultType to this handler
 * and subscribes to attached-property changes so permanent hiding and result handlers stay in
 * step. CreateMenuItem builds a context menu whose items change the shared DigitFormat or
 * ResultType and then ask each column's result handler to redraw. Colour rules are kept per column
 * as condition wrappers, serialised to a base64 string through ColorSettings and applied as
 * MultiBinding backgrounds. While IsHardSetup is true, visibility, renaming and user-name changes
 * are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.DataGridHelper;
using Control = System.Windows.Controls.Control;
using DataGrid = System.Windows.Controls.DataGrid;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Welnovel.Analytic31.UserControls.Classes
{
    /// <summary>
    /// Holds the state shared by every column registered under one key; property changes raise
    /// PropertyChanged so the bindings placed on the columns (Format, ResultType) follow them.
    /// </summary>
    public class ColumnHandler : BasePropertyChanged
    {
        private DataGridResultType _resultType;
        /// <summary>
        /// One result handler per column: AddResultHandler replaces any entry for the same column,
        /// so repeated change notifications never leave duplicates.
        /// </summary>
        private readonly List<ResultHandler> _resultHandlers = new List<ResultHandler>();
        /// <summary>
        /// Subset of the result handlers whose column has a non-null Filter attached value,
        /// replaced per column in the same way.
        /// </summary>
        private readonly List<ResultHandler> _filteredHandlers = new List<ResultHandler>();
        internal ColumnHandler(string key, DataGrid dataGrid, bool haveFormat)
        {
            Key = key;
            DataGrid = dataGrid;
            Columns = new List<DataGridColumn>();
            // Assigning through the setter matters: true differs from the initial false, so
            // SetupFormat creates a default DigitFormat with 3 decimal places; false changes
            // nothing and Format stays null.
            HaveFormat = haveFormat;
            // Built once and reused by AddColumn so every column's Format property is bound to
            // this handler's Format.
            _formatBinding = new Binding("Format") {Source = this};
        }

        public override string ToString()
        {
            return string.Format("Key={0} Name={1} UserName={2}", Key, Name, UserName);
        }

        public Action<object> OnVisibleChanged { get; set; }

        /// <summary>
        /// The delegate is copied to a local before the null test so the check and the call see the
        /// same value.
        /// </summary>
        private void CallOnVisibleChanged()
        {
            Action<object> onChanged = OnVisibleChanged;
            if (onChanged != null)
            {
                onChanged(this);
            }
        }

        /// <summary>
        /// Static, so it affects every handler: when true, SetupVisibility never scrolls to or
        /// adorns columns that are being shown.
        /// </summary>
        public static bool BlockFlash { get; set; }

        public DataGridResultType ResultType
        {
            get { return _resultType; }
            set
            {
                _resultType = value;
                OnPropertyChanged("ResultType");
            }
        }

        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                // Writes are dropped while IsHardSetup is true, and an unchanged value returns
                // early, so no visibility pass and no notification happen.
                if (IsHardSetup) return;

                if (_isVisible == value) return;
                _isVisible = value;
                SetupVisibility();

                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Unlike the plain IsVisible setter, this also invokes the OnVisibleChanged callback, but
        /// only when the requested value differs from the current one.
        /// </summary>
        public void SetVisibile(bool value)
        {
            if (IsVisible != value)
            {
                IsVisible = value;
                CallOnVisibleChanged();
            }
        }

        private bool _isPermanentHide;

        public bool IsPermanentHide
        {
            get { return _isPermanentHide; }
            // Always reruns SetupVisibility and notifies, even when the value is unchanged.
            set
            {
                _isPermanentHide = value;
                SetupVisibility();
                OnPropertyChanged("IsPermanentHide");
            }
        }

        public bool IsPermanent { get; set; }

        public bool CanChangeName { get; set; }
        public bool ContainsNumbers { get; private set; }

        /// <summary>
        /// Effective visibility is IsVisible &amp;&amp; !IsPermanentHide. The highlighting path
        /// runs only when showing, the grid has an adorner layer, at least one row exists and
        /// BlockFlash is false. Example: IsVisible true, IsPermanentHide false, 10 rows: every
        /// column becomes Visible, is scrolled into view on the first row, and then gets a
        /// DataGridAdorner.
        /// </summary>
        private void SetupVisibility()
        {
            var value = IsVisible && !IsPermanentHide;
            var vis = value ? Visibility.Visible : Visibility.Collapsed;
            var items = DataGrid.Items;
            var layer = AdornerLayer.GetAdornerLayer(DataGrid);
            var isFast = !BlockFlash && value && layer != null && items.Count > 0;
            foreach (var column in Columns)
            {
                column.Visibility = vis;
                if (isFast)
                {
                    DataGrid.ScrollIntoView(items[0], column);
                }
            }

            if (isFast)
            {
                // Adorners are created in a second pass, after all columns have been made visible
                // and scrolled to.
                foreach (var column in Columns)
                {
                    new DataGridAdorner(layer, DataGrid, column);
                }
            }
        }

        /// <summary>
        /// The root header shows the column header, adding the stored default name in parentheses
        /// when the two differ; for header "Area" and default "Peak area" it reads "Area (Peak
        /// area)". Returns null when no section added any item, for example no format, a grid
        /// without results, a non-base column, a permanent handler and no renaming.
        /// </summary>
        public MenuItem CreateMenuItem(DataGridColumn column)
        {
            var header = column.Header as string ?? Name;
            var ccname = ColumnHandlerProps.GetDefaultName(column) ?? header;
            MenuItem root = CreateSubItem(null, string.Format(Resources.ColumnHandler_CreateMenuItem_Колонка___0_, ccname == header ? ccname : string.Format("{0} ({1})", header, ccname)));

            DigitFormat format = Format;
            // Format entries appear only when a format exists and is not fixed. Each entry changes
            // the one shared DigitFormat instance, so every column bound to it follows, and then
            // RefreshResults redraws the result rows.
            if (!FixedFormat && format != null)
            {
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Экспоненциальный_вид,
                    () =>
                    {
                        format.UseENotation = !format.UseENotation;
                        RefreshResults();
                    }, format.UseENotation);
                root.Items.Add(new Separator());
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Без_округления,
                    () =>
                    {
                        // -1 is the "no rounding" value; the item shows as checked when
                        // DecimalPlaces is already -1.
                        format.DecimalPlaces = -1;
                        RefreshResults();
                    }, format.DecimalPlaces == -1);
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Знаки_после_запятой,
                    () =>
                    {
                        format.RoundWay = RoundWayType.DigitsAfterComma;
                        RefreshResults();
                    }, format.RoundWay == RoundWayType.DigitsAfterComma);
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Значащих_знаков,
                    () =>
                    {
                        format.RoundWay = RoundWayType.SignDigits;
                        RefreshResults();
                    }, format.RoundWay == RoundWayType.SignDigits);
                // Error-based entries appear only when some added column reported HaveErrorRound,
                // which AddColumn copies into HaveErrorRoundWay. The ShowError toggle does not
                // call RefreshResults.
                if (format.HaveErrorRoundWay)
                {
                    CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_По_погрешности,
                        () =>
                        {
                            format.RoundWay = RoundWayType.ErrorRound;
                            RefreshResults();
                        }, format.RoundWay == RoundWayType.ErrorRound);
                    CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Показывать_погрешность,
                        () =>
                        {
                            format.ShowError = !format.ShowError;
                        }, format.ShowError);
                }
                root.Items.Add(new Separator());
                int min, max;
                // Offers 7 consecutive decimal-place counts around the current value, clamped to
                // 0..15; see FindMinMax.
                FindMinMax(format.DecimalPlaces, 7, out min, out max);

                for (int i = min; i <= max; i++)
                {
                    // The for-loop variable is shared by all iterations, so each lambda captures
                    // its own copy in ii.
                    int ii = i;
                    CreateSubItem(root, ii.ToString(CultureInfo.InvariantCulture),
                        () =>
                        {
                            format.DecimalPlaces = ii;
                            RefreshResults();
                        }, format.DecimalPlaces == i);
                }
                root.Items.Add(new Separator());
            }

            var grid = ColumnHandlerProps.GetDataGrid(column);
            // The result-type section appears when the column has no attached grid or that grid
            // has results; non-simple result types are offered only when some column holds
            // numbers.
            if (grid == null || grid.GetHaveResult())
            {
                foreach (DataGridResultType type in Enum.GetValues(typeof(DataGridResultType)))
                {
                    if (!ContainsNumbers && !type.IsSimpleResultType()) continue;
                    var ltype = type;

                    var item = new MenuItem { Header = ResultTypeEnumConvert.ToString(ltype), IsCheckable = true, IsChecked = ResultType == type };
                    item.Click += (sender, args) =>
                    {
                        ResultType = ltype;
                        RefreshResults();
                    };
                    root.Items.Add(item);
                }
                root.Items.Add(new Separator());
            }

            CreateColorMenu(root, column);

            // The Hide item is left out for permanent handlers, and Rename appears only when
            // CanChangeName is set.
            if (!IsPermanent)
            {
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Скрыть, () => SetVisibile(false));
            }

            if (CanChangeName)
            {
                root.Items.Add(new Separator());
                CreateSubItem(root, Resources.ColumnHandler_CreateMenuItem_Переименовать, () => RenameColumn(column));
            }
            if (root.Items.Count <= 0)
                return null;
            return root;
        }

        /// <summary>
        /// Opens a dialog prefilled with the current header. Entering exactly Name clears
        /// _userName, so the header falls back to the stored default name; e.g. Name "Height",
        /// input "Height" gives _userName null. The new name is then pushed to key-linked columns.
        /// </summary>
        private void RenameColumn(DataGridColumn column)
        {
            if (IsHardSetup) return;

            var window = new InputTextWindow();
            GuiUtils.SetupWindow(window, null, true);
            GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, "ColumnRenameWindow");
            var header = column.Header as string;
            var ccname = ColumnHandlerProps.GetDefaultName(column) ?? header;
            window.Setup(Resources.ColumnHandler_RenameColumn_Введите_новое_имя_колонки,
                header,
                string.Format(Resources.ColumnHandler_RenameColumn_Новое_имя_для_колонки___0__, ccname));
            if (GuiUtils.ShowDialog(window, true) == true)
            {
                string text = window.InputText;
                // Writing the field bypasses the UserName setter, so ApplyUserName is called
                // explicitly with the column the menu was opened on rather than the first column.
                _userName = text == Name ? null : text;
                ApplyUserName(column);
                UpdateKeyLinkColumn(column, _userName);
            }
        }

        /// <summary>
        /// Static: raised with the linked column's grid just before that linked handler receives
        /// the new user name.
        /// </summary>
        public static event Action<DataGrid> OnUpdateKeyLinkColumn;

        private static void CallOnUpdateKeyLinkColumn(DataGrid dataGrid)
        {
            Action<DataGrid> onChanged = OnUpdateKeyLinkColumn;
            if (onChanged != null) onChanged(dataGrid);
        }

        /// <summary>
        /// Walks the columns linked to this one through the attached KeyLinkColumns value, skipping
        /// the column itself. For each linked column that has a handler, it raises
        /// OnUpdateKeyLinkColumn and then sets that handler's UserName, which renames that
        /// handler's first column and is ignored if that handler is in hard setup.
        /// </summary>
        public static void UpdateKeyLinkColumn(DataGridColumn column, string text)
        {
            foreach (DataGridColumn columnLink in ColumnHandlerProps.GetKeyLinkColumns(column))
            {
                if (columnLink == column)
                {
                    continue;
                }
                ColumnHandler columnHandler = ColumnHandlerProps.GetColumnHandler(columnLink);
                if (columnHandler != null)
                {
                    CallOnUpdateKeyLinkColumn(columnHandler.DataGrid);
                    columnHandler.UserName = text;
                }
            }
        }

        public static void UpdateKeyLinkColumns(ColumnHandler handler)
        {
            // Single() throws InvalidOperationException unless the handler owns exactly one
            // column.
            UpdateKeyLinkColumn(handler.Columns.Single(), handler.UserName);
        }

        /// <summary>
        /// Asks the result handler attached to each column to redraw; columns without one are
        /// skipped.
        /// </summary>
        private void RefreshResults()
        {
            foreach (var column in Columns)
            {
                var handler = DataGridHelper.DataGridHelper.GetResultHandler(column);
                if (handler != null)
                {
                    handler.UpdateView();
                }
            }
        }

        /// <summary>
        /// delta = range / 2, which is 3 for 7. If the lower bound clamps to 0 the window is [0,
        /// range-1]; otherwise it ends at max, capped at 15, and spans range values. Examples:
        /// places 3 gives 0..6; 10 gives 7..13; 14 gives max 15, so 9..15; -1 (no rounding) gives
        /// 0..6.
        /// </summary>
        private void FindMinMax(int places, int range, out int min, out int max)
        {
            int delta = range / 2;
            min = Math.Max(places - delta, 0);
            max = Math.Min(places + delta, 15);
            if (min == 0)
            {
                max = min + (range - 1);
                return;
            }

            min = max - (range - 1);
        }

        /// <summary>
        /// The item becomes checkable only when isChecked is supplied; with a null parent the item
        /// is returned detached, which is how the root is made.
        /// </summary>
        private MenuItem CreateSubItem(MenuItem parent, string header, Action click = null, bool? isChecked = null)
        {
            var item = new MenuItem { Header = header };
            if (click != null)
                item.Click += (sender, args) => click();
            if (isChecked != null)
            {
                item.IsCheckable = true;
                item.IsChecked = isChecked.Value;
            }
            if (parent != null)
                parent.Items.Add(item);
            return item;
        }

        public string Name { get; internal set; }
        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                // Ignored while IsHardSetup is true; a null or empty value restores the default
                // name on the first column.
                if (IsHardSetup) return;

                _userName = value;
                ApplyUserName();
            }
        }

        private void ApplyUserName()
        {
            ApplyUserName(Columns.FirstOrDefault());
        }

        /// <summary>
        /// The header becomes the user name, or the default name recorded by AddColumn when the
        /// user name is null or empty.
        /// </summary>
        private void ApplyUserName(DataGridColumn column)
        {
            if (column != null)
            {
                column.Header = string.IsNullOrEmpty(_userName)
                    ? ColumnHandlerProps.GetDefaultName(column)
                    : _userName;
            }
        }

        public string Group { get; internal set; }

        public string Key { get; private set; }

        private DigitFormat _format;

        private Binding _formatBinding;

        public DigitFormat Format
        {
            get { return _format; }
            // Sets _haveFormat directly instead of through HaveFormat so SetupFormat is not
            // re-entered; _formatBinding then pushes the new value to every bound column.
            internal set
            {
                _format = value;
                _haveFormat = value != null;
                OnPropertyChanged("Format");
                OnPropertyChanged("HaveFormat");
            }
        }

        private bool _haveFormat;

        public bool HaveFormat
        {
            get { return _haveFormat; }
            // Turning this on replaces any existing format with a fresh default (3 decimal places,
            // error hidden), and turning it off drops the format; PropertyChanged comes from the
            // Format setter.
            set
            {
                if (value == _haveFormat) return;

                _haveFormat = value;
                SetupFormat();
            }
        }

        private void SetupFormat()
        {
            if (HaveFormat)
            {
                Format = Welnovel.Controls.Common.DigitFormat.DefaultFormat;
                Format.DecimalPlaces = 3;
                Format.ShowError = false;
            }
            else
            {
                Format = null;
            }
        }

        private bool _fixedFormat;

        public bool FixedFormat
        {
            get { return _fixedFormat; }
            // Setting true forces a format to exist, and CreateMenuItem then hides the format
            // entries.
            set
            {
                _fixedFormat = value;
                if (value) HaveFormat = true;
                OnPropertyChanged("FixedFormat");
            }
        }

        public List<DataGridColumn> Columns { get; private set; }

        public DataGrid DataGrid { get; private set; }

        private readonly Dictionary<DataGridColumn, ConditionCalculatorsWrapper> _dicWrappers = new Dictionary<DataGridColumn, ConditionCalculatorsWrapper>();

        /// <summary>
        /// Reverses the two attached-property subscriptions made with true in AddColumn and
        /// ConnectResultHandler by passing false for each column.
        /// </summary>
        public void UnSubscribeAll()
        {
            foreach (var column in Columns)
            {
                GuiUtils.Subscribe(ColumnHandlerProps.IsPermanentHideProperty, typeof(DataGridColumn), column, IsPermamnentHideChanged, false);
                GuiUtils.Subscribe(DataGridHelper.DataGridHelper.ResultHandlerProperty, typeof (DataGridColumn), column, ResultHandlerChanged, false);
            }
        }

        /// <summary>
        /// OR-accumulated over the added columns, so a single column reporting error rounding turns
        /// it on.
        /// </summary>
        public bool HaveErrorRound { get; set; }

        /// <summary>
        /// Order matters: the default name is captured from the header before any rename, the
        /// handler is attached so static lookups find it, and visibility is copied. Permanent
        /// hiding is OR-merged, so one permanently hidden column hides all. The column is then
        /// subscribed and given its result handler. Format is bound only for the two column kinds
        /// that expose it, and finally error rounding is passed to the format.
        /// </summary>
        internal void AddColumn(DataGridColumn column)
        {
            Columns.Add(column);
            if (string.IsNullOrEmpty(ColumnHandlerProps.GetDefaultName(column)))
            {
                ColumnHandlerProps.SetDefaultName(column, column.Header as string);
            }
            column.HeaderStringFormat = Key;
            HaveErrorRound |= ColumnHandlerProps.GetHaveErrorRound(column);
            ColumnHandlerProps.SetColumnHandler(column, this);
            ContainsNumbers |= column.GetContainsNumbers();
            column.Visibility = IsVisible ? Visibility.Visible : Visibility.Collapsed;
            // Goes through the setter, so SetupVisibility reruns over every column already added.
            IsPermanentHide = IsPermanentHide || ColumnHandlerProps.GetIsPermanentHide(column);
            GuiUtils.Subscribe(ColumnHandlerProps.IsPermanentHideProperty, typeof(DataGridColumn), column, IsPermamnentHideChanged, true);
            ConnectResultHandler(column);
            if (column is DataGridBaseColumn)
                BindingOperations.SetBinding(column, DataGridBaseColumn.FormatProperty, _formatBinding);
            else if (column is DataGridTemplateColumnEx)
                BindingOperations.SetBinding(column, DataGridTemplateColumnEx.FormatProperty, _formatBinding);
            if (Format != null)
                Format.HaveErrorRoundWay = HaveErrorRound;
        }

        /// <summary>
        /// A later change on any one column replaces the handler-wide flag with that column's value
        /// instead of OR-merging it as AddColumn does.
        /// </summary>
        private void IsPermamnentHideChanged(object sender, EventArgs e)
        {
            IsPermanentHide = ColumnHandlerProps.GetIsPermanentHide((DataGridColumn)sender);
        }

        /// <summary>
        /// Registers the column's current result handler, subscribes to later replacements and
        /// binds the column's ResultType two-way to this handler's ResultType, so a menu change
        /// reaches every column.
        /// </summary>
        private void ConnectResultHandler(DataGridColumn column)
        {
            AddResultHandler(column.GetValue(DataGridHelper.DataGridHelper.ResultHandlerProperty) as ResultHandler);
            GuiUtils.Subscribe(DataGridHelper.DataGridHelper.ResultHandlerProperty, typeof(DataGridColumn), column, ResultHandlerChanged, true);
            BindingOperations.SetBinding(column, DataGridHelper.DataGridHelper.ResultTypeProperty, new Binding("ResultType") { Source = this, Mode = BindingMode.TwoWay });
        }

        private void ResultHandlerChanged(object sender, EventArgs e)
        {
            AddResultHandler(((DataGridColumn)sender).GetValue(DataGridHelper.DataGridHelper.ResultHandlerProperty) as ResultHandler);
        }

        /// <summary>
        /// A null handler is ignored; an existing entry for the same column is removed from both
        /// lists first. The value converter is installed only if a format exists at this moment.
        /// </summary>
        private void AddResultHandler(ResultHandler handler)
        {
            if (handler == null)
                return;
            var oldHandler = _resultHandlers.FirstOrDefault(a => a.DataGridColumn == handler.DataGridColumn);
            if (oldHandler != null)
                _resultHandlers.Remove(oldHandler);
            oldHandler = _filteredHandlers.FirstOrDefault(a => a.DataGridColumn == handler.DataGridColumn);
            if (oldHandler != null)
                _filteredHandlers.Remove(oldHandler);
            _resultHandlers.Add(handler);
            if (handler.DataGridColumn.GetValue(DataGridHelper.DataGridHelper.FilterProperty) != null)
            {
                _filteredHandlers.Add(handler);
            }
            if (Format != null)
            {
                handler.Converter = Converter;
            }
        }

        /// <summary>
        /// Produces "label=formatted value", using the label of the current result type and the
        /// shared Format.
        /// </summary>
        private string Converter(double value)
        {
            return string.Format("{0}={1}", ResultTypeEnumConvert.ToString(ResultType), Format.ToString(value));
        }

        /// <summary>
        /// Exposes Format typed as object.
        /// </summary>
        public object DigitFormat
        {
            get { return Format; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsHardSetup { get; set; }

        private readonly ColumnHandlerDefaultValues _defaultValues = new ColumnHandlerDefaultValues();

        /// <summary>
        /// Snapshots visibility and result type, plus the format settings only when a format
        /// exists; RestoreDefaultValues reads them back.
        /// </summary>
        public void StoreDefaultValues()
        {
            _defaultValues.IsVisible = IsVisible;
            _defaultValues.ResultType = ResultType;
            if (HaveFormat)
            {
                _defaultValues.UseENotation = Format.UseENotation;
                _defaultValues.DecimalPlaces = Format.DecimalPlaces;
                _defaultValues.RoundWay = Format.RoundWay;
                _defaultValues.ShowError = Format.ShowError;
            }
        }

        public void RestoreDefaultValues()
        {
            // Uses the setter rather than SetVisibile, so OnVisibleChanged is not raised; under
            // IsHardSetup the visibility and user-name writes are ignored.
            IsVisible = _defaultValues.IsVisible;
            ResultType = _defaultValues.ResultType;
            UserName = null;
            if (HaveFormat)
            {
                Format.UseENotation = _defaultValues.UseENotation;
                Format.DecimalPlaces = _defaultValues.DecimalPlaces;
                Format.RoundWay = _defaultValues.RoundWay;
                Format.ShowError = _defaultValues.ShowError;
            }
            // Assigning null clears every colour wrapper and background binding of this handler's
            // columns.
            ColorSettings = null;
        }

        /// <summary>
        /// Only DataGridBaseColumn columns get the colouring item. On click, a column without a
        /// binding path loses its colouring and wrapper. Otherwise the column's wrapper is reused
        /// or created, initialized once and shown in the editor; OK applies the background, drops
        /// an empty wrapper and refreshes the view, while Cancel restores the snapshot.
        /// </summary>
        private void CreateColorMenu(MenuItem parent, DataGridColumn column)
        {
            var baseColumn = column as DataGridBaseColumn;
            if (baseColumn != null)
            {
                CreateSubItem(parent, Resources.ColumnHandler_CreateColorMenu_Раскраска, () =>
                {
                    var pathDesc = GetPathDesc(baseColumn);
                    if (pathDesc == null)
                    {
                        ApplyColumnBinding(baseColumn, null);
                        if (_dicWrappers.ContainsKey(column))
                        {
                            _dicWrappers.Remove(column);
                        }
                        return;
                    }
                    var window = new ContentToolWindow
                                    {
                                        Title = string.Format("{0}: {1}", Resources.ColumnHandler_CreateColorMenu_Раскраска, pathDesc.Desc),
                                        Width = 800,
                                        Height = 600,
                                        OkType = true
                                    };
                    ConditionCalculatorsWrapper wrapper;
                    if (!_dicWrappers.TryGetValue(column, out wrapper))
                    {
                        wrapper = new ConditionCalculatorsWrapper();
                        _dicWrappers[column] = wrapper;
                    }
                    Initialize(wrapper, column);
                    window.ContentToShow = new ColumnColorEditor { ConditionCalculatorsWrapper = wrapper };
                    GuiUtils.SetupWindow(window, null, true);
                    GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, "Analytic31ConditionColorEditor");
                    // Taken before the dialog with clone true, so the condition expressions are
                    // deep-copied and edits made in the editor cannot change this snapshot.
                    var columnColorer = ToColumnColorer(wrapper, true);
                    if (GuiUtils.ShowDialog(window, true) == true)
                    {
                        ApplyColumnBinding(baseColumn, wrapper);
                        if (wrapper.IsEmpty)
                        {
                            _dicWrappers.Remove(baseColumn);
                        }
                        // Refreshing the default view makes the rows re-evaluate their background
                        // bindings.
                        CollectionViewSource.GetDefaultView(DataGrid.ItemsSource).Refresh();
                    }
                    else
                    {
                        CopyFromColumnColorer(columnColorer, wrapper);
                    }
                });

            }
        }

        /// <summary>
        /// Runs once per wrapper. It offers the binding paths of all grid columns sorted by
        /// description, and the current path defaults to this column's path or else the first one
        /// offered.
        /// </summary>
        private void Initialize(ConditionCalculatorsWrapper wrapper, DataGridColumn column)
        {
            if (wrapper.IsInitialized)
            {
                return;
            }
            wrapper.IsInitialized = true;
            wrapper.BindingPaths = GetAllPathDesc();
            PathDesc currPath = GetPathDesc(column) ?? wrapper.BindingPaths.FirstOrDefault();
            if (currPath == null)
            {
                return;
            }
            wrapper.CurrentPath = currPath.Path;
        }

        public string ColorSettings
        {
            // A wrapper without CurrentPath takes its column's path, or is skipped if the column
            // has none; the rest are serialised as a base64 list.
            get
            {
                var result = new List<ColumnColorer>();
                foreach (var pair in _dicWrappers)
                {
                    var wrapper = pair.Value;
                    if (string.IsNullOrEmpty(wrapper.CurrentPath))
                    {
                        var pathDesc = GetPathDesc(pair.Key);
                        if (pathDesc == null)
                        {
                            continue;
                        }
                        wrapper.CurrentPath = pathDesc.Path;
                    }
                    result.Add(ToColumnColorer(pair.Value, false));
                }
                return Serializer.SerializeToBase64String(result);
            }
            set
            {
                // Existing colouring is always cleared first, and null or empty input stops there.
                // Entries are matched by path to this handler's base columns; unknown paths and
                // empty rule sets are skipped. If several columns share a path the last one wins.
                // Any exception clears the wrapper dictionary.
                try
                {
                    _dicWrappers.Clear();
                    foreach (DataGridColumn column in Columns)
                    {
                        ApplyColumnBinding(column as DataGridBaseColumn, null);
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }
                    var columnColorers = Serializer.DeserializeFromBase64String<List<ColumnColorer>>(value);
                    if (columnColorers.Any())
                    {
                        var dicColumn = new Dictionary<string, DataGridBaseColumn>();
                        foreach (DataGridColumn column in Columns)
                        {
                            var baseColumn = column as DataGridBaseColumn;
                            if (baseColumn != null)
                            {
                                var pathDesc = GetPathDesc(column);
                                if (pathDesc != null)
                                {
                                    dicColumn[pathDesc.Path] = baseColumn;
                                }
                            }
                        }
                        foreach (ColumnColorer columnColorer in columnColorers)
                        {
                            string key = columnColorer.Key;
                            DataGridBaseColumn column;
                            if (!dicColumn.TryGetValue(key, out column))
                            {
                                continue;
                            }
                            var wrapper = new ConditionCalculatorsWrapper();
                            CopyFromColumnColorer(columnColorer, wrapper);
                            if (wrapper.IsEmpty)
                            {
                                continue;
                            }
                            _dicWrappers[column] = wrapper;
                            ApplyColumnBinding(column, wrapper);
                        }
                    }
                }
                catch (Exception)
                {
                    _dicWrappers.Clear();
                }
            }
        }

        /// <summary>
        /// ConditionCalculatorsWrapper stores each rule as one alternating sequence (expression,
        /// logic, expression, ...), which is split into two arrays: [e1, and, e2] gives Expressions
        /// [e1, e2] and Logics [and]. Colours are stored as ints.
        /// </summary>
        private ColumnColorer ToColumnColorer(ConditionCalculatorsWrapper wrapper, bool clone)
        {
            var result = new ColumnColorer
            {
                Key = wrapper.CurrentPath
            };
            foreach (var calcTupleWrapper in wrapper.CalcTupleWrappers)
            {
                var calc = calcTupleWrapper.Calculator;
                var conds = new List<ConditionExpression>();
                var logs = new List<ConditionLogic>();
                bool even = true;
                foreach (object o in calc.ConditionCollectionSequence)
                {
                    if (even)
                    {
                        var expression = (ConditionExpression)o;
                        if (clone)
                        {
                            expression = Serializer.DeepClone(expression);
                        }
                        conds.Add(expression);
                        even = false;
                    }
                    else
                    {
                        even = true;
                        logs.Add((ConditionLogic)o);
                    }
                }
                var ct = new CT
                {
                    Expressions = conds.ToArray(),
                    Logics = logs.ToArray(),
                    Color = DefColors.ToInt(calcTupleWrapper.Color),
                    SequentialExecution = calc.SequentialExecution
                };
                result.Items.Add(ct);
            }
            return result;
        }

        /// <summary>
        /// Inverse of ToColumnColorer: clears the wrapper, then re-interleaves each rule's arrays,
        /// stopping once the logics run out. Expressions [e1, e2] with Logics [and] give e1, and,
        /// e2: at k = 1 the break follows e2.
        /// </summary>
        private void CopyFromColumnColorer(ColumnColorer columnColorer, ConditionCalculatorsWrapper wrapper)
        {
            var calcTupleWrappers = wrapper.CalcTupleWrappers;
            calcTupleWrappers.Clear();
            foreach (CT ct in columnColorer.Items)
            {
                var calc = new ConditionCalculator
                {
                    SequentialExecution = ct.SequentialExecution
                };
                calcTupleWrappers.Add(new CalcTupleWrapper(new CalcTuple(calc, DefColors.ToColor(ct.Color))));
                var conds = ct.Expressions;
                var logs = ct.Logics;
                for (var k = 0; k < conds.Length; k++)
                {
                    calc.ConditionCollectionSequence.Add(conds[k]);
                    if (k >= logs.Length)
                        break;

                    calc.ConditionCollectionSequence.Add(logs[k]);
                }
            }
        }

        /// <summary>
        /// A null column, which is what a non-base column becomes after the cast, is ignored; no
        /// wrapper or an empty one clears the background. With no condition paths, the column's own
        /// binding path is used, and if that isn't a Binding the background is left as it was. Each
        /// path gets its own Binding in a MultiBinding whose converter receives the wrapper.
        /// </summary>
        private void ApplyColumnBinding(DataGridBaseColumn column, ConditionCalculatorsWrapper wrapper)
        {
            if (column == null)
            {
                return;
            }
            if (wrapper == null || wrapper.IsEmpty)
            {
                column.BackgroundBinding = null;
                return;
            }
            var paths = wrapper.GetAllPaths();
            if (!paths.Any())
            {
                var binding = column.Binding as Binding;
                if (binding == null)
                {
                    return;
                }
                paths.Add(binding.Path.Path);
            }
            var multBinding = new MultiBinding
            {
                Converter = BrushConditionConverter.Instance,
                ConverterParameter = wrapper
            };
            foreach (string path in paths)
            {
                multBinding.Bindings.Add(new Binding(path));
            }
            column.BackgroundBinding = multBinding;
        }

        /// <summary>
        /// Covers every column of the grid, not just this handler's, so rules can test values from
        /// other columns.
        /// </summary>
        private List<PathDesc> GetAllPathDesc()
        {
            var columns = DataGrid.Columns;
            var list = new List<PathDesc>();
            foreach (var dataGridColumn in columns)
            {
                var pd = GetPathDesc(dataGridColumn);
                if (pd != null)
                {
                    list.Add(pd);
                }
            }
            return list.OrderBy(a => a.Desc).ToList();
        }

        /// <summary>
        /// Reads the column's "Binding" member through CommonClasses.Common.GetValue; for a
        /// MultiBinding the first plain Binding is used, and the header string becomes the
        /// description.
        /// </summary>
        private PathDesc GetPathDesc(DataGridColumn column)
        {
            var value = CommonClasses.Common.GetValue(column, "Binding");
            if (value == null)
            {
                return null;
            }
            var header = column.Header as string;
            if (value is Binding)
            {
                return GetPathDescFromBinding((Binding)value, header);
            }
            if (value is MultiBinding)
            {
                var multiBinding = (MultiBinding)value;
                return GetPathDescFromBinding(multiBinding.Bindings.FirstOrDefault(a => a is Binding) as Binding, header);
            }
            return null;
        }

        private PathDesc GetPathDescFromBinding(Binding binding, string desc)
        {
            if (binding == null)
            {
                return null;
            }
            return new PathDesc(binding.Path.Path, desc);
        }
    }
}
