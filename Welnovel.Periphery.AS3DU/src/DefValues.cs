/*
 * Holds a shared default speed constant of 300 for this device.
 */
namespace Welnovel.Periphery.AS3DU
{
    public static class DefValues
    { 
        public const int DefSpeed = 300;
    }
}
