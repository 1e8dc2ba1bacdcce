/*
 * Describes one sample for analysis (name, volume, dilution, purpose, project and method, timing,
 * components and extra properties), all with change notification. Every property change passes
 * through SelfPropertyChanged, which pushes the freshly serialized object to the callback supplied
 * to Deserialize and refreshes any extra property whose Key equals the changed property's name.
 * Project and Method fall back to static defaults shared by all instances, and changing the
 * project clears the method.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Project;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Periphery.Common
{
    [Serializable]
    public class SampleInfo : NotifyPropertyChanged, ISampleInfo
    {
        private string _method = String.Empty;
        private string _sampleName = "#";
        private double _sampleVolume = 1.0;
        private double _sampleDilution = 1.0;
        private double _analysisTime = 1.0;
        private DateTime _samplingDate = DateTime.Now;
        private SampleInfoChromatogramPurpose _purpose;
        private ObservableCollection<ComponentInfo> _components;
        private string _project;
        private bool _onlyMethods;
        private ObservableCollection<ExtraProperty> _extraProperties;
        private string _analyst;
        private CompositeCollection<ExtraProperty> _extraProps;
        private string _comments;
        private string _samplingPlace;
        private string _mode;
        private object _methodTag;
        public string InstrumentMethodPropertyName = "InstrumentMethod";
        private string _instrumentMethod;
        private bool _isLastDateMethod;
        private bool _writeAnalysis = true;
        private string _channels;
        private int _calibrationLevel;

        public string ID { get; set; }

        public bool IsCalibration
        {
            get { return Purpose == SampleInfoChromatogramPurpose.Calibration; }
        }

        public SampleInfo()
        {
            ID = Guid.NewGuid().ToString("B");
            // Collections are created before subscribing, so their initial assignments trigger
            // neither serialization nor extra-property refresh.
            CreateCollections();
            PropertyChanged += SelfPropertyChanged;
        }

        private void SelfPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setter is assigned only by Deserialize, after the object has been read, so property
            // writes made while deserializing never call back.
            if (Setter != null)
                Setter(Serialize());
            // Only the first extra property with a matching Key is refreshed; for example, setting
            // InstrumentMethod refreshes one keyed "InstrumentMethod".
            var extraProperty = ExtraProps.ToArray().FirstOrDefault(p => p.Key == e.PropertyName);
            if (extraProperty != null)
                extraProperty.RaiseChanged();
        }

        private Action<string> Setter { get; set; }

        private void CreateCollections()
        {
            Components = new ObservableCollection<ComponentInfo>();
            ExtraProperties = new ObservableCollection<ExtraProperty>();
            // ExtraProperties must be assigned first: the composite is built from the
            // _extraProperties instance present now and copies its items immediately, so it keeps
            // following that instance rather than any later replacement.
            ExtraProps = new CompositeCollection<ExtraProperty>(new[] { _extraProperties });
        }

        [XmlIgnore]
        public CompositeCollection<ExtraProperty> ExtraProps
        {
            get { return _extraProps; }
            set { SetProperty(ref _extraProps, value); }
        }
        public ObservableCollection<ExtraProperty> ExtraProperties
        {
            get { return _extraProperties; }
            set { SetProperty(ref _extraProperties, value); }
        }
        public string SampleName
        {
            get { return _sampleName; }
            set { SetProperty(ref _sampleName, value); }
        }

        public double SampleVolume
        {
            get { return _sampleVolume; }
            set { SetProperty(ref _sampleVolume, value); }
        }

        public double SampleDilution
        {
            get { return _sampleDilution; }
            set { SetProperty(ref _sampleDilution, value); }
        }

        public SampleInfoChromatogramPurpose Purpose
        {
            get { return _purpose; }
            // Also notifies ChromatogramPurpose, which exposes the same field as object;
            // IsCalibration is derived from it on each read.
            set { SetProperty(ref _purpose, value, "Purpose", "ChromatogramPurpose"); }
        }

        public string Analyst
        {
            get { return _analyst; }
            set
            {
                SetProperty(ref _analyst, value);
            }
        }

        public string Project
        {
            // The first read with no project stored copies DefaultProject into the field, so later
            // changes to DefaultProject no longer reach this instance.
            get { return _project ?? (_project = DefaultProject); }
            set
            {
                // The path is normalized before storing, both Project and ProjectShort are
                // notified, and when SetProperty returns true the method is cleared. Method's
                // setter turns null into an empty string, so Method then reads "" instead of
                // DefaultMethod.
                if (SetProperty(ref _project, ProjectPathHelper.ToActualProjectPath(value), "Project", "ProjectShort"))
                    Method = null;
            }
        }

        public string ProjectShort
        {
            get { return ProjectManager.GetShortProjectName(Project); }
            set
            {
                try
                {
                    // A short name is expanded through ProjectManager; an empty value or any
                    // exception there sets Project to an empty string, which still passes through
                    // the normalization in Project's setter.
                    Project = string.IsNullOrEmpty(value) ? "" : ProjectManager.GetFullProjectName(value);
                }
                catch (Exception)
                {
                    Project = string.Empty;
                }
            }
        }

        public string Method
        {
            get { return _method ?? (_method = DefaultMethod); }
            set
            {
                // Null and empty both store "", and notifications go out for Project as well as
                // Method.
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                SetProperty(ref _method, value, "Project", "Method");
            }
        }

        public string InstrumentMethod
        {
            get { return _instrumentMethod; }
            set
            {
                value = string.IsNullOrEmpty(value) ? string.Empty : value;
                // The notified name comes from the public InstrumentMethodPropertyName field, so
                // changing that field changes which name is raised and which extra property Key
                // gets refreshed.
                SetProperty(ref _instrumentMethod, value, "Project", InstrumentMethodPropertyName);
            }
        }

        public bool IsLastDateMethod
        {
            get { return _isLastDateMethod; }
            set { SetProperty(ref _isLastDateMethod, value); }
        }

        [XmlIgnore]
        public object MethodTag
        {
            get { return _methodTag; }
            set { SetProperty(ref _methodTag, value); }
        }

        public bool OnlyMethods
        {
            get { return _onlyMethods; }
            set { SetProperty(ref _onlyMethods, value); }
        }

        public double AnalysisTime
        {
            get { return _analysisTime; }
            // Values are clamped into the range 0.1 to 2880: 0 or -5 become 0.1, 3000 becomes
            // 2880, and 0.05 stays 0.05 because only values below double.Epsilon are replaced.
            set { SetProperty(ref _analysisTime, value < double.Epsilon ? 0.1 : value > 2880 ? 2880 : value); }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set { SetProperty(ref _samplingDate, value); }
        }

        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set { SetProperty(ref _samplingPlace, value); }
        }

        public bool WriteAnalysis
        {
            get { return _writeAnalysis; }
            set { SetProperty(ref _writeAnalysis, value); }
        }

        public ObservableCollection<ComponentInfo> Components
        {
            get { return _components; }
            set { SetProperty(ref _components, value); }
        }

        public string Channels
        {
            get { return _channels; }
            set { SetProperty(ref _channels, value); }
        }

        public int CalibrationLevel
        {
            get { return _calibrationLevel; }
            set { SetProperty(ref _calibrationLevel, value); }
        }

        public string Serialize()
        {
            return Serializer.SerializeToStrig(this);
        }

        [XmlIgnore]
        public object ChromatogramPurpose
        {
            get { return _purpose; }
            // The object is unboxed to the enum, so a value of an unrelated type, such as a
            // string, throws InvalidCastException.
            set { Purpose = (SampleInfoChromatogramPurpose)value; }
        }

        public static SampleInfo Deserialize(string source, Action<string> setter = null)
        {
            // Null or empty text yields a fresh sample without the callback, and so does any
            // failure while deserializing, so callers never get null but may get defaults.
            if (string.IsNullOrEmpty(source))
                return new SampleInfo();

            try
            {
                var sampleInfo = Serializer.DeserializeFromString<SampleInfo>(source);
                sampleInfo.Setter = setter;
                return sampleInfo;
            }
            catch (Exception)
            {
                return new SampleInfo();
            }
        }

        public static string DefaultProject { get; set; }
        public static string DefaultMethod { get; set; }
    }
}
