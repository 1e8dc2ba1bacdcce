/*
 * Value kinds for property parameters: integers, floats, doubles, strings, dates and booleans.
 */
namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam
{
    public enum AnalyticParamValueType
    {
        Short,
        UShort,
        Int,
        UInt,
        Float,
        FloatInverse,
        Double,
        DoubleInverse,
        String,
        DateTime,
        Bool
    }
}
