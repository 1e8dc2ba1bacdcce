/*
 * A mass-spectrometric identification attached to a peak. It holds a mass, an intensity kept as a
 * DeltaValue, and the IsWrong flag.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Масс-спектрометрическое обнаружение пика</summary>
    [Serializable]
    [DataContract]
    public class MsdIdentification : Item
    {
        [DataMember]
        private double _mass;

        /// <summary>Масса</summary>
        public double Mass
        {
            get { return _mass; }
            set { SetProperty(ref _mass, value, "Mass"); }
        }
        
        [DataMember]
        private DeltaValue _intensity;
        
        /// <summary>Интенсивность пика</summary>
        public DeltaValue Intensity
        {
            // Never returns null: the intensity is created on first read with Delta 10 and adopted
            // without notification, and assigning null stores a fresh default with Delta 10.
            get { return _intensity ?? (_intensity = SetProperty(new DeltaValue() { Delta = 10 })); }
            set { SetProperty(ref _intensity, value ?? new DeltaValue() { Delta = 10 }, "Intensity"); }
        }

        [DataMember]
        private bool _isWrong;

        /// <summary>Это наверняка не то вещество, но нужно отметить: это оно. В отчётах обычно используется пометка звёздочкой</summary>
        public bool IsWrong      
        {
            get { return _isWrong; }
            set { SetProperty(ref _isWrong, value, "IsWrong"); }
        }           
    }
}
