/*
 * Multi-value converter that turns a column's display index into a position. While the display
 * index is negative, it falls back to the column's index in DataGrid.Columns. The DataGrid
 * property must be set before that fallback is needed.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.DataGridHelper
{
    public class DisplayIndexToPosition : IMultiValueConverter
    {
        /// <summary>
        /// DataGrid
        /// </summary>
        public DataGrid DataGrid { get; set; }

        /// <summary>
        /// 获取位置
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public int GetPosition(DataGridColumn column)
        {
            // Example: DisplayIndex 3 gives 3; DisplayIndex -1 for the second column in Columns
            // gives 1; a column absent from Columns gives -1.
            return column.DisplayIndex > -1 ? column.DisplayIndex : DataGrid.Columns.IndexOf(column);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
            {
                return Binding.DoNothing;
            }
            if (values.Length < 2)
            {
                return Binding.DoNothing;
            }
            try
            {
                var position = (int)values[0];
                if (position < 0)
                {
                    var column = (DataGridColumn)values[1];
                    return DataGrid.Columns.IndexOf(column);
                }
                return position;
            }
            catch (Exception)
            {
                // Cast failures and a null DataGrid both end here, leaving the target unchanged.
                return Binding.DoNothing;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
