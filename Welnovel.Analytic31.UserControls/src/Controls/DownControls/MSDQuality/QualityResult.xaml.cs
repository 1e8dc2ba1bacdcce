/*
 * Shows the search result as a master grid of triangles, a detail grid of candidates and a
 * synchronised graph. The data comes from a NISTDataBind that is rebound each time the DataContext
 * changes, and whose change events reset the graph's mass range. Right clicks on either grid build
 * and open a context menu on the spot. The three remove commands rebuild the result's triangle
 * list from the master grid's selection, then raise the triangles-changed notification. When the
 * detail grid gets a new candidate list, the checked candidate is selected and scrolled into view.
 */
namespace Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Classes;
    using CommonClasses;
    using CommonClasses.UI;
    using A4MSD.SearchResult;
    using A4MSD.SearchResult.Common;
    using Welnovel.Controls.Common;
    using GraphsControls;
    using Properties;
    using SpecialControls.SettingsWindowControls;
    using static Welnovel.Analytic31.CommonClasses.Storage;

    public partial class QualityResult : UserControl, INotifyPropertyChanged, IAnalytic31ViewControl
    {
        /// <summary>
        /// Created once per control and never replaced, so event handlers attached in the
        /// constructor stay valid across rebinds. It is the source for HaveMSDSearchResult,
        /// SetupMinMax and the remove commands.
        /// </summary>
        private readonly NISTDataBind _nistDataBind = new NISTDataBind();

        public QualityResult()
        {
            // Runs first because the lines below use dataGridMaster and dataGridDetail, which
            // InitializeComponent assigns.
            InitializeComponent();
            // The remove commands are built here, so they exist before any right click can put
            // them into a context menu.
            CreateCommands();

            // Each new DataContext is handed to the data bind, which then raises the events
            // subscribed below.
            DataContextChanged += QualityResultDataContextChanged;
            // The shared converter instance keeps a reference to this control's master grid, so
            // the last constructed QualityResult wins.
            ActiveTriangleConverter.Instance.DataGrid = dataGridMaster;
            // Both a rebind and a change to the triangles reset the graph's mass range from the
            // current search result.
            _nistDataBind.Changed += (_, __)=>SetupMinMax();
            _nistDataBind.TranglesChanged += SetupMinMax;

            // When the candidate list is replaced, the checked candidate is selected and scrolled
            // into view.
            GuiUtils.Subscribe(ItemsControl.ItemsSourceProperty, typeof(DataGrid), dataGridDetail, ItemsSourceDataGridDetailChanged, true);
        }

        /// <summary>
        /// Sets the graph's mass range to the current search result's StartMass and EndMass.
        /// </summary>
        private void SetupMinMax()
        {
            var data = NISTDataBind.MSDSearchResult;

            // With no search result the graph keeps whatever range it had before.
            if (data == null)
            {
                return;
            }

            synchroGraph.SetupMinMax(data.StartMass, data.EndMass);
        }


        private void ItemsSourceDataGridDetailChanged(object sender, EventArgs e)
        {
            var collection = dataGridDetail.Items;

            if (collection == null)
            {
                return;
            }

            // Only acts while a Triangle is selected in the master grid.
            if (!(dataGridMaster.SelectedItem is Triangle))
            {
                return;
            }

            // Walks the candidates in grid order and takes the first checked one. If none is
            // checked, nothing is selected, but the scroll below still runs.
            foreach (var obj in collection)
            {
                var nistWrapper = obj as NISTWrapper;
                
                if (nistWrapper == null)
                {
                    // Stops at the first item that is not a NISTWrapper; the selection and the
                    // scroll are both skipped then.
                    return;
                }

                if (nistWrapper.IsChecked)
                {
                    // Selection is deferred through BeginInvoke so it applies after the grid has
                    // taken in the new items.
                    GuiUtils.BeginInvoke(()=>dataGridDetail.SelectedItem = nistWrapper);
                    break;
                }

            }
            // Scrolls to the item that was selected before the deferred selection runs.
            ScrollDataGrid(dataGridDetail);
        }

        /// <summary>
        /// Passes straight through to the graph, so reading and writing always act on the graph's
        /// own settings object.
        /// </summary>
        public SynchroGraphSettings SynchroGraphSettings
        {
            get { return synchroGraph.SynchroGraphSettings; }
            set { synchroGraph.SynchroGraphSettings = value; }
        }

        public NISTDataBind NISTDataBind
        {
            get { return _nistDataBind; }
        }

        /// <summary>
        /// Rebinding triggers the data bind's Changed event, which resets the graph range through
        /// SetupMinMax.
        /// </summary>
        private void QualityResultDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _nistDataBind.Bind(DataContext);
        }

        /// <summary>
        /// Holds no data of its own; only its identity matters to bindings.
        /// </summary>
        private object _bindingRefresh;
        /// <summary>
        /// Setting a fresh object raises PropertyChanged, which forces bindings on this property to
        /// re-evaluate.
        /// </summary>
        public object BindingRefresh
        {
            get { return _bindingRefresh; }
            set
            {
                _bindingRefresh = value;
                OnPropertyChanged("BindingRefresh");
            }
        }

        /// <summary>
        /// Every call creates a new instance that differs from the previous one, so each call
        /// produces a real value change for bindings.
        /// </summary>
        internal void RefreshBinding()
        {
            BindingRefresh = new object();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Copied to a local first, so a handler removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this,
                        new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Shared by both grids. With zero rows selected, ScrollDataGrid returns early because
        /// SelectedItem is null.
        /// </summary>
        private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItems = ((DataGrid)sender).SelectedItems;
            // A null selection list counts as a single item, so the grid still scrolls.
            var count = selectedItems == null ? 1 : selectedItems.Count;
            
            // With several rows selected the view is left where it is.
            if (count > 1)
            {
                return;
            }

            ScrollDataGrid((DataGrid) sender);
        }

        /// <summary>
        /// Brings the grid's current SelectedItem into view and does nothing when no row is
        /// selected.
        /// </summary>
        private void ScrollDataGrid(DataGrid dataGrid)
        {
            var selItem = dataGrid.SelectedItem;
            
            if (selItem == null)
            {
                return;
            }

            // Deferred so the scroll runs once layout has caught up with the selection change.
            GuiUtils.BeginInvoke(()=>dataGrid.ScrollIntoView(selItem));
        }

        /// <summary>
        /// Only the right button is handled; other buttons pass through untouched.
        /// </summary>
        private void DataGridMasterPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            var dataGrid = (DataGrid)sender;
            // Marked handled so no other menu opens for the right click; the menu is rebuilt on
            // every click and opened directly.
            e.Handled = true;
            // Opens the settings window on the NIST settings page. The next command opens it on
            // the quality-analysis page.
            var NISTSetting = new CommandWithParam(Analytic31Commands.GetCommand(Analytic31CommandType.OpenSetupWindow), 
                                                 SettingsIds.NIST, Properties.Resources.QualityResult_DataGridMasterPreviewMouseUp_Настройка_библиотеки_NIST);
                
            var msdSetting = new CommandWithParam(Analytic31Commands.GetCommand(Analytic31CommandType.OpenSetupWindow), 
                                                 SettingsIds.QualityAnalyse, Properties.Resources.QualityResult_DataGridMasterPreviewMouseUp_Настройка_качественного_анализа);
                
            // The integration command is included only when ShowIntegrationWindow is on; otherwise
            // null is passed in its place. The grid's own setup command comes last, after a
            // separator.
            var contextMenu =
                    UserControlClasses.CreateContextMenu(null, RemoveAll,
                                                                  RemoveSelected,
                                                                  RemoveNotSelected,
                                                                  new Separator(),
                                                                  Storage.GlobalSettings.ShowIntegrationWindow
                                                                           ? Analytic31Commands.GetCommand(Analytic31CommandType.OpenAnalyze)
                                                                           : null,
                                                                  NISTSetting,
                                                                  msdSetting,
                                                                  new Separator(),
                                                                  dataGrid.GetSetupCommand());
        
            dataGrid.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Builds a delete submenu holding the same three remove commands, in the same order as the
        /// master menu.
        /// </summary>
        private MenuItem GetDeleteMenu()
        {
            var deleteItem = new MenuItem {Header = Properties.Resources.QualityResult_GetDeleteMenu_Удалить};

            deleteItem.Items.CreateMenuItems(RemoveAll,
                                       RemoveSelected,
                                       RemoveNotSelected);
            return deleteItem;
        }

        /// <summary>
        /// Offers the full setup command, the NIST search settings page and the grid's own setup
        /// command.
        /// </summary>
        private void DataGridDetailPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            var dataGrid = (DataGrid)sender;
            e.Handled = true;
            var show = Analytic31Commands.GetCommand(Analytic31CommandType.OpenSetupWindow);
            var showFull = Analytic31Commands.GetCommand(Analytic31CommandType.ShowFullSetup);

            var contextMenu = UserControlClasses.CreateContextMenu(null, showFull,
                                    new CommandWithParam(show, SettingsIds.NIST, Properties.Resources.QualityResult_dataGridDetail_PreviewMouseUp_Настройка_поиска_NIST),
                                    new Separator(),
                                    dataGrid.GetSetupCommand());

            dataGrid.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }


        /// <summary>
        /// A double click anywhere on the detail grid runs the full setup command, whichever row is
        /// under the cursor.
        /// </summary>
        private void DataGridDetailMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A missing command makes the double click do nothing.
            var loadCommand = Analytic31Commands.GetCommand(Analytic31CommandType.ShowFullSetup);
            
            if (loadCommand == null)
            {
                return;
            }

            loadCommand.Execute(null);
        }

        /// <summary>
        /// Each command gets an execute action, a can-execute predicate, two icon keys and a label.
        /// The predicates read the current state on each evaluation.
        /// </summary>
        private void CreateCommands()
        {
            RemoveAll = Analytic31Command.CreateCommand(_ => RemoveExecuted(RemoveType.All), 
                                                        _ => HaveMSDSearchResult,
                                                         "DeleteAllSearch", "DisabledDeleteAllSearch",
                                                         Properties.Resources.QualityResult_CreateCommands_Удалить_все_результаты_поиска);

            // Enabled only with a search result and at least one selected row in the master grid.
            RemoveSelected = Analytic31Command.CreateCommand(_ => RemoveExecuted(RemoveType.Selected),
                                                             _ => HaveMSDSearchResult && dataGridMaster.SelectedItems != null && dataGridMaster.SelectedItems.Count > 0,
                                                             "DeleteSelectedSearch", "DisabledDeleteSelectedSearch",
                                                              Properties.Resources.QualityResult_CreateCommands_Удалить_выделенные_результаты_поиска);

            // Enabled while some triangle is not selected. For example, 2 of 5 triangles selected
            // enables it, while 5 of 5 disables it because nothing would be removed. A null
            // selection list also enables it.
            RemoveNotSelected = Analytic31Command.CreateCommand(_ => RemoveExecuted(RemoveType.NotSelected),
                                                                _ => HaveMSDSearchResult && (dataGridMaster.SelectedItems == null || dataGridMaster.SelectedItems.Count < _nistDataBind.MSDSearchResult.Triangles.Count), 
                                                                "LeaveSelectedIcon", "LeaveSelectedDisabledIcon",
                                                                Properties.Resources.QualityResult_CreateCommands_Удалить_все__кроме_выделенных);

        }

        /// <summary>
        /// False when there is no result and when the result has an empty Triangles list, so all
        /// three remove commands stay disabled then.
        /// </summary>
        public bool HaveMSDSearchResult
        {
            get
            {
                var msdSearchResult = _nistDataBind.MSDSearchResult;

                if (msdSearchResult == null)
                {
                    return false;
                }

                return msdSearchResult.Triangles.Any();
            }
        }

        /// <summary>
        /// Ignores the call when no search result is bound.
        /// </summary>
        private void RemoveExecuted(RemoveType removeType)
        {
            var result = _nistDataBind.MSDSearchResult;

            if (result == null)
            {
                return;
            }


            switch (removeType)
            {
                case RemoveType.All:
                     // Each branch assigns a new list instead of changing the existing one, and
                     // CallTrianglesChanged then signals the change.
                     result.Triangles = new List<Triangle>();
                    break;
                case RemoveType.Selected:
                    // Selected triangles are matched by reference through SelectedItems.Contains.
                    result.Triangles = result.Triangles.Where(triangle => !dataGridMaster.SelectedItems.Contains(triangle)).ToList();
                    break;
                case RemoveType.NotSelected:
                    // Keeps only the selected triangles, in their existing order.
                    result.Triangles = result.Triangles.Where(triangle => dataGridMaster.SelectedItems.Contains(triangle)).ToList();
                    break;
            }

            // Runs after every branch, including All, so listeners such as SetupMinMax see the new
            // list.
            result.CallTrianglesChanged();
        }

        /// <summary>
        /// Assigned once in CreateCommands; the private setters keep outside code from replacing
        /// them.
        /// </summary>
        public IAnalytic31Command RemoveAll { get; private set; }
        public IAnalytic31Command RemoveSelected { get; private set; }
        public IAnalytic31Command RemoveNotSelected { get; private set; }
    }
}
