/*
 * Finds peaks in a sampled signal and then adjusts their bounds and baselines. CalcThreshold and
 * DetectPeaks both run the sliding-window Differentiator over Samples.Data. CalcThreshold turns
 * the derivative's absolute values into a noise level. DetectPeaks scales a given level by the
 * settings' factors and runs a slope state machine that opens, extends, closes and rejects peaks.
 * FinishPeaks takes runs of consecutive peaks sharing a Tag, moves their shared bounds to the
 * signal minima, fits one straight baseline per run, and shrinks runs whose baseline rises above
 * the signal before CalcPeaksParams runs over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.A4MSD.SearchResult.Settings;

namespace Welnovel.Analytic31.MSD
{
    public static class Integration
    {
        /// <summary>
        /// Keeps one running window sum between calls. It is only correct when Value is called with
        /// consecutive indices of the same collection, starting from a fresh instance.
        /// </summary>
        class Differentiator
        {
            /// <summary>
            /// Holds the sum over k = 1.._width of data[index + k] - data[index - k]. After each
            /// call it already holds the sum for index + 1, ready for the next call.
            /// </summary>
            private double _accumulator = 0.0;
            // additional point counter
            private int _width;

            /// <summary>
            /// Returns the running sum divided by sqrt(width). Example with data 0,1,2,3,4,5, width
            /// 1 and index 1: the grow loop adds 2 - 0 = 2, the shift adds 3 - 2 - 1 + 0 = 0, and
            /// the result is 2 / 1 = 2.
            /// </summary>
            public double Value(IList<double> collection, int index, int width)
            {
                if (width < 1)
                    width = 1;

                // Indices too close to either end return 0 and leave the state untouched. The
                // first in-range index is therefore width, where the sum is still zero.
                if (index < width || (index + width) > collection.Count)
                    return 0.0;

                // Adds pair differences for the current index until the window reaches width. On
                // the first in-range call this builds the whole sum from zero.
                while (_width < width)
                {
                    _width++;
                    _accumulator += GetItemSafely(collection, index + _width) - GetItemSafely(collection, index - _width);
                }

                // When width shrinks, the outermost pairs are taken back out one at a time.
                while (_width > width)
                {
                    _accumulator -= GetItemSafely(collection, index + _width) - GetItemSafely(collection, index - _width);
                    _width--;
                }

                // Slides the window one step right. It adds x[i+w+1], drops x[i+1] from the right
                // side, takes x[i] into the subtracted left side, and drops x[i-w] from it.
                _accumulator = _accumulator +
                                GetItemSafely(collection, index + width + 1) -
                                GetItemSafely(collection, index + 1) -
                                GetItemSafely(collection, index) +
                                GetItemSafely(collection, index - width);

                return _accumulator / Math.Sqrt(width);
            }
        }

        /// <summary>
        /// Clamps out-of-range indices to the first or last item and returns default(T) for an
        /// empty list. This lets the window read past the ends without throwing.
        /// </summary>
        static T GetItemSafely<T>(this IList<T> collection, int index)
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
        /// Estimates a noise level from the derivative. It repeatedly drops values above three
        /// times the current mean until the number of kept values stops changing, then returns that
        /// mean.
        /// </summary>
        public static double CalcThreshold(Samples samples, IntegrationSettings param, System.Func<bool> cancel)
        {
            Differentiator differentiator = new Differentiator();
            // The derivative window is a quarter of the sample count that TimeToIndex gives for
            // param.Width / 60. Only magnitudes are kept.
            double[] abs = (from i in Enumerable.Range(0, samples.Data.Count)
                            let t = samples.IndexToTime(i)
                            let width = samples.TimeToIndex(param.Width / 60, true) 
                            select differentiator.Value(samples.Data, i, width / 4)).Select(Math.Abs).ToArray();
            
            // Starting at positive infinity makes the first pass keep every value.
            double average = Double.PositiveInfinity;

            int i1 = 0;
            int i2;
            // i2 holds the previous pass's kept count and i1 the new one. The loop ends when two
            // passes keep the same number of values.
            do
            {
                double sum = 0;
                i2 = i1;
                i1 = 0;
                // Cancellation returns 0 rather than a partial estimate.
                if (cancel())
                {
                    return 0;
                }

                foreach (double abs2 in abs)
                {
                    if (cancel())
                    {
                        return 0;
                    }
                    // Written as a negated comparison, so values equal to the cutoff are kept.
                    if (!(abs2 > average))
                    {
                        sum += abs2;
                        i1++;
                    }
                }
                if (i1 > 0)
                {
                    // Example with values 1,1,1,10: pass one keeps all four and the cutoff becomes
                    // 9.75. Pass two drops 10 and the cutoff becomes 3. Pass three keeps the same
                    // three values, so the method returns 1.
                    average = (3 * sum) / i1;
                }
            }
            while (i1 != i2);

            // With no samples the loop stops after one pass and the result stays positive
            // infinity.
            return average/3;
        }

        /// <summary>
        /// States of the DetectPeaks walk: no open peak, rising or flat top, and falling tail or
        /// baseline after it.
        /// </summary>
        enum PeakSlope
        {
            Base,
            FrontOrPlato,
            BackOrBase,
        }

        /// <summary>
        /// Walks the derivative sample by sample. Each peak opens when the derivative crosses the
        /// upper threshold, its top follows the rise, and its end follows the fall. The previous
        /// peak is checked by finalyzePeak whenever a new one opens and once at the end.
        /// </summary>
        public static Peaks DetectPeaks(Samples samples, IntegrationSettings param, double threshold, System.Func<bool> cancel)
        {
            Differentiator differentiator = new Differentiator();
            Peaks peaks = new Peaks();

            PeakSlope slope = PeakSlope.Base;
            Peak peak = null;

            // Never changes here, so every peak from this method gets the same Tag, and
            // NextPeaksGroup treats them as one run.
            var currentPeakId = 0;
            // Counts consecutive samples whose derivative stays inside the flat band. Any sample
            // outside the band resets it to zero.
            var counter = 0;

            // Validates the open peak. A rejected peak is removed from peaks and the captured
            // variable is set to null, so later states see no open peak.
            Action finalyzePeak = () =>
            {
                if (peak == null) { return; }
                PeakPoints points = peak.Points;
                double timeTop = points.Top.Time;
                double timeBegin = points.Begin.Time;
                double timeEnd = points.End.Time;
                double responseTop = points.Top.Response;
                double responseBegin = points.Begin.Response;
                double responseEnd = points.End.Response;
                // A peak is kept only if its top is higher than both ends and its top time differs
                // from both end times.
                if (responseTop > responseBegin
                    && responseTop > responseEnd
                    && !NumericExtension.IsEqual(timeTop, timeBegin, 0.000000000000001)
                    && !NumericExtension.IsEqual(timeTop, timeEnd, 0.000000000000001))
                {
                    // Scans the samples between begin and end for the largest rise above the
                    // straight line joining them. That sample becomes the new top.
                    var l = new Line(timeBegin, responseBegin, timeEnd, responseEnd);
                    var index1 = samples.TimeToIndex(timeBegin);
                    var index2 = samples.TimeToIndex(timeEnd);
                    var maxHeight = double.MinValue;
                    var data = samples.Data;
                    var iResponseMax = -1;
                    for (var index = index1; index <= index2; index++)
                    {
                        var height = data[index] - l.X2Y(samples.IndexToTime(index));
                        if (height > maxHeight)
                        {
                            maxHeight = height;
                            iResponseMax = index;
                        }
                    }
                    // The raw response at the new top, not its height above the line, is compared
                    // with MinHeight.
                    if (data[iResponseMax] > param.MinHeight)
                    {
                        peak.Calculation.Height = maxHeight;
                        peak.Points.Top = new TimeResponse
                        {
                            Response = data[iResponseMax],
                            Time = samples.IndexToTime(iResponseMax)
                        };
                        // Width is the time between begin and end.
                        peak.Calculation.Width = timeEnd - timeBegin;
                    }
                    else
                    {
                        peaks.Remove(peak);
                        peak = null;
                    }
                }
                else
                {
                    peaks.Remove(peak);
                    peak = null;
                }
            };

            // The differentiator is called for every index before any state check, which keeps its
            // running sum in step with i.
            for (int i = 0; i < samples.Data.Count; i++)
            {
                if (cancel())
                {
                    return peaks;
                }
                double time = samples.IndexToTime(i);
                int width = samples.TimeToIndex(param.Width / 60, true);
                double diff = differentiator.Value(samples.Data, i, width / 4);

                // Example: with Threshold 2, a threshold of 0.5 and Asymmetry 1.5, the upper
                // threshold is 1 and the lower one is -1.5.
                double thresholdUp = param.Threshold * threshold;
                double thresholdDown = -param.Asymmetry * thresholdUp;

                if (diff >= thresholdDown && diff <= thresholdUp)
                {
                    counter++;
                }
                else
                {
                    counter = 0;
                }

                // Unless a rising peak is already open, a derivative above the upper threshold
                // closes the previous peak and starts a new one. This includes the falling state,
                // so a new rise right after a fall opens a separate peak.
                if (slope != PeakSlope.FrontOrPlato || peak == null)
                {
                    if (diff > thresholdUp) // front
                    {
                        finalyzePeak();
                        peak = new Peak
                               {
                                   Points = new PeakPoints
                                            {
                                                Tag = currentPeakId
                                            }
                               };
                        peak.Points.Begin.Time = time;
                        peak.Points.Begin.Response = samples.Data[i];
                        // Begin, Top and End start as separate copies of the same point, so later
                        // edits to one do not move the others.
                        peak.Points.Top = peak.Points.Begin.Clone();
                        peak.Points.End = peak.Points.Begin.Clone();
                        peaks.Add(peak);
                        slope = PeakSlope.FrontOrPlato;
                        continue;
                    }
                }
                if (slope == PeakSlope.FrontOrPlato)
                {
                    // A flat stretch longer than width × Plateau samples while rising discards the
                    // open peak.
                    if (counter > width * param.Plateau)
                    {
                        if (peak != null)
                        {
                            peaks.Remove(peak);
                            peak = null;
                        }
                        slope = PeakSlope.Base;
                        continue;
                    }
                    // While still rising, top and end move with each steep sample.
                    if (diff > thresholdUp && peak != null) // front
                    {
                        peak.Points.Top.Time = time;
                        peak.Points.Top.Response = samples.Data[i];
                        peak.Points.End = peak.Points.Top.Clone();
                        continue;
                    }
                    // The first steep fall marks the top and switches to tracking the tail.
                    if (diff < thresholdDown && peak != null) // back
                    {
                        peak.Points.Top.Time = time;
                        peak.Points.Top.Response = samples.Data[i];
                        peak.Points.End = peak.Points.Top.Clone();
                        slope = PeakSlope.BackOrBase;
                        continue;
                    }
                }
                if (slope == PeakSlope.BackOrBase)
                {
                    // Each further steep fall pushes the end later.
                    if (diff < thresholdDown && peak != null) // back
                    {
                        peak.Points.End.Time = time;
                        peak.Points.End.Response = samples.Data[i];
                        continue;
                    }
                    // After width × Base flat samples the peak is treated as back on the baseline.
                    // Until then, a new rise still goes through the check at the top of the loop.
                    if (counter > width * param.Base)
                    {
                        slope = PeakSlope.Base;
                    }
                }
            }

            // Cancellation returns earlier in the loop, so in that case the last open peak is not
            // validated.
            finalyzePeak();

            return peaks;
        }

        /// <summary>
        /// For each Tag run: merge bounds, fit a common baseline, and check it against the signal.
        /// If the check fails, the original outer bounds are restored and the run is cut back to
        /// the peak CheckPeaksGroup returns. That value is never less than peak1 and a one-peak run
        /// always passes, so the inner loop ends.
        /// </summary>
        public static void FinishPeaks(IList<Peak> peaks, Samples samples)
        {
            int peak1 = -1,
                peak2 = -1;

            while (NextPeaksGroup(peaks, ref peak1, ref peak2))
            {
                for (;;)
                {
                    // Copies of the run's outer bounds, kept so a failed check can undo the
                    // changes made by the merge and compress steps.
                    var IslandBegin = peaks[peak1].Points.Begin.Clone();
                    var IslandEnd = peaks[peak2].Points.End.Clone();
                    MergePeaksMinimums(peaks, samples, peak1, peak2);
                    CompressMergedPeaks(peaks, samples, peak1, peak2);
                    int peak3 = CheckPeaksGroup(peaks, samples, peak1, peak2);
                    if (peak3 == peak2)
                    {
                        break;
                    }
                    peaks[peak1].Points.Begin = IslandBegin;
                    peaks[peak2].Points.End = IslandEnd;
                    // Peaks cut off here are not lost: the next NextPeaksGroup call starts after
                    // the new peak2.
                    peak2 = peak3;
                }

                CalcPeaksParams(peaks, samples, peak1, peak2);
            }
        }

        /// <summary>
        /// Advances to the next run of consecutive peaks whose Tag equals that of the run's first
        /// peak. Start with both indices at -1. It returns false once the last peak has been used,
        /// and right away for an empty list.
        /// </summary>
        static bool NextPeaksGroup(IList<Peak> peaks, ref int peakIndex1, ref int peakIndex2)
        {
            if (peakIndex1 > peakIndex2 || peakIndex2 >= peaks.Count - 1)
            {
                return false;
            }
            if (peakIndex1 < 0)
            {
                peakIndex1 = 0;
            }
            else
            {
                peakIndex1 = peakIndex2 + 1;
            }
            // Stops at the last index of the run. A single remaining peak forms a run of one.
            for (peakIndex2 = peakIndex1; peakIndex2 < peaks.Count - 1; peakIndex2++)
            {
                if (!object.Equals(peaks[peakIndex1].Points.Tag, peaks[peakIndex2 + 1].Points.Tag))
                {
                    break;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Checks inner bounds from last to first against the signal. A begin above the sample
        /// ItemByTime gives cuts the run before that peak, and an end above it cuts the run at that
        /// peak. It returns peakIndex2 when no bound is above the signal.
        /// </summary>
        static int CheckPeaksGroup(IList<Peak> peaks, Samples samples, int peakIndex1, int peakIndex2)
        {
            for (int i = peakIndex2; i >= peakIndex1; i--)
            {
                PeakPoints points = peaks[i].Points;
                if (i > peakIndex1 && points.Begin.Response > samples.ItemByTime(points.Begin.Time))
                {
                    return i - 1;
                }
                if (i < peakIndex2 && points.End.Response > samples.ItemByTime(points.End.Time))
                {
                    return i;
                }
            }
            return peakIndex2;
        }
        
        /// <summary>
        /// Widens the run's outer bounds to the earliest begin and latest end of its peaks. It then
        /// sets each bound's response from the signal and moves every shared boundary to the lowest
        /// sample between neighbouring peaks.
        /// </summary>
        static void MergePeaksMinimums(IList<Peak> peaks, Samples samples, int peakIndex1, int peakIndex2)
        {
            for (int i = peakIndex1 + 1; i <= peakIndex2; i++)
            {
                if (peaks[peakIndex1].Points.Begin.Time > peaks[i].Points.Begin.Time)
                {
                    peaks[peakIndex1].Points.Begin.Time = peaks[i].Points.Begin.Time;
                }
            }
            for (int i = peakIndex2 - 1; i >= peakIndex1; i--)
            {
                if (peaks[peakIndex2].Points.End.Time < peaks[i].Points.End.Time)
                {
                    peaks[peakIndex2].Points.End.Time = peaks[i].Points.End.Time;
                }
            }

            for (int i = peakIndex1; i <= peakIndex2; i++)
            {
                Peak peak = peaks[i];
                peak.Points.Begin.Response = samples.ItemByTime(peak.Points.Begin.Time);
                peak.Points.End.Response = samples.ItemByTime(peak.Points.End.Time);
            }

            // peak2 is the earlier peak (i - 1) and peak1 the later one. The left peak's end and
            // the right peak's begin are set to the same minimum point.
            for (int i = peakIndex1 + 1; i <= peakIndex2; i++)
            {
                Peak peak2 = peaks[i-1];
                Peak peak1 = peaks[i];
                // The search starts just after the earlier peak's top when the signal there is
                // above that peak's end response. Otherwise it starts at that end. The later
                // peak's bound is chosen the same way.
                int beginIndex = samples.ItemByTime(peak2.Points.Top.Time) > peak2.Points.End.Response
                                     ? samples.TimeToIndex(peak2.Points.Top.Time) + 1
                                     : samples.TimeToIndex(peak2.Points.End.Time);
                int endIndex = samples.ItemByTime(peak1.Points.Top.Time) > peak1.Points.Begin.Response
                                   ? samples.TimeToIndex(peak1.Points.Top.Time) - 1
                                   : samples.TimeToIndex(peak1.Points.Begin.Time);
                // If the range is empty, the midpoint is used without scanning.
                int minIndex = (beginIndex + endIndex)/2;
                for (int j = beginIndex; j <= endIndex; j++)
                {
                    if (samples.Data[minIndex] > samples.Data[j])
                    {
                        minIndex = j;
                    }
                }
                peak2.Points.End.Time = samples.IndexToTime(minIndex);
                peak2.Points.End.Response = samples.Data[minIndex];
                peak1.Points.Begin = peak2.Points.End.Clone();
            }
        }
        
        /// <summary>
        /// Looks between linePoint and stopTime, stepping toward stopTime, for the first sample
        /// below the line to linePoint2. If one is found it moves linePoint onto the line at that
        /// time and returns true. Both endpoints are excluded from the scan.
        /// </summary>
        static bool CompressPeakLine(Samples samples, TimeResponse linePoint, double stopTime, TimeResponse linePoint2)
        {
            var l = new Line(linePoint.Time, linePoint.Response, linePoint2.Time, linePoint2.Response);
            if (linePoint.Time < stopTime)
            {
                for (int i = samples.TimeToIndex(linePoint.Time) + 1; i <= samples.TimeToIndex(stopTime) - 1; i++)
                {
                    if (samples.Data[i] < l.X2Y(samples.IndexToTime(i)))
                    {
                        linePoint.Time = samples.IndexToTime(i);
                        linePoint.Response = l.X2Y(linePoint.Time);
                        return true;
                    }
                }
            }
            else
            {
                for (int i = samples.TimeToIndex(linePoint.Time) - 1; i >= samples.TimeToIndex(stopTime) + 1; i--)
                {
                    if (samples.Data[i] < l.X2Y(samples.IndexToTime(i)))
                    {
                        linePoint.Time = samples.IndexToTime(i);
                        linePoint.Response = l.X2Y(linePoint.Time);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fits one baseline under the whole run. The lower outer bound is moved toward its peak's
        /// top until no sample between them lies below the line to the other bound. Each inner
        /// bound's response is then placed on the final line.
        /// </summary>
        static void CompressMergedPeaks(IList<Peak> peaks, Samples samples, int peakIndex1, int peakIndex2)
        {
            Peak peak1 = peaks[peakIndex1];
            Peak peak2 = peaks[peakIndex2];
            peak1.Points.Begin.Response = samples.ItemByTime(peak1.Points.Begin.Time);
            peak2.Points.End.Response = samples.ItemByTime(peak2.Points.End.Time);
            // Example: begin (1, 0), end (5, 4), and a sample of 0.5 at time 2, below the line's
            // value of 1. Begin moves to time 2 and its response is reset to 0.5 from the signal.
            if (peak1.Points.Begin.Response < peak2.Points.End.Response)
            {
                while (CompressPeakLine(samples, peak1.Points.Begin, peak1.Points.Top.Time, peak2.Points.End))
                {
                    peak1.Points.Begin.Response = samples.ItemByTime(peak1.Points.Begin.Time);
                }
            }
            else
            {
                // The end's response is reset from the signal before every scan, including after
                // the last move.
                do
                {
                    peak2.Points.End.Response = samples.ItemByTime(peak2.Points.End.Time);
                }
                while (CompressPeakLine(samples, peak2.Points.End, peak2.Points.Top.Time, peak1.Points.Begin));
            }
            var l = new Line(peak1.Points.Begin.Time, peak1.Points.Begin.Response, peak2.Points.End.Time, peak2.Points.End.Response);
            for (int i = peakIndex1; i <= peakIndex2; i++)
            {
                Peak peak = peaks[i];
                if (i > peakIndex1)
                {
                    peak.Points.Begin.Response = l.X2Y(peak.Points.Begin.Time);
                }
                if (i < peakIndex2)
                {
                    peak.Points.End.Response = l.X2Y(peak.Points.End.Time);
                }
            }
        }

        /// <summary>
        /// Returns the first other peak in the range whose span encloses the rider's span and is
        /// strictly wider on at least one side. It returns null if the rider has no points or no
        /// peak encloses it.
        /// </summary>
        static Peak FindTailedPeak(IList<Peak> peaks, int riderPeakIndex, int peakIndex1, int peakIndex2)
        {
            Peak riderPeak = peaks[riderPeakIndex];
            if (riderPeak.Points != null)
            {
                for (int i = peakIndex1; i <= peakIndex2; i++)
                {
                    if (i != riderPeakIndex)
                    {
                        Peak tailedPeak = peaks[i];
                        if (tailedPeak.Points != null)
                        {
                            if (tailedPeak.Points.Begin.Time < riderPeak.Points.Begin.Time && tailedPeak.Points.End.Time >= riderPeak.Points.End.Time
                                || tailedPeak.Points.Begin.Time <= riderPeak.Points.Begin.Time && tailedPeak.Points.End.Time > riderPeak.Points.End.Time)
                            {
                                return tailedPeak;
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Negative indices default to the whole list.
        /// </summary>
        public static void CalcPeaksParams(IList<Peak> peaks, Samples samples, int peakIndex1 = -1, int peakIndex2 = -1)
        {
            if (peakIndex1 < 0)
            {
                peakIndex1 = 0;
            }
            if (peakIndex2 < 0)
            {
                peakIndex2 = peaks.Count - 1;
            }

            for (int i = peakIndex1; i <= peakIndex2; i++)
            {
                Peak peak = peaks[i];
                peak.Calculation = null;
                if (peak.Points != null && peak.Calculation != null)
                {
                    int beginIndex = samples.TimeToIndex(peak.Points.Begin.Time);
                    int endIndex = samples.TimeToIndex(peak.Points.End.Time);
                    var l = new Line(beginIndex, peak.Points.Begin.Response, endIndex, peak.Points.End.Response);
                    var topPositive = new Accumulator((beginIndex + endIndex)/2);
                    var topNegative = new Accumulator(topPositive.TopIndex);

                    if (beginIndex < 0)
                    {
                        beginIndex = 0;
                    }
                    if (endIndex >= samples.Data.Count)
                    {
                        endIndex = samples.Data.Count - 1;
                    }

                    for (int j = beginIndex; j < endIndex; j++)
                    {
                        var v = samples.Data[j] - l.X2Y(j);
                        Accumulator accumulator = v >= 0 ? topPositive : topNegative;
                        v = Math.Abs(v);
                        accumulator.Area += v;
                        if (accumulator.Height <= v)
                        {
                            accumulator.Height = v;
                            accumulator.TopIndex = j;
                        }
                    }

                    topPositive.Area/= samples.Frequency;
                    topNegative.Area /= samples.Frequency;
                    Accumulator top = topPositive;
                    peak.Calculation.Area = top.Area;
                    peak.Calculation.Height = top.Height;
                    peak.Points.Top.Time = samples.IndexToTime(top.TopIndex);
                    peak.Points.Top.Response = GetItemSafely(samples.Data, top.TopIndex);
                }
            }

            // Each peak lying inside another peak of the range has its area subtracted from that
            // enclosing peak's area.
            for (int i = peakIndex1; i <= peakIndex2; i++)
            {
                Peak ridden = FindTailedPeak(peaks, i, peakIndex1, peakIndex2);
                if (ridden != null)
                {
                    ridden.Calculation.Area -= peaks[i].Calculation.Area;
                }
            }
        }
    }

    /// <summary>
    /// Holds a running area, the largest height seen, and the index where it was seen. The area and
    /// height start at zero and the index starts at the value passed in.
    /// </summary>
    class Accumulator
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
}
