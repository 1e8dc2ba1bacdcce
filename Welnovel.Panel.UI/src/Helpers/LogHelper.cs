/*
 * Opens log material outside the panel: Explorer windows for a log file or folder, a zipped export
 * of the logs, and the separate log viewer program. Each public method queues its work through
 * PanelThreadHelper.QueueUserWorkItem and returns at once, so the caller never waits for the
 * result or learns of a failure. Exceptions inside the queued work are caught and passed to
 * EventsLogger with a fixed identifier rather than rethrown. ExportLog chains into ShowLogFile to
 * reveal the archive it just wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Logger;

namespace Welnovel.Panel.UI.Helpers
{
    static class LogHelper
    {
        public static void ShowLogFile(string file)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    // Explorer's /select switch opens a new window with the given file
                    // highlighted, and the quotes keep paths with spaces intact.
                    var psi = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Normal,
                        FileName = "explorer",
                        Arguments = string.Format("/n, /select, \"{0}\"", file)
                    };

                    var p = new Process { StartInfo = psi };

                    p.Start();
                }
                catch (Exception e)
                {
                    EventsLogger.Error("LogHelper", e, "{73F7BCA2-6136-4258-81AA-6B3667453C6D}");
                }
            });
        }

        public static void ShowLogFolder(string folder)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    // This is the same launch as ShowLogFile but without /select, so Explorer
                    // simply opens the folder.
                    var psi = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Normal,
                        FileName = "explorer",
                        Arguments = string.Format("/n, \"{0}\"", folder)
                    };

                    var p = new Process { StartInfo = psi };

                    p.Start();
                }
                catch (Exception e)
                {
                    EventsLogger.Error("LogHelper", e, "{a179f952-4d56-4465-aa02-ee3f6f750753}");
                }
            });
        }

        public static void ExportLog(string file, string suffix)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    // Only the file name of the argument is used, with its extension swapped and
                    // placed in the temp folder, e.g. C:\logs\panel.log gives <temp>\panel.zip.
                    var temp = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetFileName(file), ".zip"));
                    LogManager.Export(suffix, temp);
                    // ShowLogFile queues a separate work item to reveal the finished archive.
                    ShowLogFile(temp);
                }
                catch (Exception e)
                {
                    EventsLogger.Error("LogHelper", e, "{025C6485-468D-4A0E-85D6-87AAAE29C431}");
                }
            });
        }

        public static void ShowLogViewer(string suffix, bool onlyPanel)
        {
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                try
                {
                    var entryAssembly = Assembly.GetEntryAssembly();

                    // The viewer is looked for beside the entry assembly, and if the directory is
                    // null the empty fallback leaves a bare relative file name.
                    var viewer = Path.Combine(Path.GetDirectoryName(entryAssembly.Location) ?? "", "Welnovel.LogViewer.exe");
                    var p = new Process();

                    var psi = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Normal,
                        FileName = viewer,
                        Arguments = onlyPanel
                            ? string.Format("/Sources={0} /Suffix={1}", entryAssembly.GetName().Name, suffix)
                            : string.Format("/Sources={0}|Analytic3\\FullLog|MSD /Suffix={1}", entryAssembly.GetName().Name, suffix)
                    };

                    p.StartInfo = psi;
                    p.Start();
                }
                catch (Exception e)
                {
                    EventsLogger.Error("LogHelper", e, "{037BE1B3-1BBA-4AA3-A7A4-5F86196359C2}");
                }
            });
        }
    }
}
