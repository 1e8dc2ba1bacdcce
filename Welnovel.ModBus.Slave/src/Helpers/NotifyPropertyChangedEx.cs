using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Welnovel.ModBus.Slave.Helpers
{
    /// <summary>
    /// Рассширение событий 
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        /// <summary>
        /// Старое значение
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// Новое значение
        /// </summary>
        public object NewValue { get; private set; }

        /// <summary>
        ///  Инициализация
        /// </summary>
        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue) 
            : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Helper
    /// </summary>
    public static class PropertyExtension
    {
        /// <summary>
        /// Проверка всех свойств
        /// </summary>
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            return String.IsNullOrEmpty(args.PropertyName);
        }

        /// <summary>
        /// Проверка наличия свойства
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            const string Indexer = "Item[]";
            if (String.IsNullOrEmpty(property) || property == Indexer) return;
            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(
                    String.Format("Invalid property name {0} of {1}", property, obj));
        }

        /// <summary>
        /// Выполнение события с аргументами
        /// </summary>
        internal static void RaiseEx(
            this PropertyChangedEventHandler handler,
            INotifyPropertyChanged sender, object oldValue, object newValue,
            string property = null)
        {
            if (handler == null) return;
#if DEBUG
            sender.CheckProperty(property);
#endif
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        /// <summary>
        /// Возбуждаем для свойства или всех
        /// </summary>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;
            var defparams = new[] { (string)null };
            if (properties == null || properties.Length == 0) properties = defparams;
            foreach (var property in properties)
            {
#if DEBUG
                sender.CheckProperty(property);
#endif
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }
}
