/*
 * A Freezable that holds one DataContext dependency property, which defaults to null.
 * CreateInstanceCore returns a fresh BindProxy, as every Freezable subclass must.
 */
using System.Windows;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    internal class BindProxy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(BindProxy), new PropertyMetadata(null));

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BindProxy();
        }
    }
}
