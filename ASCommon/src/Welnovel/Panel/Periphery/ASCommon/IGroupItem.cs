namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Интерфейс элемента в групповом виде.
    /// </summary>
    public interface IGroupItem {
        /// <summary>
        /// Имя элемента.
        /// </summary>
        string Name { get; }
    }
}
