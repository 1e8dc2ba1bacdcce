/*
 * Turns a bound string into a display name: null, empty or non-string values give
 * GuiUtils.DefString, and any other value goes through Utils.GetProjectName.
 */
using System;
using System.Globalization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Controls.Common;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Classes
{
    internal class NameConverter : ValueConverter
    {
        static NameConverter _instance;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static NameConverter Instance
        {
            get { return _instance??(_instance = new NameConverter()); }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var content = value as string;
            if (string.IsNullOrEmpty(content))
                return GuiUtils.DefString;

            return Utils.GetProjectName(content);
        }
    }

}
