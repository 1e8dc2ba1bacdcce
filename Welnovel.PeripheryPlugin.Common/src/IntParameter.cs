using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Int32.
    /// </summary>
    public class IntParameter : CadrParameter<Int32>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public IntParameter(Enum id) : base(id, 4) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public IntParameter(int id) : base(id, 4) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override Int32 ConvertToValue(byte[] ar, int position)
        {
            // Reads 4 bytes in the host byte order.
            return BitConverter.ToInt32(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(Int32 value)
        {
            // Produces 4 bytes in the host byte order.
            return BitConverter.GetBytes(value);
        }
    }
}
