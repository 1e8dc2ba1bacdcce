/*
 * Hosts a Windows Forms WebBrowser inside a WPF page, with script errors suppressed and an
 * HtmlBridge exposed to page script. While IsPrinting is set, each finished document load opens a
 * print preview. The Back button walks browser history before page history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using Point = System.Drawing.Point;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace Browser
{
    [Localizable(false)]
    public partial class PageWebBrowser 
    {
        public WebBrowser WBrowser;

        public bool IsPrinting;

        public PageWebBrowser()
        {
            InitializeComponent();
            WBrowser = new WebBrowser() { 
                ScriptErrorsSuppressed = true
            };
            GraphHost.Child = WBrowser;
            WBrowser.ObjectForScripting = new HtmlBridge();
            WBrowser.DocumentCompleted += WBrowserOnCompleted;
        }

        private void WBrowserOnCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (!IsPrinting)
                return;
            // The 200 ms wait runs on a worker thread, and the preview opens from
            // RunWorkerCompleted, which returns to the UI thread that started the worker, so the
            // page is not blocked during the wait.
            var bw = new BackgroundWorker();
            bw.DoWork += (o, args) =>
            {
                Thread.Sleep(200);
            };
            bw.RunWorkerCompleted += (o, args) =>
            {
                WBrowser.ShowPrintPreviewDialog();
            };
            bw.RunWorkerAsync();
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            if (WBrowser.CanGoBack)
            {
                WBrowser.GoBack();
                return;
            }
            else if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            // Reached only when the browser has no history left; the Url is cleared whether or not
            // the page could go back.
            WBrowser.Url = null;
        }
    }
}
