using System;
using System.Collections.Generic;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Менеджер операций</summary>
    public static class OperationManager
    {
        /// <summary>
        /// Plain dictionaries with no locking: registering from several threads at once is not
        /// synchronized.
        /// </summary>
        private static readonly IDictionary<string, Action> Actions = new Dictionary<string, Action>();
        /// <summary>
        /// Actions and functions live in separate tables, so one key can hold both.
        /// </summary>
        private static readonly IDictionary<string, Func<bool>> Functions = new Dictionary<string, Func<bool>>();

        /// <summary>Регистрирует действие под указанным ключом. Если указать ключ, под которым уже есть зарегистрированное действие, оно будет перезаписано</summary>
        public static void Register(string key, Action action) { Actions[key] = action; }

        /// <summary>Регистрирует функцию под указанным ключом. Если указать ключ, под которым уже есть зарегистрированная функция, она будет перезаписано</summary>
        public static void Register(string key, Func<bool> function) { Functions[key] = function; }

        /// <summary>Получает оператор по ключу. Для отсутствующего ключа возвращает null</summary>
        public static Action GetAction(string key) { Action action; return Actions.TryGetValue(key, out action) ? action : null; }

        /// <summary>Получает функцию по ключу. Для отсутствующего ключа возвращает null</summary>
        public static Func<bool> GetFunction(string key) { Func<bool> function; return Functions.TryGetValue(key, out function) ? function : null; }
    }
}
