using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Int16.
    /// </summary>
    public class ShortParameter : CadrParameter<Int16>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ShortParameter(Enum id) : base(id, 2) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ShortParameter(int id) : base(id, 2) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override Int16 ConvertToValue(byte[] ar, int position)
        {
            // BitConverter uses the machine's byte order, so the frame layout follows the host
            // platform.
            return BitConverter.ToInt16(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(Int16 value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
