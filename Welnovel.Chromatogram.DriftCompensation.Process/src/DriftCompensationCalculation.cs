/*
 * Removes baseline drift from the integrable channels named in the settings by subtracting a
 * second signal from each one, sample by sample and in place. Run reads the settings, picks the
 * channels and chooses the subtrahend. That is either a baseline chromatogram loaded from a file,
 * or a copy of the same channel with its peaks bridged between their edge samples and the gaps
 * between peaks smoothed by a low-pass or median filter. Subtract then backs up the samples,
 * applies the chosen subtraction and marks the channel as changed.
 */
namespace Welnovel.Chromatogram.DriftCompensation.Process
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Welnovel.Chromatogram.Checkup.Process;
    using Welnovel.Chromatogram.DriftCompensation.Process.Helpers;
    using Welnovel.Chromatogram.DriftCompensation.Process.Properties;
    using Welnovel.Chromatogram.Manager;
    using Welnovel.Chromatogram.Model;
    using Welnovel.Chromatogram.Model.Helpers;
    using Welnovel.Analytic31.CommonClasses;

    public static class DriftCompensationCalculation
    {
        // base time1
        private const double CompensationTime1 = 0;

        // base window1
        private const double CompensationWindow1 = 0.1;

        // time of second data, seconding to first data
        private const double CompensationTime2 = 0;

        // half width of secondary data
        private const double CompensationWindow2 = 0.1;

        /// <summary>
        /// Half width passed to NoiseCalculation.Median in every SimDist pass, both for
        /// self-prepared copies and for whole baseline channels.
        /// </summary>
        private const int MedianHalfWidth = 20;

        public static void Run(ChromatogramPackage package, Extras extras, ILog log, ParallelOptions parallel)
        {
            var drift = new DriftCompensationSettings(extras, package.Chromatogram);

            // An empty list means there is nothing to compensate, so the package is left
            // untouched.
            if (string.IsNullOrEmpty(drift.Channels))
            {
                return;
            }

            // The separator matches DriftCompensationSettings.ChannelsSplitter. Names must match
            // exactly, and a listed name with no integrable channel is ignored.
            var channelsList = drift.Channels.Split(new[] { "; " }, StringSplitOptions.None).ToList();
            var channels = package.Chromatogram.Channels.Where(channel => channel.IsIntegrable && channelsList.Contains(channel.Name)).ToArray();

            // The assignment goes through the settings setter, so the newest baseline path is
            // stored in the process extras before SubtractBaseLine reads it.
            if (drift.LoadLastBaseline && drift.CompensationType == DriftCompensationType.BaselineChromatogram)
            {
                drift.BaseLineChromatogram = Welnovel.Chromatogram.DriftCompensation.Process.Helpers.BaseLineHelper.GetLatestBaseLine(package);
            }

            switch (drift.CompensationType)
            {
                case DriftCompensationType.BaselineChromatogram:
                    SubtractBaseLine(channels, log, drift.BaseLineChromatogram, drift);
                    break;
                case DriftCompensationType.CurrentChromatogram:
                    SubtractSelf(channels, drift.FilterFrequency, drift);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each channel is compensated against its own prepared copy, so its peaks stay intact
        /// until Subtract overwrites the samples.
        /// </summary>
        private static void SubtractSelf(IList<Channel> channels, double filterFrequency, DriftCompensationSettings settings)
        {
            foreach (var channel in channels.Where(ch => ch.IsIntegrable).ToArray())
            {
                Subtract(channel, channel.PrepareChannel(filterFrequency, settings.CompensationMethod), settings);
            }
        }

        /// <summary>
        /// Works on a deep clone, leaving the source channel unchanged. Every peak span is bridged
        /// first, then each stretch from the previous peak end to the next peak start is filtered,
        /// then the tail. Example: peaks [2,3] and [5,6] on samples ending at 10 give filtered
        /// stretches 0–2, 3–5 and 6–10.
        /// </summary>
        private static Channel PrepareChannel(this Channel channel, double frequency, DriftCompensationMethod method)
        {
            var subChannel = channel.DeepClone();

            var pairs = subChannel.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Begin.Time).Select(peak => new { Begin = peak.Points.Begin.Time, End = peak.Points.End.Time }).ToArray();

            subChannel.Name = channel.Name + Resources.BaseLine_Prefix;

            // All peaks are cut before any filtering, so the filters never smooth over peak
            // signal.
            foreach (var i in pairs)
            {
                CutPeaks(subChannel, i.Begin, i.End);
            }

            // Starting at zero makes the first filtered stretch run from time 0 up to the first
            // peak.
            double lastEndTime = 0;

            foreach (var i in pairs)
            {
                // A peak that starts inside a peak of the original channel adds no gap to filter;
                // only the resume point moves to its end. Example: peaks [1,4] and [2,5] filter
                // nothing between them and continue from 5.
                if (channel.IsTimeInPeak(i.Begin) || channel.IsTimeInPeak(i.Begin))
                {
                    lastEndTime = i.End;
                }
                else
                {
                    switch (method)
                    {
                        case DriftCompensationMethod.Default:
                            FrequencyFilter(subChannel, frequency, lastEndTime, i.Begin);
                            break;
                        case DriftCompensationMethod.SimDist:
                            MedianFilter(subChannel, MedianHalfWidth, lastEndTime, i.Begin);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(@"method", method, null);
                    }

                    lastEndTime = i.End;
                }
            }

            // Filters the stretch after the last peak up to the sample end time, or the whole
            // channel when it has no peaks.
            switch (method)
            {
                case DriftCompensationMethod.Default:
                    FrequencyFilter(subChannel, frequency, lastEndTime, subChannel.Samples.EndTime);
                    break;
                case DriftCompensationMethod.SimDist:
                    MedianFilter(subChannel, MedianHalfWidth, lastEndTime, subChannel.Samples.EndTime);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(@"method", method, null);
            }

            return subChannel;
        }

        /// <summary>
        /// The bounds are strict, so a time exactly on a peak's begin or end is not inside that
        /// peak.
        /// </summary>
        private static bool IsTimeInPeak(this Channel channel, double time)
        {
            return channel.Peaks.Where(p => p.Points != null).Any(p => p.Points.Begin.Time < time && p.Points.End.Time > time);
        }

        /// <summary>
        /// Converts a time interval to sample indexes, clamping the start to 0 and the end to
        /// Count. Returns true only when at least one sample lies strictly between them: indexes 10
        /// and 12 pass (sample 11), while 10 and 11 do not.
        /// </summary>
        private static bool GetIndexes(this Channel channel, double beginInterval, double endInterval, out int startIndex, out int endIndex)
        {
            startIndex = channel.Samples.TimeToIndex(beginInterval, false);
            endIndex = channel.Samples.TimeToIndex(endInterval, false);

            if (startIndex < 0)
            {
                startIndex = 0;
            }

            // The end is clamped to Count and not Count-1, so the filters still reach the last
            // sample when a peak runs to the end.
            if (endIndex > channel.Samples.Data.Count)
            {
                endIndex = channel.Samples.Data.Count;
            }

            return startIndex + 1 <= endIndex - 1;
        }

        private static void CutPeaks(this Channel channel, double beginInterval, double endInterval)
        {
            int startIndex;
            int endIndex;
            if (!channel.GetIndexes(beginInterval, endInterval, out startIndex, out endIndex))
            {
                return;
            }

            // The end index is read as a sample here, so it is pulled back to Count-1. That can
            // leave no interior sample, hence the second check.
            endIndex = Math.Min(endIndex, channel.Samples.Data.Count - 1);
            if (startIndex + 1 > endIndex - 1)
            {
                return;
            }

            // The two boundary samples stay unchanged; only the samples strictly between them are
            // overwritten with lineEquation1.X2Y of their index.
            var lineEquation1 = new LineEquation(startIndex, channel.Samples.Data[startIndex], endIndex, channel.Samples.Data[endIndex]);

            for (int i = startIndex + 1; i < endIndex; i++)
            {
                channel.Samples.Data[i] = lineEquation1.X2Y(i);
            }
        }

        /// <summary>
        /// A missing file, or a file without a chromatogram, logs an error and leaves every channel
        /// unchanged.
        /// </summary>
        private static void SubtractBaseLine(IList<Channel> channels, ILog log, string baseLinePath, DriftCompensationSettings settings)
        {
            if (!File.Exists(baseLinePath))
            {
                log.Error(Resources.BaseLineFileDoesNotExists);
                return;
            }

            var baseLinePackage = ChromatogramPackageSerializer.Deserialize(baseLinePath, ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples);

            var baseLineChromatogram = baseLinePackage.Chromatogram;

            if (baseLineChromatogram == null)
            {
                log.Error(Resources.SubtractBaseLine_No_Baselinre, OperationManager.GetAction(@"CacheAdd"));
                return;
            }

            // Pairs each selected channel with every baseline channel of the same name, using
            // ordinal Equals. Each match is cloned, so filtering never alters the loaded package,
            // and a channel with no match is left as it is.
            foreach (var pairs in channels.SelectMany(channel => baseLineChromatogram.Channels, (channel, baselineChannel) => new { channel, baselineChannel }).Where(c => c.channel.IsIntegrable && c.channel.Name.Equals(c.baselineChannel.Name)).Select(c => new { c.channel, baselineChannel = c.baselineChannel.DeepClone() }))
            {
                // For SimDist the whole baseline clone is median-filtered from its start to its
                // end time; for Default it is subtracted unfiltered.
                Subtract(pairs.channel, settings.CompensationMethod == DriftCompensationMethod.Default ? pairs.baselineChannel : pairs.baselineChannel.MedianFilter(MedianHalfWidth, pairs.baselineChannel.Samples.StartTime, pairs.baselineChannel.Samples.EndTime), settings);
            }
        }

        /// <summary>
        /// Mean of the samples indexed from time-window up to time+window, clamped to [0, Count).
        /// If that range is empty, Average throws InvalidOperationException.
        /// </summary>
        private static double Avg(this Channel channel, double time, double window)
        {
            var startIndex = Math.Max(channel.Samples.TimeToIndex(time - window, false), 0);
            var endIndex = Math.Min(channel.Samples.TimeToIndex(time + window, false), channel.Samples.Data.Count);

            return channel.Samples.Data.Skip(startIndex).Take(endIndex - startIndex).Average();
        }

        /// <summary>
        /// If either channel has no samples, the method returns before the backup, so nothing is
        /// changed or marked.
        /// </summary>
        private static void Subtract(this Channel channel, Channel subtrahendChannel, DriftCompensationSettings settings)
        {
            if (!channel.Samples.Data.Any() || !subtrahendChannel.Samples.Data.Any())
            {
                return;
            }

            channel.Samples.BackupDataIfNeed();

            switch (settings.CompensationMethod)
            {
                case DriftCompensationMethod.Default:
                    // Only the overlap of both arrays is subtracted; samples past the shorter
                    // length only receive the offset below.
                    var minLength = Math.Min(channel.Samples.Data.Count, subtrahendChannel.Samples.Data.Count);

                    // If the subtrahend's difference of the two window averages is nonzero, the
                    // factor becomes the same difference measured on the channel; otherwise the
                    // factor is 1.
                    double factor = subtrahendChannel.Avg(CompensationTime1, CompensationWindow1) - subtrahendChannel.Avg(CompensationTime2, CompensationWindow2);
                    if (Math.Abs(factor - 0) > double.Epsilon)
                    {
                        factor = channel.Avg(CompensationTime1, CompensationWindow1) - channel.Avg(CompensationTime2, CompensationWindow2);
                    }
                    else
                    {
                        factor = 1.0;
                    }

                    // The offset restores the first sample. Example: data[0]=5, subtrahend[0]=2
                    // and factor 1 give 3; the offset is then 2, so every sample rises by 2 and
                    // data[0] is 5 again.
                    var start = channel.Samples.Data[0];

                    for (var i = 0; i < minLength; i++)
                    {
                        channel.Samples.Data[i] = channel.Samples.Data[i] - factor * subtrahendChannel.Samples.Data[i];
                    }

                    start = start - channel.Samples.Data[0];

                    for (var i = 0; i < channel.Samples.Data.Count; i++)
                    {
                        channel.Samples.Data[i] = channel.Samples.Data[i] + start;
                    }
                    break;

                case DriftCompensationMethod.SimDist:
                    // Each signal is referenced to its own average near the zero point.
                    double channelAvg = SimDistAver(channel, settings.ZeroPoint);
                    double subentrahendAvg = SimDistAver(subtrahendChannel, settings.ZeroPoint);

                    var channelData = channel.Samples.Data;
                    var subentrahendData = subtrahendChannel.Samples.Data;

                    for (int i = 0; i < channelData.Count; i++)
                    {
                        if (subentrahendData.Count > i)
                        {
                            var minuend = channelData[i];
                            var subtractor = subentrahendData[i];
                            // Only the parts above the references count, clipped at zero, and so
                            // is the result. Example: averages 1 and 0.5 with samples 4 and 1.5
                            // give max(3,0) - max(1,0) = 2. A NaN average yields NaN, because
                            // Math.Max returns NaN.
                            channelData[i] = Math.Max(Math.Max(minuend - channelAvg, 0.0) - Math.Max(subtractor - subentrahendAvg, 0.0), 0.0);
                        }
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException(@"method", settings.CompensationMethod, null);
            }

            // When the subtrahend has no owning chromatogram the samples stay modified, but
            // AdditionInfo and the changed flag are not set.
            var chromatogram = subtrahendChannel.FindOwner<Chromatogram>();

            if (chromatogram == null)
            {
                return;
            }

            channel.AdditionInfo = "substraction=" + ChromatogramFileNameHelper.UnPrefix(chromatogram.Provider);
            ChannelHelper.SetChanged(channel);
        }

        /// <summary>
        /// Averages five samples starting at the zero point's index. It returns NaN unless more
        /// than five samples lie from that index onward.
        /// </summary>
        private static double SimDistAver(Channel channel, double zeroPoint)
        {
            var data = channel.Samples.Data;
            var index = channel.Samples.TimeToIndex(zeroPoint, false);

            if (index >= data.Count - 5)
            {
                return double.NaN;
            }

            return data.Skip(index).Take(5).Average();
        }

        // frequency filter
        private static void FrequencyFilter(this Channel channel, double frequency, double begin, double end)
        {
            int startIndex;
            int endIndex;
            if (!channel.GetIndexes(begin, end, out startIndex, out endIndex))
            {
                return;
            }

            // This is a second-order recursive low-pass over [startIndex, endIndex) with tgam =
            // tan(pi*f/sampleRate). Example: f 0.5 and sample frequency 10 give tgam ≈ 0.158 and
            // tmp ≈ 0.951.
            var f = frequency;
            var sampleRate = channel.Samples.Frequency;
            var points = channel.Samples.Data;

            // A cutoff or sample frequency of zero or below leaves the data unchanged.
            if (!points.Any() || f <= 0.0 || sampleRate <= 0.0)
            {
                return;
            }

            var tgam = Math.Tan(Math.PI * f / sampleRate);
            var tmp = (1 - tgam * tgam) / (1 + tgam * tgam);

            // y holds the last two outputs. For a constant input x the state settles at x/4 and
            // the output y0 + 2*y1 + y2 equals x, so seeding with a quarter of the first sample
            // lets a flat stretch pass unchanged.
            var y = new double[3];
            y[0] = points[startIndex] / 4;
            y[1] = points[startIndex] / 4;

            // points[i] is read before it is overwritten, so the recursion takes raw input and
            // sees earlier outputs only through y.
            for (var i = startIndex; i < endIndex; i++)
            {
                y[2] = 0.25 * points[i] * (1 - tmp) * 1.6 + y[1] * tmp * 1.6 - y[0] * 0.6;
                points[i] = y[2] + y[0] + y[1] * 2;

                y[0] = y[1];
                y[1] = y[2];
            }
        }

        /// <summary>
        /// Copies [startIndex, endIndex), runs NoiseCalculation.Median on the copy and writes it
        /// back, so the channel changes only as far as Median changes the array in place. Returns
        /// the same channel so it can be passed straight to Subtract.
        /// </summary>
        private static Channel MedianFilter(this Channel channel, int halfWidth, double begin, double end)
        {
            int startIndex;
            int endIndex;
            if (!channel.GetIndexes(begin, end, out startIndex, out endIndex))
            {
                return channel;
            }

            var arr = channel.Samples.Data.Skip(startIndex).Take(endIndex - startIndex).ToArray();

            if (!arr.Any())
            {
                return channel;
            }

            NoiseCalculation.Median(arr, halfWidth);

            for (var i = 0; i < arr.Length; i++)
            {
                channel.Samples.Data[i + startIndex] = arr[i];
            }

            return channel;
        }
    }
}
