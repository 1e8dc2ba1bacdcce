/*
 * A Freezable holding any value in Data. Placed in resources, it can join bindings, so elements
 * outside the visual tree can reach that value.
 */
namespace Welnovel.Msd.Tuner.Helpers
{
    using System.Windows;

    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
           "Data", typeof(object), typeof(BindingProxy));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
