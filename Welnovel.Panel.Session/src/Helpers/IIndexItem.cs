namespace Welnovel.Panel.Session.Helpers
{
    /// <summary>
    /// Элемент с индексом
    /// </summary>
    public interface IIndexItem
    {
        /// <summary>
        /// Индекс в контейнере
        /// </summary>
        int Index { get; set; }
    }
}
