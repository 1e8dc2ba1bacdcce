namespace Welnovel.Common.CadrWrapper
{
    /// <summary>
    /// Value matched across collections by Id alone; Id 0 never matches in Cadr.Find.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// Уникальный идентификатор параметра
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Значение переменной как object
        /// </summary>
        object ObjectValue { get; set; }
    }
}
