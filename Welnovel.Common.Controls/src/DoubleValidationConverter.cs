/*
 * Converts doubles to text and back, writing NaN and infinities as StringConst names. ConvertBack
 * strips a leading '=' and then either evaluates the rest with OpnStatic.Calc or parses it as a
 * number. On failure it falls back to StoreValue, can swap NaN for StoreValue, and clamps to
 * Min..Max. The static helpers parse the same way without message boxes.
 */
using System;
using System.Globalization;

namespace Welnovel.Controls.Common
{
    public class DoubleValidationConverter : BaseValidationConverter<double>
    {
        /// <summary>
        /// Clamps only when Min &lt; Max, so with both left at 0 nothing is clamped. E.g. Min 0,
        /// Max 10 and value 12 give 10 and one range message, unless the text equals OldValue.
        /// </summary>
        protected override double MakeInRange (double value)
        {
            if (Min < Max)
            {
                if (value < Min)
                {
                    value = Min;
                    if (CurValue != OldValue)
                    {
                        if (!IsRangeMessageShown)
                        {
                            RangeMessageBeenShown(string.Format(ErrRange, Min, Max));
                        }
                    }
                }
                else if (value > Max)
                {
                    value = Max;
                    if (CurValue != OldValue)
                    {
                        if (!IsRangeMessageShown)
                        {
                            RangeMessageBeenShown(string.Format(ErrRange, Min, Max));
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Parses without messages. Null or empty text gives NaN, the StringConst names give NaN or
        /// an infinity, and unparsable text gives 0, e.g. "abc" gives 0.
        /// </summary>
        public static double FromString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            value = value.Trim();

            if (value == StringConst.Nan)
            {
                return double.NaN;
            }

            if (value == StringConst.NegativeInfinity)
            {
                return double.NegativeInfinity;
            }

            if (value == StringConst.PositiveInfinity)
            {
                return double.PositiveInfinity;
            }

            try
            {
                // The text passes through Utils.ReplaceEx with a comma and a dot, then is parsed
                // with the invariant culture, whose decimal separator is the dot.
                value = Utils.ReplaceEx(value, ",", ".");
                return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return 0d;
            }
        }

        /// <summary>
        /// Evaluates text with OpnStatic.Calc; a false result or an exception returns defValue and
        /// sets succes to false. Empty text returns NaN with succes still true.
        /// </summary>
        public static double FromStringEx(string value, double defValue, out bool succes)
        {
            succes = true;

            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            value = value.Trim();

            if (value == StringConst.Nan)
            {
                return double.NaN;
            }

            if (value == StringConst.NegativeInfinity)
            {
                return double.NegativeInfinity;
            }

            if (value == StringConst.PositiveInfinity)
            {
                return double.PositiveInfinity;
            }

            double result;

            try
            {
                if (!OpnStatic.Calc(value, out result))
                {
                    result = defValue;
                    succes = false;
                }   
            }           
            catch (Exception)
            {
                result = defValue;
                succes = false;
            }

            return result;
        }

        public static double FromStringEx(string value, double defValue)
        {
            bool b;
            return FromStringEx(value, defValue, out b);
        }

        /// <summary>
        /// Handles text without a leading '='. A failed parse returns defValue, which ConvertBack
        /// passes as StoreValue, and shows the not-a-number message once if the text changed since
        /// OldValue was set.
        /// </summary>
        protected override double GetValue (string value, double defValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            value = value.Trim();

            if (value == StringConst.Nan)
            {
                return double.NaN;
            }

            if (value == StringConst.NegativeInfinity)
            {
                return double.NegativeInfinity;
            }

            if (value == StringConst.PositiveInfinity)
            {
                return double.PositiveInfinity;
            }
            
            double result;
            try
            {
                value = Utils.ReplaceEx(value, ",", ".");
                result = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                result = defValue;

                if (CurValue != OldValue)
                {
                    if (!IsErrNotNumberShown)
                    {
                        ErrNotNumberBeenShown(ErrNotNumber);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handles expression text, and on failure shows OpnStatic.LastError. Calc is not wrapped
        /// in try here, so its exceptions reach ConvertBack's caller.
        /// </summary>
        protected double GetValueEx (string value, double defValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return double.NaN;
            }

            value = value.Trim();

            if (value == StringConst.Nan)
            {
                return double.NaN;
            }

            if (value == StringConst.NegativeInfinity)
            {
                return double.NegativeInfinity;
            }

            if (value == StringConst.PositiveInfinity)
            {
                return double.PositiveInfinity;
            }

            double result;
            if (!OpnStatic.Calc(value, out result))
            {
                result = defValue;

                if (CurValue != OldValue)
                {
                    if (!IsErrNotNumberShown)
                    {
                        ErrNotNumberBeenShown(OpnStatic.LastError);
                    }
                }   
            }

            
            return result;
        }
        
        /// <summary>
        /// Returns null for values that Utils.IsNull accepts and for any failure converting to
        /// double or formatting.
        /// </summary>
        public static string ToString (object value, object format = null)
        {
            try
            {
                if (Utils.IsNull(value))
                {
                    return null;
                }

                return ToString(System.Convert.ToDouble(value), format);
            }
            catch (Exception)
            {
                return null;
            }  
        }

        /// <summary>
        /// Maps NaN, positive infinity and negative infinity to StringConst names; sValue stays
        /// empty for ordinary numbers.
        /// </summary>
        public static bool IsSpecialValue(double value, out string sValue)
        {
            sValue = string.Empty;

            if (double.IsNaN(value))
            {
                sValue = StringConst.Nan;
                return true;
            }

            if (double.IsPositiveInfinity(value))
            {
                sValue = StringConst.Infinity;
                return true;
            }

            if (double.IsNegativeInfinity(value))
            {
                sValue = StringConst.NegativeInfinity;
                return true;
            }

            return false;
        }

        public static string ToString(double value, object format = null)
        {
            string sValue;
            if (IsSpecialValue(value, out sValue))
            {
                return sValue;
            }

            if (!Utils.IsNull(format))
            {
                // The format goes into a composite format item, e.g. format "F2" and 3.14159 give
                // "3.14".
                return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}", value);
            }

            // Without a format the value goes through decimal, and a magnitude beyond decimal's
            // range makes Convert.ToDecimal throw OverflowException.
            return System.Convert.ToString(System.Convert.ToDecimal(value), CultureInfo.InvariantCulture);
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and IEnumerable values, strings included, show as empty text. A null or "NoNaN"
            // parameter means no format, and any other parameter p becomes "F" + p, e.g. "3" shows
            // 2.5 as "2.500".
            OldValue = Utils.IsNull(value)
                ? string.Empty
                : (value is System.Collections.IEnumerable)
                    ? string.Empty
                    : ToString(System.Convert.ToDouble(value),
                        Utils.IsEq(parameter, new[] {"NoNaN", null})
                            ? (object) null
                            : ("F" + parameter));

            return OldValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PrepereConvertBack((string)value);

            double result = IsExpression ? GetValueEx(CurValue, StoreValue) : GetValue(CurValue, StoreValue);

            // With "NoNaN", empty text, which parses to NaN, keeps StoreValue instead.
            if (Utils.IsEq(parameter, new [] {"NoNaN"}))
            {
                if (double.IsNaN(result))
                {
                    result = StoreValue;
                }
            }

            result = MakeInRange(result);

            // The typed text, without its '=', becomes OldValue, so the same text does not raise
            // messages again.
            OldValue = CurValue;
            return result;
        }
    }
}
