/*
 * A Freezable holding one bindable DataContext value; as a Freezable it can sit in resources and
 * still receive bindings, so elements outside the visual tree can reach that object.
 */
using System.Windows;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object),
                typeof(BindingProxy), new FrameworkPropertyMetadata(null));

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }
    }
}
