/*
 * Holds one chromatographic peak as a serializable data contract; every setter goes through
 * SetProperty with the matching name constant. Most sub-objects are created lazily on first read
 * and replaced by a fresh default when set to null, so readers never get null from them:
 * retention, concentration, graduation levels, calibration function, both calculations, MSD
 * identifications, extras and the four value tables. Points, Identification and Weight stay
 * nullable. A non-empty Name makes the peak permanent. Standard either names another peak or holds
 * a link marker, and the calculation extensions use both to pick standards.
 */
namespace Welnovel.Chromatogram.Model
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    [Serializable]
    [DataContract]
    public class Peak : Item, IIdItem, IExtras
    {
        /// <summary>
        /// These constants are the property names handed to SetProperty.
        /// </summary>
        public const string NameProp = "Name";
        [DataMember]
        private string _name;
        internal const string OrdinalNumberProp = "OrdinalNumber";
        [DataMember]
        private double _ordinalNumber;
        internal const string StandardProp = "Standard";
        [DataMember]
        private string _standard;
        public const string GroupProp = "Group";
        [DataMember]
        private string _group;
        internal const string OriginalGroupProp = "OriginalGroup";
        [DataMember]
        private string _originalGroup;
        /// <summary>
        /// Marker kept in Standard to flag a link instead of naming a standard; IsLink reads and
        /// writes it.
        /// </summary>
        private const string Link = "[LINK]";
        internal const string IsLinkProp = "IsLink";
        internal const string IsPermanentProp = "IsPermanent";
        internal const string IsNotNormalizeProp = "IsNotNormalize";
        [DataMember]
        private bool _isNotNormalize;
        internal const string IsPointsEditedProp = "IsPointsEdited";
        [DataMember]
        private bool _isPointsEdited;
        public const string IsRejectProp = "IsReject";
        [DataMember]
        private bool _isReject;
        public const string PointsProp = "Points";
        [DataMember]
        private PeakPoints _points;
        internal const string RetentionProp = "Retention";
        [DataMember]
        private PeakRetention _retention;
        internal const string ConcentrationProp = "Concentration";
        [DataMember]
        private PeakConcentration _concentration;
        public const string GraduationLevelsProp = "GraduationLevels";
        [DataMember]
        private PeakConcentration[] _graduationLevels;
        internal const string IdentificationProp = "Identification";
        [DataMember]
        private PeakIdentification _identification;
        internal const string ResponseProp = "Response";
        [DataMember]
        private PeakResponse _response;
        public const string CalibrationFuncProp = "CalibrationFunc";
        [DataMember]
        private CalibrationFunction _calibrationFunc;
        public const string CalculationProp = "Calculation";
        [DataMember]
        private PeakCalculation _calculation;
        internal const string Calculation2Prop = "Calculation2";
        [DataMember]
        private PeakCalculation2 _calculation2;
        internal const string MsdIdentificationsProp = "MsdIdentifications";
        [DataMember]
        private MsdIdentifications _msdIdentifications;
        internal const string ExtrasProp = "Extras";
        [DataMember]
        private Extras _extras;
        internal const string DoublesProp = "Doubles";
        [DataMember]
        private TenValues<double> _doubles;
        internal const string StringsProp = "Strings";
        [DataMember]
        private TenValues<string> _strings;
        internal const string FormulaProp = "Formula";
        [DataMember]
        private TenValues<string> _formula;
        internal const string FormulaResultProp = "FormulaResult";
        [DataMember]
        private TenValues<double> _formulaResult;
        internal const string WeightProp = "Weight";
        [DataMember]
        private PeakWeight _weight;

        /// <summary>
        /// The IIdItem identity is the Name, which is empty for unnamed peaks.
        /// </summary>
        string IIdItem.Id => Name;

        /// <summary>
        /// A named peak uses its Name. An unnamed one builds a key by joining Group, retention time
        /// value and retention index value with no separator.
        /// </summary>
        public string TableId => string.IsNullOrEmpty(Name) ? string.Concat(Group, Retention.Time.Value, Retention.Index.Value) : Name;

        [Localizable(false)]
        public string Name
        {
            get { return _name; }
            set
            {
                // IsPermanentProp goes along because IsPermanent is computed from Name.
                SetProperty(ref _name, value, NameProp, IsPermanentProp);
            }
        }

        [Localizable(false)]
        public double OrdinalNumber
        {
            get { return _ordinalNumber; }
            set
            {
                SetProperty(ref _ordinalNumber, value, OrdinalNumberProp);
            }
        }

        public string Standard
        {
            get { return _standard; }
            set
            {
                // IsLinkProp goes along because IsLink is computed from Standard.
                SetProperty(ref _standard, value, StandardProp, IsLinkProp);
            }
        }

        public string Group {
            get { return _group; }
            set
            {
                SetProperty(ref _group, value, GroupProp);
            }
        }

        public string OriginalGroup
        {
            get { return _originalGroup;}
            set
            {
                SetProperty(ref _originalGroup, value, OriginalGroupProp);
            }
        }

        /// <summary>
        /// IsLink is derived from Standard, which already carries the value, so it is kept out of
        /// XML. It is true only when Standard equals the marker exactly. Setting it false sets
        /// Standard to null, even when Standard holds a real standard's name.
        /// </summary>
        [XmlIgnore]
        public bool IsLink
        {
            get { return Standard == Link; }
            set
            {
                Standard = value ? Link : null;
            }
        }

        /// <summary>
        /// Unnamed peaks are the ones Standards treats as needing a standard rather than being one.
        /// </summary>
        public bool IsPermanent => !string.IsNullOrEmpty(Name);

		public bool IsNotNormalize {
            get { return _isNotNormalize; }
            set
            {
                SetProperty(ref _isNotNormalize, value, IsNotNormalizeProp);
            }
        }

        public bool IsPointsEdited {
            get { return _isPointsEdited; }
            set
            {
                SetProperty(ref _isPointsEdited, value, IsPointsEditedProp);
            }
        }

		public bool IsReject
        {
            get { return _isReject; }
            set
            {
                SetProperty(ref _isReject, value, IsRejectProp);
            }
        }

        /// <summary>
        /// Can be null
        /// </summary>
    	public PeakPoints Points
        {
            get { return _points; }
            set {
                SetProperty(ref _points, value, PointsProp);
                // Dropping the points also resets the edited flag, so a later set of points starts
                // unedited.
                if (value == null)
                {
                    IsPointsEdited = false;
                }
            }
        }
        
        /// <summary>
        /// Creates empty points only when none exist; it writes the field directly without
        /// SetProperty, and existing points are kept.
        /// </summary>
        public void SilentInitPoints()
        {
            if (_points == null)
            {
                _points = new PeakPoints();
            }
        }

        public PeakRetention Retention
		{
			// On first read a default is created and stored, and the setter turns null into a new
			// default, so this never returns null. The later properties with defaults follow the
			// same pattern.
			get { return _retention ?? (_retention = SetProperty(new PeakRetention())); }
            set
            {
                SetProperty(ref _retention, value ?? new PeakRetention(), RetentionProp);
            }
		}
		
        public PeakConcentration Concentration
		{
			get { return _concentration ?? (_concentration = SetProperty(new PeakConcentration())); }
            set {
                SetProperty(ref _concentration, value ?? new PeakConcentration(), ConcentrationProp);
            }
		}

        /// <summary>
        /// Defaults to an empty array rather than null.
        /// </summary>
        public PeakConcentration[] GraduationLevels
        {
            get { return _graduationLevels ?? (_graduationLevels = SetProperty(new PeakConcentration[0])); }
            set
            {
                SetProperty(ref _graduationLevels, value ?? new PeakConcentration[0], GraduationLevelsProp);
            }
        }

        /// <summary>
        /// Replaces the levels with an array of newSize. Reading GraduationLevels first turns a
        /// null field into an empty array. Shrinking drops the tail. Growing fills the new slots
        /// with fresh concentrations, e.g. 2 to 4 fills indices 2 and 3. The field is written
        /// directly, bypassing SetProperty. A negative size makes Array.Resize throw.
        /// </summary>
        public void ResizeGraduationLevels(int newSize)
        {
            var oldSize = GraduationLevels.Length;
            if (newSize == oldSize)
            {
                return;
            }

            Array.Resize(ref _graduationLevels, newSize);
            for (var i = oldSize; i < newSize; i++)
            {
                _graduationLevels[i] = new PeakConcentration();
            }
        }

        /// <summary>
        /// Stays null until assigned; no default is created.
        /// </summary>
        public PeakIdentification Identification {
			get { return _identification; }
            set
            {
                SetProperty(ref _identification, value, IdentificationProp);
            }
		}

        /// <summary>
        /// Selects height or area as the measured response in the calculation extensions; any value
        /// other than Height means area.
        /// </summary>
        public PeakResponse Response {
            get { return _response; }
            set
            {
                SetProperty(ref _response, value, ResponseProp);
            }
        }

        public CalibrationFunction CalibrationFunc
        {
            // Defaults to a polynomial calibration function.
            get { return _calibrationFunc ?? (_calibrationFunc = SetProperty(new PolynomialCalibrationFunction())); }
            set
            {
                SetProperty(ref _calibrationFunc, value ?? new PolynomialCalibrationFunction(), CalibrationFuncProp);
            }
        }

        public PeakCalculation Calculation
        {
            // CalculationCount in the extensions reads a Count only when the object held here is
            // itself a PeakCalculation2.
            get { return _calculation ?? (_calculation = SetProperty(new PeakCalculation())); }
            set
            {
                SetProperty(ref _calculation, value ?? new PeakCalculation(), CalculationProp);
            }
        }

        public PeakCalculation2 Calculation2
        {
            // Kept apart from Calculation; the count lookup in the extensions does not read this
            // property.
            get { return _calculation2 ?? (_calculation2 = SetProperty(new PeakCalculation2())); }
            set
            {
                SetProperty(ref _calculation2, value ?? new PeakCalculation2(), Calculation2Prop);
            }
        }

        public MsdIdentifications MsdIdentifications
        {
            get { return _msdIdentifications ?? (_msdIdentifications = SetProperty(new MsdIdentifications())); }
            set
            {
                SetProperty(ref _msdIdentifications, value ?? new MsdIdentifications(), MsdIdentificationsProp);
            }
        }

        public Extras Extras
        {
            get { return _extras ?? (_extras = SetProperty(new Extras())); }
            set
            {
                SetProperty(ref _extras, value ?? new Extras(), ExtrasProp);
            }
        }

        public TenValues<double> Doubles
        {
            get { return _doubles ?? (_doubles = SetProperty(new TenValues<double>())); }
            set
            {
                SetProperty(ref _doubles, value ?? new TenValues<double>(), DoublesProp);
            }
        }
        
        public TenValues<string> Strings
        {
            get { return _strings ?? (_strings = SetProperty(new TenValues<string>())); }
            set
            {
                SetProperty(ref _strings, value ?? new TenValues<string>(), StringsProp);
            }
        }
        
        public TenValues<string> Formula
        {
            get { return _formula ?? (_formula = SetProperty(new TenValues<string>())); }
            set
            {
                SetProperty(ref _formula, value ?? new TenValues<string>(), FormulaProp);
            }
        }
        
        public TenValues<double> FormulaResult
        {
            get { return _formulaResult ?? (_formulaResult = SetProperty(new TenValues<double>())); }
            set
            {
                SetProperty(ref _formulaResult, value ?? new TenValues<double>(), FormulaResultProp);
            }
        }

        /// <summary>
        /// Nullable like Identification.
        /// </summary>
        public PeakWeight Weight {
            get { return _weight; }
            set
            {
                SetProperty(ref _weight, value, WeightProp);
            }
        }

        /// <summary>
        /// Builds a new presenter on every read, which also forces Extras to exist.
        /// </summary>
        public ExtraPresenter<Peak> Extra => new ExtraPresenter<Peak>(Extras);

        public Peak() {}

        /// <summary>
        /// Passes the other peak's sub-objects to the setters. Name, standard, group, ordinal
        /// number, flags, points, identification, response and weight are not taken, so the new
        /// peak starts unnamed and is therefore not permanent. Reading the source's lazy properties
        /// creates defaults on the source where they were unset.
        /// </summary>
        public Peak(Peak peak)
        {
            Retention = peak.Retention;
            Concentration = peak.Concentration;
            CalibrationFunc = peak.CalibrationFunc;
            Calculation = peak.Calculation;
            Calculation2 = peak.Calculation2;
            MsdIdentifications = peak.MsdIdentifications;
            Extras = peak.Extras;
            Doubles = peak.Doubles;
            Strings = peak.Strings;
            Formula = peak.Formula;
            FormulaResult = peak.FormulaResult;
            GraduationLevels = peak.GraduationLevels;
        } 
    }
}
