using System;
using System.Globalization;
using System.Threading;

namespace Welnovel.Chromatogram.Model.Helpers
{
    /// <summary>
    /// Обертка для переопределения культуры при вызове операций
    /// </summary>
    /// <typeparam name="T">Тип входного/выходного параметра</typeparam>
    public class CultureWrapper<T>
    {
        #region Поля/свойства
        /// <summary>
        /// Операция
        /// </summary>
        private readonly Func<T, T> _func;

        /// <summary>
        /// Культура
        /// </summary>
        private readonly CultureInfo _currentCulture;

        /// <summary>
        /// Культура пользовательского интерфейса
        /// </summary>
        private readonly CultureInfo _currentUICulture;
        #endregion

        #region Методы
        /// <summary>
        /// Вызов операции с переоперделением культуры
        /// </summary>
        /// <param name="param">Параметр операции</param>
        /// <returns>Результат операции</returns>
        public T Invoke(T param = default(T))
        {
            // Сохранение текущих значений
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            // Both cultures are captured before the swap so the finally block can restore them
            // even when the function throws.
            var currentUICulture = Thread.CurrentThread.CurrentUICulture;

            try
            {
                // Устанавливаем новые значения
                Thread.CurrentThread.CurrentCulture = _currentCulture;
                // Culture governs number and date formatting, UI culture governs resource lookup;
                // both are set so the wrapped call sees one consistent culture.
                Thread.CurrentThread.CurrentUICulture = _currentUICulture;

                // Выполнение функции
                return _func(param);
            }
            finally
            {
                // Восстанавливаем старые значения
                Thread.CurrentThread.CurrentCulture = currentCulture;
                // Restoring is required because the thread may be a pooled one reused by unrelated
                // code.
                Thread.CurrentThread.CurrentUICulture = currentUICulture;
            }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор обёртки функции
        /// </summary>
        /// <param name="func">Функция, для которой нужно переопределить культуру</param>
        /// <param name="culture">Культура</param>
        public CultureWrapper(Func<T, T> func, CultureInfo culture = null)
        {
            _func = func;
            // With no culture given, the cultures current on the constructing thread are captured
            // here, so Invoke later applies them on whatever thread it runs.
            _currentCulture = culture ?? CultureInfo.CurrentCulture;
            _currentUICulture = culture ?? CultureInfo.CurrentUICulture;
        }

        /// <summary>
        /// Конструктор обёртки функции без параметров
        /// </summary>
        /// <param name="func">Функция, для которой нужно переопределить культуру</param>
        /// <param name="culture">Культура</param>
        public CultureWrapper(Func<T> func, CultureInfo culture = null) : this((T param) => func(), culture) { }

        /// <summary>
        /// Конструктор обёртки действия
        /// </summary>
        /// <param name="action">Действие, для которой нужно переопределить культуру</param>
        /// <param name="culture">Культура</param>
        public CultureWrapper(Action<T> action, CultureInfo culture = null) : this((T param) => 
                { action(param); return default(T); }, culture) { }
        #endregion
    }
}
