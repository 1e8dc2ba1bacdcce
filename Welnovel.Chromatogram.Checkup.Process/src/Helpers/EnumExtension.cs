using System.ComponentModel;

namespace Welnovel.Chromatogram.Checkup.Process.Helpers
{
    /// <summary>
    /// Расширение для перечислимого типа для корректного перевода строки
    /// </summary>
    static class EnumExtension
    {
        /// <summary>
        /// Преобразует значение перечисления в строку.
        /// </summary>
        /// <param name="source">Перечисление.</param>
        /// <returns>Строка перечисления.</returns>
        public static string ConvertToString(this System.Enum source)
        {
            // Goes through the type converter, so enums marked with ResourceEnumConverter give
            // their localized resource text.
            return TypeDescriptor.GetConverter(source).ConvertToString(source);
        }
    }
}
