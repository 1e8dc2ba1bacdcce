/*
 * Abstract chromatogram bound to a native source. Its sections (passport, instrument, processing,
 * channels, components, events) are built lazily by subclass factories. Loading can be deferred:
 * FromNativeWithDelay only remembers the source, and LoadChild runs the self-load on first demand
 * before filling a child from it. Passport-backed properties read one lazily computed Passport and
 * cache each field until ResetPassportData. ToLigthMode drops loaded sections and linked
 * chromatograms and closes the source. ToXml also writes the linked calculation and calibration
 * chromatograms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using Welnovel.Chromatogram.Model;


namespace Welnovel.Converter.CommonTypes
{
    public abstract class ChromatogramBase : NativeElementBase
    {
        /// <summary>
        /// Source and parent result remembered by FromNative or FromNativeWithDelay and consumed
        /// later by NativeLoading and LoadChild.
        /// </summary>
        protected object TmpSource;
        private object _tmpParentResult;
        protected object ParentResult;
        private bool _isSelected;
	    public abstract string PluginId { get; }

        protected abstract void CloseSource(object source, object parentResult);

        protected abstract string GetFormatId();

        protected abstract string GetVersion();

        protected abstract PassportBase GetPassportInstance();

        protected abstract InstrumentBase GetInstrumentInstance();

        protected abstract ProcessingBase GetProcessingInstance();

        protected abstract ComponentsBase GetComponentsInstance();

        protected abstract ChannelsBase GetChannelsInstance();

        protected abstract EventsBase GetEventsInstance();

        protected ChannelsBase _channels;
        protected ComponentsBase _components;
        private ProcessingBase _processing;
        protected InstrumentBase _instrument;
        protected PassportBase _passport;
        protected EventsBase _events;

        protected ChromatogramBase()
        {
            ResetPassportData();
        }

        public string ProjectPath { get; set; }

        /// <summary>
        /// Replaces the Lazy passport so the next property read calls GetPassportData again. It
        /// also clears the cached fields listed here and notifies bindings of each of them.
        /// </summary>
        public void ResetPassportData()
        {
            PassportData = new Lazy<CommonTypes.Passport>(GetPassportData);
            _purpose = null;
            _sample = null;
            _analyst = null;
            _date = null;
            _number = null;
            _name = null;
            _volume = null;
            _methodParent = null;
            _samplingPlace = null;
            _isReject = null;
            _comments = null;
            InvokePropertyChanged(() => Purpose, () => Sample, () => Analyst, () => Date, () => Number, () => Name,
                                  () => Volume, () => MethodParent, () => SamplingPlace, () => IsReject, () => Comments);
        }

        protected abstract CommonTypes.Passport GetPassportData();

        public bool IsNotMain { get; set; }

        readonly List<ChromatogramBase> _calibrationChromatograms = new List<ChromatogramBase>();
        readonly List<ChromatogramBase> _calculationChromatograms = new List<ChromatogramBase>();


        public List<ChromatogramBase> CalibrationChromatograms { get { return _calibrationChromatograms; } }

        public List<ChromatogramBase> CalculationChromatograms { get { return _calculationChromatograms; } }

        public abstract List<string> AvailablePurposes { get; }

        public virtual System.Drawing.Bitmap Preview { get; protected set; }

        public override XElement ToXml(XElement parent = null)
        {
            var xmlNode = base.ToXml(parent);
            // Secondary chromatograms are written without nested chromatograms, which stops the
            // linked lists from being expanded again inside each child.
            if (IsNotMain)
                return xmlNode;
            var calc = new XElement("CalculationChromatograms");
            var calib = new XElement("CalibrationChromatograms");
            foreach (var item in CalculationChromatograms)
            {
                item.ToXml(calc);
            }
            foreach (var item in CalibrationChromatograms)
            {
                item.ToXml(calib);
            }
            xmlNode.Add(calc);
            xmlNode.Add(calib);
            return xmlNode;
        }

        /// <summary>
        /// SelfLoadingResult is cleared before closing, so the next LoadChild performs a fresh
        /// self-load.
        /// </summary>
        public void Close()
        {
            SelfLoadingResult = null;
            CloseSource(Source, ParentResult);
        }

        protected override string ClassName
        {
            get { return "chromatogram"; }
        }

        [WritableAs("xmlns:dt")]
        public string Dt { get { return "urn:schemas-microsoft-com:datatypes"; } }

        /// <summary>
        /// The value always comes from GetVersion, and assignments are ignored. FormatId below
        /// behaves the same way with GetFormatId.
        /// </summary>
        [WritableAs("version")]
        public string Version { get { return this.GetVersion(); } protected set { } }

        [WritableAs("format_id")]
        public string FormatId { get { return this.GetFormatId(); } set { } }

        /// <summary>
        /// Stores the source without loading anything. Loading happens later, when a section calls
        /// LoadChild.
        /// </summary>
        public void FromNativeWithDelay(object source, object parentResult = null)
        {
            TmpSource = source;
            _tmpParentResult = parentResult;
        }

        public override object FromNative(object source, object parentResult = null)
        {
            TmpSource = source;
            _tmpParentResult = parentResult;
            return base.FromNative(source, parentResult);
        }

        protected void NativeLoading()
        {
            // Nothing to load when neither a source nor a parent result was remembered, so
            // SelfLoadingResult stays null.
            if (TmpSource == null && _tmpParentResult == null) return;
                SelfLoadingResult = SelfFromNative(TmpSource, _tmpParentResult);
        }

        /// <summary>
        /// Sets the parent and runs the self-load once if it has not happened yet. The child is
        /// then filled from the remembered source. If the self-load yields null, the child is
        /// returned without being loaded.
        /// </summary>
        protected T LoadChild<T>(T child)
            where T: NativeElementBase
        {
            child.Parent = this;
            if (SelfLoadingResult == null)
                this.NativeLoading();
            if (SelfLoadingResult == null)
                return child;
            child.FromNative(TmpSource, SelfLoadingResult);
            return child;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                _isSelected = value;
                // Deselecting a chromatogram releases its loaded data through ToLigthMode.
                // Selecting it loads nothing by itself.
                if (!_isSelected)
                    this.ToLigthMode();
            }
        }

        [WritableClass]
        public PassportBase Passport
        {
            get { return _passport ?? (_passport = GetPassportInstance()); }
        }

        [WritableClass]
        public InstrumentBase Instrument
        {
            get { return _instrument ?? (_instrument = GetInstrumentInstance()); }
        }

        [WritableClass]
        public ProcessingBase Processing
        {
            get { return _processing ?? (_processing = GetProcessingInstance()); }
        }

        [WritableClass]
        public ChannelsBase Channels
        {
            get { return _channels ?? (_channels = GetChannelsInstance()); }
        }

        [WritableClass]
        public ComponentsBase Components
        {
            get { return _components ?? (_components = GetComponentsInstance()); }
        }

        [WritableClass]
        public EventsBase Events
        {
            get { return _events ?? (_events = GetEventsInstance()); }
        }

        public string Path { get; set; }

        /// <summary>
        /// Drops the cached passport, processing, channel and component sections, so they are
        /// rebuilt and reloaded on next access, and closes the source. Instrument and events stay
        /// cached.
        /// </summary>
        public void ToLigthMode()
        {
            _passport = null;
            _processing = null;
            _channels = null;
            _components = null;
            SelfLoadingResult = null;
            Close();
            // Iterates a copy of each list, then clears it, so every linked chromatogram is put
            // into light mode and unlinked.
            foreach (var item in CalculationChromatograms.ToArray())
                item.ToLigthMode();
            CalculationChromatograms.Clear();
            foreach (var item in CalibrationChromatograms.ToArray())
                item.ToLigthMode();
            CalibrationChromatograms.Clear();
        }

        protected string _name;
        public string Name
        {
            get
            {
                // Only non-null values are cached. A passport that has no name is queried again on
                // each read, which is cheap because PassportData is lazy.
                return _name ?? (_name = PassportData.Value.Name);
            }
            set
            {
                _name = value;
                InvokePropertyChanged(() => Name);
            }
        }

        protected CommonTypes.ChromatogramNumber _number;
        public CommonTypes.ChromatogramNumber Number
        {
            get
            {
                return _number ?? (_number = PassportData.Value.Number);
            }
            set
            {
                _number = value;
                InvokePropertyChanged(() => Number);
            }
        }

        protected DateTime? _date;
        public virtual DateTime Date
        {
            // If both the cache and the passport give no date, reading Value throws
            // InvalidOperationException.
            get { return (_date ?? (_date = PassportData.Value.Date)).Value; }
            set
            {
                _date = value;
                InvokePropertyChanged(() => Date);
            }
        }

        public string Id { get; set; }

        protected Lazy<CommonTypes.Passport> PassportData { get; private set; }

        protected string _analyst;
        public string Analyst
        {
            get
            {
                return _analyst ?? (_analyst = PassportData.Value.Analyst);
            }
            set
            {
                _analyst = value;
                InvokePropertyChanged(() => Analyst);
            }
        }

        protected string _sample;
        public string Sample
        {
            get
            {
                return _sample ?? (_sample = PassportData.Value.Sample);
            }
            set
            {
                _sample = value;
                InvokePropertyChanged(() => Sample);
            }
        }

        protected string _purpose;
        public string Purpose
        {
            get
            {
                return _purpose ?? (_purpose = PassportData.Value.Purpose);
            }
            set
            {
                _purpose = value;
                InvokePropertyChanged(() => Purpose);
            }
        }

        private double? _volume;
        public double Volume
        {
            get
            {
                // A passport without a volume yields 0. Because null is not cached, the passport
                // is consulted again on the next read.
                return (_volume ?? (_volume = PassportData.Value.Volume)).GetValueOrDefault();
            }
            set
            {
                _volume = value;
                InvokePropertyChanged(() => Volume);
            }
        }

        private string _methodParent;
        public string MethodParent
        {
            get
            {
                return _methodParent ?? (_methodParent = PassportData.Value.Parent);
            }
            set
            {
                _methodParent = value;
                InvokePropertyChanged(() => MethodParent);
            }
        }

        private string _methodParentChangeDate;
        public const string MethodParentChangeDatePropertyName = "MethodParentChangeDate";
        public string MethodParentChangeDate
        {
            get
            {
                // The change date is derived from the passport's Parent, not from the MethodParent
                // property. A later MethodParent assignment does not change it.
                return _methodParentChangeDate ?? (_methodParentChangeDate = GetMethodChangeDate(PassportData.Value.Parent));
            }
            set
            {
                _methodParentChangeDate = value;
                InvokePropertyChanged(MethodParentChangeDatePropertyName);
            }
        }

        /// <summary>
        /// Treats the method as a file path. It returns the file's last write time formatted with
        /// the current culture, or null when the path is empty or the file does not exist.
        /// </summary>
        private static string GetMethodChangeDate(string method)
        {
            if(string.IsNullOrEmpty(method))
                return null;
            if(!File.Exists(method))
                return null;
            var fileInfo = new FileInfo(method);
            return fileInfo.LastWriteTime.ToString();
        }

        private string _samplingPlace;
        public string SamplingPlace
        {
            get { return _samplingPlace ?? (_samplingPlace = PassportData.Value.SamplingPlace); }
            set { _samplingPlace = value;
                InvokePropertyChanged(() => SamplingPlace);
            }
        }

        private bool? _isReject;

        public bool IsReject
        {
            get
            {
                // A passport without a value reads as false.
                return (_isReject ?? (_isReject = PassportData.Value.IsReject)).GetValueOrDefault();
            }
            set
            {
                _isReject = value;
                InvokePropertyChanged(() => IsReject);
            }
        }

        private string _comments;

        public string Comments
        {
            get { return _comments ?? (_comments = PassportData.Value.Comments); }
            set {
                _comments = value;
                InvokePropertyChanged(() => Comments);
            }
        }

        private CalcType _calcType;
        public CalcType CalcType
        {
            get { return _calcType ?? (_calcType = PassportData.Value.CalcType); }
            set {
                _calcType = value;
                InvokePropertyChanged(() => CalcType);
            }
        }

        public bool IsMethod { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set {
                _isChecked = value;
                InvokePropertyChanged(() => IsChecked);
            }
        }

        public bool IsRecording { get; protected set; }

        public virtual void UpdateSource()
        {

        }

        public bool IsSimple { get; set; }

        /// <summary>
        /// Shared by all instances. While it is unset, IsExternalConverted is false for every
        /// chromatogram.
        /// </summary>
        public static Func<ChromatogramBase, bool> ExternalConvertedGetter { get; set; }
        public bool IsExternalConverted { get { return ExternalConvertedGetter!= null && ExternalConvertedGetter(this);} }
    }
}
