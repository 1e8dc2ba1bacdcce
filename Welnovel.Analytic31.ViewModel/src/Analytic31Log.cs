/*
 * Sends every message raised through StaticLog to a file log writer and, on disposal, tidies up
 * and keeps error logs. The constructor picks the writer from the command-line log suffix,
 * subscribes to StaticLog.OnLog and can route converter messages back through AuxLogger. Each
 * message updates LastException and the error flag, then goes to the writer as an exception, a
 * collapsed group or a typed line. Dispose must run in order: clear the buffer and unsubscribe,
 * sweep old logs, read the file path, close the writer, and then, if any error was seen, move the
 * file into the ErrorLog subfolder.
 */
using System;
using System.IO;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Logger;

namespace Welnovel.Analytic31.ViewModel
{
    public class Analytic31Log : IDisposable
    {
        public const string AppFolder = "Analytic31";
        public const string ErrorFolder = "ErrorLog";

        /// <summary>
        /// Relative path "Analytic31\ErrorLog"; it is swept with a much longer keep period than the
        /// main folder.
        /// </summary>
        public const string AppErrorFolder = AppFolder + "\\" + ErrorFolder;

        private readonly ILogWriter _log;
        private bool _isDisposed;

        public Analytic31Log()
        {
            LogId = CommandLine.LogSuffix;

            // A null or empty suffix gives a writer named only by the app folder; otherwise the
            // suffix is passed as the log id, which ExportLog later needs.
            _log = string.IsNullOrEmpty(LogId) ? LogManager.GetLogWriter(AppFolder) : LogManager.GetLogWriter(AppFolder, LogId);
            // The handler is removed only in Dispose, so an instance that is never disposed stays
            // attached to the static event.
            StaticLog.OnLog += StaticLog_OnLog;

            if (CommandLine.AuxLog)
            {
                // Converter messages come back through StaticLog with a prefix, so they reach this
                // same handler and file.
                Converter.Logger.EventsLogger.AddAuxLogger(new AuxLogger());
                Converter.Logger.EventsLogger.Info(this, "Лог конвертера подключен");
            }
        }

        public string LogId { get; private set; }
        public bool HaveErrorMessage { get; private set; }
        public string FileName { get { return _log.Target; } }
        public Exception LastException { get; private set; }

        private void StaticLog_OnLog(object sender, LogEventArgs args)
        {
            var ex = args.Exception;
            if (ex != null)
            {
                LastException = ex;
            }

            // This is a case-insensitive substring test, so a type such as "error" or
            // "WarningError" also sets the flag; once set it never resets, and Dispose uses it.
            if (!HaveErrorMessage && args.Type.IndexOf("Error", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                HaveErrorMessage = true;
            }

            // An exception wins: the text and the collapsed group are ignored when one is present.
            if (ex != null)
            {
                _log.Error(ex);
                return;
            }

            if (!string.IsNullOrEmpty(args.CollapsedGroup))
            {
                _log.WriteCollapsed(args.CollapsedGroup, args.Type, args.Text);
                return;
            }

            // The match is exact and case-sensitive, so a type such as "error" goes to Write with
            // its type unchanged.
            switch (args.Type)
            {
                case "Info":
                    _log.Info(args.Text);
                    break;
                case "Error":
                    _log.Error(args.Text);
                    break;
                default:
                    _log.Write(args.Type, args.Text);
                    break;
            }
        }

        public void Dispose()
        {
            // Cleanup runs under the instance lock, so a second call that comes after a finished
            // dispose returns at once.
            lock (this)
            {
                if (_isDisposed) return;

                // очищаем весь ранее накопленный буфер всех логов
                StaticLog.ClearBuffer();
                // отменяем подписку на события для сохранения сообщений лога
                StaticLog.OnLog -= StaticLog_OnLog;

                // удаляем старые лог файлы
                LogManager.Sweep(AppFolder, true, 7);
                // error logs via 365 days
                LogManager.Sweep(AppErrorFolder, true, 365);

                // останавливаем запись сообщений лога
                var fileName = _log.Target;
                // The writer is closed only if it implements IDisposable; closing it before
                // File.Move releases the file.
                var disposable = _log as IDisposable;
                disposable?.Dispose();

                // Any failure while moving is swallowed, so _isDisposed is still set.
                try
                {
                    // при наличии ошибок переносим все лога в папку ErrorLog для сохранения
                    if (HaveErrorMessage)
                    {
                        var folder = Path.Combine(Path.GetDirectoryName(fileName), ErrorFolder);
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        var filePath = Path.Combine(folder, Path.GetFileName(fileName));
                        var name = Path.GetFileNameWithoutExtension(fileName);

                        // If "name.log" already exists in ErrorLog, the loop tries name_1.log up
                        // to name_26.log; once i reaches 27 it stops, and name_26.log is deleted
                        // and replaced.
                        var i = 1;

                        while (File.Exists(filePath) && i < 27)
                            filePath = Path.Combine(folder, name + "_" + (i++) + ".log");
                        
                        if (File.Exists(filePath)) File.Delete(filePath);
                        File.Move(fileName, filePath);
                    }
                }
                catch (Exception) { }

                _isDisposed = true;
            }
        }

        public void ExportLog()
        {
            try
            {
                // Without a log id nothing is exported, e.g. "abc.log" with id set yields
                // "<temp>\abc.zip", which is then opened.
                if(string.IsNullOrEmpty(LogId)) return;
                var tpath = Path.GetTempPath();
                var logFileName = Path.GetFileName(FileName);
                var zipFileName = Path.ChangeExtension(logFileName, ".zip");
                var srcFile = Path.Combine(tpath, zipFileName);
                LogManager.Export(LogId, srcFile);
                Utils.ShowFile(srcFile);
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex);
            }
        }
    }
}
