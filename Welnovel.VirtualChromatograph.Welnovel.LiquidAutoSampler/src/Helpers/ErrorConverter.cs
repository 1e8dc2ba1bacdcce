using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Конвертер кода ошибки для отображения на дисплее
    /// </summary>
    public static class ErrorConverter
    {
        /// <summary>
        /// Конвертирование
        /// </summary>
        /// <param name="value">Код ошибки</param>
        /// <returns>Текстовое отображение ошибки</returns>
        public static string Convert(int value)
        {
            try
            {
                // Codes without a Description attribute, or not defined in AsError, fall back to
                // the plain number.
                return ((AsError)value).GetDescription() ?? value.ToString();
            }
            catch (Exception)
            {
                return value.ToString();
            }
        }
    }
}
