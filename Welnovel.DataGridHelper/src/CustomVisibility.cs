/*
 * Multi-value converter that picks a Visibility from three bound inputs: a flag that forces
 * Visible, a current Visibility, and a DataGridResultType. The flag is checked first, then the
 * current visibility, then the result type. Any input that fails to cast leaves the target
 * unchanged through Binding.DoNothing.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.DataGridHelper
{
    public class CustomVisibility : IMultiValueConverter
    {
        private static CustomVisibility _instance;

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static CustomVisibility Instance
        {
            // Created on first access and reused for all later bindings.
            get { return _instance ?? (_instance = new CustomVisibility()); }
        }

        /// <summary>
        /// Content为文本时显示资源Resource，其他方式显示定义的类型
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
            {
                return Binding.DoNothing;
            }
            if (values.Length < 3)
            {
                return Binding.DoNothing;
            }
            try
            {
                // Example: values {Collapsed, Sum, true} give Visible because the flag wins;
                // {Visible, None, false} give Hidden, which keeps the layout space; {Collapsed,
                // Sum, false} give Collapsed.
                if ((bool)values[2])
                {
                    return Visibility.Visible;
                }
                if ((Visibility)values[0] != Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                return (DataGridResultType)values[1] == DataGridResultType.None
                ? Visibility.Hidden : Visibility.Visible;
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
