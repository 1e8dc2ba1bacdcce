/*
 * Lists the outcomes of a Modbus exchange: Ok is zero, and each error follows it in order.
 */
namespace Welnovel.Panel.PassiveDevices.Thermohygrometer.ModBus
{
    public enum ModBusFuncResult
    {
        Ok = 0,
        ErrorNotConnected,
        ErrorNotExpectedResponse,
        ErrorIncorrectCheckSum,
        ErrorResoponseIsTimedOut,
        ErrorResponse
    }
}
