/*
 * Wires calculation extensions and MSD spectrum, search and identification features into the main
 * view. LoadExtensions registers each loaded calculation in storage and registers its settings
 * either at once or after a cache calculation raises OnInitialized. GetCalculationHostView keeps
 * one CalculationView per id, and SelectedExtensionId switches the view to it. InitMsdWork builds
 * the MSD commands and assigns the shared background worker's DoWork, which picks a handler by the
 * runtime type of its argument. AsyncCreateSpectr queues spectrum building, and BackgroundSpectr
 * computes it on the worker, then hands Manual and the rendered spectrum back to the GUI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using Welnovel.A4MSD.Data;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Calculation.UI;
using Welnovel.Analytic31.Calculation.UI.ExtensionViews;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.NIST;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Analytic31.ViewModel.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Microsoft.Win32;
using Welnovel.A4MSD.Model;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.UI;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Checkup.Process.UI;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart3D;
using System.Windows.Threading;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Recognition.Process;
using Welnovel.Chromatogram.SmartReport.Process;
using Welnovel.Chromatogram.SmartReport.Process.UI;
using Forms = System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CommandManager = System.Windows.Input.CommandManager;
using Common = Welnovel.Analytic31.CommonClasses.Common;
using DateTime = System.DateTime;
using Binding = System.Windows.Data.Binding;
using ProjectViewer = Welnovel.Analytic31.OutDatedUserControls.ProjectViewer;
using SelectorChromatogram = Welnovel.Analytic31.OutDatedUserControls.SelectorChromatogram;
using Range = Welnovel.A4MSD.ChannelBuilder.RangeClasses.Range;
using RulesUtils = Welnovel.A4MSD.ChannelBuilder.Utils.RulesUtils;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.ViewModel
{
    #region public class Analytic31View : BaseAsyncCalculation, IAnalytic31View, IWeakEventListener

    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View,
        IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {
        #region public IAnalytic31ProjectViewer GraduationProjectViewerEx

        public IAnalytic31ProjectViewer GraduationProjectViewerEx
        {
            get
            {
                // Lazily created on first access and cached, so every caller shares one graduation
                // viewer.
                if (_graduationProjectViewerEx != null) return _graduationProjectViewerEx;
                ProjectViewer projectViewerEx = new ProjectViewer
                {
                    ProjectViewerTemplate = ProjectViewerTemplate.Graduation,
                    Tag = "Mulder",
                    FilterValue = null
                };
                // Setup runs with the data store before the viewer is cached, so callers never get
                // an unconfigured instance.
                projectViewerEx.Setup(DataStore);

                // Binds the viewer's font size to the shared GUI settings so it follows later font
                // size changes without being rebuilt.
                BindingOperations.SetBinding(projectViewerEx, System.Windows.Controls.Control.FontSizeProperty,
                            new Binding("FontSize") {Source = UserControlClasses.Gui});

                _graduationProjectViewerEx = projectViewerEx;

                return _graduationProjectViewerEx;
            }
        }

        #endregion

        #region public void LoadExtensions()

        public void LoadExtensions()
        {
            // Registers a factory so every selector chromatogram built elsewhere is already
            // flagged as set up through MyExtension.
            BuilderSelectorChromatogram.SetSelectorChromatogramConstructor(() =>
            {
                var sc = new SelectorChromatogram();
                MyExtension.SetIsSetuped(sc, true);
                return sc;
            });

            AllReportTemplates.InitProxyClasses();

            var storage = Storage.UniversalStorage;
            // Calculations is enumerated only after Init has loaded the extensions from the
            // extension path.
            Extensions.Init(Paths.Extension, false);
            foreach (var calculation in Extensions.Calculations)
            {
                try
                {
                    ExtensionInfo extensionInfo = SetupDefaultVisibility(new ExtensionInfo(
                        calculation.Id, calculation.Group, calculation.Name, calculation.Icon));

                    // The storage key is the extension prefix followed by the id, so two
                    // calculations with the same id would share a key.
                    storage.RegisterObject(extensionInfo, Prefixs.Extension + extensionInfo.Id);
                    _extensionInfos.Add(extensionInfo);

                    calculation.SetHost(this);
                    // In cache mode the settings are not ready yet, so registration is deferred to
                    // OnInitialized. Otherwise settings are registered immediately.
                    if (Extensions.IsCache)
                    {
                        ((Calculation.Classes.CacheCalculation)calculation).OnInitialized += Extension_OnInitialized;
                    }
                    else
                    {
                        RegisterSettings(calculation);
                    }
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, true);
                }
            }

            // The command can execute only when a parameter is supplied. SelectExtensionExecuted
            // still ignores parameters that are not non-empty strings.
            SelectExtension = Analytic31Command.CreateCommand(SelectExtensionExecuted,
                a => a != null);
            // Called after the loop so the extensions menu is built from the fully populated info
            // list.
            FillTheseMenu(SpecialMenuItem.Extensions);
        }

        void Extension_OnInitialized(object obj)
        {
            var calculation = obj as CacheCalculation;
            if (calculation == null) return;
            // Unsubscribes before registering, so each cache calculation has its settings
            // registered once, even if it raises OnInitialized again.
            calculation.OnInitialized -= Extension_OnInitialized;
            RegisterSettings(calculation);
        }

        private void RegisterSettings(ICalculation calculation)
        {
            // A calculation without settings registers nothing. A registration failure is logged
            // instead of being thrown to the caller.
            var settings = calculation.GetSettings();
            if (settings == null) return;
            try
            {
                settings.RegisterIn(Storage.UniversalStorage);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, true);
            }
        }

        #endregion

        #region public IAnalytic31Command SelectExtension { get; private set; }

        public IAnalytic31Command SelectExtension { get; private set; }

        public void SelectExtensionExecuted(object param)
        {
            // Unknown or empty ids are ignored. A known id is first made visible and then
            // selected, and the SelectedExtensionId setter switches the view.
            string id = param as string;
            if (string.IsNullOrEmpty(id)) return;
            ExtensionInfo visibleExtension = ExtensionInfos.FirstOrDefault(a => a.Id == id);
            if (visibleExtension == null) return;
            visibleExtension.IsVisible = true;
            SelectedExtensionId = id;
        }

        #endregion

        #region public ExtensionInfo SetupDefaultVisibility(ExtensionInfo extensionInfo)

        public ExtensionInfo SetupDefaultVisibility(ExtensionInfo extensionInfo)
        {
            // An extension starts visible only if its id is in the default visible set. All other
            // extensions start hidden until they are selected.
            extensionInfo.IsVisible = _defaultVisibleExtension.Contains(extensionInfo.Id);
            return extensionInfo;
        }

        #endregion

        #region public CalculationView GetCalculationHostView(string calculationId)

        public CalculationView GetCalculationHostView(string calculationId)
        {
            // Returns null for a null or empty id. Otherwise it returns the cached view for that
            // id and creates it on first request.
            if (string.IsNullOrEmpty(calculationId)) return null;
            CalculationView calcultationView;
            if (!_calculationViews.TryGetValue(calculationId, out calcultationView))
            {
                calcultationView = new CalculationView
                {
                    View = this
                };
                _calculationViews[calculationId] = calcultationView;
            }
            // Settings are reloaded on every call, not only on creation. For example, two calls
            // with the same id return the same view, each time with fresh ExtensionSettings.
            calcultationView.ExtensionSettings = Extensions.GetSettings(calculationId);
            return calcultationView;
        }

        private void SaveNoEditorSettingsExtensionSettings()
        {
            // Saves the editor-less settings of every host view created so far. Ids never
            // requested through GetCalculationHostView have no view and are skipped.
            foreach (var pair in _calculationViews)
            {
                pair.Value.SaveNoEditorSettings();
            }
        }

        #endregion

        #region public string SelectedExtensionId { get; set; }

        public string SelectedExtensionId
        {
            get { return _selectedExtensionId; }
            set
            {
                // Setting null only stores it and refreshes the view. A non-null id also forces
                // the Extensions view type.
                _selectedExtensionId = value;
                if (value != null)
                {
                    // Assigns the backing field, not ViewType, so the view change is applied by
                    // SetupView and announced by CallOnChangedViewType below.
                    _viewType = ViewType.Extensions;
                    // Reselecting the extension held in the stored extension view, when not coming
                    // back from analytics, sets BlockSetupOneRun so CalculationView can skip its
                    // next setup run.
                    if (!CalculationView.BlockSetupOneRun && !IsAnalyticReturn &&
                        _storedExtensionView.SelectedExtensionId == value)
                    {
                        CalculationView.BlockSetupOneRun = true;
                    }
                    // IsAnalyticReturn is cleared after the check so it affects only the first
                    // selection that follows.
                    IsAnalyticReturn = false;
                }
                SetupView();
                CallOnChangedViewType();
            }
        }

        #endregion

        #region  public IEnumerable<ExtensionInfo> ExtensionInfos 

        public IEnumerable<ExtensionInfo> ExtensionInfos
        {
            get { return _extensionInfos; }
        }

        #endregion

        #region MSD

        private void InitMsdWork()
        {
            // Names the total-ion channel from localized resources before any MSD channels are
            // built.
            Range.TICName = Resources.Analytic31View_Analytic31View_TIC;
            // The pre-run hooks plug MSD preprocessing and report data preparation into the shared
            // run pipeline.
            PreRunProcess = MSDComponentsV2.PreRun;
            PreRunReport = PrepareDataForReport;

            // The caption is null for a null object. Any other object gets the short name of the
            // current chromatogram, regardless of which object it is.
            UserControlClasses.CaptionBitmapDelegate = o => o == null ? null : ProjectProvider.GetShortName(ChromatogramName);

            // Most MSD commands below are enabled only while HaveMsdData is true, so they follow
            // SetMsdData.
            ShowMassDialog = Analytic31Command.CreateCommand(a => ShowMassDialogExecuted(), a => HaveMsdData,
                "MsdIcon", "DisabledMsdIcon",
                Resources.Analytic31View_InitMsdWork_Настроить_МСД_каналы);
            // Adds the NIST resource manager to the shared enum resources.
            Controls.Common.Enums.AddResourceManager(Welnovel.Analytic31.NIST.Properties.Resources.ResourceManager);
            ShowNISTDetailWindow = Analytic31Command.CreateCommand(a => ShowNISTDetailWindowExecuted(),
                a => HaveMsdData, "MsdIcon", "DisabledMsdIcon",
                Resources.Analytic31View_InitMsdWork_Показать_детали_компонента,
                Analytic31CommandType.Calculate);
            ExportToMSSearch = Analytic31Command.CreateCommand(a => ExportToMSSearchExecuted(a, false),
                ExportToMSSearchCanExecute, "MsdIcon", "DisabledMsdIcon",
                Resources.Analytic31View_InitMsdWork_Экспорт_в_MS_Search,
                Analytic31CommandType.FitChromatogramInWindow);

            ExportToMSSearchExperimental = Analytic31Command.CreateCommand(a => ExportToMSSearchExecuted(a, true),
                a => ExportToMSSearchCanExecute(a), "MsdIconExperimental", "DisabledMsdIcon",
            Resources.Analytic31View_InitMsdWork_Экспорт_дробных_данных);

            // The library settings are registered under the NIST prefix. The folder commands below
            // write the path into this object.
            NistLibrarySettings = new NistLibrarySettings();
            NistLibrarySettings.Register(Storage.UniversalStorage, Prefixs.NIST);

            AutoSearch = Analytic31Command.CreateCommand(ShowQualityAnalyseDialogExecute,
                a => HaveMsdData, Resources.Analytic31View_InitMsdWork_Выполнить_автоматический_поиск);
            // Exporting triangles also needs a current search result with triangles, not only MSD
            // data.
            ExportTriangles = Analytic31Command.CreateCommand(ExportTrianglesExecuted,
                a => HaveMsdData && MSDSearchResult != null && MSDSearchResult.Triangles != null,
                "MsDataToTxtIcon", "MsDataToTxtDisabledIcon",
                Resources.Analytic31View_InitMsdWork_Сохранить_как_текстовый_мсд_режим_панели);
            // Manual search is enabled only while a Manual search exists. The Manual setter
            // refreshes this command when that changes.
            ManualSearch = Analytic31Command.CreateCommand(a => ManualSearchExecute(),
                a => Manual != null, "SearchIcon", "DisabledSearchIcon",
                Resources.Analytic31View_InitMsdWork_Произвести_поиск_в_библиотеке,
                Analytic31CommandType.Test);

            ShowIntegrationWindow = Analytic31Command.CreateCommand(ShowIntegrationWindowExecute,
                a => ActiveTriangle != null, Resources.Analytic31View_InitMsdWork_Показать_внутренности_треугольника,
                Analytic31CommandType.Settings);
            // Always enabled. It only raises the IsSpectrSubtraction flag, and the subtraction
            // itself happens wherever that flag is read.
            SpectrSubtraction = Analytic31Command.CreateCommand(a => IsSpectrSubtraction = true,
                a => true, Resources.Analytic31View_InitMsdWork_Вычесть_шум);

            ShowNistSelectFolderDialog = Analytic31Command.CreateCommand(a => ShowNistSelectFolderDialogExecute(),
                a => true, "OpenIcon", "DisabledOpenIcon",
                Resources.Analytic31View_InitMsdWork_Выбрать_путь_к_библиотеке_NIST);
            // Sets the library path straight to the NIST root path without showing a dialog.
            AutoFindNistFolder = Analytic31Command.CreateCommand(a => NistLibrarySettings.Path = NISTPaths.Root,
                a => true, "AutoFindFolderIcon", "DisabledAutoFindFolderIcon",
                Resources.Analytic31View_InitMsdWork_Автоматически_найти_папку_NIST);
            PropertyChanged += Analytic31ViewPropertyChanged;

            // Each worker thread gets the application culture before it runs any work, so
            // formatting on background threads matches the UI.
            _backgroundWorkerEx.ThreadStarted = Language.SetupThreadCulture;

            // DoWork is assigned only here, so every RunWorkerAsync call in this class relies on
            // InitMsdWork having run first.
            _backgroundWorkerEx.DoWork = BackgroundWorkerExDoWork;
            // Worker exceptions are logged rather than rethrown, so a failed background job leaves
            // no result.
            _backgroundWorkerEx.Exception += ex => StaticLog.Log(ex, false);

            // Both delegates return null when NIST is not initialized, so library spectra and
            // pictures are missing rather than throwing.
            Common.LibrarySpectrDelegate = i => CheckNistInitialization(false) ? _nist.FindLibrarySpectrById(i) : null;
            Common.NistPictureDelegate = component => CheckNistInitialization(false) ? _nist.GetPicture(component) : null;

            CandidateToPeakName = Analytic31Command.CreateCommand(CandidateToPeakNameExecuted,
                a => CandidateToPeakNameCanExecute(MSDSearchResult),
            Resources.Analytic31View_InitMsdWork_Присвоить_пустым_пикам_имена_кандидатов);

            MSDIdentification = Analytic31Command.CreateCommand(MSDIdentificationExecute,
                a => HaveMsdData, Resources.Analytic31View_InitMsdWork_МСД_идентификация,
                Analytic31CommandType.Identification);
            // The report defaults are at most 5 candidates at 40 minimum probability. They are
            // registered under the AW prefix and then exposed through MSDReportSettings.
            var msdReportSettings =  new MSDReportSettings
            {
                MaxCandidates = 5,
                MinProbability = 40,
            };
            Storage.UniversalStorage.RegisterObject(msdReportSettings, AW + "MSDReportSettings" );

            MSDReportSettings = msdReportSettings;
        }

        private void SubscribeToSpectrClasses()
        {
            // The spectrum is force-rendered only when ShowProfile changes to true. Turning it off
            // or changing any other setting does nothing here.
            StorageUI.ProjectSettings.SpectrSettings.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "ShowProfile" && ((SpectrSettings)sender).ShowProfile)
                {
                    RenderSpectr(true);
                }
            };
        }

        private void MSDIdentificationExecute(object obj)
        {
            ChromatogramPackage package = ChromatogramPackage;
            if (package == null)
                return;
            // The parameter must be a boxed int. Its value is stored on the chromatogram even when
            // identification does not run.
            int identificationCount = (int)obj;

            package.Chromatogram.MSDIdentificationCount = identificationCount;
            var msd = MSDData as IMSData;

            // Identification runs only for a positive count with MSD data in mode type 3, and only
            // after the user answers Yes.
            if (identificationCount > 0 && msd != null && msd.Settings.ModeType == 3 && 
                GuiUtils.ShowQuestionMessageBox(Resources.Analytic31View_MSDIdentificationExecute_Заполнить_данными_) == MessageBoxResult.Yes)
            {
                var allPeaks = new List<MSDPeak>();
                foreach (var channel in package.Chromatogram.Channels.Where(a=>a.IsIntegrable))
                {
                    // Channels without MSD scan IDs are skipped, because a peak there cannot be
                    // matched to scans.
                    var scanIDs = channel.Samples.MSDScanIDs;
                    if(!scanIDs.Any()) continue;
                    foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
                    {
                        // Peaks with neither a retention time nor points are skipped. Otherwise
                        // the retention time is used, or the time of the top point when the
                        // retention time is null. For example, a null retention time with a top
                        // point at 4.2 gives 4.2.
                        if(peak.Retention.Time.Value==null && peak.Points==null)continue;
                        allPeaks.Add(new MSDPeak(peak, peak.Retention.Time.Value ?? peak.Points.Top.Time, scanIDs.ToArray()));
                        
                    }
                }
                if (allPeaks.Any())
                {
                    // The identification runs on the shared worker, where DoWork sends
                    // MSDPeakIdentification to BackgroundMSDPeakIdentification.
                    _backgroundWorkerEx.RunWorkerAsync(new MSDPeakIdentification(msd,allPeaks, identificationCount));
                }
                else
                {
                    GuiUtils.ShowWarningMessageBox(Resources.Analytic31View_MSDIdentificationExecute_Отсутсвуют_компоененты_принадлежащие_полноценным_МСД_каналам);
                }
            }

        }

        public IAnalytic31Command MSDIdentification { get; private set; }
        public MSDReportSettings MSDReportSettings { get; private set; }

        /// <summary>
        /// MsdData and MSDData return the same field, one typed and one as object for callers that
        /// take any object.
        /// </summary>
        public IMSData MsdData
        {
            get { return _msdData; }
        }

        public object MSDData
        {
            get { return _msdData; }
        }

        private void SetMsdData(IMSData msdData)
        {
            // Assigning the same reference is a no-op, so no re-render or notification happens.
            if (_msdData == msdData) return;
            _msdData = msdData;
            _haveMsdData = msdData != null;
            // Clears the manual search, because it was built from the previous data. Its setter
            // also refreshes the export and search commands.
            Manual = null;
            // Forces a spectrum redraw for the new data before the property change notifications
            // go out.
            RenderSpectr(true);
            OnPropertyChanged("MsdData");
            OnPropertyChanged("MSDData");

            // When the data is removed while an MSD view is shown, the view falls back to
            // Information.
            if (!_haveMsdData && IsMSDViewType(ViewType))
            {
                ViewType = ViewType.Information;
            }
        }

        public bool HaveMsdData
        {
            get { return _haveMsdData; }
            private set
            {
                _haveMsdData = value;
                OnPropertyChanged("HaveMsdData");
            }
        }

        public IAnalytic31Command ShowMassDialog { get; private set; }

        private void CloseMSDWindowEdit()
        {
            if (_msdWindowEdit == null) return;
            // Close is marshalled to the GUI thread, so this can be called from any thread.
            GuiUtils.InvokeInGui(_msdWindowEdit.Close);
        }

        private void ShowMassDialogExecuted()
        {
            try
            {
                // A non-null edit window means the dialog is already open, so this blocks reentry.
                // The finally block clears it whatever the outcome.
                if (_msdWindowEdit != null)
                    return;
                ChromatogramPackage package = ChromatogramPackage;
                IMSData msdData = MsdData;
                _msdWindowEdit = new WindowMSDRulesEdit(msdData, package.Chromatogram);

                GuiUtils.RegisterInStorage(_msdWindowEdit, Storage.UniversalStorage, "MSDEditWindow");

                var dialogResult = GuiUtils.ShowDialog(_msdWindowEdit, true);
                if (dialogResult == true)
                {
                    // The edited rules are serialized into a memory stream and handed to the
                    // chromatogram as its channel builder source.
                    var stream = new MemoryStream();
                    RulesUtils.SaveToStream(stream, _msdWindowEdit.Rules);
                    package.Chromatogram.SetMSDChannelBuilderStream(stream);

                    // Checking the writer and choosing the rebuild path both happen under
                    // LockObject, so the active connection writer cannot change between the check
                    // and its use.
                    lock (LockObject)
                    {
                        ChromatogramWriter chromatogramWriter = ActiveConnectionWriter;
                        // While recording in sync with the active connection, the writer resets
                        // its channel builder. Otherwise the channels are rebuilt asynchronously
                        // with a progress message.
                        if (InRecord && IsSyncWithActiveConnection && chromatogramWriter != null)
                        {
                            chromatogramWriter.ResetMSDChannelBuilder();
                        }
                        else
                        {
                            ShowProgress(Resources.Analytic31View_ShowMassDialogExecuted_Генерация_МСД_каналов, null, null);
                            // ActionComplete later hides this progress message and redraws.
                            ExeAction(a => MsdWork.BuildMSDChannels(package, msdData, null), package);                            
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                StaticLog.Log(exception, false);
            }
            finally
            {
                _msdWindowEdit = null;
            }
        }

        protected override void ActionComplete(ExecutedResultAsync resultAsync)
        {
            // Hides the progress, redraws, then asks WPF to requery CanExecute so command states
            // reflect the new results.
            HideProgress();

            Redraw();
            CommandManager.InvalidateRequerySuggested();
        }

        private void graphEx_OnMarker(object sender, MarkerEventArgs args)
        {
            // A marker move leaves the report spectrum view so the spectrum shown is the one at
            // the marker.
            if (ViewType == ViewType.DataReportSpectr)
                ViewType = ViewType.Information;  //что бы не показывало спектор из данных отчетов

            // The sender must be a graph control. Its active and visible channels go into the
            // extended arguments for a non-forced render.
            var graphControl = (IAnalytic31GraphControl) sender;
            RenderSpectr(new MarkerEventArgsEx(args.NumberAdapters, graphControl.ActiveChannel,graphControl.VisibleChannels), false);
        }

        #region private ManualSearch Manual { get; set; }

        private ManualSearch Manual
        {
            get { return _manual; }
            set
            {
                // Refreshes the export and manual search commands after each assignment so their
                // enabled state follows the new value.
                _manual = value;
                GuiUtils.Refresh(ExportToMSSearch);
                GuiUtils.Refresh(ExportToMSSearchExperimental);
                GuiUtils.Refresh(ManualSearch);
            }
        }

        #endregion

        #region private void BackgroundSpectr(object obj)

        /// <summary>
        /// Runs on the worker thread and starts from a snapshot of Manual. Arguments that are not
        /// MSDSpectrParam are ignored.
        /// </summary>
        private void BackgroundSpectr(object obj, Func<bool> cancel)
        {
            ManualSearch manual = Manual;
            var param = obj as MSDSpectrParam;
            if (param == null) return;
            IMSData msdData = param.MsdData;

            SpectrResult spectrResult = MsdWork.GetSpectrPoints(param.Start, param.End, msdData, cancel);
            // A null result or a cancellation returns before Manual is touched, so the previous
            // search and display stay as they were.
            if (spectrResult == null) return;
            if (cancel.Invoke()) return;

            // A signal range starts a new manual search. A non-empty noise range is added to the
            // existing search, and when there is none nothing is added.
            if (param.IsSignal)
            {
                manual = new ManualSearch(spectrResult);
            }
            else if (!spectrResult.IsEmpty)
            {
                manual?.AddNoiseSpectr(spectrResult);
            }

            // The final spectrum is computed here, still on the worker thread. Only the assignment
            // and the drawing are posted to the GUI thread.
            SpectrResult renderSpectr = manual?.GetFinalSpectr();
            GuiUtils.BeginInvoke(() =>
            {
                Manual = manual;
                Render(renderSpectr);
            });
        }

        #endregion

        #region void BackgroundWorkerExDoWork(object argument, Func<bool> cancel)

        /// <summary>
        /// Picks the handler by the runtime type of the argument. In the first if/else chain the
        /// earliest matching type wins.
        /// </summary>
        private void BackgroundWorkerExDoWork(object argument, Func<bool> cancel)
        {
            var param = argument as MSDSpectrParam;
            if (param != null)
            {
                BackgroundSpectr(argument, cancel);
            }
            else if (argument is AutoSearchParam)
            {
                BackgroundQualityAnalyse(argument, cancel);
            }
            else if (argument is Triangle)
            {
                BackgroundBuildIntegrationTriangle(argument, cancel);
            }
            else if(argument is SpecialModeLoadParam)
            {
                BackgroundSpecialModeAdd(argument, cancel);
            }
            else if(argument is ProcessBySampleArgs)
            {
                BackgroundProcessBy(argument, cancel);
            }
            else if(argument is ImportParam)
            {
                BackgroundImport(argument, cancel);
            }
            else if (argument is MSDPeakIdentification)
            {
                BackgroundMSDPeakIdentification(argument, cancel);
            }

            else if (argument is GradRecalc)
            {
                BackgroundFullGradReCalc(argument, cancel);
            }
            else if (argument is GradSave)
            {
                BackgroundSaveGrad(argument, cancel);
            }
            else if (argument is SaveCalcMiddle)  
            {
                BackgroundSaveCalcMiddle(argument, cancel);
            }

            if (argument is CalcMiddleRecalc)
            {
                BackgroundCalcMiddleRecalc(argument, cancel);
            }

            else
            {
                BackgroundFilter(argument, cancel);
            }
            
        }
        #endregion

        private void CancelBackgroundWorkerEx()
        {
            // Cancellation and clearing the progress text both run on the GUI thread, so this is
            // callable from the worker or the UI.
            GuiUtils.InvokeInGui(() =>
            {
                _backgroundWorkerEx.Cancel();
                _msdSpectr.Value.SetProgressText(null);
            });
            
        }

        #region private void Render(...)

        private void Render(SpectrResult spectrResult)
        {
            IAnalytic31SpectrControl c = _msdSpectr.Value;
            
            // The peak calculation is set before the spectrum so the spectrum is drawn with it.
            // The progress text is cleared last.
            c.SetPeakCalc(SpectrPeakCalc.PeakCalc);
            c.SetSpectrum(spectrResult);
            c.SetProgressText(null);
        }

        #endregion

        /// <summary>
        /// Holds the last requested spectrum parameter. AsyncCreateSpectr compares against it to
        /// skip repeated requests.
        /// </summary>
        internal MSDSpectrParam GenerateParam { get; private set; }

        private void AsyncCreateSpectr(MSDSpectrParam param, bool force)
        {
            MSDSpectrParam lastGenerateParam = GenerateParam;
            MSDSpectrParam currentGenerateParam = param;
            // A request equal to the last one is dropped unless forced. GenerateParam is updated
            // before the run starts, so a cancelled run still counts as the last request.
            if (!force && lastGenerateParam != null && lastGenerateParam.IsSame(currentGenerateParam)) return;
            GenerateParam = param;

            // The start time is shown with two decimals in invariant culture. For example, a start
            // of 3.456 with the same end shows only 3.46, while start 1.5 and end 2.25 shows 1.50
            // - 2.25.
            string paramText = string.Format(CultureInfo.InvariantCulture, Resources.Analytic31View_AsyncCreateSpectr_Создание_спектра__0_F2_, param.Start);
            if (!Utils.IsSame(param.Start, param.End, double.Epsilon))
            {
                paramText += string.Format(CultureInfo.InvariantCulture, " - {0:F2}", param.End);
            }
            paramText += Resources.Analytic31View_AsyncCreateSpectr__мин_;
            _msdSpectr.Value.SetProgressText(paramText);

            // The worker sends MSDSpectrParam to BackgroundSpectr, which renders the result and
            // clears this progress text.
            _backgroundWorkerEx.RunWorkerAsync(currentGenerateParam);
        }

        #endregion

    }

    #endregion
}
