/*
 * Lets XAML tie an element's IsEnabled or Visibility to the CalcLimitsMode property of its
 * DataContext by setting one attached value. Setting IsDepends raises DependencyChanged. That
 * callback builds a binding on the path CalcLimitsMode through CalcLimitsModeToBoolConverter and
 * attaches it to the chosen element property.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    public class CalcLimitsDependency
    {
        #region Init
        public static readonly DependencyProperty IsDependsProperty = DependencyProperty.RegisterAttached("IsDepends",
            typeof(CalcLimitsDependencyType), typeof(CalcLimitsDependency), new FrameworkPropertyMetadata(CalcLimitsDependencyType.None, DependencyChanged));

        public static void SetIsDepends(UIElement element, CalcLimitsDependencyType value)
        {
            element.SetValue(IsDependsProperty, value);
        }
        public static CalcLimitsDependencyType GetIsDepends(UIElement element)
        {
            return (CalcLimitsDependencyType)element.GetValue(IsDependsProperty);
        }

        /// <summary>
        /// Runs whenever IsDepends changes. Targets that are not a FrameworkElement are ignored,
        /// because SetBinding exists only on FrameworkElement.
        /// </summary>
        private static void DependencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = d as FrameworkElement;
            if (fe == null)
                return;

            var val = (CalcLimitsDependencyType) e.NewValue;
            switch (val)
            {
                // None installs nothing and does not remove a binding that an earlier value set.
                case (CalcLimitsDependencyType.None):
                    break;
                case (CalcLimitsDependencyType.IsEnabled):
                    // The path is relative to the element's DataContext. Only this case passes
                    // true as the converter parameter.
                    var b1 = new Binding("CalcLimitsMode") { Converter = new CalcLimitsModeToBoolConverter(), ConverterParameter = true };
                    fe.SetBinding(UIElement.IsEnabledProperty, b1);
                    break;
                case (CalcLimitsDependencyType.Visibility):
                    var b2 = new Binding("CalcLimitsMode") { Converter = new CalcLimitsModeToBoolConverter() };
                    fe.SetBinding(UIElement.VisibilityProperty, b2);
                    break;
                // Any value outside the enum's three named members throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
