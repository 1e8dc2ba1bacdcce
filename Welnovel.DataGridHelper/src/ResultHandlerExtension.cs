using System.Windows;
using System.Windows.Controls;

namespace Welnovel.DataGridHelper
{
    /// <summary>
    /// 求值扩展类
    /// </summary>
    public static class ResultHandlerExtension
    {
        /// <summary>
        /// 将值作为 DependencyObject 的附加属性进行设置
        /// 是否读取Value值计算数值结果
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetContainsNumbers(DataGridColumn element, bool value)
        {
            // The default is true, so a column counts as numeric until this is set to false.
            element.SetValue(ContainsNumbersProperty, value);
        }

        /// <summary>
        /// 获取附加属性值
        /// </summary>
        /// <param name="element">DataGridColumn</param>
        /// <returns></returns>
        public static bool GetContainsNumbers(this DataGridColumn element)
        {
            return (bool)element.GetValue(ContainsNumbersProperty);
        }

        /// <summary>
        /// 是否读取Value值计算数值结果
        /// </summary>
        public static readonly DependencyProperty ContainsNumbersProperty =
            DependencyProperty.RegisterAttached("ContainsNumbers", typeof(bool), typeof(ResultHandlerExtension), new PropertyMetadata(true));
    }
}
