/*
 * One-way converter that returns the DisplayValue of a DataGridLength, the resolved width as a
 * double; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.DataGridHelper
{
    public class DataGridLengthToWidth : IValueConverter
    {
        private static DataGridLengthToWidth _instance;

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static DataGridLengthToWidth Instance
        {
            // Created on first access and reused afterwards.
            get { return _instance ?? (_instance = new DataGridLengthToWidth()); }
        }

        /// <summary>
        /// DisplayValue
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws when the value is null or not a DataGridLength, and nothing here
            // catches it.
            return ((DataGridLength)value).DisplayValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
