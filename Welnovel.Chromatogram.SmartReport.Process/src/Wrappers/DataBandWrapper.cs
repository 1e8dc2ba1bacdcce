/*
 * Wraps a FastReport DataBand and builds the wrapper tree below it. Nested data bands become table
 * wrappers when their name contains the table marker and data wrappers otherwise, and group header
 * bands become group wrappers. Turning the band on or off also switches its header, footer and
 * child band, and every child wrapper. Filter is exposed with change notification, and Sort
 * exposes the band's own collection.
 */
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    public class DataBandWrapper : BandWrapper
    {
        #region Constructors

        public DataBandWrapper(DataBand band)
            : base(band)
        {
            // Band is assigned here because the base constructor only reads the name of the band
            // it is given.
            Band = band;
            foreach (BandBase child in band.Bands)
            {
                // Child bands of any other kind are not wrapped.
                if (child is DataBand)
                    Bands.Add(child.Name.Contains(TableBandWrapper.TableBandId)
                                  ? new TableBandWrapper(child as DataBand)
                                  : new DataBandWrapper(child as DataBand));
                if (child is GroupHeaderBand)
                    Bands.Add(new GroupBandWrapper(child as GroupHeaderBand));
            }
        }

        #endregion

        protected override void SetBandVisibility(bool visible)
        {
            var dataBand = Band as DataBand;
            if (dataBand == null)
                return;
            if (dataBand.Header != null)
                dataBand.Header.Visible = visible;
            if (dataBand.Footer != null)
                dataBand.Footer.Visible = visible;
            if (dataBand.Child != null)
                dataBand.Child.Visible = visible;
            // Setting IsEnabled on each child wrapper cascades further down through that wrapper's
            // own hook.
            foreach (var childBand in Bands)
            {
                childBand.IsEnabled = visible;
            }
        }

        /// <summary>
        /// Does nothing, so a NewPage change affects only the band the base setter picked.
        /// </summary>
        protected override void SetBandNewPage(bool newPage)
        {

        }

        #region Public properties

        public string Filter
        {
            get
            {
                return ((DataBand)Band).Filter;
            }
            set
            {
                ((DataBand)Band).Filter = value;
                RaisePropertyChanged("Filter");
            }
        }

        /// <summary>
        /// Returns the band's collection itself, so edits made through it change the band's sort
        /// directly, with no change notification.
        /// </summary>
        public SortCollection Sort
        {
            get
            {
                return ((DataBand)Band).Sort;
            }
            
        }
        #endregion

    }
}
