using System;
using System.ComponentModel;
using System.IO;
using Welnovel.Account;
using Welnovel.CommonSettingsLibrary;
using Microsoft.Win32;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Основной класс GLP
  /// </summary>
  public static class GLPCommon
  {
    /// <summary>
    /// Параметры реестра для директиррии GLP
    /// </summary>
    public const string RegKey = @"Software\Welnovel\GLP";
    /// <summary>
    /// Параметры реестра для директиррии GLP
    /// </summary>
    public const string RegValue = "Path";
    /// <summary>
    /// Общие настройки
    /// </summary>
    public const string GLPSettingsFileName = "GLPSettings.xml";

    static string _systemJournal;
    static string _rootFolder;

    static GLPCommon()
    {
      GLPUniversalStorage = new CSLUniversalStorage();
      Settings = new GLPSettings(GLPUniversalStorage);
      // GLP counts as set up only if the root folder is configured and exists; otherwise settings
      // are never linked to a file.
      var folder = RootFolder;
      if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
      {
        Settings.SetIsGLPSetuped(false);
        return;
      }
      Settings.SetIsGLPSetuped(true);
      Settings.PropertyChanged += Settings_PropertyChanged;
      // While Updated reports true, property changes are not journaled; the handler is reattached
      // when it reports false.
      Settings.Updated += (o, value) =>
      {
        Settings.PropertyChanged -= Settings_PropertyChanged;
        if (value == false)
        {
          Settings.PropertyChanged += Settings_PropertyChanged;
        }
      };
      CSLStorage.ConnectToFile(Settings, Path.Combine(folder, GLPSettingsFileName));
    }

    static void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Turning GLP mode or versioning on or off is always journaled, even when GLP mode is off.
      if (e.PropertyName == "IsGLPActive")
      {
        AddToSystemJournalForce(Properties.Resources.GLPCommon_GLPCommon_Режим_GLP,
          Settings.IsGLPActive ? JournalAction.Created : JournalAction.Removed);
        return;
      }
      if (e.PropertyName == "ActiveBackup")
      {
        AddToSystemJournalForce(Properties.Resources.GLPCommon_GLPCommon_Хранение_версий,
          Settings.ActiveBackup ? JournalAction.Created : JournalAction.Removed);
      }
    }
    /// <summary>
    /// Инициализация
    /// </summary>
    public static void Init()
    {
      // Account events go to the system journal only while GLP mode is active.
      AccountManager.Instance.AccountChanged += (activity, info) =>
      {
        switch (activity)
        {
          case AccountActivity.IncorrectLogin:
            AddToSystemJournal(
              string.Format(Properties.Resources.GLPCommon_Init_Вход_в_учётную_запись___0__, info),
              JournalAction.Error,
              Properties.Resources.GLPCommon_Init_Некорректный_ввод_пароля);
            return;
          case AccountActivity.Login:
            AddToSystemJournal(Properties.Resources.GLPCommon_Init_Вошёл_пользователь,
              JournalAction.Login);
            return;
          case AccountActivity.Changed:
            AddToSystemJournal(Properties.Resources.GLPCommon_Init_Изменён_список_пользователей,
              JournalAction.Changed, info);
            return;
          case AccountActivity.Logout:
            AddToSystemJournal(Properties.Resources.GLPCommon_Init_Вышел_пользователь,
              JournalAction.Logout);
            return;
          default:
            return;
        }
      };

      CSLStorage.Init();
    }

    /// <summary>
    /// GLP настоен
    /// </summary>
    public static bool IsGLPSetuped { get; set; }

    /// <summary>
    /// Универсальное хранилище
    /// </summary>
    public static CSLUniversalStorage GLPUniversalStorage { get; set; }

    /// <summary>
    /// Общие настройки
    /// </summary>
    public static GLPSettings Settings { get; private set; }

    /// <summary>
    /// Имя файла для системного журнала
    /// </summary>
    public static string SystemJournal
    {
      get
      {
        // Cached on first use; a later change of RootFolder does not move the system journal.
        return _systemJournal ?? (_systemJournal = Path.Combine(RootFolder, "system.txt"));

      }
    }

    /// <summary>
    /// Добавить действие пользователя в журнал без учёта GLPCommon.Settings.IsGLPActive
    /// </summary>
    /// <param name="text">Вносимое событие</param>
    /// <param name="action">Действие в журнале</param>
    /// <param name="comment">Комментарий</param>
    public static void AddToSystemJournalForce(string text, JournalAction action,
      string comment = "")
    {
      WelnovelJournal.AddToJournalForce(SystemJournal, text, action, comment);
    }

    /// <summary>
    /// Добавить действие пользователя в журнал
    /// </summary>
    /// <param name="text">Вносимое событие</param>
    /// <param name="action">Действие в журнале</param>
    /// <param name="comment">Комментарий</param>
    public static void AddToSystemJournal(string text, JournalAction action, string comment = "")
    {
      WelnovelJournal.AddToJournal(SystemJournal, text, action, comment);
    }

    /// <summary>
    /// Папка GLP
    /// </summary>
    public static string RootFolder
    {
      // An empty string means no GLP folder is configured; registry errors also yield an empty
      // string.
      get { return _rootFolder ?? (_rootFolder = GetRoot()); }
      set
      {
        using (var sub = Registry.LocalMachine.CreateSubKey(RegKey))
          sub.SetValue(RegValue, value);
        _rootFolder = value;
      }
    }

    static string GetRoot()
    {
      try
      {
        using (var sub = Registry.LocalMachine.OpenSubKey(RegKey))
          return sub?.GetValue(RegValue) as string ?? string.Empty;
      }
      catch (Exception)
      {
        // ignored
      }
      return string.Empty;
    }

    /// <summary>
    /// Конвертировать путь в путь, относящийся к GLP
    /// </summary>
    /// <param name="journalName">Путь файла к журналу</param>
    /// <returns>Конвертированное имя файла</returns>
    public static string ConvertToGLPPath(string journalName)
    {
      // Maps a journal path into the GLP folder. With Analytic root "C:\Analytic 3" and GLP root
      // "D:\GLP", "C:\Analytic 3\Projects\A" becomes "d:\glp\projects\a".
      string name = journalName;
      if (!Path.IsPathRooted(name))
      {
        name = Path.Combine(RootFolder, journalName);
      }
      if (IsIntersectPath(name, Analytic3DataPath.Root))
      {
        // The whole path is lower-cased so that the root replacement is not case-sensitive.
        name = name.ToLower();
        name = name.Replace(Analytic3DataPath.Root.ToLower(), RootFolder.ToLower());
      }
      // Any result outside the GLP folder throws.
      if (!IsIntersectPath(name, RootFolder))
        throw new Exception($"Путь \"{name}\" для GLP-журнала недопустим");
      return name;
    }
    /// <summary>
    /// Проверка является ли путь подпутем
    /// </summary>
    /// <param name="path">Текущий путь</param>
    /// <param name="pathToIntersect">Путь для проверки</param>
    /// <returns>Является ли путь pathToIntersect подпутем для path</returns>
    public static bool IsIntersectPath(string path, string pathToIntersect)
    {
      // True when path lies inside pathToIntersect, ignoring case; the trailing slash keeps
      // "C:\Data2" from matching "C:\Data".
      return FinishPath(path).ToLower().StartsWith(FinishPath(pathToIntersect).ToLower());
    }


    static string FinishPath(string path)
    {
      return path.EndsWith(@"\") ? path : path + @"\";
    }
  }
}
