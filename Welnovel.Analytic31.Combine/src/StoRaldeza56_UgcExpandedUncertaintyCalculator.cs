/*
 * Turns a concentration into an absolute error using a fixed piecewise linear table from 0.0005 to
 * 25, with no component lookup and no state. Out-of-range input returns 0 and writes the violated
 * bound to rangeInfo with an HTML-escaped < or >.
 */
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Расчет характеристик точности для Уг
    /// </summary>
    public class StoRaldeza56_UgcExpandedUncertaintyCalculator
    {
        #region Public Methods

        /// <summary>
        /// Метод расчета абсолютной погрешности
        /// </summary>
        /// <param name="x"></param>
        /// <param name="rangeInfo"></param>
        /// <returns></returns>
        public double CalcWAbsoluteError(double x, out string rangeInfo)
        {
            rangeInfo = "";
            // Starts at 0 rather than NaN, so out-of-range input returns 0 directly.
            double result = 0;
            // ***** для всех остальных компонентов  *****
            if (x < 0.0005)
            {
                rangeInfo = "&lt;0.0005";
            }
            else if (x >= 0.0005 && x <= 0.005)
            {
                result = 0.00028 + 0.54 * x;
            }
            else if (x > 0.005 && x <= 0.01)
            {
                result = 0.0019 + 0.22 * x;
            }
            else if (x > 0.01 && x <= 0.1)
            {
                result = 0.0014 + 0.27 * x;
            }
            else if (x > 0.1 && x <= 0.5)
            {
                result = 0.0012 + 0.27 * x;
            }
            else if (x > 0.5 && x <= 1)
            {
                result = 0.07 + 0.13 * x;
            }
            else if (x > 1 && x <= 5)
            {
                // Example: 2 gives 0.02 + 0.36 = 0.38.
                result = 0.02 + 0.18 * x;
            }
            else if (x > 5 && x <= 10)
            {
                result = 0.4 + 0.1 * x;
            }
            else if (x > 10 && x <= 25)
            {
                result = 0.7 + 0.07 * x;
            }
            else
            {
                // A NaN x fails every comparison and ends here, so it is reported as above 25.
                rangeInfo = "&gt;25.0";
            }
            //результат  найденный по сертификату
            return result;
        }

        #endregion
    }
}
