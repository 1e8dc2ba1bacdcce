/*
 * A UserControl that shows an array of PeakTuple rows in a DataGrid and relays the grid's
 * selection and double-click events to its host. Setting PeakTuples or AnalyticOpenPackage first
 * pushes the value into the matching converter resource. It then schedules a deferred refresh
 * through an AsyncRuner, which republishes the array through the Items property and raises
 * Refreshed. SelectedChromatogram only scrolls the grid to the matching row, while
 * GetRealSelectedChromatogram reads the grid's actual selection. The fluent Set methods configure
 * grid storage, columns and extra context-menu items, and each returns the control for chaining.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.SubControls
{
    public partial class PeakTupleTable : UserControl, INotifyPropertyChanged
    {
        public PeakTupleTable()
        {
            InitializeComponent();

            // The converters are looked up after InitializeComponent loads the XAML resources. The
            // property callbacks dereference them, so both resources must exist.
            _converter = this.TryFindResource("SelectedChromatogramConverter") as SelectedChromatogramConverter;
            _chromatogramTo = this.TryFindResource("ChromatogramTo") as ChromatogramTo;
        }

        public DataGrid DataGrid
        {
            get { return dataGrid; }
        }

        #region AnalyticOpenPackage

        public static readonly DependencyProperty AnalyticOpenPackageProperty = DependencyProperty.Register
            ("AnalyticOpenPackage",
             typeof(ChromatogramPackage),
             typeof(PeakTupleTable),
             new PropertyMetadata(null, AnalyticOpenPackageChanged));

        private readonly ChromatogramTo _chromatogramTo;

        private Analytic31.CommonClasses.UI.AsyncRuner _asyncRuner;

        /// <summary>
        /// The converter is updated before the refresh, so rows it repaints compare against the new
        /// package.
        /// </summary>
        private static void AnalyticOpenPackageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PeakTupleTable)d)._chromatogramTo.AnalyticOpenPackage = e.NewValue as ChromatogramPackage;
            ((PeakTupleTable) d).AsyncRefresh();
        }

        public ChromatogramPackage AnalyticOpenPackage
        {
            get { return (ChromatogramPackage) GetValue(AnalyticOpenPackageProperty); }
            set { SetValue(AnalyticOpenPackageProperty, value); }
        }

        #endregion

        #region PeakTuples

        public static readonly DependencyProperty PeakTuplesProperty = DependencyProperty.Register("PeakTuples",
            typeof(PeakTuple[]),
            typeof(PeakTupleTable),
            new PropertyMetadata(null, PeakTuplesChanged));

        private readonly SelectedChromatogramConverter _converter;

        private PeakTuple[] _items;

        private object[] _menuItems;

        private static void PeakTuplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StaticLog.LogDebug("PeakTuplesChanged {0}", e.NewValue);
            ((PeakTupleTable)d)._converter.PeakTuples = e.NewValue as PeakTuple[];
            ((PeakTupleTable) d).AsyncRefresh();
        }

        public PeakTuple[] PeakTuples
        {
            get { return (PeakTuple[]) GetValue(PeakTuplesProperty); }
            set { SetValue(PeakTuplesProperty, value); }
        }

        #endregion

        #region SelectedChromatogram

        public static readonly DependencyProperty SelectedChromatogramProperty = DependencyProperty.Register
            ("SelectedChromatogram",
             typeof(Chromatogram.Model.Chromatogram),
             typeof(PeakTupleTable),
             new PropertyMetadata(null, SelectedChromatogramChanged));

        /// <summary>
        /// Scrolls to the tuple holding the new chromatogram but does not change the grid's
        /// selection. Nothing happens when there are no tuples or no tuple matches.
        /// </summary>
        private static void SelectedChromatogramChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var peakTupleTable = (PeakTupleTable) d;
            var selectedChromatogram = e.NewValue as Chromatogram.Model.Chromatogram;
            var peakTuples = peakTupleTable.PeakTuples;
            if(null == peakTuples) return;
            var peakTuple = peakTuples.FirstOrDefault(a => a.Chromatogram == selectedChromatogram);
            if(null == peakTuple) return;
            peakTupleTable.dataGrid.ScrollIntoView(peakTuple);
        }

        public Chromatogram.Model.Chromatogram SelectedChromatogram
        {
            get { return (Chromatogram.Model.Chromatogram) GetValue(SelectedChromatogramProperty); }
            set { SetValue(SelectedChromatogramProperty, value); }
        }

        /// <summary>
        /// Returns the chromatogram of the row actually selected in the grid, which may differ from
        /// SelectedChromatogram. Returns null when nothing is selected or the selected item is not
        /// a PeakTuple.
        /// </summary>
        public Chromatogram.Model.Chromatogram GetRealSelectedChromatogram()
        {
            var peakTuple = dataGrid.SelectedItem as PeakTuple;
            if (null == peakTuple) return null;
            return peakTuple.Chromatogram;
        }

        #endregion

        /// <summary>
        /// Passes storage, name and id to the grid's own extension setters and returns this control
        /// for chaining.
        /// </summary>
        public PeakTupleTable SetDataGridProps([Localizable(false)] string id, string name, StorageType storage = StorageType.Project)
        {
            dataGrid.SetStorage(storage);
            dataGrid.SetName(name);
            dataGrid.SetId(id);
            return this;
        }

        /// <summary>
        /// The stored items are passed to the context-menu builder on every right click. A later
        /// call replaces the earlier set.
        /// </summary>
        public PeakTupleTable SetAdditionMenuItems(params object[] menuItems)
        {
            _menuItems = menuItems;
            return this;
        }

        [Localizable(false)]
        public PeakTupleTable PermanentHideColumns(params string[] columnKeys)
        {
            dataGrid.PermanentHideColumns(columnKeys);
            return this;
        }

        public PeakTupleTable HardSetupColumn(string columnKey, string name, bool isVisible)
        {
            dataGrid.HardSetupColumn(columnKey, name, isVisible);
            return this;
        }

        public PeakTuple[] Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Repeated property changes reuse one runner, created on first use, so SyncRefresh runs
        /// through that runner rather than directly on each change.
        /// </summary>
        private void AsyncRefresh()
        {
            StaticLog.LogDebug("AsyncRefresh");
            if (null == _asyncRuner)
            {
                _asyncRuner = new Analytic31.CommonClasses.UI.AsyncRuner(a => SyncRefresh(), true, 100) {Timeout = 200};
            }
            _asyncRuner.AsyncExecute(null);
        }

        private void SyncRefresh()
        {
            var peakTuples = PeakTuples;
            StaticLog.LogDebug("SyncRefresh {0}", peakTuples == null ? "Пусто" : string.Format("Array={0}", peakTuples.Length));
            // Setting null first makes anything bound to Items receive two distinct values. A
            // refresh with the same array instance therefore still registers as a change.
            Items = null;
            Items = PeakTuples;
            CallOnRefreshed();
        }

        public event Action Refreshed;

        private void CallOnRefreshed()
        {
            var handler = Refreshed;
            if(null != handler) handler();
        }

        private bool _blockSelectionChanged;

        /// <summary>
        /// Selects a row in code without forwarding the resulting SelectionChanged to the host. The
        /// flag works because the grid raises the event synchronously inside the SelectedItem
        /// setter.
        /// </summary>
        public void SafeSelect(PeakTuple peakTuple)
        {
            _blockSelectionChanged = true;
            dataGrid.SelectedItem = peakTuple;
            _blockSelectionChanged = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event SelectionChangedEventHandler SelectionChanged;

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(_blockSelectionChanged) return;
            var handler = SelectionChanged;
            if(null != handler) handler(sender, e);
        }

        public event MouseButtonEventHandler DataGridMouseDoubleClick;

        private void OnDataGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var column = VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement);
            // Double-clicks inside the column keyed Peak.IsReject are swallowed and not forwarded.
            // Clicks where no column is found still pass through.
            if (null != column && column.GetColumnHandler().Key == "Peak.IsReject") return;

            var handler = DataGridMouseDoubleClick;
            if(null != handler) handler(sender, e);
        }

        /// <summary>
        /// Builds a fresh context menu on every right-button release, for the column under the
        /// pointer plus the extra items, and opens it at once.
        /// </summary>
        private void dataGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // This local shadows the dataGrid field. The menu is built from the sender, while the
            // edit abort and the menu assignment use the field.
            var dataGrid = sender as DataGrid;
            
            if (e.ChangedButton != MouseButton.Right || dataGrid == null) return;

            var contextMenu = dataGrid.CreateDefaultDataGridContextMenu(VisualHelper.FindDataGridColumn(e.OriginalSource as UIElement), _menuItems);
            
            this.dataGrid.AbortEdit();

            this.dataGrid.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }
    }
}
