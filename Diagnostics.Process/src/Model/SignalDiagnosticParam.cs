/*
 * Checks whether a channel's samples inside a time window stay within the Min and Max limits, and
 * flags an error if they do not. Process finds the channel by ChannelId and turns TimeMin and
 * TimeMax into sample indices. It clamps those indices to the data and tests the slice between
 * them. The three settable properties go through SetProperty, and TimeAdapter exposes both time
 * bounds as read/write adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Diagnostics.Process.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Diagnostics.Process.Model
{
    public class SignalDiagnosticParam : DiagnosticParam
    {
        /// <summary>
        /// Holds TimeMax first, then TimeMin; each adapter reads and writes the property through
        /// its lambdas, so writes still go through SetProperty.
        /// </summary>
        private readonly NumberAdapter[] _timeAdapter;

        public SignalDiagnosticParam()
        {
            _timeAdapter = new[]
            {
                new NumberAdapter(() => TimeMax, v => TimeMax = v),
                new NumberAdapter(() => TimeMin, v => TimeMin = v),
            };
        }

        public const string ID = "SignalDiagnosticParam";
        public override string Id { get { return ID; } }

        public override string Name { get { return Resources.SignalDiagnosticParam_Name; } }

        public override void Process(PluginData pluginData)
        {
            // Clearing first means an early return below leaves no error from a previous run.
            RemoveError();
            var channel = pluginData.Package.Chromatogram.Channels.FirstOrDefault(ch => ch.OriginalId == ChannelId);
            if (channel == null || channel.Samples == null || channel.Samples.Data.Count < 1)
            {
                return;
            }
            //查找时间对应的点
            var minIndex = Math.Max(Math.Min(channel.Samples.TimeToIndex(TimeMin, false), channel.Samples.Data.Count), 0);
            // Clamping to 0..Count keeps Skip and Take inside the data, and the bounds may come in
            // either order. With 100 samples, indices 120 and 30 become 100 and 30, so samples 30
            // to 99 are read.
            var maxIndex = Math.Max(Math.Min(channel.Samples.TimeToIndex(TimeMax, false), channel.Samples.Data.Count), 0);
            //跳转到最小点，然后取绝对差值个数
            var valueRange = channel.Samples.Data.Skip(Math.Min(minIndex, maxIndex)).Take(Math.Abs(maxIndex - minIndex));
            //是否有超出范围的点
            if (valueRange.Any(d => d > Max || d < Min))
            {
                // Only values strictly beyond a limit get here; a sample equal to Min or Max
                // passes.
                SetError();
            }
        }

        #region ChannelId

        public const string ChannelIdPropertyName = "ChannelId";

        private string _channelId;

        public string ChannelId
        {
            get { return _channelId; }
            set
            {
                SetProperty(ref _channelId, value, ChannelIdPropertyName);
            }
        }

        #endregion

        #region TimeMin

        public const string TimeMinPropertyName = "TimeMin";

        private double _timeMin;

        public double TimeMin
        {
            get { return _timeMin; }
            set
            {
                SetProperty(ref _timeMin, value, TimeMinPropertyName);
            }
        }

        #endregion

        #region TimeMax

        public const string TimeMaxPropertyName = "TimeMax";

        private double _timeMax;

        public double TimeMax
        {
            get { return _timeMax; }
            set
            {
                SetProperty(ref _timeMax, value, TimeMaxPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Yields the adapters in the order TimeMax, TimeMin.
        /// </summary>
        public IEnumerable<NumberAdapter> TimeAdapter
        {
            get { return _timeAdapter; }
        }
    }
}
