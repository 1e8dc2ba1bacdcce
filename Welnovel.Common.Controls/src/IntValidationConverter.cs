/*
 * Edits an int as text. Convert records value.ToString() as OldValue. ConvertBack parses the typed
 * text, falls back to StoreValue, and clamps to Min..Max with a message worded by which bounds
 * were set.
 */
using System;
using System.Globalization;

namespace Welnovel.Controls.Common
{
    public class IntValidationConverter : BaseValidationConverter<int>
    {
        public IntValidationConverter()
        {
            // The lower default is one above int.MinValue; ShowRangeMessage treats both defaults
            // as no bound.
            Min = -2147483647;
            Max = Int32.MaxValue;
        }

        /// <summary>
        /// Both bounds set gives the range message, only Min set gives the greater-than message,
        /// and otherwise the less-than message is used. E.g. Min 1 with Max at its default reads as
        /// greater than 1.
        /// </summary>
        protected void ShowRangeMessage()
        {
            if ((Min > -2147483647) && (Max < Int32.MaxValue))
            {
                RangeMessageBeenShown(string.Format(ErrRange, Min, Max));
            }
            else if (Min > -2147483647)
            {
                RangeMessageBeenShown(string.Format(ErrBig, Min));
            }
            else
            {
                RangeMessageBeenShown(string.Format(ErrSmall, Max));
            }
        }
        
        protected override int MakeInRange(int value)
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
                            ShowRangeMessage();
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
                            ShowRangeMessage();                    
                        }    
                    }
                }
            }

            return value;
        }
        
        protected override int GetValue(string value, int defValue)
        {
            int result;

            try
            {
                // Convert.ToInt32 returns 0 for null and throws for empty, non-integer or
                // out-of-range text such as "3000000000", which falls back to defValue. There is
                // no comma replacement or evaluation, so "=5" parses as 5 once '=' is stripped.
                result = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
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
            // ToString uses the current culture, and a null value throws.
            OldValue = value.ToString();
            return OldValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PrepereConvertBack((string)value);

            int result = GetValue(CurValue, StoreValue);
            result = MakeInRange(result);

            OldValue = CurValue;
            return result;
        }
    }
}
