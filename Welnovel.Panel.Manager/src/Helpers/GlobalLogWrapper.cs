/*
 * Wraps a LogManager log writer as an auxiliary logger and moves to a new writer once the current
 * one is at least a day old. Every logging method first calls CheckTime under a lock on the
 * instance. When the writer is too old, CheckTime disposes it, gets a new writer for the same
 * folder name, and writes the assembly version and the previous creation time into the new log.
 * Each Initialize also queues a background sweep that removes logs older than StoreDays.
 * ChangeStoreDays forces the same rollover at once.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Logger;

namespace Welnovel.Panel.Manager.Helpers
{
    internal class GlobalLogWrapper : ILoggerAux
    {
        /// <summary>
        /// Replaced on every rollover, so callers must always go through this field and never keep
        /// the writer.
        /// </summary>
        private ILogWriter _globalLogger;
        /// <summary>
        /// Start time of the current writer; CheckTime compares against it to decide on a rollover.
        /// </summary>
        private DateTime _creationTime;
        private readonly string _logFolder;
        private int _storeDays = 30;

        public GlobalLogWrapper(int storeDays)
        {
            StoreDays = storeDays;
            // The log folder name is the entry assembly's file name without extension, for example
            // a code base ending in "App.exe" gives "App".
            _logFolder = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().CodeBase);
            Initialize();
        }

        private void Initialize()
        {
            // On the first call the writer is still null, so nothing is disposed.
            var disposable = _globalLogger as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _globalLogger = LogManager.GetLogWriter(_logFolder);
            _creationTime = DateTime.Now;
#pragma warning disable 168
            // The sweep runs on the thread pool so that construction and rollover do not wait for
            // old files to be deleted.
            ThreadPool.QueueUserWorkItem(e =>
            {
                try
                {
                    // Exceptions are swallowed because an unhandled exception on a pool thread
                    // would end the process.
                    LogManager.Sweep(_logFolder, false, StoreDays);
                }
                catch { }
            });
#pragma warning restore 168
        }

        private int StoreDays
        {
            get { return _storeDays; }
            set { _storeDays = value; }
        }

        public void ChangeStoreDays(int storeDays)
        {
            _globalLogger.Info("Изменены условия хранения логов. Переход на новый файл.");
            StoreDays = storeDays;
            // The old creation time is captured before Initialize resets it, so the new log can
            // name the time the previous log started.
            var dt = _creationTime;
            Initialize();
            _globalLogger.Info(GetVersionMessage());
            _globalLogger.Info("Продолжение лога от {0}", dt);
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

        public void LogMessage(string message)
        {
            CheckTime();
        }

        private void CheckTime()
        {
            // The lock keeps two threads from both seeing an old writer and rotating twice.
            lock (this)
            {
                // Only whole days count. At 23h59m the value is 0 and logging continues in the
                // same file; at 24h it is 1 and the writer is replaced.
                if ((DateTime.Now - _creationTime).Days < 1)
                {
                    return;
                }
                _globalLogger.Info("Превышен лимит записи лога в текущий файл. Переходим на следующий.");
                var dt = _creationTime;
                Initialize();
                _globalLogger.Info(GetVersionMessage());
                _globalLogger.Info("Продолжение лога от {0}", dt);
            }
        }

        /// <summary>
        /// Returns null when there is no entry assembly, and the null is then logged as the version
        /// line.
        /// </summary>
        private static string GetVersionMessage()
        {
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                return null;
            }
            var name = assembly.GetName();
            return string.Format("Assembly: {0}, Version : {1}", name.Name, name.Version);
        }
    }
}
