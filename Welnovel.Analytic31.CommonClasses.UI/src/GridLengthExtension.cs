using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Column sizes as the views store them: a GridLength as the stored double (StoreGridLength's
    /// form), and the last size a column had before it was folded, kept on the column itself.
    /// </summary>
    public static class GridLengthExtension
    {
        public static readonly DependencyProperty LastSizeProperty = DependencyProperty.RegisterAttached(
            "LastSize", typeof(GridLength), typeof(GridLengthExtension), new PropertyMetadata(GridLength.Auto));

        public static double ToDouble(this GridLength length)
        {
            return StoreGridLength.ToDouble(length);
        }

        public static GridLength GetLastSize(this ColumnDefinition column)
        {
            return (GridLength)column.GetValue(LastSizeProperty);
        }

        public static void SetLastSize(this ColumnDefinition column, GridLength value)
        {
            column.SetValue(LastSizeProperty, value);
        }
    }
}
