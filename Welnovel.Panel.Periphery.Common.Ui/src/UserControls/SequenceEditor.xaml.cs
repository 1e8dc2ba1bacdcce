/*
 * Shows the samples of an ISequence in the GrdSequence grid and keeps each column's order,
 * visibility and width in SequenceEditorManager.Columns storages, keyed by ColumnsStorageName plus
 * the column header. Setting Sequence adds one column per SampleInfo extra property, then
 * ReBindColumns reorders every column by its stored DisplayIndex and binds it two-way to its
 * storage. Caller-supplied CustomColumns are kept at the front of the grid as the collection
 * changes. Popups for the method, instrument method, channels and purpose act on the clicked row
 * or the selected rows; method edits go through a Merger over the selected SampleInfo objects.
 */
using Welnovel.Controls.Common;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    public partial class SequenceEditor
    {
        public static string NotDeletableToken = "DoNotDelete";
        /// <summary>
        /// Merger built on the last method-editor click; it is disposed before a new one replaces
        /// it and is disposed and cleared when the method popup closes.
        /// </summary>
        private Merger<SampleInfo> _merger;
        #region Constructor, initialization

        public SequenceEditor()
        {
            // The new collection is empty, so the change callback's insert action never runs
            // before InitializeComponent creates GrdSequence; the callback only attaches the
            // collection listener.
            CustomColumns = new ObservableCollection<DataGridColumn>();
            // Each time the control becomes visible it registers itself as the manager's current
            // editor; NewValue arrives boxed, hence the type test before the cast.
            IsVisibleChanged += (sender, args) =>
            {
                if (args.NewValue is bool && (bool)args.NewValue)
                {
                    SequenceEditorManager.SequenceEditorContainer.CurrentEditor = this;
                }
            };
            InitializeComponent();
        }

        #endregion

        #region CustomColumns Dependency Property

        public static readonly DependencyProperty CustomColumnsProperty = DependencyProperty.Register(
            "CustomColumns",
            typeof(ObservableCollection<DataGridColumn>),
            typeof(SequenceEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, CustomColumnsChanged));

        /// <summary>
        /// Removes the old collection's columns from the grid and detaches its listener, then
        /// inserts the new ones at index 0 in reverse. For [A, B], B goes in first and A goes in
        /// front of it, so the grid starts with A, B in collection order.
        /// </summary>
        private static void CustomColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as SequenceEditor;
            if (null == editor)
            {
                return;
            }

            var oldColumns = e.OldValue as ObservableCollection<DataGridColumn>;
            if (null != oldColumns)
            {
                ProcessCustomColumns(oldColumns, column => editor.GrdSequence.Columns.Remove(column));
                oldColumns.CollectionChanged -= editor.CustomColumnsCollectionChanged;
            }
            var newColumns = e.NewValue as ObservableCollection<DataGridColumn>;
            if (null != newColumns)
            {
                ProcessCustomColumns(newColumns.Reverse(), column => editor.GrdSequence.Columns.Insert(0, column));
                newColumns.CollectionChanged += editor.CustomColumnsCollectionChanged;
            }
        }

        private void CustomColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // By now CustomColumns already holds the new item, so Count - 1 is its place
                    // after the earlier custom columns. With two custom columns and C added, Count
                    // is 3 and C is inserted at grid index 2.
                    ProcessCustomColumns(e.NewItems.OfType<DataGridColumn>().Reverse(), column => GrdSequence.Columns.Insert(CustomColumns.Count - 1, column));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    ProcessCustomColumns(e.OldItems.OfType<DataGridColumn>(), column => GrdSequence.Columns.Remove(column));
                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                // Replace, Move and Reset leave the grid's columns as they are.
                case NotifyCollectionChangedAction.Reset:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void ProcessCustomColumns(IEnumerable<DataGridColumn> columns, Action<DataGridColumn> columnAction)
        {
            foreach (var column in columns)
            {
                columnAction(column);
            }
        }
          
        public ObservableCollection<DataGridColumn> CustomColumns
        {
            get { return (ObservableCollection<DataGridColumn>)GetValue(CustomColumnsProperty); }
            set { SetValue(CustomColumnsProperty, value); }
        }

        #endregion

        #region Sequence Dependency Property

        public static readonly DependencyProperty SequenceProperty = DependencyProperty.Register(
            "Sequence",
            typeof(ISequence),
            typeof(SequenceEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SeequenceChanged));

        public ISequence Sequence
        {
            get { return (ISequence)GetValue(SequenceProperty); }
            set { SetValue(SequenceProperty, value); }
        }

        /// <summary>
        /// Runs only for a SequenceEditor and a non-null new sequence; setting Sequence to null
        /// leaves the columns in place. A fresh SampleInfo serves as the template for the list of
        /// extra properties.
        /// </summary>
        private static void SeequenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as SequenceEditor;
            if (null == editor)
            {
                return;
            }

            var sequence = e.NewValue as ISequence;
            if (null == sequence)
            {
                return;
            }

            var sampleInfo = new SampleInfo();

            for (var i = 0; i < sampleInfo.ExtraProps.Count; i++)
            {
                var extraProp = sampleInfo.ExtraProps[i];
                var extraPropColumnHeader = extraProp.Name;
                // Headers are compared as strings, so setting another sequence does not add a
                // second column for an extra property that already has one.
                if (editor.GrdSequence.Columns.All(c => (c.Header as string) != extraPropColumnHeader))
                {
                    var ii = i;
                    // For i = 2 the path is "SampleInfo.ExtraProps[2].Value"; the PropertyChanged
                    // trigger writes each edit back as it is typed.
                    editor.GrdSequence.Columns.Add(new DataGridUniversalColumn
                    {
                        Binding = new Binding(string.Format("SampleInfo.ExtraProps[{0}].Value", ii)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged },
                        Header = extraPropColumnHeader,
                        Visibility = extraProp.IsActiveByDefault ? Visibility.Visible : Visibility.Collapsed
                    });
                }
            }
            UpdateTags(sequence.Samples);
            // Runs after the extra-property columns are added, so they also get a storage, an
            // ordering and bindings.
            editor.ReBindColumns();
        }

        public IEnumerable<CustomUniversalColumn> PermanentColumns
        {
            get
            {
                // Null until the grid exists; otherwise only the columns of type
                // CustomUniversalColumn.
                return GrdSequence != null ? GrdSequence.Columns.OfType<CustomUniversalColumn>() : null;
            }
        }

        /// <summary>
        /// The two delegates decide whether handlers are attached or detached. If the samples
        /// collection raises no change notifications, the method returns without touching any
        /// sample's info handler either.
        /// </summary>
        private void SubscribeChanged(IEnumerable<ISample> samples, Action<INotifyCollectionChanged, NotifyCollectionChangedEventHandler> action, Action<ISampleInfo, PropertyChangedEventHandler> infoAction)
        {
            var notifyCollectionChanged = samples as INotifyCollectionChanged;
            if (null == notifyCollectionChanged)
            {
                return;
            }
            action(notifyCollectionChanged, SequenceCollectionChanged);

            foreach (var sample in samples)
            {
                infoAction(sample.SampleInfo, SampleInfoPropertyChanged);
            }
        }

        private void SampleInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateTags(Sequence.Samples);
        }

        /// <summary>
        /// Keeps the per-sample handlers in step with the collection: removed samples lose
        /// SampleInfoPropertyChanged, added ones gain it. A Reset carries no OldItems, so nothing
        /// is detached then.
        /// </summary>
        private void SequenceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTags(sender as IEnumerable<ISample>);
            if (null != e.OldItems)
            {
                foreach (var sample in e.OldItems.OfType<ISample>())
                {
                    sample.SampleInfo.PropertyChanged -= SampleInfoPropertyChanged;
                }
            }

            if (null != e.NewItems)
            {
                foreach (var sample in e.NewItems.OfType<ISample>())
                {
                    sample.SampleInfo.PropertyChanged += SampleInfoPropertyChanged;
                }
            }
        }

        private static void UpdateTags(IEnumerable<ISample> samples)
        {
        }
        #endregion

        #region RowStyle Dependency Property

        public static readonly DependencyProperty RowStyleProperty = DependencyProperty.Register(
            "RowStyle",
            typeof(Style),
            typeof(SequenceEditor),
            new FrameworkPropertyMetadata(null));

        public Style RowStyle
        {
            get { return (Style)GetValue(RowStyleProperty); }
            set { SetValue(RowStyleProperty, value); }
        }

        #endregion

        #region ColumnsStorageName Dependency Property

        public static readonly DependencyProperty ColumnsStorageNameProperty = DependencyProperty.Register(
            "ColumnsStorageName",
            typeof(string),
            typeof(SequenceEditor),
            new PropertyMetadata(string.Empty));

        public string ColumnsStorageName
        {
            get { return (string)GetValue(ColumnsStorageNameProperty); }
            set { SetValue(ColumnsStorageNameProperty, value); }
        }

        private static void BindColumn(DataGridColumn column, string storageName = null)
        {
            // Fixed cap on the width a column can be dragged or auto-sized to.
            column.MaxWidth = 4000;
            // Storage key is the prefix joined to the header: prefix "Main" and header "Volume"
            // give "MainVolume"; a null prefix contributes nothing.
            var storage = SequenceEditorManager
                .Columns[storageName + column.Header];
            // On a storage's first use it is seeded from the column's current visibility and
            // width, so the column's starting values are what the two-way bindings below push
            // back. DisplayIndex is not seeded here.
            if (storage.IsFirstTimeStorage)
            {
                storage.Visibility = column.Visibility;
                storage.Width = column.Width;
                storage.IsFirstTimeStorage = false;
            }
            
            var displayIndexBinding = new Binding("DisplayIndex") {
                Source = storage,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            var visibilityBinding = new Binding("Visibility") {
                Source = storage,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            var widthBinding = new Binding("Width") {
                Source = storage,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            
            // Two-way bindings write the user's reordering, hiding and resizing back into the
            // storage and apply stored values to the column.
            BindingOperations.SetBinding(column, DataGridColumn.DisplayIndexProperty, displayIndexBinding);
            BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, visibilityBinding);
            BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, widthBinding);
        }

        private static void ClearColumnBinding(DataGridColumn column)
        {
            // Removes the storage link for visibility and display index only.
            BindingOperations.ClearBinding(column, DataGridColumn.VisibilityProperty);
            BindingOperations.ClearBinding(column, DataGridColumn.DisplayIndexProperty);
        }


        private void ReBindColumns()
        {
            if (GrdSequence?.Columns == null)
            {
                return;
            }
            // Pairs every column with its storage and sorts by the stored DisplayIndex; OrderBy is
            // stable, so ties keep their grid order. ToArray takes the snapshot before Clear
            // empties the collection being read.
            var columns = GrdSequence.Columns.Select(c =>
            {
                var storage = SequenceEditorManager
                    .Columns[ColumnsStorageName + c.Header];
                return new {Column = c, ColumnStorage=storage};
            }).OrderBy(c=>c.ColumnStorage.DisplayIndex).ToArray();
            // Re-adding in sorted order makes the collection order match the saved order before
            // the DisplayIndex bindings are applied.
            GrdSequence.Columns.Clear();

            foreach (var column in columns)
            {
                GrdSequence.Columns.Add(column.Column);
            }
            // Caps stored indices before binding so no DisplayIndex handed to the grid is at or
            // past its column count.
            CheckStorage(SequenceEditorManager.Columns, ColumnsStorageName, GrdSequence.Columns.Count);
            foreach (var dataGridColumn in GrdSequence.Columns)
            {
                BindColumn(dataGridColumn, ColumnsStorageName);
            }
            
        }

        /// <summary>
        /// Checks every storage whose name starts with the prefix; an empty prefix matches every
        /// storage. With 5 columns a stored index of 7 becomes 4; only the upper bound is capped.
        /// </summary>
        private static void CheckStorage(ColumnStorages storages, string storageName,  int columnsCount)
        {
            foreach (var columnStorage in storages.Where(s=>s.Name.StartsWith(storageName)))
            {
                columnStorage.DisplayIndex = Math.Min(columnStorage.DisplayIndex, columnsCount - 1);
            }
        }

        #endregion

        private void EditorLoaded(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to the nearest UserControl that is an IPeripheryPage and
            // hands its TaskManager to the shared helper; outside such a page nothing changes.
            var parent = this.GetVisualParent<UserControl>(c => c is IPeripheryPage);
            var page = parent as IPeripheryPage;
            if (null == page)
            {
                return;
            }
            TaskManagerHelper.Instance.TaskManager = page.TaskManager;
        }

        public DataGrid SequenceDataGrid { get { return GrdSequence;} }

        #region Methods

        /// <summary>
        /// A second click on the same button closes the popup; a click on another row's button
        /// rebinds and reopens it there. Handled stays false so the click keeps routing.
        /// </summary>
        private void MethodEditorClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (null == button)
            {
                return;
            }
            if (_merger!=null){
                _merger.Dispose();
            }
            // The selected rows' infos are merged with the clicked row's info as the edited
            // source; each SampleInfo must be the concrete SampleInfo type or the cast throws.
            _merger = new Merger<SampleInfo>(GrdSequence.SelectedItems.OfType<ISample>().Select(s=>(SampleInfo)s.SampleInfo).ToArray(), (SampleInfo)((ISample)button.DataContext).SampleInfo);
            _merger.StartWatching();
            e.Handled = false;
            if (Equals(PopMethodEditor.PlacementTarget, sender))
            {
                PopMethodEditor.IsOpen = false;
                PopMethodEditor.PlacementTarget = null;
            }
            else
            {
                // Clearing DataContext first forces the popup's bindings to refresh even when the
                // new context is equal to the old one.
                PopMethodEditor.DataContext = null;
                PopMethodEditor.DataContext = _merger.EditingObject;
                PopMethodEditor.PlacementTarget = sender as Button;
                PopMethodEditor.IsOpen = true;
            }
        }

        /// <summary>
        /// Same toggle as the method editor, but the popup edits the clicked row's SampleInfo
        /// directly, with no merger and no use of the selection.
        /// </summary>
        private void InstrumentMethodEditorClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (null == button)
            {
                return;
            }
            if (_merger != null){
                _merger.Dispose();
            }
            e.Handled = false;
            if (Equals(PopInstrumentMethodEditor.PlacementTarget, sender))
            {
                PopInstrumentMethodEditor.IsOpen = false;
                PopInstrumentMethodEditor.PlacementTarget = null;
            }
            else
            {
                PopInstrumentMethodEditor.DataContext = null;
                PopInstrumentMethodEditor.DataContext = (SampleInfo)((ISample)button.DataContext).SampleInfo;
                PopInstrumentMethodEditor.PlacementTarget = sender as Button;
                PopInstrumentMethodEditor.IsOpen = true;
            }
        }
        /// <summary>
        /// Disposes and clears the merger. Resetting PlacementTarget means the next click on the
        /// same button opens the popup instead of reading as a close.
        /// </summary>
        private void MethodEditorClosed(object sender, EventArgs e)
        {
            if (_merger!=null){
               _merger.Dispose();
                _merger = null;
            }
            var popup = sender as Popup;
            if (null == popup)
            {
                return;
            }
            popup.PlacementTarget = null;
            UpdateTags(Sequence.Samples);
        }

        /// <summary>
        /// Assigns the edited row's Channels to every sample stored in Tag, the rows selected when
        /// the popup opened.
        /// </summary>
        private void ChannelsSelectorClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (null == popup)
            {
                return;
            }
            var editor = popup.DataContext as ISample;
            if (editor!=null)
            {
                var samples = popup.Tag as IEnumerable<ISample>;
                if (samples != null)
                {
                    foreach (var sample in samples)
                    {
                        sample.SampleInfo.Channels = editor.SampleInfo.Channels;
                    }
                }
            }
            popup.PlacementTarget = null;            
        }
        private void ChannelsEditorClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (null == button)
            {
                return;
            }
            e.Handled = false;
            if (Equals(PopChannelsSelector.PlacementTarget, sender))
            {
                PopChannelsSelector.IsOpen = false;
                PopChannelsSelector.PlacementTarget = null;
            }
            else
            {
                PopChannelsSelector.DataContext = null;
                PopChannelsSelector.DataContext = button.DataContext;
                PopChannelsSelector.PlacementTarget = sender as Button;
                PopChannelsSelector.IsOpen = true;
                // The selection is copied into an array at opening, so later selection changes do
                // not change which rows receive the channels.
                PopChannelsSelector.Tag = GrdSequence.SelectedItems.OfType<ISample>().ToArray();
            }
        }

        private void CommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is always enabled.
            e.CanExecute = true;
        }

        private void CommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        private void CommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            
        }

        private void CommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            
        }

        #endregion
        #region Drag and Drop operations

        private void AllowDrop(object sender, DragDropListEventArgs e)
        {
            // Only ISample items may be dropped into the list.
            e.CanDo = e.DragItem is ISample;
        }

        private void AllowDrag(object sender, DragDropListEventArgs e)
        {
            var cell = GetDataGridCell(GrdSequence.CurrentCell);
            // Dragging is allowed when there is no realized current cell or that cell is not in
            // edit mode.
            e.CanDo = cell == null || (cell.IsEditing == false);
        }

        /// <summary>
        /// Returns null when no column is current or when GetCellContent yields no element for the
        /// item, as for a row not generated; otherwise the content's parent is cast to the
        /// DataGridCell.
        /// </summary>
        private static DataGridCell GetDataGridCell(DataGridCellInfo cellInfo)
        {
            if (cellInfo.Column == null) return null;

            var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item);

            return cellContent != null ? (DataGridCell)cellContent.Parent : null;
        }
    
        #endregion

        public ISample SelectedItem
        {
            // Null when nothing is selected or the selected item is not an ISample.
            get { return GrdSequence.SelectedItem as ISample; }
            set { GrdSequence.SelectedItem = value; }
        }

        /// <summary>
        /// Captured when the purpose popup loads; until then, and while it is closed, purpose
        /// selection changes are ignored.
        /// </summary>
        private Popup _purposePopup;

        private void PurposeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(null == _purposePopup)
            {
                return;
            }
            if(!_purposePopup.IsOpen)
            {
                return;
            }
            // Applies the first newly selected purpose, or null if none was added, to every
            // selected sample, then closes the popup.
            foreach (var sample in GrdSequence.SelectedItems.OfType<ISample>())
            {
                sample.SampleInfo.ChromatogramPurpose =
                    e.AddedItems.OfType<SampleInfoChromatogramPurpose>().FirstOrDefault();
            }
            _purposePopup.IsOpen = false;
        }

        private void PurposePopupLoaded(object sender, EventArgs eventArgs)
        {
            _purposePopup = sender as Popup;
        }

        public IEnumerable<DataGridColumn> Columns
        {
            get { return GrdSequence.Columns; }
        }

        private void ColumnHeaderClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double click on a column header acts.
            if (e.ClickCount < 2)
            {
                return;
            }
            var header = sender as DataGridColumnHeader;
            if (null == header)
            {
                return;
            }
            // Converting "Auto" gives the auto DataGridLength; because width is bound two-way, the
            // fitted width also reaches the column's storage.
            var autoWidthValue = new DataGridLengthConverter().ConvertFrom("Auto");
            if (null == autoWidthValue)
            {
                return;
            }
            header.Column.Width = (DataGridLength)autoWidthValue;
        }

        private void ClearInstrumentMethodClick(object sender, RoutedEventArgs e)
        {
            var sButton = sender as Button;
            if (null == sButton)
            {
                return;
            }
            // The row's SampleInfo must be null or a concrete SampleInfo; a null one leaves
            // nothing to clear.
            var sampleInfo = (SampleInfo)((ISample)sButton.DataContext).SampleInfo;
            if (null == sampleInfo)
            {
                return;
            }
            sampleInfo.InstrumentMethod = null;
        }
    }
}
