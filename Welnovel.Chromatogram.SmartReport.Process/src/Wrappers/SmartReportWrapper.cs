/*
 * Builds the list of editable page wrappers for a smart report and owns that report until
 * disposal. A report with a ReportPage whose name contains "MainPage" is read as a main page whose
 * data bands hold subreports; each subreport becomes a table or text page. Any other report falls
 * back to OldMode, where its first ReportPage is the single text page. Every change to Pages
 * renumbers each page's Order to its index.
 */
using Welnovel.Chromatogram.Model.Helpers;
using FastReport;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class SmartReportWrapper : NotifyPropertyChanged, IDisposable
    {
        public const string MainPageName = "MainPage";

        private const string TablePage = "Table";

        private readonly SmartReport<SmartReportSettings> _report;
        private readonly string _defaultSettings;
        private readonly ObservableCollection<PageWrapper> _pages;

        private bool _oldMode;

        /// <summary>
        /// The handler is attached before FillPages, so the pages added there already receive their
        /// Order values.
        /// </summary>
        public SmartReportWrapper(SmartReport<SmartReportSettings> report, string defaultSettings)
        {
            _pages = new ObservableCollection<PageWrapper>();
            _pages.CollectionChanged += PagesCollectionChanged;
            _report = report;
            _defaultSettings = defaultSettings;
            FillPages();
        }

        public SmartReport<SmartReportSettings> Report
        {
            get
            {
                return _report;
            }
        }

        private void PagesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Renumbers every page on each change, so after a removal or move Order again runs 0,
            // 1, 2 in list order.
            for (var i = 0; i < _pages.Count; i ++)
                _pages[i].Order = i;
        }

        private void FillPages()
        {
            OldMode = false;
            // The as cast yields null when the named page is not a ReportPage, which also leads to
            // OldMode.
            MainPage = _report.Pages.OfType<PageBase>().FirstOrDefault(p => p.Name.Contains(MainPageName)) as ReportPage;
            if (MainPage == null)
            {
                OldMode = true;
                MainPage = _report.Pages.OfType<ReportPage>().FirstOrDefault();
                _pages.Add(new TextPageWrapper(MainPage, null, null, _report));
            }
            else
                foreach (var band in MainPage.ChildObjects.OfType<DataBand>())
                {
                    foreach (var subReport in band.ChildObjects.OfType<SubreportObject>().Where(sr => sr.ReportPage != null))
                    {
                        var page = subReport.ReportPage;
                        // Subreport pages whose name contains "Table" become TablePageWrapper and
                        // get column handling; all others become TextPageWrapper.
                        if (page.Name.Contains(TablePage))
                            _pages.Add(new TablePageWrapper(subReport.ReportPage, band, subReport, _report));
                        else
                            _pages.Add(new TextPageWrapper(page, band, subReport, _report));
                    }
                }
        }

        public ReportPage MainPage { get; private set; }

        public ObservableCollection<PageWrapper> Pages
        {
            get
            {
                return _pages;
            }
        }

        public bool OldMode
        {
            get
            {
                return _oldMode;
            }
            private set
            {
                SetProperty(ref _oldMode, value, "OldMode");
            }
        }

        public string DefaultSettings
        {
            get
            {
                return _defaultSettings;
            }
        }

        /// <summary>
        /// Also disposes the wrapped report, so the report must not be used after this call.
        /// </summary>
        public void Dispose()
        {
            _pages.CollectionChanged -= PagesCollectionChanged;
            _report.Dispose();
        }
    }
}
