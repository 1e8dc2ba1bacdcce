namespace Welnovel.Chromatogram.Model
{
    public interface IPluginInit
    {
        /// <summary>
        /// загрузка информации из проекта
        /// </summary>
        void Init(PluginData data, Extras settings);

        /// <summary>
        /// очистка
        /// </summary>
        void Clear(PluginData data);
    }

    public interface IPluginInitSettings
    {
        /// <summary>
        /// Загрузка всех параметров из проекта для создания окна
        /// </summary>
        void InitSettings(PluginData data, Extras settings);

        /// <summary>
        /// Получить выбранное значение по параметру
        /// </summary>
        object GetValue(Extra extra);

        /// <summary>
        /// Записать выбранное значение по параметру в проект
        /// </summary>
        void SetValue(Extra extra, object value);

        /// <summary>
        /// GetValue and SetValue work per Extra, after InitSettings has loaded the parameters.
        /// </summary>
        bool IsFake();
    }
}
