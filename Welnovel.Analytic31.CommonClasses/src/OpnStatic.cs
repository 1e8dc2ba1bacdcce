using System;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Represents model of OPN
    /// </summary>
    public static class OpnStatic
    {
        #region Поля

        //Объект синтаксического анализатора
        private static readonly OPN Opn = new OPN();

        #endregion Поля

        #region Методы

        /// <summary>
        /// Вычисляет значение формулы
        /// </summary>
        /// <param name="expression">Формула</param>
        /// <param name="value">Вычисленное значение</param>
        /// <param name="x">Параметр x</param>
        /// <param name="y">Параметр y</param>
        /// <param name="z">Параметр z</param>
        /// <returns>Истину вычислений если все прошло успешно</returns>
        public static bool Calc(this string expression, out double value, double x = 0, double y = 0, double z = 0)
        {
            value = double.NaN;
            try
            {
                // Every call goes through one shared OPN instance, so its action list and
                // LastError belong to whichever call ran last.
                return Opn.Calc(expression, out value, x, y, z);
            }
            catch (Exception)
            {
                // Exceptions during parsing or evaluation, such as a malformed stack or a missing
                // coefficient array, turn into false here; LastError may still be empty in that
                // case.
                return false;
            }
        }

        /// <summary>
        /// Пытается вычислить выражение
        /// </summary>
        /// <param name="args">Данные для вычислений</param>
        /// <param name="value">Полученное значение</param>
        /// <returns>Истину вычислений если все прошло успешно</returns>
        public static bool Calc(this OpnArgs args, out Double value)
        {
            value = double.NaN;
            try
            {
                return Opn.Calc(args, out value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string LastError
        {
            get { return Opn == null ? null : Opn.LastError; }
        }

        #endregion Методы

        #region Методы расширения

        /// <summary>
        /// Заменяет подстроку на заданную строку
        /// </summary>
        public static string OpnReplaceEx(this string source, string search, string replace)
        {
            var searched = source;
            // After each replacement the search starts again from index 0, so text created by a
            // replacement can be matched again. A replacement that contains the search string,
            // which none of the callers use, would loop forever.
            var index = searched.IndexOf(search, 0, StringComparison.Ordinal);
            while (index > -1)
            {
                searched = searched.Substring(0, index) + replace + searched.Substring(index + search.Length);
                index = searched.IndexOf(search, 0, StringComparison.Ordinal);
            }
            return searched;
        }

        /// <summary>
        /// Заменяет символ по позиции index на переданный параметр
        /// </summary>
        public static string SetChar(this string source, int index, char symbol)
        {
            // An index outside the string leaves it unchanged, and does not throw.
            if (index < 0 || index >= source.Length) return source;
            var newStr = source.Substring(0, index) + symbol;
            if (index < source.Length - 1)
            {
                newStr += source.Substring(index + 1);
            }
            return newStr;
        }

        /// <summary>
        /// Возвращает истину если обрабатываемый символ есть точкой
        /// </summary>
        public static bool IsPoint(this char symbol)
        {
            return symbol == '.';
        }

        #endregion Методы расширения
    }
}
