/*
 * Holds the state shared by the text-validating converters. Convert records the shown text in
 * OldValue. ConvertBack calls PrepereConvertBack, parses through GetValue, clamps through
 * MakeInRange and then stores the typed text back in OldValue. A message appears only when the
 * typed text differs from OldValue, and the two flags limit each kind of message to one per
 * ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Controls.Common
{
    public abstract class BaseValidationConverter<T> : IValueConverter
    {
        /// <summary>
        /// Message formats for MessageBox; {0} and {1} are filled with Min and Max, or with one
        /// bound alone.
        /// </summary>
        protected const string ErrRange = "Число должно быть в диапазоне от {0} до {1}";
        protected const string ErrBig = "Число должно быть больше {0}";
        protected const string ErrSmall = "Число должно быть меньше {0}";
        protected const string ErrNotNumber = "Число было введено неразборчиво";
        protected const string ErrNotRange = "Диапазон был введен с ошибками";
        protected const string ErrSameRange = "Диапазон от {0} до {1} бессмысленен";

        /// <summary>
        /// A static field in a generic class is kept once per closed type. All
        /// DoubleValidationConverter instances share one OldValue, and IntValidationConverter
        /// instances share another.
        /// </summary>
        protected static string OldValue = string.Empty;

        protected T _min;
        protected T _max;

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Fallback that the derived parsers return when the text fails to parse; it is read here
        /// but never written.
        /// </summary>
        public T StoreValue
        {
            get;
            set;
        }

        protected string CurValue
        {
            get;
            private set;
        }
        
        protected bool IsRangeMessageShown
        {
            get;
            private set;
        }

        protected bool IsErrNotNumberShown
        {
            get;
            private set;
        }

        protected bool IsExpression
        {
            get;
            private set;
        }

        public T Min
        {
            get
            {
                return _min;
            }
            set
            {
                _min = value;
            }
        }

        public T Max
        {
            get
            {
                return _max;
            }
            
            set
            {
                _max = value;
            }
        }

        protected virtual T MakeInRange (T value)
        {
            throw new NotImplementedException();
        }

        protected virtual T GetValue(string value, T defValue)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs first in each ConvertBack. It clears both message flags and strips one leading '='
        /// that marks an expression, e.g. "=2*3" gives CurValue "2*3" and IsExpression true. Null
        /// or empty text is never an expression.
        /// </summary>
        protected void PrepereConvertBack(string value)
        {
            IsRangeMessageShown = false;
            IsErrNotNumberShown = false;
            CurValue = value;

            if (string.IsNullOrEmpty(value))
            {
                IsExpression = false;
            }
            else
            {
                IsExpression = ((value.Length > 0) && (value[0] == '='));
            }

            if (IsExpression)
            {
                CurValue = CurValue.Substring(1);
            }
        }

        /// <summary>
        /// Sets the flag before showing the box, so later checks in the same ConvertBack skip a
        /// second range message.
        /// </summary>
        protected void RangeMessageBeenShown(string message)
        {
            IsRangeMessageShown = true;
            MessageBox.Show(message);
        }

        protected void ErrNotNumberBeenShown(string message)
        {
            IsErrNotNumberShown = true;
            MessageBox.Show(message);
        }
    }
}
