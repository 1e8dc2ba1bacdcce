/*
 * Builds a signal spectrum with background removed. Noise spectra are merged one at a time into a
 * running combination through MsdWork, and the final result subtracts that combination from the
 * signal.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.MSD;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// WCF Manual Search Message
    /// </summary>
    internal class ManualSearch
    {
        public ManualSearch(SpectrResult signal)
        {
            _signal = signal;
        }

        private SpectrResult _signal;
        private SpectrResult _noise;
        private int _countNoise;

        public void AddNoiseSpectr(SpectrResult noise)
        {
            // The first noise spectrum is kept as it is with count 1; later ones are merged using
            // the count from before the increment, e.g. the third is merged with count 2.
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
            // Each noise signal, including the first, is added to the signal's noise list.
            _signal.Info.Noise.Add(noise.Info.Signal);
        }

        public SpectrResult GetFinalSpectr()
        {
            return MsdWork.SubSpectr(_signal, _noise);
        }
    }
}
