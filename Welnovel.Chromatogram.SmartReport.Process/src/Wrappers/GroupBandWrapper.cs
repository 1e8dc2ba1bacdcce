/*
 * Wraps a FastReport group header band so a group's parts are shown or hidden as one unit. The
 * constructor builds a chain of wrappers down through the nested groups to the data band. Toggling
 * visibility hides the header, footer, group footer and child bands and passes the state on to the
 * single inner wrapper. The page-break setting is not applied to groups.
 */
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class GroupBandWrapper : BandWrapper
    {
        #region Constructors

        public GroupBandWrapper(GroupHeaderBand band)
            : base(band)
        {
            Band = band;
            // A group wraps exactly one band: its nested group if present, otherwise its Data band.
            if (band.NestedGroup != null)
                Bands.Add(new GroupBandWrapper(band.NestedGroup));
            else
                Bands.Add(new DataBandWrapper(band.Data));
        }

        #endregion

        /// <summary>
        /// Also toggles GroupFooter, which plain data bands do not have.
        /// </summary>
        protected override void SetBandVisibility(bool visible)
        {
            // A Band that is not a group header is left unchanged.
            var groupBand = Band as GroupHeaderBand;
            if (groupBand == null)
                return;
            if (groupBand.Header != null)
                groupBand.Header.Visible = visible;
            if (groupBand.Footer != null)
                groupBand.Footer.Visible = visible;
            if (groupBand.GroupFooter != null)
                groupBand.GroupFooter.Visible = visible;
            if (groupBand.Child != null)
                groupBand.Child.Visible = visible;
            // Bands holds only the inner group or data wrapper added in the constructor.
            foreach (var childBand in Bands)
            {
                childBand.IsEnabled = visible;
            }
        }

        /// <summary>
        /// Intentionally empty: a group's NewPage is never changed through this wrapper.
        /// </summary>
        protected override void SetBandNewPage(bool newPage)
        {
        }
    }
}
