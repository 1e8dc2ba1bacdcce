
namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Класс инициализации автосемплера 
    /// </summary>
    public interface ILasInitialization
    {
        /// <summary>
        ///  DeviceType
        /// </summary>
        int DeviceType { get; set;}
        /// <summary>
        ///  DeviceSoftVersion
        /// </summary>
        int DeviceSoftVersion{ get; set;}
        /// <summary>
        ///  DeviceBoardVersion
        /// </summary>
        int DeviceBoardVersion{ get; set;}
    }
}
