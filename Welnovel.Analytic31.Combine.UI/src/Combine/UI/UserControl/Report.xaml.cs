/*
 * Provides the toolbar shown above the combine report browser. It previews and prints the browser
 * page, saves the report in a chosen format, exports an xlsx beside the temp HTML file and opens
 * the report folder. It also offers a menu of support actions. It shares the WebBrowser and the
 * temp file ReportEngine.TempFileHtml with CombineResultViewControl. Directory creation and report
 * writing run inside Manager.SecureUser.TryImpersonate scopes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Analytic31.Combine.UI.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.ReportHelper;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Manager = Welnovel.Chromatogram.Manager;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using WBrowser = System.Windows.Forms.WebBrowser;

namespace Welnovel.Analytic31.Combine.UI.UserControl
{
    /// <summary>
    /// Логика взаимодействия для Report.xaml
    /// </summary>
    public partial class Report : System.Windows.Controls.UserControl
    {
        private readonly WBrowser _browser;
        /// <summary>
        /// Stays null when data is null. Path.GetDirectoryName(null) then returns null, so the save
        /// dialog opens at its default folder and ReportClick returns early.
        /// </summary>
        private readonly string _reportPath;

        private readonly CombineData _data;
        private readonly CombineSettings _settings;

        public Report(WBrowser browser, CombineData data, CombineSettings settings)
        {
            InitializeComponent();
            _browser = browser;
            _data = data;
            _settings = settings;

            if (_data != null)
            {
                _reportPath = _data.ReportPath;
            }
        }

        private void PrintClick(object sender, RoutedEventArgs e)
        {
            Preview();
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            // The filter's extensions map to the formats offered. The chosen file name's extension
            // is the only format information passed on.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = @"HTML|*.html|PDF|*.pdf|XLSX|*.xlsx|CSV|*.csv|TXT|*.txt|XML|*.xml|JSON|*.json",
                InitialDirectory = Path.GetDirectoryName(_reportPath)
            };

            if (saveFileDialog.ShowDialog() != DialogResult.OK) { return; }

            try
            {
                string pathTarget = saveFileDialog.FileName;

                var ext = Path.GetExtension(pathTarget);

                string dir = Path.GetDirectoryName(pathTarget);

                // A path typed into the dialog may name a folder that does not exist yet, so it is
                // created under impersonation before writing.
                if (!Directory.Exists(dir))
                {
                    using (Manager.SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(dir);
                    }
                }

                // The saved content starts from the page text in the temp file, read as UTF-8,
                // with these two exact inline border fragments removed.
                string html = File.ReadAllText(ReportEngine.TempFileHtml, Encoding.UTF8);

                html = html.Replace("border-right:solid 1px white;", "").Replace("border-bottom:solid 1px white;", "");

                var outputFileSettings = new OutputFileSettings
                {
                    PathTarget = pathTarget,
                    IsNeedOpen = false
                };

                using (Manager.SecureUser.TryImpersonate())
                {
                    ReportEngine.CreateReportFile(_data, _settings, outputFileSettings, html);
                }
            }
            catch(Exception exception)
            {
                // The rethrown exception keeps the message and inner exception but loses the
                // original type and stack trace.
                throw new Exception(exception.Message, exception.InnerException);
            }
        }

        private void ToXlsxClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Places the workbook beside the temp page, so C:\Temp\report.html becomes
                // C:\Temp\report.xlsx. Every ".html" occurrence in the path is replaced.
                string pathTarget = ReportEngine.TempFileHtml.Replace(".html", ".xlsx");

                string dir = Path.GetDirectoryName(pathTarget);

                if (!Directory.Exists(dir))
                {
                    using (Manager.SecureUser.TryImpersonate())
                    {
                        Directory.CreateDirectory(dir);
                    }
                }

                var outputFileSettings = new OutputFileSettings
                {
                    PathTarget = pathTarget,
                    IsNeedOpen = true
                };

                using (Manager.SecureUser.TryImpersonate())
                {
                    // Passes an empty HTML string, unlike SaveClick, which passes the page text.
                    // IsNeedOpen is true here, so the file is meant to open once created.
                    ReportEngine.CreateReportFile(_data, _settings, outputFileSettings, "");
                }
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message, exception.InnerException);
            }
        }

        private void ReportClick(object sender, RoutedEventArgs e)
        {
            string dir = Path.GetDirectoryName(_reportPath);

            if (!Directory.Exists(dir))
            {
                return;
            }

            Process.Start(dir);
        }

        /// <summary>
        /// The worker only sleeps 200 ms off the UI thread. Because it is started from the UI
        /// thread, RunWorkerCompleted runs back on it, where the print preview dialog opens.
        /// </summary>
        private void Preview()
        {
            var bw = new BackgroundWorker();

            bw.DoWork += (o, args) =>
            {
                Thread.Sleep(200);
            };

            bw.RunWorkerCompleted += (o, args) =>
            {
                _browser.ShowPrintPreviewDialog();
            };

            bw.RunWorkerAsync();
        }

        private void SendDataClick(object sender, RoutedEventArgs e)
        {
            // A new menu is built on each click. With no placement target set, it opens at the
            // mouse position.
            var contextMenu = new ContextMenu();

            var sendDataItem = new MenuItem { Header = Properties.Resources.SendData };
            sendDataItem.Click += (o, args) => {
                CombineHelper.SaveChromatograms(_data, _settings, false, "");
            };

            contextMenu.Items.Add(sendDataItem);

            var getDataItem = new MenuItem { Header = Properties.Resources.GetData };
            getDataItem.Click += (o, args) => {
                CombineHelper.GetDataFromSupport();
                // The confirmation appears only after GetDataFromSupport returns. If it throws, no
                // message is shown.
                MessageBox.Show(Properties.Resources.SettingsFromSupportLoaded, "", MessageBoxButton.OK, MessageBoxImage.Information);
            };

            contextMenu.Items.Add(getDataItem);

            var saveXlsxItem = new MenuItem { Header = Properties.Resources.SaveXlsxTestA4 };
            saveXlsxItem.Click += (o, args) => {
                CombineHelper.SaveXlsxTestA4(_data, _settings);
            };

            contextMenu.Items.Add(saveXlsxItem);

            contextMenu.IsOpen = true;
        }
    }
}
