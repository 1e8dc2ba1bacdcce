/*
 * Collects the program's log output: each message is stamped with time, level and owner, appended
 * to a per-run file under the common application data folder, and copied to the registered aux
 * loggers; errors and infos are also raised as static events. All static helpers route through one
 * private instance, and constructing that instance queues archiving of earlier logs. The file is
 * created lazily on the first write and named by its start time. Nearly every path swallows
 * exceptions so that logging does not fail the caller, and Clean removes old files from the same
 * folder in the background.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Welnovel.Converter.Logger
{
    public delegate void EventsLoggerEventHandler(object sender, string message);

    public class EventsLogger
    {
        /// <summary>
        /// The single instance behind every static helper. Its constructor queues
        /// LogZipper.ZipLogs, so archiving of earlier logs starts when the type is initialized.
        /// </summary>
        private static readonly EventsLogger SelfInstance = new EventsLogger();

        public const string LogExtension = ".log";
        private const string DateFormat = "dd.MM.yyyy HH:mm:ss.ff";
        private const string FileDateFormat = "yyyy-MM-dd HH-mm-ss";

        [Obsolete]
        public static EventsLogger Current
        {
            get { return SelfInstance; }
        }

        private readonly List<ILoggerAux> _auxLoggers = new List<ILoggerAux>();
        /// <summary>
        /// Stays null until the first AddLog call with CreateFile set. If creation fails it stays
        /// null and is tried again on the next message.
        /// </summary>
        private StreamWriter _logFile;
        private static string _name;
        /// <summary>
        /// Guards creation of _logFile and every write to it.
        /// </summary>
        private object _sync = new object();
        private static bool _createFile = true;

        /// <summary>
        /// When false, AddLog returns at once, so no file is created or written; aux loggers and
        /// the OnError/OnInfo events still receive messages.
        /// </summary>
        public static bool CreateFile
        {
            get { return _createFile; }
            set { _createFile = value; }
        }

        private EventsLogger()
        {
            LogZipper.ZipLogs();
        }

        /// <summary>
        /// Runs on the thread pool and deletes every file in the log folder, whatever its
        /// extension, including zip archives, whose creation time is earlier than now minus days.
        /// For example, days = 7 removes files created more than a week ago, and days = 0 removes
        /// anything created before the call. Failures on single files and on the whole run are
        /// ignored.
        /// </summary>
        public static void Clean(int days)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    string logfolder = GetLogFolder();
                    if (!Directory.Exists(logfolder))
                    {
                        return;
                    }

                    DateTime criticalDate = DateTime.Now.AddDays(-days);

                    foreach (string file in Directory.EnumerateFiles(logfolder)
                        .Where(f => new FileInfo(f).CreationTime < criticalDate))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            });
        }

        public static void AddAuxLogger(ILoggerAux logger)
        {
            // Removing first keeps a logger listed once and moves a re-added one to the end; the
            // new logger is then sent the version line at once.
            SelfInstance._auxLoggers.Remove(logger);
            SelfInstance._auxLoggers.Add(logger);
            logger.Info(GetVersionMessage());
        }

        public static void VersionMessage()
        {
            foreach (ILoggerAux auxLogger in SelfInstance._auxLoggers)
            {
                auxLogger.Info(GetVersionMessage());
            }
        }

        private static string Name
        {
            get { return _name ?? (_name = GetName()); }
        }

        /// <summary>
        /// CodeBase is a URI string, and GetFileNameWithoutExtension keeps its last segment, so a
        /// path ending in "Conv.exe" yields "Conv". Without an entry assembly, "DefaultName" is
        /// used.
        /// </summary>
        private static string GetName()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            var programIdentifier = "DefaultName";

            if (entryAssembly != null)
            {
                programIdentifier = Path.GetFileNameWithoutExtension(entryAssembly.GetName().CodeBase);
            }

            return programIdentifier;
        }

        public static string GetVersionMessage()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            if (entryAssembly == null)
            {
                // With no entry assembly there is no version line, and callers then pass null on
                // to the file and the aux loggers.
                return null;
            }

            AssemblyName assemblyName = entryAssembly.GetName();

            return string.Format("Assembly: {0}, Version : {1}", assemblyName.Name, assemblyName.Version);
        }

        /// <summary>
        /// Full path of the file being written; it is set by CreateLogFile and is null before that.
        /// LogZipper skips this path.
        /// </summary>
        public static string LogFileName { get; private set; }

        public static string Prefix { get; set; }

        /// <summary>
        /// Plain concatenation with backslashes gives
        /// "&lt;CommonApplicationData&gt;\Welnovel\&lt;Name&gt;\" with a trailing separator, which
        /// the Path.Combine calls in CreateLogFileName rely on.
        /// </summary>
        public static string GetLogFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                   string.Format("\\Welnovel\\{0}\\", Name);
        }


        #region Logging Trace Message

        /// <summary>
        /// On the first write the file is opened and the version line is logged through Info. That
        /// call re-enters AddLog on the same thread, which Monitor allows, and finds _logFile
        /// already set, so the version line is written before the message that triggered creation.
        /// </summary>
        private void AddLog(string logMessage)
        {
            if (!CreateFile)
            {
                return;
            }
            lock (_sync)
            {
                try
                {
                    if (_logFile == null)
                    {
                        _logFile = CreateLogFile();

                        if (_logFile != null)
                        {
                            Info(this, GetVersionMessage());
                        }
                    }

                    if (_logFile == null)
                    {
                        return;
                    }

                    var thread = Thread.CurrentThread;

                    // Each line is prefixed with the thread name, or the managed thread id when
                    // the name is empty, for example "[7] ".
                    logMessage =
                        string.Format("[{0}] ",
                            string.IsNullOrEmpty(thread.Name)
                                ? thread.ManagedThreadId.ToString(CultureInfo.InvariantCulture)
                                : thread.Name) + logMessage;

                    _logFile.WriteLine(logMessage);
                    // Flushing every line keeps the file complete up to the last message if the
                    // process ends abruptly.
                    _logFile.Flush();
                    Debugger.Log(0, "Logger", logMessage);
                }
                catch
                {
                }
            }
        }


        private StreamWriter CreateLogFile()
        {
            try
            {
                string dir = GetLogFolder();
                Directory.CreateDirectory(dir);

                var now = DateTime.Now;
                string logName;

                // Names have one-second resolution, so a clash is resolved by stepping the
                // timestamp forward a second until free. Under a debugger the name is fixed, so an
                // existing file is overwritten instead.
                while (File.Exists(logName = CreateLogFileName(dir, now)) && !Debugger.IsAttached)
                {
                    now = now.AddSeconds(1);
                }

                LogFileName = logName;
                // File.CreateText overwrites an existing file, which happens only in the debugger
                // case.
                return File.CreateText(LogFileName);
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Normal runs get "yyyy-MM-dd HH-mm-ss.log" from the start time; under a debugger the
        /// fixed name "Debugging - &lt;Name&gt;.log" is reused on every run.
        /// </summary>
        private string CreateLogFileName(string dir, DateTime dateTime)
        {
            return Debugger.IsAttached ?
                Path.Combine(dir, "Debugging - "+Name+LogExtension)
                : Path.Combine(dir, dateTime.ToString(FileDateFormat) + LogExtension);
        }


        public void ErrorMessage(string owner, string message)
        {
            // The format indices put the owner inside the level tag and the message last: "[ time
            // ] - [ ERROR owner ] : message". The line goes to the file, then to the aux loggers,
            // then to OnError.
            string logMessage = string.Format("[ {0} ] - [ ERROR {2} ] : {1}", DateTime.Now.ToString(DateFormat), message, owner);

            AddLog(logMessage);
            ProcessExternalLoggers(aux => aux.Error("[{0}] {1}", owner, message));
            InvokeOnError(logMessage);
        }

        public void WarningMessage(string owner, string message)
        {
            string logMessage = string.Format("[ {0} ] - [ WARNING {2} ] : {1}",
                DateTime.Now.ToString(DateFormat),
                message,
                owner);

            AddLog(logMessage);
            // Warnings reach the file and the aux loggers but raise no event.
            ProcessExternalLoggers(aux => aux.Warning("[{0}] {1}", owner, message));
        }

        public void WarningMessage(object owner, Exception exception, string mesasge, bool isOnlyInDebugMode = false)
        {
            if (owner == null)
            {
                owner = "Unknown owner";
            }

            string exp = exception == null ? "" : exception.ToString();
            // The exception text comes first, then a newline, then the message. A null exception
            // leaves just the separator before the message.
            string message = string.Format("{0} \n {1}", exp, mesasge);

            WarningMessage(owner.ToString(), message);
        }
        public void WarningMessage(object owner, string message)
        {
            if (owner == null)
            {
                owner = "Unknown owner";
            }

            WarningMessage(owner.ToString(), message);
        }


        public void InfoMessage(string owner, string message)
        {
            string logMessage = string.Format("[ {0} ] - [ INFO {2} ] : {1}", DateTime.Now.ToString(DateFormat), message, owner);

            AddLog(logMessage);
            // Unlike errors, OnInfo is raised before the aux loggers are called.
            InvokeOnInfo(logMessage);
            ProcessExternalLoggers(aux => aux.Info("[{0}] {1}", owner, message));
        }

        /// <summary>
        /// Each aux logger is called in isolation, so one that throws does not stop the rest. Aux
        /// loggers receive "[{0}] {1}" with owner and message as parameters, without the timestamp.
        /// </summary>
        private void ProcessExternalLoggers(Action<ILoggerAux> action)
        {
            foreach (ILoggerAux aux in _auxLoggers)
            {
                try
                {
                    action(aux);
                }
                catch
                {
                }
            }
        }

        public void ErrorMessage(object owner, Exception exception, string mesasge, bool isOnlyInDebugMode = false)
        {
            if (owner == null)
            {
                owner = "Unknown owner";
            }

            string exp = exception == null ? string.Empty : exception.ToString();
            string message = string.Format("{0} \n {1}", exp, mesasge);

            ErrorMessage(owner.ToString(), message);
        }


        public void DebugMessage(object owner, string message)
        {
            DebugMessage(owner, () => message);
        }

        /// <summary>
        /// The getter runs on every call, since no level is filtered. Its exceptions reach the
        /// caller of this instance method and are caught only by the static Debug helpers. A null
        /// owner formats as an empty string.
        /// </summary>
        public void DebugMessage(object owner, Func<string> messageGetter)
        {
            string message = messageGetter();

            string logMessage = string.Format("[ {0} ] - [ DEBUG {2} ] : {1}"
                , DateTime.Now.ToString(DateFormat)
                , message
                , owner);

            AddLog(logMessage);
            ProcessExternalLoggers(aux => aux.Debug("[{0}] {1}", owner, message));
        }

        public void CollapsedMessage(string type, string level, string message, object[] parameters)
        {
        }

        /// <summary>
        /// The text goes to the file with only the thread prefix, with no timestamp or level. Only
        /// aux loggers implementing IDirectLoggerAux receive it, and exceptions from them are not
        /// caught here or in Direct.
        /// </summary>
        private void DirectMessage(string message)
        {
            AddLog(message);

            foreach (var loggerAux in _auxLoggers.OfType<IDirectLoggerAux>())
            {
                loggerAux.Direct(message);
            }
        }

        public void InfoMessage(object owner, string message)
        {
            if (owner == null)
            {
                owner = "Unknown owner";
            }

            InfoMessage(owner.ToString(), message);
        }


        public static event EventsLoggerEventHandler OnError;

        private void InvokeOnError(string message)
        {
            try
            {
                // Copying to a local keeps a concurrent unsubscribe between the null check and the
                // call from causing a null invocation. An exception from one handler stops the
                // later ones and is swallowed.
                EventsLoggerEventHandler eh = OnError;
                if (eh != null)
                {
                    eh(this, message);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Static, so subscribers receive every info line with the single instance as sender.
        /// </summary>
        public static event EventsLoggerEventHandler OnInfo;

        private void InvokeOnInfo(string message)
        {
            try
            {
                EventsLoggerEventHandler eh = OnInfo;
                if (eh != null)
                {
                    eh(this, message);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Static Helper methods

        /// <summary>
        /// With no parameters the message is used verbatim, so braces in it are not read as format
        /// items. Otherwise string.Format applies, and any exception it throws, such as a
        /// FormatException from a mismatched format string, is swallowed together with the entry.
        /// </summary>
        public static void Error(object owner, Exception exception, string message, params object[] parameters)
        {
            try
            {
                SelfInstance.ErrorMessage(owner, exception, parameters.Length == 0 ? message : string.Format(message, parameters), false);
            }
            catch
            {
                // ignored
            }
        }

        public static void Error(object owner, Exception exception)
        {
            Error(owner, exception, string.Empty);
        }

        public static void Warning(object owner, Exception exception, string message, params object[] parameters)
        {
            try
            {
                SelfInstance.WarningMessage(owner, exception, parameters.Length == 0 ? message : string.Format(message, parameters), false);
            }
            catch
            {
                // ignored
            }
        }

        public static void Warning(object owner, string message)
        {
            try
            {
                SelfInstance.WarningMessage(owner, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Info(object owner, string message, params object[] parameters)
        {
            try
            {
                SelfInstance.InfoMessage(owner, parameters.Length == 0 ? message : string.Format(message, parameters));
            }
            catch
            {
                // ignored
            }
        }

        public static void Debug(object owner, string message, params object[] parameters)
        {
            try
            {
                SelfInstance.DebugMessage(owner, parameters.Length == 0 ? message : string.Format(message, parameters));
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The getter is still invoked on every call, but an exception it throws is swallowed here.
        /// </summary>
        public static void Debug(object owner, Func<string> messageGetter)
        {
            try
            {
                SelfInstance.DebugMessage(owner, messageGetter);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Unlike the other helpers, Direct has no try/catch, so failures from direct aux loggers
        /// reach the caller.
        /// </summary>
        public static void Direct(string message)
        {
            SelfInstance.DirectMessage(message);
        }

        #endregion
    }


    /// <summary>
    /// Receives a format string and parameters rather than a finished line, so each implementation
    /// applies its own formatting and timestamps.
    /// </summary>
    public interface ILoggerAux
    {
        void Info(string message, params object[] parameters);
        void Error(string message, params object[] parameters);
        void Warning(string message, params object[] parameters);
        void Debug(string message, params object[] parameters);
    }

    /// <summary>
    /// Adds a channel for raw text sent through EventsLogger.Direct.
    /// </summary>
    public interface IDirectLoggerAux : ILoggerAux
    {
        void Direct(string message);
    }
}
