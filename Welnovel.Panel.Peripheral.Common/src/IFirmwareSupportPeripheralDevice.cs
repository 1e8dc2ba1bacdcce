using Welnovel.Panel.Common;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс устройства, поддерживающего прошивку.
    /// </summary>
    public interface IFirmwareSupportPeripheralDevice
    {
        /// <summary>
        /// Прошить устройство.
        /// </summary>
        /// <param name="param">Параметры при прошивке.</param>
        void Upload(Param param);
    }
}
