using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Выбираемые параметры
    /// </summary>
    [Serializable]
    public class Selectable
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="Selectable"/>
        /// </summary>
        public Selectable()
        {
        }

        /// <summary>
        /// Инициализация объекта <seealso cref="Selectable"/>
        /// </summary>
        /// <param name="value">Значение</param>
        /// <param name="displayValue">Отображаемое значение</param>
        public Selectable(string value, string displayValue = "")
        {
            // The display value defaults to an empty string, not null, when only the value is
            // given.
            SelectValue = value;
            DisplayValue = displayValue;
        }

        /// <summary>
        /// Выбираемое значение
        /// </summary>
        public string SelectValue { get; set; }

        /// <summary>
        /// Отображаемое значение
        /// </summary>
        public string DisplayValue { get; set; }
    }
}
