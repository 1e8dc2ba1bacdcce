/*
 * Decides whether the prelaunch area applies, from bound flags and a Param in the third slot. A
 * Param of device J or P with id GCBIsoBar whose assigned collection holds more than three items
 * forces true. Otherwise the first bool among all values decides, and null is returned when there
 * is none. ConvertBack copies one bool into two slots.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.Helpers {
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Welnovel.Panel.Common;


    /// <summary> Преобразует ДАННЫЕ, ПАРАМЕТР в значение предпусковой области. </summary>
    public class PrelaunchConverter : IMultiValueConverter {

        #region .  Конструкторы  .

        //-------------------------------------------------------------------------
        //  PrelaunchConverter::PrelaunchConverter
        //-------------------------------------------------------------------------
        ///<summary> Конструктор. </summary>
        public PrelaunchConverter() {

        }

        #endregion


        #region .  Внутренняя реализация  .

        //-------------------------------------------------------------------------
        //  PrelaunchConverter::Convert
        //-------------------------------------------------------------------------
        ///<summary> Конвертировать данные в значения. </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null)
                return null;

            if (values.Length < 3)
                return null;


            // The Param check runs first, so when it matches it overrides any bool flags.
            var param = values[2] as Param;
            if (param != null) {
                if (param.Id.DeviceId == "J" || param.Id.DeviceId == "P")
                    if (param.Id.ParamId == "GCBIsoBar" && param.Assigned is IEnumerable && ((IEnumerable) param.Assigned).OfType<object>().Count() > 3)
                        return true;
            }

            // OfType<bool> skips nulls, unset values and the Param itself; e.g. values {unset,
            // true, param} give {true}.
            var allValues = values.OfType<bool>().ToArray();
            if (!allValues.Any())
                return null;

            // The array is non-empty here, so this is simply its first element.
            return allValues.FirstOrDefault();
        }

        //-------------------------------------------------------------------------
        //  PrelaunchConverter::ConvertBack
        //-------------------------------------------------------------------------
        ///<summary> Преобразовать значения в данные. </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // The value must be a bool; the cast throws otherwise.
            var boolValue = (bool) value;
            return new object[] { boolValue, boolValue };
        }

        #endregion
    }
}
