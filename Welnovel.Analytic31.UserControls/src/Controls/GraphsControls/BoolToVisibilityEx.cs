/*
 * Converts a boolean binding value to Visibility: true shows the element, false collapses it so it
 * takes no layout space; a null or non-bool value makes the cast throw.
 */
using System;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    public class BoolToVisibilityEx : ValueConverter
    {
        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return ( bool )value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
