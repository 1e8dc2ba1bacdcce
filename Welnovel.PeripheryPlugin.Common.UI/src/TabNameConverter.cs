/*
 * Builds a tab caption by putting the converter parameter before the bound value, separated by a
 * colon and a space.
 */
using System;
using Welnovel.Controls.Common;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    class TabNameConverter: ValueConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For parameter "A" and value "B", the result is "A: B"; a null part formats as empty
            // text.
            return string.Format("{0}: {1}", parameter, value);
        }

        #region Свойства
        /// <summary>
        /// Экземпляр конвертера
        /// </summary>
        public static TabNameConverter Instance
        {
            get
            {
                return _instance ?? (_instance = new TabNameConverter());
            }
        }
        #endregion Свойства

        #region Закрытые поля

        static TabNameConverter _instance;

        #endregion Закрытые поля
    }
}
