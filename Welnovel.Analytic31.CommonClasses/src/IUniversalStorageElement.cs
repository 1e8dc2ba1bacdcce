using System;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Предоставляет интерфейс к настройкам отчетов и расчетов
    /// </summary>
    public interface IUniversalStorageElement
    {
        /// <summary>
        /// таг элемента
        /// </summary>
        string Key { get; }
        /// <summary>
        /// интеллектуальное значение привязанного объекта или вычисленное значение
        /// </summary>
        object DefaultValue { get; }

        /// <summary>
        /// текущее значение элемента
        /// </summary>
        object CurrentValue { get; set; }

        /// <summary>
        /// Делегат (функция, принимающая на вход Элемент и возвращающая значение), принудительно задающий интеллектуальное значение
        /// </summary>
        Func<IUniversalStorageElement, object> ValueFunc { get; set; }

        /// <summary>
        /// Рассчитывает заново элемент
        /// </summary>
        void Refresh();
    }
}
