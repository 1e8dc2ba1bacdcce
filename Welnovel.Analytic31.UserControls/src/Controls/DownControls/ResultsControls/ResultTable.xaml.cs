/*
 * Shows the result peaks of a chromatogram in a data grid with a view-type filter, text search and
 * a right-click menu. Setting DataContext binds the chromatogram; a change there rebinds the peak
 * watcher, and every peak or chromatogram change rebuilds Items through CreatePeaks. The view
 * filter combines ViewType with the search text; changing either calls Refresh so the filter runs
 * again. Grid selection is pushed to SelectedItem, to the DataContext's SelectedPeaks and to the
 * SelectionChanged event, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.DataGridHelper;
using Welnovel.A4MSD.UI.Classes;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;
using Common = Welnovel.Analytic31.CommonClasses.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls
{
  public partial class ResultTable : System.Windows.Controls.UserControl, IAnalytic31ViewControl, System.ComponentModel.INotifyPropertyChanged, IAnalytic31ViewControlDataGrid
  {
    /// <summary>
    /// Selects which peaks the view filter admits; ignored in group mode.
    /// </summary>
    private ComponentsViewType _viewType;
    private IEnumerable<ResultPeak> _items;
    private ResultPeak _selectedItem;
    /// <summary>
    /// Shared with the XAML bindings; it may be null if the resource is not found, which
    /// CreatePeaks allows for.
    /// </summary>
    private ResultPeakConverter _converter;
    private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
    /// <summary>
    /// Watches the "Points" property of the current chromatogram's peaks and reports changes to it,
    /// or to the peak collection itself.
    /// </summary>
    private readonly PeaksBindEx _peaksBind = new PeaksBindEx();
    private AsyncRuner _asyncRunerSearch;
    private bool _isSearchMode;

    /// <summary>
    /// InitializeComponent must run first because CreateColumns and CreateCommands use dataGrid and
    /// InputBindings.
    /// </summary>
    public ResultTable()
    {
      this.InitializeComponent();
      this.CreateColumns();
      this.CreateCommands();
      this._chromatogramBind.Changed += new System.Action<object, string>(this.ChromatogramBindChanged);
      this._peaksBind.CollectionChanged += new CollectionBind.CollectionChangedDelegate(this.PeaksBindCollectionChanged);
      this._peaksBind.PropChanged += new System.Action<object, string>(this.PeaksBindPropChanged);
      this._converter = this.TryFindResource("ResultPeakConverter") as ResultPeakConverter;
    }

    public ComponentsViewType ViewType
    {
      get
      {
        return this._viewType;
      }
      set
      {
        // Setting the same value again skips the filter refresh and the notification.
        if (this._viewType == value)
          return;
        this._viewType = value;
        this.Refresh();
        this.OnPropertyChanged(nameof (ViewType));
      }
    }

    /// <summary>
    /// Persists ViewType under id + "ResultTableViewType". For example, id "main" gives the key
    /// "mainResultTableViewType". Returns this for chaining.
    /// </summary>
    public ResultTable SetDataGridProps([System.ComponentModel.Localizable(false)] string id, string name, StorageType storage)
    {
      this.dataGrid.SetStorage(storage);
      this.dataGrid.SetName(name);
      this.dataGrid.SetId(id);
      Storage.GetStorage(storage).Register(id + "ResultTableViewType", (Func<object>) (() => (object) this.ViewType), (Action<object>) (a => this.ViewType = (ComponentsViewType) a));
      return this;
    }

    public System.Windows.Controls.DataGrid GetDataGrid()
    {
      return (System.Windows.Controls.DataGrid) this.dataGrid;
    }

    [System.ComponentModel.Localizable(false)]
    public ResultTable PermanentHideColumns(params string[] columnKeys)
    {
      this.dataGrid.PermanentHideColumns(columnKeys);
      return this;
    }

    public ResultTable HardSetupColumn(string columnKey, string name, bool isVisible)
    {
      this.dataGrid.HardSetupColumn(columnKey, name, isVisible);
      return this;
    }

    public ResultTable ClearSelectedItemBinding()
    {
      BindingOperations.ClearBinding((System.Windows.DependencyObject) this.dataGrid, System.Windows.Controls.Primitives.Selector.SelectedItemProperty);
      return this;
    }

    /// <summary>
    /// Detaches the DataContext handler so the chromatogram is no longer bound from DataContext, as
    /// in a detail table that gets its Items set directly.
    /// </summary>
    public ResultTable UnsubscribeDataContext()
    {
      this.DataContextChanged -= new System.Windows.DependencyPropertyChangedEventHandler(this.UserControlDataContextChanged);
      return this;
    }

    public bool IsShowGroup { get; set; }

    /// <summary>
    /// Rebuilds the result rows from the current chromatogram with channel settings applied. Any
    /// pending cell edit is cancelled first because the item set is replaced. In group mode the
    /// converter's Collection is set to null, so its lookups return DoNothing.
    /// </summary>
    public void CreatePeaks()
    {
      this.dataGrid.AbortEdit();
      IEnumerable<ResultPeak> items = StorageUI.ProjectSettings.ApplyChannelSettings(Utils.GetResult(this._chromatogramBind.Chromatogram, this.IsShowGroup, false));
      if (this._converter != null)
        this._converter.Collection = this.IsShowGroup ? (IEnumerable<ResultPeak>) null : items;
      this.Items = items;
    }

    private void PeaksBindPropChanged(object arg1, string arg2)
    {
      this.CreatePeaks();
    }

    private void PeaksBindCollectionChanged(object sender, EventArgs e)
    {
      this.CreatePeaks();
    }

    private void ChromatogramBindChanged(object sender, string name)
    {
      // Moves the peak watcher to the new chromatogram before the rows are rebuilt from it.
      this._peaksBind.Bind(this._chromatogramBind.Chromatogram, "Points");
      this.CreatePeaks();
    }

    public IEnumerable<ResultPeak> Items
    {
      get
      {
        return this._items;
      }
      set
      {
        this._items = value;
        this.OnPropertyChanged(nameof (Items));
      }
    }

    public ResultPeak SelectedItem
    {
      get
      {
        return this._selectedItem;
      }
      // Only the grid's selection handler sets this.
      private set
      {
        this._selectedItem = value;
        this.OnPropertyChanged(nameof (SelectedItem));
      }
    }

    /// <summary>
    /// Rejects an item only for the calculated-concentration column under external- or
    /// internal-standard calibration, and then only when its peak has no Standard. Every other
    /// case, including an exception such as an item that is not a ResultPeak, is logged where
    /// needed and returns true.
    /// </summary>
    public bool FilterConcentration(object item, DataGridResultType resultType)
    {
      try
      {
        Welnovel.Chromatogram.Model.Chromatogram chromatogram = this._chromatogramBind.Chromatogram;
        if (chromatogram == null || resultType != DataGridResultType.CalculatedConcentration)
          return true;
        CalibrationType type = chromatogram.ProcessCalibration.Type;
        if (type == CalibrationType.ExternalStandard || type == CalibrationType.InternalStandard)
          return !string.IsNullOrEmpty((item as ResultPeak).Peak.Standard);
      }
      catch (Exception ex)
      {
        StaticLog.Log(ex, false);
      }
      return true;
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    [System.ComponentModel.Localizable(false)]
    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    private void UserControlDataContextChanged(
      object sender,
      System.Windows.DependencyPropertyChangedEventArgs e)
    {
      object dataContext = this.DataContext;
      // A null DataContext keeps the earlier binding.
      if (dataContext == null)
        return;
      this._chromatogramBind.Bind(dataContext);
    }

    public event Action<object, ResultPeak> SelectionChanged;

    private void OnSelectionChanged(ResultPeak selectedItem)
    {
      Action<object, ResultPeak> selectionChanged = this.SelectionChanged;
      if (selectionChanged == null)
        return;
      selectionChanged(this, selectedItem);
    }

    public event Action<object, ResultPeak[]> SelectionsChanged;

    private void OnSelectionsChanged(ResultPeak[] peaks)
    {
      Action<object, ResultPeak[]> selectionsChanged = this.SelectionsChanged;
      if (selectionsChanged == null)
        return;
      selectionsChanged(this, peaks);
    }

    /// <summary>
    /// Goes through the grid, so SelectedItem and SelectedPeaks follow the grid's own selection
    /// change.
    /// </summary>
    public void SelectItem(ResultPeak peak)
    {
      this.dataGrid.SelectedItem = peak;
    }

    private void DataGridSelectionChanged(
      object sender,
      System.Windows.Controls.SelectionChangedEventArgs e)
    {
      System.Windows.Controls.DataGrid dataGrid = (System.Windows.Controls.DataGrid) sender;
      // SelectedItem holds only the grid's primary item; SelectedPeaks below gets the Peak of
      // every selected row.
      ResultPeak selectedItem = dataGrid.SelectedItem as ResultPeak;
      this.SelectedItem = selectedItem;
      if (this.DataContext is IAnalytic31View dataContext)
        dataContext.SelectedPeaks = dataGrid.SelectedItems.Cast<ResultPeak>().Select<ResultPeak, Peak>((Func<ResultPeak, Peak>) (a => a.Peak)).ToArray<Peak>();
      // Raised last, so subscribers already see the updated SelectedItem and SelectedPeaks.
      this.OnSelectionChanged(selectedItem);
    }

    private void Refresh()
    {
      // There is no default view while ItemsSource is null, and then nothing is refreshed.
      System.ComponentModel.ICollectionView defaultView = CollectionViewSource.GetDefaultView(this.dataGrid.ItemsSource);
      if (defaultView == null)
        return;
      defaultView.Refresh();
    }

    /// <summary>
    /// In group mode or Full view only the search decides. The other views first test the peak
    /// itself. For example, a non-permanent Reper peak without Points still passes
    /// OnlyComponentsWithPoints, because &amp;&amp; binds tighter than ||.
    /// </summary>
    private void CollectionViewSourceFilter(object sender, System.Windows.Data.FilterEventArgs e)
    {
      ResultPeak resultPeak = e.Item as ResultPeak;
      if (resultPeak == null)
      {
        e.Accepted = false;
      }
      else
      {
        if (this.IsShowGroup || this.ViewType == ComponentsViewType.Full)
        {
          e.Accepted = this.SearchFilter(resultPeak);
        }
        else
        {
          switch (this.ViewType)
          {
            case ComponentsViewType.OnlyComponents:
              e.Accepted = (Common.IsNotNull((object) resultPeak.Peak.Points) || resultPeak.Peak.Identification == PeakIdentification.Reper) && this.SearchFilter(resultPeak);
              break;
            case ComponentsViewType.OnlyComponentsWithPoints:
              // The search test runs only for peaks that already passed the view test.
              e.Accepted = resultPeak.Peak.IsPermanent && Common.IsNotNull((object) resultPeak.Peak.Points) || resultPeak.Peak.Identification == PeakIdentification.Reper;
              if (e.Accepted)
                e.Accepted = this.SearchFilter(resultPeak);
              break;
            default:
              e.Accepted = resultPeak.Peak.IsPermanent && this.SearchFilter(resultPeak);
              break;
          }
        }
      }
    }

    /// <summary>
    /// Passes everything while search mode is off or the box is empty. Otherwise it matches name,
    /// group or standard against the box text, ignoring case with the invariant culture.
    /// </summary>
    private bool SearchFilter(ResultPeak resultPeak)
    {
      if (!this.IsSearchMode)
        return true;
      string str = this.txtSearch.Text;
      if (string.IsNullOrEmpty(str))
        return true;
      Peak peak = resultPeak.Peak;
      return peak.Name.ContainsEx(str, StringComparison.InvariantCultureIgnoreCase) || peak.Group.ContainsEx(str, StringComparison.InvariantCultureIgnoreCase) || peak.Standard.ContainsEx(str, StringComparison.InvariantCultureIgnoreCase);
    }

    private void DataGridPreviewMouseUp(
      object sender,
      System.Windows.Input.MouseButtonEventArgs e)
    {
      // Only the right button is handled, and marking it handled keeps the grid from processing
      // the release further.
      if (e.ChangedButton != System.Windows.Input.MouseButton.Right)
        return;
      e.Handled = true;
      // Builds the default menu for the clicked column with the Copy and Search commands, then
      // puts the View submenu in front of it. The menu is built anew on each right-click.
      System.Windows.Controls.ContextMenu viewMenu = this.CreateViewMenu((sender as System.Windows.Controls.DataGrid).ApplyOnMenuItemClick(this.DataContext).CreateDefaultDataGridContextMenu(VisualHelper.FindDataGridColumn(e.OriginalSource as System.Windows.UIElement), this.Copy, this.Search));
      this.dataGrid.ContextMenu = viewMenu;
      viewMenu.IsOpen = true;
    }

    private System.Windows.Controls.ContextMenu CreateViewMenu(
      System.Windows.Controls.ContextMenu menu)
    {
      System.Windows.Controls.MenuItem viewMenuItem = new System.Windows.Controls.MenuItem()
      {
        Header = Properties.Resources.ComponentsTable_CreateViewMenu_Вид
      };
      // Both inserts go to index 0, so the final order is View, separator, then the default items.
      menu.Items.Insert(0, new System.Windows.Controls.Separator());
      menu.Items.Insert(0, viewMenuItem);
      // Adds one checkable item per ComponentsViewType; only the current view is checked. Clicking
      // one runs ChangeView with that value as its parameter.
      foreach (ComponentsViewType componentsViewType in Enum.GetValues(typeof (ComponentsViewType)))
      {
        System.Windows.Controls.MenuItem viewTypeItem = new System.Windows.Controls.MenuItem()
        {
          Header = componentsViewType.ConvertToString()
        };
        viewTypeItem.IsCheckable = true;
        viewTypeItem.IsChecked = componentsViewType == this.ViewType;
        viewTypeItem.Command = (ICommand) this.ChangeView;
        viewTypeItem.CommandParameter = componentsViewType;
        viewMenuItem.Items.Add(viewTypeItem);
      }
      return menu;
    }

    public ColumnHandler[] GetAllColumnHandlers()
    {
      return this.dataGrid.GetAllColumnHandlers();
    }

    private void CreateColumns()
    {
      this.dataGrid.CreateDefaultUserFieldColumns("Peak");
      this.dataGrid.CreateUserFieldColumns("Peak.FormulaResult.Value", true, Properties.Resources.ResultTable_CreateColumns_Формула__Результат, "fr");
    }

    private void CreateCommands()
    {
      // ChangeView casts its parameter to ComponentsViewType, so it expects the values supplied by
      // the View menu.
      this.ChangeView = Analytic31Command.CreateCommand((Action<object>) (a => this.ViewType = (ComponentsViewType) a), (Predicate<object>) (a => true), (string) null);
      // Copy runs the standard Copy command with the grid as target, so it copies whatever the
      // grid itself copies.
      this.Copy = Analytic31Command.CreateCommand((Action<object>) (a => System.Windows.Input.ApplicationCommands.Copy.Execute((object) null, (System.Windows.IInputElement) this.dataGrid)), (Predicate<object>) (a => System.Windows.Input.ApplicationCommands.Copy.CanExecute((object) null, (System.Windows.IInputElement) this.dataGrid)), Properties.Resources.ComponentsTable_CreateCommands_Копировать);
      // Search toggles search mode, and Ctrl+F on this control triggers it.
      this.Search = Analytic31Command.CreateCommand((Action<object>) (a => this.SwitchSearchMode()), (Predicate<object>) (a => true), Properties.Resources.ComponentsTable_CreateCommands_Поиск).SetKeyGesture(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F, System.Windows.Input.ModifierKeys.Control), this.InputBindings);
    }

    public AsyncRuner AsyncRunerSearch
    {
      get
      {
        // Created on first use. Typing and toggling search both go through it instead of
        // refreshing the view directly.
        return this._asyncRunerSearch ?? (this._asyncRunerSearch = new AsyncRuner(new AsyncRunerDelegate(this.AsyncSearch), true, 100L)
        {
          Timeout = 500L
        });
      }
    }

    private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      this.AsyncRunerSearch.AsyncExecute(null);
    }

    private void txtSearch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key != System.Windows.Input.Key.Escape)
        return;
      // Escape runs the same toggle as Ctrl+F: with search on, it leaves search mode and returns
      // focus to the grid.
      this.Search.Execute((object) null);
    }

    private void AsyncSearch(object value)
    {
      // The argument is ignored; the work is re-running the filter.
      this.Refresh();
    }

    private void SwitchSearchMode()
    {
      // Entering search focuses the box and selects its text; leaving returns focus to the grid.
      // Either way a refresh is queued, so matching rows are filtered in or the filter is cleared.
      this.IsSearchMode = !this.IsSearchMode;
      if (this.IsSearchMode)
      {
        this.txtSearch.Focus();
        this.txtSearch.SelectAll();
      }
      else
        this.dataGrid.Focus();
      this.AsyncRunerSearch.AsyncExecute(null);
    }

    public IAnalytic31Command Search { get; private set; }

    public bool IsSearchMode
    {
      get
      {
        return this._isSearchMode;
      }
      private set
      {
        this._isSearchMode = value;
        this.OnPropertyChanged(nameof (IsSearchMode));
      }
    }

    public IAnalytic31Command ChangeView { get; private set; }

    public IAnalytic31Command Copy { get; private set; }
  }
}
