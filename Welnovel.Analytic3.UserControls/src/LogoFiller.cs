/*
 * Supplies the logo brush for the about window and picks the native or the foreign logo by the
 * current culture's language. The window sets both brushes and then calls CallPropertyChanged. The
 * setters raise no change notification, so without that call, bindings on the chosen brush would
 * keep their old value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Analytic3.UserControls
{
    internal class LogoFiller : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public Brush RecLogoNewBrush
        {
            get
            {
                var executingAssembly = Assembly.GetExecutingAssembly();
                var name = executingAssembly.GetName();
                // Only a culture whose two-letter language code is "ru" gets the native logo, and
                // every other culture gets the foreign one. The choice is made again on each read.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "ru")
                {
                    return LogoNative;
                }
               return LogoForeign;
            }
        }

        public Brush LogoNative
        {
            get;
            set;
        }
        public Brush LogoForeign
        {
            get; 
            set;
        }

        public void CallPropertyChanged()
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs("RecLogoNewBrush"));
        }

        Brush GetBrush(string key)
        {
            return Application.Current.TryFindResource(key) as Brush;
        }

    }
}
