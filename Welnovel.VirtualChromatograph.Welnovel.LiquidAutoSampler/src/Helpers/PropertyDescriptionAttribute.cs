using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Аннотация для свойства
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Наименование свойства
        /// </summary>
        public string NameKey { get; private set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        public string UnitKey { get; private set; }

        /// <summary>
        /// Конвертируемое
        /// </summary>
        public bool Convertible { get; private set; }

        /// <summary>
        /// Инициализация объекта <seealso cref="PropertyDescriptionAttribute"/>
        /// </summary>
        /// <param name="nameKey">Имя</param>
        /// <param name="unitKey">Единица измерения</param>
        /// <param name="convertible">Конвертируемое</param>
        public PropertyDescriptionAttribute(string nameKey, string unitKey, bool convertible = false)
        {
            // The name and unit are stored as keys rather than display text; Convertible defaults
            // to false when the argument is left out.
            NameKey = nameKey;
            UnitKey = unitKey;
            Convertible = convertible;
        }
    }
}
