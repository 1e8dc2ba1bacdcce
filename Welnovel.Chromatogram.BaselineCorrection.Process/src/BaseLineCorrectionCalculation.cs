/*
 * Applies the baseline corrections stored in the settings extras to channel sample data. Run
 * resets each channel named by an action to its backed-up signal, then passes the actions to
 * ProcessAction in list order. ProcessAction maps the action's time interval to sample indexes,
 * keeps a backup, and calls CutPeaks, which draws a straight line across the interval, or
 * Inversion, which mirrors the interval and shifts the rest of the trace to meet it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.BaselineCorrection.Process.Classes;
using Welnovel.Chromatogram.BaselineCorrection.Process.Helpers;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.BaselineCorrection.Process
{
    public static class BaseLineCorrectionCalculation
    {
        /// <summary>
        /// Key of the chromatogram extra holding a boolean flag, read by GetIsCalculated and
        /// written by SetIsCalculated.
        /// </summary>
        private const string IsCalculated = "IsBaseLineCorrectionCalculated";

        public static void Run(ChromatogramPackage package, Extras extras, ILog log, ParallelOptions parallel)
        {
            Model.Chromatogram chromatogram = package.Chromatogram;
            var settings = new BaseLineCorrectionSettings(extras);
            // Each run starts again from the uncorrected signal of every corrected channel, then the
            // actions run in sequence on Data, so a later action builds on what earlier ones wrote.
            foreach (var channel in settings.Actions.Select(action => chromatogram.Channels[action.Detector]).Distinct())
            {
                // Distinct can yield null for an unknown detector, hence the check, and a channel
                // with an empty backup is left as is; ToArray gives Data a new array, so later
                // writes leave BackupData unchanged.
                if (channel != null && channel.Samples.BackupData.Count > 0)
                    channel.Samples.Data = channel.Samples.BackupData.ToArray();
            }
            foreach (var action in settings.Actions)
            {
                ProcessAction(action, chromatogram);
            }
        }

        private static bool GetIsCalculated(Model.Chromatogram chromatogram)
        {
            Extra extra = chromatogram.Extras[IsCalculated];
            if (extra != null)
            {
                // True only when the stored value is a boxed true; a value of another type reads
                // as false.
                return true.Equals(extra.Value);
            }
            return false;
        }
        private static void SetIsCalculated(Model.Chromatogram chromatogram, bool value)
        {
            chromatogram.Extras.Item(new Extra
            {
                Key = IsCalculated
            }).Value = value;
        }

        /// <summary>
        /// Returns without change when the detector names no channel or the interval holds fewer
        /// than three samples; any other correction type throws ArgumentOutOfRangeException.
        /// </summary>
        private static void ProcessAction(this CorrectionAction action, Model.Chromatogram chromatogram)
        {
            var channel = chromatogram.Channels[action.Detector];
            if (channel == null)
            {
                return;
            }
            int startIndex, endIndex;
            if (!channel.GetIndexes(action.BeginInterval, action.EndInterval, out startIndex, out endIndex))
            {
                return;
            }
            // The backup must be taken before any write, because each run restores Data from it
            // before the first action.
            channel.Samples.BackupDataIfNeed();
            switch (action.CorrectionType)
            {
                case CorrectionType.CutPeaks:
                    CutPeaks(channel, startIndex, endIndex);
                    break;
                case CorrectionType.Inversion:
                    Inversion(channel, startIndex, endIndex);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        /// <summary>
        /// Clamps start to at least 0 and end to at most the last sample, and returns true only
        /// when a sample lies strictly between them, which also keeps both indexes inside the data:
        /// start 3 and end 5 give 4 &lt;= 4, true, so only sample 4 changes; start 3 and end 4 give
        /// false.
        /// </summary>
        private static bool GetIndexes(this Model.Channel channel, double beginInterval, double endInterval, out int startIndex, out int endIndex)
        {
            startIndex = channel.Samples.TimeToIndex(beginInterval);
            endIndex = channel.Samples.TimeToIndex(endInterval);
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            if (endIndex >= channel.Samples.Data.Count)
            {
                endIndex = channel.Samples.Data.Count - 1;
            }
            return startIndex + 1 <= endIndex - 1;
        }
        /// <summary>
        /// Reads Data, which Run has restored from the backup, so repeated runs start from the
        /// uncorrected signal and earlier actions of the same run are kept.
        /// </summary>
        private static IList<double> GetData(this Model.Channel channel)
        {
            return channel.Samples.Data;
        }
        /// <summary>
        /// Replaces the samples strictly inside the interval with the straight line joining the two
        /// end samples, which stay as they are: d[10] = 2 and d[14] = 6 give slope 1, so samples 11
        /// to 13 become 3, 4 and 5.
        /// </summary>
        private static void CutPeaks(this Model.Channel channel, int startIndex, int endIndex)
        {
            IList<double> d = GetData(channel);
            var equation = new LineEquation(startIndex, d[startIndex], endIndex, d[endIndex]);
            for (var i = startIndex + 1; i < endIndex; i++)
            {
                channel.Samples.Data[i] = equation.X2Y(i);
            }
        }

        /// <summary>
        /// Mirrors the inner samples about the start value, as 2 * d[start] - d[i], then shifts the
        /// end sample and all after it by one offset so the trace stays joined. With d[start] = 1,
        /// d[end] = 3 and an inner 2, that sample becomes 0; the offset is 6 - 2 = 4, so the end
        /// sample becomes -1 and a later 5 becomes 1.
        /// </summary>
        private static void Inversion(this Model.Channel channel, int startIndex, int endIndex)
        {
            IList<double> d = GetData(channel);
            var max = d[startIndex] * 2;
            for (var i = startIndex + 1; i < endIndex; i++)
            {
                channel.Samples.Data[i] = max - d[i];
            }
            // d is the same list as Data, so d[endIndex] has to be read here, before the next loop
            // overwrites it.
            max = d[endIndex] * 2 - max;
            for (var i = endIndex; i < d.Count; i++)
            {
                channel.Samples.Data[i] = d[i] - max;
            }
        }
    }
}
