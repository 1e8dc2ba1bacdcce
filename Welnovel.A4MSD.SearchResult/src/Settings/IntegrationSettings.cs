/*
 * Holds the peak-integration parameters: minimum height, width, threshold, asymmetry, plateau,
 * base, and optional mass and time filter ranges. Each setter stores the value and raises a change
 * notification, so bound views follow edits. Fields carry short DataMember names for DataContract
 * serialization. MSDSearchResult's binary format writes most of these values through the
 * properties, but not MinHeight.
 */
using System;
using System.Runtime.Serialization;
using Welnovel.A4MSD.SearchResult.Common;

namespace Welnovel.A4MSD.SearchResult.Settings
{
    /// <summary>
    /// Only fields marked DataMember take part in DataContract serialization, and the property
    /// names play no part in it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IntegrationSettings:BasePropertyChanged
    {
        /// <summary>
        /// Минимальная высота пика на масс-спектре
        /// </summary>
        [DataMember(Name = "H")]
        private double _minHeight = 12000;

        /// <summary>
        /// Ширина полочки на масс-спектре
        /// </summary>
        [DataMember(Name = "W")]
        private double _width = 4;

        /// <summary>
        /// Порог для масс-спектра
        /// </summary>
        [DataMember(Name = "T")]
        private double _threshold = 5;

        /// <summary>
        /// Асимметрия для масс-спектра
        /// </summary>
        [DataMember(Name = "A")]
        private double _asymmetry = 0.7;
        
        /// <summary>
        /// Плато выше которорого уже не отслеживается пропадание пика для масс-спектра
        /// </summary>
        [DataMember(Name = "P")]
        private double _plateau = 2;

        /// <summary>
        /// Количество точек для отрисовки подложки масс-спектра
        /// </summary>
        [DataMember(Name = "B")]
        private double _base = 0.5;

        /// <summary>
        /// Not written by MSDSearchResult's binary format, so a result loaded from that format
        /// reports the initial 12000.
        /// </summary>
        public double MinHeight
        {
            get { return _minHeight; }
            set
            {
                // The setters here raise the notification even when the new value equals the old
                // one.
                _minHeight = value;
                OnPropertyChanged("MinHeight");
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value; 
                OnPropertyChanged("Width");
            }
        }

        public double Threshold
        {
            get { return _threshold; }
            set
            {
                _threshold = value; 
                OnPropertyChanged("Threshold");
            }
        }

        public double Asymmetry
        {
            get { return _asymmetry; }
            set
            { 
                _asymmetry = value; 
                OnPropertyChanged("Asymmetry");
            }
        }

        public double Plateau
        {
            get { return _plateau; }
            set
            {
                _plateau = value; 
                OnPropertyChanged("Plateau");
            }
        }

        public double Base
        {
            get { return _base; }
            set
            {
                _base = value; 
                OnPropertyChanged("Base");
            }
        }

        /// <summary>
        /// Пользуем фильтр по массам
        /// </summary>
        [DataMember(Name = "UM")]
        private bool _useMassFilter;

        /// <summary>
        /// Минимальная масса при фильтрации
        /// </summary>
        [DataMember(Name = "MinM")]
        private double _minMass;

        /// <summary>
        /// Максимальная масса при фильтрации
        /// </summary>
        [DataMember(Name="MaxM")]
        private double _maxMass;

        /// <summary>
        /// Использовать фильтр по времени
        /// </summary>
        [DataMember(Name="UT")]
        private bool _useTimeFilter;

        /// <summary>
        /// Минимальное время в минутах
        /// </summary>
        [DataMember(Name = "MinT")]
        private double _minTime;

        /// <summary>
        /// Максимальное время в минутах
        /// </summary>
        [DataMember(Name = "MaxT")]
        private double _maxTime;

        /// <summary>
        /// The mass and time ranges are stored whether or not their Use flags are set, and nothing
        /// here checks that the minimum is below the maximum.
        /// </summary>
        public bool UseMassFilter
        {
            get { return _useMassFilter; }
            set { _useMassFilter = value; OnPropertyChanged("UseMassFilter"); }
        }

        public double MinMass
        {
            get { return _minMass; }
            set{ _minMass = value; OnPropertyChanged("MinMass"); }
        }

        public double MaxMass
        {
            get { return _maxMass; }
            set { _maxMass = value; OnPropertyChanged("MaxMass"); }
        }

        public bool UseTimeFilter
        {
            get { return _useTimeFilter; }
            set { _useTimeFilter = value; OnPropertyChanged("UseTimeFilter"); }
        }

        /// <summary>
        /// Both time bounds default to 0 until set.
        /// </summary>
        public double MinTime
        {
            get { return _minTime; }
            set{ _minTime = value; OnPropertyChanged("MinTime"); }
        }

        public double MaxTime
        {
            get { return _maxTime; }
            set { _maxTime = value; OnPropertyChanged("MaxTime"); }
        }
    }
}
