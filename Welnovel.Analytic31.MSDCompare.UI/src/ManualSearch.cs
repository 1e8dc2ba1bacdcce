/*
 * Keeps one signal spectrum and a running average of noise spectra. GetFinalSpectr subtracts the
 * averaged noise from the signal through MsdWork.
 */
namespace Welnovel.Analytic31.MSDCompare.UI
{
    using Welnovel.Analytic31.CommonClasses;
    using Welnovel.Analytic31.MSD;

    internal class ManualSearch
    {
        private SpectrResult _signal;
        private SpectrResult _noise;
        private int _countNoise;

        public ManualSearch(SpectrResult signal)
        {
            _signal = signal;
        }

        /// <summary>
        /// The first noise is stored as is with count 1. Later ones are merged with the count taken
        /// before it rises, so the third merge passes 2 and leaves 3.
        /// </summary>
        public void AddNoiseSpectr(SpectrResult noise)
        {
            if (_noise == null)
            {
                _noise = noise;
                _countNoise = 1;
            }
            else
            {
                _noise = MsdWork.MiddleSpectrResult(_noise, noise, _countNoise);
                _countNoise++;
            }
            _signal.Info.Noise.Add(noise.Info.Signal);
        }

        public SpectrResult GetFinalSpectr()
        {
            return MsdWork.SubSpectr(_signal, _noise);
        }

    }
}
