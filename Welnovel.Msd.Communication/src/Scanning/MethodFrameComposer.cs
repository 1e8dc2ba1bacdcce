/*
 * Translates a Method into the MethodWritable frame sent to the device. Method-level options
 * become flags and temperatures. Each segment becomes a writable segment whose scans carry RF, DC,
 * rod and prefilter words computed from the tune by MethodScanExtension, plus an idle segment for
 * any time before the first segment. Repeat counts are whole numbers, so each segment's time
 * overshoot is subtracted from the next segment's budget. Fixed preset frames and an ADC noise
 * estimate are also provided here.
 */
using System;
using System.Linq;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication.Scanning
{
    internal static class MethodFrameComposer
    {
        /// <summary>
        /// Shortest sample period, in the same time unit as ScanCorrection.Duration; it bounds how
        /// many samples a scan can take.
        /// </summary>
        internal const double MinSampleScanPeriod = 5.12e-6;
        /// <summary>
        /// Time unit of NumSteps; a scan's step count is its duration divided by this.
        /// </summary>
        private const double ScanDurationStep = 30e-6;

        internal static double GetScanPause(IMethodMode mode)
        {
            // Newer electronics pause a fixed 0.001 between scans. Old electronics pause
            // 2·34·30e-6 = 0.00204 in fast SIM and 2·200·30e-6 = 0.012 otherwise.
            return !Msd.IsElectronicsOld ? 0.001 : 2*(mode.IsFastSim ? 34 : 200)*ScanDurationStep;
        }

        /// <summary>
        /// Walks the distinct ADC values from the highest down, accumulating their counts. It
        /// returns the first value at which the count exceeds one three-hundredth of all samples.
        /// Example: with 600 samples the limit is 2, so if 900 occurs once and 850 twice, the
        /// result is 850. Fewer than 300 samples make the limit 0, so the maximum is returned; no
        /// samples give 0.
        /// </summary>
        public static int CalcAdcNoise(this ScanBuilded scan)
        {
            var values = scan.AdcValues;
            var q = from value in values
                    group value by value
                    into g
                    orderby g.Key descending
                    select new {Value = g.Key, Count = g.Count()};
            var count = values.Count/300;
            var measured = 0;
            foreach (var item in q)
            {
                measured += item.Count;
                if (measured > count) return item.Value;
            }
            return 0;
        }

        /// <summary>
        /// scan.Tune must be set. Start values use the corrected MinMass and end values use
        /// scan.MaxMass. RF is computed first because Vernier_New needs it. The electronics flag
        /// picks Old or New formulas, and hardware version 3 selects the prefilter with the
        /// opposite sign.
        /// </summary>
        private static MethodWritableScan CreateFrame(MethodScan scan, IMethodMode mode, IdentifyReadable identify)
        {
            var tune = scan.Tune;
            var frame = new MethodWritableScan
                            {
                                ElecLens = tune.ElectronLensVoltage,
                                NegativeIons = scan.IsNegativeIons,
                                ElEnergy = tune.ElectronEnergy,
                                Lens1 = tune.Lens1Voltage,
                                Lens2 = tune.Lens2Voltage,
                                Lens3 = tune.Lens3Voltage
                            };
            var corrected = new ScanCorrection(scan, mode);
            frame.StartRf = tune.Rf(scan.Rate, corrected.MinMass);
            frame.EndRf = tune.Rf(scan.Rate, scan.MaxMass);
            frame.StartDc = Msd.IsElectronicsOld
                                ? tune.Vernier_Old(scan.Rate, corrected.MinMass)
                                : tune.Vernier_New(scan.Rate, corrected.MinMass, frame.StartRf);
            frame.EndDc = Msd.IsElectronicsOld
                              ? tune.Vernier_Old(scan.Rate, scan.MaxMass)
                              : tune.Vernier_New(scan.Rate, scan.MaxMass, frame.EndRf);
            frame.StartRod = Msd.IsElectronicsOld
                                 ? tune.Rod_Old(frame.NegativeIons, corrected.MinMass)
                                 : tune.Rod_New(frame.NegativeIons, corrected.MinMass);
            frame.EndRod = Msd.IsElectronicsOld
                               ? tune.Rod_Old(frame.NegativeIons, scan.MaxMass)
                               : tune.Rod_New(frame.NegativeIons, scan.MaxMass);
            frame.StartPref = identify.HardVersion == 3
                                  ? tune.Prefilter_V3(frame.NegativeIons, corrected.MinMass)
                                  : tune.Prefilter_Vx(frame.NegativeIons, corrected.MinMass);
            frame.EndPref = identify.HardVersion == 3
                                ? tune.Prefilter_V3(frame.NegativeIons, scan.MaxMass)
                                : tune.Prefilter_Vx(frame.NegativeIons, scan.MaxMass);
            // The electrometer gets a fixed ratio because GetSamplesPerMass returns NaN there.
            if (mode.IsElectrometer)
            {
                frame.DownSamplingRatio = 1;
            }
            else
            {
                // The ratio is samples the duration allows divided by samples the mass range
                // needs. Example: duration 0.5 allows 97656.25 samples, and a range of 50 to 550
                // at 15 per mass needs 7500, so the ratio is about 13.02.
                var maxSamples = corrected.Duration/MinSampleScanPeriod;
                var useSamples = (scan.MaxMass - corrected.MinMass)*scan.GetSamplesPerMass(mode);
                frame.DownSamplingRatio = maxSamples/useSamples;
            }
            // Example: a duration of 0.5 is about 16667 steps of 30e-6.
            frame.NumSteps = IntConverter.ToUInt32(corrected.Duration/ScanDurationStep);
            return frame;
        }

        /// <summary>
        /// segmentDuration is the time budget on entry and the time actually scheduled on return.
        /// Repeats are at least 1, so a budget shorter than one pass still schedules a full pass
        /// and reports more than the budget.
        /// </summary>
        private static MethodWritableSegment CreateFrame(MethodSegment segment, Method method,
                                                         ref double segmentDuration, IdentifyReadable identify)
        {
            // A segment with no scans becomes an idle segment: one blank scan carrying only
            // electron energy, repeated once per pause. Example: a budget of 1.0 with pause 0.001
            // gives 1000 repeats.
            if (segment.Scans.Count <= 0)
            {
                // Falls back to the method's first tune, then to a default Tune, so the emission
                // current and energy always have a source.
                var tune = method.DefaultTune() ?? new Tune();
                var pause = GetScanPause(method);
                var frame1 = new MethodWritableSegment
                                 {
                                     Cathode = segment.IsCatodeOn,
                                     EmissCurrent = segment.EmissionCurrent ?? tune.EmissionCurrent,
                                     NumRepeats = Math.Max(IntConverter.ToUInt32(segmentDuration/pause), 1)
                                 };
                frame1.Scans.Add(new MethodWritableScan {ElEnergy = tune.ElectronEnergy});
                segmentDuration = pause*frame1.NumRepeats;
                return frame1;
            }
            else
            {
                var tune = segment.DefaultTune() ?? new Tune();
                var frame = new MethodWritableSegment
                                {
                                    Cathode = segment.IsCatodeOn,
                                    EmissCurrent = segment.EmissionCurrent ?? tune.EmissionCurrent,
                                    Multiplier = tune.CalcMultiplierVoltage(segment.Gain)
                                };
                // One pass lasts the sum of each scan's corrected duration plus one pause per
                // scan. Example: a pass of 0.5 and a budget of 2.0 give 4 repeats.
                var duration = 0.0;
                foreach (var scan in segment.Scans)
                {
                    frame.Scans.Add(CreateFrame(scan, method, identify));
                    duration += new ScanCorrection(scan, method).Duration + GetScanPause(method);
                }
                frame.NumRepeats = Math.Max(IntConverter.ToUInt32(segmentDuration/duration), 1);
                segmentDuration = duration*frame.NumRepeats;

                return frame;
            }
        }

        /// <summary>
        /// Inlet numbers other than 1 or 2 set no inlet flag, but the flow is still converted to a
        /// voltage.
        /// </summary>
        public static MethodWritable CreateFrame(this Method method, bool waitStart, int adcNoise,
                                                 IdentifyReadable identify)
        {
            var frame = new MethodWritable();
            if (waitStart) frame.Params |= MethodWritableParams.WaitGcStart;
            if (method.IsFastSim) frame.Params |= MethodWritableParams.FastSim;
            if (method.CalibrationGas == CalibrationGas.LowFlow) frame.Params |= MethodWritableParams.CalGasLowFlow;
            if (method.CalibrationGas == CalibrationGas.HighFlow) frame.Params |= MethodWritableParams.CalGasHighFlow;
            if (method.ChemicalIonization != null)
            {
                var ci = method.ChemicalIonization;
                if (ci.GasReagentInlet == 1) frame.Params |= MethodWritableParams.CiGas1;
                if (ci.GasReagentInlet == 2) frame.Params |= MethodWritableParams.CiGas2;
                frame.CiGasFlow = ci.GasReagent.GasFlow2Voltage(ci.GasReagentFlow);
            }
            // Non-positive temperatures are sent as this fixed value, the same one the preset
            // frames use.
            const double immutableTemperature = 655.35;
            frame.SourceTemp = method.IonSourceTemperature > 0
                                   ? method.IonSourceTemperature
                                   : immutableTemperature;
            frame.LineTemp = method.TransitionLineTemperature > 0
                                 ? method.TransitionLineTemperature
                                 : immutableTemperature;
            frame.MinSignal = (short) adcNoise;
            // Holds how far the previous segment ran past its budget. Subtracting it from the next
            // window keeps the total on the method timeline. Example: 60.3 scheduled for 60
            // carries 0.3 forward.
            var segmentDuration = 0.0;
            // The default index gives the first segment's BeginTime, or AnalyseTime when there are
            // no segments. Any positive gap before it is filled by an idle segment.
            if (method.GetSegmentEndTime() > TimeSpan.Zero)
            {
                var realDuration = method.GetSegmentEndTime().TotalSeconds - segmentDuration;
                var duration = realDuration;
                frame.Segments.Add(CreateFrame(new MethodSegment(), method, ref duration, identify));
                segmentDuration = duration - realDuration;
            }
            for (var i = 0; i < method.Segments.Count; i++)
            {
                var segment = method.Segments[i];
                var realDuration = (method.GetSegmentEndTime(i) - segment.BeginTime).TotalSeconds - segmentDuration;
                var duration = realDuration;
                frame.Segments.Add(CreateFrame(segment, method, ref duration, identify));
                segmentDuration = duration - realDuration;
            }
            // While waiting for start, every segment whose cathode is off has its multiplier set
            // to 0.
            if (waitStart)
            {
                foreach (var segment in frame.Segments)
                {
                    if (!segment.Cathode) segment.Multiplier = 0;
                }
            }
            return frame;
        }

        /// <summary>
        /// Builds a single-segment, single-scan frame with fixed lens and energy values, a ratio of
        /// 1, and both DC words at 1 &lt;&lt; 14 = 16384. Only the step count and the repeat count
        /// vary.
        /// </summary>
        private static MethodWritable CreateFrame(uint numScanSteps, uint numSegmentRepeats)
        {
            return new MethodWritable
                       {
                           SourceTemp = 655.35,
                           LineTemp = 655.35,
                           Segments =
                               {
                                   new MethodWritableSegment
                                       {
                                           EmissCurrent = 20,
                                           NumRepeats = numSegmentRepeats,
                                           Scans =
                                               {
                                                   new MethodWritableScan
                                                       {
                                                           ElecLens = 10,
                                                           ElEnergy = 70,
                                                           Lens1 = -10,
                                                           Lens2 = -80,
                                                           Lens3 = -15,
                                                           DownSamplingRatio = 1,
                                                           NumSteps = numScanSteps,
                                                           StartDc = 1 << 14,
                                                           EndDc = 1 << 14
                                                       }
                                               }
                                       }
                               }
                       };
        }

        /// <summary>
        /// Each preset is built once by the static initializer, and the same instance is returned
        /// on every access. ShutdownFrame is a default-constructed frame.
        /// </summary>
        public static readonly MethodWritable NoiseScanFrame = CreateFrame(1u << 8, 2);
        public static readonly MethodWritable ZeroScanFrame = CreateFrame(1u, 1);
        public static readonly MethodWritable ShutdownFrame = new MethodWritable();
    }
}
