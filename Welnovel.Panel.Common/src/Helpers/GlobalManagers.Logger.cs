/*
 * Wraps a log writer from LogManager, keyed by a folder named after the entry assembly plus a
 * suffix, and rolls over to a new writer once the current one is a day old. Every logging call
 * except Direct first runs CheckTime, which under a lock replaces the writer and writes
 * continuation lines into the new file. Initialize disposes the old writer and queues a background
 * LogManager.Sweep with StoreDays, ignoring its exceptions. The most recently constructed instance
 * is exposed as Current.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Welnovel.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
  public class GlobalLogWrapper : ILoggerAux
  {
    private readonly string _suffix;
    public static GlobalLogWrapper Current { get; private set; }
    private ILogWriter _globalLogger;
    private DateTime _creationTime;
    private readonly string _logFolder;

    private int _storeDays = 30;

    public GlobalLogWrapper(int storeDays, string suffix)
    {
      _suffix = suffix;

      StoreDays = storeDays;
      // CodeBase is a file URI, and only its file name without extension is kept, e.g.
      // ".../Panel.exe" gives "Panel".
      _logFolder = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().CodeBase);
      Initialize();

      // Current is assigned only after Initialize returns, so a constructor that throws leaves the
      // previous Current in place.
      Current = this;
    }

    private void Initialize()
    {
      // On the first call _globalLogger is still null, so there is nothing to dispose.
      var disposable = _globalLogger as IDisposable;
      disposable?.Dispose();
      _globalLogger = LogManager.GetLogWriter(_logFolder, _suffix);
      _creationTime = DateTime.Now;

      // The sweep runs on a pool thread so construction and rollover do not wait for it.
      ThreadPool.QueueUserWorkItem(state =>
      {
        try
        {
          LogManager.Sweep(_logFolder, false, StoreDays);
        }
        catch { }
      });
    }

    private int StoreDays
    {
      get { return _storeDays; }
      set { _storeDays = value; }
    }

    /// <summary>
    /// The notice goes into the old file, and the version and old start time go into the new one.
    /// </summary>
    public void ChangeStoreDays(int storeDays)
    {
      _globalLogger.Info("Изменены условия хранения логов. Переход на новый файл.");

      StoreDays = storeDays;
      var creationOldTime = _creationTime;
      Initialize();

      _globalLogger.Info(GetVersionMessage());
      _globalLogger.Info("Продолжение лога от {0}", creationOldTime);
    }

    public void Info(string message, params object[] parameters)
    {
      CheckTime();
      _globalLogger.Info(message, parameters);
    }

    public void Error(string message, params object[] parameters)
    {
      CheckTime();
      _globalLogger.Error(message, parameters);
    }

    public void Warning(string message, params object[] parameters)
    {
      CheckTime();
      _globalLogger.Warn(message, parameters);
    }

    public void Debug(string message, params object[] parameters)
    {
      CheckTime();
      _globalLogger.Debug(message, parameters);
    }

    public void WriteCollapsed(string type, string level, string message, params object[] parameters)
    {
      CheckTime();
      _globalLogger.WriteCollapsed(type, level, message, parameters);
    }

    /// <summary>
    /// Skips CheckTime, so this call never triggers a rollover.
    /// </summary>
    public void Direct(string message)
    {
      _globalLogger.Info(message);
    }

    /// <summary>
    /// Only performs the rollover check.
    /// </summary>
    public void LogMessage(string message)
    {
      CheckTime();
    }

    private void CheckTime()
    {
      lock (this)
      {
        // TimeSpan.Days truncates: after 23h59m it is 0 and nothing happens; after 24h it is 1. A
        // writer created at 10:00 rolls over at the first call from 10:00 the next day onward, not
        // at midnight.
        if ((DateTime.Now - _creationTime).Days < 1)
          return;

        _globalLogger.Info("Превышен лимит записи лога в текущий файл. Переходим на следующий.");
        _globalLogger.Info("Приложение работает с: {0}", GlobalFlagsManager.Instance.SatrtDate);
        var creationOldTime = _creationTime;
        Initialize();

        _globalLogger.Info(GetVersionMessage());
        _globalLogger.Info("Продолжение лога от {0}", creationOldTime);
      }
    }

    private static string GetVersionMessage()
    {
      var assembly = Assembly.GetEntryAssembly();
      // Null when there is no managed entry assembly, and that null is then logged as the message.
      if (assembly == null) return null;

      var name = assembly.GetName();
      return string.Format("Assembly: {0}, Version : {1}", name.Name, name.Version);
    }

    public string GetCurrentLogFile()
    {
      // Reports the current writer's target, or null if there is no writer.
      return _globalLogger?.Target;
    }
  }
}
