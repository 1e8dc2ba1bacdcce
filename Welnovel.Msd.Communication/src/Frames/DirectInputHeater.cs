/*
 * Byte heater kinds. Batch aliases MicroHeater at 0, and None is 2.
 */
namespace Welnovel.Msd.Communication.Frames
{
    public enum DirectInputHeater : byte
    {
        MicroHeater = 0,
        Coil,
        None,
        Batch = MicroHeater,
    }
}
