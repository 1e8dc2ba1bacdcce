using System;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace PassivePeripheryCommon
{
    /// <summary>
    /// Методы сериализации/десериализации
    /// для сохранения в таблицу методик
    /// </summary>
    public static class ObjectToStringSerializer
    {
        /// <summary>
        /// Десериализация объекта из строки
        /// </summary>
        public static T FromXmlString<T>(this string source) where T : class
        {
            // Requires T to have a public parameterless constructor, otherwise the fallback itself
            // throws.
            Func<T> emptyCreator = () => (T)Activator.CreateInstance(typeof(T));

            try
            {
                return Serializer.DeserializeFromString<T>(source);
            }
            catch
            {
                // Any failure, including malformed or empty input, silently yields a
                // default-constructed object instead of an exception.
                return emptyCreator();
            }
        }

        /// <summary>
        /// Сериализация объекта в строку
        /// </summary>
        public static string ToXmlString<T>(this T source)
        {
            return Serializer.SerializeToStrig(source);
        }
    }
}
