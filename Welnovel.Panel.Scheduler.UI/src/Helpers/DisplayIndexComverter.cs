/*
 * Converts a column display index in both directions by clamping it into the range 0 to
 * Columns.Count - 1 of the DataGrid given at construction. Any value that is not an int is treated
 * as 0.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Panel.Scheduler.UI.Helpers
{
    class DisplayIndexComverter : IValueConverter
    {
        private readonly DataGrid _dataGrid;

        public DisplayIndexComverter(DataGrid dataGrid)
        {
            _dataGrid = dataGrid;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example with 4 columns: 7 gives 3, and -2 gives 0. With no columns the upper bound
            // is -1, and Math.Min returns that.
            return Math.Min(Math.Max(value is int ? (int)value : 0, 0), _dataGrid.Columns.Count - 1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Min(Math.Max(value is int ? (int)value : 0, 0), _dataGrid.Columns.Count - 1);
        }
    }
}
