/*
 * Outcome codes returned by the master's read and write calls: Ok or one failure reason.
 */
namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel.ModBus
{
    public enum ModBusFuncResult
    {
        Ok,
        ErrorNotConnected,
        ErrorNotExpectedResponse,
        ErrorIncorrectCheckSum,
        ErrorResoponseIsTimedOut,
        ErrorResponse,
    }
}
