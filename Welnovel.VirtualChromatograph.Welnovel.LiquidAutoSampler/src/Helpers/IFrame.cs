namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    ///     Часть модели автосемплера, записываемая в двоичный поток (кадр)
    /// </summary>
    public interface IFrame : IBinarySerializable
    {
    }
}
