/*
 * Edits a nullable double as text, where empty text means null. ConvertBack strips '=' through
 * PrepereConvertBack, parses the rest as a plain number, falls back to StoreValue and clamps only
 * non-null results.
 */
using System;
using System.Globalization;

namespace Welnovel.Controls.Common
{
    public class NullDoubleValidationConverter : BaseValidationConverter<double?>
    {
        protected override double? MakeInRange (double? value)
        {
            if (value == null)
            {
                return null;
            }

            // Lifted comparisons with null are false, so a null bound is ignored. Min 0 with Max
            // null clamps only from below, e.g. -5 becomes 0, and two null bounds leave every
            // value unchanged.
            if (!(Min >= Max))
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
        /// Unlike the double converter, this parser does no trim and knows no NaN or infinity
        /// names. A parse failure returns defValue and shows the message once per changed text.
        /// </summary>
        protected override double? GetValue(string value, double? defValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            double? result;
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

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToString gives empty text for null, which GetValue maps back to null.
            OldValue = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            return OldValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PrepereConvertBack((string)value);

            double? result = GetValue(CurValue, StoreValue);
            result = MakeInRange(result);

            OldValue = CurValue;
            return result;
        }

        /// <summary>
        /// Evaluates with OpnStatic.Calc; empty text, a false result and an exception all give
        /// null.
        /// </summary>
        public static double? FromStringEx(string value, double? defValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            try
            {
                double result;
                if (OpnStatic.Calc(value, out result))
                {
                    return result;
                }
            }
            catch
            {
            }

            return null;
        }
    }
}
