/*
 * Describes one chromatographic detector channel: its name, response unit, detector type and
 * flags, its detector data (Samples), the Peaks found in it, its Markers, and free-form Extras,
 * Doubles and Strings. Every setter hands the field, the new value and the matching name constant
 * to the inherited SetProperty. Each object-valued property is created lazily, so its getter never
 * returns null. Name doubles as Id, and Channels holds channels as an IdItems<Channel>. Fields
 * marked DataMember form the data contract. The custom peak-find flag, AdditionInfo and ChangedBy
 * are not marked, so data-contract serialization leaves them out.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Канал хроматографического детектора
    /// </summary>
    [DataContract]
    [Serializable]
    public class Channel : Item, IIdItem, IExtras
    {
        #region Properties

        /// <summary>
        /// Id is not stored separately; it reads Name, so renaming a channel also changes the value
        /// it reports as Id.
        /// </summary>
        public string Id { get { return Name; } }

        #region Name

        /// <summary>
        /// Each of these constants holds the same text as the property name it accompanies. It is
        /// what SetProperty receives as that property's name.
        /// </summary>
        internal const string NameProp = "Name";
        [DataMember] string _name;

        /// <summary>
        /// Название канала
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NameProp); }
        }

        #endregion

        #region ResponseUnit

        internal const string ResponseUnitProp = "ResponseUnit";
        [DataMember] string _responseUnit;

        /// <summary>
        /// Единица измерения аналитического сигнала
        /// </summary>
        public string ResponseUnit
        {
            get { return _responseUnit; }
            set { SetProperty(ref _responseUnit, value, ResponseUnitProp); }
        }

        #endregion

        #region IsIntegrable

        public const string IsIntegrableProp = "IsIntegrable";
        /// <summary>
        /// Starts as true, while the other flags start false, so a newly constructed channel counts
        /// as integrable until told otherwise.
        /// </summary>
        [DataMember] bool _isIntegrable = true;

        /// <summary>
        /// Интегрируемый сигнал
        /// </summary>
        public bool IsIntegrable
        {
            get { return _isIntegrable; }
            set { SetProperty(ref _isIntegrable, value, IsIntegrableProp); }
        }

        #endregion

        #region IsPermanent

        internal const string IsPermanentProp = "IsPermanent";
        [DataMember] bool _isPermanent;

        /// <summary>
        /// Постоянный сигнал
        /// </summary>
        public bool IsPermanent
        {
            get { return _isPermanent; }
            set { SetProperty(ref _isPermanent, value, IsPermanentProp); }
        }

        #endregion

        #region IsPeakPointsEdited

        internal const string IsPeakPointsEditedProp = "IsPeakPointsEdited";
        [DataMember] bool _isPeakPointsEdited;

        /// <summary>
        /// Редактируемые точки
        /// </summary>
        public bool IsPeakPointsEdited
        {
            get { return _isPeakPointsEdited; }
            set { SetProperty(ref _isPeakPointsEdited, value, IsPeakPointsEditedProp); }
        }

        #endregion

        #region IsCustomPeakFind

        internal const string IsCustomPeakFindProp = "IsCustomPeakFind";
        /// <summary>
        /// This field has no DataMember attribute, so data-contract serialization neither writes
        /// nor restores this flag.
        /// </summary>
        bool _isCustomPeakFind;

        /// <summary>
        /// Пользовательский поиск пиков
        /// </summary>
        public bool IsCustomPeakFind
        {
            get { return _isCustomPeakFind; }
            set { SetProperty(ref _isCustomPeakFind, value, IsCustomPeakFindProp); }
        }

        #endregion

        #region Масс-спектрометрия

        internal const string IsMsdProp = "IsMsd";

        /// <summary>
        /// Канал масс-спектрометра
        /// </summary>
        [DataMember] bool _isMsd;

        /// <summary>
        /// Канал масс-спектрометра
        /// </summary>
        [Obsolete("Replaced by DetectorType")]
        public bool IsMsd
        {
            get { return _isMsd; }
            set { SetProperty(ref _isMsd, value, IsMsdProp); }
        }

        internal const string DetectorTypeProp = "DetectorType";
        /// <summary>
        /// Stores the detector type as a plain string. The constants of the DetectorType class,
        /// such as "MSD", are the listed values, but the setter accepts any string, including null.
        /// </summary>
        [DataMember] string _detectorType;

        /// <summary>
        /// Тип детектора
        /// </summary>
        public string DetectorType
        {
            get { return _detectorType; }
            set { SetProperty(ref _detectorType, value, DetectorTypeProp); }
        }

        #endregion

        #region Original and parent: for synthetic channels

        /// <summary>
        /// Идентифкатор оригинального канала
        /// </summary>
        internal const string OriginalIdProp = "OriginalId";
        /// <summary>
        /// The original channel and the parent are kept as identifier strings rather than object
        /// references.
        /// </summary>
        [DataMember] string _originalId;

        /// <summary>
        /// Идентифкатор оригинального канала
        /// </summary>
        public string OriginalId
        {
            get { return _originalId; }
            set { SetProperty(ref _originalId, value, OriginalIdProp); }
        }

        /// <summary>
        /// Идентификатор родителя
        /// </summary>
        internal const string ParentProp = "Parent";
        [DataMember] string _parent;

        /// <summary>
        /// Идентификатор родителя
        /// </summary>
        public string Parent
        {
            get { return _parent; }
            set { SetProperty(ref _parent, value, ParentProp); }
        }

        #endregion

        #region Samples

        /// <summary>
        /// Данные детектора
        /// </summary>
        internal const string SamplesProp = "Samples";
        [DataMember] Samples _samples;

        /// <summary>
        /// Данные детектора
        /// </summary>
        public Samples Samples
        {
            // Lazy creation: the first read builds an empty Samples and stores the result of the
            // single-argument SetProperty, so reading never yields null.
            get { return _samples ?? (_samples = SetProperty(new Samples())); }
            // Assigning null does not leave the field null; a fresh empty Samples is installed
            // instead. Peaks, Markers, Extras, Doubles and Strings follow the same pattern.
            set { SetProperty(ref _samples, value ?? new Samples(), SamplesProp); }
        }

        #endregion

        #region Peaks

        /// <summary>
        /// Пики канала
        /// </summary>
        public const string PeaksProp = "Peaks";
        [DataMember] Peaks _peaks;

        /// <summary>
        /// Пики канала
        /// </summary>
        public Peaks Peaks
        {
            // Same as Samples: a null field or a null assignment both end in an empty Peaks
            // collection.
            get { return _peaks ?? (_peaks = SetProperty(new Peaks())); }
            set { SetProperty(ref _peaks, value ?? new Peaks(), PeaksProp); }
        }

        #endregion

        #region Метки хроматограммы

        /// <summary>
        /// Метки хроматограммы
        /// </summary>
        internal const string MarkersProp = "Markers";
        [DataMember] Markers _markers;

        /// <summary>
        /// Метки хроматограммы
        /// </summary>
        public Markers Markers
        {
            get { return _markers ?? (_markers = SetProperty(new Markers())); }
            set { SetProperty(ref _markers, value ?? new Markers(), MarkersProp); }
        }

        #endregion

        /// <summary>
        /// Вспомогательная информация
        /// </summary>
        internal const string ExtrasProp = "Extras";
        [DataMember] Extras _extras;

        /// <summary>
        /// Вспомогательная информация
        /// </summary>
        public Extras Extras
        {
            // Reading Extras, directly or through the Extra property, creates an empty Extras when
            // none exists yet.
            get { return _extras ?? (_extras = SetProperty(new Extras())); }
            set { SetProperty(ref _extras, value ?? new Extras(), ExtrasProp); }
        }

        #region Doubles

        /// <summary>
        /// Произвольные данные (double, 10 шт.)
        /// </summary> 
        internal const string DoublesProp = "Doubles";
        [DataMember] TenValues<double> _doubles;

        /// <summary>
        /// Произвольные данные (double, 10 шт.)
        /// </summary>
        public TenValues<double> Doubles
        {
            // Like the other collections, the first read stores an empty TenValues instance, and
            // assigning null replaces it with a new empty one.
            get { return _doubles ?? (_doubles = SetProperty(new TenValues<double>())); }
            set { SetProperty(ref _doubles, value ?? new TenValues<double>(), DoublesProp); }
        }

        #endregion

        #region Strings

        /// <summary>
        /// Произвольные данные (string, 10 шт.)
        /// </summary> 
        internal const string StringsProp = "Strings";
        [DataMember] TenValues<string> _strings;

        /// <summary>
        /// Произвольные данные (string, 10 шт.)
        /// </summary>
        public TenValues<string> Strings
        {
            get { return _strings ?? (_strings = SetProperty(new TenValues<string>())); }
            set { SetProperty(ref _strings, value ?? new TenValues<string>(), StringsProp); }
        }

        #endregion

        #region AdditionInfo

        /// <summary>
        /// Дополнительная информация
        /// </summary>
        internal const string AdditionInfoProp = "AdditionInfo";

        /// <summary>
        /// Not a DataMember, so this text is dropped by data-contract serialization.
        /// </summary>
        string _additionInfo;

        /// <summary>
        /// Дополнительная информация
        /// </summary>
        public string AdditionInfo
        {
            get { return _additionInfo; }
            set { SetProperty(ref _additionInfo, value, AdditionInfoProp); }
        }

        #endregion

        #region ChangedBy

        /// <summary>
        /// Операция над каналом
        /// </summary>
        internal const string ChangedByProp = "ChangedBy";
        /// <summary>
        /// Also not a DataMember; the recorded operation is not part of the data contract.
        /// </summary>
        string _changedBy;

        /// <summary>
        /// Операция над каналом
        /// </summary>
        public string ChangedBy
        {
            get { return _changedBy; }
            set { SetProperty(ref _changedBy, value, ChangedByProp); }
        }

        #endregion

        #endregion

        #region Extra

        /// <summary>
        /// Представление вспомогательной информации
        /// </summary>
        public ExtraPresenter<Channel> Extra
        {
            // A new presenter is built on every read, wrapping Extras through its getter. Reading
            // Extra therefore also creates Extras if it was absent.
            get { return new ExtraPresenter<Channel>(Extras); }
        }

        #endregion Extra
    }
}
