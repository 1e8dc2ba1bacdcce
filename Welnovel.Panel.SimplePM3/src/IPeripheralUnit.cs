using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3
{
    /// <summary>
    /// A periphery unit behind the instrument, as listed in Instrument.PeripheryUnits
    /// (implemented by PeripheralUnit).
    /// </summary>
    public interface IPeripheralUnit
    {
        Param DataParam { get; }

        byte[] ReadData();

        void WriteData(byte[] data);

        string DeviceName { get; set; }

        int StartChannel { get; }

        event Action<IPeripheralUnit, byte[]> DataReceived;
    }
}
