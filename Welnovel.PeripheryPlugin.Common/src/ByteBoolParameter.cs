using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Byte, при получении значения преобразованный в Boolean.
    /// </summary>
    public class ByteBoolParameter : CadrParameter<bool>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteBoolParameter(Enum id) : base(id, 1) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteBoolParameter(int id) : base(id, 1) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override bool ConvertToValue(byte[] ar, int position)
        {
            // Any non-zero byte is read as true.
            return ar[position] == 0 ? false : true;
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(bool value)
        {
            // True is always written as 1, so a value other than 0 or 1 read from the device does
            // not survive a round trip.
            return new[] { value ? (byte)1 : (byte)0 };
        }
    }
}
