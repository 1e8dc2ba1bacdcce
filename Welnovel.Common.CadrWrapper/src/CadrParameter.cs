using System;

namespace Welnovel.Common.CadrWrapper
{
    /// <summary>
    /// Typed field bound to a shared frame array at a fixed offset; reads and writes go straight to
    /// the array with no cached value.
    /// </summary>
    public abstract class CadrParameter<T> : ICadrParameter<T>
    {
        /// <summary>
        /// Null until Init is called; Value and ObjectValue fail before then.
        /// </summary>
        byte[] _ar = null;

        //////////////////////////////////////////// PROPERTIES ////////////////////////////////////////////
        /// <summary>
        /// Идентификатор переменной кадра.
        /// По умолчанию преоразуется к целому
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Значение переменной кадра как object
        /// </summary>
        public virtual object ObjectValue
        {
            get { return Value; }
            // Enum targets go through Enum.ToObject, which needs an integral or enum source; other
            // types use Convert.ChangeType, which needs an IConvertible value.
            set { Value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), value) : (T)Convert.ChangeType(value, typeof(T)); }
        }

        /// <summary>
        /// Размер переменной кадра (в байтах)
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// Позиция переменной в массиве кадра (в байтах)
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Значение переменной кадра
        /// </summary>
        public virtual T Value 
        {
            get { return GetValue(_ar); }
            set { SetValue(value, _ar); }
        }

        //////////////////////////////////////////// METHODS ////////////////////////////////////////////

        protected CadrParameter(Enum id, int size)
        {
            // Unboxing as int works only for enums whose underlying type is int; other enum types
            // throw.
            Id = (int)(object)id;
            Size = size;
        }

        protected CadrParameter(int id, int size)
        {
            Id = id;
            Size = size;
        }

        /// <summary>
        /// Конвертация массива байт в значение переменной
        /// </summary>
        /// <param name="ar">Массив байт</param>
        /// <param name="position">Позиция (смещение) переменной в массиве</param>
        /// <returns></returns>
        protected abstract T ConvertToValue(byte[] ar, int position);

        /// <summary>
        /// Конвертация значение переменной в массив байт
        /// </summary>
        /// <param name="value">Значение переменной</param>
        /// <returns></returns>
        protected abstract byte[] ConvertValueToArray(T value);

        public void Init(int position, byte[] ar)
        {
            Position = position;
            this._ar = ar;
        }

        /// <summary>
        /// Makes the field standalone with its own Size-byte buffer at offset 0, detached from any
        /// frame.
        /// </summary>
        public CadrParameter<T> Init()
        {
            Position = 0;
            _ar = new byte[Size];
            return this;
        }

        public T GetValue()
        {
            return GetValue(_ar);
        }

        /// <summary>
        /// Получает значение переменной из указанного массива по установленному смещению
        /// </summary>
        /// <param name="ar">Массив</param>
        /// <returns></returns>
        public T GetValue(byte[] ar)
        {
            return GetValue(ar, Position);
        }

        /// <summary>
        /// Получает значение переменной из указанного массива по заданному смещению
        /// </summary>
        /// <param name="ar">Массив</param>
        /// <param name="position">Смещение в массиве</param>
        /// <returns></returns>
        public T GetValue(byte[] ar, int position)
        {
            return ConvertToValue(ar, position);
        }

        public void SetValue(T value)
        {
            SetValue(value, _ar);
        }
        
        /// <summary>
        /// Устанавливает значение переменной в указанный массив
        /// по указанному смещению (обычно смещение переменной в кадре)
        /// </summary>
        /// <param name="value">Значение переменной</param>
        /// <param name="ar">Массив</param>
        public void SetValue(T value, byte[] ar)
        {
            SetValue(value, ar, Position);
        }

        /// <summary>
        /// Устанавливает значение переменной в указанный массив
        /// по указанному смещению
        /// </summary>
        /// <param name="value">Значение переменной</param>
        /// <param name="ar">Массив</param>
        /// <param name="position">Смещение в массиве</param>
        public void SetValue(T value, byte[] ar, int position)
        {
            // Converted bytes are truncated or zero-filled to exactly Size before copying.
            byte[] par = ConvertValueToArray(value);
            if (par.Length != Size)
                Array.Resize(ref par, Size);
            // Throws when the array is shorter than position plus Size; nothing is written in that
            // case.
            par.CopyTo(ar, position);
        }
    }
}
