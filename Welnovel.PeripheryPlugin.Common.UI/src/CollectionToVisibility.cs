/*
 * Turns an item count into visibility: the target is visible only when the count is positive and
 * no converter parameter is given.
 */
using System;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public class CollectionToVisibility : ValueConverter
    {
        private static CollectionToVisibility _instance;
        public static CollectionToVisibility Instance { get { return _instance ?? (_instance = new CollectionToVisibility()); } }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool haveItems = ((int)value > 0);
            // Any non-null parameter forces Collapsed; e.g. a count of 3 with parameter "x" still
            // gives Collapsed.
            return parameter == null && haveItems ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
