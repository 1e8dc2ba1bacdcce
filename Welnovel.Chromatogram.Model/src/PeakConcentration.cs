/*
 * Required concentration settings for a substance, built on DeltaValue: a multiplier, a purity in
 * percent, lower and upper limits, and a unit. Each setter raises a change notification under its
 * name constant.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Требуемое концентрация вещества</summary>
    [Serializable]
    [DataContract]
    public class PeakConcentration : DeltaValue
    {
        /// <summary>
        /// These internal constants let code in the assembly refer to the properties by the same
        /// strings that the change notifications use.
        /// </summary>
        internal const string MultiplierProp = "Multiplier";
        
        /// <summary>
        /// Defaults are 1 for Multiplier, 100 for Purity, 0 for MinLimit and positive infinity for
        /// MaxLimit, so a new instance has no upper limit. DataContractSerializer and binary
        /// formatting recreate objects without running field initializers, so members missing from
        /// stored data stay 0 or null.
        /// </summary>
        [DataMember]
        private double _multiplier = 1;

        /// <summary>Требуемое постоянный множитель при вычислении концентрации</summary>
        public double Multiplier
        {
            get { return _multiplier; }
            set { SetProperty(ref _multiplier, value, MultiplierProp); }
        }

        internal const string PurityProp = "Purity";
        
        [DataMember]
        private double _purity = 100;

        /// <summary>Требуемая чистота вещества в %</summary>
        public double Purity
        {
            get { return _purity; }
            set { SetProperty(ref _purity, value, PurityProp); }
        }

        internal const string MinLimitProp = "MinLimit";
        
        [DataMember]
        private double _minLimit;

        /// <summary>Требуемое минимально допустимое значение концентрации вещества</summary>
        public double MinLimit
        {
            get { return _minLimit; }
            set { SetProperty(ref _minLimit, value, MinLimitProp); }
        }

        internal const string MaxLimitProp = "MaxLimit";
        
        [DataMember]
        private double _maxLimit = double.PositiveInfinity;

        /// <summary>Требуемое максимально допустимое значение концентрации вещества</summary>
        public double MaxLimit
        {
            get { return _maxLimit; }
            set { SetProperty(ref _maxLimit, value, MaxLimitProp); }
        }

        internal const string UnitProp = "Unit";
        
        [DataMember]
        private string _unit;

        /// <summary>Требуемая единица измерения концентрации</summary>
        public string Unit
        {
            get { return _unit; }
            set { SetProperty(ref _unit, value, UnitProp); }
        }
    }
}
