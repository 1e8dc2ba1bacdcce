/*
 * Shows the combine report in a Windows Forms WebBrowser hosted inside a WPF view, reading it from
 * the shared temporary HTML file at ReportEngine.TempFileHtml. CombineReport hands out one static
 * report control that wraps this view, so the Extension captured on the first call stays in use
 * for later calculations. Refresh replaces the temp file with a red notice page when there is no
 * combine result, then navigates to the file. HtmlBridge is exposed to scripts in the page so
 * report links can open or show local files. UpControl builds the Report toolbar bound to the same
 * browser. UpdateResultGost34704 watches a folder for Result.txt and shows a rewritten copy of the
 * report.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Combine.UI.Properties;
using Welnovel.Analytic31.Combine.UI.UserControl;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace Welnovel.Analytic31.Combine.UI
{
    /// <summary>
    /// ObjectForScripting only accepts COM-visible types, so this attribute is what lets page
    /// scripts reach these methods through window.external.
    /// </summary>
    [ComVisible(true)]
    public class HtmlBridge
    {
        /// <summary>
        /// Starts the file with its associated program; a path that does not exist is ignored
        /// without any message.
        /// </summary>
        public void OpenFile(string path)
        {
            if (File.Exists(path))
            {
                Process.Start(path);
            }
        }

        public void ShowFile(string path)
        {
            if (File.Exists(path))
            {
                Utils.ShowFile(path);
            }
        }
    }

    public class CombineReport : BaseReportTemplate
    {
        /// <summary>
        /// Static, so every CombineReport shares it: the first call builds it and later calls
        /// return it even for a different calculation.
        /// </summary>
        private static IReportControl _reportControl;

        public override string IdCalculation => "Welnovel.Analytic31.Combine";

        public override IReportControl GetReportControl(ICalculation calculation)
        {
            // The cast yields null when the calculation is not a CombineExtension, and only the
            // first call's calculation is kept.
            return _reportControl = _reportControl ?? new DefaultReportControl
            {
                Control = new CombineResultViewControl
                {
                    Extension = calculation as CombineExtension
                }
            };
        }
    }

    /// <summary>
    /// Interaction logic for CombineResultViewControl.xaml
    /// </summary>
    public partial class CombineResultViewControl : System.Windows.Controls.UserControl, IControl
    {
        public WebBrowser WBrowser;

        public CombineResultViewControl()
        {
            InitializeComponent();

            WBrowser = new WebBrowser {ScriptErrorsSuppressed = true};
            GraphHost.Child = WBrowser;
            // Must come after the browser is created so scripts in every navigated page can reach
            // HtmlBridge.
            WBrowser.ObjectForScripting = new HtmlBridge();
        }

        public CombineExtension Extension { get; set; }

        public bool CustomScroll => true;

        /// <summary>
        /// Result must be CombineData or null; with null, Report leaves its report path unset and
        /// its folder button does nothing.
        /// </summary>
        public object UpControl => new Report(WBrowser, (Base.CombineData) Extension.Result, Extension.Settings);

        public bool IsHideReportButton => true;

        public void Refresh()
        {
            // With no combine result, including a null one, the template's [result] placeholder is
            // filled with a red notice and written over the shared temp file. Otherwise the file
            // is left as it is.
            if (!(Extension.Result is Base.CombineData))
            {
                var html = Welnovel.Analytic31.Combine.Properties.Resources.ComboReportTemplate;

                var text = $"<h2 style=\"color:red;\">{Properties.Resources.NotSelectedChromatograms}</h2>";

                html = html.Replace(@"[result]", text);

                // Encoding.Default is the system ANSI code page here, unlike the UTF-8 used when
                // the GOST copy is written.
                File.WriteAllText(Calculations.ReportEngine.TempFileHtml, html, Encoding.Default);
            }

            // If a result exists but no file was written, the browser keeps showing its previous
            // page.
            if (File.Exists(Calculations.ReportEngine.TempFileHtml))
            {
                WBrowser.Navigate(Calculations.ReportEngine.TempFileHtml);
            }
        }

        private void UpdateResultGost34704()
        {
            string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string gost34704Path = Path.Combine(programData,
                @"Welnovel\Analytic31\SpecialCalcs\Gost34704_2020.xlsm");
            string parentDir = Path.GetDirectoryName(gost34704Path) ?? "";

            var watcher = new FileSystemWatcher
            {
                Path = parentDir,
                NotifyFilter = NotifyFilters.LastWrite,
                Filter = "Result.txt",
                EnableRaisingEvents = true,
                IncludeSubdirectories = false
            };

            // FileSystemWatcher raises events on a thread-pool thread, so UI work goes through
            // Dispatcher.Invoke.
            watcher.Changed += (sender, args) =>
            {
                try
                {
                    string filePath = Path.Combine(parentDir, "Result.txt");

                    if (!File.Exists(filePath))
                    {
                        return;
                    }

                    // Gives the writing program time to finish; one save can raise LastWrite more
                    // than once.
                    Thread.Sleep(500);

                    // Spaces and line breaks are stripped, then the value is parsed in the current
                    // culture and rounded: "12.6\r\n" gives "12.6", then "13".
                    string result = File.ReadAllText(filePath).Replace(" ", "").Replace("\r", "").Replace("\n", "");
                    result = double.Parse(result).ToString("F0");

                    string path = Calculations.ReportEngine.TempFileHtml;
                    string current = File.ReadAllText(path);
                    // Each block of a "<p>1. label: NN±1</p>" paragraph followed by two more
                    // CRLF-separated paragraphs becomes one "<p>label: result±1</p>". If nothing
                    // matches, the copy is unchanged.
                    string next = Regex.Replace(current,
                        @"<p>1\. (.*?): \d\d±1</p>\r\n<p>.*?</p>\r\n<p>.*?</p>",
                        "<p>$1: " + result + "±1</p>");

                    // Writes to a sibling file, so report.html gives report34704.html and the
                    // original report stays intact.
                    path = path.Replace(".html", "34704.html");
                    File.WriteAllText(path, next, Encoding.UTF8);

                    File.Delete(filePath);

                    // Stops the watcher only after a successful pass. A failure above leaves it
                    // enabled, so a later write is tried again.
                    watcher.EnableRaisingEvents = false;
                    Dispatcher.Invoke(() => WBrowser.Navigate(path));
                }
                catch(Exception exception)
                {
                    Dispatcher.Invoke(() => MessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error));
                }
            };
        }
    }
}
