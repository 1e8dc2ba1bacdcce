/*
 * Turns a missing value into a visible marker: null gives Visible, and any other value gives
 * Collapsed. Only Convert is overridden here, and Instance supplies one shared converter.
 */
using System;
using System.Windows;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    class ObjToVisibility : ValueConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In the method column, having no selected method makes the red rectangle appear.
            return value == null ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Свойства
        /// <summary>
        /// Экземпляр конвертера
        /// </summary>
        public static ObjToVisibility Instance
        {
            get
            {
                return _instance ?? (_instance = new ObjToVisibility());
            }
        }
        #endregion Свойства

        #region Закрытые поля

        static ObjToVisibility _instance;

        #endregion Закрытые поля
    }
}
