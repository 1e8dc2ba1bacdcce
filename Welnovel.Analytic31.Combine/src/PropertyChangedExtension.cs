using System;
using System.Reflection;using System.Linq.Expressions;
using System.ComponentModel;
using System.Diagnostics;
namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Содержит вспомогательные методы для реализации интерфейса INotifyPropertyChanged
    /// </summary>
    internal static class PropertyChangedExtension
    {
        /// <summary>
        /// Создает и инициализирует новый экземпляр PropertyChangedEventArgs с указанием имени измененного свойства
        /// </summary>
        /// <param name="handler">Ссылка на делегата</param>
        /// <param name="source">Объекта-источник, создающего данное событие</param>
        /// <param name="property">Имя измененного свойства</param>
        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged source, string property)
        {
            if (handler == null) return;
            if (source == null) return;
            if (string.IsNullOrEmpty(property)) return;
            // With a debugger attached, a misspelled property name throws at once instead of
            // silently raising a change nobody listens for.
            if(Debugger.IsAttached)
                if(source.GetType().GetProperty(property) == null)
                    throw new Exception(string.Format("Invalid property name '{0}'.", property));
            // Does nothing when there are no subscribers, no source, or no property name.
            handler(source, new PropertyChangedEventArgs(property));
        }
    }
}
