using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа Byte, при получении значения преобразуемый к целевому типу, являющимся перечислением.
    /// </summary>
    public class ByteEnumParameter<T> : CadrParameter<T>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteEnumParameter(Enum id) : base(id, 1) { }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        public ByteEnumParameter(int id) : base(id, 1) { }

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected override T ConvertToValue(byte[] ar, int position)
        {
            // The byte is converted to T via Enum.ToObject, so any underlying enum type is
            // accepted.
            return (T)Enum.ToObject(typeof(T), ar[position]);
        }
        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(T value)
        {
            // Writing converts the value to int, so any underlying enum type is accepted, as on the
            // read path.
            return new[] { (byte)Convert.ToInt32(value) };
        }
    }
}
