/*
 * Converts a boolean into Visible or Collapsed, where only a boxed true counts as true and any
 * non-null ConverterParameter inverts the result. Instance exposes one shared converter.
 */
using System;
using System.Globalization;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public class ConfigConverter : ValueConverter
    {
        #region Свойства
        /// <summary>
        /// Экземпляр конвертера
        /// </summary>
        public static ConfigConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new ConfigConverter());
            }
        }
        #endregion Свойства

        #region Закрытые поля
        static ConfigConverter _instance;
        #endregion Закрытые поля

        #region Приватные и защищенные методы

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // true.Equals rejects null, strings and other types, so a value of "True" or null
            // gives Collapsed without a parameter. With parameter "x", a value of true gives
            // Collapsed and null gives Visible.
            bool condition = true.Equals(value);
            if (parameter != null)
                condition = !condition;

            return condition ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion Приватные и защищенные методы
    }
}
