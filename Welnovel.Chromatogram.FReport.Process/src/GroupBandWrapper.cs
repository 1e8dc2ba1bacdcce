/*
 * Wraps a FastReport GroupHeaderBand with exactly one child wrapper. When it is enabled or
 * disabled, it switches all the group's related bands together.
 */
using FastReport;
using System.Windows;
namespace Welnovel.Chromatogram.FReport.Process
{
    public class GroupBandWrapper : BandWrapper
    {
        public GroupBandWrapper(GroupHeaderBand band, ReportWrapper report, Visibility visibility, ReportSettings reportSettings)
            : base(band, report, visibility, reportSettings)
        {
            // As in DataBandWrapper, END in this band's name collapses the child wrapper.
            var vis = band.Name.Contains(EndMarker) ? Visibility.Collapsed : Visibility.Visible;
            Band = band;
            // A group wraps its nested group if present, otherwise its Data band.
            if (band.NestedGroup != null)
                Bands.Add(new GroupBandWrapper(band.NestedGroup, report, vis, reportSettings));
            else
                Bands.Add(new DataBandWrapper(band.Data, report, vis, reportSettings));
        }

        protected override void SetBandVisibility(bool visible)
        {
            // Switches the header, footer, group footer and child band. It then sets IsEnabled on
            // the single child wrapper, which continues through the nested groups down to the data
            // band.
            var band = Band as GroupHeaderBand;
            if (band == null)
                return;

            if (band.Header != null)
                band.Header.Visible = visible;

            if (band.Footer != null)
                band.Footer.Visible = visible;

            if (band.GroupFooter != null)
                band.GroupFooter.Visible = visible;

            if (band.Child != null)
                 band.Child.Visible = visible;

            foreach (var child in Bands)
            {
                child.IsEnabled = visible;
            }
        }
    }
}
