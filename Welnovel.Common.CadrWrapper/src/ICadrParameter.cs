namespace Welnovel.Common.CadrWrapper
{
    /// <summary>
    /// A field of a binary frame: its byte size and its offset in the frame array.
    /// </summary>
    public interface ICadrParameter : IParameter
    {
        /// <summary>
        /// Размер переменной кадра
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Позиция переменной в массиве кадра
        /// </summary>
        int Position { get; set; }

        /// <summary>
        /// Инициализация переменной
        /// </summary>
        /// <param name="position">Позиция (смещение) переменной в массиве кадра</param>
        /// <param name="ar">Массив кадра</param>
        void Init(int position, byte[] ar);
    }

    /// <summary>
    /// Typed access to the same value that ObjectValue exposes.
    /// </summary>
    public interface ICadrParameter<T> : ICadrParameter
    {
        /// <summary>
        /// Значение параметра
        /// </summary>
        T Value { get; set; }
    }
}
