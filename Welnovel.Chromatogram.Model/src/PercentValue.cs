using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Значение с допуском в процентах</summary>
    [Serializable]
    [DataContract]
    public class PercentValue : Item
    {
        internal const string ValueProp = "Value";
        /// <summary>
        /// Serialized under the field name _value, so renaming the field changes how stored data is
        /// read.
        /// </summary>
        [DataMember]
        private double? _value;

        /// <summary>Значение; null - не задано</summary>
        public double? Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValueProp); }
        }

        internal const string PercentProp = "Percent";
        [DataMember]
        private double _percent;

        /// <summary>Допуск в процентах</summary>
        public double Percent
        {
            get { return _percent; }
            set { SetProperty(ref _percent, value, PercentProp); }
        }

        public override string ToString()
        {
            // A null Value prints as nothing: null with Percent 5 gives " ± 5%".
            return Value + " ± " + Percent + "%";
        }
    }
}
