/*
 * Backs a WPF editor for the file list of a GroupProcessSettingsImport taken from DataContext.
 * Three commands are built at construction. They add files picked in a multi-select open dialog,
 * remove the list box's selected entries, or clear the list. Each command assigns a new value to
 * FileNames instead of editing the old array in place. The dialog's filter string comes from
 * MakeFilter, and every handler does nothing when DataContext is not a GroupProcessSettingsImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.GroupProcessing.SettingsEdit.Properties;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.GroupProcessing.SettingsEdit
{
    /// <summary>
    /// Interaction logic for ImportSettings.xaml
    /// </summary>
    public partial class ImportSettings
    {
        public ImportSettings()
        {
            InitializeComponent();
            // Runs after InitializeComponent because the Remove and RemoveAll can-execute
            // predicates read lstBox.
            CreateCommands();
        }

        private void CreateCommands()
        {
            Append = Analytic31Command.CreateCommand(AppendExecute, a => true).SetText(Properties.Resources.ImportSettings_CreateCommands_Добавить, false);
            // Remove is enabled only while the list box has a selection, and RemoveAll only while
            // it shows at least one item.
            Remove = Analytic31Command.CreateCommand(RemoveExecute, a => lstBox.SelectedItems != null && lstBox.SelectedItems.Count > 0).SetText(Properties.Resources.ImportSettings_CreateCommands_Удалить, false);
            RemoveAll = Analytic31Command.CreateCommand(RemoveAllExecute, a => lstBox.Items.Count > 0).SetText(Properties.Resources.ImportSettings_CreateCommands_Удалить_всё, false);
        }

        public IAnalytic31Command Append { get; private set; }

        private void AppendExecute(object obj)
        {
            var settings = DataContext as GroupProcessSettingsImport;
            if (settings != null)
            {
                var result = GuiUtils.ShowOpenFileDialog(GuiUtils.MainWindow, new SystemDialogParam() { Multiselect = true, Filter = MakeFilter(".chrx", ".mthx", ExportExtension.Zchrx) });
                if (result.Result == true)
                {
                    // A null list counts as empty, which matches the null that RemoveAllExecute
                    // stores.
                    var files = settings.FileNames ?? new string[0];
                    var selected = result.FileNames;
                    var len = files.Length;
                    // The array grows to hold every selected name, but only names not already
                    // present are written. Contains also sees names added earlier in this loop, so
                    // duplicates inside the selection are skipped. Example: files [a, b] with
                    // selected [b, c] is resized to 4, b is skipped, c goes to index 2, len
                    // becomes 3, and the array is trimmed to [a, b, c].
                    Array.Resize(ref files, len + selected.Length);
                    foreach (var fileName in selected)
                    {
                        if (!files.Contains(fileName))
                            files[len++] = fileName;
                    }
                    Array.Resize(ref files, len);
                    settings.FileNames = files;
                }
            }
        }

        /// <summary>
        /// Zero extensions give an empty string and one gives just its description. More give an
        /// all-formats entry with a semicolon-joined pattern, then one entry per extension. Example
        /// for .a and .b: label|*.a;*.b|desc(.a)|desc(.b).
        /// </summary>
        private static string MakeFilter(params string[] extensions)
        {
            if (extensions.Length == 0)
                return string.Empty;
            if (extensions.Length == 1)
                return GuiUtils.GetDescriptionFromExtension(extensions[0], extensions[0]);

            var sb = new StringBuilder();
            sb.Append(Properties.Resources.ImportSettings_MakeFilter_Все_поддерживаемые_форматы + "|");
            foreach (var exts in extensions)
            {
                sb.Append("*");
                sb.Append(exts);
                sb.Append(";");
            }
            // Drops the trailing semicolon that the loop above leaves.
            sb = new StringBuilder(sb.ToString(0, sb.Length - 1));
            foreach (var ext in extensions)
            {
                sb.Append("|");
                sb.Append(GuiUtils.GetDescriptionFromExtension(ext, ext));
            }

            return sb.ToString();
        }

        public IAnalytic31Command Remove { get; private set; }

        private void RemoveExecute(object obj)
        {
            // The selection is copied into an array before FileNames is replaced.
            var items = lstBox.SelectedItems.Cast<string>().ToArray();
            var settings = DataContext as GroupProcessSettingsImport;
            if (settings != null)
            {
                var files = settings.FileNames.ToList();
                foreach (var item in items)
                {
                    // List.Remove drops only the first match, and AppendExecute never adds a
                    // duplicate.
                    files.Remove(item);
                }
                settings.FileNames = files.ToArray();
            }
        }

        public IAnalytic31Command RemoveAll { get; private set; }

        private void RemoveAllExecute(object obj)
        {
            var settings = DataContext as GroupProcessSettingsImport;
            if (settings != null)
            {
                // Stores null rather than an empty array, which AppendExecute handles with its
                // null check.
                settings.FileNames = null;
            }
        }
    }
}
