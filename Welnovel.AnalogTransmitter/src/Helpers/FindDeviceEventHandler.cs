/*
 * Callback for a found Moxa device, plus MoxaType, which gives each named type a fixed numeric
 * value, with Unknown as 0.
 */
namespace Welnovel.AnalogTransmitter.Helpers
{

    public delegate void FindDeviceEventHandler(object sender, Moxa device);

    public enum MoxaType : int
    {
        Unknown,
        E1212 = 18,
        E1214 = 20,
        E1213 = 91,
        E1241 = 65,
        NPort5150 = 90,
        NPortP5150A = 87,
        E1242 = 66,
        NE4110S = 25
    }
}
