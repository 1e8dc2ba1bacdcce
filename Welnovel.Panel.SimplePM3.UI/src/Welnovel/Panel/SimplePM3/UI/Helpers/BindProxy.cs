/*
 * Holds a single object-valued dependency property on a Freezable, so a value can be bound into
 * DataContext and read back elsewhere.
 */
using System.Windows;

namespace Welnovel.Panel.SimplePM3.UI.Helpers
{
    class BindProxy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
                    DependencyProperty.Register("DataContext", typeof(object), typeof(BindProxy), 
                                                new PropertyMetadata(null));

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// Freezable requires this override so that cloning creates another BindProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindProxy();
        }
    }


}
