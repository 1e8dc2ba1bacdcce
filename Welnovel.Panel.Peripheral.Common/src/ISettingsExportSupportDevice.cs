using System;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс устройства, поддерживающего экспорт данных.
    /// </summary>
    public interface ISettingsExportSupportDevice : IPeripheralDevice, IDisposable
    {
        /// <summary>
        /// Событие, передающее данные в пользовательский интерфейс.
        /// </summary>
        event Action<ISettingsExportSupportDevice, string> OnDataToUI;

        /// <summary>
        /// Получить настройки.
        /// </summary>
        /// <returns></returns>
        string GetSettings();

        /// <summary>
        /// Передать данные из интерфейса.
        /// </summary>
        /// <param name="data">Данные</param>
        void DataFromUI(string data);

        /// <summary>
        /// Установить настройки.
        /// </summary>
        /// <param name="settings">Данные.</param>
        void SetSettings(string settings);
    }
}
