/*
 * Declares shared transport kinds, exception codes and event delegate signatures. ModBusException
 * members take values in declaration order, so None is 0 and MemoryParityError is 8; the two
 * read/write delegates share one signature.
 */
namespace Welnovel.ModBus
{
    public enum ModBusType
    {
        Tcp,
        Rtu,
        Unknown
    }

    public delegate void ModBusWriteSingleEventHandler(object sender, ModBusReadWriteEventArgs e);

    public delegate void ModBusReadWriteEventHandler(object sender, ModBusReadWriteEventArgs e);

    public enum ModBusException
    {
        None,
        Illegalfunction,
        IllegalDataAddress,
        IllegalDataValue,
        DeviceFailure,
        Acknowledge,
        SlaveDeviceBusy,
        NegativeAcknowledge,
        MemoryParityError
    }

    public delegate void ConnectionReceivePacketEventHandler(object sender, ConnectionReceivePacketEventArgs eventArgs);
}
