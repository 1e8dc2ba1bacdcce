using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Значение с абсолютной погрешностью (Value ± Delta)</summary>
    [Serializable]
    [DataContract]
    public class DeltaValue : Item
    {
        internal const string ValueProp = "Value";
        [DataMember]
        private double _value;

        /// <summary>Значение</summary>
        public double Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, ValueProp); }
        }

        internal const string DeltaProp = "Delta";
        [DataMember]
        private double _delta;

        /// <summary>Абсолютная погрешность</summary>
        public double Delta
        {
            get { return _delta; }
            set { SetProperty(ref _delta, value, DeltaProp); }
        }

        /// <summary>Копия значения и погрешности</summary>
        public DeltaValue Clone()
        {
            return new DeltaValue { Value = Value, Delta = Delta };
        }

        /// <summary>Обнуляет погрешность, которая не является конечным числом</summary>
        public void VanishDelta()
        {
            // Finite deltas are left unchanged.
            if (double.IsNaN(Delta) || double.IsInfinity(Delta))
                Delta = 0;
        }

        /// <summary>Сумма значений; погрешности складываются квадратично</summary>
        public static DeltaValue Sum(IEnumerable<DeltaValue> values)
        {
            // Null items are skipped, so empty or all-null input gives 0 ± 0.
            var result = new DeltaValue();
            var variance = 0.0;
            foreach (var value in values.Where(v => v != null))
            {
                result.Value += value.Value;
                variance += value.Delta * value.Delta;
            }
            // Deltas of 3 and 4 give 5.
            result.Delta = Math.Sqrt(variance);
            return result;
        }

        /// <summary>
        /// A plain number converts with a Delta of 0.
        /// </summary>
        public static implicit operator DeltaValue(double value)
        {
            return new DeltaValue { Value = value };
        }

        public static DeltaValue operator +(DeltaValue a, DeltaValue b)
        {
            return new DeltaValue { Value = a.Value + b.Value, Delta = Math.Sqrt(a.Delta * a.Delta + b.Delta * b.Delta) };
        }

        public static DeltaValue operator -(DeltaValue a, DeltaValue b)
        {
            // Subtraction also adds the deltas in quadrature.
            return new DeltaValue { Value = a.Value - b.Value, Delta = Math.Sqrt(a.Delta * a.Delta + b.Delta * b.Delta) };
        }

        /// <summary>Произведение; относительные погрешности складываются квадратично</summary>
        public static DeltaValue operator *(DeltaValue a, DeltaValue b)
        {
            var value = a.Value * b.Value;
            // (2 ± 0.1) · (3 ± 0.2) = 6 ± √(0.3² + 0.4²) = 6 ± 0.5.
            return new DeltaValue { Value = value, Delta = Math.Sqrt(Square(a.Delta * b.Value) + Square(b.Delta * a.Value)) };
        }

        /// <summary>Частное; относительные погрешности складываются квадратично</summary>
        public static DeltaValue operator /(DeltaValue a, DeltaValue b)
        {
            var value = a.Value / b.Value;
            // A zero b.Value gives an infinite or NaN value and delta. (6 ± 0.3) / (2 ± 0.1) = 3 ±
            // 0.21.
            return new DeltaValue { Value = value, Delta = Math.Sqrt(Square(a.Delta / b.Value) + Square(value * b.Delta / b.Value)) };
        }

        private static double Square(double value)
        {
            return value * value;
        }

        public override string ToString()
        {
            // A zero delta prints the value alone. Formatting uses the current culture.
            return Delta == 0 ? Value.ToString() : Value + " ± " + Delta;
        }
    }
}
