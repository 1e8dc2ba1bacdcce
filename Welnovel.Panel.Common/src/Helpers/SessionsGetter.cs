using System;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// Используется в инструментах для получения из плагинов списка сессий
    /// Заполнение происходит в Settings из приложения
    /// </summary>
    public static class SessionsGetter
    {
        /// <summary>
        /// Holds a single provider. Each Register call replaces the previous one.
        /// </summary>
        private static Func<object[]> _getActiveSessions;

        public static object[] GetActiveSessions()
        {
            // Returns null, not an empty array, until a provider has been registered.
            return _getActiveSessions == null ? null : _getActiveSessions();
        }

        /// <summary>
        /// Регистрация функции для получения списка сессий
        /// </summary>
        /// <param name="getActiveSessions"></param>
        public static void Register(Func<object[]> getActiveSessions)
        {
            _getActiveSessions = getActiveSessions;
        }
    }
}
