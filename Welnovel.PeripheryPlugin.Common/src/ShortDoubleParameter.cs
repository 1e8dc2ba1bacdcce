using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Int16, при получении значения преобразованный в Double.
    /// </summary>
    public class ShortDoubleParameter : CadrParameter<Double>
    {
        /// <summary>
        /// The wire value is the double times this multiplier; with multiplier 10, 12.3 is sent as
        /// 123.
        /// </summary>
        private double _mult = 1;
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="multiplier">Множитель для отображения дробной части числа</param>
        public ShortDoubleParameter(int id, double multiplier) : base(id, 2) { _mult = multiplier; }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="multiplier">Множитель для отображения дробной части числа</param>
        public ShortDoubleParameter(Enum id, double multiplier) : base(id, 2) { _mult = multiplier; }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override Double ConvertToValue(byte[] ar, int position)
        {
            // A zero multiplier would divide by zero and give infinity or NaN.
            return BitConverter.ToInt16(ar, position) / _mult;
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(double value)
        {
            // Rounds half away from zero, e.g. 1.25 with multiplier 10 gives 12.5 and sends 13; a
            // product outside the Int16 range does not fit the cast.
            return BitConverter.GetBytes((Int16)Math.Round(value * _mult, MidpointRounding.AwayFromZero));
        }
    }
}
