/*
 * Assembles scans from electrometer data frames and publishes them to observers and to the
 * ScanBuilded event. Reset loads a method and per-scan tune coefficients and comes before frames.
 * Add then gathers ADC values across the frames of one scan; on the last frame it sets time,
 * indices and mass range from the matching MethodScan. Add2 sends the finished scan through
 * Spike3DFilter when one is configured, and the filter calls CalcAndNotify for each scan it
 * releases. CalcAndNotify converts counts to intensities, smooths them, applies tune coefficients
 * and notifies; a null frame ends the stream.
 */
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Msd.Communication.Scanning
{
    internal class ScanBuilder : Observable<ScanBuilded>
    {
        private readonly Spike3DFilter _spike3DFilter = new Spike3DFilter();
        private readonly BlackmanHarrisFilter _smoothFilter = new BlackmanHarrisFilter();
        /// <summary>
        /// Filled by Reset with one mass-to-coefficient function per MethodScan that has tune
        /// intervals; scans missing from it are not rescaled.
        /// </summary>
        private readonly Dictionary<MethodScan, Func<double, double>> _massToCoeff = new Dictionary<MethodScan, Func<double, double>>();
        /// <summary>
        /// The single working scan, reused for every scan and handed to observers; it is also the
        /// lock object shared by Add and Reset.
        /// </summary>
        private readonly ScanBuilded _scan = new ScanBuilded(0.0, 0.0, false);
        private Method _method;
        private bool _isScanBuildedEventEnabled;
        private readonly FrameContext _context;

        public ScanBuilder(FrameContext context)
        {
            this._context = context;
        }

        private void CalcAndNotify()
        {
            // Electrometer methods keep the raw counts; otherwise the conversion depends on the
            // identify flags.
            if ((this._method != null) && this._method.IsElectrometer)
            {
                _scan.Values.AddRange(_scan.AdcValues.Select<int, double>(value => value));
            }
            else if (this._context.Identify.Flags.HasFlag(IdentifyFlags.ElectDataInt32))
            {
                // Example: a count of 64 becomes 64 / 32 × 4100 = 8200.
                _scan.Values.AddRange(_scan.AdcValues.Select<int, double>(value => value / 32.0 * 4100.0));
            }
            else
            {
                // Counts up to 4096 use the same scale as the branch above; larger counts use a
                // second segment. Example: 4097 gives ((1 << 16) − 32768) / 61560 + 128 ≈ 128.53,
                // times 4100. The long literals make the shift long arithmetic, so it cannot
                // overflow int.
                _scan.Values.AddRange(_scan.AdcValues.Select<int, double>(value =>
                    ((value <= 4096L) ? (value / 32.0) : ((((value - 4096L) << 16) - 32768L) / 61560.0 + 128.0)) * 4100.0));
            }
            MsdAppConfig msdAppConfig = this.MsdAppConfig;
            if (msdAppConfig != null)
            {
                // Smoothing runs in place on Values, before the tune coefficients are applied.
                _smoothFilter.Run(_scan.Values, msdAppConfig.SmoothFilterHalfWidth);
            }
            MethodScan methodScan = GetMethodScan(_method, _scan);
            if (methodScan != null)
            {
                Func<double, double> valuesIndexToMass = _scan.ValuesIndexToMass;
                Func<double, double> func = null;
                // Each value is multiplied by the coefficient for the mass of its index, using the
                // scan's current mass range.
                if (_massToCoeff.TryGetValue(methodScan, out func))
                {
                    for (int index = 0; index < _scan.Values.Count; index++)
                    {
                        _scan.Values[index] *= func(valuesIndexToMass((double)index));
                    }
                }
            }
            // Observers and event handlers receive the same reused _scan, which the next scan
            // overwrites.
            NotifyNext(_scan);
            RaiseScanBuilded(_scan);
        }

        private void Add2(bool add)
        {
            MsdAppConfig msdAppConfig = this.MsdAppConfig;
            // With a spike filter, scans are queued and CalcAndNotify runs once per scan the
            // filter releases, which can be later or several at once. Without a filter, each
            // finished scan is processed right away.
            if ((msdAppConfig != null) && (msdAppConfig.Spike3DFilterOp != Spike3DFilterOp.None))
            {
                _spike3DFilter.Run(_scan, add, msdAppConfig.Spike3DFilterOp, new Action(CalcAndNotify));
            }
            else if (add)
            {
                CalcAndNotify();
            }
            // At end of stream the filter has already drained, so completion is signalled after
            // the last scan, and event handlers receive null as the end marker.
            if (!add)
            {
                NotifyCompleted();
                RaiseScanBuilded(null);
            }
        }

        public void Add(ElectDataReadable frame, ILogWriter log)
        {
            // A null frame marks the end of the data.
            if (frame == null)
            {
                lock (_scan)
                {
                    Add2(false);
                    return;
                }
            }
            // After Reset the counter is 0, and frames are ignored until one arrives with both its
            // analyse and scan counters at 0.
            if ((AnalyseFrameCounter == 0) && ((frame.AnalyseFrameCounter != 0) || (frame.ScanFrameCounter != 0)))
            {
                return;
            }
            // Analyse frame counters must be consecutive. A gap is logged and the frame is dropped
            // without advancing the expected counter.
            if (AnalyseFrameCounter != frame.AnalyseFrameCounter)
            {
                log.Error("Unexpected analyse frame counter: expected #{0}, received #{1}", new object[] { AnalyseFrameCounter, frame.AnalyseFrameCounter });
                return;
            }
            AnalyseFrameCounter = frame.AnalyseFrameCounter + 1;
            lock (_scan)
            {
                // A scan frame counter of zero or below starts a new scan and discards any partial
                // data.
                if (frame.ScanFrameCounter <= 0)
                {
                    _scan.Clear();
                }
                _scan.AdcValues.AddRange(frame.Values);
                if (frame.IsLastScanFrame)
                {
                    // Example: a frame time of 10 gives 10 × 0x12c = 3000 ticks on old electronics
                    // and 1000 ticks otherwise.
                    _scan.Time = TimeSpan.FromTicks((long)frame.Time * (Msd.IsElectronicsOld ? 0x12cL : 100L));
                    _scan.SegmentIndex = frame.SegmentIndex;
                    _scan.ScanIndex = frame.ScanIndex;
                    MethodScan methodScan = GetMethodScan(_method, _scan);
                    if (methodScan != null)
                    {
                        ScanCorrection scanCorrection = new ScanCorrection(methodScan, _method);
                        // Values beyond the correction's count are removed from the start.
                        // Example: 1010 values with Count 1000 lose the first 10.
                        if (_scan.AdcValues.Count > scanCorrection.Count)
                        {
                            _scan.AdcValues.RemoveRange(0, _scan.AdcValues.Count - scanCorrection.Count);
                        }
                        // If the scan was cleared and no MethodScan matches, the mass range stays
                        // 0, and Centroids then yields nothing.
                        _scan.MinMass = methodScan.MinMass;
                        _scan.MaxMass = methodScan.MaxMass;
                        _scan.IsSim = methodScan.IsSim;
                    }
                    Add2(true);
                }
            }
        }

        private static MethodScan GetMethodScan(Method method, ScanBuilded scan)
        {
            if (method != null)
            {
                int index = scan.SegmentIndex;
                // When GetSegmentEndTime(-1) is positive, frame segment indices run one ahead of
                // Segments positions. Example: SegmentIndex 1 selects Segments[0].
                if (method.GetSegmentEndTime(-1).TotalSeconds > 0.0)
                {
                    index--;
                }
                // Indices out of range, including the -1 that Clear leaves, give null.
                if ((index >= 0) && (index < method.Segments.Count))
                {
                    MethodSegment segment = method.Segments[index];
                    if ((scan.ScanIndex >= 0) && (scan.ScanIndex < segment.Scans.Count))
                    {
                        return segment.Scans[scan.ScanIndex];
                    }
                }
            }
            return null;
        }

        private void RaiseScanBuilded(ScanBuilded scan)
        {
            // Handlers are called only when Reset enabled the event. The copy into a local keeps
            // the null check and the call on the same delegate.
            if (this._isScanBuildedEventEnabled)
            {
                Action<ScanBuilded> scanBuilded = this.ScanBuilded;
                if (scanBuilded != null)
                {
                    scanBuilded(scan);
                }
            }
        }

        public void Reset(Method method, bool isScanBuildedEventEnabled = false)
        {
            lock (_scan)
            {
                // Scans still held by the filter go back to its pool, so none from the previous
                // run is released into the new one.
                _spike3DFilter.Clear();
                _method = method;
                _isScanBuildedEventEnabled = isScanBuildedEventEnabled;
                AnalyseFrameCounter = 0;
                _scan.Clear();
            }
            MsdAppConfig msdAppConfig = this.MsdAppConfig;
            if (msdAppConfig != null)
            {
                msdAppConfig.RaiseOnSave();
            }
            _massToCoeff.Clear();
            if (method != null)
            {
                foreach (MethodScan scan in method.Segments.SelectMany(segment => segment.Scans))
                {
                    Tune tune = scan.Tune;
                    if (tune != null)
                    {
                        TuneInterval[] intervals = tune.Intervals;
                        if (intervals.Length != 0)
                        {
                            // Each scan with tune intervals gets a SteppedChange built from its
                            // (Mass, Coeff) pairs, with 1.0 passed as the default. Dictionary.Add
                            // throws if the same key is added twice.
                            _massToCoeff.Add(scan, new SteppedChange<double>(from interval in intervals select new KeyValuePair<double, double>(interval.Mass, interval.Coeff), 1.0).Time2Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The next expected analyse frame counter; 0 means Add is waiting for the start of data.
        /// </summary>
        public uint AnalyseFrameCounter { get; private set; }

        /// <summary>
        /// Optional; when null, smoothing and spike filtering are skipped.
        /// </summary>
        public MsdAppConfig MsdAppConfig { get; set; }

        public event Action<ScanBuilded> ScanBuilded;
    }
}
