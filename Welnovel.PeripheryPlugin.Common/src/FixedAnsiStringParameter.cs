using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Параметр типа фиксированная строка в формате ANSI.
    /// </summary>
    public class FixedAnsiStringParameter : CadrParameter<String>
    {
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="size">Размер в байтах</param>
        public FixedAnsiStringParameter(Enum id, int size) : base(id, size)
        {
        }
        /// <summary>
        /// Создать объект.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="size">Размер в байтах</param>
        public FixedAnsiStringParameter(int id, int size) : base(id, size)
        {
        }

        /// <summary>
        /// Преобразовать массив байт в строку.
        /// </summary>
        protected override String ConvertToValue(byte[] ar, int position)
        {
            // Always reads exactly Size bytes; trailing zero padding stays in the returned string
            // as null characters.
            return System.Text.Encoding.ASCII.GetString(ar, position, Size);
        }

        /// <summary>
        /// Преобразовать строку в массив байт.
        /// </summary>
        protected override byte[] ConvertValueToArray(string value)
        {
            // Characters outside ASCII are encoded by Encoding.ASCII as '?'.
            byte[] r = System.Text.Encoding.ASCII.GetBytes(value);
            int index = r.Length;
            // A longer string is cut to Size bytes, a shorter one is padded with zero bytes, e.g.
            // "AB" with Size 4 becomes 41 42 00 00.
            if (index != Size)
                Array.Resize(ref r, Size);

            while (index < Size)
            {
                r[index] = 0;
                index++;
            }

            return r;
        }
    }
}
