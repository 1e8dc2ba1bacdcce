/*
 * Builds the view's commands in one pass. Each Analytic31Command pairs an execute action with a
 * can-execute predicate over view state such as IsGraduationMode, HaveChromatogramPackage,
 * Navigation and CanDoCalculation. Chained setters add icon keys, a tooltip resource, a command
 * type, caption text and a key gesture. Two view properties are first registered with the
 * universal storage, and the legacy MSD commands are created before the navigation ones. The
 * active-connection lock command is configured here and again whenever the global HardLock setting
 * changes. The smart-report delegate used by data processing is bound to UseSmartReport before the
 * report toggle is created.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.Language;
using static Welnovel.Analytic31.CommonClasses.Storage;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.FileDataWriter;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.WcfPanelConnection;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Converter.ChromatogramOpener;


namespace Welnovel.Analytic31.ViewModel
{
  public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener, IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
  {
    /// <summary>
    /// The predicates are lambdas, so they run only when CanExecute is queried later, not while
    /// this method runs. State such as Navigation, _dataStore or _logger therefore only has to
    /// exist by that time.
    /// </summary>
    private void CreateCommands()
    {
      // Exposes a getter and setter pair under a string key so storage can read and restore
      // MainViewType. The setter casts from object, so a stored value of any other type throws
      // InvalidCastException when applied.
      Storage.UniversalStorage.Register("Analytic31View", () => MainViewType, value => MainViewType = (MainViewType)value, null);
      // Same pattern for the left panel's short view flag; the stored value must be a bool for the
      // cast to succeed.
      Storage.UniversalStorage.Register("Analytic31IsShortView", () => IsShortView, value => IsShortView = (bool)value, null);

      CreateMsdOldCommands();

      // The navigation commands First, Prev, Next and Last are all disabled in graduation mode and
      // otherwise defer to Navigation. Their Alt+arrow gestures map Up to first, Left to previous,
      // Right to next and Down to last.
      First = Analytic31Command.CreateCommand(on_firstRecordMove,
        a => !IsGraduationMode && Navigation.CanMoveFirst(),
        "BlueFRwd",
        "DarkFRwd",
        Resources.Analytic31View_CreateCommands_Перейти_к_первой_хроматограмме_в_проекте,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Up, ModifierKeys.Alt));

      Prev = Analytic31Command.CreateCommand(on_leftRecordMove,
        a => !IsGraduationMode && Navigation.CanMovePrev(),
        "BlueRwd",
        "DarkRwd",
        Resources.Analytic31View_CreateCommands_Перейти_к_предыдущей_хроматограмме_в_проекте,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Left, ModifierKeys.Alt));

      // Uses the same predicate as Prev, so it is enabled exactly when Prev is, but it has no key
      // gesture.
      LeaveMethod = Analytic31Command.CreateCommand(LeaveMethodExecute,
        a => !IsGraduationMode && Navigation.CanMovePrev(),
        "MoveFromMethodIcon",
        "MoveFromMethodDisabledIcon",
        Resources.Analytic31View_CreateCommands_Вернуться_к_хроматограмме);
      Next = Analytic31Command.CreateCommand(on_rightRecordMove,
        a => !IsGraduationMode && Navigation.CanMoveNext(),
        "BlueFwd",
        "DarkFwd",
        Resources.Analytic31View_CreateCommands_Перейти_к_следующей_хроматограмме_в_проекте,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Right, ModifierKeys.Alt));

      // The last-record command is wired to on_pageRightMove, and its gesture is Alt+Down.
      Last = Analytic31Command.CreateCommand(on_pageRightMove,
        a => !IsGraduationMode && Navigation.CanMoveLast(),
        "BlueFFwd",
        "DarkFFwd",
        Resources.Analytic31View_CreateCommands_Перейти_к_последней_хроматограмме_в_проекте,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Down,
          ModifierKeys.Alt));

      // Enabled only while the project provider is not fake, so a fake provider can never be
      // refreshed from the UI.
      Refresh = Analytic31Command.CreateCommand(a => _dataStore.ProjectProvider.Refresh(), a =>
        _dataStore.ProjectProvider.IsFake == false,
        "RefreshIcon", "RefreshDisabledIcon",
        Resources.Analytic31View_CreateCommands_Обновить_список_хроматограмм,
        Analytic31CommandType.Command);

      // Always enabled, and passes the main window as the dialog owner. SetText adds a caption
      // beside the icon.
      ShowOpenDialog = Analytic31Command.CreateCommand(a => ShowProjectDialog(GuiUtils.MainWindow),
        a => true,
        "OpenIcon",
        "DisabledOpenIcon",
        Resources.Analytic31View_CreateCommands_Показать_диалог_открытия_хроматограмм,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_Открыть);

      // This overload takes no icon keys. Ctrl+Alt+O opens the current chromatogram package in the
      // file browser.
      ShowChromatogram = Analytic31Command.CreateCommand(a => ShowChromatogramExecute(),
        a => HaveChromatogramPackage, Resources.Analytic31View_CreateCommands_Открыть_хроматограмму_в_проводнике,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.O, ModifierKeys.Alt | ModifierKeys.Control));

      // Enabled only when the logger has a log id; a null or empty id disables packing the log.
      ExportLog = Analytic31Command.CreateCommand(a => ExportLogExecuted(),
        a => !String.IsNullOrEmpty(_logger.LogId),
        Resources.Analytic31View_CreateCommands_Упаковать_общий_лог,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.E, ModifierKeys.Alt | ModifierKeys.Control));

      // Shares the L key with the next command, and only Shift tells them apart: Ctrl+Alt+L shows
      // the file, while Ctrl+Alt+Shift+L opens the LogViewer.
      ShowLogInExplorer = Analytic31Command.CreateCommand(a => ShowLogInExplorerExecute(),
        a => true,
        Resources.Analytic31View_CreateCommands_Показать_лог_файл_в_проводнике,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.L, ModifierKeys.Alt | ModifierKeys.Control));

      ShowLogInLogViewer = Analytic31Command.CreateCommand(a => ShowLogInLogViewerExecute(),
        a => true,
        Resources.Analytic31View_CreateCommands_Открыть_лог_в_LogViewer,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.L, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));

      // Save needs a loaded package and is blocked in graduation mode. The caption and the Ctrl+S
      // gesture are chained after creation.
      Save = Analytic31Command.CreateCommand(SaveExecuteEx,
        a => !IsGraduationMode && HaveChromatogramPackage, "SaveIcon",
        "DisabledSaveIcon",
        Resources.Analytic31View_CreateCommands_Сохранить_текущую_хроматограмму_и_все_настройки,
        Analytic31CommandType.Command)
        .SetText(Resources.Analytic31View_CreateCommands_Сохранить)
        .SetKeyGesture(new KeyGesture(Key.S,
          ModifierKeys.Control));

      // The command parameter is cast to ChromatogramType, so a binding that passes any other type
      // throws on execute. Unlike Save, this command has no graduation-mode check.
      SaveAs = Analytic31Command.CreateCommand(type => SaveAsExecute((ChromatogramType)type, true),
        a => HaveChromatogramPackage,
        "SaveAsIcon",
        "DisabledSaveIcon").SetText(Resources.Analytic31View_CreateCommands_Сохранить_как___);

      // The parameter is a file path. The `as string` test disables the command for non-string and
      // empty parameters alike.
      Load = Analytic31Command.CreateCommand(LoadExecute, file => !String.IsNullOrEmpty(file as string));

      // Reverts every change to the current package, so it needs a loaded package.
      ReLoad = Analytic31Command.CreateCommand(a => ReLoadExecuted(),
        a => HaveChromatogramPackage,
        Resources.Analytic31View_CreateCommands_Отменить_все_изменения,
        Analytic31CommandType.Command);

      // Enabled only while IsChannelChanged reports pending channel edits.
      UndoChannelChanges = Analytic31Command.CreateCommand(a => UndoChannelChangesExecuted(),
        a => IsChannelChanged,
        Resources.Analytic31View_CreateCommands_Отменить_изменения_каналов,
        Analytic31CommandType.Command);

      // The favorites commands take a name parameter; anything that is not a non-empty string
      // disables them.
      AddToFavorites = Analytic31Command.CreateCommand(AddToFavoritesExecute, name => !string.IsNullOrEmpty(name as string));
      RemoveFromFavorites = Analytic31Command.CreateCommand(RemoveFromFavoritesExecute, name => !string.IsNullOrEmpty(name as string));

      // Both a calculation slot (CanDoCalculation) and a non-empty method name are required.
      ProcessByMethod = Analytic31Command.CreateCommand(ProcessByMethodExecute,
        method => CanDoCalculation && !String.IsNullOrEmpty(method as string));

      // Applies the previous sample's processing, so it requires a previous record as well as the
      // calculation and graduation checks. Its gesture is Alt+F9.
      ProcessByPrev = Analytic31Command.CreateCommand(a => ProcessByPrevExecute(),
        a => !IsGraduationMode && CanDoCalculation && Navigation.CanMovePrev(),
        "ProcessByPrevSampleIcon",
        "DisabledProcessByPrevSampleIcon",
        Resources.Analytic31View_CreateCommands_Обработать_как_предыдущую,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.F9, ModifierKeys.Alt));

      // The calculation and report commands share ExecuteCalculation and differ only in the flag:
      // false for calculation on F9, true for report on F12. Each has its own can-execute check.
      ExecuteCalc = Analytic31Command.CreateCommand(parameter => ExecuteCalculation(parameter, false), CanExecuteCalculation,
        "CalculationIcon",
        "CalcDisabledIcon",
        Resources.Analytic31View_CreateCommands_Выполнить_расчёт,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_Расчёт, false).SetKeyGesture(new KeyGesture(Key.F9));

      ExecuteReport = Analytic31Command.CreateCommand(parameter => ExecuteCalculation(parameter, true), CanExecuteReport,
        "Report31Icon",
        "Report31DisabledIcon",
        Resources.Analytic31View_CreateCommands_Выполнить_отчёт,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_Отчёт, false).SetKeyGesture(new KeyGesture(Key.F12));

      // The execute action passes null to CallMoveToRecord. The predicate below enables the
      // command only when a different, already-saved package is being recorded on the active
      // connection.
      MoveToRecord = Analytic31Command.CreateCommand(a => CallMoveToRecord(null), a =>
      {
        // When the view already follows the active connection, there is nothing separate to jump
        // to.
        if (IsSyncWithActiveConnection)
          return false;

        // The writer is read once into a local, so the null check and the later use see the same
        // object.
        var writer = ActiveConnectionWriter;
        if (writer == null)
          return false;

        var package = writer.RecordPackage;

        //Если пишется хроматограмма, которая никогда еще не сохранялась
        if (package == null)
          return false;

        // An exact match on this provider string marks a chromatogram still being recorded and not
        // yet saved, so it cannot be opened.
        if (package.Chromatogram.Provider == "This chromatogram is need to be saved")
          return false;

        // For example, if the writer's package IsSame as the shown ChromatogramPackage, this
        // returns false and the button is disabled.
        return !package.IsSame(ChromatogramPackage);
      },
        "MoveToRecordIcon",
        "MoveToRecordDisabledIcon",
        Resources.Analytic31View_CreateCommands_Перейти_к_записываемой_хроматограмме,
        Analytic31CommandType.Command);

      // Toggle overload: the state getter IsLockWithActiveConnection picks between the two tooltip
      // texts that follow.
      LockWithActiveConnection =
        Analytic31Command.CreateCommand(a => LockWithActiveConnectionExecuted(),
          a => true,
          () => IsLockWithActiveConnection,
          Resources.Analytic31View_CreateCommands_Не_следовать_за_записями, Resources.Analytic31View_CreateCommands_Следовать_за_записями);

      // Applies the current HardLock-dependent setup once at creation; the handler below repeats
      // it on every later change.
      SetupCommandLockWithActiveConnection();

      // The handler captures this view, so GlobalSettings keeps it reachable. Calling
      // CreateCommands again would add a second handler.
      Storage.GlobalSettings.PropertyChanged += (s, args) =>
      {
        if (args.PropertyName == "HardLock")
          SetupCommandLockWithActiveConnection();
      };

      // Execution is marshalled through GuiUtils.InvokeInGui, so the passport window opens on the
      // GUI thread even if the command is raised elsewhere. Its gesture is Ctrl+P.
      ShowPassportWindow = Analytic31Command.CreateCommand(a => GuiUtils.InvokeInGui(ShowPassportWindowExecute),
        a => HaveChromatogramPackage,
        "OpenIcon", "DisabledOpenIcon",
        Resources.Analytic31View_CreateCommands_Показать_паспорт,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.P, ModifierKeys.Control));

      ShowPassportSetupWindow = Analytic31Command.CreateCommand(a => ShowPassportSetupWindowExecute(),
     a => true,
     "OpenIcon", "DisabledOpenIcon",
     Resources.Analytic31View_CreateCommands_Показать_настроечное_окно,
     Analytic31CommandType.Command);

      // NoiseCalculationSetup is created without a predicate, unlike the noise calculation itself,
      // which checks CanNoiseCalculation.
      NoiseCalculation = Analytic31Command.CreateCommand(a => DoNoiseCalculation(),
        a => CanNoiseCalculation());
      NoiseCalculationSetup = Analytic31Command.CreateCommand(a => DoNoiseCalculationSetup());

      // Uses the same open icons as several other commands; only the tooltip distinguishes it.
      MoveToMainCacheChromatogram = Analytic31Command.CreateCommand(a => DoMoveToMainCacheChromatogram(),
        a => CanMoveToMainCacheChromatogram(),
        "OpenIcon", "DisabledOpenIcon",
        Resources.Analytic31View_CreateCommands_Вернуться_к_первоначальной_хроматограмме,
        Analytic31CommandType.Command);

      // Ctrl+M toggles the marker, while Alt+M belongs to ShowMethodMenu.
      ShowHideMarker = Analytic31Command.CreateCommand(a => ShowHideMarkerExecute(),
        a => true,
        "MarkerIcon", "DisabledMarkerIcon",
        Resources.Analytic31View_CreateCommands_Показать_скрыть_маркер,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.M, ModifierKeys.Control));

      // RemovePeaks and ClarifyPeakRetentionParam receive the raw command parameter as a method
      // group and only require a loaded package.
      RemovePeaks = Analytic31Command.CreateCommand(RemovePeaksExecute,
        a => HaveChromatogramPackage);

      ClarifyPeakRetentionParam =
        Analytic31Command.CreateCommand(ClarifyPeakRetentionParamExecute,
          a => HaveChromatogramPackage);

      // A non-string topic becomes null through `as` before being passed to RunHelp. Availability
      // depends on External.CanRunHelp.
      Help = Analytic31Command.CreateCommand(topic => External.RunHelp(topic as string),
        a => External.CanRunHelp(), "HelpIcon",
        "DisabledHelpIcon",
        Resources.Analytic31View_CreateCommands_Справка,
        Analytic31CommandType.Command);

      SaveStandartSample = Analytic31Command.CreateCommand(a => SaveStandartSampleExecute(),
        a => HaveChromatogramPackage,
        Resources.Analytic31View_CreateCommands_Сохранить,
        Analytic31CommandType.Command);

      // Apply needs a loaded package, while Remove is always enabled and receives the parameter
      // unchanged.
      ApplyStandartSample = Analytic31Command.CreateCommand(ApplyStandartSampleExecute,
        a => HaveChromatogramPackage);

      RemoveStandartSample = Analytic31Command.CreateCommand(RemoveStandartSampleExecute,
        a => true);

      RestoreDefaultView = Analytic31Command.CreateCommand(a => RestoreDefault(),
        a => true,
        Resources.Analytic31View_CreateCommands_Восстановить_вид_по_умолчанию,
        Analytic31CommandType.Command);
      // The icon is turned off after creation, so this command shows its text only.
      RestoreDefaultView.ShowIcon = false;

      // The three cache commands differ in scope. Deleting the plugin extension cache is always
      // allowed, while editing or deleting chromatogram cache needs a package.
      DeleteCache = Analytic31Command.CreateCommand(a => DeleteCacheExecute(),
        a => true,
        Resources.Analytic31View_CreateCommands_Удалить_кэш_расширений_плагинов,
        Analytic31CommandType.Command);

      CacheEdit = Analytic31Command.CreateCommand(a => CacheEditExecute(),
        a => HaveChromatogramPackage,
        Resources.Analytic31View_CreateCommands_Редактировать_кэш_хроматограмм,
        Analytic31CommandType.Command);

      DeleteCacheChromatogram = Analytic31Command.CreateCommand(a => DeleteCacheChromatogramExecute(),
        a => HaveChromatogramPackage,
        Resources.Analytic31View_CreateCommands_Удалить_кэш_хроматограммы,
        Analytic31CommandType.Command);

      // Cleaning works on the loaded package, so it requires HaveChromatogramPackage.
      CleanPackage = Analytic31Command.CreateCommand(a => CleanPackageExecute(),
       a => HaveChromatogramPackage,
       Resources.Analytic31View_CreateCommands_Почистить_хроматограмму,
       Analytic31CommandType.Command);

      // The page parameter picks the settings page, and the Tab command type sets it apart from
      // the Command entries. Ctrl+Alt+S does not clash with Save's Ctrl+S.
      ShowSettingsWindow = Analytic31Command.CreateCommand(page => ShowSettingsSetupWindow(page as string),
    a => true,
    "WheelIcon", "WheelIcon",
    Resources.Analytic31View_CreateCommands_Настройки,
    Analytic31CommandType.Tab).SetKeyGesture(new KeyGesture(Key.S, ModifierKeys.Alt | ModifierKeys.Control));

      ShowZoneControlWindow = Analytic31Command.CreateCommand(a => ShowZoneControlWindowExecuted(),
        a => true,
        "WheelIcon", "WheelIcon",
        Resources.Analytic31View_CreateCommands_Настройки_масштаба,
        Analytic31CommandType.Command);

      // Enabled only with a loaded package.
      ShowFormulaEditWindow = Analytic31Command.CreateCommand(a => ShowFormulaWindow(),
        a => HaveChromatogramPackage,
        "FormulaEditorIcon", "DisabledFormulaEditorIcon",
        Resources.Analytic31View_CreateCommands_Показать_редактор_формул,
        Analytic31CommandType.Command);

      ProcessByDefault = Analytic31Command.CreateCommand(a => ProcessByDefaultExecute(),
        a => HaveChromatogramPackage,
        Resources.Analytic31View_CreateCommands_Список_процессов_по_умолчнанию,
        Analytic31CommandType.Command);
      // Hidden icon, like RestoreDefaultView, so only the text appears.
      ProcessByDefault.ShowIcon = false;

      // The parameter is cast to MainViewType; setting the property goes through the same setter
      // that storage restores under "Analytic31View".
      ChangeMainViewType = Analytic31Command.CreateCommand(viewType => MainViewType = (MainViewType)viewType,
        a => true,
        Resources.Analytic31View_CreateCommands_Сменить_вид,
        Analytic31CommandType.Command);

      // The delegate reads UseSmartReport each time it is called, so DataProcessing sees later
      // toggles. UseSmartReport is set to true before the toggle command is created.
      DataProcessing.IsSmartReportDelegate = () => UseSmartReport;
      UseSmartReport = true;
      // A toggle with four icon keys and two tooltips, all chosen by the current UseSmartReport
      // value.
      ChangeReport = Analytic31Command.CreateCommand(a => CallChangeReport(), a => true, () => UseSmartReport,
        "SmartReportIcon", "ClassicReportIcon", "XDisabledIcon", "SumExDisabledIcon",
        Resources.Analytic31View_CreateCommands_Использовать_Smart_report, Resources.Analytic31View_CreateCommands_Использовать_Classic_report);

      // Logs the command name before showing the About dialog. F1 opens About, while Ctrl+F1 is
      // taken by ShowNavigatorInfo.
      About = Analytic31Command.CreateCommand(a =>
      {
        StaticLog.LogCommand("About");
        Welnovel.Analytic3.UserControls.AboutDialog.Show(null, null, AdvancedAboutInfo);
      }
        ,
       Resources.Analytic31View_CreateCommands_О_программе___).SetKeyGesture(new KeyGesture(Key.F1));

      // Exit is disabled while InRecord is true.
      Exit = Analytic31Command.CreateCommand(a => ExitExecute(),
        a => !InRecord,
        "StopWorkingBrush",
        "DisabledStopWorkingBrush",
        Resources.Analytic31View_CreateCommands_Выход,
        Analytic31CommandType.Command);

      // The version and service info commands are enabled only when Helper.IsRus is true.
      ShowVersionInfo = Analytic31Command.CreateCommand(a => ShowVersionInfoExecute(),
        a => Helper.IsRus,
        Resources.Analytic31View_CreateCommands_Версии___,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.V, ModifierKeys.Alt));

      ShowServiceInfo = Analytic31Command.CreateCommand(a => ShowServiceInfoExecuted(),
        a => Helper.IsRus,
        Resources.Analytic31View_CreateCommands_Сервисная_информация,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.I, ModifierKeys.Control));

      // Takes the raw parameter, and its availability comes from ShowMessagesCanExecute.
      ShowMessages = Analytic31Command.CreateCommand(ShowMessagesExecute, a => ShowMessagesCanExecute(),
        "ShowMessageIcon",
        "ShowMessageDisabledIcon",
        Resources.Analytic31View_CreateCommands_Показать_сообщения_процессов,
        Analytic31CommandType.Command);

      SettingsSave = Analytic31Command.CreateCommand(SettingsSaveExecute, SettingsSaveCanExecute,
        "SaveIcon", "DisabledSaveIcon",
        Resources.Analytic31View_CreateCommands_Сохранить_настройки_в_файл,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_Сохранить, false);

      // Load reuses SettingsSaveCanExecute, so saving and loading settings are always enabled or
      // disabled together.
      SettingsLoad = Analytic31Command.CreateCommand(SettingsLoadExecute, SettingsSaveCanExecute,
        "OpenIcon", "DisabledOpenIcon",
        Resources.Analytic31View_CreateCommands_Загрузить_настройки_из_файла,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_Загрузить, false);

      // Ctrl+N opens a new window; both icon keys are the same, so the icon does not change when
      // the command is disabled.
      ShowNewWindow = Analytic31Command.CreateCommand(NewWindowExecute,
        a => true,
        "AnlIcon", "AnlIcon",
        Resources.Analytic31View_CreateCommands_Новое_окно,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.N, ModifierKeys.Control));

      ShowMethodMenu = Analytic31Command.CreateCommand(a => ShowMethodMenuExecute(),
        a => !IsGraduationMode, Resources.Analytic31View_CreateCommands_Показать_меню_методов,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.M, ModifierKeys.Alt));

      // The tooltip is the display string of MainViewType.Up. Key.Prior is Page Up, and ShowDown
      // uses Key.Next, which is Page Down.
      ShowUp = Analytic31Command.CreateCommand(a => ShowUpExecute(),
        a => true, MainViewType.Up.ConvertToString(),
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Prior, ModifierKeys.Control));

      ShowDown = Analytic31Command.CreateCommand(a => ShowDownExecute(),
        a => true, MainViewType.Down.ConvertToString(),
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Next, ModifierKeys.Control));

      // Ctrl+Alt+F9 opens group processing, while Alt+F9 alone is ProcessByPrev.
      ShowGroupProcessing = Analytic31Command.CreateCommand(a => ShowGroupProcessingExecute(),
        a => !IsGraduationMode,
        Resources.Analytic31View_CreateCommands_Показать_групповую_обработку,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.F9, ModifierKeys.Alt | ModifierKeys.Control));

      // Reuses Prev's CanExecute through ICommand, inheriting its graduation-mode and CanMovePrev
      // checks. It is also unavailable while Navigation is on a method. Prev is assigned earlier
      // in this method, so the reference is set by the time this predicate runs.
      PassportAsInPrev = Analytic31Command.CreateCommand(a => PassportAsInPrevExecute(),
        a => !Navigation.OnMethod && HaveChromatogramPackage && ((ICommand)Prev).CanExecute(null),
        Resources.Analytic31View_CreateCommands_Паспорт_как_в_предыдущей,
        Analytic31CommandType.Command);

      // Flips IsShortView; the value is also reachable through the "Analytic31IsShortView" storage
      // registration.
      ChangeLeftPanelView = Analytic31Command.CreateCommand(a => IsShortView = !IsShortView,
        a => true,
        Resources.Analytic31View_CreateCommands_Сменить_вид_левой_панели,
        Analytic31CommandType.Command);

      // Toggles the process-wide ReadOnly flag on RunTimeSettings.Instance, not a per-view
      // setting.
      ChangeReadOnly = Analytic31Command.CreateCommand(a => RunTimeSettings.Instance.ReadOnly = !RunTimeSettings.Instance.ReadOnly,
        a => true,
        Resources.Analytic31View_CreateCommands_Режим__только_чтение_,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.R, ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift));

      // Same help icons and tooltip as Help, but with a fixed topic and the Ctrl+F1 gesture.
      ShowNavigatorInfo = Analytic31Command.CreateCommand(a => External.RunHelp("/VersionInfo"),
        a => External.CanRunHelp(), "HelpIcon",
        "DisabledHelpIcon",
        Resources.Analytic31View_CreateCommands_Справка,
        Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.F1, ModifierKeys.Control));

      // Available only while an extension view is shown; passes false to ReturnToAnalyticView.
      ReturnToAnalytic = Analytic31Command.CreateCommand(a => ReturnToAnalyticView(false),
        a => IsExtensionView,
        Resources.Analytic31View_CreateCommands_Вернуться_к_основному_виду_аналитика,
        Analytic31CommandType.Command).SetText(Resources.Analytic31View_CreateCommands_К_Аналитику);
      // Enabled only when the parameter is a SupportProject instance.
      RunExternalProgram = Analytic31Command.CreateCommand(RunExternalProgramExecuted,
        program => program is SupportProject);

      // Ctrl+Tab passes true to ShowPrevViewExecute, while Shift+Tab below switches to the
      // previous chromatogram.
      ShowPrevView = Analytic31Command.CreateCommand(a => ShowPrevViewExecute(true),
         a => true,
         Resources.Analytic31View_CreateCommands_Показать_предыдущий_вид,
         Analytic31CommandType.Command).SetKeyGesture(new KeyGesture(Key.Tab, ModifierKeys.Control));

      ShowPrevChrom = Analytic31Command.CreateCommand(a => ShowPrevChromExecuted(),
         a => true).SetKeyGesture(new KeyGesture(Key.Tab, ModifierKeys.Shift));
    }
  }
}
