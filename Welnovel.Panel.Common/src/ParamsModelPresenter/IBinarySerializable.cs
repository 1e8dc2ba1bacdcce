namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    /// <summary>
    /// Содержит методы для сохранения в стрим и чтения из стрима
    /// </summary>
    public interface IBinarySerializable
    {
        /// <summary>
        /// Сохранение/Чтение из стрима: the wrapper decides the direction (see Wrapper).
        /// </summary>
        void Serialize(Wrapper wrapper);
    }
}
