/*
 * Holds the data-contract state of one chromatogram. This covers identity fields, graduation
 * settings, ambient and instrument details, and a set of processing settings objects. Each
 * property writes through SetProperty with the name constant declared beside its field. Most
 * reference-typed properties never hand out null: the getter creates a default on first read, and
 * the setter swaps null for a fresh default. This also covers members missing from deserialized
 * data, because data-contract deserialization runs neither constructors nor field initializers. Id
 * is built from AnalyseDate and Number, so changing either changes the identity, while the Silent
 * and Resize members write fields directly instead of going through SetProperty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Model.Properties;

namespace Welnovel.Chromatogram.Model
{
    [DataContract, Serializable]
    public class Chromatogram : Item, IIdItem, IExtras
    {
        public const int ActualVersion = 1;
        /// <summary>
        /// Each *Prop constant is the name handed to SetProperty by the property of the same name;
        /// the internal ones are visible only inside this assembly, the public ones to other code
        /// as well.
        /// </summary>
        internal const string NameProp = "Name";
        [DataMember]
        private string _name;
        internal const string NumberProp = "Number";
        [DataMember]
        private int _number;
        internal const string VersionProp = "Version";
        [DataMember]
        private int _version;
        public const string GraduationLevelSizeProp = "GraduationLevelSize";
        [DataMember]
        private int _graduationLevelSize;
        public const string GraduationLevelNumberProp = "GraduationLevelNumber";
        [DataMember]
        private int _graduationLevelNumber;
        // ReSharper disable once InconsistentNaming
        [DataMember]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        private string[] _graduationNames = new string[] { };
        public const string GraduationNamesProp = "GraduationNames";
        public const string MSDIdentificationCountProp = "MSDIdentificationCount";
        [DataMember]
        private int _msdIdentificationCount;
        internal const string AnalyseDateProp = "AnalyseDate";
        [DataMember]
        private DateTime _analyseDate;
        public const string RevisionProp = "Revision";
        [DataMember]
        private int _revision;
        internal const string ProviderProp = "Provider";
        [DataMember]
        private string _provider;
        internal const string ParentProp = "Parent";
        [DataMember]
        private string _parent;
        internal const string UserProp = "User";
        [DataMember]
        private string _user;
        internal const string UserInfoProp = "UserInfo";
        [DataMember]
        private UserInfo _userInfo;
        internal const string InstrumentProp = "Instrument";
        [DataMember]
        private string _instrument;
        internal const string InstrumentXmlProp = "InstrumentXml";
        [DataMember]
        private string _instrumentXml;
        internal const string InstrumentInfoXmlProp = "InstrumentInfoXml";
        [DataMember]
        private string _instrumentInfoXml;
        internal const string CommentProp = "Comment";
        [DataMember]
        private string _comment;
        internal const string AmbientPressureProp = "AmbientPressure";
        /// <summary>
        /// These ambient defaults, like the empty graduation array, apply only to instances built
        /// with the constructor; a deserialized instance takes what the data holds, or zero when
        /// the member is absent.
        /// </summary>
        [DataMember]
        private double _ambientPressure = 101.325;
        internal const string AmbientTemperatureProp = "AmbientTemperature";
        [DataMember]
        private double _ambientTemperature = 20;
        internal const string IsMethodProp = "IsMethod";
        [DataMember]
        private bool _isMethod;
        internal const string IsRejectProp = "IsReject";
        [DataMember]
        private bool _isReject;
        internal const string CalcTypeProp = "CalcType";
        [DataMember]
        private CalcType _calcType;
        internal const string PurposeProp = "Purpose";
        [DataMember]
        private ChromatogramPurpose _purpose;
        internal const string SampleProp = "Sample";
        [DataMember]
        private ChromatogramSample _sample;
        internal const string ProcessIntegrationProp = "ProcessIntegration";
        [DataMember]
        private ProcessIntegration _processIntegration;
        internal const string ProcessIntegrationMsdProp = "ProcessIntegrationMsd";
        /// <summary>
        /// When absent from saved data, the getter rebuilds the MSD defaults.
        /// </summary>
        [DataMember]
        private ProcessIntegration _processIntegrationMsd;
        internal const string ProcessIdentificationProp = "ProcessIdentification";
        [DataMember]
        private ProcessIdentification _processIdentification;
        internal const string ProcessIdentificationMsdProp = "ProcessIdentificationMsd";
        /// <summary>
        /// When absent from saved data, it comes back as a fresh ProcessIdentification.
        /// </summary>
        [DataMember]
        private ProcessIdentification _processIdentificationMsd;
        internal const string ProcessCalibrationProp = "ProcessCalibration";
        [DataMember]
        private ProcessCalibration _processCalibration;
        internal const string ProcessQuantitationProp = "ProcessQuantitation";
        [DataMember]
        private ProcessQuantitation _processQuantitation;
        public const string ChannelsProp = "Channels";
        [DataMember]
        private Channels _channels;
        internal const string ProcessesProp = "Processes";
        [DataMember]
        private Processes _processes;
        internal const string ExtrasProp = "Extras";
        [DataMember]
        private Extras _extras;
        internal const string DoublesProp = "Doubles";
        [DataMember]
        private TenValues<double> _doubles;
        internal const string StringsProp = "Strings";
        [DataMember]
        private TenValues<string> _strings;
        internal const string FormulaResultProp = "FormulaResult";
        [DataMember]
        private TenValues<double> _formulaResult;

        public string Id
        {
            // Joins the round-trip ("O") text of AnalyseDate with Number, e.g. Number 7 gives
            // "<timestamp> #7". Because the setter stores local times as Unspecified, such
            // timestamps carry no UTC offset, while a Utc value keeps its trailing Z.
            get { return (AnalyseDate.ToString("O", CultureInfo.InvariantCulture) + " #" + Number.ToString(CultureInfo.InvariantCulture)); }
        }

        public Chromatogram()
        {
            // DateTime.Now is Local, so the AnalyseDate setter stores it with Unspecified kind;
            // deserialized instances skip this constructor and keep the stored date.
            AnalyseDate = DateTime.Now;
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NameProp); }
        }

        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value, NumberProp); }
        }

        public int Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value, VersionProp); }
        }

        public int GraduationLevelSize
        {
            get { return _graduationLevelSize; }
            set { SetProperty(ref _graduationLevelSize, value, GraduationLevelSizeProp); }
        }

        public int GraduationLevelNumber
        {
            get { return _graduationLevelNumber; }
            set { SetProperty(ref _graduationLevelNumber, value, GraduationLevelNumberProp); }
        }

        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        public string[] GraduationNames
        {
            get { return (_graduationNames); }
            // Null becomes an empty array, so readers such as ResizeGraduationNames can take
            // Length of any value assigned through this setter.
            set { SetProperty(ref _graduationNames, value ?? new string[] { }, GraduationNamesProp); }
        }

        /// <summary>
        /// Makes the names array exactly GraduationLevelSize long. For example, three names and a
        /// size of 5 give the three names followed by two nulls, while a size of 2 drops the third
        /// name. A negative size makes Array.Resize throw.
        /// </summary>
        public void ResizeGraduationNames()
        {
            var fromSize = GraduationNames.Length;
            var toSize = GraduationLevelSize;
            if (toSize == fromSize)
            {
                return;
            }
            // Array.Resize puts a new array into the field without SetProperty, so an array
            // fetched earlier from GraduationNames keeps its old length, and no change passes
            // through SetProperty for GraduationNamesProp.
            Array.Resize(ref _graduationNames, toSize);
        }

        public int MSDIdentificationCount
        {
            get { return _msdIdentificationCount; }
            set { SetProperty(ref _msdIdentificationCount, value, MSDIdentificationCountProp); }
        }

        public DateTime AnalyseDate
        {
            get { return _analyseDate; }
            set
            {
                // A Local value is relabelled Unspecified with the same ticks and clock time; Utc
                // and Unspecified values are stored as given.
                SetProperty(ref _analyseDate, value.Kind == DateTimeKind.Local ? DateTime.SpecifyKind(value, DateTimeKind.Unspecified) : value, AnalyseDateProp); /*為了相容 DataContract 2011-12-06 */
            }
        }

        public int Revision
        {
            get { return _revision; }
            set
            {
                // Compares with Equals and raises the change by hand rather than using
                // SetProperty, so assigning the current value raises nothing.
                if (Equals(_revision, value))
                {
                    return;
                }
                _revision = value;
                RaisePropertyChanged(RevisionProp);
            }
        }

        public string Provider
        {
            get { return _provider; }
            set { SetProperty(ref _provider, value, ProviderProp); }
        }

        /// <summary>
        /// Writes the field directly, skipping SetProperty and whatever handling it does for
        /// ProviderProp.
        /// </summary>
        public void SetProviderSilent(string name)
        {
            _provider = name;
        }

        public string Parent
        {
            get { return _parent; }
            set { SetProperty(ref _parent, value, ParentProp); }
        }

        public string User
        {
            get { return _user; }
            set { SetProperty(ref _user, value, UserProp); }
        }

        public UserInfo UserInfo
        {
            // Lazy default: a null field, whether never set or absent from deserialized data, is
            // replaced on first read by a new UserInfo passed through the one-argument
            // SetProperty. The setter turns null into a new instance as well, so this property
            // does not return null; the later lazy properties follow the same pattern.
            get { return _userInfo ?? (_userInfo = SetProperty(new UserInfo())); }
            set { SetProperty(ref _userInfo, value ?? new UserInfo(), UserInfoProp); }
        }

        public string Instrument
        {
            get { return _instrument; }
            set { SetProperty(ref _instrument, value, InstrumentProp); }
        }

        public string InstrumentXml
        {
            get { return _instrumentXml; }
            set { SetProperty(ref _instrumentXml, value, InstrumentXmlProp); }
        }

        public string InstrumentInfoXml
        {
            get { return _instrumentInfoXml; }
            set { SetProperty(ref _instrumentInfoXml, value, InstrumentInfoXmlProp); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, CommentProp); }
        }

        public double AmbientPressure
        {
            get { return _ambientPressure; }
            set { SetProperty(ref _ambientPressure, value, AmbientPressureProp); }
        }

        public double AmbientTemperature
        {
            get { return _ambientTemperature; }
            set { SetProperty(ref _ambientTemperature, value, AmbientTemperatureProp); }
        }

        public bool IsMethod
        {
            get { return _isMethod; }
            set { SetProperty(ref _isMethod, value, IsMethodProp); }
        }

        public bool IsReject
        {
            get { return _isReject; }
            set { SetProperty(ref _isReject, value, IsRejectProp); }
        }

        public CalcType CalcType
        {
            // Unlike the other lazy properties, this setter stores null as given, and the default
            // is created without SetProperty; the next read then puts a new CalcType in place.
            get { return _calcType ?? (_calcType = new CalcType()); }
            set { SetProperty(ref _calcType, value, CalcTypeProp); }
        }

        public ChromatogramPurpose Purpose
        {
            get { return _purpose; }
            set { SetProperty(ref _purpose, value, PurposeProp); }
        }

        /// <summary>
        /// Writes the field directly, so the SetProperty path of the Purpose setter is skipped
        /// entirely.
        /// </summary>
        public void SilentSetPurpose(ChromatogramPurpose purpose) /* do not user Purpose, prevent dissolve to purpose error */
        {
            _purpose = purpose;
        }

        public ChromatogramSample Sample
        {
            // Same lazy pattern as UserInfo, so Sample can be dereferenced without a null check.
            get { return _sample ?? (_sample = SetProperty(new ChromatogramSample())); }
            set { SetProperty(ref _sample, value ?? new ChromatogramSample(), SampleProp); }
        }

        public ProcessIntegration ProcessIntegration
        {
            get { return _processIntegration ?? (_processIntegration = SetProperty(new ProcessIntegration())); }
            set { SetProperty(ref _processIntegration, value ?? new ProcessIntegration(), ProcessIntegrationProp); }
        }

        public ProcessIntegration ProcessIntegrationMsd
        {
            // Both the lazy default and null assignment use CreateProcessIntegrationMsd, so the
            // MSD settings never fall back to a plain new ProcessIntegration.
            get { return _processIntegrationMsd ?? (_processIntegrationMsd = SetProperty(CreateProcessIntegrationMsd())); }
            set { SetProperty(ref _processIntegrationMsd, value ?? CreateProcessIntegrationMsd(), ProcessIntegrationMsdProp); }
        }

        private ProcessIntegration CreateProcessIntegrationMsd()
        {
            // Sets six settings on top of a new ProcessIntegration; every other setting keeps that
            // type's own defaults.
            return new ProcessIntegration
                       {
                           MinWidth = 0.5,
                           Width1 = 2,
                           Width2 = 2,
                           Base = 1,
                           Threshold = 1,
                           MinHeight = 1024,
                       };
        }

        public ProcessIdentification ProcessIdentification
        {
            get { return _processIdentification ?? (_processIdentification = SetProperty(new ProcessIdentification())); }
            set { SetProperty(ref _processIdentification, value ?? new ProcessIdentification(), ProcessIdentificationProp); }
        }

        public ProcessIdentification ProcessIdentificationMsd
        {
            // Reads and null assignments both go through CreateProcessIdentificationMsd, so
            // changing that method changes every MSD default created here.
            get { return _processIdentificationMsd ?? (_processIdentificationMsd = SetProperty(CreateProcessIdentificationMsd())); }
            set { SetProperty(ref _processIdentificationMsd, value ?? CreateProcessIdentificationMsd(), ProcessIdentificationMsdProp); }
        }

        private ProcessIdentification CreateProcessIdentificationMsd()
        {
            // Returns the same object a plain new ProcessIdentification() would, so MSD
            // identification starts from the non-MSD defaults.
            return new ProcessIdentification();
        }

        public ProcessCalibration ProcessCalibration
        {
            get { return _processCalibration ?? (_processCalibration = SetProperty(new ProcessCalibration())); }
            set { SetProperty(ref _processCalibration, value ?? new ProcessCalibration(), ProcessCalibrationProp); }
        }

        public ProcessQuantitation ProcessQuantitation
        {
            get { return _processQuantitation ?? (_processQuantitation = SetProperty(new ProcessQuantitation())); }
            set { SetProperty(ref _processQuantitation, value ?? new ProcessQuantitation(), ProcessQuantitationProp); }
        }

        public Channels Channels
        {
            get { return _channels ?? (_channels = SetProperty(new Channels())); }
            set { SetProperty(ref _channels, value ?? new Channels(), ChannelsProp); }
        }

        public Processes Processes
        {
            get { return _processes ?? (_processes = SetProperty(new Processes())); }
            set { SetProperty(ref _processes, value ?? new Processes(), ProcessesProp); }
        }

        /// <summary>
        /// Both the Extra presenter and any IExtras consumer go through this getter, so they all
        /// share the one lazily created collection.
        /// </summary>
        public Extras Extras
        {
            get { return _extras ?? (_extras = SetProperty(new Extras())); }
            set { SetProperty(ref _extras, value ?? new Extras(), ExtrasProp); }
        }

        public TenValues<double> Doubles
        {
            // Doubles, Strings and FormulaResult each hold their own TenValues instance under the
            // same lazy pattern; assigning one does not touch the others.
            get { return _doubles ?? (_doubles = SetProperty(new TenValues<double>())); }
            set { SetProperty(ref _doubles, value ?? new TenValues<double>(), DoublesProp); }
        }

        public TenValues<string> Strings
        {
            get { return _strings ?? (_strings = SetProperty(new TenValues<string>())); }
            set { SetProperty(ref _strings, value ?? new TenValues<string>(), StringsProp); }
        }

        public TenValues<double> FormulaResult
        {
            get { return _formulaResult ?? (_formulaResult = SetProperty(new TenValues<double>())); }
            set { SetProperty(ref _formulaResult, value ?? new TenValues<double>(), FormulaResultProp); }
        }

        public ExtraPresenter<Chromatogram> Extra
        {
            // Builds a new ExtraPresenter on each read around the same Extras collection. The
            // presenter exposes that collection only through IExtras, which is what
            // ExtraPropertyDescriptor.GetValue reads.
            get { return new ExtraPresenter<Chromatogram>(Extras); }
        }
    }
}
