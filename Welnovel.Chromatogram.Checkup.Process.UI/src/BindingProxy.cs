/*
 * Holds any object in a bindable DataContext dependency property; as a Freezable it can sit in
 * resources and receive a binding, so elements outside the visual tree can bind through it.
 */
using System.Windows;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public class BindingProxy : System.Windows.Freezable
    {
        public static DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(BindingProxy), new FrameworkPropertyMetadata(null));

        public object DataContext
        {
            get
            {
                return GetValue(DataContextProperty);
            }
            set
            {
                SetValue(DataContextProperty, value);
            }
        }

        /// <summary>
        /// Freezable needs this factory to create instances when the proxy is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
