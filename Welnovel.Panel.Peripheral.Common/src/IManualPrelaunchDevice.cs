namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Интерфейс устройства, который поддерживает предварительный запуск.
    /// </summary>
    public interface IManualPrelaunchDevice
    {
        /// <summary>
        /// Является ли данный анализ ручным предзапуском.
        /// </summary>
        /// <param name="settings">Настройки текущего анализа.</param>
        /// <returns>Ответ на вопрос.</returns>
        bool IsManualPrelaunch(IPeripheralSettings settings);
    }
}
