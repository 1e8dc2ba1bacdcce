using System;
using System.Collections.Generic;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// An instrument driver plugin, found by PluginFactory among the program folder's assemblies.
    /// </summary>
    public interface IPlugin : IPluginMetadata
    {
        string Name { get; }
        string Description { get; }
        IEnumerable<ConnectionType> SupportedConnectionTypes { get; }
        DeviceType DeviceType { get; }
        InstrumentCategory InstrumentCategory { get; }
        string PluginIcon { get; }
        string PluginSvg { get; }
        string DefaultConnectionParameters { get; }
        IInstrument GetInstrument();
    }

    /// <summary>
    /// A plugin that can look for its instruments on the network or the serial ports.
    /// </summary>
    public interface IPluginSearch
    {
        void Search(Action<ConnectionParameters> findedAction);
    }

    /// <summary>
    /// Names several spellings of one link kind: the aliases carry the same value, so a value set
    /// under one name is read under the other.
    /// </summary>
    public enum ConnectionType
    {
        Tcp = 0,
        TCP = Tcp,
        Ethernet = Tcp,
        Eth = Tcp,
        Lan = Tcp,
        Net = Tcp,
        NetworkTcp = Tcp,
        NetSocket = Tcp,
        Com = 1,
        COM = Com,
        Serial = Com,
        SerialPort = Com,
        UsbRs232 = Com,
        Usb = Com,
        Udp = 2,
        Virtual = 3,
        Moxa = Tcp
    }

    [Flags]
    public enum DeviceType
    {
        None = 0,
        GC = 1,
        Gc = GC,
        LC = 2,
        Lc = LC,
        MSD = 4,
        Msd = MSD,
        VC = 8,
        Vc = VC,
        Pm3As01 = 16,
        Pm3As02 = 32,
        Pm3As03 = 64,
        Pm3Ag01 = 128,
        Pm3Mini = 256,
        Pm3 = GC | LC | MSD | VC,
        Instrument = 512,
        Chromatograph = 1024,
        MelsaNia = 2048,
        Moxa = 4096,
        All = 0xFFFF
    }

    public enum InstrumentCategory
    {
        Gc,
        GC = Gc,
        Portable
    }
}

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// A plugin with a picture of its device.
    /// </summary>
    public interface IDevicePlugin
    {
        string PluginSvg { get; }
    }
}
