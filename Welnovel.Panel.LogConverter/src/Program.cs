/*
 * Command-line entry point that converts one file, or every file directly inside a folder, with a
 * fresh Converter per file and the plugin named by the pluginid argument, printing progress to the
 * console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.LogConverter.Helpers;

namespace Welnovel.Panel.LogConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            EventsLogger.CreateFile = false;
            EventsLogger.AddAuxLogger(new GlobalLogWrapper(3, Guid.NewGuid().ToString("B")));

            var path = CommandLine.Path;
            if (string.IsNullOrEmpty(path))
                return;
            // EnumerateFiles without options lists only the folder's top level, not subfolders.
            var files = !Directory.Exists(path) ? new List<string>{path} : new List<string>(Directory.EnumerateFiles(path));
            foreach (var file in files)
            {
                var converter = new Converter();
                converter.Progress += CommandLine.MultilineOut ? MultiLineProgress : new Action<double>(Progress);
                converter.Convert(file, CommandLine.PluginId);
            }
        }

        private static void Progress(double obj)
        {
            // Moving the cursor back to column 0 makes each update overwrite the previous one on
            // the same line; with /multilineout each value gets its own line instead.
            Console.CursorLeft = 0;
            Console.Write("{0:F2} %", obj);
        }

        private static void MultiLineProgress(double obj)
        {
            Console.WriteLine("{0:F2} %", obj);
        }
    }
}
