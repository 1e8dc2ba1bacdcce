// Stand-in for the NIST MS Search wrapper nistmsclp (namespace NISTMSCL), whose native search
// engine nistms$.dll is not in the repo. A library is a folder holding NIST .msp text files
// (Name:, Formula:, MW:, CAS#:, NIST#:, Synon:, Num Peaks: and "mass abundance" pairs);
// SEARCH_IO reads them at NISTMS_INITIALIZE_ALL and answers the calls the callers make with a
// weighted dot-product match over the active libraries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace NISTMSCL
{
    public class SEARCH_IO
    {
        private const int NoHitsFound = 2;
        private const int CannotOpenLibFiles = -10;
        private const int BadInputData = -102;
        private const int NotInitialized = -407;
        private const int MaxSpecLocsTooSmall = -605;
        /// <summary>
        /// Libraries are read only from .msp text files. The NIST engine reads its own binary
        /// library files, so a folder installed with NIST MS Search counts as no library here
        /// unless it also holds .msp files.
        /// </summary>
        private const string LibraryFilePattern = "*.msp";

        public SRCH_CONTROLS cntls;
        public HIT_LIST hit_list;
        public CONSTRAINTS constraints;
        public MASS_SPECTRUM userms;
        public MASS_SPECTRUM libms;
        public STDATA stdata;
        public string lib_paths;
        public sbyte[] lib_types;
        public sbyte[] active_libs;
        public uint num_libs;
        public string work_dir_path;
        public string string_in;
        public INTERP_MS_CLI interp_ms;
        public INC_NAME_INFO name_info;
        public AUX_DATA aux_data;
        public object callback;
        public int input_spec_loc;
        public int error_code;

        private List<List<LibrarySpectrum>> _libraries;
        private List<int> _candidates = new List<int>();

        public void nistms_search(MSSEARCH_TYPE type)
        {
            error_code = 0;
            switch (type)
            {
                case MSSEARCH_TYPE.NISTMS_INSTALLED_VERSION:
                    return;
                case MSSEARCH_TYPE.NISTMS_INITIALIZE_ALL:
                    Initialize();
                    return;
            }
            if (_libraries == null)
            {
                error_code = NotInitialized;
                return;
            }
            switch (type)
            {
                case MSSEARCH_TYPE.NISTMS_PRESEARCH:
                    Presearch();
                    break;
                case MSSEARCH_TYPE.NISTMS_SEARCH:
                    _candidates = ActiveLocations().ToList();
                    FullSearch();
                    break;
                case MSSEARCH_TYPE.NISTMS_FULLSEARCH:
                    FullSearch();
                    break;
                case MSSEARCH_TYPE.NISTMS_INTERPRET:
                    Interpret();
                    break;
                case MSSEARCH_TYPE.NISTMS_DISPLAY_LIBRARY_SPEC:
                    DisplayLibrarySpectrum();
                    break;
                case MSSEARCH_TYPE.NISTMS_CASNO_TO_SPEC_LOC:
                    CasToLocation();
                    break;
                case MSSEARCH_TYPE.NISTMS_NAME_TO_NAME_INFO:
                    name_info.name_key = NameKey(string_in);
                    break;
            }
        }

        public void clear()
        {
            cntls = null;
            hit_list = null;
            constraints = null;
            userms = null;
            libms = null;
            stdata = null;
            string_in = null;
            interp_ms = null;
            name_info = null;
            aux_data = null;
            callback = null;
            input_spec_loc = 0;
        }

        /// <summary>
        /// A folder with .msp files is a library: "mainlib" is the main library, "replib" the
        /// replicate library, any other a user library; -1 for a folder that is no library.
        /// </summary>
        public static int GetLibraryType(ref string path, int numbytes)
        {
            if (!Directory.Exists(path) || !Directory.EnumerateFiles(path, LibraryFilePattern).Any())
            {
                return -1;
            }
            var name = Path.GetFileName(path.TrimEnd('\\', '/'));
            if (string.Equals(name, "mainlib", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            if (string.Equals(name, "replib", StringComparison.OrdinalIgnoreCase))
            {
                return 4;
            }
            return 2;
        }

        public static int GetNumberOfEntries(string path)
        {
            return ReadLibrary(path).Count;
        }

        /// <summary>
        /// The library number (its position in lib_paths) of a spectrum location.
        /// </summary>
        public static int LIB_NUM(ref int specLoc)
        {
            return specLoc >> 24;
        }

        private static int ToLocation(int library, int index)
        {
            return (library << 24) | (index + 1);
        }

        private LibrarySpectrum FromLocation(int location)
        {
            int library = location >> 24;
            int index = (location & 0xFFFFFF) - 1;
            if (library < 0 || library >= _libraries.Count || index < 0 || index >= _libraries[library].Count)
            {
                return null;
            }
            return _libraries[library][index];
        }

        private void Initialize()
        {
            _libraries = null;
            var libraries = new List<List<LibrarySpectrum>>();
            foreach (var path in (lib_paths ?? string.Empty).Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(path))
                {
                    error_code = CannotOpenLibFiles;
                    return;
                }
                libraries.Add(ReadLibrary(path));
            }
            _libraries = libraries;
        }

        private IEnumerable<int> ActiveLocations()
        {
            foreach (var number in active_libs ?? new sbyte[0])
            {
                if (number == 0)
                {
                    yield break;
                }
                int library = number - 1;
                if (library >= _libraries.Count)
                {
                    continue;
                }
                for (int i = 0; i < _libraries[library].Count; i++)
                {
                    var spectrum = _libraries[library][i];
                    if (constraints != null && (spectrum.MolecularMass < constraints.mw_min || spectrum.MolecularMass > constraints.mw_max))
                    {
                        continue;
                    }
                    yield return ToLocation(library, i);
                }
            }
        }

        private void Presearch()
        {
            _candidates = ActiveLocations().ToList();
            var list = hit_list;
            int count = Math.Min(_candidates.Count, (int)list.max_spec_locs);
            if (list.spec_locs != null)
            {
                for (int i = 0; i < count && i < list.spec_locs.Length; i++)
                {
                    list.spec_locs[i] = _candidates[i];
                }
            }
            list.num_hits_found = (uint)count;
            if (_candidates.Count > list.max_spec_locs)
            {
                _candidates = _candidates.Take(count).ToList();
                error_code = MaxSpecLocsTooSmall;
            }
        }

        private void FullSearch()
        {
            var list = hit_list;
            var user = userms;
            if (user == null || user.mass == null || user.abund == null)
            {
                error_code = BadInputData;
                return;
            }
            int peaks = (int)Math.Min(user.num_peaks, Math.Min(user.mass.Length, user.abund.Length));
            var userPeaks = new Dictionary<uint, double>();
            for (int i = 0; i < peaks; i++)
            {
                userPeaks[user.mass[i]] = user.abund[i];
            }
            var hits = _candidates
                .Select(location => new { Location = location, Spectrum = FromLocation(location) })
                .Where(a => a.Spectrum != null)
                .Select(a => new
                {
                    a.Location,
                    a.Spectrum,
                    Match = Similarity(userPeaks, a.Spectrum.Peaks, false),
                    ReverseMatch = Similarity(userPeaks, a.Spectrum.Peaks, true)
                })
                .Where(a => a.Match > 0)
                .OrderByDescending(a => a.Match)
                .ThenByDescending(a => a.ReverseMatch)
                .Take(Math.Max(list.max_hits_desired, 0))
                .ToList();

            list.num_hits_found = (uint)hits.Count;
            if (hits.Count == 0)
            {
                error_code = NoHitsFound;
                return;
            }
            double sum = hits.Sum(a => (double)a.Match);
            var names = new StringBuilder();
            for (int i = 0; i < hits.Count; i++)
            {
                var hit = hits[i];
                Set(list.spec_locs, i, hit.Location);
                Set(list.sim_num, i, hit.Match);
                Set(list.rev_sim_num, i, hit.ReverseMatch);
                Set(list.hit_prob, i, Math.Max(1, (int)Math.Round(10000 * hit.Match / sum)));
                Set(list.casnos, i, hit.Spectrum.CasNo);
                if (list.max_one_lib_name_len > 0)
                {
                    var name = hit.Spectrum.Name;
                    if (name.Length > list.max_one_lib_name_len - 1)
                    {
                        name = name.Substring(0, list.max_one_lib_name_len - 1);
                    }
                    names.Append(name.PadRight(list.max_one_lib_name_len, '\0'));
                }
            }
            if (list.max_one_lib_name_len > 0)
            {
                list.lib_names = names.ToString();
            }
        }

        private static void Set(int[] array, int index, int value)
        {
            if (array != null && index < array.Length)
            {
                array[index] = value;
            }
        }

        /// <summary>
        /// Match factor 0..999: the squared cosine of the mass-weighted spectra. The reverse match
        /// leaves out the measured peaks that the library spectrum does not have.
        /// </summary>
        private static int Similarity(Dictionary<uint, double> user, Dictionary<uint, double> library, bool reverse)
        {
            double dot = 0, userSum = 0, librarySum = 0;
            foreach (var peak in user)
            {
                if (reverse && !library.ContainsKey(peak.Key))
                {
                    continue;
                }
                var weight = Weight(peak.Key, peak.Value);
                userSum += weight * weight;
                double libraryAbundance;
                if (library.TryGetValue(peak.Key, out libraryAbundance))
                {
                    dot += weight * Weight(peak.Key, libraryAbundance);
                }
            }
            foreach (var peak in library)
            {
                var weight = Weight(peak.Key, peak.Value);
                librarySum += weight * weight;
            }
            if (userSum <= 0 || librarySum <= 0)
            {
                return 0;
            }
            return (int)Math.Round(999 * dot * dot / (userSum * librarySum));
        }

        private static double Weight(uint mass, double abundance)
        {
            return Math.Pow(abundance, 0.53) * Math.Pow(mass, 1.3);
        }

        private void Interpret()
        {
            var list = hit_list;
            var best = list == null || list.spec_locs == null || list.spec_locs.Length == 0 ? null : FromLocation(list.spec_locs[0]);
            if (best == null)
            {
                error_code = NoHitsFound;
                return;
            }
            interp_ms.mw_est[0] = (int)best.MolecularMass;
        }

        private void DisplayLibrarySpectrum()
        {
            var spectrum = FromLocation(input_spec_loc);
            if (spectrum == null)
            {
                error_code = BadInputData;
                return;
            }
            if (libms != null)
            {
                int count = spectrum.Peaks.Count;
                if (libms.mass != null)
                {
                    count = Math.Min(count, libms.mass.Length);
                }
                if (libms.abund != null)
                {
                    count = Math.Min(count, libms.abund.Length);
                }
                int i = 0;
                foreach (var peak in spectrum.Peaks.OrderBy(a => a.Key).Take(count))
                {
                    if (libms.mass != null)
                    {
                        libms.mass[i] = peak.Key;
                    }
                    if (libms.abund != null)
                    {
                        libms.abund[i] = (uint)peak.Value;
                    }
                    i++;
                }
                libms.num_peaks = (uint)count;
            }
            if (aux_data != null)
            {
                aux_data.formula = spectrum.Formula;
                aux_data.mw = spectrum.MolecularMass;
                aux_data.casno = spectrum.CasNo;
                aux_data.specno = spectrum.NistNo;
                aux_data.ident = (uint)(input_spec_loc & 0xFFFFFF);
                aux_data.synonyms = string.Join("\0", spectrum.Synonyms);
                aux_data.contributor = spectrum.Contributor;
                aux_data.other_dbs = 0;
            }
        }

        private void CasToLocation()
        {
            int cas = ParseCas(string_in);
            for (int library = 0; library < _libraries.Count; library++)
            {
                int index = _libraries[library].FindIndex(a => a.CasNo == cas);
                if (index >= 0)
                {
                    hit_list.spec_locs[0] = ToLocation(library, index);
                    hit_list.num_hits_found = 1;
                    return;
                }
            }
            hit_list.num_hits_found = 0;
            error_code = NoHitsFound;
        }

        private static string NameKey(string name)
        {
            return new string((name ?? string.Empty).Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
        }

        private static int ParseCas(string text)
        {
            int cas;
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
            return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out cas) ? cas : 0;
        }

        private static List<LibrarySpectrum> ReadLibrary(string path)
        {
            var result = new List<LibrarySpectrum>();
            foreach (var file in Directory.EnumerateFiles(path, LibraryFilePattern).OrderBy(a => a, StringComparer.OrdinalIgnoreCase))
            {
                LibrarySpectrum current = null;
                int peaksLeft = 0;
                foreach (var rawLine in File.ReadLines(file))
                {
                    var line = rawLine.Trim();
                    if (line.Length == 0)
                    {
                        current = null;
                        peaksLeft = 0;
                        continue;
                    }
                    if (peaksLeft > 0)
                    {
                        var numbers = line.Split(new[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i + 1 < numbers.Length && peaksLeft > 0; i += 2, peaksLeft--)
                        {
                            current.Peaks[(uint)Math.Round(double.Parse(numbers[i], CultureInfo.InvariantCulture))] =
                                double.Parse(numbers[i + 1], CultureInfo.InvariantCulture);
                        }
                        continue;
                    }
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                    {
                        continue;
                    }
                    var key = line.Substring(0, colon).Trim().ToUpperInvariant();
                    var value = line.Substring(colon + 1).Trim();
                    if (key == "NAME")
                    {
                        current = new LibrarySpectrum { Name = value };
                        result.Add(current);
                        continue;
                    }
                    if (current == null)
                    {
                        continue;
                    }
                    switch (key)
                    {
                        case "FORMULA":
                            current.Formula = value;
                            break;
                        case "MW":
                            current.MolecularMass = (uint)Math.Round(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        case "CAS#":
                        case "CASNO":
                            current.CasNo = ParseCas(value);
                            break;
                        case "NIST#":
                        case "NISTNO":
                            current.NistNo = ParseCas(value);
                            break;
                        case "SYNON":
                            current.Synonyms.Add(value);
                            break;
                        case "CONTRIBUTOR":
                            current.Contributor = value;
                            break;
                        case "NUM PEAKS":
                            peaksLeft = int.Parse(value, CultureInfo.InvariantCulture);
                            break;
                    }
                }
            }
            return result;
        }

        private class LibrarySpectrum
        {
            public string Name;
            public string Formula = string.Empty;
            public string Contributor = string.Empty;
            public uint MolecularMass;
            public int CasNo;
            public int NistNo;
            public readonly List<string> Synonyms = new List<string>();
            public readonly Dictionary<uint, double> Peaks = new Dictionary<uint, double>();
        }
    }
}
