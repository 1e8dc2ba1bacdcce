/*
 * Holds the values shown in an MSD report. ReportSettings lists the masses to report, with 69, 219
 * and 502 as defaults. ReportData keeps a leak value and one ReportMass per mass, which carries
 * peak values, an isotope entry and its last scan. Every property raises change notifications, and
 * Clear resets the values to NaN so the same objects can be reused for a new measurement.
 */
namespace Welnovel.Msd.AutoTune.Tunes
{
    using Welnovel.Msd.Communication;
    using Welnovel.Msd.Communication.Helpers;
    using Welnovel.Msd.Communication.Frames;
    using Welnovel.Msd.Communication.Scanning;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;

    [XmlType("Report")]
    public class ReportSettings
    {
        public const double MassDelta = 2.5;
        private List<int> _masses;

        [XmlAttribute]
        public List<int> Masses
        {
            get { return _masses; }
            set { _masses = value ?? new List<int>(); }
        }

        public ReportSettings()
        {
            Masses = null;
        }

        /// <summary>
        /// The flag's value is ignored; calling this overload is what adds the three default
        /// masses.
        /// </summary>
        public ReportSettings(bool dummy)
            : this()
        {
            Masses.Add(69);
            Masses.Add(219);
            Masses.Add(502);
        }
    }

    public class ReportIsotopeMass : NotifyPropertyChanged
    {
        private double _mass;
        private double _absIntensity;
        private double _relIntensity;

        public double Mass
        {
            get { return _mass; }
            set { SetProperty(ref _mass, value); } 
        }

        public double AbsIntensity
        {
            get { return _absIntensity; }
            set { SetProperty(ref _absIntensity, value); } 
        }

        public double RelIntensity
        {
            get { return _relIntensity; }
            set { SetProperty(ref _relIntensity, value); } 
        }        

        /// <summary>
        /// Resets all three values to NaN, not to zero.
        /// </summary>
        internal void Clear()
        {
            Mass = double.NaN;
            AbsIntensity = double.NaN;
            RelIntensity = double.NaN;
        }
    }

    [XmlType("Mass")]
    public class ReportMass : ReportIsotopeMass
    {
        private double _height;
        private double _width;
        private ReportIsotopeMass _isotope;
        private ScanBuilded _scanBuilded;

        public double Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); } 
        }

        public double Width
        {
            get { return _width; }
            set { SetProperty(ref _width, value); } 
        }

        /// <summary>
        /// Null is replaced by a new instance, so Clear can call Isotope.Clear without a null
        /// check.
        /// </summary>
        public ReportIsotopeMass Isotope
        {
            get { return _isotope; }
            set { SetProperty(ref _isotope, value ?? new ReportIsotopeMass()); }
        }

        /// <summary>
        /// The scan is not serialized with the report.
        /// </summary>
        [XmlIgnore]
        public ScanBuilded ScanBuilded
        {
            get { return _scanBuilded; }
            internal set
            {
                _scanBuilded = value;
                RaisePropertyChanged("ScanBuilded");
            }
        }

        /// <summary>
        /// This hides the base Clear instead of overriding it, so a call through a
        /// ReportIsotopeMass reference clears only the base values.
        /// </summary>
        internal new void Clear()
        {
            base.Clear();
            Height = double.NaN;
            Width = double.NaN;
            Isotope.Clear();
            ScanBuilded = null;
        }

        public ReportMass()
        {
            Isotope = null;
        }
    }

    [XmlType("Report")]
    public class ReportData : NotifyPropertyChanged
    {
        private double? _leak;
        private ObservableCollection<ReportMass> _masses;

        public double? Leak
        {
            get { return _leak; }
            set { SetProperty(ref _leak, value); }
        }

        public ObservableCollection<ReportMass> Masses
        {
            get { return _masses; }
            set { SetProperty(ref _masses, value ?? new ObservableCollection<ReportMass>()); }
        }

        internal void RaiseMassesChanged()
        {
            RaisePropertyChanged("Masses");
        }

        /// <summary>
        /// The list is rebuilt only when its count differs from masses; otherwise the same
        /// ReportMass objects are cleared and kept. Example: with 3 entries and masses 3, all three
        /// are cleared; with 2 entries and masses 3, the list is emptied and three new entries are
        /// added.
        /// </summary>
        internal void Clear(int masses)
        {
            Leak = null;
            if (Masses.Count != masses)
            {
                Masses.Clear();
                for (var i = 0; i < masses; i++)
                {
                    Masses.Add(new ReportMass());
                }
            }
            for (var i = 0; i < Masses.Count; i++)
            {
                if (Masses[i] == null)
                {
                    Masses[i] = new ReportMass();
                }
                else
                {
                    Masses[i].Clear();
                }
            }
            // Raised once after all entries are reset, even when the collection object is
            // unchanged.
            RaiseMassesChanged();
        }

        public ReportData()
        {
            Masses = null;
        }
    }
}
