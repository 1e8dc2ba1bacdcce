/*
 * Maps a free-text detector name to a DetectorType using a fixed table of Russian and English
 * aliases. A private singleton holds the table. GetDetectorType chooses which input string to
 * match, and the private indexer does a case-insensitive prefix match, returning None when nothing
 * fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    class Detector
    {
        public DetectorType Type { get; private set; }

        public IEnumerable<string> Names { get; private set; }

        /// <summary>
        /// Empty aliases are rejected because StartsWith with an empty string is true, so such an
        /// alias would claim every name; the aliases are copied into a new list.
        /// </summary>
        public Detector(DetectorType type, params string[] names)
        {
            if (names.Any(string.IsNullOrEmpty))
            {
                throw new Exception("Имя детектора не может быть пустым");
            }
            Type = type;
            Names = new List<string>(names);
        }
    }

    public class Detectors
    {
        private static readonly Detectors Instance = new Detectors();
        private readonly IEnumerable<Detector> _detectors;

        private Detectors()
        {
            // Table order matters because the first entry with an alias that prefixes the name
            // wins; Cd has two entries so that the spelled-out conductometric name matches too.
            _detectors = new[]
                             {
                                 new Detector(DetectorType.Dtp, "ДТП", "TCD"),
                                 new Detector(DetectorType.Dtx, "ДТХ", "CCD"),
                                 new Detector(DetectorType.Ecd, "ЭЗД", "ECD"),
                                 new Detector(DetectorType.Fid, "ФИД", "PID"),
                                 new Detector(DetectorType.Hid, "ГИД", "HID"),
                                 new Detector(DetectorType.Pdd, "ПРД", "PDD"),
                                 new Detector(DetectorType.Pfd, "ПФД", "FPD"),
                                 new Detector(DetectorType.Pid, "ПИД", "FID"),
                                 new Detector(DetectorType.Tid, "ТИД", "NPD"),
                                 new Detector(DetectorType.Pfpd, "ППФД", "PFPD"),
                                 new Detector(DetectorType.Uvd, "СФД", "UVD-Vis"),
                                 new Detector(DetectorType.Dad, "ДМД", "DAD"),
                                 new Detector(DetectorType.Rid, "РД", "RI"),
                                 new Detector(DetectorType.Cd, "КД", "CD"),
                                 new Detector(DetectorType.Cd, "Кондуктометрический детектор", "Conductometric detector"),
                                 new Detector(DetectorType.Elsd, "ДИС", "ELSD"),
                                 new Detector(DetectorType.Echd, "ЭХД", "ECHD"),
                                 new Detector(DetectorType.Fld, "ФД", "FLD"),
                                 new Detector(DetectorType.Msd, "МСД", "MSD"),
                                 new Detector(DetectorType.Cld, "ХЛД", "CLD")
                             };
        }

        private DetectorType this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    return DetectorType.None;
                }

                // Both sides are upper-cased, so "tcd-2" starts with "TCD" and resolves to Dtp;
                // any text after an alias still matches.
                var d = _detectors.FirstOrDefault(detector => detector.Names.Any(n => name.ToUpper().StartsWith(n.ToUpper())));

                if (d != null)
                {
                    return d.Type;
                }
                return DetectorType.None;
            }
        }

        /// <summary>
        /// originalDetectortype takes precedence whenever it is non-null, even if it is empty; an
        /// empty value then yields None instead of falling back to detectorName.
        /// </summary>
        public static DetectorType GetDetectorType(string detectorName, string originalDetectortype)
        {
            return Instance[originalDetectortype ?? detectorName];
        }
    }
}
