/*
 * Implements the window-level commands shared by every view: navigation toggles, the messages
 * dialog, the passport and passport-setup windows, settings import and export, log and
 * chromatogram shortcuts, and service and version dialogs. Most commands are exposed as
 * IAnalytic31Command properties with private setters, and the matching Execute and CanExecute
 * methods here do the work. Several methods share view state: PassportWindow holds the single live
 * passport window, and _needRefreshPassportFields is set by an event while the setup dialog is
 * open. Messages come either from the view itself or from the active connection writer, depending
 * on IsSyncWithActiveConnection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls;
using Welnovel.Analytic31.UserControls.Controls.UpMenuControls;
using Welnovel.Analytic31.UserControls.SetupControls;
using Welnovel.Analytic31.UserControls.SpecialControls;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Analytic31.ViewModel.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic3.UserControls;
using Welnovel.Controls.Common;

using UserControl = System.Windows.Controls.UserControl;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.ViewModel
{
    // Содержит функциональность общую для всех представлений.
    public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener,
        IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
    {
        #region UserMove

        /// <summary>
        /// Runs an action as a user-initiated move. IsAnalyticReturn is set before the action runs,
        /// so the action and anything it triggers already see it as true. The flag is not reset
        /// here.
        /// </summary>
        private void UserMove(Action action)
        {
            IsAnalyticReturn = true;
            action();
        }

        #endregion UserMove

        #region ShowPrevChrom

        public IAnalytic31Command ShowPrevChrom { get; private set; }

        /// <summary>
        /// Opens the second entry of the recent-files list, so with files [A, B, C] it opens B.
        /// With fewer than two entries it does nothing.
        /// </summary>
        private void ShowPrevChromExecuted()
        {
            var files = RecentFiles.Files.ToArray();
            if (files.Length < 2) return;
            OpenOrMove(files[1]);
        }

        #endregion ShowPrevChrom

        #region ShowPrevView

        public IAnalytic31Command ShowPrevView { get; private set; }

        #endregion ShowPrevView

        public IAnalytic31Command RunExternalProgram { get; private set; }

        /// <summary>
        /// Accepts only a SupportProject; any other parameter, including null, makes the command a
        /// no-op. The project file name is passed to External.Run with no extra arguments.
        /// </summary>
        public void RunExternalProgramExecuted(object param)
        {
            var supportProject = param as SupportProject;
            if (supportProject == null) return;

            External.Run(supportProject.FileName, null);
        }

        #region ReturnToAnalytic

        public IAnalytic31Command ReturnToAnalytic { get; set; }

        #endregion

        #region Override commands

        /// <summary>
        /// Stores replacement calc and report commands, then refreshes ExecuteCalc and
        /// ExecuteReport so they pick up the new overrides.
        /// </summary>
        public void OverrideCommands(IAnalytic31Command calc, IAnalytic31Command report)
        {
            _overrideCalc = calc;
            _overrideReport = report;

            RefreshOverrideCommands();
        }

        public void RefreshOverrideCommands()
        {
            ExecuteCalc.Refresh();
            ExecuteReport.Refresh();
        }

        #endregion Override commands

        #region ShowNavigatorInfo

        public IAnalytic31Command ShowNavigatorInfo { get; private set; }

        #endregion ShowNavigatorInfo

        #region ChangeReadOnly

        public IAnalytic31Command ChangeReadOnly { get; private set; }

        #endregion ChangeReadOnly

        #region ChangeLeftPanelView

        public IAnalytic31Command ChangeLeftPanelView { get; private set; }

        #endregion ChangeLeftPanelView

        #region PassportAsInPrev

        public IAnalytic31Command PassportAsInPrev { get; private set; }

        /// <summary>
        /// Copies the passport of the previous navigation item onto the current chromatogram. It
        /// does nothing when no package is loaded or navigation is on a method. Only the passport
        /// part of the previous item is loaded; a failed load shows an error naming that item and
        /// leaves the current chromatogram unchanged. Any exception is logged, not rethrown.
        /// </summary>
        public void PassportAsInPrevExecute()
        {
            try
            {
                var cp = ChromatogramPackage;
                if (cp == null || Navigation.OnMethod)
                    return;

                var par = ProjectProvider.ConvertToDataProviderString(Navigation.Prev, false);
                var args = DataProvider.Load(par, new DataProviderArgsEx(this, LoadOptions.Passport));
                if (!args.IsSuccessful)
                {
                    GuiUtils.ShowErrorMessageBox(
                        string.Format(Properties.Resources.Analytic31View_PassportAsInPrevExecute_Загрузка_хроматограммы__0__не_удалась,
                                      Navigation.Prev));
                    return;
                }

                // CopyPassportTo writes into the current package's chromatogram in place.
                // ApplyPackageFromCalc then pushes that changed package back through the view.
                Logic.CopyPassportTo(args.ChromatogramPackage.Chromatogram, cp.Chromatogram, Logic.CreateDefault(TypeCombine.Passport));
                ApplyPackageFromCalc(cp);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        #endregion PassportAsInPrev

        #region LockWithActiveConnection

        public IAnalytic31Command LockWithActiveConnection { get; private set; }

        private void SetupCommandLockWithActiveConnection()
        {
            // The hard cast requires the command to be an Analytic31Command2; any other
            // implementation throws InvalidCastException here.
            var com = (Analytic31Command2)LockWithActiveConnection;
            // The icon pair follows the global HardLock setting: the red unlock and lock icons
            // when it is on, the plain pair otherwise.
            if (Storage.GlobalSettings.HardLock)
            {
                com.SetupIcons("UnlockRedIcon", "LockRedIcon");
            }
            else
            {
                com.SetupIcons("UnlockIcon", "LockIcon");
            }
        }

        #endregion LockWithActiveConnection

        #region ShowNewWindow

        public IAnalytic31Command ShowNewWindow { get; private set; }

        [Localizable(false)]
        void NewWindowExecute(object obj)
        {
            StaticLog.LogCommand("NewWindowExecute");
            
            // Starts another instance of the host application with one argument built from the
            // current chromatogram name. For a name abc the argument is showdialogparam="abc".
            AboutDialog.RunAnotherCopyHostApp(null, string.Format("{0}=\"{1}\"", "showdialogparam", ChromatogramName));
        }

        #endregion ShowNewWindow

        #region ShowMethodMenu

        public IAnalytic31Command ShowMethodMenu { get; private set; }

        private void ShowMethodMenuExecute()
        {
            StaticLog.LogCommand("ShowMethodMenu");
            // Finds the special button whose item kind is Method. Only a ButtonMenu can be opened,
            // so any other control type, or no match, ends the command.
            var menu = MenuAttr.SpecialButtonItems.FirstOrDefault(a => MenuAttr.GetSpecialButtonItem(a) == SpecialButtonItem.Method) as ButtonMenu;
            if (menu == null) return;

            // The menu is made visible before Open, so the popup has a visible anchor.
            menu.Visibility = Visibility.Visible;
            menu.Open();
        }

        #endregion ShowMethodMenu

        #region ShowUp

        public IAnalytic31Command ShowUp { get; private set; }

        private void ShowUpExecute()
        {
            // Toggles between the upper pane alone and both panes. From Up it goes to UpAndDown;
            // from UpAndDown or Down it goes to Up.
            MainViewType = MainViewType == MainViewType.Up ? MainViewType.UpAndDown : MainViewType.Up;
        }

        #endregion ShowUp

        #region ShowDown

        public IAnalytic31Command ShowDown { get; private set; }

        private void ShowDownExecute()
        {
            // Mirrors ShowUpExecute for the lower pane. From Down it goes to UpAndDown; from any
            // other state it goes to Down.
            MainViewType = MainViewType == MainViewType.Down ? MainViewType.UpAndDown : MainViewType.Down;
        }

        #endregion ShowDown

        #region ShowGroupProcessing

        public IAnalytic31Command ShowGroupProcessing { get; private set; }

        private void ShowGroupProcessingExecute()
        {
            // The group-processing extension must be registered. It is made visible before it is
            // selected and the view switches to extensions, so the extension view shows it.
            var info = ExtensionInfos.FirstOrDefault(a => a.Id == GroupProcessingId);
            if (info == null) return;
            info.IsVisible = true;

            SelectedExtensionId = GroupProcessingId;
            ViewType = ViewType.Extensions;
        }

        #endregion ShowGroupProcessing

        #region SettingsSave

        public IAnalytic31Command SettingsSave { get; private set; }

        /// <summary>
        /// The parameter is a boxed StorageType that picks which storage to save.
        /// SettingsSaveCanExecute rejects null, and any exception, including a bad cast, is caught
        /// and logged.
        /// </summary>
        private void SettingsSaveExecute(object param)
        {
            try
            {
                StaticLog.LogCommand("SettingsSaveExecute={0}", param);

                var sto = GetStorageParam((StorageType)param, StorageParamType.Storage) as UniversalStorage;
                if (sto == null) return;

                // The default extension and filter come from GetStorageParam, so project and
                // global settings each get their own file type in the dialog.
                var res = GuiUtils.ShowSaveFileDialog(
                    GuiUtils.MainWindow,
                    new SystemDialogParam
                        {
                            DefaultExt = GetStorageParam((StorageType)param, StorageParamType.Extension) as string,
                            Filter = GetStorageParam((StorageType)param, StorageParamType.ExtensionDesc) as string
                        });

                // The dialog result is a nullable bool. Only an explicit true saves; cancel or
                // closing the dialog leaves the file untouched.
                if (res.Result == true)
                {
                    sto.SaveToFile(res.FileName);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        public IAnalytic31Command SettingsLoad { get; private set; }

        /// <summary>
        /// Mirror of SettingsSaveExecute: the same storage and file-type choice, but an open
        /// dialog, and the chosen file is loaded into the storage object.
        /// </summary>
        private void SettingsLoadExecute(object param)
        {
            try
            {
                StaticLog.LogCommand("SettingsLoadExecute={0}", param);

                var sto = GetStorageParam((StorageType)param, StorageParamType.Storage) as UniversalStorage;
                if (sto == null) return;

                var res = GuiUtils.ShowOpenFileDialog(
                    GuiUtils.MainWindow,
                    new SystemDialogParam
                        {
                            DefaultExt = GetStorageParam((StorageType)param, StorageParamType.Extension) as string,
                            Filter = GetStorageParam((StorageType)param, StorageParamType.ExtensionDesc) as string
                        });

                if (res.Result == true)
                {
                    sto.LoadFromFile(res.FileName);
                }
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Shared CanExecute for save and load. A null parameter is rejected, and so is project
        /// storage when the project provider is fake, leaving only global settings.
        /// </summary>
        private bool SettingsSaveCanExecute(object param)
        {
            if (param == null) return false;
            if ((StorageType)param == StorageType.Project && ProjectProvider.IsFake) return false;
            return true;
        }

        /// <summary>
        /// Maps a storage type and a requested aspect to a value. Project gives ProjectStorage and
        /// ".ps31"; every other type gives UniversalStorage and ".gs31". ExtensionDesc calls itself
        /// for the extension and pairs it with the matching localized description. An unknown
        /// aspect returns null.
        /// </summary>
        private object GetStorageParam(StorageType storageType, StorageParamType paramType)
        {
            switch (paramType)
            {
                case StorageParamType.Storage:
                    return storageType == StorageType.Project ? Storage.ProjectStorage : Storage.UniversalStorage;

                case StorageParamType.Extension:
                    return storageType == StorageType.Project ? ".ps31" : ".gs31";

                case StorageParamType.ExtensionDesc:
                    return GuiUtils.GetDescriptionFromExtension(GetStorageParam(storageType, StorageParamType.Extension) as string, storageType == StorageType.Project ? Resources.Analytic31View_GetStorageParam_Настройки_проекта : Resources.Analytic31View_GetStorageParam_Файлы_глобальных_настройки);
            }
            return null;
        }

        #endregion SettingsSave

        #region ShowMessages

        public IAnalytic31Command ShowMessages { get; private set; }

        /// <summary>
        /// Never returns null: when the GUI lookup yields nothing, an empty Messages is returned.
        /// </summary>
        private Messages GetMessages(bool? writer)
        {
            return GetMessagesGui(writer) ?? new Messages();
        }

        /// <summary>
        /// Selects the message source. writer null means either source, true means the connection
        /// writer only, and false means the view only. Traces: writer null with sync on gives the
        /// writer's list, or an empty list if there is no writer. writer true with sync off gives
        /// an empty list. writer false always gives the view's own Messages.
        /// </summary>
        private Messages GetMessagesGui(bool? writer)
        {
            if (IsSyncWithActiveConnection)
            {
                if (!writer.HasValue || true.Equals(writer))
                {
                    var cw = ActiveConnectionWriter;
                    if (cw != null)
                    {
                        return cw.Messages;
                    }
                    return new Messages();
                }
            }

            if (!writer.HasValue || false.Equals(writer))
            {
                return Messages;
            }

            return new Messages();
        }

        /// <summary>
        /// Reacts to new messages by severity, highest first. Errors close all modal windows and
        /// open the messages dialog at once. Warnings make the command flash with true, and other
        /// messages flash with false. With no messages only the command state is refreshed.
        /// </summary>
        private void CheckShowMessages(bool? writer)
        {
            var com = ShowMessages;
            if (com == null) return;

            com.Refresh();

            var mes = GetMessages(writer);
            if (mes.Any(a => a.Type == MessageType.Error))
            {
                GuiUtils.CloseAllModalWindows();
                ShowMessagesExecute(mes);
            }
            else if (mes.Any(a => a.Type == MessageType.Warn))
            {
                com.Flash(true);
            }
            else if (mes.Any())
            {
                com.Flash(false);
            }
        }

        /// <summary>
        /// Shows the messages dialog on the GUI thread. When the argument is the view's own list or
        /// the active writer's list, it is replaced by a soft clone and the source is cleared. The
        /// dialog then shows a snapshot while the live list starts empty.
        /// </summary>
        public void ShowMessagesExecute(object mess)
        {
            StaticLog.LogCommand("ShowMessagesExecute={0}", mess);

            ShowMessages.StopFlash();

            // Актуализируем список сообщений
            GuiUtils.InvokeInGui(
                () =>
                    {
                        try
                        {
                            // сначала чистим список сообщений
                            if (mess == Messages)
                            {
                                // The clone is taken before ClearMessages; reversing the order
                                // would show an empty dialog.
                                mess = SoftCloneMessages();
                                ClearMessages();
                            }
                            else if (IsSyncWithActiveConnection)
                            {
                                var cw = ActiveConnectionWriter;
                                if (cw != null)
                                {
                                    if (cw.Messages == mess)
                                    {
                                        mess = cw.SoftCloneMessages();
                                        cw.ClearMessages();
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while cloning or clearing is logged, and the dialog still
                            // opens with whatever mess holds.
                            StaticLog.Log(ex, true);
                        }

                        // показываем окно
                        var mess2 = mess as Messages ?? Messages;

                        var wi = new ProcessMessageWindow { Messages = mess2 };

                        GuiUtils.SetupWindow(wi, null, true);
                        GuiUtils.RegisterInStorage(wi, Storage.UniversalStorage, AW + "ProcessMessageWindow");

                        GuiUtils.ShowDialog(wi);
                    });
        }

        /// <summary>
        /// Enabled only when either source has messages. As a side effect, an empty list stops any
        /// remaining flash when the command has an overlay.
        /// </summary>
        public bool ShowMessagesCanExecute()
        {
            var has = GetMessages(null).Any();

            if (!has && ShowMessages.Overlay != null)
            {
                ShowMessages.StopFlash();
            }
            return has;
        }

        #endregion ShowMessages

        #region Calculation

        /// <summary>
        /// True only when no calculation result exists yet and a chromatogram package is loaded.
        /// </summary>
        private bool CanDoCalculation { get { return !IsCalculated && HaveChromatogramPackage; } }

        public bool SyncMode { get; set; }

        #endregion Calculation

        #region ShowVersionInfo

        public IAnalytic31Command ShowVersionInfo { get; private set; }

        public void ShowVersionInfoExecute()
        {
            StaticLog.LogCommand("ShowVersionInfoExecute");

            // Fixed 640x480 size, then centred. It is registered under "VersionInfo" in universal
            // storage and checked before being shown modally.
            var w = new WindowVersionInfo { Width = 640, Height = 480 };
            GuiUtils.CenterWindow(w);

            GuiUtils.RegisterInStorage(w, Storage.UniversalStorage, "VersionInfo");
            GuiUtils.CheckWindow(w);
            GuiUtils.ShowDialog(w);
        }

        #endregion ShowVersionInfo

        #region ShowServiceInfo

        public IAnalytic31Command ShowServiceInfo { get; private set; }

        public void ShowServiceInfoExecuted()
        {
            // Bundles the current package and version text for the service panel. GetEmulator's
            // result must implement IMSDEmulator, or the cast throws.
            var c = new ServiceInfoData { Package = ChromatogramPackage, 
                VersionText = Resources.VersionInfo,
                MSDText = "МСД" };
            var c2 = new ServiceInfo { Data = c, MsdEmulator = (IMSDEmulator)GetEmulator()};

            var w = new ContentToolWindow
                        {
                            Content = c2,
                            Width = 800,
                            Height = 600,
                            Title = ShowServiceInfo.Text,
                            WindowStyle = WindowStyle.SingleBorderWindow,
                        };
            GuiUtils.RegisterInStorage(w, Storage.UniversalStorage, "Analytic31ServiceInfo");
            GuiUtils.CenterWindow(w);
            GuiUtils.CheckWindow(w);
            GuiUtils.ShowDialog(w);
        }

        private string ToString(double value)
        {
            return DigitFormat.DefaultFormat.ToString(value);
        }

        #endregion ShowServiceInfo

        #region ShowPassportWindow

        public IAnalytic31Command ShowPassportWindow { get; set; }

        /// <summary>
        /// Builds a new passport window and records it in PassportWindow. Its DataContext is bound
        /// to ChromatogramPackage.Chromatogram on this view, so it follows package changes without
        /// being rebuilt. The main window's input bindings are copied so the same shortcuts work
        /// inside it.
        /// </summary>
        private ContentToolWindow CreatePassportWindow()
        {
            var pass = new PassportNew
            {
                ProjectSettings = Storage.ProjectSettings,
                View = this
            };
            // Когда закрываем окно, то проверяем
            pass.CloseAction += ClosePassportWindow;

            // Создаем окно
            var w = new ContentToolWindow { Title = Resources.Analytic31View_ShowPassportWindowExecute_Паспорт, Content = pass, Width = 640, Height = 480 };
            w.Deactivated += PassportWindowDeactivated;
            FillInputBindings(w);
            PassportWindow = w;

            w.SetBinding(FrameworkElement.DataContextProperty, new Binding("ChromatogramPackage.Chromatogram") { Source = this });

            GuiUtils.SetupWindow(w, null, true);
            GuiUtils.RegisterInStorage(w, Storage.UniversalStorage, "Analytic31Passport");
            w.Closed += PassportWindowClosed;
            WindowPositionBehavior.SetIsEnabled(w, true);
            return w;
        }

        /// <summary>
        /// Keeps at most one visible passport window. A visible window only has its position
        /// corrected. A window that exists but is hidden, or no window at all, leads to a new
        /// window being built and shown.
        /// </summary>
        public void ShowPassportWindowExecute()
        {
            StaticLog.LogCommand("ShowPassportWindowExecute");
            var w = PassportWindow;
            if (w == null)
            {
                w = CreatePassportWindow();
            }
            else
            {
                if (w.IsVisible)
                {
                    WindowPositionBehavior.CorrectWindowPosition(w);
                    return;
                }
                w = CreatePassportWindow();
            }
            GuiUtils.Show(w);
        }

        /// <summary>
        /// Adds the main window's InputBinding objects to the given window, so command shortcuts
        /// work there too. It does nothing if either window is missing.
        /// </summary>
        private void FillInputBindings(Window window)
        {
            var mw = GuiUtils.MainWindow;
            if (mw == null || window == null) return;

            foreach (var i in mw.InputBindings)
            {
                var ib = i as InputBinding;
                if (ib == null) return;
                window.InputBindings.Add(ib);
            }
        }

        /// <summary>
        /// Each time the passport window loses focus, the passport content's UpdateValues is
        /// called.
        /// </summary>
        private void PassportWindowDeactivated(object sender, EventArgs e)
        {
            ((PassportNew)((ContentToolWindow)sender).Content).UpdateValues();
        }

        private void ClosePassportWindow()
        {
            var w = PassportWindow;
            if (w != null && w.IsVisible)
            {
                w.Close();
            }
        }

        /// <summary>
        /// Tears down a closed passport window: it detaches both handlers, drops the DataContext
        /// binding, and disposes and releases the content. Clearing PassportWindow makes the next
        /// show build a fresh window. The main window is then brought back to front.
        /// </summary>
        private void PassportWindowClosed(object sender, EventArgs e)
        {
            var w = (Window)sender;
            w.Closed -= PassportWindowClosed;
            w.Deactivated -= PassportWindowDeactivated;
            w.DataContext = null;

            var c = w.Content as IDisposable;
            c?.Dispose();

            w.Content = null;

            PassportWindow = null;

            GuiUtils.BringToFrontMainWindow(w);
        }

        private void UpdateInfoPanel()
        {
            try
            {
                // Looks up the info panel among the special buttons, the same way the method menu
                // is found. Failures are logged so passport refreshes are not interrupted.
                var panel = MenuAttr.SpecialButtonItems.FirstOrDefault(a => MenuAttr.GetSpecialButtonItem(a) == SpecialButtonItem.InfoPanel) as InfoPanel;
                if (panel == null) return;

                panel.Update();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }

        /// <summary>
        /// Always refreshes the info panel first, then the passport content only when a passport
        /// window with PassportNew content exists.
        /// </summary>
        private void UpdatePassportWindow()
        {
            UpdateInfoPanel();

            var win = PassportWindow;
            if (win == null) return;
            var passp = win.Content as PassportNew;
            if (passp == null) return;

            passp.Update();
        }

        public ContentToolWindow PassportWindow { get; set; }

        #endregion ShowPassportWindow

        #region ShowPassportSetupWindow

        public IAnalytic31Command ShowPassportSetupWindow { get; set; }

        /// <summary>
        /// Opens the passport field setup as a modal dialog. While it is open,
        /// NeedCheckChromatogramExtras events set _needRefreshPassportFields, which was reset just
        /// before. After closing, the handler is detached. If any event fired, user fields are
        /// checked against the current package and project settings are pushed to the active
        /// connection. The passport view is refreshed in every case.
        /// </summary>
        public void ShowPassportSetupWindowExecute()
        {
            SubscribeToPassportFiledsChanged(true);
            _needRefreshPassportFields = false;

            var c = new PassportSetup { ProjectSettings = Storage.ProjectSettings };
            var win = new ContentToolWindow { Content = c, Width = 640, Height = 480};
            GuiUtils.SetupWindow(win, null, true);
            GuiUtils.RegisterInStorage(win, Storage.UniversalStorage, "Analytic31PassportSetup");
            GuiUtils.ShowDialog(win);

            // Setup content that supports unsubscribing is told to do so once the dialog has
            // closed.
            var disp = win.Content as IAnalytic31UnSubscribe;
            if (disp != null)
            {
                disp.UnSubscribe();
            }

            SubscribeToPassportFiledsChanged(false);

            if (_needRefreshPassportFields)
            {
                Storage.ProjectSettings.PassportFields.CheckUserFields(ChromatogramPackage);
                SyncProjectSettingsWithConnection();
            }

            UpdatePassportWindow();
        }

        /// <summary>
        /// Copies the local project storage into the active connection writer's project storage. It
        /// does nothing when there is no writer.
        /// </summary>
        private void SyncProjectSettingsWithConnection()
        {
            var activeConnIsWorker = ActiveConnectionWriter;
            if (activeConnIsWorker != null)
            {
                activeConnIsWorker.ProjectStorage.SyncLoad(Storage.ProjectStorage);
            }
        }

        /// <summary>
        /// The handler is always removed first, so repeated subscribe calls never attach it twice.
        /// A false argument leaves it detached.
        /// </summary>
        private void SubscribeToPassportFiledsChanged(bool subscribe)
        {
            var pf = Storage.ProjectSettings.PassportFields;
            pf.NeedCheckChromatogramExtras -= PassportFieldsNeedCheckChromatogramExtras;
            if (!subscribe) return;

            pf.NeedCheckChromatogramExtras += PassportFieldsNeedCheckChromatogramExtras;
        }

        private void PassportFieldsNeedCheckChromatogramExtras()
        {
            _needRefreshPassportFields = true;
        }

        #endregion ShowPassportSetupWindow

        #region Navigation

        public IAnalytic31Command First { get; private set; }
        public IAnalytic31Command Prev { get; private set; }
        public IAnalytic31Command LeaveMethod { get; private set; }
        public IAnalytic31Command Next { get; private set; }
        public IAnalytic31Command Last { get; private set; }
        public IAnalytic31Command Refresh { get; private set; }
        public IAnalytic31Command ShowOpenDialog { get; private set; }

        #endregion Navigation

        #region ShowChromatogram

        public IAnalytic31Command ShowChromatogram { get; private set; }

        public void ShowChromatogramExecute()
        {
            if (!HaveChromatogramPackage) return;

            // The chromatogram name is cleaned by DataHub.CleanString before it is logged and
            // passed to ShowFile. Without a loaded package the command does nothing.
            var x = Welnovel.Analytic31.DataAccesHub.DataHub.CleanString(ChromatogramName);
            StaticLog.LogCommand("ShowChromatogramExecute={0}", x);

            Utils.ShowFile(x);
        }

        #endregion ShowChromatogram

        #region ExportLog

        public IAnalytic31Command ExportLog { get; private set; }

        private void ExportLogExecuted()
        {
            _logger.ExportLog();
        }

        #endregion ExportLog

        #region ShowLogInExplorer

        public IAnalytic31Command ShowLogInExplorer { get; private set; }

        private void ShowLogInExplorerExecute()
        {
            // Shows the logger's current file through the same Utils.ShowFile helper used for
            // chromatograms.
            Utils.ShowFile(_logger.FileName);
        }

        #endregion ShowLogInExplorer

        #region ShowLogInLogViewer

        public IAnalytic31Command ShowLogInLogViewer { get; private set; }

        #endregion ShowLogInLogViewer
    }
}
