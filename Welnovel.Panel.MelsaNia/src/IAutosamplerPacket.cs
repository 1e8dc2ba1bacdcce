using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// Интерфейс пакета который содержит в себе автосамплер 
    /// </summary>
    public interface IAutosamplerPacket
    {
        /// <summary>
        /// Identifies which autosampler the packet refers to.
        /// </summary>
        AutoSamplerNumber Autosampler { get; }
    }
}
