/*
 * Builds and refreshes the view's menus, remembers which view (analytic or extension) was shown so
 * it can be restored, and wires up start-up work such as report formatting, data grid profiles and
 * stored grid sorting. FillMenu reads each element's special-menu kind, clears its item collection
 * and refills it through CreateMethodMenu, CreateGroupMenu and CreateMenuItem, which bind a
 * command and a parameter to every MenuItem. StoreView, ShowView and the return methods share the
 * previous, current, analytic and extension snapshot fields. InitUserView subscribes
 * MainWindowLoaded, which unsubscribes itself and then decides whether to show the project dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.Calculation.UI.ExtensionViews;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality;
using Welnovel.Analytic31.UserControls.Controls.FunctionControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;


namespace Welnovel.Analytic31.ViewModel
{
  public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui
  {
    /// <summary>
    /// Dependency property for the active triangle; every change is routed to
    /// ActiveTriangleChanged.
    /// </summary>
    [Localizable(false)]
    public static readonly DependencyProperty ActiveTriangleProperty =
      DependencyProperty.Register("ActiveTriangle", typeof (Triangle), typeof (Analytic31View), new PropertyMetadata(null, ActiveTriangleChanged));

    [Localizable(false)]
    public static readonly DependencyProperty SelectedNISTComponentProperty =
      DependencyProperty.Register("SelectedNISTComponent", typeof (NISTWrapper), typeof (Analytic31View), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to ViewScale.Medium; changes are handled by ViewScaleChanged.
    /// </summary>
    [Localizable(false)]
    public static readonly DependencyProperty ViewScaleProperty =
      DependencyProperty.Register("ViewScale", typeof(ViewScale), typeof(Analytic31View), new PropertyMetadata(ViewScale.Medium, ViewScaleChanged));


    /// <summary>
    /// Copies the primary screen into _bm, starting at its top-left corner; the bitmap is sized to
    /// the primary screen's bounds, so only that area is captured.
    /// </summary>
    private void CaptureScreen()
    {
      _bm = new Bitmap(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
      Graphics g = Graphics.FromImage(_bm);
      g.CopyFromScreen(0, 0, 0, 0, _bm.Size);
    }

    private void ShowFillProcessesProgress()
    {
      // Shows progress text with the background worker's Cancel as the cancel action, so the user
      // can stop the running job.
      ShowProgress(Resources.Analytic31View_BackgroundFullGradReCalc_Заполнение_процессов___, null, _backgroundWorkerEx.Cancel);
    }
    private void ShowSaveChangedProgress()
    {
      ShowProgress(Resources.Analytic31View_BackgroundSaveCalcMiddle_Сохранение_изменённых_хроматограмм___, null, _backgroundWorkerEx.Cancel);
    }
    private object GetReportValue(object value)
    {
      // Resolves a report value in order: a calibration function is formatted as text, a string is
      // read as a path into the current chromatogram if a package is loaded, and a channel yields
      // its visibility from the project settings. Any other value, including a string when no
      // package is loaded, reaches the converter with a null function.
      CalibrationFunction cf = value as CalibrationFunction;
      if (cf == null)
      {
        string path = value as string;
        if (!String.IsNullOrEmpty(path) && HaveChromatogramPackage)
          return CommonClasses.Common.GetValue(ChromatogramPackage.Chromatogram, path);
        Channel ch = value as Channel;
        if (ch != null)
          return StorageUI.ProjectSettings.GetChannelSettings(ch, null).IsVisible;
      }
      return FunctionToStr.Instance.Convert(cf, Welnovel.Controls.Common.DigitFormat.ReportFunctionFormat);
    }


    /// <summary>
    /// Внутреннее представление для хроматограммы или еще чего
    /// </summary>
    private ChromatogramPackage LoadChromatogramPackage(string ident)
    {
      try
      {
        // The data provider is chosen from the identifier, and the package is loaded in full.
        FinishedDataProviderArgs result = DataHub.CreateDataProvider(ident).Load(ident, new DataProviderArgsEx(this, LoadOptions.Full));

        ChromatogramPackage chromatogramPackage = result.ChromatogramPackage;
        // The package is returned only when the load reports success and actually produced one;
        // otherwise any reported or thrown exception is logged without rethrowing, and the caller
        // gets null.
        if (result.IsSuccessful && chromatogramPackage != null)
          return result.ChromatogramPackage;
        Exception ex = result.Exception;
        if (ex != null)
          StaticLog.Log(ex, false);
        return null;
      }
      catch (Exception ex)
      {
        StaticLog.Log(ex, false);
        return null;
      }
    }

    public string StoredExtensionId
    {
      get
      {
        // Reads the id of the last stored extension snapshot; SetStoreExtension raises the change
        // notification when that snapshot is replaced.
        return _storedExtensionView.SelectedExtensionId;
      }
    }

    /// <summary>
    /// Метод для заполнения заполняемого меню
    /// </summary>
    public void FillMenu(params UIElement[] items)
    {
      IProjectProvider pp = ProjectProvider;
      foreach (UIElement item in items)
      {
        // The menu kind is read from the element's attached MenuAttr value, and its collection is
        // cleared first, so repeated calls rebuild the menu rather than append to it.
        SpecialMenuItem types = MenuAttr.GetSpecialMenuItem(item);
        IList mis = GetCollection(item);
        mis.Clear();
        switch (types)
        {
          case SpecialMenuItem.RemoveStandartSample:
            if (pp.IsFake)
              break;
            foreach (string id in pp.Standarts.ToArray())
              CreateMenuItem(mis, pp.GetShortName(id), RemoveStandartSample, id);
            break;
          case SpecialMenuItem.ApplyStandartSample:
            if (pp.IsFake)
              break;
            foreach (string id in pp.Standarts.ToArray())
              CreateMenuItem(mis, pp.GetShortName(id), ApplyStandartSample, id);
            break;
          case SpecialMenuItem.OpenMethod:
            if (pp.IsFake)
              break;
            CreateMethodMenu(mis, pp, Load);
            break;
          case SpecialMenuItem.ModeToPanel:
          case SpecialMenuItem.MethodToPanel:
            // Panel menus use the active connection and its writer; if either is missing, the
            // method returns at once, which also skips any remaining items and leaves this item
            // cleared with its enabled state unchanged.
            ChromatogramWriter cw = ActiveConnectionWriter;
            ConnectionWrapper cw2 = ActiveConnection;
            if ((cw == null) || (cw2 == null))
              return;
            // Only the MethodToPanel menu gets the leading "from current chromatogram" entry, and
            // it uses the writer's project provider rather than the view's.
            IAnalytic31Command command = types == SpecialMenuItem.ModeToPanel ? cw2.ModeToPanel : cw2.MethodToPanel;
            IProjectProvider hct = cw.ProjectProvider;
            CreateMethodMenu(mis, hct, command, types == SpecialMenuItem.MethodToPanel);
            break;
          case SpecialMenuItem.ProcessByMethod:
            if (pp.IsFake)
              break;
            CreateMethodMenu(mis, pp, ProcessByMethod);
            break;
          case SpecialMenuItem.AddMethodToFavorites:
            if (pp.IsFake)
              break;
            // Lists every project method with its data-provider string as the command parameter;
            // methods already among the favorites get a star.
            var nms = pp.Methods.ToArray();
            var favMethods = FavoriteMethods;
            foreach (var nm in nms)
            {
              var name = pp.ConvertToDataProviderString(nm, true);
              var mi = CreateMenuItem(mis, pp.GetShortName(nm), AddToFavorites, name);
              if (favMethods.Contains(name))
                SetStarIcon(mi);
            }
            break;
          case SpecialMenuItem.RemoveMethodFromFavorites:
            if (pp.IsFake)
              break;
            // Every entry here comes from the favorites, so each one is starred.
            foreach (var nm in FavoriteMethods)
            {
              var name = pp.ConvertToDataProviderString(nm, true);
              var mi = CreateMenuItem(mis, pp.GetShortName(nm), RemoveFromFavorites, name);

              SetStarIcon(mi);
            }
            break;
          case SpecialMenuItem.Extensions:
            CreateGroupMenu(mis, ExtensionInfos, a => a.Group, a => a.Id, a => a.Name, a => a.Icon, SelectExtension);
            break;
          case SpecialMenuItem.Processes:
            CreateGroupMenu(mis, ProcessesUtils.GetSingleProcess(), a => a.Group, a => a.Id, a => a.Name, a => a.Icon, RunProcess);
            break;
          case SpecialMenuItem.Export:
            // The fixed export entries come first; the export processes follow, and because their
            // group is null they are all added at the top level.
            CreateFixedPartExportMenu(mis);
            CreateGroupMenu(mis, ProcessesUtils.GetExportProcess(), a => null, a => a.Id, a => a.Name, a => a.Icon, RunProcess);
            break;
        }
        // An element whose menu ended up empty is disabled.
        item.IsEnabled = mis.Count > 0;
        ButtonMenu bm = item as ButtonMenu;
        // A ButtonMenu has to be told to refresh after its MenuItems have changed.
        if (bm != null)
          bm.RefreshMenuItems();
      }
    }

    private void CreateGroupMenu<T>(IList collection, IEnumerable<T> items, Func<T, string> getGroup, Func<T, string> getId, Func<T, string> getName, Func<T, string> getIcon, Analytic31.CommonClasses.UI.IAnalytic31Command command)
    {
      // Groups are added in key order. Items with an empty group go straight into the collection,
      // and the others go into a submenu headed by the group name. Example: A in group "X" and B
      // with no group give B at the top level and a submenu "X" that holds A.
      foreach (var p in Utils.Group(items, getGroup).OrderBy(a => a.Key))
      {
        string group = p.Key;
        List<T> values = p.Value;
        IList col = null;
        if (string.IsNullOrEmpty(group))
          col = collection;
        else
        {
          var groupElement = new MenuItem {Header = group};
          collection.Add(groupElement);
          col = groupElement.Items;
        }
        // Within each group, items are sorted by their display name.
        foreach (T value in values.OrderBy(getName))
        {
          CreateMenuItem(col, getName.Invoke(value), command, getId.Invoke(value), getIcon.Invoke(value));
        }
      }
    }

    private void CreateMethodMenu(IList collection, IProjectProvider projProvider, IAnalytic31Command command, bool addCurrentChrom = false)
    {
      // Nothing is added for a fake provider. Otherwise all methods are listed, favorites are
      // starred, and the favorites are repeated after a separator. Example: methods M1 and M2 with
      // M2 a favorite give M1, M2★, separator, M2★.
      if (projProvider.IsFake)
        return;
      var nms = projProvider.Methods.ToArray();
      var favMethods = FavoriteMethods;
      bool hasNotFav = false;
      if (addCurrentChrom)
      {
        // This entry carries a null parameter, so the command can tell that the current
        // chromatogram was chosen rather than a stored method.
        CreateMenuItem(collection, "Из текущей хроматограммы", command, null);
        collection.Add(new Separator());
      }
      foreach (var nm in nms)
      {
        var name = projProvider.ConvertToDataProviderString(nm, true);
        var mi = CreateMenuItem(collection, projProvider.GetShortName(nm), command, name);
        hasNotFav = true;
        if (favMethods.Contains(name))
          SetStarIcon(mi);
      }
      // The separator is added only when both the method list and the favorites list are
      // non-empty.
      if (hasNotFav && favMethods.Any())
        collection.Add(new Separator());
      foreach (var nm in favMethods)
      {
        var name = projProvider.ConvertToDataProviderString(nm, true);
        var mi = CreateMenuItem(collection, projProvider.GetShortName(nm), command, name);

        SetStarIcon(mi);
      }
    }

    private void SetStarIcon(MenuItem mItem)
    {
      // The icon key is set first, and SetupMenuItem then applies it to the item.
      MenuAttr.SetIconKey(mItem, "StarIcon");
      UserControlClasses.SetupMenuItem(mItem);
    }

    private IList GetCollection(UIElement element)
    {
      // Only MenuItem, ButtonMenu and ContextMenu are supported; any other element type throws
      // Analytic31Exception.
      if (element is MenuItem)
        return ((MenuItem)element).Items;
      if (element is ButtonMenu)
        return ((ButtonMenu)element).MenuItems;
      if (element is ContextMenu)
        return ((ContextMenu)element).Items;
      throw new Analytic31Exception(string.Format("Не поддерживаемый тип {0}", element.GetType()));
    }
    private MenuItem CreateMenuItem(IList collection, string header, IAnalytic31Command command, object param, string icon = null)
    {
      var item = new MenuItem
                   {
                     Command = command,
                     Header = header,
                     CommandParameter = param
                   };
      // The item is added before its icon is set and is returned, so callers can still star it.
      collection.Add(item);
      if (!string.IsNullOrEmpty(icon))
        item.Icon = UserControlClasses.CreateMenuIcon(icon);
      return item;
    }
    protected void InitUserView()
    {
      // The report formatter and the GUI delegates are set before anything else, so later code can
      // use them.
      FastReportFunctions.SetFormatter(FormatValue);
      UserControlClasses.Gui.RegisterInStorage(Storage.UniversalStorage);
      GuiUtils.GetChart3DDelegate = () => Chart3D;
      GuiUtils.RestartApplicationCommandLineDelegate = CurrentStateToCommandLine;

      // Column handlers are initialised before the profile objects are registered and the default
      // profiles are created.
      InitColumnHandlers();

      Storage.ProjectStorage.Register(ProjectDataGridProfiles, false);
      Storage.UniversalStorage.Register(GlobalDataGridProfiles, false);
      DataGridProfilesFactory.CreateDefaultProfiles();

      // Resetting a profile to its defaults also restores the matching column handlers' default
      // values.
      ProjectDataGridProfiles.NeedResetToDefault += () => ProjectColumnHandlers.RestoreDefaultValues();
      GlobalDataGridProfiles.NeedResetToDefault += () => GlobalColumnHandlers.RestoreDefaultValues();
      DataGridExtension.RegisterProfileDelegate(EditDataGridProfile);
      StoreDataGridSort();

      // MainWindowLoaded is subscribed last and removes itself on its first run.
      GuiUtils.SubscribeToMainWindowLoaded(MainWindowLoaded, true);
    }

    public ViewModel.UserControls.Chart3D Chart3D
    {
      // The 3D chart is created once, on first access, and bound to this view.
      get { return _chart3D ?? (_chart3D = new ViewModel.UserControls.Chart3D {View = this}); }
    }

    private string CurrentStateToCommandLine()
    {
      // Builds restart arguments as quoted key=value pairs, for example ` "chrompath=<provider>"
      // "extension=<id>" `; the result is empty when there is no package and no extension view.
      var result = new StringBuilder();
      var cp = ChromatogramPackage;
      if (cp != null)
        result.AppendFormat(" \"{0}={1}\" ", "chrompath", cp.Chromatogram.Provider);
      if (IsExtensionView)
        result.AppendFormat(" \"{0}={1}\" ", "extension", SelectedExtensionId);
      return result.ToString();
    }

    private void SetStoreExtension(StoredView view)
    {
      _storedExtensionView = view;
      OnPropertyChanged("StoredExtensionId");
    }
    private void StoreView()
    {
      // The current snapshot becomes the previous one before the new one is taken. An extension
      // snapshot also replaces the stored extension view, with notification; otherwise it becomes
      // the stored analytic view.
      _storedPrevView = _storedCurView;
      _storedCurView = new StoredView {SelectedExtensionId = SelectedExtensionId, ViewType = ViewType, IsExtensionView = IsExtensionView};
      if (IsExtensionView)
        SetStoreExtension(_storedCurView);
      else
        _storedAnalytic31View = _storedCurView;
    }
    public bool IsAnalyticReturn
    {
      get { return _isAnalyticReturn; }
      set
      {
        _isAnalyticReturn = value;
        OnPropertyChanged("IsAnalyticReturn");
      }
    }

    private void ShowPrevViewExecute(bool classicMode)
    {
      // Classic mode switches between the analytic and extension snapshots; otherwise the previous
      // snapshot is shown.
      if (classicMode)
      {
        ShowView(IsExtensionView ? _storedAnalytic31View : _storedExtensionView);
        return;
      }
      ShowView(_storedPrevView);
    }

    public void ReturnToAnalyticView(bool storeExtension)
    {
      // When the extension is not to be kept, IsAnalyticReturn is set, and ShowView then clears
      // the stored extension id.
      if (!storeExtension)
        IsAnalyticReturn = true;
      ShowView(_storedAnalytic31View);
    }

    private void ShowView(StoredView view)
    {
      // A null snapshot is ignored. An extension snapshot with an id is not shown in graduation
      // mode. An analytic snapshot restores ViewType first, and in every remaining case the
      // snapshot's extension id is then applied.
      if (view == null) return;
      if (view.IsExtensionView && !string.IsNullOrEmpty(view.SelectedExtensionId))
      {
        if (IsGraduationMode)
          return;
      }
      else if (!view.IsExtensionView)
      {
        ViewType = view.ViewType;
        if (IsAnalyticReturn)
          _storedExtensionView.SelectedExtensionId = null;
      }
      SelectedExtensionId = view.SelectedExtensionId;
    }

    private void ChromatogramView_PropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // Copies the changed global setting into the state that uses it: the serializer's fast-save
      // flag, the project's method order or the forced chart redraw flag.
      if (args.PropertyName == "ChrxType")
      {
        ChromatogramPackageSerializer.FastSave = Storage.GlobalSettings.ChrxType == SaveFormatType.NewType;
      }
      else if (args.PropertyName == "MethodOrder")
      {
        ProjectProvider.MethodOrder = Storage.GlobalSettings.MethodOrder;
      }
      else if (args.PropertyName == "ForceGraphRedraw")
      {
        BitmapCanvas.IsForceDrawImage = Storage.GlobalSettings.ForceGraphRedraw;
      }
    }

    public string FormatValue(object value, string path, string defFormat)
    {
      // Null becomes an empty string. Without a column handler for the path, the value is
      // formatted as a Double in the invariant culture, and a value that is not a boxed Double
      // falls back to ToString. Example: 1.5 with "F2" gives "1.50", while a boxed int 3 fails the
      // cast and gives "3".
      if (value == null)
        return String.Empty;
      ColumnHandler handler = ColumnHandlersFactory.FindColumnHandler(path);
      if (handler == null)
      {
        try
        {
          return (String.IsNullOrEmpty(defFormat)
            ? ((Double)value).ToString(CultureInfo.InvariantCulture)
            : ((Double)value).ToString(defFormat, CultureInfo.InvariantCulture));
        }
        catch (Exception)
        {
          return value.ToString();
        }
      }
      return handler.Format.ToString(value, null);
    }

    private void MainWindowLoaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing first makes this handler run only once; the remaining work is queued through
      // BeginInvoke.
      GuiUtils.SubscribeToMainWindowLoaded(MainWindowLoaded, false);
      GuiUtils.BeginInvoke(() =>
      {
        if (CheckNewVersion())
        {
          return;
        }
        // The dialog is skipped when a new-version setup was started, the command line was
        // handled, the app was started from the panel, a package is already loaded, or the dialog
        // is turned off in the settings.
        if (CheckCommandLine() || CommandLine.IsStartFromPanel || HaveChromatogramPackage || !Storage.GlobalSettings.ShowSelectProjectDialog)
          return;
        var recentFile = RecentFiles.Files.FirstOrDefault();
        if (!String.IsNullOrEmpty(CommandLine.Extension))
        {
          // An extension named on the command line is selected; if it has a calculation view and
          // settings were given, one-run setup is blocked before the settings are passed to its
          // planner.
          SelectedExtensionId = CommandLine.Extension;
          Calculation.UI.ExtensionViews.CalculationView calculationView = GetCalculationHostView(CommandLine.Extension);
          if (calculationView != null && !String.IsNullOrEmpty(CommandLine.ExtensionSettings))
          {
            CalculationView.BlockSetupOneRun = true;
            calculationView.SetupPlanner.Execute(CommandLine.ExtensionSettings);
          }
          return;
        }
        _loadedRuner = new AsyncRuner(ShowOpenDialogWindow, true, 100);
        // The dialog is opened asynchronously with the command-line path, otherwise the most
        // recent file, otherwise an empty string.
        _loadedRuner.AsyncExecute(CommandLine.ShowDialogParam ?? recentFile ?? string.Empty);
      });
    }
    private void ShowOpenDialogWindow(object value)
    {
      // The runner is disposed before the dialog is shown; a file is opened only if a name was
      // chosen.
      _loadedRuner.Dispose();
      var fileName = ShowProjectDialogEx(value as string);
      if (!String.IsNullOrEmpty(fileName))
        Open(fileName);
    }

    private bool CheckNewVersion()
    {
      // No check is made while recording. The result is true only when a newer version was found
      // and its setup was started.
      if (InRecord)
        return false;
      var res = Utils.CheckNewVersion(null, "Analytic - 3.1", @"\\updates.example\share\Тестовые версии ПО");
      return (res != null) && GuiUtils.RunSetupNewVersion(res, true);
    }

    private void StoreDataGridSort()
    {
      var dataGrids = DataGridExtension.RegisteredDataGrid;
      // Grids registered later get the Loaded hook; removed grids lose their handlers and their
      // stored sort entry. Grids already registered are hooked in the loop below.
      dataGrids.CollectionChanged += (sender, args) =>
      {
        if (args.NewItems != null)
        {
          foreach (DataGrid dataGrid in args.NewItems)
            StoreDataGrid(dataGrid);
        }
        if (args.OldItems != null)
        {
          foreach (DataGrid dataGrid in args.OldItems)
          {
            ClearDataGrid(dataGrid);
            Storage.ProjectStorage.RemoveRegistered(DataGridWithStoreSort.GetDataGridKey(dataGrid));
          }
        }
      };
      foreach (DataGrid dataGrid in dataGrids)
        StoreDataGrid(dataGrid);
    }

    private void ClearDataGrid(DataGrid dataGrid)
    {
      dataGrid.Loaded -= DataGridLoaded;
      dataGrid.Unloaded -= DataGrid_Unloaded;
    }

    private void StoreDataGrid(DataGrid dataGrid)
    {
      // Removing the handler before adding it keeps a grid from being subscribed twice.
      ClearDataGrid(dataGrid);
      dataGrid.Loaded += DataGridLoaded;
    }

    private void DataGridLoaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = (DataGrid)sender;
      // Loaded fires this handler only once; it registers the grid's sort storage and then arms
      // the one-shot Unloaded handler.
      dataGrid.Loaded -= DataGridLoaded;
      dataGrid.Unloaded += DataGrid_Unloaded;
      DataGridExtension.GetStorageObject(dataGrid).Register(new DataGridWithStoreSort(dataGrid, true), true);
    }

    private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = (DataGrid)sender;
      dataGrid.Unloaded -= DataGrid_Unloaded;
      // Saves the grid's stored state under its key when the grid is unloaded.
      DataGridExtension.GetStorageObject(dataGrid).UpdateStoreStartWith(DataGridWithStoreSort.GetDataGridKey(dataGrid));
    }

    public void EditDataGridProfile(DataGrid dataGrid)
    {
      ProfileEditWindow window = new ProfileEditWindow();
      // The profile editor opens as a modal window, and its window state is stored in universal
      // storage under "ProfileEditWindow".
      GuiUtils.SetupWindow(window, null, true);
      GuiUtils.RegisterInStorage(window, Storage.UniversalStorage, "ProfileEditWindow");
      window.ShowDialog(dataGrid);
    }

    private object CreateSpectrumChannel(object component)
    {
      // Returns null unless there is an active 3D channel and the component is a peak.
      var received = Active3DChannel;
      var peak = component as Peak;

      if ((received == null) || (peak == null))
        return null;
      // The retention time is used unless the peak has points, in which case the time of the top
      // point is used instead.
      double value = peak.Retention.Time.Value.GetValueOrDefault();

      if (peak.Points != null)
        value = peak.Points.Top.Time;
      // The channel is named after the time in "g5" format, so 12.345678 becomes "12.346". Its
      // frequency is CountPerScan divided by the scan range and then by 60, so 600 over a range of
      // 10 gives 1. Its data is the spectrum at that time.
      return new Channel
      {
        Name = value.ToString("g5"),
        Samples =
        {
          Frequency = ((received.CountPerScan / (received.EndScan - received.StartScan)) / 60d),
          StartTime = received.StartScan,
          Data = received.GetSpectrY(value)
        }
      };
    }
  }
}
