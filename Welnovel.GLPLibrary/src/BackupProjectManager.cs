using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Welnovel.Account.Helpers;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Менеджер управления резервным копированием проекта
  /// </summary>
  public class BackupProjectManager : IBackupProjectManager
  {
    /// <summary>
    /// Каталог для хранения хроматограмм
    /// </summary>
    public const string ChromatogramsDirectory = ".chromatograms";

    /// <summary>
    /// Каталог для хранения методов
    /// </summary>
    public const string MethodsDirectory = ".methods";

    /// <summary>
    /// Каталог для хранения файлов с информацией об аудите
    /// </summary>
    public const string AuditDirectory = ".audit";

    /// <summary>
    /// Настройки backup-менеджер <see cref="BackupManager"/>
    /// </summary>
    public const string ConfigFile = "_config.xml";
    readonly string _chromatogramsPath;
    readonly string _methodsPath;

    /// <summary>
    /// Последняя ошибка
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public Exception LastException;

    /// <summary>
    /// Конструктор менеджера управления резервным копированием проекта
    /// </summary>
    /// <param name="projectName"> Имя проекта</param>
    public BackupProjectManager(string projectName)
    {
      // When GLP is not set up, ActiveBackup is always false, so Backup returns before these null
      // paths are used.
      if (GLPCommon.Settings.IsGLPSetuped)
      {
        var projectFileName = GLPCommon.ConvertToGLPPath(projectName);
        _chromatogramsPath = Path.Combine(projectFileName, AuditDirectory, ChromatogramsDirectory);
        _methodsPath = Path.Combine(projectFileName, AuditDirectory, MethodsDirectory);
      }
      else
      {
        _chromatogramsPath = _methodsPath = null;
      }
    }

    /// <summary>
    /// Блокировать ли backup
    /// </summary>
    public bool BlockBackup { get; set; }

    /// <summary>
    /// Сделать резервную копию
    /// </summary>
    /// <param name="fileName">Имя файла резервной копии</param>
    /// <param name="copy">Копировать или перемещать</param>
    public void Backup(string fileName, bool copy = false)
    {
      string configFileName = null;
      try
      {
        // Nothing is backed up for a missing source file, while backup is blocked, or while
        // versioning is off.
        if (!GLPCommon.Settings.ActiveBackup || BlockBackup || !File.Exists(fileName))
          return;
        // Versions of each file are kept in their own folder named after the file, separately for
        // methods and chromatograms.
        string folderName = Path.Combine(IsMethod(fileName) ? _methodsPath : _chromatogramsPath, Path.GetFileName(fileName));
        configFileName = Path.Combine(folderName, ConfigFile);
        // Mutex names cannot hold backslashes, so the path is flattened; the same file gives the
        // same name in every process, so version numbers stay unique.
        Mutex mutex = MutexGenerator.Instance.Generate(false, configFileName.Replace(@"\", @"_"));
        BackupSettings backupSettings;
        try
        {
          // After one second of waiting the backup is skipped silently.
          if (!mutex.WaitOne(1000))
            return;
          using (SecureUser.TryImpersonate())
          {
            BackupManager.CheckFolder(configFileName);

            try
            {
              // An unreadable or absent config restarts numbering, so the first version becomes 1.
              backupSettings = Serializer.DeserializeFromXml<BackupSettings>(configFileName);
            }
            catch (Exception)
            {
              backupSettings = new BackupSettings();
            }
            backupSettings.LastNumber++;

            Serializer.SerializeToXml(backupSettings, configFileName);
          }
        }
        finally
        {
          mutex.ReleaseMutex();
        }

        // Version 7 gives a name starting "000007 @ " followed by the local time to
        // ten-thousandths of a second and ".bak".
        string destFileName = MakeDestFileName(backupSettings, folderName);
        if (copy)
        {
          BackupManager.Copy(fileName, destFileName);
        }
        else
        {
          BackupManager.Move(fileName, destFileName);
        }
      }
      catch (Exception e)
      {
        // Errors are never thrown to the caller; only the latest one is kept here.
        LastException = e;
      }
    }

    /// <summary>
    /// Является ли файл методом
    /// </summary>
    /// <param name="source">Полное имя файла</param>
    /// <returns>Является ли файл методом</returns>
    public static bool IsMethod(string source)
    {
      try
      {
        if (string.IsNullOrEmpty(source)) return false;
        // Compared in lower case, so ".MTHX" also counts as a method; paths that Path rejects give
        // false.
        return Path.GetExtension(source).ToLower() == ".mthx";
      }
      catch (Exception)
      {
        // ignored
      }
      return false;
    }

    static string MakeDestFileName(BackupSettings settings, string folder)
    {
      string fileName = Path.Combine(folder, settings.LastNumber.ToString("d6",
        CultureInfo.InvariantCulture) + " @ " + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-ffff") + ".bak");
      return fileName;
    }
  }
}
