using System;
using System.Collections.Generic;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс для устройств, которые поддерживают предзапуск.
    /// </summary>
    public interface IPreStagesDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Получить предэтапы.
        /// </summary>
        /// <param name="settings">Настройки анализа колбочки.</param>
        /// <returns>Список этапов.</returns>
        IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings);
    }
}
