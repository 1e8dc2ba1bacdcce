using System;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Базовый класс для параметра кадра.
    /// </summary>
    /// <typeparam name="T">Целевой тип</typeparam>
    public abstract class CadrParameter<T> : ICadrParameter<T>
    {
        /// <summary>
        /// Идентификатор параметра.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Значение параметра.
        /// </summary>
        public virtual object ObjectValue
        {
            get
            {
                return Value;
            }
            set
            {
                // Enum targets go through Enum.ToObject, which needs an integral or enum source;
                // other types use Convert.ChangeType, which needs an IConvertible value.
                Value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), value) : (T)Convert.ChangeType(value, typeof(T));
            }
        }
        /// <summary>
        /// Размер параметра в байтах.
        /// </summary>
        public int Size { get; private set; }
        /// <summary>
        /// Позиция параметра.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// This array is shared with the owning Cadr, not copied, so reading Value always reflects
        /// the frame bytes.
        /// </summary>
        private byte[] _ar;
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="size">Размер параметра в байтах</param>
        protected CadrParameter(Enum id, int size)
        {
            // The enum must be int-backed, or this unboxing throws.
            Id = (int) (object) id;
            Size = size;
        }
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="id">Идентификатор параметра</param>
        /// <param name="size">Размер параметра в байтах</param>
        protected CadrParameter(int id, int size)
        {
            Id = id;
            Size = size;
        }
        /// <summary>
        /// Инициализировать параметр.
        /// </summary>
        /// <param name="position">Позиция параметра в массиве</param>
        /// <param name="ar">Массив параметром</param>
        public void Init(int position, byte[] ar)
        {
            Position = position;
            _ar = ar;
        }
        /// <summary>
        /// Инициализировать параметр.
        /// </summary>
        /// <returns>Объект текущего класса</returns>
        public CadrParameter<T> Init()
        {
            Position = 0;
            // Gives the parameter its own private buffer of Size bytes, for use outside a frame.
            _ar = new byte[Size];
            return this;
        }
        /// <summary>
        /// Получить значение из установленного массива.
        /// </summary>
        public virtual T Value { get { return GetValue(_ar); } set { SetValue(value, _ar); } }
        
        #region Получение и установка значений

        /// <summary>
        /// Преобразовать массив байт в значение.
        /// </summary>
        protected abstract T ConvertToValue(byte[] ar, int position);
        /// <summary>
        /// Преобразовать значение в массив байт.
        /// </summary>
        protected abstract byte[] ConvertValueToArray(T value);

        /// <summary>
        /// Получить значение из установленного массива.
        /// </summary>
        public T GetValue()
        {
            return GetValue(_ar);
        }
        /// <summary>
        /// Получить значение из заданного массива, применяется установленная позиция.
        /// </summary>
        public T GetValue(byte[] ar)
        {
            return GetValue(ar, Position);
        }
        /// <summary>
        /// Получить значение из установленного массива.
        /// </summary>
        public void SetValue(T value)
        {
            SetValue(value, _ar);
        }
        /// <summary>
        /// Получить значение из заданного массива, применяется установленная позиция.
        /// </summary>
        public void SetValue(T value, byte[] ar)
        {
            SetValue(value, ar, Position);
        }
        /// <summary>
        /// Получить значение из заданного массива и позиции.
        /// </summary>
        public T GetValue(byte[] ar, int position)
        {
            return ConvertToValue(ar, position);
        }
        /// <summary>
        /// Получить значение из заданного массива и позиции.
        /// </summary>
        public void SetValue(T value, byte[] ar, int position)
        {
            var data = ConvertValueToArray(value);
            // Data of the wrong length is cut or zero-padded to Size, so a value never writes past
            // its own slot.
            if (data.Length != Size)
                System.Array.Resize(ref data, Size);
            // Throws if position + Size goes past the end of the array, e.g. when the array is
            // still null or too short.
            data.CopyTo(ar, position);
        }
        #endregion
    }
}
