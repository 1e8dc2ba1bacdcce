/*
 * Finds peaks in a channel's sampled signal and sets their begin, top and end points and
 * baselines. Run builds time-dependent events from markers and settings, then CreatePeaks filters
 * the samples, estimates a noise level from a smoothed derivative, marks raw peaks with a slope
 * state machine, and refines each group of touching peaks (shared valleys, common or horizontal
 * baselines, merged and rider peaks). It then removes peaks under the minimum area, height or
 * width, repeating until none are removed. Run2 instead applies retention windows stored on
 * existing peaks. Peak boundary points are mutable objects edited in place, and the group helpers
 * all take an inclusive index range into the same list.
 */
namespace Welnovel.Chromatogram.Recognition.Process
{
    using Welnovel.Chromatogram.Filtration.Process;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class Integration
    {
        /// <summary>
        /// Keeps a running sum of x[i+k] - x[i-k] for k = 1..width, so each call costs O(1) while
        /// the width stays steady. An instance must be fresh for each pass and called with
        /// ascending consecutive indexes, because the stored sum is centred on the index of the
        /// next call.
        /// </summary>
        private class Differentiator
        {
            /// <summary>
            /// The sum currently held and the number of terms in it; both start at zero, so the
            /// first valid call builds the window from nothing.
            /// </summary>
            private double _accumulator;
            private int _width;

            /// <summary>
            /// Returns the window sum divided by sqrt(width). Example with width 2 on a ramp rising
            /// 1 per sample: each term is 2k, so the sum is 2 + 4 = 6 and the result is 6 / sqrt(2)
            /// ≈ 4.24.
            /// </summary>
            public double Value(IList<double> collection, int index, int width)
            {
                if (width < 1)
                    width = 1;

                // Near either end the full window does not fit, so 0 is returned and the stored
                // state is left untouched.
                if (index < width || index + width > collection.Count)
                    return 0;

                // Grow or shrink the window one term at a time around the current index, so the
                // sum matches the requested width even when it changes between samples.
                while (_width < width)
                {
                    _width++;
                    _accumulator += GetItemSafely(collection, index + _width) - GetItemSafely(collection, index - _width);
                }
                while (_width > width)
                {
                    _accumulator -= GetItemSafely(collection, index + _width) - GetItemSafely(collection, index - _width);
                    _width--;
                }
                // Slides the window one sample right: S(i+1) - S(i) = x[i+w+1] - x[i+1] - x[i] +
                // x[i-w]. The result therefore describes index + 1 and becomes the centred sum for
                // the next call; when index + width equals Count, the read at index + width + 1 is
                // clamped to the last sample.
                _accumulator += GetItemSafely(collection, index + width + 1) - GetItemSafely(collection, index + 1) - GetItemSafely(collection, index) + GetItemSafely(collection, index - width);
                return _accumulator / Math.Sqrt(width);
            }
        }

        /// <summary>
        /// States of the slope machine in DetectPeaks: Base between peaks, FrontOrPlato on the
        /// rising edge up to the top, BackOrBase on the falling edge until the signal is flat
        /// again.
        /// </summary>
        private enum PeakSlope
        {
            Base,
            FrontOrPlato,
            BackOrBase,
        }

        /// <summary>
        /// Clamps out-of-range indexes to the nearest end instead of throwing: -3 reads the first
        /// item and Count + 5 the last; an empty list gives default(T).
        /// </summary>
        private static T GetItemSafely<T>(this IList<T> collection, int index)
        {
            if (collection.Count <= 0)
                return default(T);

            if (index < 0)
                return collection[0];

            if (index >= collection.Count)
                return collection[collection.Count - 1];

            return collection[index];
        }

        /// <summary>
        /// Estimates the noise level of the smoothed derivative by iterative clipping. Each pass
        /// averages the absolute derivatives not above the current threshold and sets the threshold
        /// to three times that mean; the loop stops when the count of kept values stops changing,
        /// and that mean is returned. Example: [1, 1, 1, 1, 100] gives mean 20.8 and threshold
        /// 62.4, then four values remain with mean 1 and threshold 3, the next pass keeps the same
        /// four, and 1 is returned. With no samples the result is positive infinity.
        /// </summary>
        private static double CalcThreshold(Samples samples, EventsChange events)
        {
            var differentiator = new Differentiator();
            // The Width event gives a width per time, divided by 60 before TimeToIndex turns it
            // into samples; a quarter of it is the derivative half width. ToArray enumerates in
            // index order, which the differentiator requires.
            var array = Enumerable.Range(0, samples.Data.Count)
                .Select(i => samples.IndexToTime(i))
                .Select(t => events.Width.Time2Value(t) / 60d)
                .Select(w => samples.TimeToIndex(w, true))
                .Select((w, i) => differentiator.Value(samples.Data, i, w / 4))
                .Select(d => Math.Abs(d))
                .ToArray();

            double threshold = double.PositiveInfinity;
            int curLength = 0;
            int prevLength;
            do
            {
                double sum = 0;
                prevLength = curLength;
                curLength = 0;
                // Starting from infinity, the first pass keeps every value; the negated comparison
                // also keeps NaN.
                foreach (double derivative in array)
                    if (!(derivative > threshold))
                    {
                        sum += derivative;
                        curLength++;
                    }
                if (curLength > 0)
                    threshold = sum * 3d / curLength;
            } while (curLength != prevLength);
            return threshold / 3d;
        }

        /// <summary>
        /// Walks the filtered samples once through the PeakSlope states and returns raw peaks with
        /// Begin, Top and End taken from the data. Points.Tag grows only when a peak starts from
        /// Base with Merge off, so a peak that starts on the falling side of the previous one
        /// shares its tag and later forms a group with it.
        /// </summary>
        private static Peaks DetectPeaks(Samples samples, EventsChange events, double threshold)
        {
            var differentiator = new Differentiator();
            var peaks = new Peaks();
            var peakSlope = PeakSlope.Base;
            Peak peak = null;
            int peakTag = 0;

            // Counts consecutive samples whose derivative lies between plateauLevel and baseLevel,
            // i.e. flat signal; it is compared with Plateau or Base times the width.
            int plateauTimes = 0;

            // Removes the current peak if its top time still equals its begin or end time within
            // 1e-15, meaning it never got a distinct rise or fall.
            Action removePlateau = () =>
            {
                if (peak == null)
                    return;
                if (peak.Points.Top.Time.IsEqual(peak.Points.Begin.Time, 1e-15) || peak.Points.Top.Time.IsEqual(peak.Points.End.Time, 1e-15))
                {
                    peaks.Remove(peak);
                    peak = null;
                }
            };

            for (int index = 0; index < samples.Data.Count; index++)
            {
                double time = samples.IndexToTime(index);

                // Width in samples at this time, from the Width event scaled by 1/60; the
                // derivative window uses a quarter of it.
                int width = samples.TimeToIndex(events.Width.Time2Value(time) / 60d, true);

                double derivative = differentiator.Value(samples.Data, index, width / 4);
                // The noise estimate is scaled by the Threshold event, and plateauLevel mirrors it
                // below zero, scaled by the Asymmetry event. Example: threshold 2, Threshold event
                // 5 and Asymmetry 0.5 give baseLevel 10 and plateauLevel -5.
                double baseLevel = events.Threshold.Time2Value(time) * threshold;
                double plateauLevel = -events.Asymmetry.Time2Value(time) * baseLevel;

                if (derivative <= baseLevel && derivative >= plateauLevel)
                    plateauTimes++;
                else
                    plateauTimes = 0;

                // While disabled, an open peak is dropped only if flat, otherwise kept as it
                // stands, and the machine returns to Base; plateauTimes was already updated, so
                // flat samples here still count.
                if (events.Disable.Time2Value(time))
                {
                    removePlateau();
                    peak = null;
                    peakSlope = PeakSlope.Base;
                    continue;
                }

                // A rise above baseLevel starts a new peak unless one is already on its front;
                // this also happens in BackOrBase, where the new peak touches the previous one.
                if ((peakSlope != PeakSlope.FrontOrPlato || peak == null) && derivative > baseLevel)
                {
                    if (peakSlope == PeakSlope.Base && !events.Merge.Time2Value(time))
                        peakTag++;

                    removePlateau();

                    peak = new Peak { Points = new PeakPoints { Tag = peakTag } };

                    peak.Points.Begin.Time = time;
                    peak.Points.Begin.Response = samples.Data[index];

                    peak.Points.Top = peak.Points.Begin.Clone();
                    peak.Points.End = peak.Points.Begin.Clone();

                    peaks.Add(peak);

                    peakSlope = PeakSlope.FrontOrPlato;
                    continue;
                }

                // A front that stays flat for more than Plateau × width samples is not a peak and
                // is discarded.
                if (peakSlope == PeakSlope.FrontOrPlato && plateauTimes > events.Plateau.Time2Value(time) * width)
                {
                    if (peak != null)
                    {
                        peaks.Remove(peak);
                        peak = null;
                    }
                    peakSlope = PeakSlope.Base;
                    continue;
                }
                // Still rising: top and end follow the latest sample.
                if (peakSlope == PeakSlope.FrontOrPlato && derivative > baseLevel && peak != null)
                {
                    peak.Points.Top.Time = time;
                    peak.Points.Top.Response = samples.Data[index];
                    peak.Points.End = peak.Points.Top.Clone();
                    continue;
                }
                // First clearly falling sample: the top is fixed here and the back begins.
                if (peakSlope == PeakSlope.FrontOrPlato && derivative < plateauLevel && peak != null)
                {
                    peak.Points.Top.Time = time;
                    peak.Points.Top.Response = samples.Data[index];
                    peak.Points.End = peak.Points.Top.Clone();
                    peakSlope = PeakSlope.BackOrBase;
                    continue;
                }
                // While falling only End moves; on flat samples it stays at the last falling one.
                if (peakSlope == PeakSlope.BackOrBase && derivative < plateauLevel && peak != null)
                {
                    peak.Points.End.Time = time;
                    peak.Points.End.Response = samples.Data[index];
                    continue;
                }
                // Flat for more than Base × width samples ends the peak, so the next one gets a
                // new tag.
                if (peakSlope == PeakSlope.BackOrBase && plateauTimes > events.Base.Time2Value(time) * width)
                {
                    peakSlope = PeakSlope.Base;
                    continue;
                }
            }
            // The last peak is checked too, since the loop can end while it is still open.
            removePlateau();
            return peaks;
        }

        /// <summary>
        /// Advances [peakIndex1, peakIndex2] to the next run of consecutive peaks with equal Tag.
        /// Start with both at -1; each later call begins just after the previous peakIndex2.
        /// Returns false on an empty list or once peakIndex2 has reached the last peak. Example:
        /// tags 1, 1, 2 give [0, 1] and then [2, 2].
        /// </summary>
        private static bool NextPeaksGroup(IList<Peak> peaks, ref int peakIndex1, ref int peakIndex2)
        {
            if (peakIndex1 > peakIndex2 || peakIndex2 >= peaks.Count - 1)
                return false;

            if (peakIndex1 < 0)
                peakIndex1 = 0;
            else
                peakIndex1 = peakIndex2 + 1;

            peakIndex2 = peakIndex1;

            while (peakIndex2 < peaks.Count - 1 && Equals(peaks[peakIndex1].Points.Tag, peaks[peakIndex2 + 1].Points.Tag))
                peakIndex2++;

            return true;
        }

        /// <summary>
        /// Scans the group from right to left for an inner boundary lying above the signal, meaning
        /// the baseline crosses the data. A Begin above it returns pi - 1 and an End above it
        /// returns pi, the new last index of the group; peakIndex2 comes back when every boundary
        /// passes. Peaks with both ends inside a Through event are not checked.
        /// </summary>
        private static int CheckPeaksGroup(IList<Peak> peaks, Samples samples, EventsChange events, int peakIndex1, int peakIndex2)
        {
            for (int pi = peakIndex2; pi >= peakIndex1; pi--)
            {
                PeakPoints pp = peaks[pi].Points;

                if (events.Through.Time2Value(pp.Begin.Time) && events.Through.Time2Value(pp.End.Time))
                    continue;

                if (pi > peakIndex1 && pp.Begin.Response > samples.ItemByTime(pp.Begin.Time))
                    return pi - 1;

                if (pi < peakIndex2 && pp.End.Response > samples.ItemByTime(pp.End.Time))
                    return pi;
            }

            return peakIndex2;
        }

        /// <summary>
        /// First the first peak's Begin moves to the earliest Begin and the last peak's End to the
        /// latest End in the group, and all begin and end responses are reread from the data.
        /// </summary>
        private static void MergePeaksMinimums(IList<Peak> peaks, Samples samples, int peakIndex1, int peakIndex2)
        {
            for (int pi = peakIndex1 + 1; pi <= peakIndex2; pi++)
                if (peaks[peakIndex1].Points.Begin.Time > peaks[pi].Points.Begin.Time)
                    peaks[peakIndex1].Points.Begin.Time = peaks[pi].Points.Begin.Time;

            for (int pi = peakIndex2 - 1; pi >= peakIndex1; pi--)
                if (peaks[peakIndex2].Points.End.Time < peaks[pi].Points.End.Time)
                    peaks[peakIndex2].Points.End.Time = peaks[pi].Points.End.Time;

            for (int pi = peakIndex1; pi <= peakIndex2; pi++)
            {
                Peak peak = peaks[pi];
                peak.Points.Begin.Response = samples.ItemByTime(peak.Points.Begin.Time);
                peak.Points.End.Response = samples.ItemByTime(peak.Points.End.Time);
            }

            // For each neighbour pair the search runs from the left peak's end (or just after its
            // top when the top is above its end) to the right peak's begin (or just before its
            // top). index3 starts at the midpoint and moves to any strictly lower sample, so the
            // result is the first sample with the lowest value unless the midpoint already holds
            // it; values 5, 3, 2, 2, 4 at indexes 0..4 keep the midpoint 2. The split point
            // becomes the left End and a clone of it the right Begin.
            for (int pi = peakIndex1 + 1; pi <= peakIndex2; pi++)
            {
                Peak peak1 = peaks[pi - 1];
                Peak peak = peaks[pi];

                int index1 = samples.ItemByTime(peak1.Points.Top.Time) <= peak1.Points.End.Response
                    ? samples.TimeToIndex(peak1.Points.End.Time)
                    : samples.TimeToIndex(peak1.Points.Top.Time) + 1;
                int index2 = samples.ItemByTime(peak.Points.Top.Time) <= peak.Points.Begin.Response
                    ? samples.TimeToIndex(peak.Points.Begin.Time)
                    : samples.TimeToIndex(peak.Points.Top.Time) - 1;

                int index3 = (index1 + index2) / 2;
                for (int i = index1; i <= index2; i++)
                    if (samples.Data[index3] > samples.Data[i])
                        index3 = i;

                peak1.Points.End.Time = samples.IndexToTime(index3);
                peak1.Points.End.Response = samples.Data[index3];

                peak.Points.Begin = peak1.Points.End.Clone();
            }
        }

        /// <summary>
        /// Pulls linePoint toward stopTime while the straight line from linePoint to linePoint2
        /// passes above the data. The scan covers samples strictly between linePoint and stopTime
        /// in whichever direction stopTime lies; at the first sample below the line, linePoint
        /// moves to that time with its response on the old line and true is returned. Callers loop
        /// until it returns false, so the baseline ends up touching the signal without crossing it
        /// before the top.
        /// </summary>
        private static bool CompressPeakLine(Samples samples, TimeResponse linePoint, double stopTime, TimeResponse linePoint2)
        {
            var line = new Line(linePoint.Time, linePoint.Response, linePoint2.Time, linePoint2.Response);
            if (linePoint.Time < stopTime)
            {
                for (int i = samples.TimeToIndex(linePoint.Time) + 1; i <= samples.TimeToIndex(stopTime) - 1; i++)
                {
                    if (samples.Data[i] < line.X2Y(samples.IndexToTime(i)))
                    {
                        linePoint.Time = samples.IndexToTime(i);
                        linePoint.Response = line.X2Y(linePoint.Time);
                        return true;
                    }
                }
            }
            else
            {
                for (int i = samples.TimeToIndex(linePoint.Time) - 1; i >= samples.TimeToIndex(stopTime) + 1; i--)
                {
                    if (samples.Data[i] < line.X2Y(samples.IndexToTime(i)))
                    {
                        linePoint.Time = samples.IndexToTime(i);
                        linePoint.Response = line.X2Y(linePoint.Time);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the whole group one straight baseline. The outer responses are reread from the
        /// data, the lower outer point is moved toward its own peak's top until no sample there
        /// lies below its line to the other outer point, and every inner boundary is then placed on
        /// that line. Example: a line from (1.0, 10) to (2.0, 20) puts an inner boundary at time
        /// 1.4 at response 14.
        /// </summary>
        private static void CompressMergedPeaks(IList<Peak> peaks, Samples samples, int peakIndex1, int peakIndex2)
        {
            var leftPeak = peaks[peakIndex1];
            var rightPeak = peaks[peakIndex2];

            leftPeak.Points.Begin.Response = samples.ItemByTime(leftPeak.Points.Begin.Time);
            rightPeak.Points.End.Response = samples.ItemByTime(rightPeak.Points.End.Time);

            if (leftPeak.Points.Begin.Response < rightPeak.Points.End.Response)
            {
                while (CompressPeakLine(samples, leftPeak.Points.Begin, leftPeak.Points.Top.Time, rightPeak.Points.End))
                {
                    leftPeak.Points.Begin.Response = samples.ItemByTime(leftPeak.Points.Begin.Time);
                }
            }
            else
            {
                while (CompressPeakLine(samples, rightPeak.Points.End, rightPeak.Points.Top.Time, leftPeak.Points.Begin))
                {
                    rightPeak.Points.End.Response = samples.ItemByTime(rightPeak.Points.End.Time);
                }
            }

            var line = new Line(leftPeak.Points.Begin.Time, leftPeak.Points.Begin.Response, rightPeak.Points.End.Time, rightPeak.Points.End.Response);
            for (int pi = peakIndex1; pi <= peakIndex2; pi++)
            {
                Peak peak = peaks[pi];
                if (pi > peakIndex1)
                    peak.Points.Begin.Response = line.X2Y(peak.Points.Begin.Time);
                if (pi < peakIndex2)
                    peak.Points.End.Response = line.X2Y(peak.Points.End.Time);
            }
        }

        /// <summary>
        /// Levels baselines inside HorzBackward and HorzForward events. horzStretch walks boundary
        /// points in order: where the event is off the chain breaks and null is returned, the first
        /// active point becomes the reference, and later active points take its response. The
        /// backward pass starts at the last peak's End and moves left, so the level comes from the
        /// right; the forward pass mirrors it from the first peak's Begin.
        /// </summary>
        private static void CompressHorzPeaks(IList<Peak> peaks, Samples samples, EventsChange events, int peakIndex1, int peakIndex2)
        {
            Func<SteppedChange<bool>, TimeResponse, TimeResponse, TimeResponse> horzStretch = (horzEvents, peakPoint, horzPoint) =>
            {
                if (!horzEvents.Time2Value(peakPoint.Time))
                    return null;
                if (horzPoint == null)
                    return peakPoint;
                peakPoint.Response = horzPoint.Response;
                return horzPoint;
            };

            Peak peak = null;
            TimeResponse prevPoint = null;
            for (int pi = peakIndex2; pi >= peakIndex1; pi--)
            {
                peak = peaks[pi];
                prevPoint = horzStretch(events.HorzBackward, peak.Points.End, prevPoint);
                prevPoint = horzStretch(events.HorzBackward, peak.Points.Begin, prevPoint);
            }
            // When the chain reached the first peak's Begin, that Begin is moved toward the peak's
            // top until its line to the peak's End stays under the data; after the loop, peak is
            // the group's first peak.
            if (prevPoint != null && peak != null)
                while (CompressPeakLine(samples, peak.Points.Begin, peak.Points.Top.Time, peak.Points.End))
                {
                }

            peak = null;
            prevPoint = null;
            for (int pi = peakIndex1; pi <= peakIndex2; pi++)
            {
                peak = peaks[pi];
                prevPoint = horzStretch(events.HorzForward, peak.Points.Begin, prevPoint);
                prevPoint = horzStretch(events.HorzForward, peak.Points.End, prevPoint);
            }
            // Same for the forward pass, where peak ends as the group's last peak and its End is
            // the point moved.
            if (prevPoint != null && peak != null)
                while (CompressPeakLine(samples, peak.Points.End, peak.Points.Top.Time, peak.Points.Begin))
                {
                }
        }

        /// <summary>
        /// Turns smaller peaks that follow a larger one into riders. For each peak1, following
        /// peaks are taken while peak1's height divided by peak2's exceeds the Rider ratio at
        /// peak2's top; each match extends peak1's End to peak2's End and gives peak2 its own
        /// baseline. A ratio ≤ 0 or a non-positive height also stops the run. Heights are read from
        /// Calculation, so they must be set before the call. Example: heights 100 and 5 with ratio
        /// 10 give 20 &gt; 10, so the second peak becomes a rider.
        /// </summary>
        private static bool SetRiderPeaks(IList<Peak> peaks, Samples samples, EventsChange events, int peakIndex1, int peakIndex2)
        {
            bool changed = false;
            for (int pi1 = peakIndex1; pi1 < peakIndex2; pi1++)
            {
                Peak peak1 = peaks[pi1];
                for (int pi2 = pi1 + 1; pi2 <= peakIndex2; pi2++)
                {
                    Peak peak2 = peaks[pi2];

                    double ratio = events.Rider.Time2Value(peak2.Points.Top.Time);

                    if (ratio <= 0 || peak2.Calculation.Height <= 0 || peak1.Calculation.Height / peak2.Calculation.Height <= ratio)
                        break;

                    peak1.Points.End = peak2.Points.End.Clone();

                    peak2.Points.Begin.Response = samples.ItemByTime(peak2.Points.Begin.Time);
                    peak2.Points.End.Response = samples.ItemByTime(peak2.Points.End.Time);

                    // With the same index twice, CompressMergedPeaks only adjusts peak2's lower
                    // outer point, as there are no inner boundaries.
                    CompressMergedPeaks(peaks, samples, pi2, pi2);

                    // Later peaks are still compared with the same peak1; after the inner loop,
                    // the outer loop resumes past the last rider.
                    pi1 = pi2;
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Removes every peak whose area, height or width (End - Begin against MinWidth / 60) is
        /// below the limits at its top time. The loop runs backward so removals don't shift indexes
        /// still to be visited; a true result makes CreatePeaks regroup and refine the remaining
        /// peaks.
        /// </summary>
        private static bool RemovePeaks(IList<Peak> peaks, EventsChange events)
        {
            bool changed = false;
            for (int i = peaks.Count - 1; i >= 0; i--)
            {
                Peak peak = peaks[i];
                if (peak.Calculation.Area >= events.MinArea.Time2Value(peak.Points.Top.Time)
                    && peak.Calculation.Height >= events.MinHeight.Time2Value(peak.Points.Top.Time)
                    && peak.Points.End.Time - peak.Points.Begin.Time >= events.MinWidth.Time2Value(peak.Points.Top.Time) / 60d)
                    continue;
                peaks.Remove(peak);
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Returns the first other peak in the range whose span contains the given peak's span and
        /// reaches beyond it on at least one side, i.e. the peak it rides on. Two peaks with
        /// identical spans don't match each other.
        /// </summary>
        private static Peak FindTailedPeak(IList<Peak> peaks, int riderPeakIndex, int peakIndex1, int peakIndex2)
        {
            Peak riderPeak = peaks[riderPeakIndex];
            if (riderPeak.Points != null)
            {
                for (int peakIndex = peakIndex1; peakIndex <= peakIndex2; peakIndex++)
                {
                    if (peakIndex == riderPeakIndex)
                        continue;
                    Peak peak = peaks[peakIndex];
                    if (peak.Points != null && (
                        peak.Points.Begin.Time < riderPeak.Points.Begin.Time && peak.Points.End.Time >= riderPeak.Points.End.Time
                        || peak.Points.Begin.Time <= riderPeak.Points.Begin.Time && peak.Points.End.Time > riderPeak.Points.End.Time)
                        )
                        return peak;
                }
            }
            return null;
        }

        private static bool IsRiderPeak(IList<Peak> peaks, int riderPeakIndex, int peakIndex1, int peakIndex2)
        {
            return FindTailedPeak(peaks, riderPeakIndex, peakIndex1, peakIndex2) != null;
        }

        private class Accumulator
        {
            public double Area { get; set; }
            public double Height { get; set; }
            public int TopIndex { get; set; }

            public Accumulator(int topIndex)
            {
                Area = 0;
                Height = 0;
                TopIndex = topIndex;
            }
        }

        /// <summary>
        /// Reads the channel flags and expert settings once into plain values for one integration
        /// run.
        /// </summary>
        private class SettingsWrapper
        {
            public bool PeakPointsEdited { get; private set; }
            public bool AdjustAreas { get; private set; }
            public bool AdjustRiders { get; private set; }
            public int MedianHalfWidth { get; private set; }
            public int GaussHalfWidth { get; private set; }

            public SettingsWrapper(Channel channel, ExpertRecognitionSettings settings)
            {
                PeakPointsEdited = channel.IsPeakPointsEdited;
                AdjustAreas = settings.IsAdjustAreas(channel.Name);
                AdjustRiders = settings.AdjustRiders.Value;
                MedianHalfWidth = settings.MedianHalfWidth.Value;
                GaussHalfWidth = settings.GaussHalfWidth.Value;
            }
        }

        private static void CalcPeaksParams(IList<Peak> peaks, Samples samples, SettingsWrapper settings, int peakIndex1 = -1, int peakIndex2 = -1)
        {
            // A negative peakIndex1 means the first peak and a negative peakIndex2 the last, so
            // the defaults cover the whole list.
            if (peakIndex1 < 0)
                peakIndex1 = 0;
            if (peakIndex2 < 0)
                peakIndex2 = peaks.Count - 1;

            for (int pi = peakIndex1; pi <= peakIndex2; pi++)
            {
                Peak peak = peaks[pi];

                peak.Calculation = null;
                if (peak.Points == null || peak.Calculation == null)
                    continue;

                int index1 = samples.TimeToIndex(peak.Points.Begin.Time);
                int index2 = samples.TimeToIndex(peak.Points.End.Time);

                var line = new Line(index1, peak.Points.Begin.Response, index2, peak.Points.End.Response);
                var accumulator1 = new Accumulator((index1 + index2) / 2);
                var accumulator2 = new Accumulator(accumulator1.TopIndex);

                if (index1 < 0)
                    index1 = 0;
                if (index2 >= samples.Data.Count)
                    index2 = samples.Data.Count - 1;

                for (int i = index1; i < index2; i++)
                {
                    double h = samples.Data[i] - line.X2Y(i);
                    Accumulator accumulator = h >= 0 ? accumulator1 : accumulator2;
                    h = Math.Abs(h);
                    accumulator.Area += settings.AdjustAreas ? Math.Sqrt(h) : h;
                    if (accumulator.Height > h)
                        continue;
                    accumulator.Height = h;
                    accumulator.TopIndex = i;
                }

                accumulator1.Area /= samples.Frequency;
                accumulator2.Area /= samples.Frequency;

                if (settings.PeakPointsEdited && peak.Points.Top.Time >= peak.Points.Begin.Time && peak.Points.Top.Time <= peak.Points.End.Time)
                {
                    peak.Calculation.Area = peak.Points.IsNegative ? accumulator2.Area : accumulator1.Area;
                    peak.Calculation.Height = Math.Abs(peak.Points.Top.Response - line.X2Y(samples.TimeToIndex(peak.Points.Top.Time)));
                }
                else
                {
                    Accumulator accumulator = accumulator1;
                    peak.Calculation.Area = accumulator.Area;
                    peak.Calculation.Height = accumulator.Height;
                    peak.Points.Top.Time = samples.IndexToTime(accumulator.TopIndex);
                    peak.Points.Top.Response = samples.Data.GetItemSafely(accumulator.TopIndex);
                }
            }

            // A rider's area gains the triangle between its begin and end responses, |ΔTime| × 60
            // × |ΔResponse| / 2, and its height grows in the same proportion unless the old area
            // is zero. Example: ΔTime 0.1 and ΔResponse 4 add 12, so area 30 becomes 42 and height
            // 5 becomes 7.
            if (settings.AdjustRiders)
            {
                for (int pi = peakIndex1; pi <= peakIndex2; pi++)
                    if (IsRiderPeak(peaks, pi, peakIndex1, peakIndex2))
                    {
                        Peak peak = peaks[pi];
                        double area = Math.Abs(peak.Points.End.Time - peak.Points.Begin.Time) * 60 * Math.Abs(peak.Points.End.Response - peak.Points.Begin.Response) / 2 + peak.Calculation.Area;
                        if (!peak.Calculation.Area.IsZero(1e-15))
                            peak.Calculation.Height *= area / peak.Calculation.Area;
                        peak.Calculation.Area = area;
                    }
            }

            // Each parent then loses the area of every rider found on it, so the parent's area
            // excludes its riders.
            for (int pi = peakIndex1; pi <= peakIndex2; pi++)
            {
                Peak tailedPeak = FindTailedPeak(peaks, pi, peakIndex1, peakIndex2);
                if (tailedPeak != null)
                    tailedPeak.Calculation.Area -= peaks[pi].Calculation.Area;
            }
        }

        /// <summary>
        /// Returns the input unchanged when both filters are off; otherwise runs the median filter
        /// and then the Gaussian filter on a copy of the data, carrying over DataX, scan IDs,
        /// frequency and start time.
        /// </summary>
        private static Samples FilterSamples(Samples samples, SettingsWrapper settings, Action checkCancel)
        {
            if (settings.MedianHalfWidth <= 0 && settings.GaussHalfWidth <= 0)
                return samples;

            var array = new double[samples.Data.Count];
            samples.Data.CopyTo(array, 0);
            if (settings.MedianHalfWidth > 0)
                Filtration.Median(array, settings.MedianHalfWidth, checkCancel);
            if (settings.GaussHalfWidth > 0)
                Filtration.Gauss(array, settings.GaussHalfWidth, checkCancel);
            return new Samples
            {
                Data = array,
                DataX = samples.DataX,
                MSDScanIDs = samples.MSDScanIDs,
                Frequency = samples.Frequency,
                StartTime = samples.StartTime,
            };
        }

        /// <summary>
        /// Detection and boundary work use the filtered samples, while CalcPeaksParams gets the raw
        /// ones. The outer loop repeats the group refinement whenever RemovePeaks removed
        /// something, so neighbours' boundaries are recomputed without the removed peaks.
        /// </summary>
        private static Peaks CreatePeaks(Samples samples, EventsChange events, SettingsWrapper settings, Action checkCancel)
        {
            Samples filteredSamples = FilterSamples(samples, settings, checkCancel);

            double threshold = CalcThreshold(filteredSamples, events);
            checkCancel();
            Peaks peaks = DetectPeaks(filteredSamples, events, threshold);
            checkCancel();

            while (true)
            {
                int peakIndex1 = -1;
                int peakIndex2 = -1;
                // Per group: settle boundaries, shrinking the group until no inner boundary lies
                // above the signal, then merge Single runs, compute parameters and set riders.
                while (NextPeaksGroup(peaks, ref peakIndex1, ref peakIndex2))
                {
                    while (true)
                    {
                        checkCancel();

                        // Saved so that, when CheckPeaksGroup shortens the group, the first peak's
                        // Begin and the dropped last peak's End are restored before retrying;
                        // NextPeaksGroup then starts the next group just after the shorter range,
                        // so the dropped peaks are processed there.
                        TimeResponse oldBeginPeakPoint = peaks[peakIndex1].Points.Begin.Clone();
                        TimeResponse oldEndPeakPoint = peaks[peakIndex2].Points.End.Clone();

                        MergePeaksMinimums(peaks, filteredSamples, peakIndex1, peakIndex2);
                        checkCancel();

                        // A Valley event at a peak's end cuts the group there, and the saved End
                        // is retaken for the new last peak.
                        for (int pi = peakIndex1; pi < peakIndex2; pi++)
                            if (events.Valley.Time2Value(peaks[pi].Points.End.Time))
                            {
                                peakIndex2 = pi;
                                oldEndPeakPoint = peaks[peakIndex2].Points.End.Clone();
                                break;
                            }

                        CompressMergedPeaks(peaks, filteredSamples, peakIndex1, peakIndex2);
                        checkCancel();

                        CompressHorzPeaks(peaks, filteredSamples, events, peakIndex1, peakIndex2);
                        checkCancel();

                        int prevPeakIndex2 = CheckPeaksGroup(peaks, filteredSamples, events, peakIndex1, peakIndex2);
                        checkCancel();

                        // Restore and retry with fewer peaks; with one peak left CheckPeaksGroup
                        // can only return peakIndex2, so the loop ends.
                        if (prevPeakIndex2 != peakIndex2)
                        {
                            peaks[peakIndex1].Points.Begin = oldBeginPeakPoint;
                            peaks[peakIndex2].Points.End = oldEndPeakPoint;

                            peakIndex2 = prevPeakIndex2;
                            continue;
                        }
                        break;
                    }

                    // Merges the first run of at least two consecutive peaks whose tops fall in a
                    // Single event into its first peak, then searches again. Example: Single on
                    // peaks 3, 4 and 5 of group 2..6 keeps peak 3 with peak 5's End, removes 4 and
                    // 5, and peakIndex2 drops from 6 to 4.
                    while (true)
                    {
                        checkCancel();

                        int firstSingle = -1;
                        int lastSingle = -1;

                        for (int pi = peakIndex1; pi <= peakIndex2; pi++)
                        {
                            PeakPoints pp = peaks[pi].Points;
                            if (events.Single.Time2Value(pp.Top.Time))
                            {
                                if (firstSingle == -1)
                                    firstSingle = pi;
                                lastSingle = pi;
                            }
                            else
                            {
                                // A gap after a run of two or more ends the search; a lone Single
                                // peak just resets it.
                                if (firstSingle < lastSingle)
                                    break;
                                firstSingle = lastSingle = -1;
                            }
                        }
                        if (firstSingle >= lastSingle)
                            break;

                        peaks[firstSingle].Points.End = peaks[lastSingle].Points.End;
                        for (int pi = lastSingle; pi > firstSingle; pi--)
                            peaks.RemoveAt(pi);

                        peakIndex2 -= lastSingle - firstSingle;
                    }

                    // SetRiderPeaks reads heights, and parameters are computed again after it
                    // because riders change boundaries.
                    CalcPeaksParams(peaks, samples, settings, peakIndex1, peakIndex2);
                    checkCancel();

                    if (SetRiderPeaks(peaks, filteredSamples, events, peakIndex1, peakIndex2))
                    {
                        checkCancel();
                        CalcPeaksParams(peaks, samples, settings, peakIndex1, peakIndex2);
                        checkCancel();
                    }
                }

                if (!RemovePeaks(peaks, events))
                    break;
            }

            // Tags only group peaks during this pass and are cleared before returning.
            foreach (var peak in peaks)
                if (peak.Points != null)
                    peak.Points.Tag = null;
            return peaks;
        }

        /// <summary>
        /// Applies retention windows stored on peaks: BeginTime and EndTime, mapped through
        /// timeScale when given, become boundary times with responses read from the samples at
        /// clamped indexes. A peak without points but with both times gets a top at their midpoint.
        /// Returns false when no boundary was set; otherwise peaks whose windows touch get one
        /// shared baseline.
        /// </summary>
        private static bool EnforcePeaks(IEnumerable<Peak> peaks, Samples samples, LinearChange timeScale)
        {
            bool pointsChanged = false;

            foreach (var peak in peaks)
            {
                double? bt = peak.Retention.BeginTime;
                double? et = peak.Retention.EndTime;
                if (timeScale != null)
                {
                    if (bt.HasValue)
                        bt = timeScale.Time2Value(bt.Value);
                    if (et.HasValue)
                        et = timeScale.Time2Value(et.Value);
                }
                if (peak.Points == null && bt.HasValue && et.HasValue)
                {
                    peak.Points = new PeakPoints
                    {
                        Top = { Time = (bt.Value + et.Value) / 2 }
                    };
                    peak.Points.Top.Response = samples.Data.GetItemSafely(samples.TimeToIndex(peak.Points.Top.Time));
                }
                if (peak.Points != null)
                {
                    if (bt.HasValue)
                    {
                        peak.Points.Begin.Response = samples.Data.GetItemSafely(samples.TimeToIndex(peak.Points.Begin.Time = bt.Value));
                        pointsChanged = true;
                    }
                    if (et.HasValue)
                    {
                        peak.Points.End.Response = samples.Data.GetItemSafely(samples.TimeToIndex(peak.Points.End.Time = et.Value));
                        pointsChanged = true;
                    }
                }
            }
            if (!pointsChanged)
                return false;

            // Chains touching peaks: starting from the latest BeginTime, a peak whose EndTime
            // equals the current peak's BeginTime within 1e-5 joins the group and becomes current,
            // so group[0] is the latest and the last entry the earliest. The comparison uses the
            // stored, unscaled retention times, and a null BeginTime sorts first.
            var ordered = peaks.Where(peak => peak.Points != null).OrderBy(peak => peak.Retention.BeginTime).ToList();
            Peak prevPeak;
            while ((prevPeak = ordered.LastOrDefault()) != null)
            {
                var group = new List<Peak> { prevPeak };
                ordered.Remove(prevPeak);
                for (int pi = ordered.Count - 1; pi >= 0; pi--)
                {
                    if (!prevPeak.Retention.BeginTime.HasValue
                        || !ordered[pi].Retention.EndTime.HasValue
                        || !prevPeak.Retention.BeginTime.Value.IsEqual(ordered[pi].Retention.EndTime.Value, 1e-05))
                        continue;
                    prevPeak = ordered[pi];
                    group.Add(prevPeak);
                    ordered.RemoveAt(pi);
                }
                if (group.Count < 2)
                    continue;

                // The baseline runs from the earliest peak's Begin to the latest peak's End, and
                // each inner boundary gets its response on it.
                var line = new Line(group[group.Count - 1].Points.Begin.Time, group[group.Count - 1].Points.Begin.Response, group[0].Points.End.Time, group[0].Points.End.Response);
                for (int i = group.Count - 2; i >= 0; i--)
                {
                    group[i].Points.Begin.Response = line.X2Y(group[i].Points.Begin.Time);
                    group[i + 1].Points.End.Response = line.X2Y(group[i + 1].Points.End.Time);
                }
            }
            return true;
        }

        /// <summary>
        /// With hand-edited points or a custom peak search, existing peaks are kept and passed to
        /// CalcPeaksParams, and the edited case logs a warning whose callback clears the edited
        /// flag. Otherwise events are built from the channel's markers and settings over its time
        /// range, new peaks are created, and permanent peaks are appended with points and both
        /// calculations reset before replacing channel.Peaks.
        /// </summary>
        public static void Run(Channel channel, ProcessIntegration processSettings, ExpertRecognitionSettings expertSettings, ILog log, Action checkCancel)
        {
            var sw = new SettingsWrapper(channel, expertSettings);
            if (sw.PeakPointsEdited || channel.IsCustomPeakFind)
            {
                CalcPeaksParams(channel.Peaks, channel.Samples, sw, -1, -1);
                if (!channel.IsCustomPeakFind)
                    log.Warn(string.Format(Properties.Resources.Msg_PeakPointsEdited, channel.Name), () =>
                    {
                        channel.IsPeakPointsEdited = false;
                    });
                return;
            }

            var events = new EventsChange(channel.Markers, processSettings, channel.Samples.StartTime, channel.Samples.EndTime);
            Peaks peaks = CreatePeaks(channel.Samples, events, sw, checkCancel);
            foreach (Peak permanentPeak in channel.Peaks.Where(peak => peak.IsPermanent))
            {
                permanentPeak.Points = null;
                permanentPeak.Calculation = null;
                permanentPeak.Calculation2 = null;
                peaks.Add(permanentPeak);
            }
            channel.Peaks = peaks;
        }

        internal static void Run2(Channel channel, IntegrationTemplate template, LinearChange timeScale, ExpertRecognitionSettings expertSettings, ILog log, Action checkCancel)
        {
            // The Recreation template keeps only permanent peaks, with their points reset.
            if (template == IntegrationTemplate.Recreation)
                for (int i = channel.Peaks.Count - 1; i >= 0; i--)
                    if (channel.Peaks[i].IsPermanent)
                        channel.Peaks[i].Points = null;
                    else
                        channel.Peaks.RemoveAt(i);

            // Boundaries are read from the filtered samples, parameters from the raw ones.
            var sw = new SettingsWrapper(channel, expertSettings);
            if (EnforcePeaks(channel.Peaks, FilterSamples(channel.Samples, sw, checkCancel), timeScale))
            {
                checkCancel();
                CalcPeaksParams(channel.Peaks, channel.Samples, sw);
                checkCancel();
            }
        }

        /// <summary>
        /// For each FPD or PFPD channel, logs an error when any of its peaks has a height above
        /// 100000.
        /// </summary>
        public static void CheckPeaksOnFpd(IEnumerable<Channel> channels, ILog log)
        {
            foreach (var channel in channels.Where(c => c.DetectorType == "FPD" || c.DetectorType == "PFPD"))
            {
                if (channel.DetectorType != "FPD" && channel.DetectorType != "PFPD")
                    return;
                if (channel.Peaks.FirstOrDefault(p => p.Calculation.Height > 100000) != null)
                    log.Error(Properties.Resources.Msg_PeakOnFpdOverRange, null);
            }
        }
    }
}
