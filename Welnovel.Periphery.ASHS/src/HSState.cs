namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Поля кадра состояния (HSStateCadr), в порядке кадра.
    /// </summary>
    public enum HSState
    {
        Id = 1,
        State,
        ErrorCode,
        Utility,
        SyrTypeHolder,
        ShakerFrequency,
        ThermostatTemp,
        SyrTemp,
        NeedleTemp,
        TrayTemp,
        Crc
    }
}
