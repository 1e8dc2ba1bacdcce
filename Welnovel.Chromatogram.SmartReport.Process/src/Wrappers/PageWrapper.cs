/*
 * Wraps one report page for editing. On construction it collects the page's top-level data bands
 * into band wrappers, takes the first text object of the first band header as the source of the
 * page name, and keeps the data band, subreport and report the page was found under. Clone uses
 * those parent references to duplicate the page inside the same report. Visibility, page breaks
 * and the name are read and written through the underlying FastReport objects, while Order,
 * IsRejected and CloneId live only in the wrapper.
 */
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using FastReport;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    [System.Serializable]
    public abstract class PageWrapper : NotifyPropertyChanged
    {
        public readonly PageBase Page;

        private readonly List<BandWrapper> _bands = new List<BandWrapper>();

        private TextObject _nameObject;
        private List<BandWrapper> _flatBands;
        private bool _isRejected;
        private int _order;

        protected PageWrapper(PageBase page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport)
        {
            ParentDataBand = parentDataBand;
            ParentSubReport = parentSubReport;
            ParentReport = parentReport;
            Page = page;
            FillBands();
        }

        public ICollection<BandWrapper> Bands
        {
            get
            {
                return _bands;
            }
        }

        /// <summary>
        /// Snapshot of the top-level bands whose Name contains "SHOW", rebuilt as a new array on
        /// every access.
        /// </summary>
        public IEnumerable<BandWrapper> VisualBands
        {
            get
            {
                return _bands.Where(b => b.Name.Contains("SHOW")).ToArray();
            }
        }

        public string Id
        {
            get
            {
                return Page.Name;
            }
        }

        public string CloneId { get; set; }

        /// <summary>
        /// A non-empty Tag on the header band holding the name object takes precedence and turns
        /// the setter into a no-op. Without that Tag, the name object's text is read and written. A
        /// page with no band header reports Page.Name and ignores assignments.
        /// </summary>
        public string Name
        {
            get
            {
                var parentBand = _nameObject == null ? null : _nameObject.Parent as DataHeaderBand;
                var name = parentBand == null ? null : string.IsNullOrEmpty(parentBand.Tag) ? null : parentBand.Tag;
                return _nameObject != null ? string.IsNullOrEmpty(name) ? _nameObject.Text : name : Page.Name;
            }
            set
            {
                if (_nameObject == null)
                    return;
                var parentBand = _nameObject == null ? null : _nameObject.Parent as DataHeaderBand;
                var name = parentBand == null ? null : string.IsNullOrEmpty(parentBand.Tag) ? null : parentBand.Tag;
                if (!string.IsNullOrEmpty(name))
                    return;
                _nameObject.Text = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool IsRejected
        {
            get
            {
                return _isRejected;
            }
            set
            {
                SetProperty(ref _isRejected, value, "IsRejected");
            }
        }

        public bool IsVisible
        {
            get
            {
                return Page.Visible;
            }
            set
            {
                Page.Visible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Only direct DataBand children of the page are wrapped; nested bands are reached through
        /// each wrapper's own Bands, as AllBands does.
        /// </summary>
        private void FillBands()
        {
            if (Page == null)
                return;
            foreach (var band in Page.ChildObjects.OfType<DataBand>())
            {
                FillBands(band);
            }
        }

        private void FillBands(BandBase band)
        {
            var dataBand = band as DataBand;
            if (dataBand != null)
            {
                // Only the first band with a header supplies the name object; later headers are
                // ignored.
                if (_nameObject == null && dataBand.Header != null)
                {
                    _nameObject = dataBand.Header.ChildObjects.OfType<TextObject>().FirstOrDefault();
                }
                // A band whose name contains "TableBand" gets a TableBandWrapper; any other band
                // gets a DataBandWrapper.
                _bands.Add(dataBand.Name.Contains("TableBand")
                               ? (BandWrapper) new TableBandWrapper(dataBand)
                               : new DataBandWrapper(dataBand));
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                SetProperty(ref _order, value, "Order");
            }
        }

        /// <summary>
        /// Depth-first list with each parent before its children, covering every band wrapper. It
        /// is built on first access and cached, so bands added afterwards do not appear in it.
        /// </summary>
        public ICollection<BandWrapper> FlatBands
        {
            get
            {
                if (_flatBands == null)
                {
                    _flatBands = new List<BandWrapper>();
                    AllBands(Bands, _flatBands);
                }
                return _flatBands;
            }
        }

        internal DataBand ParentDataBand { get; private set; }

        internal SubreportObject ParentSubReport { get; private set; }
        
        internal Report ParentReport { get; private set; }

        private void AllBands(IEnumerable<BandWrapper> bands, ICollection<BandWrapper> target)
        {
            foreach (var b in bands)
            {
                target.Add(b);
                AllBands(b.Bands, target);
            }
        }

        /// <summary>
        /// Clones ParentDataBand under the given prefix and wraps the first subreport page found in
        /// the copy, so ParentDataBand and ParentReport must be set. It returns null when the copy
        /// holds no subreport or that subreport has no page. Otherwise it adds the page to the
        /// report, and the result is always a TablePageWrapper with the prefix as CloneId.
        /// </summary>
        public PageWrapper Clone(string prefix)
        {
            var band = ParentDataBand.Clone(prefix);
            var subReport = band.ChildObjects.OfType<SubreportObject>().FirstOrDefault();
            if (subReport == null)
                return null;
            var page = subReport.ReportPage;
            if (page == null)
                return null;
            ParentReport.Pages.Add(page.Page);
            return new TablePageWrapper(page, band, subReport, ParentReport) {CloneId = prefix};
        }

        /// <summary>
        /// Mirrors the page-break flag of the first flattened band, which is the first top-level
        /// band. With no bands the getter gives false, and the setter does nothing and raises no
        /// notification.
        /// </summary>
        public bool NewPage
        {
            get
            {
                var firstBand = FlatBands.FirstOrDefault();
                return firstBand != null && firstBand.NewPage;
            }
            set
            {
                var firstBand = FlatBands.FirstOrDefault();
                if (firstBand == null)
                    return;
                firstBand.NewPage = value;
                RaisePropertyChanged("NewPage");
            }
        }

        /// <summary>
        /// Lets each subclass build a new wrapper of its own kind from a page and its parents.
        /// </summary>
        protected abstract PageWrapper CreateInstance(ReportPage page, DataBand parentDataBand, SubreportObject parentSubReport, Report parentReport);
    }
}
