using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс, для устройств, работающих параллельно и от данного устройства
    /// параллельно могут быть произведены несколько анализов.
    /// </summary>
    public interface IParallelAnalysesDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Максимально возможное количество параллельных анализов. Если оно равно 0, то количество анализов обработок не задано.
        /// </summary>
        int MaxParallelsCount { get; }
    }
}
