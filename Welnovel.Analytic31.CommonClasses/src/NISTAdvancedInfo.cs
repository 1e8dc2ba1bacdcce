/*
 * Data holders for extended NIST information on a compound, with its retention-index data grouped
 * in RIInfo.
 */
using System.Collections.Generic;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.Analytic31.CommonClasses
{
    public class NISTAdvancedInfo : NISTBaseResult
    {
        /// <summary>
        /// Created once per instance and exposed only through TagInfo, which has no setter, so
        /// callers fill this dictionary in place.
        /// </summary>
        private Dictionary<int, string> _dic = new Dictionary<int, string>();

        public string Formula { get; set; }
        public string Contributor { get; set; }

        public uint MolecularMass { get; set; }

        public int CasNo { get; set; }
        public int NistNo { get; set; }

        public uint IDNo { get; set; }

        public int OtherLibs { get; set; }

        public string[] Synonyms { get; set; }

        public Dictionary<int, string> TagInfo => _dic;

        public List<PointD> LargestPeaks { get; set; }

        public RIInfo RiInfo { get; set; }
    }
    /// <summary>
    /// Данные об индексах удержания
    /// </summary>
    public class RIInfo
    {
        public RetentionIndex RetentionIndex { get; set; }
        /// <summary>
        /// Read-only view of a list created with the object, so records are added to the returned
        /// list rather than replacing it.
        /// </summary>
        public List<RIRec> RiRecs
        {
            get { return _riRec; }
        }

        private readonly List<RIRec> _riRec=new List<RIRec>();
    }
}
