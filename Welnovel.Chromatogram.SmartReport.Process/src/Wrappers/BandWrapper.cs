/*
 * Wraps FastReport bands in a tree that an editor can display. Each wrapper keeps its child
 * wrappers, and the band's name decides two things: whether it is shown in the editor (name
 * contains SHOW) and whether its subtree is cut off (name contains END). VisualChildren flattens
 * the tree so that visible descendants of hidden bands appear under the nearest shown ancestor.
 * IsEnabled and NewPage change the band and then call abstract hooks so subclasses can carry the
 * change on to related bands. XmlInclude registers the three subclasses for XML serialization.
 */
using System;
using Welnovel.Chromatogram.Model.Helpers;
using FastReport;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.SmartReport.Process.Wrappers
{
    [Serializable]
    [XmlInclude(typeof(DataBandWrapper))]
    [XmlInclude(typeof(TableBandWrapper))]
    [XmlInclude(typeof(GroupBandWrapper))]
    public abstract class BandWrapper : NotifyPropertyChanged
    {
        #region Nested types

        public const string ShowMarker = "SHOW";
        public const string EndMarker = "END";

        #endregion

        #region Public properties

        public BandBase Band { get; protected set; }

        public IList<BandWrapper> Bands
        {
            get { return _bands; }
        }

        #endregion

        #region Protected properties

        private readonly IList<BandWrapper> _bands = new List<BandWrapper>();

        #endregion

        #region Constructors

        protected BandWrapper(BandBase band)
        {
            // Markers are matched by case-sensitive substring, so a name holding both is shown and
            // also stops the walk. Band is not assigned here; each subclass constructor must set
            // it.
            ShowInEditor = band.Name.Contains(ShowMarker);
            IsStop = band.Name.Contains(EndMarker);
        }

        #endregion

        #region Protected methods

        protected bool IsStop { get; set; }


        #endregion

        #region Public methods

        public IEnumerable<BandWrapper> VisualChildren
        {
            get
            {
                // Built on first read and then cached, so bands added to Bands later never appear.
                if (_visualChildren == null)
                {
                    _visualChildren = new List<BandWrapper>();
                    
                    // A stop band lists no children of its own, although its parent can still list
                    // the band itself.
                    if (IsStop) return _visualChildren;

                    foreach (var b in Bands)
                    {
                        if (b.ShowInEditor)
                        {
                            _visualChildren.Add(b);
                        }
                        else
                        {
                            // Hidden bands are skipped but their visible descendants are lifted
                            // up. For example, a hidden A with shown children B and C contributes
                            // B and C here.
                            foreach (var child in b.VisualChildren)
                            {
                                _visualChildren.Add(child);
                            }
                        }
                    }
                }

                return _visualChildren;
            }
        }

        internal bool ShowInEditor { get; set; }

        private IList<BandWrapper> _visualChildren;

        public string Name
        {
            get { return Band.Name; }
        }

        public string GuiName
        {
            // Tag is the display name when it is set; otherwise the band name is used.
            get { return !string.IsNullOrEmpty(Band.Tag) ? Band.Tag : Band.Name; }
        }

        private const string IsEnabledPropertyName = "IsEnabled";
        public bool IsEnabled
        {
            get { return Band.Visible; }
            set
            {
                // The early return keeps an unchanged value from re-running the hook and the
                // notification, which also stops repeated cascades through child wrappers.
                if (value == Band.Visible)
                {
                    return;
                }

                Band.Visible = value;
                SetBandVisibility(value);
                RaisePropertyChanged(IsEnabledPropertyName);
            }
        }

        private const string NewPagePropertyName = "NewPage";
        public bool NewPage
        {
            get
            {
                // Reads from the band's first DataHeaderBand child if it has one, otherwise from
                // the band itself. Returns true only when both page-break flags are set.
                var band = Band.ChildObjects.OfType<DataHeaderBand>().FirstOrDefault() ?? Band;
                return band.FirstRowStartsNewPage && band.StartNewPage;
            }
            set
            {
                var band = Band.ChildObjects.OfType<DataHeaderBand>().FirstOrDefault() ?? Band;
                // Returns early only when both flags already equal the value; otherwise both are
                // set together.
                if (value == band.FirstRowStartsNewPage && value == band.StartNewPage)
                {
                    return;
                }

                band.FirstRowStartsNewPage = value;
                band.StartNewPage = value;
                SetBandNewPage(value);
                RaisePropertyChanged(NewPagePropertyName);
            }
        }

        /// <summary>
        /// Subclass hooks that run after the band itself has been changed.
        /// </summary>
        protected abstract void SetBandVisibility(bool visible);
        protected abstract void SetBandNewPage(bool newPage);
        #endregion
    }
}
