using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Uint16.
    /// </summary>
    public class UShortParameter : CadrParameter<UInt16>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public UShortParameter(Enum id) : base(id, 2) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public UShortParameter(int id) : base(id, 2) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override UInt16 ConvertToValue(byte[] ar, int position)
        {
            // Uses the host byte order, like the other BitConverter-based parameters.
            return BitConverter.ToUInt16(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(UInt16 value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
