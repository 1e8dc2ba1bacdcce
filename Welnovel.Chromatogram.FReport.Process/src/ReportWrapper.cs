/*
 * Wraps a FastReport report built from a ReportTemplate and exposes its SHOW bands as BandWrapper
 * objects for editing. Bands loads the template into Report on first access, wraps the outermost
 * SHOW data and group bands, and then restores their saved state from the settings keyed by the
 * template Id. VisualChildren flattens those wrappers for display, Serialize and Deserialize move
 * band state to and from an XML string rooted at ReportWrapperStorage, and ResetBands drops both
 * cached lists so they are rebuilt on next access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.Chromatogram.Model.Helpers;
using FastReport;
using FastReport.Barcode;

namespace Welnovel.Chromatogram.FReport.Process
{
    public class ReportWrapper: INotifyPropertyChanged
    {
        #region Data

        private readonly ReportSettings _reportSettings;
        private IList<BandWrapper> _bands;
        private readonly ReportTemplate _reportTemplate;
        private IList<BandWrapper> _visualChildren;
        private WelnovelReport<ReportSettings> _report;

        #endregion

        #region Properties

        public IList<BandWrapper> Bands
        {
            get
            {
                if (_bands != null) return _bands;

                // The field is set before loading and restoring, so the Deserialize call below
                // reads Bands through this cached list instead of re-entering the build.
                _bands = new List<BandWrapper>();
                Report.SmartLoad(new MemoryStream(_reportTemplate.Template));

                if (Report.Pages.Count == 0) return _bands;
                // Only DataBand and GroupHeaderBand roots are wrapped; any other SHOW band found
                // is skipped.
                foreach (BandBase band in GetRootShowBands(Report.Pages.OfType<ReportPage>()))
                {
                    if (band is DataBand)
                        _bands.Add(new DataBandWrapper(band as DataBand, this, Visibility.Visible, _reportSettings));

                    if (band is GroupHeaderBand)
                        _bands.Add(new GroupBandWrapper(band as GroupHeaderBand, this, Visibility.Visible, _reportSettings));
                }

                // Saved state is applied before any caller sees the list.
                Deserialize(_reportSettings.RestoreString(ReportTemplate.Id));
                return _bands;
            }
        }

        private IList<BandBase> GetRootShowBands(IEnumerable<ReportPage> pages)
        {
            var showBands = new List<BandBase>();
            foreach (var band in pages.SelectMany(page => page.Bands.OfType<BandBase>()))
                CollectRootShowBands(band, showBands);
            return showBands;
        }

        private void CollectRootShowBands(BandBase band, IList<BandBase> showBands)
        {
            // Recursion stops at the first SHOW band on each path, so SHOW bands nested inside one
            // are not collected separately.
            if (band.Name.Contains("SHOW"))
            {
                showBands.Add(band);
                return;
            }

            var group = band as GroupHeaderBand;
            var data = band as DataBand;
            // A group header is followed into its data band, and a data band into its child bands;
            // any other band ends the search.
            if (group != null)
                CollectRootShowBands(group.Data, showBands);

            if (data == null) return;
                foreach (var b in data.Bands.OfType<BandBase>())
                    CollectRootShowBands(b, showBands);
        }

        public WelnovelReport<ReportSettings> Report
        {
            // Created on first use unless a report was passed to the constructor.
            get { return _report ?? (_report = new WelnovelReport<ReportSettings>()); }
        }

        #endregion

        #region Constructors

        public ReportWrapper(ReportTemplate template, ReportSettings reportSettings)
        {
            _reportTemplate = template;
            _reportSettings = reportSettings;
        }

        public ReportWrapper(ReportTemplate template, WelnovelReport<ReportSettings> report, ReportSettings reportSettings)
        {
            _reportTemplate = template;
            _report = report;
            _reportSettings = reportSettings;
        }

        #endregion

        #region Implementation

        public IEnumerable<BandWrapper> VisualChildren
        {
            get
            {
                if(_visualChildren == null)
                {
                    _visualChildren = new List<BandWrapper>();
                    foreach (BandWrapper b in Bands)
                    {
                        // Bands marked ShowInEditor appear themselves; any other band is replaced
                        // by its own visual children, one level of flattening here.
                        if(b.ShowInEditor)
                        {
                            _visualChildren.Add(b);
                        }else
                        {
                            foreach (BandWrapper c in b.VisualChildren)
                            {
                                _visualChildren.Add(c);
                            }
                        }
                    }
                }
                return _visualChildren;
            }
        }

        #endregion

        #region Properties

        public ReportTemplate ReportTemplate
        {
            get { return _reportTemplate; }
        }

        private void Serialize(XElement element)
        {
            Bands.Serialize(element);
        }

        private void Deserialize(XElement element)
        {
            Bands.Deserialize(element);
        }

        public string Serialize()
        {
            var document = new XDocument();

            var storage = new XElement("ReportWrapperStorage");
            document.Add(storage);

            Serialize(storage);
            var sb = new StringBuilder();
            // The result is the XML text that Deserialize(string) expects: the
            // ReportWrapperStorage root with whatever each SHOW band wrote into it.
            document.Save(new StringWriter(sb));
            return sb.ToString();
        }

        public void Deserialize(string source)
        {
            // Malformed text, a missing ReportWrapperStorage root, or an exception while restoring
            // all end quietly without reporting an error.
            try
            {
                var document = XDocument.Parse(source);
                var storageElement = document.Element("ReportWrapperStorage");
                if (storageElement == null)
                    return;

                Deserialize(storageElement);
            }
            catch
            {
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public void ResetBands()
        {
            
            // Both caches are cleared because VisualChildren is derived from Bands; the next read
            // reloads the template into Report and restores the settings again.
            _bands = null;
            PropertyChanged.Raise(this, "Bands");
            _visualChildren = null;
            PropertyChanged.Raise(this, "VisualChildren");
        }

    }
}
