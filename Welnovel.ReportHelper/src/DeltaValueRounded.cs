/*
 * Rounds a measured value and its tolerance together for reports, so both show the same number of
 * decimals. Set rounds the delta to one or two significant digits (or to a given count), takes the
 * decimal count that rounding produced, and applies it to the value and to both strings. The two
 * static helpers read digits from the value's round-trip text. ValueLess then compares the rounded
 * value with the rounded delta.
 */
using System;
using System.Linq;

using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.ReportHelper
{
    public class DeltaValueRounded
    {
        public double Value { get; set; }

        public double ValueSource { get; set; }

        public string ValueString { get; set; }
        
        public double Delta { get; set; }

        public double DeltaSource { get; set; }

        public string DeltaString { get; set; }

        public bool IsNotRound { get; set; }

        /// <summary>
        /// Create and set value and delta
        /// </summary>
        /// <param name="value"></param>
        /// <param name="delta"></param>
        /// <param name="digitsDelta"> 0 - auto adjusment</param>
        public DeltaValueRounded(double value, double delta, int digitsDelta = 0)
        {
            Set(value, delta, digitsDelta);
        }

        /// <summary>
        /// Trace with delta 0.0456 and auto mode: the first non-zero digit is 4, so one significant
        /// digit is kept. RoundToSignificantDigits gives 0.05 with digits 2, so Value is rounded to
        /// 2 decimals and DeltaString is "0.05".
        /// </summary>
        public void Set (double value, double delta, int digitsDelta = 0)
        {
            Value = value;
            ValueSource = value;

            Delta = delta;
            DeltaSource = delta;
            // The global no-rounding switch is copied at the moment Set runs, so later changes to
            // ReportExt.IsNotRound do not reach this instance.
            IsNotRound = ReportExt.IsNotRound;

            bool isAutoAdjust = digitsDelta == 0;
            int digits;
            var numDigits = FirstNonZeroDigit(delta);

            if (isAutoAdjust)
            {
                // A delta starting with 1 or 2 keeps two significant digits (0.0123 becomes
                // 0.012), and any larger leading digit keeps one.
                digitsDelta = numDigits >= 3 ? 1 : 2;
                delta = ReportExt.RoundToSignificantDigits(delta, digitsDelta, out digits);
            }
            else
            {
                delta = ReportExt.RoundToSignificantDigits(delta, digitsDelta, out digits);
            }

            Delta = delta;

            // значение округляем по значению дельты
           Value = digits!=0
                ?  ReportExt.Round(value, digits)
                : ReportExt.Round(value, FirstNonZeroDigitIndex(value) + 2);

            //если значение дельты равно 0, 
            //то строка округляется по количеству цифр после запятой = digitsDeltа

            DeltaString = ReportExt.Round(Delta, Delta.IsZero() ? digitsDelta : digits, RoundType.F);
            ValueString =  ReportExt.Round(Value, double.IsNaN(Delta) || Delta.IsZero() ? digitsDelta : digits, RoundType.F);
        }
        /// <summary>
        /// first Non ZeroDigit
        /// </summary>
        public static int FirstNonZeroDigit(double value)
        {
            // Zeros and decimal separators are filtered out, and the '-' sign or an exponent
            // letter fails int.TryParse, so -0.07 yields 7. A zero value yields 0.
            foreach (var ch in value.ToString("R").Where(ch => ch != '0' && ch != '.' && ch != ','))
            {
                int digit;
                if (int.TryParse(ch.ToString(), out digit))
                {
                    return digit;
                }
            }

            return 0;
        }

        /// <summary>
        /// The index of first significant digit after decimal point.<br/>
        /// For example: FirstNonZeroDigitIndex(0.004) returns 2  
        /// </summary>
        /// <returns>index of Digit</returns>
        public static int FirstNonZeroDigitIndex(double value)
        {
            string strValue = value.ToString("R").Replace(",", ".");
            // Text with no "0." returns 1; for example, 2.5 gives 1.
            if (!strValue.Contains("0."))
            {
                return 1;
            }

            strValue = strValue.Replace("0.", "");

            for (int i = 0; i < strValue.Length; i++)
            {
                if (strValue[i] != '0')
                { 
                    return i;
                }
            }

            return strValue.Length-1;
        }

        /// <summary>
        /// A NaN delta means no tolerance is set, so outOfNorm is returned. Otherwise the rounded
        /// value passes when it is at most the rounded delta.
        /// </summary>
        public string ValueLess(string pass, string fail, string outOfNorm)
        {
            if (double.IsNaN(Delta))
            {
                return outOfNorm;
            }

            return Value <= Delta ? pass : fail;
        }
    }
}
