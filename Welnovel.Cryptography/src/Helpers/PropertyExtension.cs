using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.Cryptography.Helpers
{
    /// <summary>
    /// Расширения свойств объектов.
    /// </summary>
    public static class PropertyExtension
    {
        /// <summary>
        /// Указывает, применить ли изменения оба всех свойствах объекта
        /// <see cref="PropertyChangedEventArgs"/>.
        /// </summary>
        /// <param name="args">Параметры, связанные с событием <see cref="INotifyPropertyChanged.PropertyChanged">PropertyChanged</see>.</param>
        /// <returns><see langword="true"/> - изменения в свойствах объекта.</returns>
        public static bool IsAllProperties(this PropertyChangedEventArgs args) =>
            string.IsNullOrEmpty(args.PropertyName);

#pragma warning disable IDE1006 // Приведите имена в соответствие
        /// <summary>
        /// Compiled in only for DEBUG builds. Release builds drop every call, so callers must not
        /// depend on its checks or side effects.
        /// </summary>
        [Conditional("DEBUG")]
#pragma warning restore IDE1006 // Приведите имена в соответствие
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            // An empty name means all properties, and "Item[]" is the indexer name. Neither is
            // looked up through TypeDescriptor.
            if (string.IsNullOrEmpty(property) || property == "Item[]") return;
            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException($"Invalid property name {property} of {obj}");
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            // With no subscribers there is nothing to raise.
            if (handler == null) return;

            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        /// <summary>
        /// Вызывает событие <see cref="INotifyPropertyChanged.PropertyChanged">PropertyChanged</see> 
        /// для указанных свойств. Если в списке присутствует нулевая ссылка, 
        /// то происходит изменение всех свойств объекта <paramref name="sender"/>.
        /// </summary>
        /// <param name="handler">Событие, которое инициирует вызов.</param>
        /// <param name="sender">Источник события.</param>
        /// <param name="properties">Список имен свойств.</param>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;
            // A null or empty list becomes a single event with a null name, which listeners read
            // as "all properties changed" (see IsAllProperties).
            if (properties == null) properties = new string[] { null };
            else if (properties.Length == 0) properties = new string[] { null };
            foreach (var property in properties)
            {
                // Names are raised one event each, in the order given. Duplicates are raised
                // again.
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }
}
