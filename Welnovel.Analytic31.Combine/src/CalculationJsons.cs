/*
 * Turns chromatograms into peak lists and sums those peaks into report figures.
 * ChromatogramWrapperBase gathers the peaks of every channel in apex-time order, can keep only
 * chosen detector channels, and gives a carbon number to peaks that lack one by copying it from an
 * identified neighbour. DhaAverageChromatogramWrapper merges the peaks of parallel runs, matching
 * them by channel plus name, or by rounded time when a peak has no name.
 * HydrocarbonContentInGasolineFraction sums the mass percents of such an averaged peak list into
 * grouped rows. GasOctaneNum and OctaneNumBundle hold per-group values and pair them into rows,
 * and DhaSettings carries the options the wrappers read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Quantitation;
using Welnovel.Reference;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Welnovel.Reference.Dialog;
using Welnovel.TemperatureFractions.Processor;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    /// <summary>
    /// Does all of its work in the constructor, which fills Groups once; nothing recalculates it
    /// later.
    /// </summary>
    public class HydrocarbonContentInGasolineFraction
    {
        public HydrocarbonContentInGasolineFraction(DhaAverageChromatogramWrapper chromatogram)
        {
            // The fixed groups get English key names, while the extra groups added at the end use
            // the peak's own group text as their name.
            var paraffins = new HydrocarbonContentGroup { Name = "Paraffins" };
            var paraffinNormal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_NormalStructure, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var paraffinIsomeric = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_IsomericStructure, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            // Each Total row also receives every peak added to the rows above it, so the paraffin
            // total is normal plus isomeric.
            var paraffinTotal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            paraffins.Items.AddRange(new[] { paraffinNormal, paraffinIsomeric, paraffinTotal });

            var naphtenes = new HydrocarbonContentGroup { Name = "Naphtenes" };
            var naphtene5 = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_FiveMembered, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var naphtene6 = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_SixMembered, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var naphteneTotal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            naphtenes.Items.AddRange(new[] { naphtene5, naphtene6, naphteneTotal });

            var aromatics = new HydrocarbonContentGroup { Name = "Aromatics" };
            var aromaticBenzene = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Benzene, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var aromaticToluene = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Toluene, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            // These rows are filled by RealComponentCn, not by name, so aromatics with other
            // carbon numbers reach only the aromatic total.
            var aromatic8 = new HydrocarbonContentItem { Name = "∑С8", ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var aromatic9 = new HydrocarbonContentItem { Name = "∑С9", ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var aromatic10 = new HydrocarbonContentItem { Name = "∑С10", ValueOutput = HydrocarbonContentItemOutputFormat.None };
            var aromaticTotal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            aromatics.Items.AddRange(new[] { aromaticBenzene, aromaticToluene, aromatic8, aromatic9, aromatic10, aromaticTotal });

            var olefins = new HydrocarbonContentGroup { Name = "Olefins" };
            var olefinTotal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, ValueOutput = HydrocarbonContentItemOutputFormat.None };
            olefins.Items.Add(olefinTotal);

            var oxygenates = new HydrocarbonContentGroup { Name = "Oxygenates" };
            // The total is added only after the loop, so that it comes after the per-peak
            // oxygenate rows.
            var oxygenateTotal = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, ValueOutput = HydrocarbonContentItemOutputFormat.None };

            // This order is the report order; groups found later are inserted in front of
            // Oxygenates, which stays last.
            Groups.AddRange(new [] { paraffins, naphtenes, aromatics, olefins, oxygenates });

            // Sorting by Time makes the per-peak oxygenate rows appear in elution order.
            var peaks = chromatogram.Peaks.OrderBy(p => p.Time).ToArray();
            foreach (var peak in peaks)
            {
                var value = peak.MassPerc;
                // Peaks whose group text matches none of the known resources map to
                // DhaNotIdentified, match no branch below and add to no fixed row.
                var group = GetGroup2(peak.ComponentGroupStr);
                if (@group == "Paraffins")
                {
                    paraffinNormal.Value += value;
                    paraffinTotal.Value += value;
                }
                if (@group == "Isoparaffins")
                {
                    paraffinIsomeric.Value += value;
                    paraffinTotal.Value += value;
                }
                if (@group == "Aromatics")
                {
                    // The name checks and the carbon-number checks are independent, so one peak
                    // can add to a named row and to a ∑ row, and every aromatic adds to the total.
                    if (Welnovel.Reference.Helpers.StringExtension.IsContains(peak.Component.Names, Resources.DhaHydrocarbonContentInGasolineFraction_Benzene))
                    {
                        aromaticBenzene.Value += value;
                    }
                    if (Welnovel.Reference.Helpers.StringExtension.IsContains(peak.Component.Names, Resources.DhaHydrocarbonContentInGasolineFraction_Toluene))
                    {
                        aromaticToluene.Value += value;
                    }
                    if (peak.RealComponentCn == 8)
                    {
                        aromatic8.Value += value;
                    }
                    if (peak.RealComponentCn == 9)
                    {
                        aromatic9.Value += value;
                    }
                    if (peak.RealComponentCn == 10)
                    {
                        aromatic10.Value += value;
                    }
                    aromaticTotal.Value += value;
                }
                if (@group == "Naphtenes")
                {
                    // Only cycle sizes 5 and 6 have their own rows; a naphtene with
                    // ComponentCycleCn 7 and 1.2 % adds 1.2 to the total alone.
                    if (peak.ComponentCycleCn == 5)
                    {
                        naphtene5.Value += value;
                    }
                    if (peak.ComponentCycleCn == 6)
                    {
                        naphtene6.Value += value;
                    }
                    naphteneTotal.Value += value;
                }
                if (@group == "Olefins")
                {
                    olefinTotal.Value += peak.MassPerc;
                }
                if (@group == "Oxygenates")
                {
                    // Each oxygenate peak gets its own row with its name, so two peaks sharing a
                    // name give two rows rather than one summed row.
                    oxygenates.Items.Add(new HydrocarbonContentItem { Name = peak.Name, Value = peak.MassPerc });
                    oxygenateTotal.Value += peak.MassPerc;
                }
            }
            oxygenates.Items.Add(oxygenateTotal);

            // Collects peaks whose group text is neither a known group nor DhaNotIdentified, with
            // one group per distinct text, in order of first appearance.
            var usedGroups = peaks
                .Where(p => p.ComponentGroupStr != Resources.DhaParaffins && p.ComponentGroupStr != Resources.DhaIsoparaffins && p.ComponentGroupStr != Resources.DhaAromatics && p.ComponentGroupStr != Resources.DhaNaphtenes && p.ComponentGroupStr != Resources.DhaOlefins && p.ComponentGroupStr != Resources.DhaOxygenates && p.ComponentGroupStr != Resources.DhaNotIdentified)
                .GroupBy(p => p.ComponentGroupStr)
                .ToArray();

            foreach (var sameGroup in usedGroups)
            {
                var hydrocarbonContentGr = new HydrocarbonContentGroup { Name = sameGroup.Key };
                // These extra groups get only a Total row, holding the sum of their peaks' mass
                // percents.
                var total = new HydrocarbonContentItem { Name = Resources.DhaHydrocarbonContentInGasolineFraction_Total, IsTotal = true, Value = sameGroup.Sum(p => p.MassPerc) };
                hydrocarbonContentGr.Items.Add(total);
                // With [P, N, A, O, Ox], inserting X gives [P, N, A, O, X, Ox]; then Y gives [P,
                // N, A, O, X, Y, Ox], so found groups keep their order before Oxygenates.
                Groups.Insert(Groups.Count - 1, hydrocarbonContentGr);
            }
        }

        /// <summary>
        /// Maps a group text to a fixed key by exact, case-sensitive comparison with the resources,
        /// and returns DhaNotIdentified for anything else, including null.
        /// </summary>
        string GetGroup2(string @group)
        {
            if (string.Equals(@group, Resources.DhaParaffins))
            {
                return "Paraffins";
            }
            else if (string.Equals(@group, Resources.DhaIsoparaffins))
            {
                return "Isoparaffins";
            }
            else if (string.Equals(@group, Resources.DhaAromatics))
            {
                return "Aromatics";
            }
            else if (string.Equals(@group, Resources.DhaNaphtenes))
            {
                return "Naphtenes";
            }
            else if (string.Equals(@group, Resources.DhaOlefins))
            {
                return "Olefins";
            }
            else if (string.Equals(@group, Resources.DhaOxygenates))
            {
                return "Oxygenates";
            }
            else
            {
                return Resources.DhaNotIdentified;
            }
        }

        private readonly List<HydrocarbonContentGroup> _groups = new List<HydrocarbonContentGroup>();
        /// <summary>
        /// Returns the same list each time, so callers that change it change this object's result.
        /// </summary>
        public List<HydrocarbonContentGroup> Groups { get { return _groups; } }
    }

    /// <summary>
    /// Maps a group name to a value; Total is the sum of all stored values, worked out on each
    /// read.
    /// </summary>
    public class GasOctaneNum
    {
        public static string NoNames = Resources.DhaNotIdentified;
        public static string NoDatas = "*";

        public IEnumerable<KeyValuePair<string, double>> Groups
        {
            get { return _groups; }
        }

        public int Group { get; set; }

        public double Total
        {
            get { return _groups.Values.Sum(); }
        }

        public double this[string group]
        {
            get
            {
                double value;
                // A missing group reads as 0.0 and is not added, so reading never changes Groups
                // or Total; the setter adds a key or overwrites it.
                if (!_groups.TryGetValue(group, out value)) {
                    return 0.0;
                }
                return value;
            }
            set { _groups[group] = value; }
        }

        public void Reset()
        {
            // The keys are copied first so the loop does not enumerate the dictionary it writes
            // to; keys stay, so Groups still lists every group after Reset with a Total of 0.
            foreach (var key in _groups.Keys.ToList()) {
                _groups[key] = 0.0;
            }
        }

        private readonly Dictionary<string, double> _groups = new Dictionary<string, double>();
    }

    public class OctaneNumItem {
        public string Name { get; set; }
        public double OctaneNum { get; set; }
        public double OctaneMotNum { get; set; }
    }

    /// <summary>
    /// Pairs two GasOctaneNum objects into rows, one per group of the first.
    /// </summary>
    public class OctaneNumBundle {
        private readonly GasOctaneNum _octaneNum;
        private readonly GasOctaneNum _octaneMotNum;
        private List<OctaneNumItem> _items;
        public OctaneNumBundle(GasOctaneNum octaneNum, GasOctaneNum octaneMotNum) {
            _octaneNum = octaneNum;
            _octaneMotNum = octaneMotNum;
        }

        public double TotalOctaneNum {
            // The totals are read live on each access, unlike Items.
            get { return _octaneNum.Total; }
        }

        public double TotalOctaneMotNum {
            get { return _octaneMotNum.Total; }
        }

        public List<OctaneNumItem> Items {
            get {
                // Items is built on first read and cached, so later changes to either GasOctaneNum
                // show in the totals but not in Items.
                if (_items == null) {
                    _items = new List<OctaneNumItem>();
                    var groups = _octaneNum.Groups.OrderBy(g => g.Key, new GroupsComparer());
                    foreach (var group in groups) {
                        // Rows follow the first object's keys in GroupsComparer order; a key only
                        // the second has gets no row, and a key only the first has reads 0.0 from
                        // the second.
                        _items.Add(new OctaneNumItem { Name = group.Key, OctaneNum = group.Value, OctaneMotNum = _octaneMotNum[group.Key]});
                    }
                }
                return _items;
            }
        }
    }

    public class DhaSettings
    {
        private string _detectorTypeHereVar;

        /// <summary>
        /// A marker value, not a channel name; when DetectorTypeHereVar equals it, the wrappers
        /// keep peaks from every channel.
        /// </summary>
        public const string NoDetectorFilter = "{BFD55419-97FA-42E1-B038-476C82552E31}";

        private int _CnGroupLimit;

        public string Round { get; set; }

        public DhaReportType ReportType { get; set; }

        public string Tables { get; set; }

        public string DetectorTypeHereVar
        {
            get { return _detectorTypeHereVar; }
            set {
                _detectorTypeHereVar = value;
                OnPropertyChanged("DetectorTypeHereVar");
            }
        }

        public ReferencePackage Refs { get; set; }

        public string CalcId { get; set; }

        public double OilDensity { get; set; }

        /// <summary>
        /// Alpha, Betta and Gamma are fixed: assignments are discarded and the getters always
        /// return these constants.
        /// </summary>
        public double Alpha { get { return 0.0000738; } set { } }

        public double Betta { get { return 0.0948; } set { } }

        public double Gamma { get { return 3.446; } set { } }

        public double K1ForEdit { get; set; }

        /// <summary>
        /// K1 reads K1ForEdit and ignores writes, so a new value must be set through K1ForEdit;
        /// InternalStandardMassPercents works the same way.
        /// </summary>
        public double K1 { get { return K1ForEdit; } set { } }

        public bool DetectPartNormalization { get; set; }

        public bool Astm7900 { get; set; }

        public bool CalcOctaneNumberForNotIdentified { get; set; }

        public double InternalStandardMassPercentsForEdit { get; set; }

        public double InternalStandardMassPercents { get { return InternalStandardMassPercentsForEdit; } set { } }

        public bool IsDistillationActive { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first keeps a handler that unsubscribes between the
            // check and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsCnGroupLimitEnabled { get; set; }
        public int CnGroupLimit
        {
            get { return _CnGroupLimit; }
            set {
                // Clamped to 1..20, so 0 becomes 1, 25 becomes 20 and 7 stays 7; the event fires
                // even when the value does not change.
                _CnGroupLimit = Math.Min(Math.Max(value, 1), 20);
                OnPropertyChanged("CnGroupLimit");
            }
        }
    }

    /// <summary>
    /// Read-only view of a chromatogram; each property reads the wrapped object on every access and
    /// stores no copy.
    /// </summary>
    public class ChromatogramPassport
    {
        internal readonly Chromatogram Chromatogram;

        public ChromatogramPassport(Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
        }

        public string Name
        {
            get { return Chromatogram.Name; }
        }

        public string Path
        {
            get { return Chromatogram.Provider; }
        }

        public string Sample
        {
            get { return Chromatogram.Sample.Name; }
        }

        public DateTime SamplingDate
        {
            get { return Chromatogram.AnalyseDate; }
        }

        public string User
        {
            get { return Chromatogram.User; }
        }

        public int Number
        {
            get { return Chromatogram.Number; }
        }

        public double DeadTime
        {
            get { return Chromatogram.ProcessIdentification.DeadTime; }
        }
    }

    /// <summary>
    /// T fixes the peak-wrapper type of Peaks; the constructor builds the peaks and gives missing
    /// carbon numbers to them, and the result holders are created empty for each instance.
    /// </summary>
    [Serializable]
    public abstract class ChromatogramWrapperBase<T> : ChromatogramPassport
        where T : DhaPeakWrapper
    {
        protected readonly Components Components;

        protected readonly string Detector;

        protected ChromatogramWrapperBase(Chromatogram chromatogram, Components components, DhaSettings settings)
            : base(chromatogram)
        {
            Components = components;
            Detector = settings.DetectorTypeHereVar;
            // The query runs lazily, when the List constructor enumerates it. Peaks without Points
            // are dropped because the sort reads Points.Top.Time; each remaining peak is wrapped
            // with the component its name looks up.
            var items = chromatogram.Channels
                .SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                .Where(a => a.peak.Points != null)
                .OrderBy(a => a.peak.Points.Top.Time)
                .Select(a => new DhaPeakWrapper(a.peak, a.channel, chromatogram, components[a.peak.Name], settings))
                .OfType<T>();

            if (Detector != DhaSettings.NoDetectorFilter)
            {
                // This is a substring test of the setting against the channel name, so a setting
                // holding several channel names keeps peaks from any of them.
                items = items.Where(p => Detector.Contains(p.ChannelName));
            }

            Peaks = new List<T>(items);
            AdjustPeakCn(Peaks);
        }

        protected void AdjustPeakCn(IList<T> peaks)
        {
            // Candidates are peaks with Usual identification and a nonzero ComponentCn; identified
            // paraffins are tried before the other identified peaks.
            var identifiesPeaks = peaks.Where(p => p.Peak.Identification == PeakIdentification.Usual && p.ComponentCn != 0).ToArray();
            var identifiedParafines = identifiesPeaks.Where(p => GroupHelp.GetGroupName(p.ComponentGroupStr) == "Paraffins").ToArray();
            foreach (var peak in peaks.Where(p => p.ComponentCn == 0))
            {
                // The search tries, in order, the first later paraffin, then the last earlier one,
                // then the same among all candidates; in a time-ordered list these are the
                // nearest. A peak at 12.0 between C7 at 10.0 and C8 at 14.0 gets 8.
                T neighbor =
                    identifiedParafines.FirstOrDefault(p => p.Peak.Points.Top.Time > peak.Peak.Points.Top.Time)
                    ?? identifiedParafines.LastOrDefault(p => p.Peak.Points.Top.Time < peak.Peak.Points.Top.Time)
                    ?? identifiesPeaks.FirstOrDefault(p => p.Peak.Points.Top.Time > peak.Peak.Points.Top.Time)
                    ?? identifiesPeaks.LastOrDefault(p => p.Peak.Points.Top.Time < peak.Peak.Points.Top.Time);
                // Peaks at the same apex time are never chosen, and with no candidate at all, Cn
                // stays as it was.
                if (neighbor != null)
                {
                    // Cn is written, not ComponentCn, so the peak still has ComponentCn 0 and is
                    // taken up again by a later AdjustPeakCn call.
                    @peak.Cn = neighbor.ComponentCn;
                }
            }
        }

        /// <summary>
        /// Totals are summed over Peaks on every read, so they follow any change to the list.
        /// </summary>
        public double TotalMassPerc
        {
            get { return Peaks.Sum(p => p.MassPerc); }
        }

        public double TotalVolumePerc
        {
            get { return Peaks.Sum(p => p.VolumePerc); }
        }

        public double TotalMolarPerc
        {
            get { return Peaks.Sum(p => p.MolarPerc); }
        }

        public List<T> Peaks { get; protected set; }

        public DeadTimeFrom DeadTimeFrom
        {
            get { return DeadTimeFrom.Default; }
        }

        public string FileName
        {
            get { return Chromatogram.Name; }
        }

        public string Comment
        {
            get { return Chromatogram.Comment; }
        }

        public int PeaksCount
        {
            get
            {
                return Peaks.Count;
            }
        }

        public int CalcedPeaksCount
        {
            get
            {
                return Peaks.Count(p => p.IsCalced);
            }
        }

        public int PeaksWithoutComponentCount
        {
            get
            {
                // Counts peaks that have a name but no attached component; unnamed peaks are not
                // counted.
                return Peaks.Count(p => !p.IsComponentAttached && !string.IsNullOrEmpty(p.Name));
            }
        }

        /// <summary>
        /// Each wrapper owns its own result holders, and the properties always return the same
        /// instance, so values written through them persist.
        /// </summary>
        private readonly GasPercents _massPercents = new GasPercents();
        public GasPercents MassPercents
        {
            get { return _massPercents; }
        }

        private readonly GasPercents _volumePercents = new GasPercents();
        public GasPercents VolumePercents
        {
            get { return _volumePercents; }
        }

        private readonly GasPercents _molarPercents = new GasPercents();
        public GasPercents MolarPercents
        {
            get { return _molarPercents; }
        }

        private readonly GasAverages _averages = new GasAverages();
        public GasAverages Averages
        {
            get { return _averages; }
        }

        private readonly GasBoilings _boilings = new GasBoilings();
        public GasBoilings Boilings
        {
            get { return _boilings; }
        }

        private readonly GasTemperatures _temperatures = new GasTemperatures();
        public GasTemperatures Temperatures
        {
            get { return _temperatures; }
        }

        private readonly GasOctaneNum _octaneNum = new GasOctaneNum();
        public GasOctaneNum OctaneNum
        {
            get { return _octaneNum; }
        }

        private readonly GasOctaneNum _octaneMotNum = new GasOctaneNum();
        public GasOctaneNum OctaneMotorNum
        {
            get { return _octaneMotNum; }
        }

        private OctaneNumBundle _octaneNumBundle;
        public OctaneNumBundle OctanenumBundle
        {
            get
            {
                // Created on first access over the same OctaneNum and OctaneMotorNum objects, so
                // it sees their later changes except in its cached Items.
                return _octaneNumBundle ?? (_octaneNumBundle = new OctaneNumBundle(OctaneNum, OctaneMotorNum));
            }
        }
    }

    public class DhaChromatogramWrapper : ChromatogramWrapperBase<DhaPeakWrapper>
    {
        public DhaChromatogramWrapper(Chromatogram chromatogram, Components components, DhaSettings settings)
            : base(chromatogram, components, settings)
        {
        }
    }

    /// <summary>
    /// Builds one peak list from parallel runs of the same sample, ignoring the list the base
    /// constructor produced.
    /// </summary>
    public class DhaAverageChromatogramWrapper : ChromatogramWrapperBase<DhaAveragePeakWrapper>
    {
        public DhaAverageChromatogramWrapper(Chromatogram chromatogram, Components components, DhaSettings settings, DhaChromatogramWrapper[] parallelChromatograms)
            : base(chromatogram, components, settings)
        {
            Peaks = new List<DhaAveragePeakWrapper>();
            // The key is the channel name plus the peak name, or plus the time rounded to 0.05 for
            // unnamed peaks. Times 3.412 and 3.438 round to 3.4 and 3.45, so close unnamed peaks
            // may not merge.
            var groups = parallelChromatograms
                .SelectMany(chrom => chrom.Peaks)
                .GroupBy(p => p.ChannelName + (string.IsNullOrEmpty(p.Name) ? Round(p.Time, 0.05).ToString() ?? "" : p.Name))
                .Select(g => g)
                .ToArray();
            foreach (var duples in groups)
            {
                var first = duples.First();
                if (first == null) continue;

                // Splits a key's peaks by owning chromatogram, to tell whether any single run gave
                // more than one peak for that key.
                var items = duples
                    .GroupBy(p => p.Channel.FindOwner<Chromatogram>())
                    .ToArray();

                // If one run gave two peaks with the same key, they cannot be paired, so every
                // peak under that key becomes its own entry with only itself as source.
                if (items.Any(g => g.Count() > 1))
                {
                    foreach (var peak in duples)
                    {
                        // Every entry built from a key uses the first peak's channel and
                        // component, and is passed a null chromatogram.
                        Peaks.Add((new DhaAveragePeakWrapper(peak.Peak, first.Channel, null,
                            first.Component,
                            settings,
                            new[] { peak },
                            parallelChromatograms)));
                    }
                }
                else
                {
                    // Each run gave at most one peak here, so one entry averages over all of them;
                    // a key seen once in each of three runs gives one entry over three peaks.
                    var peaks = duples.ToArray();
                    Peaks.Add((new DhaAveragePeakWrapper(first.Peak, first.Channel, null,
                        first.Component,
                        settings, peaks,
                        parallelChromatograms)));
                }
            }
            // The merged list keeps the grouping order and is not re-sorted by time, so the
            // neighbour search runs on that order.
            AdjustPeakCn(Peaks);
        }

        /// <summary>
        /// Rounds to the nearest multiple of precision: 3.438 / 0.05 = 68.76, which rounds to 69,
        /// giving 3.45.
        /// </summary>
        private static double Round(double value, double precision)
        {
            return Math.Round(value / precision) * precision;
        }
    }

    /// <summary>
    /// Marker with no members, allowed only on properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class CalculatedFieldAttribute : Attribute
    {
    }
}
