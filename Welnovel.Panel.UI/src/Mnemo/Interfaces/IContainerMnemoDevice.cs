namespace Welnovel.Panel.UI.Mnemo.Interfaces
{
    /// <summary>
    /// Интерфейс, описывающий прибор-контейнер
    /// </summary>
    public interface IContainerMnemoDevice
    {
        /// <summary>
        /// Read-only, so callers can use the panel but never replace it.
        /// </summary>
        ChannelPanel Panel { get; }
    }
}
