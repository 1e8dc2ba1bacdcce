namespace Welnovel.Msd.AutoTune.Tunes
{
    using Welnovel.Msd.Communication;
    using Welnovel.Msd.Communication.Frames;
    using Welnovel.Msd.Communication.Scanning;
    using Welnovel.Msd.Communication.Web;
    using System.Xml.Serialization;

    [XmlType("Gain")]
    public class GainSettings
    {
        /// <summary>
        /// Half-width of the gain scan window around Mass.
        /// </summary>
        public const int MassDelta = 5;

        /// <summary>
        /// Defaults: mass 100 at rate 10, target height 100000 with tolerance 2000.
        /// </summary>
        public GainSettings()
        {
            Mass = 100;
            ScanRate = 10;
            Height = 100000;
            HeightDelta = 2000;
        }

        [XmlAttribute]
        public int Mass { get; set; }

        [XmlAttribute]
        public double ScanRate { get; set; }

        [XmlAttribute]
        public double Height { get; set; }

        [XmlAttribute]
        public double HeightDelta { get; set; }
    }

    public partial class GainTune : QueueItem
    {
        private GainSettings _settings;
        private double? _result;
        private ScanBuilded _scanBuilded;

        public override string Name
        {
            get { return Properties.Resources.GainTune; }
        }

        public GainSettings Settings
        {
            get { return _settings; }
            // Null settings become defaults, so Settings is never null after construction.
            set { SetProperty(ref _settings, value ??  new GainSettings()); }
        }

        public double? Result
        {
            get { return _result; }
            private set { SetProperty(ref _result, value); } 
        }

        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            private set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        public GainTune()
        {
            Settings = null;
        }
    }
}
