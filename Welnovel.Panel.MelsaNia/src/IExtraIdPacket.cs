/*
 * A serializable packet that can pick a packet from candidates using a wrapper, and can test
 * itself against another packet.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// Пакет, который содержит дополнительное вложенные пакеты
    /// </summary>
    public interface IExtraIdPacket : IPacket, INotifyPropertyChanged, IBinarySerializable
    {
        IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper);
        bool IsEqualsWith(IPacket packet);
    }
}
