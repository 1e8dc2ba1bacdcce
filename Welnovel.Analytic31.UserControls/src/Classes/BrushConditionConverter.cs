/*
 * Turns a set of bound values into a background brush. The converter parameter must be a
 * ConditionCalculatorsWrapper, which maps the values to its paths and evaluates its condition
 * tuples into a color or null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Classes
{
    internal class BrushConditionConverter : MultiValueConverter
    {
        #region Static Fields

        private static BrushConditionConverter _instance;

        #endregion

        #region Свойства

        public static BrushConditionConverter Instance
        {
            // Lazily creates one shared instance on first access.
            get { return _instance ?? (_instance = new BrushConditionConverter()); }
        }

        #endregion

        #region Public Methods

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!MakeStandartCheck(values)) return Binding.DoNothing;
            var wrapper = parameter as ConditionCalculatorsWrapper;

            if (wrapper == null) return Binding.DoNothing;

            var value = wrapper.Convert(values);
            // No matching color gives the wrapper's DefaultValue, White unless reassigned.
            if (value == null) return wrapper.DefaultValue;

            // A non-null result must be a boxed Color for this cast.
            return new SolidColorBrush((Color) value);
        }

        #endregion
    }
}
