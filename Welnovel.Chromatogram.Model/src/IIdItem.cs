namespace Welnovel.Chromatogram.Model
{
    /// <summary>Элемент коллекции с уникальным ID</summary>
    public interface IIdItem
    {
        /// <summary>Уникальный идентификатор</summary>
        string Id { get; }
    }
}
