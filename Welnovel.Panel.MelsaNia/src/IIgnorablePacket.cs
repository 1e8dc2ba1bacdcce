using System.ComponentModel;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// Описывает пакет, который может быть проигнорирован
    /// </summary>
    public interface IIgnorablePacket : IPacket, INotifyPropertyChanged, IBinarySerializable
    {
        /// <summary>
        /// When true, the packet is meant to be skipped during processing.
        /// </summary>
        bool Ignore { get; set; }
    }
}
