using System;
using System.IO;
using System.Text;
using System.Threading;
using Welnovel.Account;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Журнал событий
  /// </summary>
  public static class WelnovelJournal
  {
    /// <summary>
    /// Блокировать ли журнал событий
    /// </summary>
    public static bool BlockJournal { get; set; }
    /// <summary>
    /// Имя активного пользователя
    /// </summary>
    public static string ActiveUser
    {
      get
      {
        var activeAccount = AccountManager.Instance.Active;
        // With nobody logged in, the machine name is written as the user.
        return activeAccount == null ? Environment.MachineName : activeAccount.Name;
      }
    }

    /// <summary>
    /// Добавить действие пользователя в журнал без учёта GLPCommon.Settings.IsGLPActive
    /// </summary>
    /// <param name="journalName">Имя журнала</param>
    /// <param name="text">Вносимое событие</param>
    /// <param name="action">Действие в журнале</param>
    /// <param name="comment">Комментарий</param>
    /// <returns> Открыт ли журнал</returns>
    public static bool AddToJournalForce(string journalName, string text, JournalAction action,
      string comment = "")
    {
      try
      {
        // Relative names resolve under the GLP root; a path outside it throws here and the call
        // returns false.
        journalName = GLPCommon.ConvertToGLPPath(journalName);

        // ЧТОБЫ ВРЕМЕННО ОТКЛЮЧИТЬ АУДИТ ДЕЙСТВИЙ АНАЛИТИКА
        if (BlockJournal)
          return false;

        if (string.IsNullOrEmpty(journalName))
          return false;

        // One mutex per journal file across processes, so lines from different processes do not
        // interleave.
        Mutex mutex = MutexGenerator.Instance.Generate(false,
          "Mulder" + journalName.Replace(@"\", @"_"));

        try
        {
          if (!mutex.WaitOne(1000))
            return false;

          using (SecureUser.TryImpersonate())
          {
            try
            {
              string path = Path.GetDirectoryName(journalName);
              if (!Directory.Exists(path))
              {
                Directory.CreateDirectory(path);
              }
            }
            catch (Exception e)
            {
              LastError = e;
            }
            // Up to three attempts, 50 ms apart, to cover a file briefly held open elsewhere; the
            // method returns false if all fail.
            for (int i = 0; i < 3; i++)
              try
              {
                using (var streamWriter = new StreamWriter(journalName, true, Encoding.UTF8))
                {
                  // Local time with its offset, e.g. "GMT+03:00", so entries stay comparable
                  // across time zones.
                  string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss \"GMT\"zzz");
                  // One tab-separated line: time, user, action tag, text, comment, computer.
                  streamWriter.WriteLine($"{time}\t{ActiveUser}\t{JournalActionToString(action)}\t{text}\t{comment}\t{GetComputerName()}");
                }
                break;
              }
              catch (Exception e)
              {
                LastError = e;
                if (i == 2)
                  return false;
                System.Threading.Thread.Sleep(50);
              }
          }
        }
        catch (Exception e)
        {
          LastError = e;
          return false;
        }
        finally
        {
          mutex.ReleaseMutex();
          mutex.Dispose();
        }
      }
      catch (Exception e)
      {
        LastError = e;
        return false;
      }
      return true;
    }

    static string GetComputerName()
    {
      try
      {
        return Environment.MachineName;
      }
      catch (Exception e)
      {
        LastError = e;
      }
      return null;
    }

    /// <summary>
    /// Добавить действие пользователя в журнал
    /// </summary>
    /// <param name="journalName">Имя журнала</param>
    /// <param name="text">Вносимое событие</param>
    /// <param name="action">Действие в журнале</param>
    /// <param name="comment">Комментарий</param>
    /// <returns> Открыт ли журнал</returns>
    public static bool AddToJournal(string journalName, string text, JournalAction action, string comment = "")
    {
      if (!GLPCommon.Settings.IsGLPActive)
        return false;
      return AddToJournalForce(journalName, text, action, comment);
    }

    /// <summary>
    /// Последняя ошибка
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static Exception LastError { get; private set; }

    /// <summary>
    /// Unlisted actions, including None, are written as "[]".
    /// </summary>
    static string JournalActionToString(JournalAction action)
    {
      switch (action)
      {
        case JournalAction.Created:
          return @"[+]";
        case JournalAction.Removed:
          return @"[-]";
        case JournalAction.Changed:
          return @"[*]";
        case JournalAction.Start:
          return @"[>]";
        case JournalAction.Stop:
          return @"[<]";
        case JournalAction.Error:
          return @"[!]";
        case JournalAction.Login:
          return @"[@]";
        case JournalAction.Logout:
          return @"[~]";
        default:
          return @"[]";
      }
    }
  }
}
