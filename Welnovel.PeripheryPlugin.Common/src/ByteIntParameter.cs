using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Byte, при получении значения преобразуемый к Int.
    /// </summary>
    public class ByteIntParameter : CadrParameter<Int32>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteIntParameter(Enum id) : base(id, 1) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteIntParameter(int id) : base(id, 1) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override Int32 ConvertToValue(byte[] ar, int position)
        {
            // Reads an unsigned byte, so the result is always 0 to 255.
            return ar[position];
        }
        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(Int32 value)
        {
            // Only the low byte is kept, e.g. 300 is sent as 44 and -1 as 255.
            return new[] {(byte)value};
        }
    }
}
