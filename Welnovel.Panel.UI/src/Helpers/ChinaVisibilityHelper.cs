/*
 * Attached property that sets an element's real Visibility according to CultureHelper.IsCn. When
 * the property value changes, the callback maps it: Visible shows the element only when IsCn is
 * true, while Hidden or Collapsed hides it that way only when IsCn is true and shows it otherwise.
 */
using System.Windows;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.UI.Helpers
{
    internal static class ChinaVisibilityHelper
    {
        public static readonly DependencyProperty ChinaVisibilityProperty = DependencyProperty.RegisterAttached(
            "ChinaVisibility", typeof (Visibility), typeof (ChinaVisibilityHelper),
            new FrameworkPropertyMetadata(Visibility.Visible, ChinaVisibilityChanged));

        private static void ChinaVisibilityChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not FrameworkElements are ignored.
            var frameworkElement = d as FrameworkElement;
            if (frameworkElement == null)
                return;

            // Example: a value of Collapsed with IsCn false sets Visibility to Visible, and with
            // IsCn true sets it to Collapsed.
            switch ((Visibility) e.NewValue)
            {
                case Visibility.Visible:
                    frameworkElement.Visibility = CultureHelper.IsCn
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    break;

                case Visibility.Hidden:
                    frameworkElement.Visibility = CultureHelper.IsCn
                        ? Visibility.Hidden
                        : Visibility.Visible;
                    break;

                case Visibility.Collapsed:
                    frameworkElement.Visibility = CultureHelper.IsCn
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                    break;

                default:
                    // Reached only for integer values outside the Visibility enum.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public static void SetChinaVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(ChinaVisibilityProperty, value);
        }

        public static Visibility GetChinaVisibility(DependencyObject element)
        {
            return (Visibility) element.GetValue(ChinaVisibilityProperty);
        }
    }
}
