/*
 * Routes StaticLog events of the console analyzer into a per-run log writer and remembers whether
 * any error was seen. The constructor picks the writer by the command-line log suffix and
 * subscribes to StaticLog.OnLog, after which StaticLog_OnLog records the last exception and the
 * error flag and forwards the text. Dispose unsubscribes, sweeps the log folders, closes the
 * writer and, if an error was logged, moves the run's file into an ErrorLog folder next to it.
 * ExportLog zips the logs of the current suffix into the temp folder and opens the archive.
 */
using System;
using System.IO;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Logger;

namespace Analytic31Console
{
    public class Analytic31ConsoleLog : IDisposable
    {
        public const string AppFolder = @"Analytic31Console";
        public const string ErrorFolder = @"ErrorLog";
        /// <summary>
        /// Relative path of the error folder, used here for sweeping. The move in Dispose builds
        /// its own ErrorLog path from the log file's directory.
        /// </summary>
        public const string AppErrorFolder = AppFolder + @"\" + ErrorFolder;

        private readonly ILogWriter _log;
        /// <summary>
        /// Makes a second Dispose call do nothing. It is set only after the whole cleanup,
        /// including after a failed move.
        /// </summary>
        private bool _isDisposed;

        public Analytic31ConsoleLog()
        {
            LogId = CommandLine.LogSuffix;
            // An empty suffix is passed as null, so the writer gets no id, and ExportLog then
            // returns without exporting.
            _log = String.IsNullOrEmpty(LogId) ? LogManager.GetLogWriter(AppFolder, null) : LogManager.GetLogWriter(AppFolder, LogId);
            StaticLog.OnLog += StaticLog_OnLog;
        }

        public string LogId
        {
            get; private set;
        }

        public bool HaveErrorMessage { get; private set; }

        public string FileName
        {
            get { return _log.Target; }
        }

        public Exception LastException { get; private set; }

        
        /// <summary>
        /// An exception is recorded and written as an error even when a collapsed group is also
        /// given. Collapsed text is handled next, and only plain messages reach the type switch.
        /// </summary>
        void StaticLog_OnLog(object sender, LogEventArgs args)
        {
            var e = args.Exception;
            if (e != null) {
                LastException = e;
            }

            // The flag only ever turns on. Any type containing Error in any letter case counts, so
            // Panel Error sets it but Info does not.
            if (!HaveErrorMessage && args.Type.IndexOf(@"Error", StringComparison.InvariantCultureIgnoreCase) >= 0) {
                HaveErrorMessage = true;
            }

            if (e != null) {
                _log.Error(e);
                return;
            }

            if (!String.IsNullOrEmpty(args.CollapsedGroup)) {
                _log.WriteCollapsed(args.CollapsedGroup, args.Type, args.Text);
                return;
            }

            switch (args.Type) {
                case @"Info":
                    _log.Info(args.Text);
                    break;
                case @"Error":
                    _log.Error(args.Text);
                    break;
                default:
                    _log.Write(args.Type, args.Text);
                    break;
            }
        }

        
        public void Dispose()
        {
            lock (this) {
                if (_isDisposed) {
                    return;
                }

                // Unsubscribing before the writer is disposed keeps later events from being
                // written to a disposed writer.
                StaticLog.ClearBuffer();
                StaticLog.OnLog -= StaticLog_OnLog;
                LogManager.Sweep(AppFolder, true, 1);
                LogManager.Sweep(AppErrorFolder, true, 365);
                // The path is read before disposal because the move below still needs it once the
                // writer is gone.
                var fileName = _log.Target;
                var d = _log as IDisposable;
                if (d != null) {
                    d.Dispose();
                }

                // Any failure while creating the folder or moving the file is swallowed, so
                // disposal still completes and marks itself done.
                try {
                    if (HaveErrorMessage) {
                        var errorDir = Path.Combine(Path.GetDirectoryName(fileName), ErrorFolder);
                        if (!Directory.Exists(errorDir)) {
                            Directory.CreateDirectory(errorDir);
                        }

                        var newFileName = Path.Combine(errorDir, Path.GetFileName(fileName));
                        var nameNoExt = Path.GetFileNameWithoutExtension(fileName);
                        // Tries the plain name first, then name_1.log up to name_26.log. i starts
                        // at 1 and the loop stops once i reaches 27, so when all 27 names are
                        // taken newFileName ends as name_26.log, which is deleted and replaced.
                        var i = 1;
                        while (File.Exists(newFileName) && i < 27) {
                            newFileName = Path.Combine(errorDir, nameNoExt + @"_" + i++ + @".log");
                        }

                        if (File.Exists(newFileName)) {
                            File.Delete(newFileName);
                        }

                        File.Move(fileName, newFileName);
                    }
                }
                catch (Exception) {}

                _isDisposed = true;
            }
        }





        public void ExportLog()
        {
            try {
                if (String.IsNullOrEmpty(LogId)) {
                    return;
                }

                // For a log file x.log this gives x.zip in the user's temp folder.
                var fileName = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetFileName(FileName), @".zip"));

                LogManager.Export(LogId, fileName);
                Utils.ShowFile(fileName);
            }
            catch (Exception e) {
                StaticLog.Log(e, false);
            }
        }
    }
}
