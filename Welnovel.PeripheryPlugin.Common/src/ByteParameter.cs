using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Byte.
    /// </summary>
    public class ByteParameter : CadrParameter<Byte>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteParameter(Enum id) : base(id, 1) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteParameter(int id) : base(id, 1) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override Byte ConvertToValue(byte[] ar, int position)
        {
            // Reads the single byte at the parameter's offset unchanged.
            return ar[position];
        }
        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(Byte value)
        {
            // Writes exactly one byte, matching Size 1.
            return new[] { value };
        }
    }
}
