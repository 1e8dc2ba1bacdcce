/*
 * Detector kinds are numbered 0 to 9, and None is 0x0F, outside that range.
 */
namespace Welnovel.Panel.PM2
{
    public enum AmplifierDetectors
    {
        FID = 0,
        NPD = 1,
        PID = 2,
        FPD = 3,
        ECD = 4,
        TCD = 5,
        ADC = 6,
        PDD = 7,
        CCD = 8,
        HID = 9,

        None = 0x0F,
    }
}
