/*
 * Holds the descriptive data of an analysed sample: its name, where and when it was taken, the
 * dilution factor, and the volume with its unit. Every setter goes through the inherited
 * SetProperty. Several setters normalise the value first: the date loses a Local kind, the
 * dilution stays positive, and the volume is never left null.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Характеристики образца
    /// </summary>
    [DataContract]
    [Serializable]
    public class ChromatogramSample : Item
    {
        #region Properties

        #region Name

        internal const string NameProp = "Name";
        [DataMember]
        string _name;

        /// <summary>
        /// Имя образца
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NameProp); }
        }

        #endregion

        #region Samplig place

        internal const string SamplingPlaceProp = "SamplingPlace";
        [DataMember]
        string _samplingPlace;

        /// <summary>
        /// Место отбора пробы
        /// </summary>
        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set { SetProperty(ref _samplingPlace, value, SamplingPlaceProp); }
        }

        #endregion

        #region Samplig date

        internal const string SamplingDateProp = "SamplingDate";
        [DataMember]
        DateTime _samplingDate;

        /// <summary>
        /// Дата отбора пробы
        /// </summary>
        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            // A Local value is relabelled Unspecified with the same clock reading; it is not
            // converted to UTC. For example, 14:30 Local is stored as 14:30 Unspecified, and Utc
            // or Unspecified values pass through unchanged.
            set { SetProperty(ref _samplingDate, value.Kind == DateTimeKind.Local ? DateTime.SpecifyKind(value, DateTimeKind.Unspecified) : value, SamplingDateProp); }
        }

        #endregion

        #region Dilution

        internal const string DilutionProp = "Dilution";
        [DataMember]
        double _dilution = 1;
        
        /// <summary>
        /// Коэффицент разбавления
        /// </summary>
        public double Dilution
        {
            get { return _dilution; }
            // Zero, negative numbers and NaN all fail the > 0 test and are stored as 1; for
            // example, setting -2 stores 1.
            set { SetProperty(ref _dilution, value > 0 ? value : 1, DilutionProp); }
        }

        #endregion

        #region Volume 

        internal const string VolumeProp = "Volume";
        [DataMember]
        DeltaValue _volume;

        /// <summary>
        /// Объем пробы
        /// </summary>
        public DeltaValue Volume
        {
            // Both the first read and a null assignment produce a DeltaValue whose Value is 1, so
            // a volume is always available.
            get { return _volume ?? (_volume = SetProperty(new DeltaValue() { Value = 1 })); }
            set { SetProperty(ref _volume, (value ?? new DeltaValue() { Value = 1 }), VolumeProp); }
        }

        internal const string VolumeUnitsProp = "VolumeUnits";
        [DataMember]
        string _volumeUnits;

        /// <summary>
        /// Единица измерения объема
        /// </summary>
        public string VolumeUnits
        {
            get { return _volumeUnits; }
            set { SetProperty(ref _volumeUnits, value, VolumeUnitsProp); }
        }

        #endregion

        #region Vial

        internal const string VialProp = "Vial";
        [DataMember]
        string _vial;

        /// <summary>
        /// Имя колбы, из которой производился отбор пробы
        /// </summary>
        [Obsolete]
        public string Vial
        {
            get { return _vial; }
            set { SetProperty(ref _vial, value, VialProp); }
        }

        #endregion

        #endregion

        public ChromatogramSample()
        {
            // This assignment goes through the setter, so the Local-kind DateTime.Now ends up
            // stored with Unspecified kind.
            SamplingDate = DateTime.Now;
        }
    }
}
