/*
 * Exposes the instrument's connection, readiness and busy state together with method names and
 * mode counts, with change notification through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Welnovel.Panel.ModBus.Interfaces
{
    public interface IModBusInformer : INotifyPropertyChanged
    {
        bool IsConnected { get; }
        bool ReadyToWork { get; }
        bool IsTaskManagerBusy { get; }
        string[] Methods { get; }
        ushort[] ModeCounts { get; }
    }
}
