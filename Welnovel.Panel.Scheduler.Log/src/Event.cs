/*
 * Holds the settings and results of one scheduled run entry, with every property setter going
 * through the inherited SetProperty so each change raises a notification. Collected results sit in
 * two collections, Chromatograms and Messages, which are created with the object and filled by the
 * log writer. The Sequence property points back to the owning sequence and is kept current by that
 * sequence. CopyTo copies, by reflection, every public property that lacks XmlIgnore, so an
 * existing Event object can take over another's data in place while keeping its own parent link.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Scheduler.Log.Helpers;

namespace Welnovel.Panel.Scheduler.Log
{
    public class Event : NotifyPropertyChanged
    {
        private string _vial;
        private string _vial2;
        private int _repeat;
        private string _asMethod;
        private string _type;
        private string _project;
        private string _method;
        private bool _isLastCalibration;
        private double _runTime;
        private string _channels;
        private string _sampleName;
        private double _volume;
        private double _dilution;
        private int _level;
        private DateTime _samplingDate;
        private string _samplingLocation;
        private string _analyst;
        private bool _isSequenceSession;
        private bool _note;
        private string _sampler;
        private Sequence _sequence;

        public string Vial
        {
            get { return _vial; }
            set { SetProperty(ref _vial, value); }
        }

        public string Vial2
        {
            get { return _vial2; }
            set { SetProperty(ref _vial2, value); }
        }

        public int Repeat
        {
            get { return _repeat; }
            set { SetProperty(ref _repeat, value); }
        }

        public string AsMethod
        {
            get { return _asMethod; }
            set { SetProperty(ref _asMethod, value); }
        }

        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public string Project
        {
            get { return _project; }
            set { SetProperty(ref _project, value); }
        }

        public string Method
        {
            get { return _method; }
            set { SetProperty(ref _method, value); }
        }

        public bool IsLastCalibration
        {
            get { return _isLastCalibration; }
            set { SetProperty(ref _isLastCalibration, value); }
        }

        public double RunTime
        {
            get { return _runTime; }
            set { SetProperty(ref _runTime, value); }
        }

        public string Channels
        {
            get { return _channels; }
            set { SetProperty(ref _channels, value); }
        }

        public string SampleName
        {
            get { return _sampleName; }
            set { SetProperty(ref _sampleName, value); }
        }

        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        public double Dilution
        {
            get { return _dilution; }
            set { SetProperty(ref _dilution, value); }
        }

        public int Level
        {
            get { return _level; }
            set { SetProperty(ref _level, value); }
        }

        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set { SetProperty(ref _samplingDate, value); }
        }

        public string SamplingLocation
        {
            get { return _samplingLocation; }
            set { SetProperty(ref _samplingLocation, value); }
        }

        public string Analyst
        {
            get { return _analyst; }
            set { SetProperty(ref _analyst, value); }
        }

        public bool IsSequenceSession
        {
            get { return _isSequenceSession; }
            set { SetProperty(ref _isSequenceSession, value); }
        }

        public bool Note
        {
            get { return _note; }
            set { SetProperty(ref _note, value); }
        }

        public ObservableCollection<string> Chromatograms
        {
            get { return _chromatograms; }
            set { SetProperty(ref _chromatograms, value); }
        }

        public Messages Messages
        {
            get { return _messages; }
            set { SetProperty(ref _messages, value); }
        }

        public string Sampler
        {
            get { return _sampler; }
            set { SetProperty(ref _sampler, value); }
        }

		/// <summary>
		/// XmlIgnore keeps this back-reference out of the XML, which would otherwise loop from
		/// sequence to event and back, and also out of CopyTo, so a copied event stays attached to
		/// its own sequence. Browsable(false) hides it from property grids.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public Sequence Sequence
		{
			get { return _sequence; }
			set { SetProperty(ref _sequence, value); }
		}

        /// <summary>
        /// Each property value is assigned as is, so reference-typed values such as Chromatograms
        /// and Messages end up as the same collection instances in both events rather than as
        /// copies.
        /// </summary>
        public void CopyTo(Event target)
        {
            foreach (var x in GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof (XmlIgnoreAttribute), true).Length == 0))
                x.SetValue(target, x.GetValue(this, null), null);
        }

        /// <summary>
        /// Initialized inline so that a new Event, whether built in code or by the XML
        /// deserializer, starts with empty, non-null collections.
        /// </summary>
        private ObservableCollection<string> _chromatograms = new ObservableCollection<string>();
        private Messages _messages = new Messages();
    }
}
