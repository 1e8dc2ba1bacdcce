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
            // The byte is boxed and cast straight to T, so T must be byte-backed; an int-backed
            // enum throws InvalidCastException here.
            return (T)(object)ar[position];
        }
        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(T value)
        {
            // Writing unboxes the value as int, so here T must be int-backed, unlike the read
            // path.
            return new[] { (byte)(int)(object)value };
        }
    }
}
