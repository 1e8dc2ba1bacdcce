using System;
using System.Globalization;
using System.IO;


namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Class for memory stream
    /// </summary>
    public abstract class StreamWrapper
    {
        /// <summary>
        /// Memory stream
        /// </summary>
        protected Stream Stream;

        /// <summary>
        /// Работа как строка
        /// </summary>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="length">Длина строки</param>
        public abstract void AsString(Func<string> get, Action<string> set, int length);
        /// <summary>
        /// Работа как 16 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public abstract void AsUInt16<T>(Func<T> get, Action<T> set);
        /// <summary>
        /// Работа как 32 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public abstract void AsUInt32<T>(Func<T> get, Action<T> set);
        /// <summary>
        /// Работа как 4 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public abstract void AsFloat32<T>(Func<T> get, Action<T> set, float coeff);
        /// <summary>
        /// Работа как 2 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public abstract void AsFloat16<T>(Func<T> get, Action<T> set, float coeff);
        /// <summary>
        /// Работа как логическое значение - байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public abstract void AsBool<T>(Func<T> get, Action<T> set);
        /// <summary>
        /// Работа как перечисление - 2 байта
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public abstract void AsEnum<T>(Func<T> get, Action<T> set);
        /// <summary>
        /// Работа как 1 байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public abstract void AsByte<T>(Func<T> get, Action<T> set);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stream">Memory stream</param>
        protected StreamWrapper(Stream stream)
        {
            // Both wrappers share one interface so a single description of fields both reads and
            // writes them.
            Stream = stream;
        }

        /// <summary>
        /// Move to device address
        /// </summary>
        /// <param name="address">Address</param>
        /// <param name="offset">Offset</param>
        public void MoveToAddress(ushort address, ushort offset = 0)
        {
            // Field methods act at the current stream position, so call this before a field block.
            StreamHelper.SetAddress(Stream, address, offset);
        }
    }

    /// <summary>
    /// Content reader wrapper
    /// </summary>
    public class ReadWrapper : StreamWrapper
    {
        #region Overrides of StreamWrapper

        /// <summary>
        /// Работа как строка
        /// </summary>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="length">Длина строки</param>
        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            set(StreamHelper.ReadString(Stream, length));
        }

        /// <summary>
        /// Работа как 16 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadUShort(Stream), typeof(T)));
        }

        /// <summary>
        /// Работа как 32 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadUInt32(Stream), typeof(T)));
        }

        /// <summary>
        /// Работа как 4 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadFloat32(Stream, coeff), typeof(T)));
        }

        /// <summary>
        /// Работа как 2 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadFloat16(Stream, coeff), typeof(T)));
        }

        /// <summary>
        /// Работа как логическое значение - байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(StreamHelper.ReadBool(Stream), typeof(T)));
        }

        /// <summary>
        /// Работа как перечисление - 2 байта
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            set((T)Enum.Parse(typeof(T), StreamHelper.ReadUShort(Stream).ToString(CultureInfo.InvariantCulture), true));
        }

        /// <summary>
        /// Работа как 1 байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            set((T)Convert.ChangeType(Stream.ReadByte(), typeof(T)));
        }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stream">Memory stream</param>
        public ReadWrapper(Stream stream) : base(stream)
        { }
    }

    /// <summary>
    /// Content writer wrapper
    /// </summary>
    public class WriteWrapper : StreamWrapper
    {
        #region Overrides of StreamWrapper

        /// <summary>
        /// Работа как строка
        /// </summary>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="length">Длина строки</param>
        public override void AsString(Func<string> get, Action<string> set, int length)
        {
            // Writers only call get and readers only call set, so each field can be described once
            // for both directions.
            StreamHelper.WriteString(Stream, length, get());
        }

        /// <summary>
        /// Работа как 16 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsUInt16<T>(Func<T> get, Action<T> set)
        {
            // Convert throws OverflowException for values outside 0..65535.
            StreamHelper.WriteUShort(Stream, Convert.ToUInt16(get()));
        }

        /// <summary>
        /// Работа как 32 битное беззнаковое целое число
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsUInt32<T>(Func<T> get, Action<T> set)
        {
            // Convert throws for negative values or values above uint range.
            StreamHelper.WriteUInt32(Stream, Convert.ToUInt32(get()));
        }

        /// <summary>
        /// Работа как 4 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public override void AsFloat32<T>(Func<T> get, Action<T> set, float coeff)
        {
            // The coefficient is passed to StreamHelper alongside the value.
            StreamHelper.WriteFloat32(Stream, Convert.ToSingle(get()), coeff);
        }

        /// <summary>
        /// Работа как 2 байтное число с плавающей точкой
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        /// <param name="coeff">Коэффицент</param>
        public override void AsFloat16<T>(Func<T> get, Action<T> set, float coeff)
        {
            // Same scaling scheme as AsFloat32 but in two bytes.
            StreamHelper.WriteFloat16(Stream, Convert.ToSingle(get()), coeff);
        }

        /// <summary>
        /// Работа как логическое значение - байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsBool<T>(Func<T> get, Action<T> set)
        {
            // Boolean is written as one byte by StreamHelper.
            StreamHelper.WriteBool(Stream, Convert.ToBoolean(get()));
        }

        /// <summary>
        /// Работа как перечисление - 2 байта
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsEnum<T>(Func<T> get, Action<T> set)
        {
            // Enums go out as two bytes, matching the reader's ushort parse.
            StreamHelper.WriteUShort(Stream, Convert.ToUInt16(get()));
        }

        /// <summary>
        /// Работа как 1 байт
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="get">Getter function</param>
        /// <param name="set">Setter function</param>
        public override void AsByte<T>(Func<T> get, Action<T> set)
        {
            // Values outside 0..255 throw OverflowException.
            Stream.WriteByte(Convert.ToByte(get()));
        }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stream">Memory stream</param>
        public WriteWrapper(Stream stream) : base(stream)
        { }
    }


}
