/*
 * Runs peak recognition on a chosen detector channel, then sets the begin and end responses of
 * each recognized peak that has points to one level: the lowest raw sample in a user-given time
 * window. Init registers the window start, window end and channel-name settings that Run reads
 * back. Run checks the channel and window before it computes the level, reruns recognition and
 * overwrites the peak points.
 */
using System;
using System.Linq;
using Welnovel.Analytic3.SourceProcess;
using BaselineLock.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Recognition.Process;
using System.Threading.Tasks;

namespace BaselineLock
{
    [PluginExport("Rennodex.Chromatogram.BaselineLock")]
    public class Calc10679 : BaseProcess, IPluginInfo, IPluginMetadata
    {

        #region - IPluginInfo -
        PluginUse IPluginInfo.Use
        {
            get
            {
                return PluginUse.Calc;
            }
        }

        public Calc10679() : base(Resources.ProcessName)
        {
            Order = -50;
            Icon = Resources.Plugin_Icon;
            Group = Resources.ProcessGroup;
        }
        #endregion

        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            var detectorName = GetValue<string>(settings, "Channel", Resources.DetectorDefault);

            var channel = GetChannel(data, detectorName);
            if (channel == null)
            {
                log.Error(string.Format(Resources.ErrorDetectorNotFound, detectorName), null);
                return;
            }

            var baselineStart = GetValue<double>(settings, "BaselineStart", 0);
            var baselineEnd = GetValue<double>(settings, "BaselineEnd", 0);
            // Equal or reversed bounds log an error and return before the channel is touched.
            if (baselineStart >= baselineEnd)
            {
                log.Error(Resources.ErrorIncorrectBaselineEnd, null);
                return;
            }
            // The level comes from the raw samples before recognition runs. It is NaN when the
            // channel has no sample data.
            var point = GetPoint(channel, baselineStart, baselineEnd);

            // The flag is cleared before recognition and set again only after the responses are
            // overwritten.
            channel.IsPeakPointsEdited = false;

            IProcessPlugin recognitionProcess = new RecognitionProcess();
            // Recognition receives the same settings and a fresh ParallelOptions, and the cancel
            // callback is not passed on.
            recognitionProcess.Run(data, settings, log, new ParallelOptions());
            foreach (Peak item in channel.Peaks.Where(p => p.Points != null))
            {
                item.Points.Begin.Response = point;
                item.Points.End.Response = point;
            }
            channel.IsPeakPointsEdited = true;
        }

        private static double GetPoint(Channel channel, double x1, double x2) 
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }

            // Bounds become sample indices by multiplying by Frequency and 60 and truncating. For
            // example, 0.5 with Frequency 10 gives index 300.
            var startIndex = (int)(x1 * channel.Samples.Frequency * 60);
            var endIndex = (int)(x2 * channel.Samples.Frequency * 60);
            // A start index outside the data falls back to the first sample.
            if (startIndex < 0 || startIndex >= channel.Samples.Data.Count)
            {
                startIndex = 0;
            }
            // The end index is clamped to the last sample. If it ends up below startIndex, the loop does
            // not run and Data[startIndex] is returned.
            if (endIndex > channel.Samples.Data.Count - 1)
            {
                endIndex = channel.Samples.Data.Count - 1;
            }

            var point = channel.Samples.Data[startIndex];
            // Linear scan for the minimum, with endIndex included.
            for (int i = startIndex; i <= endIndex; i++)
            {
                if (channel.Samples.Data[i] < point)
                {
                    point = channel.Samples.Data[i];
                }
            }
            return point;
        }

        public override void Init(PluginData data, Extras settings)
        {
            SetDescription(settings, Resources.Description);
            // Both bounds default to 0, which Run rejects until a user sets a larger end.
            AddValue<double>(settings, "BaselineStart", Resources.BaselineStart, default);
            AddValue<double>(settings, "BaselineEnd", Resources.BaselineEnd, default);
            AddValue<string>(settings, "Channel", Resources.Detector, Resources.DetectorDefault);
        }
    }
}
