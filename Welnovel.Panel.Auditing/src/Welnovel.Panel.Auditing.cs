/*
 * Writes audit journal entries to text files under a Panel folder below Analytic3DataPath.Root,
 * one file per instrument serial or per sequence profile. AuditPathHelper builds the paths, and
 * InstrumentAudit and TaskManagerAudit each keep one static target file and one exception
 * callback, set by their Init method. Until Init runs the target is null and every entry is
 * dropped without error. Each logging method formats its message and passes it with a
 * JournalAction to WelnovelJournal.AddToJournal, and failures of that write go to the callback
 * instead of the caller.
 */
using System;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Project.Helpers;
using Welnovel.GLPLibrary;
using Analytic3DataPath = Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath;

namespace Welnovel.Panel.Auditing
{
    internal static class AuditPathHelper
    {
        private const string AuditFolder = "Panel";
        private const string AuditExtension = ".txt";
        private const string InstrumentsFolder = "Instruments";
        private const string TaskManagerFolder = "Sequences";

        public static string GetInstrumentFile(string serial)
        {
            // The serial is used as given, so serial "A1" gives Root\Panel\Instruments\A1.txt.
            return Path.Combine(Analytic3DataPath.Root, AuditFolder, InstrumentsFolder, serial + AuditExtension);
        }

        public static string GetSchedulerFile(string profileName)
        {
            // Profile names are cleaned first, so on Windows "Run: 1" gives
            // Root\Panel\Sequences\Run 1.txt.
            return Path.Combine(Analytic3DataPath.Root, AuditFolder, TaskManagerFolder, CorrectFileName(profileName) + AuditExtension);
        }

        public static string CorrectFileName(string fileName)
        {
            // Folds over every invalid file-name and path character plus the double quote, and
            // each Replace removes all occurrences of one character; a name made only of such
            // characters becomes empty and yields just ".txt".
            return Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).Concat(new[] { '"' }).Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }
    }

    public static class InstrumentAudit
    {
        /// <summary>
        /// Null means no journal target, so logging does nothing.
        /// </summary>
        private static string _file = null;
        /// <summary>
        /// By default exceptions from journal writes are swallowed.
        /// </summary>
        private static Action<Exception> _onException = exception => { };

        /// <summary>
        /// State is static, so a later call redirects every following entry of the whole process to
        /// the new serial's file.
        /// </summary>
        public static void InitInstrument(string serial, Action<Exception> onException)
        {
            _file = AuditPathHelper.GetInstrumentFile(serial);
            _onException = onException;
        }

        private static void AddToJournal(string text, JournalAction action)
        {
            try
            {
                // Skips the write if InitInstrument was never called.
                if (string.IsNullOrEmpty(_file))
                {
                    return;
                }

                WelnovelJournal.AddToJournal(_file, text, action, string.Empty);
            }
            catch (Exception ex)
            {
                _onException(ex);
            }
        }

        public static void Error(string text, params object[] @params)
        {
            // string.Format runs before the try in AddToJournal, so a bad format string or
            // argument count throws to the caller.
            AddToJournal(string.Format(text, @params), JournalAction.Error);
        }

        public static void Added(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Added);
        }

        public static void Changed(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Changed);
        }

        public static void Start(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Start);
        }

        public static void Stop(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Stop);
        }
    }

    public static class TaskManagerAudit
    {
        private static string _file = null;
        private static Action<Exception> _onException = exception => { };

        /// <summary>
        /// Same pattern as InstrumentAudit, but the file is keyed by a cleaned profile name and the
        /// state is separate.
        /// </summary>
        public static void InitProfile(string name, Action<Exception> onException)
        {
            _file = AuditPathHelper.GetSchedulerFile(name);
            _onException = onException;
        }

        private static void AddToJournal(string text, JournalAction action)
        {
            try
            {
                if (string.IsNullOrEmpty(_file))
                {
                    return;
                }

                WelnovelJournal.AddToJournal(_file, text, action, string.Empty);
            }
            catch (Exception ex)
            {
                _onException(ex);
            }
        }

        public static void Error(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Error);
        }

        public static void Added(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Added);
        }

        public static void Changed(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Changed);
        }

        public static void Start(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Start);
        }

        public static void Stop(string text, params object[] @params)
        {
            AddToJournal(string.Format(text, @params), JournalAction.Stop);
        }
    }
}
