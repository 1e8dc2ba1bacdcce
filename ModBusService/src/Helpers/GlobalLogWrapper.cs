/*
 * Wraps a log writer as an auxiliary logger and switches it to a fresh writer once a day or when
 * the retention period changes. Every logging call first runs CheckTime, which locks the instance
 * and checks the writer's age. When the writer is at least a day old, CheckTime replaces it
 * through Initialize and writes continuation lines into the new one. Initialize disposes the
 * previous writer if it is disposable, opens a new one for a folder named after the entry
 * assembly, and queues a background sweep of old logs there.
 */
using System.Threading;

using Welnovel.Logger;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Welnovel.Converter.Logger;

namespace ModBusService.Helpers
{
    internal class GlobalLogWrapper : ILoggerAux
    {
        private ILogWriter _globalLogger;
        private DateTime _creationTime;
        private readonly string _logFolder;
        private int _storeDays = 30;
        public GlobalLogWrapper(int storeDays)
        {
            StoreDays = storeDays;
            // The folder name is the file name of the entry assembly's code base without its
            // extension; a code base ending in "ModBusService.exe" gives "ModBusService".
            _logFolder = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().CodeBase);
            Initialize();
        }
        private void Initialize()
        {
            var disposable = _globalLogger as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            _globalLogger = LogManager.GetLogWriter(_logFolder, null);
            _creationTime = DateTime.Now;

            ThreadPool.QueueUserWorkItem(e =>
            {
                try
                {
                    // The sweep runs on a thread-pool thread and reads the number of days when it
                    // runs. Its exceptions are swallowed, so a failed cleanup does not stop
                    // logging.
                    LogManager.Sweep(_logFolder, false, StoreDays);
                }
                catch
                { }
            });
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
            DateTime oldCreationTime = _creationTime;
            Initialize();
            _globalLogger.Info(GetVersionMessage());
            _globalLogger.Info("Продолжение лога от {0}", oldCreationTime);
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
        /// <summary>
        /// Only triggers the daily switch; the message itself is not written.
        /// </summary>
        public void LogMessage(string message)
        {
            CheckTime();
        }
        private void CheckTime()
        {
            lock (this)
            {
                // TimeSpan.Days counts whole days only, so a writer created 23 hours 59 minutes
                // ago is kept and one created 24 hours ago is replaced.
                if ((DateTime.Now - _creationTime).Days < 1)
                {
                    return;
                }
                _globalLogger.Info("Превышен лимит записи лога в текущий файл. Переходим на следующий.");
                DateTime oldCreationTime = _creationTime;
                Initialize();
                _globalLogger.Info(GetVersionMessage());
                _globalLogger.Info("Продолжение лога от {0}", oldCreationTime);
            }
        }
        private static string GetVersionMessage()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                return null;
            }
            AssemblyName myAssemblyName = assembly.GetName();
            return string.Format("Assembly: {0}, Version : {1}", myAssemblyName.Name, myAssemblyName.Version);
        }
    }
}
