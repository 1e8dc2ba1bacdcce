namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    /// <summary>
    /// Kind of the sampler's error frame (ASHS_AS3DU.UpdateDeviceError): none, fatal, a device error
    /// reported with the fatal bit set that is not fatal, or an error without it.
    /// </summary>
    public enum ErrorCode
    {
        None,
        АС_Ошибок_нет = None,
        FatalError,
        DeviceError,
        IoError
    }
}
