/*
 * Noise check that reuses the signal parameter's channel id and time window. It finds the channel
 * by original id, runs the shared noise calculation over TimeMin..TimeMax, and sets the error flag
 * when the noise in millivolts falls outside Min..Max.
 */
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.Model
{
    public class NoiseControlDiagnosticParam : SignalDiagnosticParam
    {
        public override string Id
        {
            get { return "NoiseControlDiagnosticParam"; }
        }

        public override string Name
        {
            get { return "Контроль шума"; }
        }

        public override void Process(PluginData pluginData)
        {
            RemoveError();
            // Matches on OriginalId, whereas the base class looks the channel up through
            // GetChannel.
            var channel =
                pluginData.Package.Chromatogram.Channels.FirstOrDefault(ch => ch.OriginalId == ChannelId);

            if (channel == null)
                return;

            var wrap = new ChannelWrapper(channel);
            // The noise window is fixed to TimeMin..TimeMax with drift allowed, and there is no
            // search for a lower-noise interval.
            var settings = new NoiseSettings(new Extras(), new Chromatogram())
            {
                AllowDrift = true,
                BeginNoiseInterval = TimeMin,
                EndNoiseInterval = TimeMax,
                FindIntervalWithMinNoise = false,
                FindWithSatisfactoryDrift = false,
            };

            NoiseCalculation.CalcChannel(wrap, settings);
            double noise = wrap.NoiseInMillivoltsOriginal;
            if (noise < Min || noise > Max)
                SetError();
        }
    }
}
