/*
 * Turns a graduation level int into display text: 0 becomes the resource string
 * GraduationLevelSelector_Init_нет, and any other level becomes its number. The value must be a
 * boxed int, or the cast fails.
 */
using System;
using System.Globalization;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.Properties;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    public class GradLevelConverter : ValueConverter
    {
        #region свойство Instance

        private static GradLevelConverter _instance;

        public static GradLevelConverter Instance
        {
            get
            {
                return _instance ??
                       (_instance =
                        new GradLevelConverter());
            }
        }

        #endregion

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int gradLevel = (int)value;
            return gradLevel == 0 ? Resources.GraduationLevelSelector_Init_нет : value.ToString();
        }
    }
}
