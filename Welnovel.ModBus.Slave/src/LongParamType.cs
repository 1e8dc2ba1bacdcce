/*
 * Names a long value kind, Long, and its Inverse variant.
 */
namespace Welnovel.ModBus.Slave
{
    public enum LongParamType
    {
        Long,
        LongInverse
    }
}
