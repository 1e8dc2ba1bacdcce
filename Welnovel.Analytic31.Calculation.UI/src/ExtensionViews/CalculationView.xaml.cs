/*
 * Hosts one calculation extension and shows either its settings prompt, its progress, its error
 * list or its result. Assigning ExtensionSettings resolves the ICalculation by IdCalculation,
 * registers report extras in the shared storage and refreshes the commands. Each Loaded event
 * queues Prepare, which decides what to show and may open Setup. Setup's OK saves the settings and
 * runs Calculate. The extension then reports back through OnBackgroundWorkCompleted, which
 * marshals ShowReportControl onto the GUI thread. When settings are null or read-only
 * (NoEditExtension), progress and errors go to ProgressControl, the editor is shown inline and
 * results go to the editor. Otherwise everything goes to ExtensionContent. The planner path edits
 * a private UniversalStorage that is saved to and loaded from ".plan" files.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Calculation.UI.ExtensionControls;
using Welnovel.Analytic31.Calculation.UI.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.SubControls;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common.DigitControls;
using System.Windows.Input;
using System.Windows.Markup;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.UserControls;
using Welnovel.Converter.Common.Extension;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.Calculation.UI.ExtensionViews
{
    public partial class CalculationView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Ids of calculations whose setup dialog was confirmed with OK. For an editable extension
        /// whose id is absent, Prepare shows a prompt text instead of progress or results. An id is
        /// added at most once, in the SetupCalc callback.
        /// </summary>
        private readonly List<string> _initExtensions = new List<string>();
        /// <summary>
        /// Runs Prepare through AsyncExecute each time the control raises Loaded, so Prepare is
        /// never called directly.
        /// </summary>
        private readonly AsyncRuner _asyncRuner;
        /// <summary>
        /// One progress view is reused for every run. ShowProgressControl rebinds its DataContext
        /// to the current extension, and the NoEditExtension setter sets its HideCaption.
        /// </summary>
        private readonly CalcProgressView _progressView = new CalcProgressView();
        /// <summary>
        /// One error/abort view is reused. ShowReportControl overwrites its Text and DataContext on
        /// each failed or aborted run.
        /// </summary>
        private readonly CalcEventsView _calcEventsView = new CalcEventsView();
        private ICalculation _extension;
        private bool _noEditExtension;
        private object _progressControl;
        private object _extensionControl;
        private BaseSettings _extensionSettings;
        private bool _isSmartReportExtension;
        private bool _isPlannerExtension;
        private IAnalytic31ViewGui _view;
        private DefaultEditor _editor;
        private ReportEditor _reportEditor;
        /// <summary>
        /// Caches one ReportSettings per calculation instance, so the PluginData built for an
        /// extension is created once and reused on every later report call. Nothing in this class
        /// removes entries.
        /// </summary>
        private Dictionary<ICalculation, ReportSettings> _dic = new Dictionary<ICalculation, ReportSettings>();
        /// <summary>
        /// File extension used as the default and the filter for planner save and open dialogs.
        /// </summary>
        private const string PlanExt = ".plan";
        /// <summary>
        /// Set while the setup dialog is open, so a second SetupCalc only activates the existing
        /// dialog. It is cleared in the dialog callback, or right away in read-only mode because no
        /// dialog is shown then.
        /// </summary>
        private bool _isSetuping;
        /// <summary>
        /// The report-setup window opened by ReportExecuted. An earlier window is closed before a
        /// new one is created, and the dialog callback sets this back to null.
        /// </summary>
        private SetupWindow setupWindow;
        /// <summary>
        /// The content that was shown before ShowSmartReport swapped in the "building report"
        /// banner. It is put back when report execution finishes or fails.
        /// </summary>
        private object _storedContent;

        /// <summary>
        /// One-shot switch. When true, the next Prepare skips the automatic Setup.Execute. Prepare
        /// resets it to false at once, so only that one run is affected.
        /// </summary>
        public static bool BlockSetupOneRun { get; set; }

        public CalculationView()
        {
            // Commands must exist before any property setter or Prepare runs, because
            // RefreshCommands and Prepare use Setup, Calculate, Report and the others.
            InitializeComponent();
            CreateCommands();
            Enums.AddResourceManager(Properties.Resources.ResourceManager);
            // Prepare is deferred through the runner instead of running inside the constructor, so
            // it happens after loading. It runs again on every later Loaded event.
            _asyncRuner = new AsyncRuner(Prepare, true, 100L);
            Loaded += (sender,
                args) => _asyncRuner.AsyncExecute(null);
        }

        /// <summary>
        /// Chooses what the content area shows. Example: an editable extension that has never been
        /// set up gets the prompt text; IsCalculated is false, so Setup runs. Example: a read-only
        /// extension skips the id check and shows the report control, or progress if a run is
        /// active, and then Setup places the editor inline.
        /// </summary>
        private void Prepare(object value)
        {
            try
            {
                // The flag is read and cleared before anything else. This way it is consumed even
                // when settings are null and the method returns early, or when a later step
                // throws.
                var blockSetupOneRun = BlockSetupOneRun;
                BlockSetupOneRun = false;
                // Replaces the host view's calculate and report commands. With read-only settings
                // the report slot gets ReportSetup, so the user can adjust the report before it is
                // recalculated.
                if (Extension != null)
                    View.OverrideCommands(Calculate, NoEditExtension ? ReportSetup : Report);
                var settings = ExtensionSettings;
                if (settings == null) return;
                // The prompt appears only for editable settings that have not been confirmed. A
                // run in progress shows progress. Otherwise ShowReportControl(null) displays the
                // current result or the error view.
                if (!_initExtensions.Contains(settings.IdCalculation) && !NoEditExtension)
                {
                    ExtensionContent = Properties.Resources.CalculationView_Prepare_Для_отображения_результата_необходимо_произвести_настройку;
                }
                else if (HaveExtension && _extension.IsCalculated)
                    ShowProgressControl();
                else
                    ShowReportControl(null);
                // Setup runs automatically when an extension exists and either no run is in
                // progress or the settings are read-only. In read-only mode SetupCalc only places
                // the editor inline and shows no dialog. BlockSetupOneRun, captured above,
                // suppresses this once.
                if (HaveExtension)
                    if (!_extension.IsCalculated || NoEditExtension)
                        if (!blockSetupOneRun) Setup.Execute(null);
            }
            catch (Exception exc)
            {
                // Failures are logged and not rethrown, so the view keeps whatever content was set
                // before the exception.
                StaticLog.Log(exc);
            }
        }

        /// <summary>
        /// Gives every group without a project the project that is open in the view. Groups that
        /// already name a project are left unchanged. SetupCalc calls this before binding the
        /// settings to an editor, so the editor sees the filled-in values.
        /// </summary>
        private void InitSettingsProjectPath(BaseSettings settings)
        {
            try
            {
                if (settings == null)
                    return;
                List<GroupChromatogramInfo> groupInfos = settings.GroupsInfo;
                string selectedProject = View.OpenedProjectId;
                foreach (GroupChromatogramInfo gci in groupInfos)
                {
                    if (String.IsNullOrEmpty(gci.Project))
                        gci.Project = selectedProject;
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription per handler, even when the same
        /// extension instance is assigned again. HaveExtension is recomputed on every assignment.
        /// </summary>
        public ICalculation Extension
        {
            get { return _extension; }
            set
            {
                _extension = value;
                HaveExtension = _extension != null;
                if (HaveExtension)
                {
                    _extension.OnBackgroundWorkCompleted -= extension_OnBackgroundWorkCompleted;
                    _extension.OnBackgroundWorkCompleted += extension_OnBackgroundWorkCompleted;

                    _extension.OnPartCalc -= _extension_OnPartCalc;
                    _extension.OnPartCalc += _extension_OnPartCalc;
                }
                OnPropertyChanged("Extension");
            }
        }

        public bool HaveExtension { get; private set; }

        /// <summary>
        /// True when the settings are null or of type ReadOnly. In that mode progress and error
        /// views go to ProgressControl and results are handed to the settings editor instead of
        /// ExtensionContent.
        /// </summary>
        public bool NoEditExtension
        {
            get { return _noEditExtension; }
            private set
            {
                _noEditExtension = value;
                _progressView.HideCaption = value;
                OnPropertyChanged("NoEditExtension");
            }
        }

        public object ProgressControl
        {
            get { return _progressControl; }
            set
            {
                _progressControl = value;
                OnPropertyChanged("ProgressControl");
            }
        }

        /// <summary>
        /// Strings assigned here are wrapped in a top-aligned TextBlock, so the getter returns the
        /// wrapped control and not the original string. Any other object is stored as it is.
        /// </summary>
        public object ExtensionContent
        {
            get { return _extensionControl; }
            set
            {
                _extensionControl = CreateTextBlockForString(value);
                OnPropertyChanged("ExtensionContent");
            }
        }

        public IExtensionSettingsEditor SettingsEditorEdit { get; set; }

        /// <summary>
        /// Example: passing a resource message string yields a property-style TextBlock aligned to
        /// the top. Passing a UserControl or null returns it unchanged.
        /// </summary>
        private object CreateTextBlockForString(object value)
        {
            if (value is string)
            {
                var stringTextBlock = UserControlClasses.CreateTextBlock((string)value,
                    Welnovel.Analytic31.UserControls.Classes.ControlType.Property);

                stringTextBlock.VerticalAlignment = VerticalAlignment.Top;
                return stringTextBlock;
            }
            return value;
        }

        /// <summary>
        /// The order matters. NoEditExtension is set first so the progress caption follows it. A
        /// fresh Extras is created before it is registered under IdCalculation + "_reportExtras",
        /// and the setter lambda lets storage assign loaded extras. The extension is resolved by id
        /// before IsPlannerExtension is read, and RefreshCommands runs last because it queries the
        /// extension.
        /// </summary>
        public BaseSettings ExtensionSettings
        {
            get { return _extensionSettings; }
            set
            {
                _extensionSettings = value;
                NoEditExtension = (value == null) || (value.SettingsType == SettingsType.ReadOnly);
                // Every settings assignment starts from an empty Extras until storage supplies
                // saved values.
                ReportSettings = new Extras();
                IsSmartReportExtension = (value is ISmartReportExtensionSettings);
                CommonClasses.Storage.UniversalStorage.RegisterExtras(_extensionSettings.IdCalculation + "_reportExtras",
                                                () => ReportSettings,
                                                a => ReportSettings = a);
                Extension = Extensions.GetExtension(ExtensionSettings.IdCalculation);
                IsPlannerExtension = Extension.IsPlannerCalc;
                RefreshCommands();
                OnPropertyChanged("ExtensionSettings");
            }
        }

        public bool IsSmartReportExtension
        {
            get { return _isSmartReportExtension; }
            set
            {
                _isSmartReportExtension = value;
                OnPropertyChanged("IsSmartReportExtension");
            }
        }

        public bool IsPlannerExtension
        {
            get { return _isPlannerExtension; }
            set
            {
                _isPlannerExtension = value;
                OnPropertyChanged("IsPlannerExtension");
            }
        }

        public Messages Messages { get; private set; }

        public Extras ReportSettings { get; set; }

        public IAnalytic31ViewGui View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnPropertyChanged("View");
            }
        }

        /// <summary>
        /// Binds the shared progress view to the current extension. It goes to ProgressControl in
        /// read-only mode and to ExtensionContent otherwise.
        /// </summary>
        private void ShowProgressControl()
        {
            _progressView.DataContext = _extension;
            if (NoEditExtension) ProgressControl = _progressView;
            else ExtensionContent = _progressView;
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null check and the
        /// call cannot produce a null invocation.
        /// </summary>
        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Only read-only settings are persisted here. Editable settings are saved by the SetupCalc
        /// callback when the dialog is confirmed.
        /// </summary>
        public void SaveNoEditorSettings()
        {
            var settings = ExtensionSettings;
            if (settings == null) return;
            if (settings.SettingsType != SettingsType.ReadOnly) return;

            SaveSettings(settings);
        }

        /// <summary>
        /// Passes SettingsId to UpdateStoreStartWith on the shared storage. The cancel path of
        /// SetupCalc passes the same id to RefreshStartsWith.
        /// </summary>
        private void SaveSettings(BaseSettings settings)
        {
            CommonClasses.Storage.UniversalStorage.UpdateStoreStartWith(settings.SettingsId);
        }

        /// <summary>
        /// A new context menu holding only the shortcut command is built on every left or right
        /// button release and opened at once, so both buttons show the menu.
        /// </summary>
        private void TextBlock_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right || e.ChangedButton == MouseButton.Left)
            {
                var contextMenu = UserControlClasses.CreateContextMenu(null, CreateShortCut);
                ((FrameworkElement)sender).ContextMenu = contextMenu;
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Each command pairs an execute action with a can-execute lambda that reads the current
        /// state. RefreshCommands asks them to re-query after state changes. The two icon names are
        /// the normal and disabled images.
        /// </summary>
        private void CreateCommands()
        {
            ShowHelp = Analytic31Command.CreateCommand(
                a => ShowHelpExecute(),
                a => Extension != null && External.CanRunHelp(), "HelpIcon", "DisabledHelpIcon",
                Properties.Resources.CalculationView_CreateCommands_Справка);

            // The command parameter is passed through as an optional path to a plan file to
            // preload.
            SetupPlanner = Analytic31Command.CreateCommand(SetupPlannerExecute,
                                                           a => IsPlannerExtension, "CalcShedulerIcon",
                                                           "CalcShedulerDisabledIcon",
                                                           Properties.Resources.CalculationView_CreateCommands_Планировщик);

            Setup = Analytic31Command.CreateCommand(a => SetupCalc(),
                                                    a => SetupCalcCanExecute(), "SelectorIcon", "SelectorDisabledIcon",
                                                    Properties.Resources.CalculationView_CreateCommands_Настроить)
                                     .SetText(Properties.Resources.CalculationView_CreateCommands_Настроить);
            Calculate = Analytic31Command.CreateCommand(ExecuteCalc, (a => ExecuteCalcCanExecute()), "CalculationIcon",
                                                        "CalcDisabledIcon", Properties.Resources.CalculationView_CreateCommands_Расчёт)
                                         .SetText(Properties.Resources.CalculationView_CreateCommands_Расчёт);
            // Report and ReportSetup share ReportCanExecute and differ only in the showSetup flag
            // passed to ReportExecuted.
            Report = Analytic31Command.CreateCommand(a => ReportExecuted(false), a => ReportCanExecute(), "Report31Icon",
                                                     "Report31DisabledIcon", Properties.Resources.CalculationView_CreateCommands_Отчёт)
                                      .SetText(Properties.Resources.CalculationView_CreateCommands_Отчёт);
            ReportSetup = Analytic31Command.CreateCommand(a => ReportExecuted(true), a => ReportCanExecute(), "SetupReportIcon",
                                                          "SetupReportDisabledIcon", Properties.Resources.CalculationView_CreateCommands_Настройка_отчёта)
                                      .SetText(Properties.Resources.CalculationView_CreateCommands_Настройка_отчёта);

            Break = Analytic31Command.CreateCommand(a => BreakCalc(), a => BreakCalcCanExecute(), "PanelCancelIcon",
                                                    "PanelCancelDisabledIcon", Properties.Resources.CalculationView_CreateCommands_Отмена);

            // The can-execute reads a property that ExecuteCalc clears at the start of each run.
            // ShowReportControl sets it again once the finished run has events.
            ShowEvents = Analytic31Command.CreateCommand(a => ShowCalcEvents(), a => ShowCalcEventsCanExecute, "EventsIcon",
                                                         "EventsDisabledIcon", Properties.Resources.CalculationView_CreateCommands_События);

            // Always enabled. It is offered through the TextBlock context menu.
            CreateShortCut = Analytic31Command.CreateCommand(a => CreateShortCutExecute(), a => true,
                                                             Properties.Resources.CalculationView_CreateCommands_Создать_ярлык_на_рабочем_столе);
        }

        /// <summary>
        /// Builds the argument "extension=&lt;Id&gt;" for the shortcut; for Id 12 the argument is
        /// "extension=12". The shortcut points at the application executable and uses the
        /// extension's name and desktop icon.
        /// </summary>
        private void CreateShortCutExecute()
        {
            var args = String.Format("{0}={1}", "extension",
                       Extension.Id);
            External.CreateShortCut(Extension.Name, Paths.ExeFileName, args, Extensions.GetIconForDestop(Extension.Id));
        }

        public IAnalytic31Command CreateShortCut { get; private set; }

        /// <summary>
        /// Created on first access, with View copied at that moment only. Later changes to View are
        /// not pushed into an existing editor.
        /// </summary>
        public DefaultEditor Editor
        {
            get { return _editor ?? (_editor = new DefaultEditor { View = View }); }
        }

        public ReportEditor ReportEditor
        {
            get { return _reportEditor ?? (_reportEditor = new ReportEditor()); }
        }

        /// <summary>
        /// The host's override commands are refreshed only when the extension reports IsCalcInView.
        /// The local commands are refreshed every time. This is called after settings change, after
        /// a run starts and after a run completes.
        /// </summary>
        private void RefreshCommands()
        {
            if (_extension.IsCalcInView())
                View.RefreshOverrideCommands();
            GuiUtils.Refresh(Setup);
            GuiUtils.Refresh(Calculate);
            GuiUtils.Refresh(Report);
            GuiUtils.Refresh(Break);
            GuiUtils.Refresh(ShowEvents);
            GuiUtils.Refresh(ShowHelp);
        }

        public IAnalytic31Command ShowHelp { get; private set; }

        [Localizable(false)]
        private void ShowHelpExecute()
        {
            var extension = Extension;
            if (extension == null) return;

            // Help is opened with the argument "Extension=<Id>" for the current extension.
            External.RunHelp(string.Format("Extension={0}", extension.Id));
        }

        public IAnalytic31Command SetupPlanner { get; private set; }

        /// <summary>
        /// Edits a plan in a private UniversalStorage, so the shared settings stay untouched.
        /// Settings are created fresh from the extension, and the report extras are deep-cloned and
        /// marked for planner execution. The window stays open on OK (DoNotCloseOnOk). OK saves
        /// through a dialog, and the extra button loads a plan when its parameter is null and saves
        /// otherwise. fileName tracks the current plan between these actions.
        /// </summary>
        private void SetupPlannerExecute(object obj)
        {
            try
            {
                var fileName = obj as string;
                GuiUtils.CloseAllExtensionWindows();

                var storage = new UniversalStorage();
                var settings = Extension.CreateSettings();
                var reportSettings = Serializer.DeepClone(ReportSettings);
                const bool forPlanner = true;
                reportSettings.SetExecuteReport(forPlanner);
                // Settings must be registered before LoadFromFile, so the values loaded from the
                // plan flow into this settings object.
                settings.RegisterIn(storage);
                if (!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
                    storage.LoadFromFile(fileName);
                object setupContent = null;
                if (IsSmartReportExtension)
                {
                    const bool designReport = true;
                    ReportEditor.Setup(designReport, GetReportSettings(forPlanner, designReport, reportSettings,
                        settings, Extensions.GetPlannerSettingsEditControl(settings.IdCalculation)));
                    // The setter rebuilds the report editor whenever storage supplies new extras,
                    // for example after a plan is opened. The editor then shows the loaded report
                    // configuration and not the clone made at start.
                    storage.RegisterExtras(Extensions.GetReportSettingsId(settings.IdCalculation),
                                     () => reportSettings,
                                     a =>
                                         {
                                             reportSettings = a;

                                             ReportEditor.Setup(designReport,
                                                  GetReportSettings(forPlanner, designReport, reportSettings, settings,
                                                      Extensions.GetPlannerSettingsEditControl(settings.IdCalculation)));
                                         });
                    setupContent = ReportEditor;
                }
                else
                {
                    setupContent = new DefaultEditor { DataContext = settings };
                }
                // This local window is separate from the setupWindow field used by ReportExecuted.
                var setupWindow = CreateSetupWindow(setupContent, forPlanner);

                setupWindow.OnAdditionButtonClick += param =>
                    {
                        fileName = param == null
                                           ? Load(storage, fileName)
                                           : Save(storage, fileName);
                    };
                setupWindow.OkTitle = Properties.Resources.CalculationView_SetupPlannerExecute_Сохранить_как___;
                GuiUtils.RegisterInStorage(setupWindow,
                    CommonClasses.Storage.UniversalStorage, ExtensionSettings.IdCalculation + "_reportWindow");
                GuiUtils.ShowExtensionDialog(setupWindow, result =>
                    {
                        if (result == true)
                        {
                            fileName = Save(storage, fileName);
                        }
                        setupWindow.SetupControl = null;
                        setupWindow.Content = null;
                        // When the application was started with extension settings on its command
                        // line, closing the planner also closes the main window.
                        if (!String.IsNullOrEmpty(CommandLine.ExtensionSettings))
                            GuiUtils.MainWindow.Close();
                    });
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Writes the storage only when the dialog returns true. It returns the dialog's FileName
        /// whatever the result, or null when an exception was logged. The caller keeps the return
        /// value as the current plan path.
        /// </summary>
        private string Save(UniversalStorage storage, string fileName)
        {
            try
            {
                var saveFile = GuiUtils.ShowSaveFileDialog(GuiUtils.MainWindow, GetDialogParam(true, fileName));
                if (true.Equals(saveFile.Result))
                {
                    storage.SaveToFile(saveFile.FileName);
                }
                return saveFile.FileName;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
            return null;
        }

        /// <summary>
        /// On OK it loads the chosen file into the storage and returns its path. On cancel it
        /// returns the previous path unchanged, and after a logged exception it returns null.
        /// </summary>
        private string Load(UniversalStorage storge, string fileName)
        {
            try
            {
                var openFile = GuiUtils.ShowOpenFileDialog(GuiUtils.MainWindow, GetDialogParam(false, null));
                if (true.Equals(openFile.Result))
                {
                    storge.LoadFromFile(openFile.FileName);
                    return openFile.FileName;
                }
                return fileName;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
            return null;
        }

        /// <summary>
        /// Makes sure the extension's planner folder exists, creating it under TryImpersonate, and
        /// starts both dialogs there. For saving, "C:\Plans\Daily.plan" gives the default name
        /// "Daily"; with no current file a resource default name is used. Open dialogs get no
        /// preset name and allow a single file.
        /// </summary>
        private SystemDialogParam GetDialogParam(bool forSave, string fileName)
        {
            var plannerExtensionPath = Utils.GetPlannerExtensionPath(Extension.Id);
            if (!Directory.Exists(plannerExtensionPath))
            {
                 using (Utils.TryImpersonate())
                     Directory.CreateDirectory(plannerExtensionPath);
            }
            var forSaveFileName = Properties.Resources.CalculationView_SetupPlannerExecute_План;
            if (!String.IsNullOrEmpty(fileName))
                forSaveFileName = Path.GetFileNameWithoutExtension(fileName);
            return new SystemDialogParam
                       {
                           DefaultExt = PlanExt,
                           FileName = forSave ? forSaveFileName : null,
                           Filter = GuiUtils.GetDescriptionFromExtension(PlanExt,
                                Properties.Resources.CalculationView_SetupPlannerExecute_Настройки_плана),
                           InitialDirectory = plannerExtensionPath,
                           Multiselect = false
                       };
        }


        public IAnalytic31Command Setup { get; private set; }


        /// <summary>
        /// Every setup window is 800 by 600 and hosts the given content. Planner windows get a
        /// title formatted with the calculation name, stay open on OK and show an extra button for
        /// opening plans.
        /// </summary>
        private SetupWindow CreateSetupWindow(object content, bool isPlanner)
        {
            var calcName = Extension.Name;
            var resultWindow = new SetupWindow
                                   {
                                       Title = isPlanner ? String.Format(Properties.Resources.CalculationView_CreateSetupWindow_Планировщик___0_, calcName): calcName,
                                       Width = 800,
                                       Height = 600,
                                       SetupControl = content,
                                   };
            if (isPlanner)
            {
                resultWindow.DoNotCloseOnOk = true;
                resultWindow.AdditionButtonTitle = Properties.Resources.CalculationView_SetupPlannerExecute_Открыть___;
            }
            return resultWindow;
        }

        /// <summary>
        /// Opens the settings dialog, or in read-only mode places the editor inline. The
        /// _isSetuping guard keeps this to one dialog at a time.
        /// </summary>
        private void SetupCalc()
        {
            try
            {
                if (_isSetuping)
                {
                    //activate dialog
                    GuiUtils.ActivateExtensionDialog(false);
                    return;
                }
                _isSetuping = true;
                var settings = ExtensionSettings;
                InitSettingsProjectPath(settings);
                // An extension may supply its own editor provider. If the provider is missing or
                // returns no control, the shared DefaultEditor is used.
                var settingsEditorEdit = Extensions.GetSettingsEditControl(settings.IdCalculation);
                SettingsEditorEdit = settingsEditorEdit;
                var content = (settingsEditorEdit != null ? settingsEditorEdit.GetSettingsEditControl() : null) ?? Editor;
                var editor = content as DefaultEditor;
                if (editor != null)
                {
                    // Removing before adding keeps a single subscription, because the shared
                    // DefaultEditor is reused on every setup.
                    editor.SettingsBuiled -= OnEditorSettingsBuiled;
                    editor.SettingsBuiled += OnEditorSettingsBuiled;
                }
                var storage = CommonClasses.Storage.UniversalStorage;

                SetupWindow resultWindow = null;
                // Read-only settings get no window, so the window-related wiring below is skipped.
                if (!NoEditExtension)
                {
                    resultWindow = CreateSetupWindow(content, false);
                }
                if (settingsEditorEdit != null)
                {
                    settingsEditorEdit.View = View;
                    settingsEditorEdit.RegisterIn(storage);
                    if (resultWindow != null)
                        settingsEditorEdit.DataValidChanged += resultWindow.SetIsDataValid;
                }

                var fwElement = content as FrameworkElement;
                if (fwElement != null)
                    fwElement.DataContext = settings;
       
                // In read-only mode the editor becomes the main content and the method ends here,
                // so the flag is reset on this line because no dialog callback will do it.
                if (NoEditExtension)
                {
                    ExtensionContent = content;
                    _isSetuping = false;
                    return;
                }
                GuiUtils.RegisterInStorage(resultWindow, 
                    storage, settings.IdCalculation);
              
                // The callback first unbinds the editor. OK persists the settings and the history
                // selection, marks the calculation as initialized and starts Calculate. An
                // explicit false reverts the shared storage entries for SettingsId. A null result
                // does neither. In every case the window releases its content and the guard is
                // cleared.
                GuiUtils.ShowExtensionDialog(resultWindow, result =>
                                                               {
                                                                   if (fwElement != null)
                                                                       fwElement.DataContext = null;
                                                                   if (result == true)
                                                                   {
                                                                       SaveSettings(settings);
                                                                       var historySelection =
                                                                           fwElement.
                                                                               FindVisualChildren<HistorySelection>().
                                                                               FirstOrDefault();
                                                                       if (historySelection != null)
                                                                           historySelection.Save(settings);
                                                                       if (!_initExtensions.Contains(settings.IdCalculation))
                                                                           _initExtensions.Add(settings.IdCalculation);
                                                                       Calculate.Execute(null);
                                                                   }
                                                                   else if (result == false)
                                                                   {
                                                                       storage.RefreshStartsWith(settings.SettingsId);
                                                                   } 

                                                                   resultWindow.SetupControl = null;
                                                                   _isSetuping = false;
                                                               });
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Setup is allowed only while no run is in progress.
        /// </summary>
        private bool SetupCalcCanExecute()
        {
            return HaveExtension && !_extension.IsCalculated;
        }

        /// <summary>
        /// Persists the expanded state of each editor group in the shared storage, so it survives
        /// reopening the dialog.
        /// </summary>
        private void OnEditorSettingsBuiled(object sender, EventArgs e)
        {
            var storage = CommonClasses.Storage.UniversalStorage;
            var groups = ((DefaultEditor) sender).Groups;
            BaseSettings settings = ExtensionSettings;
            if (settings == null || groups == null)
                return;
            // For IdCalculation "Calc1" and GroupKey "Main" the registered key is "[Calc1]
            // SettingsView Main".
            var key = String.Format("[{0}] " + "SettingsView ", settings.IdCalculation);
            foreach (var gr in groups)
            {
                // The copy gives each lambda its own group and not the shared loop variable.
                var lclGr = gr;
                storage.Register(key + lclGr.GroupKey, () => lclGr.IsExpanded, a => lclGr.IsExpanded = (bool)a);
            }
        }

        public IAnalytic31Command Calculate { get; private set; }

        /// <summary>
        /// Hides the events command for the new run, resolves the extension by id if it is not yet
        /// known, then starts the asynchronous calculation. The parameter is passed straight to
        /// AsyncCalculate: Setup passes null and the read-only report path passes true.
        /// </summary>
        private void ExecuteCalc(object param)
        {
            ShowCalcEventsCanExecute = false;
            var calculation = _extension ?? (_extension = Extensions.GetExtension(ExtensionSettings.IdCalculation));
            if (calculation == null)
                return;
            calculation.AsyncCalculate(param);
            ShowProgressControl();
            RefreshCommands();
        }

        /// <summary>
        /// Same condition as Setup: a new run is allowed only when none is in progress.
        /// </summary>
        private bool ExecuteCalcCanExecute()
        {
            return HaveExtension && !_extension.IsCalculated;
        }

        public IAnalytic31Command Report { get; private set; }

        public IAnalytic31Command ReportSetup { get; private set; }

        /// <summary>
        /// With showSetup false the smart report is built straight away. With true the report
        /// editor opens in a window. On OK, read-only settings trigger a recalculation with
        /// parameter true, while editable settings rebuild the report from the existing result.
        /// </summary>
        public void ReportExecuted(bool showSetup)
        {

            try
            {
                //для просмотра
                if (!showSetup)
                {
                    ShowSmartReport();
                    return;
                }
                //редактирование в редакторе
                ReportEditor.Setup(false, GetReportSettings(false, true, ReportSettings, ExtensionSettings));
                // Only one report-setup window exists at a time. An open one is closed before a
                // new one is created.
                if (setupWindow != null)
                    setupWindow.Close();
                setupWindow = CreateSetupWindow(ReportEditor, false);
                GuiUtils.RegisterInStorage(setupWindow,
                    CommonClasses.Storage.UniversalStorage, ExtensionSettings.IdCalculation + "_reportWindow");
                GuiUtils.ShowExtensionDialog(setupWindow, result =>
                    {
                        if (result == true)
                        {
                            if (NoEditExtension)
                                Calculate.Execute(true);
                            else ShowSmartReport();
                        }
                        setupWindow.SetupControl = null;
                        setupWindow.Content = null;
                        setupWindow = null;
                    });
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc);
            }
        }

        /// <summary>
        /// Returns the cached ReportSettings for the calculation, creating one named after it on
        /// first use.
        /// </summary>
        private ReportSettings GetReportSettings(ICalculation calculation)
        {
            ReportSettings result;
            if (!_dic.TryGetValue(calculation, out result))
            {
                result = new ReportSettings{Name = calculation.Name};
                _dic[calculation] = result;
            }
            return result;
        }

        /// <summary>
        /// Each call replaces Settings on the cached object, while PluginData is built only the
        /// first time for a calculation. An extra control is attached for the planner, or for
        /// design when the editor provider implements IExtensionOverrideSmartReport. Otherwise
        /// AdditionControl keeps whatever an earlier call stored on the cached object.
        /// </summary>
        public ReportSettings GetReportSettings(bool forPlanner, bool forDesign, Extras reportSettings,
            BaseSettings baseSettings, object additionControl = null)
        {
            var result = GetReportSettings(_extension);
            result.Settings = reportSettings;
            var userControl = baseSettings;
            if (result.PluginData == null)
            {
                var pluginData = new PluginData().SetupPluginData();
                Extensions.SetupReportTemplates(pluginData, userControl);
                result.PluginData = pluginData;
            }
            if ((forDesign && SettingsEditorEdit is IExtensionOverrideSmartReport) | forPlanner)
            {
                var smartReportControl = (forPlanner ? additionControl : ((IExtensionOverrideSmartReport)SettingsEditorEdit).GetSmartReportEditControl());
                // When the planner has no dedicated control, a PropertyEditor bound to the
                // settings is used, but only if it produces at least one group.
                if (forPlanner && smartReportControl == null)
                {
                    var pe = new PropertyEditor{ DataContext = userControl };
                    if (pe.Groups.Any()) smartReportControl = pe;
                }

                var fElement = smartReportControl as FrameworkElement;
                if (fElement != null)
                    fElement.DataContext = userControl;
                result.AdditionControl = smartReportControl;
            }
            return result;
        }


        /// <summary>
        /// In read-only mode the report buttons follow Calculate's can-execute, because they
        /// trigger a recalculation. Otherwise a smart-report extension with an existing
        /// ReportResult is required.
        /// </summary>
        public bool ReportCanExecute()
        {
            if (NoEditExtension) return Calculate.CanExecute(null);
            return IsSmartReportExtension && _extension.ReportResult != null;
        }


        public IAnalytic31Command Break { get; private set; }

        private void BreakCalc()
        {
            _extension.Abort();
        }

        /// <summary>
        /// Cancel is enabled only while a run is in progress and has not already been aborted.
        /// </summary>
        private bool BreakCalcCanExecute()
        {
            return HaveExtension && _extension.IsCalculated && !_extension.IsAborted;
        }

        public IAnalytic31Command ShowEvents { get; private set; }

        private bool ShowCalcEventsCanExecute { get; set; }

        private CalcEventsView _calcEventsViewInWindow;
        /// <summary>
        /// Created once and reused by every events tool window.
        /// </summary>
        public CalcEventsView CalcEventsViewInWindow
        {
            get { return _calcEventsViewInWindow ?? (_calcEventsViewInWindow = new CalcEventsView{Text = Properties.Resources.CalculationView_CalcEventsViewInWindow_События}); }
        }

        /// <summary>
        /// Opens a new tool window each time, bound to the current extension. Its placement is
        /// stored under one shared key for all extensions.
        /// </summary>
        private void ShowCalcEvents()
        {
            var calcEventsWindow =
                new ContentToolWindow {ContentToShow = CalcEventsViewInWindow, DataContext = _extension};
            GuiUtils.SetupWindow(calcEventsWindow, null, true);
            GuiUtils.RegisterInStorage(calcEventsWindow,CommonClasses.Storage.UniversalStorage, "ExtensionToolWindow");
            GuiUtils.ShowDialog(calcEventsWindow, true); 
        }

        /// <summary>
        /// Raised by the extension when a run finishes. The display update is marshalled to the GUI
        /// thread. A completion argument that is not an ExecutedResultAsync arrives as null and is
        /// treated as having no result details.
        /// </summary>
        private void extension_OnBackgroundWorkCompleted(object arg1, object arg2)
        {
            GuiUtils.InvokeInGui(() => ShowReportControl(arg2 as ExecutedResultAsync));
            RefreshCommands();
        }

        /// <summary>
        /// Partial results are forwarded only in read-only mode, and only when the settings editor
        /// implements IPartCalcViewer.
        /// </summary>
        private void _extension_OnPartCalc(object arg1, object arg2)
        {
            if (NoEditExtension)
            {
                var partCalcViewer = SettingsEditorEdit as IPartCalcViewer;
                if (partCalcViewer != null)
                {
                    GuiUtils.InvokeInGui(() => partCalcViewer.SetPartCalc(arg2));
                }
            }
        }


        /// <summary>
        /// Text for the error view: exception text and a blank line first, then the abort or error
        /// message. Example: an aborted run with no exception shows only the abort message. An
        /// attached bool true starts the smart report, yet processing continues. Without an error,
        /// the result comes from the extension's report-control provider, or from Result when no
        /// provider exists.
        /// </summary>
        private void ShowReportControl(ExecutedResultAsync asyncResult)
        {
            var str = new StringBuilder();
            bool hasException = false;
            if (asyncResult != null)
            {
                var asyncObj = asyncResult.AttachedObject as CalculationObject;
                if (asyncObj != null && asyncObj.AttachedObject is bool && (bool) asyncObj.AttachedObject)
                {
                    ShowSmartReport();
                }
                var asyncException = asyncResult.Exception;
                if (asyncException != null)
                {
                    str.AppendLine(asyncException.ToString());
                    str.AppendLine();
                    hasException = true;
                    StaticLog.Log(asyncException);
                }
            }
            var events = _extension.GetEvents();
            ShowCalcEventsCanExecute = events.Any();
            // The error view is chosen when there was an exception, the run was aborted, or any
            // event has type Error. Warnings alone do not block the result.
            if (hasException || _extension.IsAborted || events.Any(a => a.Type == CalculationEventType.Error))
            {
                str.AppendLine(_extension.IsAborted
                                   ? Properties.Resources.CalculationView_ShowReportControl_Расчёт_прерван
                                   : Properties.Resources.CalculationView_ShowReportControl_Во_время_выполнения_расчёта_возникли_ошибки);
                _calcEventsView.Text = str.ToString();
                _calcEventsView.DataContext = _extension;
                if (NoEditExtension) ProgressControl = _calcEventsView;
                else ExtensionContent = _calcEventsView;
                return;
            }
            var controlResult = Extensions.GetReportControl(ExtensionSettings.IdCalculation);
            object content;
            if (controlResult != null)
            {
                content = controlResult.Control;
                // A provider that returns no control leads to a message text instead of an empty
                // area.
                if (content == null)
                {
                    ExtensionContent = Properties.Resources.CalculationView_ShowReportControl_Невозможно_отобразить_результат;
                    return;
                }
            }
            else
            {
                content = _extension.Result;
            }
            // In read-only mode the progress area is cleared and the result goes to the editor, if
            // the editor implements IExtensionSettingsEditorResult.
            if (NoEditExtension)
            {
                ProgressControl = null;
                var settingsEditorResult = SettingsEditorEdit as IExtensionSettingsEditorResult;
                if (settingsEditorResult != null)
                    settingsEditorResult.SetResult(content);
            }
            else
            {
                ExtensionContent = content;
            }
            // Controls that implement IControl are refreshed after being placed, so they redraw
            // with the new result.
            var control = content as IControl;
            if (control != null)
                control.Refresh();
        }

        /// <summary>
        /// Passes the extension's ReportResult into PluginData, shows a banner, then runs the
        /// report through BeginInvoke with 100 so the banner is displayed before report execution
        /// starts. The stored content is restored after success, and the finally block restores it
        /// after an exception too. Any report messages, plus an empty Info entry, appear in a
        /// message dialog.
        /// </summary>
        private void ShowSmartReport()
        {
            var settings = GetReportSettings(false, false, ReportSettings, ExtensionSettings);
            Extensions.SetupExtensionResult(settings.PluginData,ExtensionSettings, _extension.ReportResult);
            var mess = new Messages();
            _storedContent = ExtensionContent;
            ExtensionContent = CreateExecuteReport();
            GuiUtils.BeginInvoke(() =>
                {
                    try
                    {
                        Extensions.ExecuteReport(settings.PluginData, settings.Settings, mess);
                        ExtensionContent = _storedContent;
                        if (mess.Any())
                        {
                            mess.Add(new Message(MessageType.Info, ""));
                            var message = new ProcessMessageWindow {Messages = mess};
                            GuiUtils.SetupWindow(message, null, true);
                            GuiUtils.RegisterInStorage(message, CommonClasses.Storage.UniversalStorage, "ExtensionView" + "ProcessMessageWindow");
                            GuiUtils.ShowDialog(message, true);
                        }
                    }
                    catch (Exception exc)
                    {
                        StaticLog.Log(exc);
                    }
                    finally
                    {
                        ExtensionContent = _storedContent;
                    }
                }, 100);
        }

        /// <summary>
        /// Builds the bold, centered banner on a light green strip that stretches horizontally
        /// while the report is being built.
        /// </summary>
        private object CreateExecuteReport()
        {
            var textBlock = new TextBlock
                                {
                                    Text = Properties.Resources.CalculationView_CreateExecuteReport_Построние_отчёта___,
                                    FontWeight = FontWeights.Bold,
                                    HorizontalAlignment = HorizontalAlignment.Center
                                };
            return new Border
                       {
                           Background = Brushes.LightGreen,
                           VerticalAlignment = VerticalAlignment.Center,
                           HorizontalAlignment = HorizontalAlignment.Stretch,
                           Child = textBlock
                       }; 
        }
    }
}
