using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Способ транслитерации
    /// </summary>
    public enum TransliterationType
    {
        /// <summary>
        /// Оригинальный
        /// </summary>
        Gost,
        /// <summary>
        /// ISO
        /// </summary>
        [Description("ISO_9_1995")]
        ISO
    }
}
