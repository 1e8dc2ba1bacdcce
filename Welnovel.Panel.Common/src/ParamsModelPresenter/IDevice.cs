using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    /// <summary>
    /// A part of the instrument: the packets it registers with the serializer and the params it
    /// shows.
    /// </summary>
    public interface IDevice<T> : IDisposable
    {
        IEnumerable<IPacket<T>> Packets { get; }
        FlatParams<T> FlatParams { get; }
    }

    public interface INamedDevice<T> : IDevice<T>
    {
        string Id { get; }
        int Number { get; }
    }

    /// <summary>
    /// A device that sends a part of the method (mode).
    /// </summary>
    public interface IModeDevice<T> : IDevice<T>
    {
        IEnumerable<IPacket<T>> TransferMode();
    }

    /// <summary>
    /// A device that fills its configuration packets before the config is sent.
    /// </summary>
    public interface IConfigDevice
    {
        void TransferConfig();
    }
}
