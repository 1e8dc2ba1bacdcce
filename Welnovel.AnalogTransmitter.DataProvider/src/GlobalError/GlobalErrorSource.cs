/*
 * Three error origins with implicit codes 0, 1 and 2 in declared order.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    public enum GlobalErrorSource
    {
        Analytic, ControlPanel, AnalogTransmitter
    }
}
