using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses.PDA;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Конвертор показаний времени в Y в окне анализа пика ПДА компоненты
    /// </summary>
    public class TimeToClarityConveter : IValueConverter
    {
        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        private static TimeToClarityConveter _instance;
        
        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        public static TimeToClarityConveter Instance
        {
            get { return _instance ?? (_instance = new TimeToClarityConveter()); }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the target-to-source direction is used; this direction never updates the
            // target.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // NaN is the answer for a missing wrapper, missing points, or a time outside the point
            // range.
            const double result = double.NaN;

            var clarityWrapper = parameter as PeakClarityWrapper;
            if (clarityWrapper == null)
                return result;

            // value must be a boxed double or the cast throws.
            var time = (double)value;
            var points = clarityWrapper.ClarityPoints;
            if (points == null)
                return result;

            var isFirst = true;
            foreach (var point in points)
            {
                if (isFirst)
                {
                    isFirst = false;

                    // A time before the first point's X gives NaN instead of the first point's Y.
                    if (time < point.X)
                        return result;
                }

                // Returns the Y of the first point at or past the time, with no interpolation; for
                // points with X 1, 2, 3 and a time of 1.5 it returns the Y at X 2. The points are
                // assumed to be in ascending X order, and a time past the last X gives NaN.
                if (point.X >= time)
                    return point.Y;
            }

            return result;
        }
    }
}
