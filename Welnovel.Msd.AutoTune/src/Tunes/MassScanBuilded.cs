/*
 * Holds one mass's display data: the built scan, a split scan and the mass value, each raising a
 * change notification when set.
 */
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.AutoTune.Tunes
{
    public class MassScanBuilded : NotifyPropertyChanged
    {
        private ScanBuilded _scanBuilded;

        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            internal set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        private ScanBuilded _scanSplitted;

        public ScanBuilded ScanSplitted
        {
            get { return _scanSplitted; }
            internal set
            {
                _scanSplitted = value;
                RaisePropertyChanged("ScanSplitted");
            }
        }

        private double _mass;

        public double Mass
        {
            get { return _mass; }
            internal set { SetProperty(ref _mass, value); }
        }

        /// <summary>
        /// Resets all three between BeginInit and EndInit; Mass becomes NaN rather than 0, so an
        /// unset mass can be told apart from a real value of zero.
        /// </summary>
        internal void Clear()
        {
            BeginInit();
            ScanBuilded = null;
            ScanSplitted = null;
            Mass = double.NaN;
            EndInit();
        }
    }
}
