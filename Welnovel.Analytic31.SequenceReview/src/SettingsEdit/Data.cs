/*
 * Defines the XML-serialisable rows of a plan. An Event is one run entry with vial, method,
 * sample, volume, dilution, level and similar values, a list of chromatogram file names and a log
 * of messages. Events is the collection type Plan uses for its flat event list, and every Event
 * property goes through SetProperty with its own name so bound views see changes. CopyTo copies an
 * event's serialised state into another by reflection. Message and SmartMessage are log entries
 * whose Same compares content, and Messages lets XmlSerializer keep both types apart.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    public class Event : NotifyPropertyChanged
    {
        private string _vial;
        public string Vial
        {
            get { return _vial; }
            set
            {
                SetProperty ( ref _vial, value, "Vial" );
            }
        }

        private string _vial2;
        public string Vial2
        {
            get { return _vial2; }
            set
            {
                SetProperty ( ref _vial2, value, "Vial2" );
            }
        }

        private int _repeat;
        public int Repeat
        {
            get { return _repeat; }
            set
            {
                SetProperty ( ref _repeat, value, "Repeat" );
            }
        }

        private string _asMethod;
        public string AsMethod
        {
            get { return _asMethod; }
            set
            {
                SetProperty ( ref _asMethod, value, "AsMethod" );
            }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                SetProperty ( ref _type, value, "Type" );
            }
        }

        private string _project;
        public string Project
        {
            get { return _project; }
            set
            {
                SetProperty ( ref _project, value, "Project" );
            }
        }

        private string _method;
        public string Method
        {
            get { return _method; }
            set
            {
                SetProperty ( ref _method, value, "Method" );
            }
        }

        private bool _isLastCalibration;
        public bool IsLastCalibration
        {
            get { return _isLastCalibration; }
            set
            {
                SetProperty ( ref _isLastCalibration, value, "IsLastCalibration" );
            }
        }

        private double _runTime;
        public double RunTime
        {
            get { return _runTime; }
            set
            {
                SetProperty ( ref _runTime, value, "RunTime" );
            }
        }

        private string _channels;
        public string Channels
        {
            get { return _channels; }
            set
            {
                SetProperty ( ref _channels, value, "Channels" );
            }
        }

        private string _sampleName;
        public string SampleName
        {
            get { return _sampleName; }
            set
            {
                SetProperty ( ref _sampleName, value, "SampleName" );
            }
        }

        private double _volume;
        public double Volume
        {
            get { return _volume; }
            set
            {
                SetProperty ( ref _volume, value, "Volume" );
            }
        }

        private double _dilution;
        public double Dilution
        {
            get { return _dilution; }
            set
            {
                SetProperty ( ref _dilution, value, "Dilution" );
            }
        }

        private int _level;
        public int Level
        {
            get { return _level; }
            set
            {
                SetProperty ( ref _level, value, "Level" );
            }
        }

        private DateTime _samplingDate;

        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set
            {
                SetProperty ( ref _samplingDate, value, "SamplingDate" );
            }
        }

        private string _samplingLocation;
        public string SamplingLocation
        {
            get { return _samplingLocation; }
            set
            {
                SetProperty ( ref _samplingLocation, value, "SamplingLocation" );
            }
        }

        private string _analyst;

        public string Analyst
        {
            get { return _analyst; }
            set
            {
                SetProperty ( ref _analyst, value, "Analyst" );
            }
        }

        private bool _isSequenceSession;
        public bool IsSequenceSession
        {
            get { return _isSequenceSession; }
            set
            {
                SetProperty ( ref _isSequenceSession, value, "IsSequenceSession" );
            }
        }

        private bool _note;
        public bool Note
        {
            get { return _note; }
            set
            {
                SetProperty ( ref _note, value, "Note" );
            }
        }

        /// <summary>
        /// Starts empty rather than null, so an event without listed files adds nothing when
        /// LoadDataForSequence flattens the lists of all events.
        /// </summary>
        private ObservableCollection<string> _chromatograms = new ObservableCollection<string>();
        public ObservableCollection<string> Chromatograms
        {
            get { return _chromatograms; }
            set
            {
                SetProperty ( ref _chromatograms, value, "Chromatograms" );
            }
        }

        /// <summary>
        /// Starts empty; its items are written with the per-item types that the XmlInclude
        /// attributes on Messages allow.
        /// </summary>
        private Messages _messages = new Messages();
        public Messages Messages
        {
            get { return _messages; }
            set
            {
                SetProperty ( ref _messages, value, "Messages" );
            }
        }

        private string _sampler;
        public string Sampler
        {
            get { return _sampler; }
            set { SetProperty(ref _sampler, value, "Sampler"); }
        }

        private Sequence _sequence;
        /// <summary>
        /// Back-reference to the owning sequence. XmlIgnore keeps it out of the file and, through
        /// the filter in CopyTo, out of copies, so a copied-to event keeps its own Sequence.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public Sequence Sequence
        {
            get { return _sequence; }
            set { SetProperty(ref _sequence, value, "Sequence"); }
        }

        public void CopyTo(Event target)
        {
            // Selects every public property not marked XmlIgnore, which is every property that
            // gets serialised.
            var properties = GetType().GetProperties().Where(p => p.GetCustomAttributes(typeof (XmlIgnoreAttribute), true).Length == 0);

            foreach (var property in properties)
            {
                // Values are assigned, not cloned: afterwards target and source share the same
                // Chromatograms and Messages instances, so adding to one shows in the other.
                property.SetValue(target, property.GetValue(this, null), null);
            }
        }
    }

    /// <summary>
    /// Typed collection of events; Plan creates one as its flat event list.
    /// </summary>
    public class Events : ObservableCollection<Event>
    {
    }

    public class Message
    {
        public DateTime Time { get; set; }

        public string Value { get; set; }

        #region Equals

        /// <summary>
        /// Equal when Value matches; Time is ignored, so the same text logged twice counts as the
        /// same message. Null gives false.
        /// </summary>
        public virtual bool Same(Message other)
        {
            if (other == null) return false;
            return Equals(other.Value, Value);
        }

        #endregion
    }

    public class SmartMessage : Message
    {
        public bool IsError { get; set; }

        public string Source { get; set; }

        #region Equals

        /// <summary>
        /// Requires other to be a SmartMessage with equal Value and Source; IsError and Time are
        /// ignored. A plain Message gives false, so plain.Same(smart) can be true while
        /// smart.Same(plain) is false.
        /// </summary>
        public override bool Same(Message other)
        {
            var o1 = other as SmartMessage;
            if (o1 == null) return false;
            return Equals(o1.Value, Value) && Equals(o1.Source, Source);
        }

        #endregion
    }

    

    /// <summary>
    /// XmlInclude lets XmlSerializer write and read both Message and SmartMessage items here,
    /// marking derived items with their type.
    /// </summary>
    [XmlInclude(typeof(Message))]
    [XmlInclude(typeof(SmartMessage))]
    public class Messages : ObservableCollection<Message>
    {
    }
}
