/*
 * Returns a light blue brush when the bound value equals the converter parameter, and null
 * otherwise. In a binding this highlights only the item whose level number matches the parameter.
 */
using System;
using System.Globalization;

using System.Windows.Media;

using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
	public class GraduationLevelNumberToBrush : ValueConverter
    {
        #region свойство Instance

        private static GraduationLevelNumberToBrush _instance;

        /// <summary>
        /// Creates one shared instance on first use and returns the same one after that.
        /// </summary>
        public static GraduationLevelNumberToBrush Instance
        {
            get
            {
                return _instance ??
                       (_instance =
                        new GraduationLevelNumberToBrush());
            }
        }

        #endregion

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			if (!value.Equals(parameter))
				return null;
				
            return Brushes.LightBlue;
        }
    }
}
