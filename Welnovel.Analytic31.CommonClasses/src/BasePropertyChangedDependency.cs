/*
 * WPF DependencyObject variant of the notifying base: SetProperty assigns the field only on change
 * and raises PropertyChanged unless blockPropertyChanged is set.
 */
using System;
using System.ComponentModel;
using System.Dynamic;
using System.Windows;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class BasePropertyChangedDependency : DependencyObject, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only the SetProperty overloads check this flag; calling OnPropertyChanged directly still
        /// raises the event.
        /// </summary>
        protected bool blockPropertyChanged;
        [Localizable(false)]
        protected void OnPropertyChanged(String propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }


        [Localizable(false)]
        protected bool SetProperty<T>(ref T field, T value, String propertyName)
        {
            // Returns true whenever the field changed, even when blockPropertyChanged suppressed
            // the event.
            if (Equals(field, value)) return false;

            field = value;
            if (!blockPropertyChanged)
                OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetProperty<T>(ref T field, T value, String propertyName, T min,T max) where T:IComparable
        {
            if (Equals(field, value)) return false;
            field = Utils.MakeInRange(value,min,max);
            if (!blockPropertyChanged)
                OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
