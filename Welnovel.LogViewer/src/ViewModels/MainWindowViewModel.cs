/*
 * Drives the main log window. It holds the search settings and a pagination object, keeps the list
 * of log sources with their selection flags, and exposes commands that load, search, filter,
 * export, import and mail log entries through LogManager. Refresh and filter commands pass their
 * results through SetLogEntries into Pagination.AllItems. A handler set up in the constructor then
 * copies the current page into LogEntries, which the view shows. Loads are wrapped in
 * PreserveSelectedLogEntry so the selection survives a reload. The constructor reads command-line
 * keys to choose the initial dates, sources and load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Diagnostics;
using System.IO;
using Welnovel.Logger;
using Welnovel.LogViewer.Helpers;
using Welnovel.LogViewer.Models;
using System.Windows.Input;

namespace Welnovel.LogViewer.ViewModels
{
    public class MainWindowViewModel : NotifyPropertyChanged
    {
        #region View Model Objects
        /// <summary>
        /// Settings object
        /// </summary>
        private readonly Settings _settings = new Settings();

        /// <summary>
        /// Settings object
        /// </summary>
        public Settings Settings { get { return _settings; } }


        /// <summary>
        /// Pagination object
        /// </summary>
        private readonly Pagination<LogEntry> _pagination = new Pagination<LogEntry>(100000);

        /// <summary>
        /// Pagination object
        /// </summary>
        public Pagination<LogEntry> Pagination { get { return _pagination; } }
        #endregion

        #region Log Sources
        /// <summary>
        /// Backing store for log source names
        /// </summary>
        private IList<SelectableObject<string>> _logSourceNames;

        /// <summary>
        /// Property includes all the log source names with the selected flags
        /// </summary>
        public IList<SelectableObject<string>> LogSourceNames
        {
            get { return _logSourceNames; }
            // Assigning null rebuilds the list from LogManager.Sources and carries over selections
            // by name; a non-null list is stored unchanged.
            internal set
            {
                // Update list of log source names
                if (value == null)
                {
                    // ToArray fixes the wrapper objects, so IsSelected flags stay on the same
                    // instances; a deferred query would create fresh, unselected wrappers on each
                    // enumeration.
                    value = (from s in LogManager.Sources
                             select new SelectableObject<string>(s)).ToArray();

                    // On the first build there is no old list, so every source starts unselected.
                    if (LogSourceNames != null)
                    {
                        foreach (var sourceName in value)
                        {
                            var tempName = sourceName;
                            sourceName.IsSelected = LogSourceNames.Any((oldObj) =>
                            {
                                // A source stays selected only if the old list had a selected
                                // entry with the same name. Example: old [A selected, B] with
                                // sources now A, B, C gives A selected, B and C unselected.
                                return tempName.Object == oldObj.Object && oldObj.IsSelected;
                            });
                        }

                    }
                }

                SetProperty(ref _logSourceNames, value);
            }
        }

        /// <summary>
        /// Property includes all the selected log source names
        /// </summary>
        private IEnumerable<string> SelectedLogSourceNames
        {
            get
            {
                // A deferred query, re-read on every enumeration, so CanExecute checks always see
                // the current flags; LogSourceNames must already be set, which the constructor
                // does first.
                return from o in LogSourceNames
                       where o.IsSelected
                       select o.Object;
            }
        }
        #endregion

        #region Log Entries
        /// <summary>
        /// Backing store for log entries
        /// </summary>
        private IList<LogEntry> _logEntries;

        /// <summary>
        /// Log entries
        /// </summary>
        public IList<LogEntry> LogEntries
        {
            get { return _logEntries; }
            // Null becomes an empty array, so the Any, Count and IndexOf calls elsewhere never see
            // null.
            private set { SetProperty(ref _logEntries, value ?? new LogEntry[0]); }
        }

        /// <summary>
        /// Updates 'LogEntries' property to show given entries
        /// </summary>
        /// <param name="logEntries"></param>
        private void SetLogEntries(IEnumerable<LogEntry> logEntries)
        {
            // Source names are rebuilt with their selections kept on every load. LogEntries itself
            // changes only through the Pagination.PropertyChanged handler added in the
            // constructor.
            LogSourceNames = null;
            Pagination.AllItems = logEntries;
        }
        #endregion

        #region Selected Log Entry
        /// <summary>
        /// Selected log entry
        /// </summary>
        private LogEntry _selectedLogEntry;

        /// <summary>
        /// Selected log entry
        /// </summary>
        public LogEntry SelectedLogEntry
        {
            get { return _selectedLogEntry; }
            set { SetProperty(ref _selectedLogEntry, value); }
        }

        /// <summary>
        /// Invokes 'action' and tries to find the most similar log entry to the selected one
        /// </summary>
        /// <param name="action"></param>
        private void PreserveSelectedLogEntry(Action action)
        {
            // An index of -1 and a null date mean there is no selection to restore.
            int selectedIndex = -1;
            string selectedDate = null;
            if (SelectedLogEntry != null)
            {
                // The index refers to the current page, and DateTime is compared as a string.
                selectedIndex = LogEntries.IndexOf(SelectedLogEntry);
                selectedDate = SelectedLogEntry.DateTime;
            }

            action();

            // If the new page is empty or nothing was selected before, the selection is left as it
            // is.
            if (!LogEntries.Any()) return;
            if (selectedDate == null) return;

            // The quick path reuses the same position when it holds an entry with the same
            // timestamp, as happens when unchanged data is reloaded.
            if (0 <= selectedIndex && selectedIndex < LogEntries.Count)
            {
                var logEntry = LogEntries[selectedIndex];
                if (logEntry.DateTime == selectedDate)
                {
                    SelectedLogEntry = logEntry;
                    return;
                }
            }

            // Otherwise this selects the first entry whose timestamp string is ordinal-greater or
            // equal. Example: a selection at "10:05" on the page "10:01", "10:07" moves to
            // "10:07". If every entry is earlier, SelectedLogEntry is left unchanged.
            for (int i = 0; i < LogEntries.Count; ++i)
            {
                var logEntry = LogEntries[i];
                if (string.CompareOrdinal(selectedDate, logEntry.DateTime) <= 0)
                {
                    SelectedLogEntry = logEntry;
                    return;
                }
            }
        }
        #endregion

        #region Commands

        #region RefreshLast Command
        /// <summary>
        /// Each get builds a new Command, enabled only while at least one source is selected.
        /// </summary>
        public ICommand RefreshLast
        {
            get
            {
                return new Command(OnRefreshLast,
                    (_) => SelectedLogSourceNames.Any());
            }
        }

        private void OnRefreshLast(object obj)
        {
            PreserveSelectedLogEntry(() => SetLogEntries(LogManager.GetLastLogEntries(SelectedLogSourceNames)));
        }
        #endregion

        #region RefreshSuffix Command
        public ICommand RefreshSuffix
        {
            get
            {
                // Enabled only when the selected entry has a file name with a non-empty suffix.
                return new Command(OnRefreshSuffix,
                    (_) => SelectedLogEntry != null && SelectedLogEntry.FileName != null && !string.IsNullOrEmpty(SelectedLogEntry.FileName.Suffix));
            }
        }

        private void OnRefreshSuffix(object obj)
        {
            // A string parameter takes precedence over the selected entry's suffix; the
            // constructor relies on this when it passes the command-line suffix.
            PreserveSelectedLogEntry(() => SetLogEntries(LogManager.GetLogEntries(SelectedLogSourceNames, (obj as string) ?? SelectedLogEntry.FileName.Suffix)));
        }
        #endregion

        #region RefreshInterval Command
        public ICommand RefreshInterval
        {
            get
            {
                return new Command(OnRefreshInterval,
                    (_) => SelectedLogSourceNames.Any());
            }
        }

        private void OnRefreshInterval(object obj)
        {
            // ToDate is already date-only, so toDate is the midnight after the chosen day.
            // Example: ToDate on the 10th with PrevDays 3 passes the range from the 8th at 00:00
            // to the 11th at 00:00.
            DateTime toDate = Settings.ToDate.AddDays(1);
            PreserveSelectedLogEntry(
                () => SetLogEntries(LogManager.GetLogEntries(SelectedLogSourceNames, toDate.AddDays(-Settings.PrevDays), toDate)));
        }
        #endregion

        #region Search Command
        public ICommand Search
        {
            get
            {
                // Enabled when there is a query and the current page is not empty.
                return new Command(OnSearch,
                    (_) => !string.IsNullOrEmpty(Settings.SearchQuery) && LogEntries.Any());
            }
        }

        private void OnSearch(object obj)
        {
            var direction = obj as string;
            // Only the parameter "Backward" searches upward; null or any other value searches
            // downward.
            bool backward = direction != null && direction == "Backward";
            Settings.AddToRecentQueries(Settings.SearchQuery);

            // With no selection, the start index is placed just outside the page edge (Count or
            // -1), so the loop covers the whole page. The search never leaves the current page and
            // never wraps.
            int selectedIndex = SelectedLogEntry == null ? (backward ? LogEntries.Count : -1) : LogEntries.IndexOf(SelectedLogEntry);
            if (backward)
            {
                for (int i = selectedIndex - 1; i >= 0; i--)
                    if (LogEntries[i].Contains(Settings.SearchQuery, !Settings.MatchCase, Settings.UseRegex))
                    {
                        SelectedLogEntry = LogEntries[i];
                        return;
                    }
            }
            else
            {
                // If nothing matches in the chosen direction, the selection is cleared, so the
                // next search in that direction starts again from the page edge.
                for (int i = selectedIndex + 1; i < LogEntries.Count; i++)
                    if (LogEntries[i].Contains(Settings.SearchQuery, !Settings.MatchCase, Settings.UseRegex))
                    {
                        SelectedLogEntry = LogEntries[i];
                        return;
                    }
            }

            // Reset selected log entry
            SelectedLogEntry = null;
        }
        #endregion

        #region Filter Command
        public ICommand Filter
        {
            get
            {
                // Enabled when either the show query or the hide query is set.
                return new Command(OnFilter,
                    (_) => !string.IsNullOrEmpty(Settings.FilterShowQuery) || !string.IsNullOrEmpty(Settings.FilterHideQuery));
            }
        }

        private void OnFilter(object obj)
        {
            // Empty queries are skipped by AddToRecentQueries.
            Settings.AddToRecentQueries(Settings.FilterShowQuery);
            Settings.AddToRecentQueries(Settings.FilterHideQuery);

            // These flags are true when the query is empty, which means "no condition" for that
            // side.
            bool isShowQuery = string.IsNullOrEmpty(Settings.FilterShowQuery);
            bool isHideQuery = string.IsNullOrEmpty(Settings.FilterHideQuery);
            // The settings are copied into locals so the deferred Where uses the values from this
            // moment, not later edits to Settings.
            string showQuery = Settings.FilterShowQuery;
            string hideQuery = Settings.FilterHideQuery;
            bool ignoreCase = !Settings.MatchCase;
            bool useRegex = Settings.UseRegex;
            // An entry is kept if it matches the show query (when set) and does not match the hide
            // query (when set). Example: show "Error" with hide "Timeout" drops an entry that
            // contains both words.
            PreserveSelectedLogEntry(() =>
                SetLogEntries(Pagination.AllItems.Where(
                    (entry) => (isShowQuery || entry.Contains(showQuery, ignoreCase, useRegex)) &&
                               (isHideQuery || !entry.Contains(hideQuery, ignoreCase, useRegex))))
                               );
        }
        #endregion

        #region Export Command
        public ICommand Export
        {
            get
            {
                return new Command(OnExport);
            }
        }

        private void OnExport(object obj)
        {
            SaveFileDialog dialog = new SaveFileDialog() { FileName = "Logs" };

            if (!ShowFileDialog(dialog)) return;

            // Exports every loaded entry, not only the current page.
            LogManager.Export(Pagination.AllItems, dialog.FileName);
        }
        #endregion

        #region Import Command
        public ICommand Import
        {
            get
            {
                return new Command(OnImport);
            }
        }

        private void OnImport(object obj)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            if (!ShowFileDialog(dialog)) return;

            LogManager.Import(dialog.FileName, true, "Import");
            // The imported logs are listed as the "Import" sources, as after a drop on the window.
            LogSourceNames = null;
        }
        #endregion

        #region Send Mail Command
        public ICommand SendMail
        {
            get
            {
                return new Command(OnSendMail);
            }
        }

        private void OnSendMail(object obj)
        {
            // Builds a randomly named folder under the temp path, so it does not collide with
            // other runs.
            var tempDirPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // The finally block deletes the folder on every exit unless tempDirPath has been
            // cleared to hand the folder over.
            try
            {
                var caption = Application.Current.MainWindow.Title;

                Directory.CreateDirectory(tempDirPath);
                LogManager.Export(Pagination.AllItems, Path.Combine(tempDirPath, "Logs.zip"));

                var mail = new MapiClient();
                // Attaches every file the export left in the folder.
                foreach (var path in Directory.EnumerateFiles(tempDirPath, "*.*", SearchOption.TopDirectoryOnly))
                    mail.AddAttachment(path);
                mail.AddRecipient("support@vendor.example", RecipientClass.To);

                // The body tells the recipient to drop the attachments onto this program's window
                // and pick the Import sources.
                string body =
                  @"1. Выделите все прикрепленные к сообщению файлы" + '\n' +
                  @"2. Перетащите их на главное окно программы '" + caption + "'" + '\n' +
                  @"3. Выберите необходимые источники данных 'Import\*'";

                if (mail.SendMail("Журналы ошибок", body))
                        return;

                // If sending fails, the user can cancel, and the folder is deleted, or accept and
                // send the files by hand.
                if (MessageBox.Show("Ошибка отправки сообщения:\n" + mail.GetLastError() + "\n\nОтправить сообщение вручную?",
                    caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) return;

                // The folder is opened in the shell and kept, since clearing the path stops the
                // finally block from deleting it.
                Process.Start(tempDirPath);
                tempDirPath = null;
            }
            finally
            {
                if (tempDirPath != null) Directory.Delete(tempDirPath, true);
            }
        }
        #endregion

        #region Explore Command
        public ICommand Explore
        {
            get
            {
                return new Command(OnExplore);
            }
        }

        private void OnExplore(object obj)
        {
            // With a known file, Explorer opens with that file selected; otherwise the log root
            // folder is opened.
            if (SelectedLogEntry != null && SelectedLogEntry.FileName != null)
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", SelectedLogEntry.FileName.Path));
            else
                Process.Start(LogManager.RootPath);
        }
        #endregion

        #region Focus Command
        public ICommand Focus
        {
            get
            {
                // Mainly is used for non UI buildin controlls like TreeViewItem
                return new Command((obj) => Keyboard.Focus(obj as IInputElement));
            }
        }
        #endregion

        /// <summary>
        /// Both dialogs get zip defaults. A null (closed) or false result counts as cancelled.
        /// </summary>
        private static bool ShowFileDialog(FileDialog dialog)
        {
            dialog.DefaultExt = ".zip";
            dialog.Filter = "Zip files (*.zip)|*.zip|All files (*.*)|*.*";

            return dialog.ShowDialog().GetValueOrDefault();
        }

        #endregion

        public MainWindowViewModel()
        {
            // The source list is built first, because the CanExecute checks and the Sources
            // handling below enumerate it.
            LogSourceNames = null;
            LogEntries = null;

            // Subscribing before any load below ensures the initial load reaches LogEntries; an
            // empty property name means all properties changed.
            Pagination.PropertyChanged += (sender, args) =>
            {
                if (String.IsNullOrEmpty(args.PropertyName) || args.PropertyName == "PageItems")
                    LogEntries = Pagination.PageItems.ToArray();
            };



            // Command-line values override the settings, and the current values serve as defaults.
            Settings.ToDate = CommandLineParser.GetValue("ToDate", Settings.ToDate);
            Settings.PrevDays = CommandLineParser.GetValue("PrevDays", Settings.PrevDays);

            var import = CommandLineParser.GetValue("Import", string.Empty);
            // Without an Import key the path is empty and File.Exists returns false, so nothing is
            // imported.
            if (File.Exists(import))
            {
                LogManager.Import(import, true, "Import");
                LogSourceNames = null;
            }

            // "A|B" selects exactly the sources named A and B. Without a Sources key, the split
            // yields one empty name, so every source stays unselected.
            var sources = CommandLineParser.GetValue("Sources", string.Empty).Split('|');
            if (LogSourceNames != null && sources.Length > 0)
                foreach (var source in LogSourceNames)
                    source.IsSelected = Array.Exists(sources, (name) => { return name == source.Object; });

            // Only one initial load runs, in this order of priority: Last, then Suffix, then an
            // interval when ToDate or PrevDays was given. With none of these keys, nothing is
            // loaded.
            if (CommandLineParser.HasKey("Last"))
                OnRefreshLast(null);
            else
            {
                var suffix = CommandLineParser.GetValue("Suffix", string.Empty);
                if (!string.IsNullOrEmpty(suffix))
                    OnRefreshSuffix(suffix);
                else if (CommandLineParser.HasKey("ToDate") || CommandLineParser.HasKey("PrevDays"))
                    OnRefreshInterval(null);
            }
        }
    }
}
