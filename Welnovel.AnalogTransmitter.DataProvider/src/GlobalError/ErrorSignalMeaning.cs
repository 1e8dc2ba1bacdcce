/*
 * Two signal states with implicit codes: On is 0, Off is 1.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    public enum ErrorSignalMeaning
    {
        On, Off
    }
}
