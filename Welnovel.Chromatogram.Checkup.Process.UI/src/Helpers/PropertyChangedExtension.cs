using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Welnovel.Chromatogram.Checkup.Process.UI.Helpers
{
    /// <summary>
    /// Raises PropertyChanged for a property named by a lambda: this.Raise(PropertyChanged, p => p.Settings).
    /// </summary>
    public static class PropertyChangedExtension
    {
        public static void Raise<T, TProperty>(this T sender, PropertyChangedEventHandler handler, Expression<Func<T, TProperty>> property)
            where T : INotifyPropertyChanged
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }
    }
}
