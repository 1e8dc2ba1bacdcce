/*
 * Attached bool that, once changed on a FrameworkElement, binds the element's Visibility to the
 * CalcLimitsMode of its DataContext through HplcConverter.
 */
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class HplcDependency
    {
        #region Init
        public static readonly DependencyProperty IsDependsProperty = DependencyProperty.RegisterAttached("IsDepends",
            typeof(bool), typeof(HplcDependency), new FrameworkPropertyMetadata(false, IsDependsChanged));
            
        /// <summary>
        /// The new value is not read. Any change, to true or back to false, installs the same
        /// binding. Elements that are not a FrameworkElement are skipped.
        /// </summary>
        private static void IsDependsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = d as FrameworkElement;
            if (fe == null)
                return;

            var binding = new Binding("CalcLimitsMode") {Converter = new HplcConverter()};
            fe.SetBinding(UIElement.VisibilityProperty, binding);
        }

        public static void SetIsDepends(UIElement element, bool value)
        {
            element.SetValue(IsDependsProperty, value);
        }
        public static bool GetIsDepends(UIElement element)
        {
            return (bool)element.GetValue(IsDependsProperty);
        }
        #endregion
    }
}
