/*
 * Keeps the peaks of a chromatogram's integrable channels sized to its settings, and copies a
 * selected calibration level into peak concentrations. Setting Chromatogram subscribes to the
 * chromatogram, its channel collection, each integrable channel and each peak collection. It then
 * resizes each peak's level array and identification list. Later events for added channels,
 * replaced or added peaks, and changed size, level number or identification count repeat that work
 * for the affected items. A concentration change made outside the level copy resets the level
 * number to 0 unless blocked.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Keeps the calibration level arrays and mass-spectrum identification slots of every peak in
    /// integrable channels sized to the chromatogram's settings, following channel and peak
    /// changes.
    /// </summary>
    public class GraduationLevelController : BasePropertyChanged
    {
        /// <summary>
        /// The attached chromatogram; while it is null, IsValid is false and every handler returns
        /// at once.
        /// </summary>
        private Chromatogram.Model.Chromatogram _chromatogram;
        /// <summary>
        /// Set only through BlockPropertyChange; while true, Concentration_PropertyChanged leaves
        /// the level number alone.
        /// </summary>
        private bool _blockPropertyChange;


        public Chromatogram.Model.Chromatogram Chromatogram
        {
            get
            {
                return _chromatogram;
            }
            set
            {
                // Unsubscribing from the previous chromatogram first keeps its events from
                // reaching this controller.
                Subscribe(_chromatogram, false);
                _chromatogram = value;
                // For a new chromatogram Subscribe only attaches the chromatogram's own
                // PropertyChanged; channel and peak handlers are attached by
                // SetupGraduationLevelsSize below.
                Subscribe(_chromatogram, true);
                // IsValid must be true before SetupGraduationLevelsSize runs, because
                // CreatePeakMSDClasses returns early otherwise and peaks would keep their old
                // identification count.
                IsValid = _chromatogram != null;
                SetupGraduationLevelsSize();
                OnPropertyChanged("Chromatogram");
            }
        }

        /// <summary>
        /// True exactly when a chromatogram is attached; every event handler and
        /// ApplyGraduationLevels check it first.
        /// </summary>
        public bool IsValid { get; private set; }


        private void Subscribe(Chromatogram.Model.Chromatogram chromatogram, bool flg)
        {
            if (chromatogram == null)
            {
                return;
            }
            // Removing before adding keeps at most one subscription even when called repeatedly.
            chromatogram.PropertyChanged -= ChromatogramPropertyChanged;
            // Detaching walks all channels, not only integrable ones, which also covers channels
            // subscribed in Channels_CollectionChanged, where integrability is not checked.
            if (!flg)
            {
                chromatogram.Channels.CollectionChanged -= Channels_CollectionChanged;
                foreach (var channel in chromatogram.Channels)
                {
                    SubscibeToChannel(channel, false);
                    SubscribeToPeaks(chromatogram, channel.Peaks, false);
                    foreach (var peak in channel.Peaks)
                    {
                        // SubscribeToPeaks with false leaves Concentration handlers in place, so
                        // they are removed here for every peak.
                        peak.Concentration.PropertyChanged -= Concentration_PropertyChanged;
                    }
                }
                return;
            }
            chromatogram.PropertyChanged += ChromatogramPropertyChanged;
        }

        public int GraduationLevelNumber
        {
            get
            {
                // -1 means no chromatogram is attached.
                return _chromatogram == null ? -1 :_chromatogram.GraduationLevelNumber;
            }
        }
        private void ChromatogramPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            // Size changes resize and resubscribe everything, a level number change copies that
            // level into concentrations, and a count change resizes identification lists; other
            // property names are ignored.
            if (e.PropertyName == "GraduationLevelSize")
            {
                SetupGraduationLevelsSize();
            }
            else if (e.PropertyName == "GraduationLevelNumber")
            {
                ApplyGraduationLevels();
            }
            else if (e.PropertyName == "MSDIdentificationCount")
            {
                CreatePeaksMSDClasses((Chromatogram.Model.Chromatogram)sender);
            }
        }

        private void CreatePeaksMSDClasses(Chromatogram.Model.Chromatogram chromatogram)
        {
            if (!IsValid)
            {
                return;
            }
            var count = chromatogram.MSDIdentificationCount;
            foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                foreach (var peak in channel.Peaks)
                {
                    CreatePeakMSDClasses(peak, count);
                }
            }
        }

        private void CreatePeakMSDClasses(Peak peak, int count)
        {
            if (peak == null || !IsValid)
            {
                return;
            }
            // Extra slots are cut from the end; missing slots are appended as new empty
            // identifications, and existing ones are kept in order.
            if (peak.MsdIdentifications.Count > count)
            {
                // Example: five identifications and count 3 give a new collection holding the
                // first three; when the counts already match, the existing collection is left in
                // place.
                var list = peak.MsdIdentifications.Take(count);
                peak.MsdIdentifications = CreateMSDIdentifications(list);
            }
            else if (peak.MsdIdentifications.Count < count)
            {
                // Example: two identifications and count 4 give a new collection with both plus
                // two new MsdIdentification objects.
                peak.MsdIdentifications = CreateMSDIdentifications(peak.MsdIdentifications, count);
            }
        }

        /// <summary>
        /// Copies items in order into a new collection, then pads with new identifications up to
        /// count; with the default count of 0 it only copies.
        /// </summary>
        private MsdIdentifications CreateMSDIdentifications(System.Collections.Generic.IEnumerable<MsdIdentification> items, int count = 0)
        {
            var msdIdentifications = new MsdIdentifications();
            foreach (var item in items)
            {
                msdIdentifications.Add(item);
            }
            while (msdIdentifications.Count < count)
            {
                msdIdentifications.Add(new MsdIdentification());
            }
            return msdIdentifications;

        }

        /// <summary>
        /// Runs on attach and on each GraduationLevelSize change, and raises
        /// GraduationLevelSizeChanged only after every integrable channel's peaks are resized.
        /// </summary>
        private void SetupGraduationLevelsSize()
        {
            var chromatogram = Chromatogram;
            if (chromatogram == null)
            {
                return;
            }
            // Detach before attach so repeated setup leaves exactly one handler.
            chromatogram.Channels.CollectionChanged -= Channels_CollectionChanged;
            chromatogram.Channels.CollectionChanged += Channels_CollectionChanged;

            foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                var peaks = channel.Peaks;
                SubscibeToChannel(channel, true);
                SubscribeToPeaks(chromatogram, peaks, true);
            }
            // Copying the delegate to a local means a handler removed between the check and the
            // call cannot turn the call into a null invocation.
            var del = GraduationLevelSizeChanged;
            if (del != null)
            {
                del();
            }
        }

        /// <summary>
        /// With flg false only the peak collection handler is removed; with flg true it also
        /// resizes names, level arrays and identification lists from the given chromatogram, not
        /// the attached one.
        /// </summary>
        private void SubscribeToPeaks(Chromatogram.Model.Chromatogram chromatogram, Peaks peaks, bool flg)
        {
            peaks.CollectionChanged -= peaks_CollectionChanged;
            if (!flg)
            {
                return;
            }
            // A null chromatogram leaves the collection with no peak handler, because the detach
            // above has already run.
            if (chromatogram == null)
            {
                return;
            }
            // Names are resized before the peaks so both use the same level size.
            chromatogram.ResizeGraduationNames();
            var msdIdentificationCount = chromatogram.MSDIdentificationCount;

            peaks.CollectionChanged += peaks_CollectionChanged;
            foreach (var peak in peaks)
            {
                // Detaching before attaching keeps one Concentration handler per peak across
                // repeated calls.
                peak.Concentration.PropertyChanged -= Concentration_PropertyChanged;
                peak.Concentration.PropertyChanged += Concentration_PropertyChanged;
                Resize(peak, chromatogram);
                CreatePeakMSDClasses(peak, msdIdentificationCount);
            }
        }

        private void SubscibeToChannel(Channel channel, bool flg)
        {
            channel.PropertyChanged -= channel_PropertyChanged;
            if (!flg)
            {
                return;
            }
            channel.PropertyChanged += channel_PropertyChanged;
        }

        private void channel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            // A replaced Peaks collection is subscribed and sized through the channel's owning
            // chromatogram.
            if (e.PropertyName == "Peaks")
            {
                var channel = (Channel)sender;
                SubscribeToPeaks(channel.FindOwner<Chromatogram.Model.Chromatogram>(), channel.Peaks, true);
            }
        }
        private void Channels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            // For Remove and Reset actions NewItems is null, so only added channels are processed.
            var items = e.NewItems;
            if (items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                var chanel = item as Channel;
                if (chanel != null)
                {
                    // Peaks are sized before the channel handler is attached; unlike in
                    // SetupGraduationLevelsSize, IsIntegrable is not checked here.
                    SubscribeToPeaks(chanel.FindOwner<Chromatogram.Model.Chromatogram>(), chanel.Peaks, true);
                    SubscibeToChannel(chanel, true);
                }
            }
        }
        private void Concentration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            var chromatogram = Chromatogram;
            // The block stops only this reset; the copy in SetupGraduationLevel avoids it by
            // detaching the handler instead.
            if (chromatogram == null || _blockPropertyChange)
            {
                return;
            }
            // Setting the level to 0 after a manual concentration edit would otherwise come back
            // as an event and reapply levels.
            chromatogram.PropertyChanged -= ChromatogramPropertyChanged;
            // A concentration edited by hand no longer matches any level, so the selection is
            // cleared.
            chromatogram.GraduationLevelNumber = 0;
            chromatogram.PropertyChanged += ChromatogramPropertyChanged;
        }

        private void peaks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!IsValid)
            {
                return;
            }

            if (e.NewItems != null)
            {
                foreach (Peak peak in e.NewItems)
                {
                    // Resize falls back to the attached chromatogram, which is non-null whenever
                    // IsValid is true.
                    Resize(peak);
                    var chromatogram = _chromatogram;
                    if (chromatogram == null)
                    {
                        continue;
                    }
                    // Names are resized again for each added peak, before its identification list
                    // is sized.
                    chromatogram.ResizeGraduationNames();
                    CreatePeakMSDClasses(peak, chromatogram.MSDIdentificationCount);
                }
            }
        }



        /// <summary>
        /// Without an explicit chromatogram the attached one is used; with neither attached this
        /// throws.
        /// </summary>
        private void Resize(Peak peak, Chromatogram.Model.Chromatogram chromatogram = null)
        {
            var local = chromatogram ?? Chromatogram;
            peak.ResizeGraduationLevels(local.GraduationLevelSize);
        }

        /// <summary>
        /// Raised at the end of each SetupGraduationLevelsSize call that finds a chromatogram, so
        /// on attach and on GraduationLevelSize changes.
        /// </summary>
        public event Action GraduationLevelSizeChanged;

        public void ApplyGraduationLevels()
        {
            if (!IsValid)
            {
                return;
            }
            // Passing this controller's own handler lets the copy detach it per peak, so the
            // selected level survives the writes.
            SetupGraduationLevel(Chromatogram, Concentration_PropertyChanged);
        }

        /// <summary>
        /// Example: GraduationLevelNumber 2 gives index 1, so GraduationLevels[1].Value and .Delta
        /// go into each permanent peak of each integrable channel. Without a handler, the writes
        /// still reach any subscribed Concentration_PropertyChanged, which sets the level to 0
        /// unless blocked; the loop still finishes because index was read beforehand.
        /// </summary>
        public static void SetupGraduationLevel(Chromatogram.Model.Chromatogram chromatogram, PropertyChangedEventHandler handler = null)
        {
            // Level numbers start at 1; 0 or less means none is selected and nothing changes.
            var index = chromatogram.GraduationLevelNumber - 1;
            if (index < 0)
            {
                return;
            }
            foreach (var channel in chromatogram.Channels.Where(a => a.IsIntegrable))
            {
                foreach (var peak in channel.Peaks.Where(a => a.IsPermanent))
                {
                    // Peaks with fewer stored levels than the selected number are skipped.
                    if (index >= peak.GraduationLevels.Length)
                    {
                        continue;
                    }
                    // The handler is detached while copying, so writing Value and Delta is not
                    // taken as a manual edit that clears the level.
                    if (handler != null)
                    {
                        peak.Concentration.PropertyChanged -= handler;
                    }
                    var plc = peak.GraduationLevels[index];
                    peak.Concentration.Value = plc.Value;
                    peak.Concentration.Delta = plc.Delta;
                    if (handler != null)
                    {
                        peak.Concentration.PropertyChanged += handler;
                    }
                }
            }
        }

        /// <summary>
        /// While blocked, concentration changes no longer clear the selected level.
        /// </summary>
        public void BlockPropertyChange(bool flg)
        {
            // Nothing here clears the flag again, so a caller that sets it to true must set it
            // back to false.
            _blockPropertyChange = flg;
        }
    }
}
