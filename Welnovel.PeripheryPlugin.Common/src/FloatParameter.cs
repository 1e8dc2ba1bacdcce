using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Single.
    /// </summary>
    public class FloatParameter : CadrParameter<float>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public FloatParameter(Enum id) : base(id, 4) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public FloatParameter(int id) : base(id, 4) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override float ConvertToValue(byte[] ar, int position)
        {
            // Reads 4 bytes as an IEEE single in the host byte order.
            return BitConverter.ToSingle(ar, position);
        }

        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(float value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
