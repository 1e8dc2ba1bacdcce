/*
 * Value converter that turns any bound value into a label: a localized formula prefix, a space,
 * then the value's text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls {
    public class FormulaKeyConverter : ValueConverter {
        #region Statics
        private static FormulaKeyConverter _instance;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static FormulaKeyConverter Instance { get { return _instance ?? (_instance = new FormulaKeyConverter()); } }
        #endregion

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null value yields just the prefix and a trailing space, since string concatenation
            // treats null as empty.
            return Resources.FormulaKeyConverter_Convert_Формула + " " + value;
        }
    }
}
