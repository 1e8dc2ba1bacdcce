/*
 * Holds the main view's state and the handlers that act on it. Chromatogram, connection, MSD,
 * extension and layout fields back the other pieces of the class, and named constants carry
 * property names, file extensions and menu items. SubscribeToSources joins the view to the data,
 * project, storage, rights and communication events. The special mode runs in a fixed order:
 * EnterSpecialMode saves the current view, a background load (BackgroundSpecialModeAdd) fetches
 * the picked chromatograms, SetSpecialPackage shows them, and LeaveSpecialMode restores the saved
 * view and reloads the last chromatogram. Calculation and process-by-sample work either goes to an
 * extension's override command or runs on a worker and returns through the Complete handlers on
 * the GUI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic3.UserControls;
using Welnovel.Analytic31.Calculation.UI.ExtensionViews;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.LeftControlControls;
using Welnovel.Analytic31.UserControls.Controls.PDA;
using Welnovel.Analytic31.UserControls.Controls.Programming;
using Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.Analytic31.UserControls.SpecialControls.TriangleDetailWindows;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Windows;
using Welnovel.Analytic31.ViewModel.Globals;
using Welnovel.Analytic31.WorkThreads;
using Welnovel.Chromatogram.Model;
using IMSData = Welnovel.A4MSD.Data.IMSData;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// The piece of the view that holds its state: fields behind the properties of the other pieces,
    /// the names it passes around, and the special (graduation and middle) mode.
    /// </summary>
    public partial class Analytic31View
    {
        #region Names

        // Property names announced through OnPropertyChanged and compared in PropertyChanged handlers.
        private const string BackInfoStr = "BackInfo";
        /// <summary>
        /// Each string must equal its property name exactly, because a mismatch makes a raised
        /// change go unnoticed by any handler testing for it.
        /// </summary>
        private const string ChromatogramNameStr = "ChromatogramName";
        private const string SelectedExtensionIdStr = "SelectedExtensionId";
        private const string ViewTypeStr = "ViewType";
        /// <summary>
        /// Holds "Methods", the same text as the property it names, though unlike the others it has
        /// no Str suffix.
        /// </summary>
        private const string CMethods = "Methods";

        // Console 'list' subjects.
        private const string Panels = "panels";
        /// <summary>
        /// Lower-case words typed after the console's list command; the console's input is compared
        /// against them.
        /// </summary>
        private const string Props = "props";

        // Storage key prefix of the main window's objects.
        private const string AW = "Analytic31View";

        // Import and export file extensions.
        private const string CDF = "cdf";
        /// <summary>
        /// Extensions are stored without the leading dot and in lower case, so code joining them to
        /// a file name has to add the dot itself.
        /// </summary>
        private const string ANZ = "anz";
        private const string ANX = "anx";
        private const string ZCHRX = "zchrx";
        private const string TXT = "txt";

        // Where the GLP root is written at installation, and the GLP settings file under that root.
        private const string RegKey = @"Software\Welnovel\Analytic30";
        /// <summary>
        /// The key is a path relative to a registry hive, which the reading code picks; RegValue is
        /// the value read under it, and GLPSettingsFileName is joined to the directory it holds.
        /// </summary>
        private const string RegValue = "GLPRoot";
        private const string GLPSettingsFileName = "GLPSettings.xml";

        // GroupProcessIDs.GroupProcessingId: the group processing extension.
        private const string GroupProcessingId = "Welnovel.Analytic31.Calculation.GroupProcessing";


        // Menus refilled when the favourite methods, the methods or the project change.
        private const SpecialMenuItem _ToMethods = SpecialMenuItem.OpenMethod;
        /// <summary>
        /// Each alias holds the SpecialMenuItem value on its right rather than the one its name
        /// suggests, e.g. _ProjectMenu is ModeToPanel and _FromProjects is AddMethodToFavorites, so
        /// code using an alias acts on that value.
        /// </summary>
        private const SpecialMenuItem _MethodMenu = SpecialMenuItem.ProcessByMethod;
        private const SpecialMenuItem _RecentMethods = SpecialMenuItem.MethodToPanel;
        private const SpecialMenuItem _ProjectMenu = SpecialMenuItem.ModeToPanel;
        private const SpecialMenuItem _FromProjects = SpecialMenuItem.AddMethodToFavorites;
        private const SpecialMenuItem _RecentProjects = SpecialMenuItem.RemoveMethodFromFavorites;
        private const SpecialMenuItem _ForProjectManagement = SpecialMenuItem.ApplyStandartSample;
        private const SpecialMenuItem _ProjectManagement = SpecialMenuItem.RemoveStandartSample;

        #endregion

        #region Locks and workers

        /// <summary>
        /// Separate lock objects let different groups of state be guarded independently;
        /// _lockObject backs the lock taken in CallMoveToRecord and UserMovedFromRecord around the
        /// active-connection sync flag.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly object _lockBackInfo = new object();
        private readonly object _packageObject = new object();
        private readonly object _connectionSync = new object();
        /// <summary>
        /// Created signalled, so the first wait on it passes at once until some code resets it.
        /// </summary>
        private readonly ManualResetEvent _isFree = new ManualResetEvent(true);

        /// <summary>
        /// One worker is shared: ProcessBy queues work on it, and the background methods below use
        /// its Cancel and ReportProgress, so only one such job can run at a time.
        /// </summary>
        private readonly BackgroundWorkerEx _backgroundWorkerEx = new BackgroundWorkerEx();
        private BackgroundWorker _bgExternal;
        private BackgroundWorker _bgRedraw;
        private AsyncRuner _loadedRuner;
        private AsyncRuner _asyncCleared;

        private readonly Analytic31Log _logger = new Analytic31Log();
        private readonly GlobalCommunication _globalCommunication = new GlobalCommunication();
        private readonly HotKeys hotKeys = new HotKeys();

        /// <summary>
        /// Set by ExitExecute just before the main window is closed, so code running during the
        /// close can tell an exit command from other closes.
        /// </summary>
        private bool _isExit;
        private bool _isDisposed;
        private bool _isInit;
        private bool _redrawEvent;
        private Bitmap _bm;

        #endregion

        #region Console

        /// <summary>
        /// State of the console: the key sequence being typed, the known commands, and the objects
        /// listed or saved by console commands, along with the last object and path used.
        /// </summary>
        private Analytic31ConsoleView.KeysSequences _keySequence;
        private List<ConsoleCommand> _consoleCommands;
        private readonly List<object> _list = new List<object>();
        private readonly List<object> _savedObjects = new List<object>();
        private object _lastObject;
        private string _lastPath;

        #endregion

        #region Package and connections

        /// <summary>
        /// The package shown; the change flags mark what differs from what was loaded or saved, and
        /// SaveAsExecute, ReLoadExecuted and UndoChannelChangesExecuted set or clear them.
        /// </summary>
        private ChromatogramPackage _chromatogramPackage;
        private bool _haveChromatogramPackage;
        private bool _isChromatogramPackageChanged;
        private bool _isChannelChanged;
        private bool _isJournalChanged;
        private ChromatogramJournal _chromatogramJournal;
        private PluginData _internalPluginData;
        private string _projectName;
        /// <summary>
        /// The name last requested for loading; LeaveSpecialMode and ReLoadExecuted set it just
        /// before AsyncLoad.
        /// </summary>
        private string _lastAsked;
        /// <summary>
        /// The chromatogram that cached chromatograms were opened from; empty or null means there
        /// is nothing to go back to, and DoMoveToMainCacheChromatogram clears it when it goes back.
        /// </summary>
        private string _cacheMainChromatogram;
        private Peak _storedSelectedPeak;
        private Peak _selectedPeak;
        private Peak[] _selectedPeaks;
        private double _marker;
        private BackInfo _backInfo;
        private Navigation _navigation = new Navigation();
        private readonly RecentFiles _recentFiles = new RecentFiles(Prefixs.RecentFiles);
        /// <summary>
        /// Starts as an empty sequence rather than null, so code enumerating it works before the
        /// favourites are first loaded.
        /// </summary>
        private IEnumerable<string> _favoriteMethods = Enumerable.Empty<string>();
        private bool _needRefreshPassportFields;

        private ConnectionWrapper _activeConnection;
        private ChromatogramWriter _activeConnectionWriter;
        /// <summary>
        /// One writer per connection, keyed by the connection object; _activeConnectionWriter is
        /// the entry of the active connection.
        /// </summary>
        private readonly Dictionary<IConnection, ChromatogramWriter> _connectionStores = new Dictionary<IConnection, ChromatogramWriter>();
        private bool _haveConnections;
        /// <summary>
        /// Starts true, so the view follows the active recording until the user moves away from it
        /// (UserMovedFromRecord).
        /// </summary>
        private bool _isSyncWithActiveConnection = true;
        private bool _showRecIndicator;
        private MSDEmulatorFile _emulatorFile;

        #endregion

        #region MSD, NIST and PDA

        private NISTDataBase _nist;
        private string _nistSearchText;
        private IMSData _msdData;
        private bool _haveMsdData;
        private MSDSearchResult _msdSearchResult;
        private MSDSearchResult _msdSearchResultFiltered;
        private ManualSearch _manual;
        private WindowMSDRulesEdit _msdWindowEdit;
        private bool _isSpectrSubtraction;
        /// <summary>
        /// These start true so each message is shown the first time its case occurs.
        /// </summary>
        private bool _needShowCreationMessage = true;
        private bool _needShowInitMessage = true;
        private bool _needShowSearchMessage = true;
        /// <summary>
        /// The 3D channels of the package; ApplyPackageFromCalc passes them on with the package
        /// when a calculation's result replaces it.
        /// </summary>
        private List<FixChannel3D> _channels3D;
        private FixChannel3D _active3DChannel;
        private string oldValid3DChannelName;

        #endregion

        #region Windows and editors

        /// <summary>
        /// The progress window currently open, if any; ShowProgress(int, string) does nothing while
        /// it is null.
        /// </summary>
        private WindowProgress _windowProgress;
        private ContentToolWindow _glpLogEditWindow;
        private AdvancedAboutInfo _advancedAboutInfo;
        private ProcessEditor _processEditor;
        private SettingsModelView _settingsModelView;
        private SingleProcessViewModel _singleProcessViewModel;
        private GraduationTransfer _graduationTransfer;
        /// <summary>
        /// Two viewers are kept for project browsing: ShowProjectDialogEx uses ProjectViewer and
        /// ShowSelectChromatogramWindow uses GraduationProjectViewer.
        /// </summary>
        private IAnalytic31ProjectViewer _projectViewer;
        private IAnalytic31ProjectViewer _graduationProjectViewer;
        private IAnalytic31ProjectViewer _graduationProjectViewerEx;
        private ViewModel.UserControls.Chart3D _chart3D;
        private Func<IList<Channel>> _getChannel;
        /// <summary>
        /// When set, these replace the built-in calculation and report commands (see
        /// CanExecuteCalculation and ExecuteCalculation).
        /// </summary>
        private IAnalytic31Command _overrideCalc;
        private IAnalytic31Command _overrideReport;

        #endregion

        #region Extensions

        private readonly List<ExtensionInfo> _extensionInfos = new List<ExtensionInfo>();
        /// <summary>
        /// The calculation view of each extension, keyed by a string; a key can appear only once.
        /// </summary>
        private readonly Dictionary<string, CalculationView> _calculationViews = new Dictionary<string, CalculationView>();
        // Extensions shown in the extension list from the start; the others are switched on by the user.
        private readonly string[] _defaultVisibleExtension = { GroupProcessingId };
        private string _selectedExtensionId;
        private bool _isExtensionView;
        private bool _isAnalyticReturn;
        private bool _useSmartReport;
        private StoredView _storedCurView;
        private StoredView _storedPrevView;
        private StoredView _storedAnalytic31View;
        /// <summary>
        /// The stored views record which view and extension were on, so switching between extension
        /// and main views can bring them back; only the extension view's record starts non-null.
        /// </summary>
        private StoredView _storedExtensionView = new StoredView();

        #endregion

        #region Layout and controls

        private ViewType _viewType;
        private MainViewType _mainViewType;
        private bool _isShortView;
        /// <summary>
        /// Holds every value of ViewType, since it is built from Enum.GetValues.
        /// </summary>
        private readonly ViewType[] _allowedViewTypes = Enum.GetValues(typeof(ViewType)).Cast<ViewType>().ToArray();
        /// <summary>
        /// Static, so every instance of the view shares one array of middle-mode view types.
        /// </summary>
        private static ViewType[] _middleViewTypes;
        private List<ViewType> _smallViews;
        private List<ViewType> _mediumViews;
        private List<ViewType> _largeViews;
        private List<ViewType> _currentViews;
        private Dictionary<ViewType, ViewType[]> _moveViews;

        private object _mainControl;
        private object _upControl;
        private object _downControl;
        private object _leftControl;
        private object _rightControl;
        private ViewControl _mediumLeftControl;
        private ShortViewControl _shortLeftControl;

        /// <summary>
        /// Each Lazy creates its layout or control on the first read of Value, so controls that are
        /// never shown are never built.
        /// </summary>
        private Lazy<object> _upAndDown;
        private Lazy<object> _downAndUp;
        private Lazy<object> _leftAndRight;
        private Lazy<object> _rightAndLeft;
        private Lazy<object> _upAndDownAndRight;
        private Lazy<object> _upOnly;
        private Lazy<object> _downOnly;

        private Lazy<IAnalytic31ViewControl> _processing;
        private Lazy<IAnalytic31ViewControl> _components;
        private Lazy<IAnalytic31ViewControl> _mode;
        private Lazy<IAnalytic31ViewControl> _config;
        private Lazy<IAnalytic31ViewControl> _modeAndConfig;
        private Lazy<IAnalytic31ViewControl> _modeAndConfigEx;
        private Lazy<IAnalytic31ViewControl> _grad;
        private Lazy<IAnalytic31ViewControl> _resultTable;
        private Lazy<IAnalytic31ViewControl> _resultMiddle;
        private Lazy<IAnalytic31ViewControl> _report;
        private Lazy<IAnalytic31ViewControl> _channelTable;
        private Lazy<IAnalytic31ViewControl> _msdComponents;
        private Lazy<IAnalytic31ViewControl> _msdQuality;
        private Lazy<IAnalytic31GraphControl> _graph;
        private Lazy<IAnalytic31Graph3DControl> _graph3D;
        private Lazy<IAnalytic31SpectrControl> _msdSpectr;

        /// <summary>
        /// _lazyControls holds the control factories, _viewControls the controls built, and
        /// _visibleControls the ones on screen now.
        /// </summary>
        private readonly List<Lazy<IAnalytic31ViewControl>> _lazyControls = new List<Lazy<IAnalytic31ViewControl>>();
        private readonly List<IAnalytic31ViewControl> _viewControls = new List<IAnalytic31ViewControl>();
        private readonly List<IAnalytic31ViewControl> _visibleControls = new List<IAnalytic31ViewControl>();

        /// <summary>
        /// Column handlers and grid profiles come in pairs, one kept with the project and one
        /// global to the program.
        /// </summary>
        private ColumnHandlers _projectColumnHandlers;
        private ColumnHandlers _globalColumnHandlers;
        private DataGridProfiles _projectDataGridProfiles;
        private DataGridProfiles _globalDataGridProfiles;

        #endregion

        #region Special mode

        /// <summary>
        /// State of the graduation and middle modes; _lastChrom is the chromatogram shown before
        /// EnterSpecialMode, and LeaveSpecialMode reopens it.
        /// </summary>
        private bool _isSync;
        private bool _isGraduationMode;
        private bool _isMiddleMode;
        private bool _isSpecialModeInit;
        private List<string> _saveChromList;
        /// <summary>
        /// Created empty at construction, so it is never null unless replaced.
        /// </summary>
        private Dictionary<string, string[]> _calcMiddleDic = new Dictionary<string, string[]>();
        private string _lastChrom;

        #endregion

        #region Subscriptions

        /// <summary>
        /// Joins the view to its data store (loads, saves, project openings, favourite methods), to the
        /// program's storages and settings, to the user rights and to the other running copies.
        /// </summary>
        private void SubscribeToSources()
        {
            // Each call adds one more handler to every event, so this must run once per view; a
            // second call would make every handler run twice.
            DataProvider.BeforeLoad += OnFileLoading;
            DataProvider.BeforeSave += OnFileSaving;
            DataProvider.Loaded += DataProviderLoaded;
            DataProvider.Saved += DataProviderSaved;
            ProjectProvider.Opened += ProjectProviderOpened;
            ProjectProvider.FavoriteMethodsChanged += FavoriteMethodsChanged;
            Storage.UniversalStorage.Saved += OnStorageSaved;
            Storage.ProjectStorage.Saved += OnStorageSaved;
            // Global and project settings changes go to different handlers, so a change is handled
            // according to where the setting lives.
            Storage.GlobalSettings.PropertyChanged += ChromatogramView_PropertyChanged;
            Storage.ProjectSettings.PropertyChanged += LinearSettingsManager_PropertyChanged;
            Classes.UserRights.Instance.UserChanged += UserRights_UserChanged;
            _globalCommunication.Changed += GlobalCommunicationChanged;
        }

        #endregion

        #region Special mode

        /// <summary>The package of the graduation or middle mode; the view shows one of its chromatograms at a time.</summary>
        public ChromatogramPackage SpecialPackage { get; private set; }

        /// <summary>
        /// Set only by EnterSpecialMode and LeaveSpecialMode; OnSpecialModeChanged announces every
        /// change.
        /// </summary>
        public bool IsSpecialMode { get; private set; }

        private StoredView _storedSpecialView;

        /// <summary>
        /// Remembers the view and the chromatogram shown, then shows viewType, the first of the special
        /// mode's views. The package comes later, when its background load ends (SetSpecialPackage).
        /// </summary>
        private void EnterSpecialMode(ViewType[] viewTypes, ViewType viewType)
        {
            // A second entry is ignored, so the view saved by the first entry is never overwritten
            // by a special-mode view.
            if (IsSpecialMode)
                return;
            StaticLog.LogCommand("EnterSpecialMode {0}", string.Join(", ", viewTypes));
            // Saves extension id, view type and extension flag together so that ShowView can bring
            // back exactly this state.
            _storedSpecialView = new StoredView { SelectedExtensionId = SelectedExtensionId, ViewType = ViewType, IsExtensionView = IsExtensionView };
            _lastChrom = ChromatogramName;
            IsSpecialMode = true;
            // The flag is set before the view changes, so code reacting to the new ViewType
            // already sees the special mode.
            ViewType = viewType;
            OnSpecialModeChanged();
        }

        /// <summary>
        /// Ends the graduation or middle mode: forgets its package, reopens the chromatogram shown before
        /// and the view that was on.
        /// </summary>
        private void LeaveSpecialMode()
        {
            if (!IsSpecialMode)
                return;
            // The graduation and middle flags are cleared along with the main flag, so neither can
            // stay on after the mode ends.
            IsSpecialMode = false;
            IsGraduationMode = false;
            IsMiddleMode = false;
            SpecialPackage = null;
            // The saved view is taken and cleared first, so a later leave cannot show it again.
            var stored = _storedSpecialView;
            _storedSpecialView = null;
            if (stored != null)
                ShowView(stored);
            // With no chromatogram shown before entry, nothing is loaded and the view keeps
            // whatever it had.
            if (!string.IsNullOrEmpty(_lastChrom))
            {
                _lastAsked = _lastChrom;
                AsyncLoad(_lastChrom, LoadOptions.Full);
            }
            OnSpecialModeChanged();
        }

        /// <summary>A column was shown or hidden from a table's menu: the columns linked to it follow.</summary>
        public void OnColumnHandlerVisibleChanged(object param)
        {
            // A parameter that is not a ColumnHandler, including null, is ignored.
            var columnHandler = param as ColumnHandler;
            if (columnHandler != null)
                ColumnHandler.UpdateKeyLinkColumns(columnHandler);
        }

        /// <summary>
        /// A null package ends the special mode; otherwise the package is shown without MSD data or
        /// 3D channels, and SpecialPackage is announced.
        /// </summary>
        private void SetSpecialPackage(ChromatogramPackage package)
        {
            SpecialPackage = package;
            if (package == null)
            {
                LeaveSpecialMode();
                return;
            }
            // The second and third arguments are the MSD data and 3D channels (compare
            // ApplyPackageFromCalc); both are passed as null here.
            SetChromatogramPackage(package, null, null, false, false);
            OnPropertyChanged("SpecialPackage");
        }

        private void OnSpecialModeChanged()
        {
            OnPropertyChanged("IsSpecialMode");
            OnPropertyChanged("IsGraduationMode");
            OnPropertyChanged("IsMiddleMode");
            // Makes WPF ask every command's CanExecute again, so buttons that depend on the mode
            // are enabled or disabled at once.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A package of the same chromatograms with the given one as the main chromatogram.
        /// </summary>
        private ChromatogramPackage ShufflePackage(ChromatogramPackage package, Chromatogram.Model.Chromatogram chromatogram)
        {
            // Example: for a package with main A and others B and C, passing B gives a package
            // whose main is B and whose collection holds A and C, in the order AllChromatograms
            // yields them.
            var result = new ChromatogramPackage { Chromatogram = chromatogram };
            foreach (var chrom in package.AllChromatograms.Where(a => a != chromatogram))
                result.AddToCollection(chrom, true);
            return result;
        }

        public void ShuffleSpecialPackage(Chromatogram.Model.Chromatogram chromatogram)
        {
            var package = SpecialPackage;
            // Nothing happens without a package or chromatogram, or when the chromatogram is
            // already the main one, so the view is not reloaded for no reason.
            if (package == null || chromatogram == null || package.Chromatogram == chromatogram)
                return;
            SetSpecialPackage(ShufflePackage(package, chromatogram));
        }

        /// <summary>
        /// Lets the user pick the chromatograms of the graduation (or of the middle calculation) in the
        /// project viewer; null when the window is cancelled or nothing is picked.
        /// </summary>
        private SpecialModeLoadParam ShowSelectChromatogramWindow(bool isCalcMiddle)
        {
            var viewer = GraduationProjectViewer;
            var window = new ContentToolWindow
            {
                Title = Properties.Resources.Analytic31View_ChangeGraduationExecute_Выберите_хроматограммы,
                Content = viewer,
                Width = 800,
                Height = 600
            };
            // Opening an item in the viewer closes the dialog as if OK were pressed.
            Action needOpen = () => window.DialogResult = true;
            viewer.NeedOpen += needOpen;
            try
            {
                GuiUtils.SetupWindow(window, null, true);
                // A false or null dialog result, or OK with nothing picked, gives null.
                if (GuiUtils.ShowDialog(window) != true || !viewer.SelectedItems.Any())
                    return null;
            }
            finally
            {
                // The handler is removed and the content cleared even on early return, so the same
                // viewer can be placed in a later window; a WPF element can have only one parent.
                viewer.NeedOpen -= needOpen;
                window.Content = null;
            }
            // The selection is read after the window is gone, since the viewer keeps its
            // SelectedItems; the package starts empty and is filled by the background load.
            return new SpecialModeLoadParam(isCalcMiddle)
            {
                ChromatogramInfo = viewer.SelectedItems.ToList(),
                Package = new ChromatogramPackage(),
                Finished = BackgroundSpecialModeFinished
            };
        }

        /// <summary>
        /// Loads the chromatograms a special-mode load asks for (the provider strings of its list or of
        /// its picked project entries) and hands them to its Finished on the GUI thread.
        /// </summary>
        private void BackgroundSpecialModeAdd(object obj, Func<bool> cancel)
        {
            // ProviderList wins; otherwise the ids of the picked entries are used; with neither,
            // the list is empty, no load runs, and Finished is called with success and no
            // chromatograms.
            var param = (SpecialModeLoadParam)obj;
            var providers = param.ProviderList ??
                            (param.ChromatogramInfo ?? new List<IChromatogramInfo>())
                            .Select(a => a.Id).ToList();
            var loaded = new List<Chromatogram.Model.Chromatogram>();
            var isSucces = true;
            var number = 0;
            foreach (var provider in providers)
            {
                // Cancel is checked before each load, so a load already started finishes;
                // chromatograms loaded before the cancel are still handed over, with success
                // false.
                if (cancel())
                {
                    isSucces = false;
                    break;
                }
                ShowProgress(Properties.Resources.Analytic31View_BackgroundAddGraduation_Добавление_хроматограмм___, provider, _backgroundWorkerEx.Cancel);
                // number is increased before the division, so with three providers the progress
                // goes 33, 66, 100; the division is by integers.
                _backgroundWorkerEx.ReportProgress(++number * 100 / providers.Count, provider);
                var args = DataProvider.Load(provider, new DataProviderArgsEx(this, LoadOptions.Full));
                // A failed load is skipped and only logged when it carries an exception, so
                // LoadedChromatograms can be shorter than the provider list.
                if (args.IsSuccessful)
                    loaded.Add(args.ChromatogramPackage.Chromatogram);
                else if (args.Exception != null)
                    StaticLog.Log(args.Exception);
            }
            param.LoadedChromatograms = loaded;
            // Finished runs later on the GUI thread, not inside the background method, and is
            // skipped when it is null.
            GuiUtils.BeginInvoke(() =>
            {
                HideProgress();
                param.Finished?.Invoke(param, isSucces);
            });
        }

        #endregion

        #region Navigation and files

        /// <summary>Goes back from the method shown to the chromatogram it was opened from.</summary>
        private void LeaveMethodExecute(object param)
        {
            // The null argument is passed on to Navigation.LeaveMethod unchanged.
            Navigation.LeaveMethod(null);
        }

        private void RefreshNavigation()
        {
            // Each navigation command is refreshed so its enabled state follows the chromatogram
            // now shown.
            GuiUtils.Refresh(First);
            GuiUtils.Refresh(Prev);
            GuiUtils.Refresh(Next);
            GuiUtils.Refresh(Last);
            GuiUtils.Refresh(LeaveMethod);
            GuiUtils.Refresh(ProcessByPrev);
        }

        /// <summary>Opens the project browser and opens what the user picks there.</summary>
        private void ShowProjectDialog(object owner)
        {
            // A cancelled dialog gives a null or empty name and nothing is opened.
            var name = ProjectProvider.ShowProjectDialog(owner);
            if (!String.IsNullOrEmpty(name))
                Open(name);
        }

        /// <summary>
        /// The project browser with the given chromatogram or project selected; returns what the user
        /// opened, or null.
        /// </summary>
        private string ShowProjectDialogEx(string initial)
        {
            var viewer = ProjectViewer;
            // With an empty initial name, the viewer keeps the chromatogram it last showed.
            if (!String.IsNullOrEmpty(initial))
                viewer.CurrentChromatogram = initial;
            var window = new ContentToolWindow
            {
                Title = Properties.Resources.Analytic31View_CreateCommands_Показать_диалог_открытия_хроматограмм,
                Content = viewer,
                Width = 800,
                Height = 600
            };
            Action needOpen = () => window.DialogResult = true;
            viewer.NeedOpen += needOpen;
            try
            {
                GuiUtils.SetupWindow(window, null, true);
                if (GuiUtils.ShowDialog(window) != true)
                    return null;
            }
            finally
            {
                viewer.NeedOpen -= needOpen;
                window.Content = null;
            }
            // The first selected chromatogram's file name is returned; with nothing selected, the
            // project selected in the viewer is returned instead, which may itself be null.
            var selected = viewer.SelectedItems.FirstOrDefault();
            return selected != null ? viewer.GetFileName(selected) : viewer.SelectedProject;
        }

        /// <summary>
        /// Commands are assigned only inside this class; the window binds to them.
        /// </summary>
        public IAnalytic31Command Save { get; private set; }
        public IAnalytic31Command SaveAs { get; private set; }
        public IAnalytic31Command Load { get; private set; }
        public IAnalytic31Command ReLoad { get; private set; }
        public IAnalytic31Command UndoChannelChanges { get; private set; }
        public IAnalytic31Command AddToFavorites { get; private set; }
        public IAnalytic31Command RemoveFromFavorites { get; private set; }
        public IAnalytic31Command ProcessByMethod { get; private set; }
        public IAnalytic31Command ProcessByPrev { get; private set; }
        public IAnalytic31Command ExecuteCalc { get; private set; }
        public IAnalytic31Command ExecuteReport { get; private set; }
        public IAnalytic31Command MoveToRecord { get; private set; }
        public IAnalytic31Command NoiseCalculation { get; private set; }
        public IAnalytic31Command NoiseCalculationSetup { get; private set; }
        public IAnalytic31Command MoveToMainCacheChromatogram { get; private set; }
        public IAnalytic31Command About { get; private set; }
        public IAnalytic31Command Exit { get; private set; }

        /// <summary>Saves the chromatogram shown (MainWindow does so when the program closes).</summary>
        public void SaveExecute(object param)
        {
            SavePackage(param);
        }

        /// <summary>Saves the chromatogram shown and then every setting of the program.</summary>
        private void SaveExecuteEx(object param)
        {
            // The chromatogram is saved first, then the extension settings, the project storage
            // and the universal storage, in that order.
            SaveExecute(param);
            SaveNoEditorSettingsExtensionSettings();
            Storage.ProjectStorage.Save();
            Storage.UniversalStorage.Save();
        }

        /// <summary>
        /// Saves the package under a name the user gives, as a chromatogram or as a method; with
        /// moveToMethod the view then shows the saved method.
        /// </summary>
        private void SaveAsExecute(ChromatogramType type, bool moveToMethod)
        {
            var package = ChromatogramPackage;
            if (package == null)
                return;
            // A cancelled dialog leaves the package marked as changed.
            if (!_dataStore.SaveAsDialog(GuiUtils.MainWindow, type, package))
                return;
            // The package counts as saved only after the dialog succeeds; Navigation and Info then
            // use the provider as read after the dialog returns.
            IsChromatogramPackageChanged = false;
            if (type == ChromatogramType.Method && moveToMethod)
                Navigation.MoveToMethod(package.Chromatogram.Provider);
            OnPropertyChanged(ChromatogramNameStr);
            Info = string.Format(Properties.Resources.Analytic31View_SaveAsExecute_Хроматограмма_сохранена_в___0__, package.Chromatogram.Provider);
        }

        private void LoadExecute(object file)
        {
            // The parameter must be a string or null, since the cast throws on any other type.
            Open((string)file);
        }

        /// <summary>Drops the changes of the chromatogram shown by loading it again.</summary>
        private void ReLoadExecuted()
        {
            var name = ChromatogramName;
            if (String.IsNullOrEmpty(name))
                return;
            // The change flag is cleared before the reload, so the discarded changes are not
            // reported as unsaved.
            IsChromatogramPackageChanged = false;
            _lastAsked = name;
            AsyncLoad(name, LoadOptions.Full);
        }

        /// <summary>Gives every channel back the detector signal it had before it was changed.</summary>
        private void UndoChannelChangesExecuted()
        {
            var package = ChromatogramPackage;
            if (package == null)
                return;
            // Each channel restores its own saved samples; the channels then no longer count as
            // changed, but the package is marked changed, so it shows as unsaved until saved or
            // reloaded.
            foreach (var channel in package.Chromatogram.Channels)
                channel.Samples.RestoreData();
            IsChannelChanged = false;
            IsChromatogramPackageChanged = true;
            Redraw();
        }

        private void AddToFavoritesExecute(object name)
        {
            // The parameter is cast to a method name; any type other than string throws.
            ProjectProvider.AddToFavorites((string)name);
        }

        private void RemoveFromFavoritesExecute(object name)
        {
            ProjectProvider.RemoveFromFavorites((string)name);
        }

        /// <summary>Disconnects from the Panel (MainWindow does so when the program closes).</summary>
        public void Disconnect()
        {
            disConnectAsync();
        }

        private void ExitExecute()
        {
            StaticLog.LogCommand("Exit");
            // The flag is set before Close, so code run while the window closes already sees that
            // this is an exit.
            _isExit = true;
            var window = GuiUtils.MainWindow;
            if (window != null)
                window.Close();
        }

        private void ShowLogInLogViewerExecute()
        {
            // The log viewer is expected next to the program's own files; the log path is quoted
            // so a path with spaces arrives as one argument.
            var logViewer = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Welnovel.LogViewer.exe");
            System.Diagnostics.Process.Start(logViewer, "\"" + _logger.FileName + "\"");
        }

        #endregion

        #region Calculation and processing

        private bool CanExecuteCalculation(object param)
        {
            // The override is read into a local once, so the check and the call use the same
            // command even if the field changes in between.
            var command = _overrideCalc;
            return command != null ? command.CanExecute(param) : CanDoCalculation;
        }

        private bool CanExecuteReport(object param)
        {
            var command = _overrideReport;
            return command != null ? command.CanExecute(param) : CanDoCalculation;
        }

        /// <summary>
        /// Runs the chromatogram's processes in the background (with the report process when isReport);
        /// an extension that overrides the commands gets the run instead. CalculationComplete takes the
        /// result.
        /// </summary>
        private void ExecuteCalculation(object param, bool isReport = false)
        {
            // The override handles only calls without PluginData; a call that passes PluginData
            // always runs the built-in calculation.
            var pluginData = param as PluginData;
            var command = isReport ? _overrideReport : _overrideCalc;
            if (command != null && pluginData == null)
            {
                command.Execute(param);
                return;
            }
            var package = ChromatogramPackage;
            if (package == null)
                return;
            StaticLog.LogCommand(isReport ? "ExecuteReport" : "ExecuteCalc");
            // Progress is shown before the run starts; CalculationComplete hides it again.
            ShowProgress(Properties.Resources.Analytic31View_ExecuteCalculation_Выполнение_расчёта, null, Cancel);
            if (pluginData == null)
            {
                DataProcessing.SetupReport(package, isReport);
                ExeCalc(package, Storage.ProjectSettings, SetupPluginData);
            }
            else
            {
                // The plugin data's package is replaced by the one shown, so the caller's package
                // is not used.
                pluginData.Package = package;
                DataProcessing.SetupReport(pluginData, isReport);
                ExeCalc(pluginData, Storage.ProjectSettings, SetupPluginData);
            }
        }

        private void SetupPluginData(PluginData pluginData)
        {
            // Fills the plugin data with the current MSD data, passport fields, report template
            // path and program before the calculation reads them.
            pluginData.MSDData = MsdData;
            pluginData.PassportFields = Storage.ProjectSettings.PassportFields;
            pluginData.ReportTemplatesPath = Utils.GetReportTemplatesPath("Analytic31");
            pluginData.Program = Program.Analytic31;
            SetupMsdSpectr(pluginData);
        }

        /// <summary>The calculated package replaces the one shown; the messages of the run are shown.</summary>
        protected override void CalculationComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
            // Runs on the GUI thread: a successful, uncancelled run replaces the package, a
            // failure with an exception is logged, and a cancel shows nothing; messages and
            // command states are refreshed in every case.
            GuiUtils.InvokeInGui(() =>
            {
                HideProgress();
                if (resultAsync.IsSucces && !resultAsync.IsCanceled)
                    ApplyPackageFromCalc(resultAsync.ChromatogramPackage);
                else if (resultAsync.Exception != null)
                    StaticLog.Log(resultAsync.Exception);
                CheckShowMessages(false);
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            });
        }

        /// <summary>
        /// The package processed like its sample replaces the one shown; with MSD data its MSD channels
        /// are built again by the rules it now has.
        /// </summary>
        protected override void ProcessBySampleComplete(ExecutedChromatogramPackageResultAsync resultAsync)
        {
            // Only a successful run with MSD data takes this path; every other result, including a
            // failure, goes to CalculationComplete.
            var args = resultAsync.AttachedObject as ProcessBySampleArgs;
            if (resultAsync.IsSucces && args != null && args.HaveMsdData)
            {
                var package = resultAsync.ChromatogramPackage;
                GuiUtils.InvokeInGui(() =>
                {
                    ApplyPackageFromCalc(package);
                    ShowProgress(Properties.Resources.Analytic31View_BackgroundProcessBy_Построение_МСД_каналов);
                    // The MSD channels are built after the package has been applied, using the MSD
                    // data captured when the run was queued.
                    ExeAction(a => MsdWork.BuildMSDChannels(package, args.MsdData, null), package);
                });
                return;
            }
            CalculationComplete(resultAsync);
        }

        private void ApplyPackageFromCalc(ChromatogramPackage package)
        {
            // A null result is ignored and the package already shown stays.
            if (package == null)
                return;
            SetChromatogramPackage(package, MsdData, Channels3D, true);
        }

        /// <summary>Processes the chromatogram shown like the method named by the parameter.</summary>
        private void ProcessByMethodExecute(object method)
        {
            // The journal entry is written before the processing is queued, so it is added even
            // when ProcessBy returns without doing anything.
            AddToJournal(Properties.Resources.Analytic31View_Journal_ProcessByMethod, (string)method);
            ProcessBy((string)method, Storage.ProcessBySampleSettings.ProcessByMethod);
        }

        /// <summary>Processes the chromatogram shown like the previous one of the project.</summary>
        private void ProcessByPrevExecute()
        {
            // If no previous chromatogram gives a provider string, ProcessBy returns after the
            // journal entry has been added.
            var provider = ProjectProvider.ConvertToDataProviderString(Navigation.Prev, false);
            AddToJournal(Properties.Resources.Analytic31View_Journal_ProcessByPrev, provider);
            ProcessBy(provider, Storage.ProcessBySampleSettings.ProcessByPrev);
        }

        private void ProcessBy(string sampleProvider, ProcessBySampleParams param)
        {
            var package = ChromatogramPackage;
            if (package == null || String.IsNullOrEmpty(sampleProvider))
                return;
            // The MSD data is captured when the call is made, so a later change does not reach
            // this run.
            _backgroundWorkerEx.RunWorkerAsync(new ProcessBySampleArgs(sampleProvider, package, param, MsdData));
        }

        /// <summary>
        /// Loads the sample (method or chromatogram) named by the arguments and hands it with their
        /// package to the engine, which processes the package like it; ProcessBySampleComplete takes the
        /// result.
        /// </summary>
        private void BackgroundProcessBy(object obj, Func<bool> cancel)
        {
            var args = (ProcessBySampleArgs)obj;
            ShowProgress(string.Format(Properties.Resources.Analytic31View_BackgroundProcessBy_Загрузка_образца______0__, ProjectProvider.GetShortName(args.SampleID)), null, _backgroundWorkerEx.Cancel);
            var sample = DataProvider.Load(args.SampleID, new DataProviderArgsEx(this, LoadOptions.Full));
            // Cancel is checked only after the load; on failure an error box is shown, while on
            // cancel the progress is simply hidden.
            if (!sample.IsSuccessful || cancel())
            {
                GuiUtils.BeginInvoke(() =>
                {
                    HideProgress();
                    if (!sample.IsSuccessful)
                        GuiUtils.ShowErrorMessageBox(string.Format(Properties.Resources.Analytic31View_DataProviderLoaded_Не_могу_загрузить__0_, args.SampleID));
                });
                return;
            }
            // The loaded sample and the package captured in the arguments go to the engine
            // together with the original args, which ProcessBySampleComplete later reads as
            // AttachedObject.
            ProcessBySampleAsync(sample.ChromatogramPackage, args.ChromatogramPackage, args.Param, args);
        }

        #endregion

        #region Record and connection

        /// <summary>While set, the view follows every new recording of the active connection.</summary>
        public bool IsLockWithActiveConnection
        {
            // The global HardLock setting forces the lock on whatever the user toggled.
            get { return Storage.GlobalSettings.HardLock || _isLockWithActiveConnection; }
        }

        private bool _isLockWithActiveConnection;

        private void LockWithActiveConnectionExecuted()
        {
            // The toggle flips the user's choice; switching it on jumps straight to the recording.
            _isLockWithActiveConnection = !_isLockWithActiveConnection;
            if (_isLockWithActiveConnection)
                CallMoveToRecord(null);
            GuiUtils.Refresh(LockWithActiveConnection);
        }

        /// <summary>Shows the recording of the given writer (the active connection's when null) and follows it.</summary>
        private void CallMoveToRecord(ChromatogramWriter writer)
        {
            // With no writer given and no active connection, nothing changes.
            writer = writer ?? ActiveConnectionWriter;
            if (writer == null)
                return;
            // The sync flag and the shown package change under one lock, so no other code that
            // takes the lock sees one without the other.
            lock (LockObject)
            {
                IsSyncWithActiveConnection = true;
                SetChromatogramPackageFromWriter(writer);
            }
            GuiUtils.Refresh(MoveToRecord);
        }

        /// <summary>The user went to another chromatogram: the view stops following the recording unless it is locked to it.</summary>
        private void UserMovedFromRecord()
        {
            // While locked, moving away does not stop following, so the next recording still takes
            // over the view.
            if (IsLockWithActiveConnection)
                return;
            lock (LockObject)
                IsSyncWithActiveConnection = false;
            GuiUtils.Refresh(MoveToRecord);
        }

        private bool CanMoveToMainCacheChromatogram()
        {
            // Available only when a main chromatogram is remembered and it is not the one shown,
            // judged by Utils.IsSame rather than by plain string equality.
            return !String.IsNullOrEmpty(_cacheMainChromatogram) && !Utils.IsSame(_cacheMainChromatogram, ChromatogramName);
        }

        /// <summary>Goes back to the chromatogram from which cached chromatograms were opened.</summary>
        private void DoMoveToMainCacheChromatogram()
        {
            var main = _cacheMainChromatogram;
            // The field is cleared before Open, so the command is disabled once the view is back.
            _cacheMainChromatogram = null;
            Open(main);
        }

        #endregion

        #region Status

        /// <summary>Sets the progress of the progress window shown and, when given, the line under its title.</summary>
        private void ShowProgress(int progress, string progressSubTitle = null)
        {
            var window = _windowProgress;
            if (window == null)
                return;
            // A null subtitle keeps the line already shown rather than clearing it.
            window.Progress = progress;
            if (progressSubTitle != null)
                window.ProgressSubTitle = progressSubTitle;
        }

        private Chromatogram.Checkup.Process.NoiseSettings _noiseSettings;

        /// <summary>The settings of the noise calculation, kept in the program's settings.</summary>
        public Chromatogram.Checkup.Process.NoiseSettings NoiseSettings
        {
            get
            {
                // Created on the first read and registered with UniversalStorage under
                // Prefixs.NoiseSettings; later reads return this same object.
                if (_noiseSettings == null)
                {
                    _noiseSettings = new Chromatogram.Checkup.Process.NoiseSettings(new Extras(), new Chromatogram.Model.Chromatogram());
                    Storage.UniversalStorage.RegisterObject(_noiseSettings, Prefixs.NoiseSettings);
                }
                return _noiseSettings;
            }
        }

        private string _info;

        /// <summary>The status line of the main window.</summary>
        public string Info
        {
            get { return _info; }
            set
            {
                // The change is announced on every set, even when the value is the same.
                _info = value;
                OnPropertyChanged("Info");
            }
        }

        /// <summary>
        /// Shows the ionograms built for a triangle with the integration settings of its search; the
        /// window's search integrates them again with the settings edited there.
        /// </summary>
        private void InvokeShowIntegrationWindow(A4MSD.SearchResult.Settings.QualityAnalyseSettings settings, Chromatogram.Model.Chromatogram chromatogram)
        {
            // The status line is cleared first, so an old message is not left beside the new
            // window.
            Info = null;
            var window = new IntegrationWindow { Settings = settings, DataContext = chromatogram };
            // Each search from the window integrates the chromatogram's ionogram channels again
            // with the window's settings and then redraws the view.
            window.SearchPeakDelegate = (integrationSettings, cancel) =>
            {
                MsdWork.IntegrateIonoChannels(chromatogram, integrationSettings, cancel, null);
                Redraw();
            };
            GuiUtils.SetupWindow(window, null, true);
            // Show is not modal, so the method returns while the window stays open.
            window.Show();
        }

        #endregion
    }
}
