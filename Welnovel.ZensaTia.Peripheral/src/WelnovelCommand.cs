namespace ZensaTia.Peripheral
{
    /// <summary>
    /// Command a WelnovelCommandProxy carries from the UI; its Parameter holds the serialized
    /// CalibrationParameters or CommandParameters.
    /// </summary>
    public enum WelnovelCommand
    {
        Calibration,
        Command
    }

    /// <summary>
    /// Sampler command of the command tab; the values are the ControlValue of AsActionNotificationPacket.
    /// </summary>
    public enum WelnovelCommandType
    {
        Reset = 0x01,
        Stop = 0x02,
        Start = 0x03
    }
}
