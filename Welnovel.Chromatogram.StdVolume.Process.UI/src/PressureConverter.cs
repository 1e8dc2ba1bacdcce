/*
 * Converts pressure between kilopascals and millimetres of mercury (101.325 kPa = 760 mmHg) for a
 * multi-binding. Convert takes the value and its unit from the bound values, and ConvertBack reads
 * the unit from a ComboBox passed as the parameter.
 */
namespace Welnovel.Chromatogram.StdVolume.Process.UI
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Конвертер из кПа в мм.рт.ст.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PressureConverter : MarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call and returned again on later calls to this same
        /// extension object.
        /// </summary>
        private object _instance;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new PressureConverter());
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be a boxed double and values[1] a PressureUnit, or these casts throw.
            var unit = (PressureUnit)values[1];
            var value = (double)values[0];

            // Если в кПа
            if (unit == PressureUnit.kPa)
            {
                return value.ToString();
            }
            
            // Example: 101.325 kPa / 101.325 * 760 gives 760 mmHg.
            value = value / 101.325 * 760d;

            return value.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The parameter must be a ComboBox whose SelectedValue is a PressureUnit.
            var unit = (PressureUnit)((ComboBox)parameter).SelectedValue;
            var result = System.Convert.ToDouble(value);

            // Если в кПа
            if (unit == PressureUnit.kPa)
            {
                return new object[] { result };
            }

            // Inverse of Convert: 760 mmHg / 760 * 101.325 gives 101.325 kPa.
            result = result / 760d * 101.325;
            return new object[] { result, unit };
        }
    }
}
