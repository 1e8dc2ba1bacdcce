/*
 * Stores passport values to write into chromatograms, each paired with a flag that says whether
 * that field is copied. CopyFrom fills the values from a chromatogram passport.
 * GetIsAnyFieldSelected tells whether any flag is set, and Clone yields a copy with its own
 * volume. Every setter raises PropertyChanged with its property name, so an owning
 * GroupProcessSettings hears each edit.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.GroupProcessing {
    /// <summary>
    /// Настройки копирвоания полей
    /// </summary>
    public class GroupProcessSettingsPassportCopy : BasePropertyChanged, ICloneable {
        /// <summary>
        /// Each Copy flag below pairs with the value field after it. GradLevel is the only value
        /// that CopyFrom leaves alone.
        /// </summary>
        private bool _copyPurpose;
        private ChromatogramPurpose _purpose;
        private bool _copyOperator;
        private string _operator;
        private bool _copySampleName;
        private string _sampleName;
        private bool _copySamplingPlace;
        private string _samplingPlace;
        private bool _copyVolume;
        private DeltaValue _volume;
        private bool _copyGradLevel;
        /// <summary>
        /// A single level value, not tied to a chromatogram name the way the GradLevel objects in
        /// GroupProcessSettings are.
        /// </summary>
        private int _gradLevel;

        public GroupProcessSettingsPassportCopy() {
            // Starts non-null because Clone reads Volume.Value and Volume.Delta without a check.
            Volume = new DeltaValue();
        }
        /// <summary>
        /// Делать копирование назначения
        /// </summary>
        public bool CopyPurpose {
            get {
                return _copyPurpose;
            }
            // Each setter assigns unconditionally and raises PropertyChanged even when the value
            // has not changed.
            set {
                _copyPurpose = value;
                OnPropertyChanged("CopyPurpose");
            }
        }
        /// <summary>
        /// Скопированное назначение
        /// </summary>
        public ChromatogramPurpose Purpose {
            get {
                return _purpose;
            }
            set {
                _purpose = value;
                OnPropertyChanged("Purpose");
            }
        }
        /// <summary>
        /// Делать копировани лоператора
        /// </summary>
        public bool CopyOperator {
            get {
                return _copyOperator;
            }
            set {
                _copyOperator = value;
                OnPropertyChanged("CopyOperator");
            }
        }
        /// <summary>
        /// Скопированный оператор
        /// </summary>
        public string Operator {
            get {
                return _operator;
            }
            set {
                _operator = value;
                OnPropertyChanged("Operator");
            }
        }
        /// <summary>
        /// Делать копирование имени образца
        /// </summary>
        public bool CopySampleName {
            get {
                return _copySampleName;
            }
            set {
                _copySampleName = value;
                OnPropertyChanged("CopySampleName");
            }
        }
        /// <summary>
        /// Скопированное имя образца
        /// </summary>
        public string SampleName {
            get {
                return _sampleName;
            }
            set {
                _sampleName = value;
                OnPropertyChanged("SampleName");
            }
        }
        /// <summary>
        /// Делать копирование места отбора
        /// </summary>
        public bool CopySamplingPlace {
            get {
                return _copySamplingPlace;
            }
            set {
                _copySamplingPlace = value;
                OnPropertyChanged("CopySamplingPlace");
            }
        }
        /// <summary>
        /// Скопированное место отбора
        /// </summary>
        public string SamplingPlace {
            get {
                return _samplingPlace;
            }
            set {
                _samplingPlace = value;
                OnPropertyChanged("SamplingPlace");
            }
        }
        /// <summary>
        /// Делать копирование объёма дозы
        /// </summary>
        public bool CopyVolume {
            get {
                return _copyVolume;
            }
            set {
                _copyVolume = value;
                OnPropertyChanged("CopyVolume");
            }
        }
        /// <summary>
        /// Скопированный объём дозы
        /// </summary>
        public DeltaValue Volume {
            get {
                return _volume;
            }
            set {
                _volume = value;
                OnPropertyChanged("Volume");
            }
        }
        /// <summary>
        /// Делать копирование градуировочного уровня
        /// </summary>
        public bool CopyGradLevel {
            get {
                return _copyGradLevel;
            }
            set {
                _copyGradLevel = value;
                OnPropertyChanged("CopyGradLevel");
            }
        }
        /// <summary>
        /// Скопированный градуировочный уровень
        /// </summary>
        public int GradLevel {
            get {
                return _gradLevel;
            }
            set {
                _gradLevel = value;
                OnPropertyChanged("GradLevel");
            }
        }
        /// <summary>
        /// Копирует все настроенные поля
        /// </summary>
        /// <param name="inf"> Паспорт </param>
        public void CopyFrom(IChromatogramInfo inf) {
            // Values are copied whatever the Copy flags say, and the flags themselves stay
            // unchanged. Each assignment goes through its setter, so five PropertyChanged
            // notifications follow.
            Purpose = inf.Purpose;
            Operator = inf.OperatorName;
            SampleName = inf.SampleName;
            // The passport volume is cast to DeltaValue, so this throws if the passport holds a
            // value that cannot be cast to it.
            Volume = (DeltaValue)inf.Volume;
            SamplingPlace = inf.SamplingPlace;
        }
        /// <summary>
        /// Любое поле выбрано для копирования
        /// </summary>
        /// <returns></returns>
        public bool GetIsAnyFieldSelected() {
            // Returns false only when all six flags are clear. A set flag counts even if its
            // paired value is empty or zero.
            return CopyPurpose || CopyOperator || CopySampleName || CopySamplingPlace || CopyVolume || CopyGradLevel;
        }
        /// <summary>
        /// Клонирует объект
        /// </summary>
        public object Clone() {
            // MemberwiseClone copies the flags, strings, purpose and level as they are, but would
            // leave both objects holding one DeltaValue.
            var newObj = (GroupProcessSettingsPassportCopy)MemberwiseClone();
            // A fresh DeltaValue with the same Value and Delta lets the copy's volume change
            // without touching the original. This line throws if Volume was set to null.
            newObj.Volume = new DeltaValue() { Value = Volume.Value, Delta = Volume.Delta };
            return newObj;
        }
    }
}
