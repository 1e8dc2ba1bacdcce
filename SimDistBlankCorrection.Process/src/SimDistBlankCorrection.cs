/*
 * Applies a time-dependent gain to one chromatogram channel named in the settings. Run converts
 * each sample index to a time in minutes and scales the sample by CorrectionFactor raised to a
 * power that ramps linearly from 0 at CorrectionBegin to 1 at CorrectionEnd. The GetResponce
 * helpers read either the value at a given time or the mean over an index range. GetDataIndex maps
 * a time back to an index, but without the start offset that GetTime adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.BaseProcessSettings;

namespace SimDistBlankCorrection
{
    [PluginExport("Welnovel.Chromatogram.SimDistBlankCorrection.Id")]
    public class SimDistBlankCorrection : BaseProcess
    {
        public const string id = "Rennodex.Chromatogram.SimDistBlankCorrection.Id";
        /// <summary>
        /// 초기화.
        /// </summary>
        public SimDistBlankCorrection() : base(Properties.Resources.ProcessName)
        {
            this.Order = -150;
            this.Use = PluginUse.UseInMain;
            this.Icon = Properties.Resources.Plugin_Icon;
            this.Group = Properties.Resources.ProcessGroup;
            this.Id = id;
        }

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var s = new SimDistBlankCorrectionSettings(id, data, settings);

            log.Info(
                    $"{Properties.Resources.CorrectionFactor} = {s.CorrectionFactor:F5}");

            // The factor is logged before this check, so a NaN value still shows in the log even
            // though no sample is changed.
            if (double.IsNaN(s.CorrectionFactor))
            {
                return;
            }

            Channel channel = GetChannel(data, s.BlankChannelName);

            if (channel == null)
            {
                return;
            }
            // Source values are read from BackupData, so each sample is scaled from the backed-up
            // series rather than from the current contents of Data.
            channel.Samples.BackupDataIfNeed();
            var originData = channel.Samples.BackupData;
            for (int i = 0; i < originData.Count; i++)
            {
                double time = GetTime(channel, i);
                // This is a linear ramp over the correction window. With begin 2, end 4 and time
                // 3, it gives 0.5. The two checks below clamp it to 0 before the window and to 1
                // after it.
                double factor = (1 / (s.CorrectionEnd - s.CorrectionBegin) * (time - s.CorrectionBegin));

                if (time < s.CorrectionBegin)
                {
                    factor = 0;
                }

                if (time > s.CorrectionEnd)
                {
                    factor = 1;
                }
                // A power of 0 leaves the sample unchanged, and a power of 1 applies the full
                // factor. With a factor of 4 and a power of 0.5, the sample is doubled.
                channel.Samples.Data[i] = originData[i] * Math.Pow(s.CorrectionFactor, factor);
            }
        }
#region TOOL
        /// <summary>
        /// index에 해당하는 x (time[min]) 좌표
        /// </summary>
        private static double GetTime(Channel channel, int index)
        {
            if (channel != null && channel.Samples != null && channel.Samples.Data != null)
            {
                // Frequency*60 is samples per minute, so at Frequency 10 an index of 600 adds 1
                // minute to StartTime.
                return channel.Samples.StartTime + index / (channel.Samples.Frequency * 60);
            }
            else
            {
                return 0;
            }

        }
        /// <summary>
        /// x (time[min]) 좌표에 Frequency를 적용하여 index를 반환한다.
        /// </summary>
        private static int GetDataIndex(Channel channel, double x)
        {
            if (x < 0)
            {
                x = 0;
            }
            if (channel != null && channel.Samples != null && channel.Samples.Data != null)
            {
                // Truncates toward zero and does not subtract StartTime, so callers pass a time
                // already relative to the start. At Frequency 10, x = 0.5 gives index 300.
                return (int)(x * channel.Samples.Frequency * 60);
            }
            return 0;
        }

        /// <summary>
        /// x (time[min]) 좌표의 응답 값을 반환한다.
        /// </summary>
        public static double GetResponce(Channel channel, double x)
        {
            if (x < 0)
            {
                x = 0;
            }
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }

            // The offset is taken after the negative clamp, so a time before StartTime gives a
            // negative value, which GetDataIndex then clamps to index 0.
            x -= channel.Samples.StartTime;

            int index = GetDataIndex(channel, x);

            int indexBegin = index;
            // Averages a five-sample window starting at the index. If that window would run past
            // the end of the data, it collapses to the single sample.
            int indexEnd = index + 5;
            if (indexEnd > channel.Samples.Data.Count)
            {
                indexEnd = index;
            }

            return GetResponce(channel, indexBegin, indexEnd);
        }

        /// <summary>
        /// input index 구간 평균 값을 반환한다.
        /// </summary>
        public static double GetResponce(Channel channel, int indexBegin, int indexEnd)
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;

            }

            if (indexBegin < 0)
            {
                indexBegin = 0;
            }

            if (indexEnd > (channel.Samples.Data.Count - 1))
            {
                indexEnd = channel.Samples.Data.Count - 1;
            }

            if (indexBegin > (channel.Samples.Data.Count - 1))
            {
                indexBegin = channel.Samples.Data.Count - 1;
            }

            if (indexEnd < indexBegin)
            {
                indexEnd = indexBegin;
            }

            if (indexBegin == indexEnd)
            {
                return channel.Samples.Data[indexBegin];
            }

            // GetRange excludes indexEnd, so begin 10 and end 15 average samples 10 to 14.
            List<double> prev_data = channel.Samples.Data.ToList().GetRange(indexBegin, indexEnd - indexBegin);

            if (prev_data.Count < 1)
            {
                return 0;
            }

            return prev_data.Average();
        }
#endregion
    }
}
