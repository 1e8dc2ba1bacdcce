/*
 * Float or double encoding, each plain or with the inverse flag.
 */
namespace Welnovel.Analytic.ModBus.ModBusParams.ComponentParam
{
    public enum ComponentParamValueType
    {
        Float,
        FloatInverse,
        Double,
        DoubleInverse
    }
}
