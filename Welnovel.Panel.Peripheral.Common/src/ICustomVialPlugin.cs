using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Плагин с возможностью запроса баночек
    /// </summary>
    public interface ICustomVialPlugin
    {
        /// <summary>
        /// Получить информацию о текущей бтанке.
        /// </summary>
        /// <param name="settings">Настройки устройства.</param>
        /// <returns>Информация о баночке.</returns>
        LocalizableString GetCurrentVialInfo(IPeripheralSettings settings);
    }
}
