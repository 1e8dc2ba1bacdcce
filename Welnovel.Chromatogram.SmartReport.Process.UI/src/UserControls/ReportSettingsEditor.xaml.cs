/*
 * Code-behind for the editor of a SmartReportSettings taken from DataContext; each handler does
 * nothing when the context is of another type. The user can pick the report folder, insert %tag%
 * placeholders into the file-name box, and show or hide slave templates in the template list. The
 * user can also copy the selected template into a new .frx file with an unused name, which then
 * becomes the selected template.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Primitives;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    public partial class ReportSettingsEditor
    {
        public ReportSettingsEditor()
        {
            InitializeComponent();
        }


        void ReportFolderClick(object sender, RoutedEventArgs e)
        {
            var settings = DataContext as SmartReportSettings;
            if (settings == null) return;
            
            // A relative folder is resolved under Analytic3DataPath.Reports so the dialog opens at
            // the real location.
            var path = Path.IsPathRooted(settings.ReportFolder) ? settings.ReportFolder : Path.Combine(Analytic3DataPath.Reports,settings.ReportFolder);
            var dialog = new System.Windows.Forms.FolderBrowserDialog()
                {
                    ShowNewFolderButton = true,
                    Description = "Выбор папки сохранения отчёта" ,
                    SelectedPath =path
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                settings.ReportFolder = dialog.SelectedPath;
        }

        void CbSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            // Acts only while the drop-down is open, so changes made from code, including the
            // reset below, insert no tag.
            if (cb == null || !cb.IsDropDownOpen) return;
            var t = e.AddedItems.OfType<SmartReportFileTags>().FirstOrDefault();
            // A tag value Date gives "%Date%"; with no tag item the text "%%" is inserted.
            var tag = String.Format("%{0}%", t);
            var index = TbUserFileName.SelectionStart;

            // The selected text is replaced by the tag, and the caret is placed just after it.
            TbUserFileName.Text = TbUserFileName.Text.Remove(TbUserFileName.SelectionStart,TbUserFileName.SelectionLength);
            TbUserFileName.Text = TbUserFileName.Text.Insert(index, tag);
            TbUserFileName.SelectionStart = index + tag.Length;
            cb.IsDropDownOpen = false;
            // Clearing the selection lets the same tag be chosen again.
            cb.SelectedItem = null;
            // Text set from code is pushed to the settings at once instead of waiting for the
            // binding's usual update trigger.
            var be = TbUserFileName.GetBindingExpression(TextBox.TextProperty);
            if (be == null) return;
            be.UpdateSource();
        }

        void TemplateFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
            var settings = DataContext as SmartReportSettings;
            if (settings == null) return;

            // Slave templates are rejected only while SlaveVisible is false; every other case is
            // accepted.
            if (settings.SlaveVisible) return;
            var template = e.Item as ReportTemplate;
            if (template == null) return;
            e.Accepted = !template.IsSlave;

        }

        void SlaveSwitch(object sender, ExecutedRoutedEventArgs e)
        {
            var settings = DataContext as SmartReportSettings;
            if (settings == null) return;
            settings.SlaveVisible = !settings.SlaveVisible;
            var collectionView = CollectionViewSource.GetDefaultView(CbTemplate.ItemsSource);
            if (collectionView == null) return;
            // Refresh reruns TemplateFilter with the new SlaveVisible value.
            collectionView.Refresh();
        }

        void CreateTemplateClick(object sender, RoutedEventArgs e)
        {
            var settings = DataContext as SmartReportSettings;
            if (settings == null) return;
            var templateId = settings.TemplateId;
            var reportTemplate = settings.TemplatesManager[templateId];
            if (reportTemplate == null) return; 

            // A separate manager over the same settings loads the template. It waits up to 10 s,
            // and if the load times out or fails, no file is created.
            var manager = new ReportSettingsManager(settings);
            // Waits up to 10 s for the manager to load; on timeout or a failed load nothing is
            // created.
            if (!manager.Initialized.WaitOne(10000) || manager.Report == null) return;
            manager.PrepareReport();

            // MainPage to SimplyPage
            var mainPage = ((FastReport.Report)manager.Report.Report).Pages.OfType<FastReport.PageBase>().FirstOrDefault(p => p.Name.Contains("MainPage"));
            
            if (mainPage != null)
            {
                mainPage.Name = "SimplyPage";
            }

            //slave
            ((FastReport.Report) manager.Report.Report).ScriptText = ((FastReport.Report) manager.Report.Report).ScriptText.Replace("//Slave", "").Replace("//Master", "");

            // ".frx" is added when the template id has no extension, and the name is made unique
            // so an existing file is never overwritten.
            var path = GetUniqueFilePath(Path.Combine(settings.TemplatesManager.TemplatesFolder, reportTemplate.Id + (String.IsNullOrEmpty(Path.GetExtension(reportTemplate.Id)) ? ".frx" : "")));
            ((FastReport.Report)manager.Report.Report).Save(path);
            // The new template is selected one second later on a thread-pool thread, not the UI
            // thread.
            ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(1000);
                    settings.TemplateId = path;
                });
        }
        

        /// <summary>
        /// Returns the path unchanged when no file exists. Otherwise it adds " (n)", counting up
        /// from 2 or from an existing "(n)" suffix until a free name is found. If "a.frx" exists
        /// the result is "a (2).frx", and if "a (2).frx" exists it is "a (3).frx".
        /// </summary>
        public static string GetUniqueFilePath(string filepath)
        {
            if (File.Exists(filepath))
            {
                string folderPath = Path.GetDirectoryName(filepath);
                string filename = Path.GetFileNameWithoutExtension(filepath);
                string extension = Path.GetExtension(filepath);
                int number = 1;

                Match regex = Regex.Match(filepath, @"(.+) \((\d+)\)\.\w+");

                if (regex.Success)
                {
                    filename = regex.Groups[1].Value;
                    number = int.Parse(regex.Groups[2].Value);
                }

                do
                {
                    number++;
                    filepath = Path.Combine(folderPath, string.Format("{0} ({1}){2}", filename, number, extension));
                }
                while (File.Exists(filepath));
            }

            return filepath;
        }

    }
}
