using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Welnovel.DataGridHelper
{
    /// <summary>
    /// 字体颜色转换器
    /// </summary>
    public class SelectedToBrush : IValueConverter
    {
        /// <summary>
        /// One shared instance; the converter keeps no state.
        /// </summary>
        private static SelectedToBrush _instance;

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static SelectedToBrush Instance
        {
            get { return _instance ?? (_instance = new SelectedToBrush()); }
        }

        /// <summary>
        /// IsSelected 字体颜色
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value (for example while the binding is still unset) ends up in
            // the catch.
            try
            {
                // true gives black text and false gives light gray, so items that are not selected
                // look dimmed.
                return (bool)value ? Brushes.Black : Brushes.LightGray;
            }
            catch (Exception)
            {
                // DoNothing keeps the current target value instead of setting a brush from bad
                // input.
                return Binding.DoNothing;
            }
        }

        /// <summary>
        ///  字体颜色
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Changes on the target never write back to the source.
            return Binding.DoNothing;
        }
    }
}
