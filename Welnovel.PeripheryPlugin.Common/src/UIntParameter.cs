using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа UInt32.
    /// </summary>
    public class UIntParameter : CadrParameter<UInt32>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public UIntParameter(Enum id) : base(id, 4) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public UIntParameter(int id) : base(id, 4) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override UInt32 ConvertToValue(byte[] ar, int position)
        {
            // Reads 4 bytes as unsigned in the host byte order.
            return BitConverter.ToUInt32(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(UInt32 value)
        {
            // Produces 4 bytes in the host byte order.
            return BitConverter.GetBytes(value);
        }
    }
}
