/*
 * Lists four floating-point kinds: Float and Double, each with an Inverse variant.
 */
namespace Welnovel.ModBus.Slave
{
    public enum FloatingPointParamType
    {
        Float,
        FloatInverse,
        Double,
        DoubleInverse
    }
}
