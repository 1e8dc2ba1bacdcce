using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Int16, при получении значения преобразуемый к целевому типу, являющимся перечислением.
    /// </summary>
    public class ShortEnumParameter<T> : CadrParameter<T>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ShortEnumParameter(Enum id) : base(id, 2) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ShortEnumParameter(int id) : base(id, 2) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override T ConvertToValue(byte[] ar, int position)
        {
            // The short is widened to int before boxing, so T must be an int-backed enum.
            return (T)(object)(int)BitConverter.ToInt16(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(T value)
        {
            // The value is unboxed as int and then truncated to 16 bits, so values outside the
            // Int16 range wrap.
            return BitConverter.GetBytes((Int16)(int)(object)value);
        }
    }
}
