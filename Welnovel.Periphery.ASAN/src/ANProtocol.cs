namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// First byte of a frame from the sampler (ANDevice.ProcessDataFromPeriphery): an error frame
    /// of the device (as the headspace plugin Welnovel.Panel.Periphery.ASHeadSpace reads it, 0x02), or the echo of a host command
    /// (the host's start is 05 03, PeripheryDeviceBase.SendStartToPeriphery).
    /// </summary>
    public enum HSRequestType : byte
    {
        Device = 0x02,
        Server = 0x05
    }

    /// <summary>
    /// Second byte of a frame: the command it answers (start 03; temperatures 0x0A, as Welnovel.Panel.Periphery.ASHeadSpace reads
    /// them).
    /// </summary>
    public enum HSCommands : byte
    {
        Start = 0x03,
        ReadTp = 0x0A
    }

    /// <summary>
    /// The sampler's identification code, answered as 01 &lt;code&gt; through the chromatograph
    /// (Plugin.CheckSupport).
    /// </summary>
    public static class AlCommandType
    {
        public const byte AlGetTime = 0x0F;
    }
}
