using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation
{
    /// <summary>
    /// The view subscribes to DataValidChanged to update itself whenever the settings checked by
    /// this editor become valid or invalid.
    /// </summary>
    public interface IExtensionSettingsEditor: IControl
    {
        /// <summary>
        /// Получить id расчета, для которого создаётся расширение.
        /// </summary>
        string IdCalculation { get; }

        // можно всем View прокидывать в интерфейс
        IAnalytic31View View { get; set; }
		
        /// <summary>
        /// Зарегистрироваться в хранилище настроек на конкретные значения.
        /// </summary>
        /// <param name="storage">Хранилище настроек определнных версией программы.</param>
        void RegisterIn(UniversalStorage storage);

        // объект нужен для того чтобы связать с настройками View
        object GetSettingsEditControl();

        // после каждого изменения Settings, которые контрол проверяет, DataValid может становится отрицательным
        // наверное, нужно при этом вызывать события. тогда View будет подписываться на DataValide и автоматом обновлять View
        // метод Refresh нужен скорее для того, чтобы делать всякие настройки из кода
        // и потом вызывать события, а не только в результате действиий пользователя
        // такая возможность может быть нужна для версии Viewer
        event Action<bool> DataValidChanged;
    }
}
