/*
 * Contract for a disposable manager that exposes device–plugin pairs and raises an event when that
 * collection changes.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
    public interface IPeripheralDeviceManager : IDisposable
    {
        IList<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> Devices { get; }

        event Action<IPeripheralDeviceManager> DevicesCollectionChanged;
    }
}
