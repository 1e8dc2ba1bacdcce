/*
 * Enumerates AS device kinds; ASHigh is an alias of AS3D, so both share the value 4.
 */
namespace Welnovel.PeripheryPlugin.Common
{
    public enum ASType
    {
        Undefined = 0,
        AS2M,
        ASHigh = AS3D,
        ASLow_2 = 3,
        AS3D = 4,
        AS2M18,
        AS3DHS = 10,
        AS3DU,
        ASSPME = 12,
        CapperDecapper = 13,
        TDS = 20,
        AS2M24 = 129
    }
}
