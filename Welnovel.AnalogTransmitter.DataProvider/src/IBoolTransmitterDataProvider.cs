namespace Welnovel.AnalogTransmitter.DataProvider
{
    /// <summary>
    /// A provider whose value is a yes/no signal (0 or 1): the global error bit, a chromatogram
    /// purpose or a chromatogram property compared with a value.
    /// </summary>
    public interface IBoolTransmitterDataProvider : ITransmitterDataProvider
    {
    }
}
