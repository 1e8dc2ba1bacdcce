using System.Collections.Generic;
using Welnovel.Msd.AutoTune.Properties;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;

namespace Welnovel.Msd.AutoTune.Tunes
{
    /// <summary>
    /// Settings for the multiplier coefficients tune, saved as the XML element "Coeffs" with
    /// attributes.
    /// </summary>
    [System.Xml.Serialization.XmlType("Coeffs")]
    public class CoeffsSettings
    {
        public const double MassDelta = 0.0002;

        public CoeffsSettings()
        {
            Mass = 100;
            ScanRate = 0.01;
        }

        [System.Xml.Serialization.XmlAttribute]
        public int Mass { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public double ScanRate { get; set; }
    }

    /// <summary>
    /// Multiplier coefficient tune. It holds the coefficient result, the last built scan, and the
    /// height series shown for display.
    /// </summary>
    public class CoeffsTune : QueueItem
    {
        private CoeffsSettings _settings;
        private IList<double> _result;
        private ScanBuilded _scanBuilded;
        private double _avgHeight;
        private double _rsdHeight;

        public CoeffsTune()
        {
            // Passing null makes the setter store the defaults of mass 100 and scan rate 0.01.
            Settings = null;
        }

        #region QueueItem Members

        public override string Name => Resources.CoeffsTune;

        #endregion

        public CoeffsSettings Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value ?? new CoeffsSettings());
        }

        public IList<double> Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        public ScanBuilded ScanBuilded
        {
            get => _scanBuilded;
            // The setter raises the change notification even when the same instance is assigned.
            private set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        public IList<KeyValuePair<double, double>> Multiplier2Height => _multiplier2Height;

        public IList<double> Heights => _heights;

        public double AvgHeight
        {
            get => _avgHeight;
            private set => SetProperty(ref _avgHeight, value);
        }

        public double RsdHeight
        {
            get => _rsdHeight;
            private set => SetProperty(ref _rsdHeight, value);
        }

        public IList<KeyValuePair<double, double>> Gain2Multiplier => _gain2Multiplier;

        private readonly IList<KeyValuePair<double, double>> _multiplier2Height = new List<KeyValuePair<double, double>>(4096);
        private readonly IList<double> _heights = new List<double>(1024);
        private readonly List<KeyValuePair<double, double>> _gain2Multiplier = new List<KeyValuePair<double, double>>(4096);
    }
}
