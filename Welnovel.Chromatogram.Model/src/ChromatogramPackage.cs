/*
 * Bundles a main chromatogram with further chromatograms and log entries, and gives ordered and
 * purpose-filtered views over them. AllChromatograms yields the main chromatogram first, creating
 * it if needed, then the Chromatograms collection. GetChromatograms filters that sequence, and
 * AddChromatogram keeps the main chromatogram's Id out of the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    [DataContract, Serializable]
    public class ChromatogramPackage : Item
    {
        /// <summary>
        /// Not a DataMember, so Format is not serialized and a deserialized package holds the
        /// default DataFormat.
        /// </summary>
        private DataFormat _format;
        internal const string IsHackedProp = "IsHacked";
        [DataMember]
        private bool _isHacked;
        public const string ChromatogramProp = "Chromatogram";
        [DataMember]
        private Chromatogram _chromatogram;
        public const string ChromatogramsProp = "Chromatograms";
        [DataMember]
        private Chromatograms _chromatograms;
        internal const string LogEntriesProp = "LogEntries";
        [DataMember]
        private LogEntries _logEntries;

        public DataFormat Format
        {
            get { return _format; }
            set { SetProperty(ref _format, value, "Format"); }
        }

        public bool IsHacked
        {
            get { return _isHacked; }
            set { SetProperty(ref _isHacked, value, IsHackedProp); }
        }

        public Chromatogram Chromatogram
        {
            get { return _chromatogram ?? (_chromatogram = SetProperty(new Chromatogram())); }
            set { SetProperty(ref _chromatogram, value ?? new Chromatogram(), ChromatogramProp); }
        }

        public Chromatograms Chromatograms
        {
            get { return _chromatograms ?? (_chromatograms = SetProperty(new Chromatograms())); }
            set { SetProperty(ref _chromatograms, value ?? new Chromatograms(), ChromatogramsProp); }
        }

        public LogEntries LogEntries
        {
            get { return _logEntries ?? (_logEntries = SetProperty(new LogEntries())); }
            set { SetProperty(ref _logEntries, value ?? new LogEntries(), LogEntriesProp); }
        }

        public IEnumerable<Chromatogram> AllChromatograms
        {
            get
            {
                // The main chromatogram is always yielded, even when the collection is empty.
                yield return Chromatogram;
                foreach (var chromatogram in Chromatograms)
                {
                    yield return chromatogram;
                }
            }
        }

        public bool AddChromatogram(Chromatogram chromatogram)
        {
            // A chromatogram whose Id EqualIds matches with the main one is refused with false;
            // anything else goes to AddOrSet and true is returned.
            if (Chromatogram.EqualIds(chromatogram))
            {
                return false;
            }
            Chromatograms.AddOrSet(chromatogram);
            return true;
        }

        public IEnumerable<Chromatogram> GetChromatograms(ChromatogramPurpose purpose, bool alwaysIncludeMainChromatogram = false)
        {
            // Any negative purpose means no filtering: the whole of AllChromatograms comes back.
            if (purpose < 0)
            { // All
                return (AllChromatograms);
            }
            // The query is deferred, so Chromatograms, Chromatogram and each Purpose are read when
            // it is enumerated, not when this method returns. With alwaysIncludeMainChromatogram
            // set, the main one is kept even when its Purpose differs.
            return (from chromatogram in AllChromatograms
                    where (chromatogram.Purpose == purpose) || (alwaysIncludeMainChromatogram && (chromatogram == Chromatogram))
                    select chromatogram);
        }
    }
}
