/*
 * Wraps a FastReport DataBand. It creates wrappers for its nested DataBand and GroupHeaderBand
 * children and skips any other kind of band.
 */
using FastReport;
using System;
using System.Linq;
using System.Windows;
namespace Welnovel.Chromatogram.FReport.Process
{
    public class DataBandWrapper : BandWrapper
    {
        public DataBandWrapper(DataBand band, ReportWrapper report, Visibility visibility, ReportSettings reportSettings)
            : base(band, report, visibility, reportSettings)
        {
            Band = band;
            foreach (BandBase chBand in band.Bands)
            {
                // Depends only on the parent's name, so when it contains END every child wrapper
                // gets Collapsed.
                var vis = band.Name.Contains(BandWrapper.EndMarker) ? Visibility.Collapsed : Visibility.Visible;
                if (chBand is DataBand)
                {
                    Bands.Add(new DataBandWrapper(chBand as DataBand, report, vis, reportSettings));
                }
                if (chBand is GroupHeaderBand)
                {
                    Bands.Add(new GroupBandWrapper(chBand as GroupHeaderBand, report, vis, reportSettings));
                }
            }
        }

        #region Overrides of BandWrapper
        protected override void SetBandVisibility(bool visible)
        {
            // Switching the band also switches its header, footer and child band. It then sets
            // IsEnabled on each child wrapper, which repeats the same steps further down the tree.
            var band = Band as DataBand;
            if (band == null)
                return;

            if (band.Header != null)
                band.Header.Visible = visible;

            if (band.Footer != null)
                band.Footer.Visible = visible;

            if (band.Child != null)
                band.Child.Visible = visible;

            foreach (var child in Bands)
            {
                child.IsEnabled = visible;
            }
        }
        #endregion
    }
}
