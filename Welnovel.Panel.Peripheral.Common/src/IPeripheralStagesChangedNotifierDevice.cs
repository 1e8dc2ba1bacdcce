using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, предупреждающий об изменения этапов периферийного устройства.
    /// </summary>
    public interface IPeripheralStagesChangedNotifierDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Событие изменения списка доступных этапов.
        /// В результате этого события список переймен и параметров устроства перезапрашевается.
        /// </summary>
        event Action<IPeripheralStagesChangedNotifierDevice> OnStagesChanged;
    }
}
