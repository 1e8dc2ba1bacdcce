/*
 * Starts and stops the WPF application. OnStartup prepares shared services (thread pool, interface
 * language, dispatchers, optional data root, message boxes). It calls Start only when both the
 * file check in CheckRegisterDll and the data drive check pass; otherwise it shows an error and
 * exits with code 1. Start loads stored settings, removes the per-user configuration file, runs
 * MainWindow modally and then shuts down explicitly with code 0. Once shutdown begins, _isClosed
 * makes the unhandled-exception handler ignore anything raised later.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.GLPLibrary;
using Analytic3DataPath = Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath;
using CommandLine = Welnovel.Analytic31.CommonClasses.CommandLine;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31
{
  public partial class App
  {
    /// <summary>
    /// Set to true once shutdown has started, either after MainWindow returns or after the first
    /// unhandled dispatcher exception.
    /// </summary>
    private bool _isClosed;
    /// <summary>
    /// Kept in a field so the named mutex stays referenced for as long as Run is running.
    /// </summary>
    private System.Threading.Mutex _mutex;


    /// <summary>
    /// Sets the explicit AppUserModelID of this process, which Windows uses to group its taskbar
    /// windows; Start passes the log suffix here.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shell32.dll", SetLastError = true)]
    public static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string appId);

    /// <summary>
    ///     Запуск приложения с захватом именованного мьютекса
    /// </summary>
    protected new void Run()
    {
      _mutex = new Mutex(true, "Analytic31");
      base.Run();
    }


    private GlobalCollection _gc;

    private void GcChanged(object sender, GlobalCollectionEventArgs e)
    {
      // A non-empty "Help" value is a pending request; it is reset to an empty string afterwards
      // so the same value is not handled again on the next change.
      var help = _gc["Help"];
      if (!string.IsNullOrEmpty(help))
      {
        DoHelp(help);
        _gc["Help"] = string.Empty;
      }
    }

    private void DoHelp(string key)
    {
    }

    private void DeleteFile(string fileName)
    {
      if (File.Exists(fileName))
      {
        StaticLog.LogInfo("Удаление файла конфигурации...");
        // Up to three attempts: a failed delete is logged and retried, a successful one breaks
        // out, and after the third failure the method gives up without throwing.
        for (var i = 0; i < 3; ++i)
        {
          try
          {
            if (i > 0)
              StaticLog.LogInfo("Попытка {0}", i + 1);
            File.Delete(fileName);
            StaticLog.LogInfo("Файл конфигурации удалён.");
          }
          catch (Exception ex)
          {
            StaticLog.Log(ex, false);
            continue;
          }

          break;
        }
      }
    }

    /// <summary>
    /// Это фикс против ошибки "Configuration System Failed to Initialize". File.Delete не бросает экзепшен 
    /// после того как случается этот глюк, что очень странно.
    /// </summary>
    private void CheckConfigFile()
    {
      try
      {
        StaticLog.LogInfo("Проверка наличия конфигурационного файла...");
        // The configuration is opened only to learn the path of the per-user roaming and local
        // file, which is then deleted on every start.
        var config = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
        DeleteFile(config.FilePath);
      }
      catch (ConfigurationException ex)
      {
        // When the configuration cannot be parsed, the exception carries the file name, so that
        // file is deleted instead; a null name makes File.Exists return false and nothing is
        // deleted.
        DeleteFile(ex.Filename);
      }
      catch (Exception ex)
      {
        StaticLog.Log(ex, true);
      }
    }

    /// <summary>
    ///     Контроль над целостностью программы
    /// </summary>
    public static bool CheckRegisterDll()
    {
      // Files are looked up next to the executable; the backslash is added only when a directory
      // is known, so a bare exe name yields bare file names.
      string pathBack = Path.GetDirectoryName(CommandLine.ExeName);
      if (!string.IsNullOrEmpty(pathBack))
        pathBack += @"\";

      // Each file is passed with its expected value to Utils.CheckFile, which also returns a
      // stream kept in the static fields below; the first failed check returns false and skips the
      // remaining files.
      if (!Utils.CheckFile(pathBack + @"AnlCheckup.dll", "B11B8EB8345EC287868E2173EF8022E0", out AnCheckup))
        return false;
      if (!Utils.CheckFile(pathBack + @"AnlProcess.dll", "67F18C85A23E47C4F93BA0E9CDF21199", out AnProcess))
        return false;
      if (!Utils.CheckFile(pathBack + @"Analytic3Core.dll", "183CFADACAE1872240739164795EBCB4", out AnCore))
        return false;
      if (!Utils.CheckFile(pathBack + @"Analytic31.exe.config", "57A8E43F8BD4E71EC614CE2884941F8E", out AnConfig))
        return false;

      return true;
    }

    private static Stream AnCheckup;
    private static Stream AnProcess;
    private static Stream AnCore;
    private static Stream AnConfig;

    public void ForceShutDown()
    {
      Application.Current.Shutdown(1);
    }

    /// <summary>
    ///     Обработчик события запуска приложения 
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
      GLPCommon.Init(); 
      // Raising the minimum lets up to 256 worker and I/O threads start on demand without the
      // pool's gradual injection delay.
      System.Threading.ThreadPool.SetMaxThreads(1024, 1024);
      ThreadPool.SetMinThreads(256, 256);
  
      // Получение языка пользовательского интерфейса
      if (!Language.SetupLanguage(CommandLine.Lang))
        Language.SetupLanguage(CommandLine.Rus, CommandLine.Eng);
      // LanguageUI gets the same fallback as Language: the command-line language first, then the
      // Rus and Eng flags.
      if (!LanguageUI.SetupLanguage(CommandLine.Lang))
        LanguageUI.SetupLanguage(CommandLine.Rus, CommandLine.Eng);


      Welnovel.Converter.CommonTypes.Helpers.GuiDispatcher.Dispatcher = Application.Current.Dispatcher; 
      GuiHelper.Dispatcher = Application.Current.Dispatcher; 
      Welnovel.Chromatogram.Project.ProjectManager.UpdateDispatcher();
         
      var dataPath = CommandLine.DataPath;
      // An empty DataPath leaves every TmpRoot unchanged; otherwise all four are pointed at the
      // same folder.
      if (!string.IsNullOrEmpty(dataPath))
      {
        Analytic3DataPath.TmpRoot = dataPath;
        Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = dataPath;
        Welnovel.Reference.Helpers.Analytic3DataPath.TmpRoot = dataPath;
        Welnovel.GLPLibrary.Analytic3DataPath.TmpRoot = dataPath;
      }

      MessageBoxEx.OverrideGuiMessageBox();

      // Success continues in Start and returns; a failed file check or missing data drive shows
      // its error and falls through to Shutdown(1).
      if (CheckRegisterDll())
      {
        if (CheckAnalytic3Directory())
        {
          Start(e);
          return;
        }
        else                
        {
          GuiUtils.ShowErrorMessageBox(
            String.Format(Analytic31.Properties.Resources.App_OnStartup_Не_найдена_корневая_папка_Аналитика_3__0___Необходимо_переустановить_программу_, Analytic3DataPath.Projects), 10);  
        }
      }
      else
        GuiUtils.ShowErrorMessageBox(Analytic31.Properties.Resources.App_OnStartup_Целостность_программы_нарушена__Приложение_будет_закрыто_, 10);

      Shutdown(1);    
    }

    /// <summary>
    ///     Запустить программу
    /// </summary> 
    private void Start(StartupEventArgs e)
    {        
      Storage.UniversalStorage.Load(Paths.GlobalSettingsFileName);
      Storage.ViewStorage.Load(Paths.GlobalSettingsViewFileName);

      Utils.Version = Welnovel.Analytic3.UserControls.AboutDialog.ProjectString;

      // With explicit shutdown, closing MainWindow does not end the application; the finally block
      // below calls Shutdown itself.
      ShutdownMode = ShutdownMode.OnExplicitShutdown;

      StaticLog.Log("Info", Utils.Version);

      CheckConfigFile();

      base.OnStartup(e);

      // NotifyIcon необходим для работы SplashScreen'а
      // в окне Диалоги не использется ShowDialog а Show
      // поэтому получая FocusChanged сплэш убирается за окно диалогов
      // создание NotifyIcon придает нужного приоритета сплэшу
      var workaround = new System.Windows.Forms.NotifyIcon();
      workaround.Visible = true;

      UserControlSettings.Init(CommandLine.CommandLineParser, Storage.UniversalStorage);
      // The views' display settings (spectrum, chromatogram) are kept with the project; opening a
      // project reloads ProjectStorage and clears their cache.
      StorageUI.Init(Storage.ProjectStorage);
      // The startup project hands the libraries its data stores and extensions.
      CommonClasses.Common.StoreDelegate = Welnovel.Analytic31.DataAccesHub.DataHub.CreateStore;
      CommonClasses.Common.ExtensionDelegate = Welnovel.Analytic31.Calculation.Classes.Extensions.GetExtension;
      

      try
      {
        var suffix = CommandLine.LogSuffix;
        if (!string.IsNullOrEmpty(suffix))
          SetCurrentProcessExplicitAppUserModelID(suffix);
      }
      catch (Exception ex)
      {
        StaticLog.Log(ex, true);
      }

      try
      {
        Thread.CurrentThread.Name = "GUI";

        // Any culture other than Russian picks the English splash: de-DE gives "de", which becomes
        // "en" and loads Resources/SplashScreenen.png.
        var lng = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
        if (lng != "ru") lng = "en";       
        SplashScreen splash = new SplashScreen(string.Format("Resources/SplashScreen{0}.png", lng));
        splash.Show(true);

        var mainWindow = new MainWindow();
        // ShowDialog blocks until the main window closes, so the finally block runs only when the
        // session ends or the window fails.
        mainWindow.ShowDialog();
      }
      catch (Exception ex)
      {
        Analytic31.CommonClasses.StaticLog.Log(ex, false);
      }
      finally
      {                 
        // Flagging the close first makes the dispatcher exception handler ignore anything raised
        // while the view is hidden and the application shuts down.
        _isClosed = true;
        Classes.Analytic31.ViewManager.ActiveView.HideMode();
        System.GC.Collect();
        Shutdown(0);
      }
    }


    private bool CheckAnalytic3Directory()
    {
      // Only the root of the Projects path is tested, not the folder itself: for D:\Data\Projects
      // this checks that D:\ exists.
      string drive = Path.GetPathRoot(Analytic3DataPath.Projects);      
      bool result = true;
      try
      {
        if (!Directory.Exists(drive))
          result = false;
      }
      catch (Exception )
      {
        // Any error while checking counts as a missing drive.
        result = false;
      }
      return result;
    }
    
    /// <summary>
    /// Обработчик закрытия приложения
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
      Classes.Analytic31.ViewManager.ActiveView.Dispose();

      base.OnExit(e);
    }

    private void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      if (_isClosed)
        return;

      try
      {      
        Analytic31.CommonClasses.StaticLog.Log(e.Exception, false);

        Shutdown(1);
      }
      catch (Exception ex)
      {
        Analytic31.CommonClasses.StaticLog.Log(ex, false);
      }
      finally
      {               
        // The close is marked and the view disposed even when logging or Shutdown throws, so a
        // later exception does not repeat this path.
        _isClosed = true;
        Classes.Analytic31.ViewManager.ActiveView.Dispose();
      }
    }
  }
}
