/*
 * Runs and edits planner extensions through external analytic programs whose paths are read from
 * the registry. Extensions caches the extension list after the first successful read, and
 * UpdateExtensionSettings copies fresh settings files onto the cached entries, matched by Id.
 * RunExtension starts the console program with a parameter string from Planner and waits up to 30
 * seconds. It then scans the console's stdout for marker lines through ParseOutput. EditExtension
 * opens the analytic editor on a worker thread and first kills any editor it started earlier that
 * is still running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Scheduler.AnalyticUtils
{
    /// <summary>
    /// Outcome of RunExtension: either the console's exit code or one of the manager's sentinel
    /// codes, plus the last "#Exception" message and the chromatogram paths flagged "#BadChrom".
    /// </summary>
    public class ExtensionRunResult
    {
        public int ExecutionResult { get; set; }
        public string Message { get; set; }
        public string[] Chromatograms { get; set; }
    }

    public static class AnalyticExtensionManager
    {
        /// <summary>
        /// These sentinel results sit at the very bottom of the int range, apart from the exit
        /// codes a console usually returns.
        /// </summary>
        public const int AnalyticNotInstalled = int.MinValue;
        public const int RunAnalyticFailed = int.MinValue + 1;
        public const int RunAnalyticTimeOutExpired = int.MinValue + 2;

        /// <summary>
        /// Milliseconds RunExtension waits for the console to exit, so 30 seconds.
        /// </summary>
        private const int ProcessWaitTimeOut = 30000;
        private static IEnumerable<PlannerExtension> _extensions;
        /// <summary>
        /// The editor last started by EditExtension, kept so the next call can kill it if it is
        /// still running.
        /// </summary>
        private static System.Diagnostics.Process _editorProcess;

        private static string AnalyticConsolePath
        {
            get { return RegistryHelper.GetValue<string>(@"Software\Welnovel\Analytic31Console", "Path"); }
        }

        private static string AnalyticPath
        {
            get { return RegistryHelper.GetValue<string>(@"Software\Welnovel\Analytic31", "Path"); }
        }

        public static IEnumerable<PlannerExtension> Extensions
        {
            get
            {
                try
                {
                    // A failed read leaves _extensions null, so the next access tries again. After
                    // a successful read the list is never replaced; only its SettingsFiles are
                    // refreshed by UpdateExtensionSettings.
                    return _extensions ?? (_extensions = Planner.GetPlannerExtensionsInfo());
                }
                catch (Exception e)
                {
                    EventsLogger.Error("AnalyticExtensionManager", e);
                }
                return null;
            }
        }

        public static void UpdateExtensionSettings()
        {
            // Pairs each freshly read extension with the cached one of the same Id, and ToArray
            // materialises the pairs before any assignment. New Ids are not added and vanished
            // ones stay cached. _extensions must already be filled, which reading Extensions does.
            foreach (var extension in
                (from newExtension in Planner.GetPlannerExtensionsInfo()
                from oldExtension in _extensions
                where oldExtension.Id == newExtension.Id
                select new { OldExtension = oldExtension, NewExtension = newExtension }).ToArray())
            {
                extension.OldExtension.SettingsFiles = extension.NewExtension.SettingsFiles;
            }
        }

        public static ExtensionRunResult RunExtension(string extensionId, string settings, string[] chromatograms)
        {
            // The result stays AnalyticNotInstalled when the registry path does not point at an
            // existing file.
            var result = new ExtensionRunResult { ExecutionResult = AnalyticNotInstalled };
            if (!File.Exists(AnalyticConsolePath))
                return result;
            try
            {
                // Console output is decoded with the OEM code page of the current UI culture.
                var encoding = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.OEMCodePage);
                var chromatogramsStr = Planner.MakeExtensionParamFile(extensionId, settings, chromatograms);
                var consoleProcess = new System.Diagnostics.Process();
                consoleProcess.StartInfo.FileName = AnalyticConsolePath;
                // The quotes keep a parameter string containing spaces as one value, e.g. a b
                // becomes plannerexecute="a b".
                consoleProcess.StartInfo.Arguments = string.Format("plannerexecute=\"{0}\"", chromatogramsStr);
                consoleProcess.StartInfo.UseShellExecute = false;
                consoleProcess.StartInfo.RedirectStandardOutput = true;
                consoleProcess.StartInfo.CreateNoWindow = true;
                consoleProcess.StartInfo.RedirectStandardError = true;
                consoleProcess.StartInfo.StandardOutputEncoding = encoding;
                consoleProcess.StartInfo.StandardErrorEncoding = encoding;
                var output = new StringBuilder();
                // Only stdout lines reach the buffer, and the null Data that marks the end of the
                // stream is skipped. Stderr is read but has no handler, so its text is dropped.
                consoleProcess.OutputDataReceived += (sender, args) =>
                    {
                        if (args.Data != null)
                            output.AppendLine(args.Data);
                    };
                consoleProcess.Start();
                consoleProcess.BeginOutputReadLine();
                consoleProcess.BeginErrorReadLine();

                // Stdout and stderr are drained while the process runs, so large output cannot
                // fill the pipes before the timeout.
                if (!consoleProcess.WaitForExit(ProcessWaitTimeOut))
                {
                    result.ExecutionResult = RunAnalyticTimeOutExpired;
                    return result;
                }
                // Waits until the redirected output has been read to its end.
                consoleProcess.WaitForExit();
                // ParseOutput never touches ExecutionResult, so the final value is the console's
                // exit code.
                result.ExecutionResult = consoleProcess.ExitCode;
                ParseOutput(output.ToString(), result);
                result.ExecutionResult = consoleProcess.ExitCode;
                // PopupMessage receives the parsed message, which stays null when no "#Exception"
                // line appeared.
                MessageHelper.PopupMessage(result.Message, Ph.P());
                return result;
            }
            catch (Exception e)
            {
                // Any failure while starting or reading the process is logged and reported as
                // RunAnalyticFailed.
                EventsLogger.Error("AnalyticExtensionManager", e);
                result.ExecutionResult = RunAnalyticFailed;
                return result;
            }
        }

        /// <summary>
        /// Each "#Exception" line overwrites Message with that line minus every "#Exception"
        /// occurrence, so the last one wins. Each "#BadChrom" line gives a path with the marker and
        /// "file:" removed and then trimmed, e.g. "#BadChrom file:D:\r1.chr" gives "D:\r1.chr". A
        /// null or empty source returns before Chromatograms is set, leaving it null; otherwise it
        /// becomes an array, empty if no line matched.
        /// </summary>
        private static void ParseOutput(string source, ExtensionRunResult extensionResult)
        {
            if (string.IsNullOrEmpty(source)) return;
            var sr = new StringReader(source);
            string line;
            var chromatograms = new List<string>();
            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("#Exception"))
                    extensionResult.Message = line.Replace("#Exception", "");
                if (line.StartsWith("#BadChrom"))
                    chromatograms.Add(line.Replace("#BadChrom", "").Replace("file:", "").Trim());
            }
            extensionResult.Chromatograms = chromatograms.ToArray();
        }

        public static void EditExtension(string extensionId, string settings)
        {
            // The whole body runs as a queued work item, so the caller is not blocked by the
            // WaitForExit below.
            PanelThreadHelper.QueueUserWorkItem(
                () =>
                    {
                        if (_editorProcess != null && !_editorProcess.HasExited)
                            _editorProcess.Kill();
                        // A missing editor returns quietly, after any previous editor has already
                        // been killed.
                        if (!File.Exists(AnalyticPath))
                            return;
                        // A null settings string falls back to "Sequence" in the ExtensionSettings
                        // argument.
                        _editorProcess = System.Diagnostics.Process.Start(AnalyticPath,
                                                                               string.Format(
                                                                                   "Extension={0} ExtensionSettings=\"{1}\"",
                                                                                   extensionId,
                                                                                   settings ?? "Sequence"));
                        if (_editorProcess == null)
                            return;
                        // Blocks the worker thread until the editor closes; _editorProcess still
                        // holds the exited process afterwards.
                        _editorProcess.WaitForExit();
                    });
        }
    }
}
