/*
 * Shows the peaks of a bound chromatogram as editable table rows. Binding a DataContext feeds
 * _chromatogramBind, whose change event sets MSD column visibility, rebinds the peak observer and
 * calls CreatePeaks. CreatePeaks flattens all channels into one PlainCollection of peak wrappers
 * and puts it in a filtered ListCollectionView used as the grid source; the filter combines the
 * view type and the search text. Commands add, remove, copy and paste peaks, and a committed edit
 * with several rows selected is copied to every other selected row later on the dispatcher.
 * BeginUpdate sets _isUpdated so rebuilds are skipped until EndUpdate or InternalEndUpdate clears
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.A4MSD.UI.Classes;
using Clipboard = System.Windows.Clipboard;
using Common = Welnovel.Analytic31.CommonClasses.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols
{
    /// <summary>
    /// Interaction logic for ComponentsTable.xaml
    /// </summary>
    public partial class ComponentsTable : IAnalytic31ViewControlDataGrid
    {
        /// <summary>
        /// Number of MSD column pairs and also of formula columns, since CreateFormulaFields loops
        /// over the same constant.
        /// </summary>
        public const int CountMSDColumns = 10;

        /// <summary>
        /// One entry per MSD index, added in index order, so entry i holds the mass and intensity
        /// columns bound to MsdIdentifications[i] and both can be shown or hidden together.
        /// </summary>
        readonly List<DuplexColumn> _msdColumns = new List<DuplexColumn>();
        AsyncRuner _asyncRunerSearch;
        /// <summary>
        /// Backing field of IsSearchMode; SearchFilter filters by text only while it is true.
        /// </summary>
        bool _isSearchMode;
        ComponentsViewType _viewType;

        #region Create columns
        [Localizable(false)]
        void CreateColumns()
        {
            // Each call appends to dataGrid.Columns, so this order is the default column order:
            // formula columns, then user field columns, then MSD pairs.
            CreateFormulaFields("ExternalItem.Formula.Value");
            dataGrid.CreateDefaultUserFieldColumns("ExternalItem");
            CreateMSDColumns();
        }

        void CreateMSDColumns()
        {
            // Headers use a 1-based number while bindings use the 0-based index; for i = 2 the
            // header gets 3 and the mass binding path is
            // "ExternalItem.MsdIdentifications[2].Mass".
            for (int i = 0; i < CountMSDColumns; i++)
            {
                int columnNumber = i + 1;
                var dc = new DuplexColumn();

                var valueColumn = new DataGridDoubleColumn
                {
                    Min = 0.0,
                    Max = 2147483647.0,
                    Header = string.Format(Properties.Resources.ComponentsTable_CreateMSDColumns_М_З__0_, columnNumber),
                    Binding = new Binding(string.Format("{0}[{1}].Mass", "ExternalItem.MsdIdentifications", i))

                };
                dataGrid.Columns.Add(valueColumn);
                dc.Mass = valueColumn;

                var deltaColumn = new DataGridDeltaValueColumn
                {
                    Min = 0.0,
                    MinDelta = 0.0,
                    Max = 100.0,
                    MaxDelta = 100.0,
                    Header = string.Format(Properties.Resources.ComponentsTable_CreateMSDColumns_Интенсивность__0_, columnNumber)
                };

                // The intensity cell background follows the IsWrong flag of the same
                // identification, passed through BackgroudConverter.
                deltaColumn.BackgroundBinding = new Binding(string.Format("{0}[{1}].IsWrong", "ExternalItem.MsdIdentifications", i))
                {
                    Converter = BackgroudConverter.Instance
                };

                // Value and Delta both come from the same Intensity object, and both are limited
                // to the 0..100 range set above.
                deltaColumn.Binding = new Binding(string.Format("{0}[{1}].Intensity.Value", "ExternalItem.MsdIdentifications", i));
                deltaColumn.BindingDelta = new Binding(string.Format("{0}[{1}].Intensity.Delta", "ExternalItem.MsdIdentifications", i));

                deltaColumn.Format.ShowError = true;
                deltaColumn.Format.FixedFormat = true;
                deltaColumn.Format.DecimalPlaces = -1;

                dataGrid.Columns.Add(deltaColumn);
                dc.Intensity = deltaColumn;

                _msdColumns.Add(dc);

                // All pairs start hidden; SetupMSDColumnVisibility later reveals the first
                // MSDIdentificationCount of them.
                dc.SetVisible(false);
            }
        }

        /// <summary>
        /// Shows the first n pairs and hides the rest; with n = 3, pairs 0, 1 and 2 are visible and
        /// 3 to 9 hidden, n of 10 or more shows all, and n of 0 or less hides all. Without a
        /// chromatogram the current visibility is kept.
        /// </summary>
        void SetupMSDColumnVisibility()
        {
            var chromatogram = _chromatogramBind.Chromatogram;
            if (chromatogram == null)
                return;

            int n = chromatogram.MSDIdentificationCount;
            int i = 0;

            foreach (var msdColumn in _msdColumns)
            {
                msdColumn.SetVisible(i < n);
                i++;
            }
        }

        /// <summary>
        /// Adds CountMSDColumns template columns. The index is appended to startPath with no
        /// separator, so the paths are "ExternalItem.Formula.Value0" to
        /// "ExternalItem.Formula.Value9". Each path serves as sort path, column key and binding
        /// path of both templates.
        /// </summary>
        [Localizable(false)]
        void CreateFormulaFields(string startPath)
        {
            // The prefixes registered here are the ones the XAML strings from GetDataTemplate and
            // GetDataEditTemplate use; without the two clr-namespace entries XamlReader could not
            // resolve FormulaToText or FormulaEditor.
            var pc = new ParserContext();
            pc.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            pc.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            pc.XmlnsDictionary.Add("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            pc.XmlnsDictionary.Add("d", "http://schemas.microsoft.com/expression/blend/2008");
            pc.XmlnsDictionary.Add("FormulaEditWindowControls", "clr-namespace:Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls;assembly=Welnovel.Analytic31.UserControls");
            pc.XmlnsDictionary.Add("ComponentsTableContols", "clr-namespace:Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols;assembly=Welnovel.Analytic31.UserControls");

            for (int i = 0; i < CountMSDColumns; i++)
            {
                var col = new DataGridTemplateColumn
                {
                    Header = Properties.Resources.ComponentsTable_CreateFormulaFields_Формула + " " + i,
                    MinWidth = 55.0
                };

                var path = startPath + i;

                col.SortMemberPath = path;
                ColumnHandlerProps.SetKey(col, path);
                // These columns are hidden until the user enables them, can be renamed, and are
                // grouped under one group name.
                ColumnHandlerProps.SetDefaultVisible(col, false);
                ColumnHandlerProps.SetCanChangeName(col, true);
                ColumnHandlerProps.SetDefaultName(col, col.Header as string);
                ColumnHandlerProps.SetGroup(col, Properties.Resources.ComponentsTable_CreateFormulaFields_Формула__Выражение);
                ColumnHandlerProps.SetDataGrid(col, dataGrid);

                col.CellTemplate = GetDataTemplate(path, pc);
                col.CellEditingTemplate = GetDataEditTemplate(path, pc);

                dataGrid.Columns.Add(col);
            }
        }

        /// <summary>
        /// Builds the display template as XAML text with path inserted verbatim into a Binding,
        /// encodes it as UTF-16 and parses it with XamlReader.Load using pc. The cast uses as, so
        /// the result is null if the XAML does not produce a DataTemplate.
        /// </summary>
        [Localizable(false)]
        public DataTemplate GetDataTemplate(string path, ParserContext pc)
        {
            var sb = new StringBuilder("<DataTemplate>");
            sb.AppendLine("<TextBlock Text=\"{Binding Path=" + path + ", Converter={x:Static ComponentsTableContols:FormulaToText.Instance}}\" />");
            sb.AppendLine("</DataTemplate>");

            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(sb.ToString())) { Position = 0 };
            var template = XamlReader.Load(stream, pc) as DataTemplate;

            return template;
        }

        /// <summary>
        /// The editing template hosts a FormulaEditor whose CurrentObject is the row's ExternalItem
        /// and whose Formula is bound two-way to path, so a finished edit writes back to that
        /// formula property.
        /// </summary>
        [Localizable(false)]
        public DataTemplate GetDataEditTemplate(string path, ParserContext pc)
        {
            var sb = new StringBuilder("<DataTemplate>");
            sb.AppendLine("<FormulaEditWindowControls:FormulaEditor BorderThickness=\"0\"");
            sb.AppendLine("CurrentObject=\"{Binding Path=ExternalItem}\"");
            sb.AppendLine("Formula=\"{Binding Path=" + path + ", Mode=TwoWay}\"");
            sb.AppendLine("/>");
            sb.AppendLine("</DataTemplate>");

            MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(sb.ToString())) { Position = 0 };
            var template = XamlReader.Load(stream, pc) as DataTemplate;

            return template;
        }
        #endregion


        #region ICommands

        void CreateCommands()
        {
            // Icon brushes are looked up in the control's resources with as, so a missing key
            // gives a null brush.
            Add = Analytic31Command.CreateCommand(a => AddNewComponent(), a => AddNewComponentCanExecute(), Resources["PlusBtnIcon"] as Brush, Resources["PlusBtnDisabledIcon"] as Brush, Properties.Resources.ComponentsTable_CreateCommands_Добавить_компонент);
            Remove = Analytic31Command.CreateCommand(a => RemoveComponent(), a => RemoveComponentCanExecute(), Resources["MinusBtnIcon"] as Brush, Resources["MinusBtnDisabledIcon"] as Brush, Properties.Resources.ComponentsTable_CreateCommands_Удалить_выделенные_компоненты);
            // The parameter is cast to ComponentsViewType; the view menu passes the enum value as
            // CommandParameter.
            ChangeView = Analytic31Command.CreateCommand(a => ViewType = (ComponentsViewType)a, a => true);
            Copy = Analytic31Command.CreateCommand(a => ApplicationCommands.Copy.Execute(null, dataGrid), a => ApplicationCommands.Copy.CanExecute(null, dataGrid), Properties.Resources.ComponentsTable_CreateCommands_Копировать);
            Paste = Analytic31Command.CreateCommand(a => ApplicationCommands.Paste.Execute(null, dataGrid), a => PasteCanExecute(), Properties.Resources.ComponentsTable_CreateCommands_Вставить);
            // Ctrl+F is added to the control's InputBindings, so the shortcut runs the same toggle
            // as the command.
            Search = Analytic31CommadExtensions.SetKeyGesture(Analytic31Command.CreateCommand(a => SwitchSearchMode(), a => true, Properties.Resources.ComponentsTable_CreateCommands_Поиск), new KeyGesture(Key.F, ModifierKeys.Control), InputBindings);
        }

        public AsyncRuner AsyncRunerSearch
        {
            // Created on first use and reused, so every search trigger goes through the same
            // runner, which ends in AsyncSearch.
            get { return _asyncRunerSearch ?? (_asyncRunerSearch = new AsyncRuner(AsyncSearch, true, 100) { Timeout = 500 }); }
        }

        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            AsyncRunerSearch.AsyncExecute(null);
        }

        void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape runs the Search command, which toggles IsSearchMode, so while searching it
            // leaves search mode and moves focus back to the grid.
            if (e.Key == Key.Escape)
                ((ICommand)Search).Execute(null);
        }

        void AsyncSearch(object value)
        {
            // Re-running the view filter is enough, because SearchFilter reads txtSearch.Text on
            // each call.
            Refresh();
        }

        void SwitchSearchMode()
        {
            // The filter is re-run in both directions; on leaving search mode SearchFilter returns
            // true for every row, so all rows come back.
            IsSearchMode = !IsSearchMode;
            if (IsSearchMode)
            {
                txtSearch.Focus();
                txtSearch.SelectAll();
            }
            else
                dataGrid.Focus();

            AsyncRunerSearch.AsyncExecute(null);
        }

        public IAnalytic31Command Search { get; private set; }

        public bool IsSearchMode
        {
            get { return _isSearchMode; }
            private set
            {
                _isSearchMode = value;
                OnPropertyChanged("IsSearchMode");
            }
        }

        public IAnalytic31Command Copy { get; private set; }
        public IAnalytic31Command Paste { get; private set; }
        public IAnalytic31Command Add { get; private set; }

        /// <summary>
        /// The new peak goes into the channel that owns the last row of Plain, or into the first
        /// integrable channel when the table is empty.
        /// </summary>
        void AddNewComponent()
        {
            var peak = Plain.LastOrDefault();
            AddNewComponent(peak == null
                                ? _chromatogramBind.Chromatogram.Channels.FirstOrDefault(a => a.IsIntegrable)
                                : peak.ExternalItem.FindOwner<Channel>());
        }

        void AddNewComponent(Channel channel)
        {
            if (channel == null)
                return;

            var peak = new Peak{Name = Properties.Resources.ComponentsTable_AddNewComponent_Компонент};
            var m = DataContext as IAnalytic31View;
            if (m != null)
            {
                var marker = m.Marker;
                // The cursor marker becomes the retention time only when it is a finite number;
                // otherwise the peak keeps its default time.
                if (!double.IsNaN(marker) && !double.IsInfinity(marker))
                {
                    peak.Retention.Time.Value = marker;
                }
            }
            channel.Peaks.Add(peak);

            // Selecting the new row is queued on the dispatcher instead of done now, so the search
            // for its row runs after the add has been processed.
            Dispatcher.BeginInvoke((Action)(() => AsyncCellSelectExecuted(peak)));
        }

        /// <summary>
        /// Scans the grid's filtered items for the wrapper of this peak and, on a match, makes its
        /// first cell current and starts editing. If the view filter hides the new peak, nothing is
        /// selected.
        /// </summary>
        void AsyncCellSelectExecuted(object value)
        {
            var peak = value as Peak;
            if (Common.IsNull(peak))
                return;

            foreach (var item in dataGrid.Items)
            {
                var eitem = item as ExternalItemWrapper<Peak>;
                if (!Common.IsNull(eitem) && eitem.ExternalItem == peak)
                {
                    dataGrid.Items.MoveCurrentTo(item);
                    dataGrid.ScrollIntoView(item);
                    dataGrid.Focus();

                    dataGrid.CurrentCell = new DataGridCellInfo(item, dataGrid.Columns[0]);
                    dataGrid.BeginEdit();
                    return;
                }
            }
        }

        bool AddNewComponentCanExecute()
        {
            return _chromatogramBind.Chromatogram != null;
        }

        public IAnalytic31Command Remove { get; set; }

        bool RemoveComponentCanExecute()
        {
            return dataGrid.SelectedItems.Count > 0;
        }

        /// <summary>
        /// BeginUpdate makes CreatePeaks return early while the removals fire collection events.
        /// The source is detached during removal and the same Items are reattached afterwards.
        /// InternalEndUpdate clears the flag without rebuilding.
        /// </summary>
        void RemoveComponent()
        {
            BeginUpdate();

            // Copied into a list first, because removing rows changes SelectedItems while the loop
            // runs; the cast fails if any selected item is not a peak wrapper.
            var selectedItems = dataGrid.SelectedItems.Cast<ExternalItemWrapper<Peak>>().ToList();
            dataGrid.ItemsSource = null;
            foreach (var item in selectedItems)
            {
                Plain.Remove(item);
            }
            
            dataGrid.SafeSetItemSource(Items);

            InternalEndUpdate();
            dataGrid.Focus();
        }

        void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = RemoveComponentCanExecute();
        }

        void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveComponent();
        }

        public IAnalytic31Command ChangeView { get; private set; }

        public ComponentsViewType ViewType
        {
            get { return _viewType; }
            set
            {
                // An unchanged value returns early and skips the refresh. The converter gets the
                // new type before the filter runs again.
                if (_viewType == value) return;

                _viewType = value;
                _converter.ViewType = value;
                Refresh();
                OnPropertyChanged("ViewType");
            }
        }

        /// <summary>
        /// Custom clipboard format under which copied peaks are stored next to the plain text.
        /// </summary>
        const string WelnovelPeaks = "WelnovelPeaks";

        void OnDataGridCopyToClipboard(object sender)
        {
            var dataGridEx = sender as DataGrid;

            if (dataGridEx == null)
                return;

            var selectedItems = dataGridEx.SelectedItems;
            if (selectedItems == null)
                return;

            var peaks = selectedItems.Cast<ExternalItemWrapper<Peak>>().Select(a => a.ExternalItem).ToList();

            // The text part is whatever GuiUtils.ClipboardSafeGetText returns; the peak list goes
            // under WelnovelPeaks, so a paste inside the program gets real Peak objects.
            IDataObject data = new DataObject(DataFormats.Text, GuiUtils.ClipboardSafeGetText());
            data.SetData(WelnovelPeaks, peaks);

            Exception ex = null;
            // Tries SetDataObject up to three times and waits 123 ms after each failure; the loop
            // stops at the first success, and only the last exception is logged.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    Clipboard.SetDataObject(data);
                    ex = null;
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    System.Threading.Thread.Sleep(123);
                }

                if (ex == null)
                    break;
            }
            if (ex != null)
                StaticLog.Log(ex);
        }

        bool PasteCanExecute()
        {
            try
            {
                // Any exception while reading the clipboard counts as nothing to paste, which
                // disables the Paste command.
                return _chromatogramBind.Chromatogram != null && Clipboard.GetData(WelnovelPeaks) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void PasteFromClipboard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var peaks = Clipboard.GetData(WelnovelPeaks) as List<Peak>;
            if (peaks == null)
                return;

            var viewControl = DataContext as IAnalytic31View;
            Channel channel = null;
            if (viewControl != null)
            {
                channel = viewControl.ActiveChannel;
            }
            // Target channel: the view's active channel if it is integrable, otherwise the first
            // integrable channel of the chromatogram. With neither available, nothing is pasted.
            if (channel == null || !channel.IsIntegrable)
            {
                var chr = _chromatogramBind.Chromatogram;
                if (chr == null)
                    return;
                channel = chr.Channels.FirstOrDefault(a => a.IsIntegrable);
            }
            if (channel == null)
                return;

            // Same update pattern as RemoveComponent: rebuilds are suppressed while peaks are
            // added, and the existing Items are reattached afterwards.
            BeginUpdate();
            dataGrid.ItemsSource = null;
            foreach (Peak peak in peaks)
            {
                channel.Peaks.Add(peak);
            }
            dataGrid.ItemsSource = Items;
            InternalEndUpdate();

            if (viewControl != null)
            {
                viewControl.ActiveChannel = channel;
                viewControl.SelectedPeak = peaks.FirstOrDefault();
            }

            // Selects the row of every pasted peak. Each matched peak is removed from the list so
            // it is matched once, and the last match in Plain order is scrolled into view.
            object lastSelected = null;
            var plain = Plain;
            if (plain != null)
                foreach (var externalItemWrapper in plain)
                {
                    if (peaks.Any(a => a == externalItemWrapper.ExternalItem))
                    {
                        peaks.Remove(externalItemWrapper.ExternalItem);
                        dataGrid.SelectedItems.Add(externalItemWrapper);
                        lastSelected = externalItemWrapper;
                    }
                }


            if (lastSelected != null)
                dataGrid.ScrollIntoView(lastSelected);

            dataGrid.Focus();
        }
        #endregion


        #region Create Nodes

        readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
        readonly PeaksBind _peaksBind = new PeaksBind();

        /// <summary>
        /// Columns are created before the binds are wired, so SetupMSDColumnVisibility always finds
        /// _msdColumns filled. The commands read icon brushes from Resources, which
        /// InitializeComponent loads.
        /// </summary>
        public ComponentsTable()
        {
            InitializeComponent();

            CreateColumns();

            _chromatogramBind.Changed += ChromatogramBindChanged;
            _chromatogramBind.BindPropertyChanged += _chromatogramBind_BindPropertyChanged;
            _peaksBind.CollectionChanged += PeaksBindCollectionChanged;

            CreateCommands();

            // Runner for propagating multi-row edits; its callback AsyncExecute passes the work on
            // to the dispatcher.
            _asyncRuner = new AsyncRuner(AsyncExecute, false, 100) { Timeout = 100 };

            // May be null if the resource is missing; CreatePeaks checks for that before using it.
            _converter = TryFindResource("ExternalItemToPeak") as ExternalItemToPeak;

            var s = dataGrid.RowHeaderStyle;
            if (s != null)
            {
                // The setter is added to the existing row header style, so row headers show a hand
                // cursor.
                s.Setters.Add(new Setter(CursorProperty, Cursors.Hand));
            }
        }

        void _chromatogramBind_BindPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MSDIdentificationCount changes affect the table here; other bind property
            // changes are ignored.
            if (e.PropertyName == "MSDIdentificationCount")
            {
                SetupMSDColumnVisibility();
            }
        }

        readonly ExternalItemToPeak _converter;
        ListCollectionView _items;
        readonly AsyncRuner _asyncRuner;

        public ListCollectionView Items
        {
            get { return _items; }
            private set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Returns this so the call can be chained. The view type is registered in the chosen
        /// storage under id plus "ComponentsTableViewType", with a getter and a setter that casts
        /// the stored value back to ComponentsViewType.
        /// </summary>
        public ComponentsTable SetDataGridProps(string id, string name, StorageType storage)
        {
            dataGrid.SetStorage(storage);
            dataGrid.SetName(name);
            dataGrid.SetId(id);
            Storage.GetStorage(storage).Register(id + "ComponentsTableViewType",
                () => ViewType, a => ViewType = (ComponentsViewType)a);

            return this;
        }

        void CancelEdit()
        {
            // Called twice so that both the cell-level and the row-level edit are cancelled;
            // CommitEdit is paired the same way elsewhere.
            dataGrid.CancelEdit();
            dataGrid.CancelEdit();
        }

        /// <summary>
        /// A new chromatogram means new MSD counts, a new peak observer and a full rebuild of the
        /// rows.
        /// </summary>
        void ChromatogramBindChanged(object obj, string name)
        {
            SetupMSDColumnVisibility();
            _peaksBind.Bind(_chromatogramBind.Chromatogram);
            CreatePeaks();
        }

        /// <summary>
        /// Calls CreatePeaks once per Channel in the change, so adding two channels rebuilds twice;
        /// the loop stops at the first item that is not a Channel.
        /// </summary>
        void PeaksBindCollectionChanged(object sender, EventArgs e)
        {
            var eNotifyCollectionChanged = e as NotifyCollectionChangedEventArgs;
            if (eNotifyCollectionChanged == null)
                return;

            var enumerable = eNotifyCollectionChanged.NewItems ?? eNotifyCollectionChanged.OldItems;
            if (enumerable == null)
                return;

            foreach (var item in enumerable)
            {
                if (!(item is Channel))
                    break;

                CreatePeaks();
            }
        }

        public PlainCollection<Peak> Plain { get; private set; }

        /// <summary>
        /// Does nothing while _isUpdated is set. Otherwise it wraps every channel in ChannelEx,
        /// flattens their peaks into one collection, gives that collection to the converter and
        /// builds a filtered view over it. The edit is cancelled before the source is swapped; a
        /// null collection leaves Items and the grid empty.
        /// </summary>
        void CreatePeaks()
        {
            if (_isUpdated)
                return;

            var plainCollection = _chromatogramBind.Chromatogram.GetPlainCollection(a => new ChannelEx(a));

            if (_converter != null)
            {
                _converter.Collection = plainCollection;
            }

            ListCollectionView newItems = null;
            if (plainCollection != null)
            {
                newItems = new ListCollectionView(plainCollection) { Filter = ItemsFilter };
            } 

            CancelEdit();
            Items = newItems;
            Plain = plainCollection;
            dataGrid.SafeSetItemSource(Items);
        }

        /// <summary>
        /// All and Full show every row that passes the search; every other view type also requires
        /// a permanent peak, and in those types objects that are not peak wrappers are rejected.
        /// </summary>
        bool ItemsFilter(object obj)
        {
            if (ViewType == ComponentsViewType.All || ViewType == ComponentsViewType.Full)
                return SearchFilter(obj as ExternalItemWrapper<Peak>);

            var item = obj as ExternalItemWrapper<Peak>;
            if (item == null)
                return false;

            return item.ExternalItem.IsPermanent && SearchFilter(item);
        }

        /// <summary>
        /// Case-insensitive substring match on Name, Group or Standard; for example "ben" matches a
        /// peak named "Benzene". Empty search text lets every row through.
        /// </summary>
        bool SearchFilter(ExternalItemWrapper<Peak> externalItem)
        {
            if (!IsSearchMode)
                return true;

            var txt = txtSearch.Text;
            if (string.IsNullOrEmpty(txt))
                return true;

            var peak = externalItem.ExternalItem;

            return peak.Name.ContainsEx(txt, StringComparison.InvariantCultureIgnoreCase)
                || peak.Group.ContainsEx(txt, StringComparison.InvariantCultureIgnoreCase)
                || peak.Standard.ContainsEx(txt, StringComparison.InvariantCultureIgnoreCase);
        }


        /// <summary>
        /// Works on the default view of the current ItemsSource, so it does nothing while the
        /// source is null.
        /// </summary>
        void Refresh()
        {
            CancelEdit();
            var v = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            if (v == null)
                return;
            v.Refresh();
        }

        bool _isEditing;
        /// <summary>
        /// True from BeginUpdate until EndUpdate or InternalEndUpdate; while true CreatePeaks does
        /// nothing. A DataContext change also clears it.
        /// </summary>
        bool _isUpdated;

        void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _isEditing = true;
        }

        /// <summary>
        /// Propagation happens only for a committed edit with more than one row selected. The
        /// selection is copied into AsyncRunnerParams now, because it may change before the runner
        /// fires.
        /// </summary>
        void DataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _isEditing = false;

            if (Common.IsNull(dataGrid.SelectedItems))
                return;

            if (dataGrid.SelectedItems.Count == 1)
                return;

            if (e.EditAction == DataGridEditAction.Commit)
            {
                _asyncRuner.AsyncExecute(new AsyncRunnerParams(e, dataGrid.SelectedItems));
            }
        }

        /// <summary>
        /// Runner callback; it queues AsyncGroupChange on the control's dispatcher, where the grid
        /// and its items are changed.
        /// </summary>
        void AsyncExecute(object value)
        {
            Dispatcher.BeginInvoke((Action)(() => AsyncGroupChange((AsyncRunnerParams)value)));
        }

        /// <summary>
        /// Snapshot of one edit: the event arguments and a list copy of the rows selected when the
        /// edit ended.
        /// </summary>
        internal class AsyncRunnerParams
        {
            public DataGridCellEditEndingEventArgs E { get; private set; }
            public IList SelectedItems { get; private set; }

            internal AsyncRunnerParams(DataGridCellEditEndingEventArgs e, IList selectedItems)
            {
                E = e;
                SelectedItems = selectedItems.Cast<object>().ToList();
            }
        }

        /// <summary>
        /// Copies the value just edited in one row to every other selected row. The edit is
        /// committed with the handler detached so the commit does not schedule propagation again.
        /// The value is read from the edited row through the column's SortMemberPath and written to
        /// the other rows; the channel column maps to "CollectionWrapper" so the owning collection
        /// is copied. Without a sort path nothing is copied.
        /// </summary>
        void AsyncGroupChange(AsyncRunnerParams param)
        {
            try
            {
                var e = param.E;

                var value = e.Row.DataContext as ExternalItemWrapper<Peak>;
                if (value == null)
                    return;

                dataGrid.CellEditEnding -= DataGridCellEditEnding;
                dataGrid.CommitEdit();
                dataGrid.CommitEdit();
                dataGrid.CellEditEnding += DataGridCellEditEnding;

                var column = e.Column;
                if (column == null)
                    return;

                var path = column.SortMemberPath;
                if (path == "CollectionWrapper.Tag.Channel.Name")
                    path = "CollectionWrapper";
                if (string.IsNullOrEmpty(path))
                    return;

                object valueToSet = Common.GetValue(value, path);

                Stream funcstream = null;
                Type functype = null;

                // A CalibrationFunction is serialized to JSON once and deserialized again for each
                // row, so every row gets its own instance instead of sharing the edited one.
                if (valueToSet is CalibrationFunction)
                {
                    funcstream = new MemoryStream();
                    Serializer.SerializeToJSON(valueToSet, funcstream);
                    functype = valueToSet.GetType();
                }

                foreach (ExternalItemWrapper<Peak> item in param.SelectedItems)
                {
                    if (item != value)
                    {
                        if (funcstream == null)
                            Common.SetValue(item, path, valueToSet);
                        else
                        {
                            funcstream.Position = 0;
                            var newData = Serializer.DeserializeFromJSONType(funcstream, functype);
                            Common.SetValue(item, path, newData);
                        }
                    }
                }
                // Delta-valued cells also carry their delta; for
                // "ExternalItem.MsdIdentifications[0].Intensity.Value" the delta path becomes
                // "ExternalItem.MsdIdentifications[0].Intensity.Delta" and its value is copied the
                // same way.
                if (path.EndsWith(".Intensity.Value") || path.EndsWith(".Concentration.Value"))
                {
                    path = path.Replace(".Value", ".Delta");
                    valueToSet = Common.GetValue(value, path);
                    foreach (ExternalItemWrapper<Peak> item in param.SelectedItems)
                    {
                        if (item != value)
                        {
                            Common.SetValue(item, path, valueToSet);
                        }
                    }
                }
            }
            catch (InvalidDataContractException ex1)
            {
                StaticLog.Log(ex1, true);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Returns the value itself unless it is a CalibrationFunction, which is deep-cloned
        /// through Serializer.
        /// </summary>
        static object CloneIfNeeded(object value)
        {
            if (!(value is CalibrationFunction))
                return value;

            return Serializer.DeepClone<object>(value);
        }

        /// <summary>
        /// For the calibration column the copied text is the peak's calibration function formatted
        /// by FunctionToStr with the column handler's DigitFormat; without a handler the default
        /// clipboard content is kept.
        /// </summary>
        void DataGridTemplateColumnCopyingCellClipboardContent(object sender, DataGridCellClipboardEventArgs e)
        {
            var item = e.Item as ExternalItemWrapper<Peak>;
            var column = sender as DataGridColumn;

            if (item == null || column == null)
            {
                return;
            }

            var handler = column.GetValue(ColumnHandlerProps.ColumnHandlerProperty) as ColumnHandler;

            if (handler == null)
                return;

            e.Content = FunctionToStr.Instance.Convert(item.ExternalItem.CalibrationFunc, handler.DigitFormat);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Names of the permanent peaks, in Plain order.
        /// </summary>
        public IEnumerable<string> StandartItems
        {
            get { return Plain.Select(a => a.ExternalItem).Where(peak => peak.IsPermanent).Select(peak => peak.Name); }
        }

        void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Cleared first so an update left open under the old context cannot block rebuilding
            // for the new one; a null context keeps the old binding.
            _isUpdated = false;

            if (DataContext == null)
                return;

            _chromatogramBind.Bind(DataContext);
        }

        void ShowGraduations()
        {
            var chromatogram = DataContext as IAnalytic31View;
            if (chromatogram == null)
                return;

            chromatogram.ShowGraduation();
        }

        void DataGridPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        void DataGridPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new context menu is built on each right-button release: the default grid menu with
            // edit, add, remove, copy, paste and search, plus the view submenu on top. Marking the
            // event handled stops the default handling.
            if (e.ChangedButton != MouseButton.Right)
                return;

            e.Handled = true;
            var cmd = Analytic31Commands.GetCommand(Analytic31CommandType.Edit);

            var cm = DataGridExtension.CreateDefaultDataGridContextMenu(
                DataGridExtension.ApplyOnMenuItemClick(sender as DataGrid, this.DataContext),
                VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement),
                cmd, Add, Remove,
                new Separator(), Copy, Paste, Search,
                new Separator());

            var menu = CreateViewMenu(cm);

            dataGrid.ContextMenu = menu;
            CancelEdit();
            menu.IsOpen = true;
        }

        /// <summary>
        /// The submenu lists every ComponentsViewType except All and OnlyComponentsWithPoints,
        /// checks the current one, and each item runs ChangeView with its enum value.
        /// </summary>
        ContextMenu CreateViewMenu(ContextMenu menu)
        {
            var submenu = new MenuItem { Header = Properties.Resources.ComponentsTable_CreateViewMenu_Вид };
            menu.Items.Insert(0, new Separator());
            menu.Items.Insert(0, submenu);

            foreach (ComponentsViewType item in Enum.GetValues(typeof(ComponentsViewType)))
            {
                switch (item)
                {
                    case ComponentsViewType.All:
                    case ComponentsViewType.OnlyComponentsWithPoints:
                        continue;
                }

                var mnu = new MenuItem
                {
                    Header = item.ConvertToString(),
                    IsCheckable = true,
                    IsChecked = item == ViewType,
                    Command = ChangeView,
                    CommandParameter = item
                };
                submenu.Items.Add(mnu);
            }
            return menu;
        }

        /// <summary>
        /// Starts a batch: CreatePeaks is skipped until EndUpdate, which rebuilds once.
        /// InternalEndUpdate only clears the flag and is used where the existing Items are
        /// reattached by hand.
        /// </summary>
        public void BeginUpdate()
        {
            StaticLog.Log("Info", "ComponentsTable BeginUpdate");

            _isUpdated = true;

            CancelEdit();
        }

        public void EndUpdate()
        {
            InternalEndUpdate();
            CreatePeaks();
        }

        void InternalEndUpdate()
        {
            StaticLog.Log("Info", "ComponentsTable EndUpdate");

            _isUpdated = false;
        }

        void OnFunctionPopupClosed()
        {
            // Commits both the cell-level and the row-level edit once the function popup closes.
            dataGrid.CommitEdit();
            dataGrid.CommitEdit();
        }

        public ColumnHandler[] GetAllColumnHandlers()
        {
            return dataGrid.GetAllColumnHandlers();
        }
    }
}
