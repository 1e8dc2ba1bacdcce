/*
 * WPF value converters that turn int, double and nullable double values into text for display and
 * parse edited text back, clamping results to Min/Max and showing a message box on bad input.
 * Convert records the displayed text in the shared static OldValue. ConvertBack first calls
 * PrepereConvertBack to reset the flags and strip a leading '='. It then parses through GetValue,
 * or GetValueEx for double expressions, with StoreValue as the fallback, clamps with MakeInRange
 * and saves the edited text to OldValue. Messages appear only when the current text differs from
 * OldValue, so unchanged text converts silently.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Controls.Common;
using Welnovel.Panel.Periphery.ASCommon;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;

namespace Welnovel.Panel.Periphery.ASHeadSpace {
	[Localizable(false)]
	public static class StringConst {
		/// <summary>
		/// Display spellings of NaN and the two infinities; the double converter compares trimmed
		/// input against them exactly and emits them from ToString.
		/// </summary>
		public static string Nan = "-";
		public static string PositiveInfinity = "+∞";
		public static string NegativeInfinity = "-∞";
	}

	/// <summary>
	/// Generic base that holds the bounds, the fallback value and the per-edit message flags, while
	/// subclasses supply parsing, clamping and both converter directions.
	/// </summary>
	public abstract class BaseValidationConverter<T> : IValueConverter {
		#region Public Fields

		/// <summary>
		/// Format templates: ErrRange takes Min and Max as {0} and {1}, ErrBig takes Min and
		/// ErrSmall takes Max.
		/// </summary>
		protected const string ErrRange = "Число должно быть в диапазоне от {0} до {1}";
		protected const string ErrBig = "Число должно быть больше {0}";
		protected const string ErrSmall = "Число должно быть меньше {0}";
		protected const string ErrNotNumber = "Число было введено неразборчиво";
		protected const string ErrNotRange = "Диапазон был введен с ошибками";
		protected const string ErrSameRange = "Диапазон от {0} до {1} бессмысленен";

		/// <summary>
		/// Static, so all converter instances and types share one last-displayed text; messages are
		/// suppressed when the edited text equals it.
		/// </summary>
		protected static string OldValue = string.Empty;
		protected T _min;
		protected T _max;

		#endregion Public Fields

		#region Public Properties

		/// <summary>
		/// Fallback returned when text fails to parse; ConvertBack reads it but never assigns it,
		/// so the owner must keep it current.
		/// </summary>
		public T StoreValue { get; set; }

		/// <summary>
		/// Edited text with any leading '=' removed; it is compared with OldValue to decide whether
		/// a message may appear.
		/// </summary>
		protected string CurValue { get; private set; }
		protected bool IsRangeMessageShown { get; private set; }
		protected bool IsErrNotNumberShown { get; private set; }
		protected bool IsExpression { get; private set; }

		#endregion Public Properties

		#region Properties

		/// <summary>
		/// Bounds are stored without checks; in every MakeInRange override, Min &gt;= Max turns
		/// clamping off.
		/// </summary>
		public T Min {
			get { return _min; }
			set {
				_min = value;
			}
		}

		public T Max {
			get { return _max; }
			set {
				_max = value;
			}
		}

		#endregion Properties

		#region Abstract Methods
		/// <summary>
		/// Returns the value limited to [Min, Max] and may show the range message.
		/// </summary>
		protected abstract T MakeInRange(T value);

		/// <summary>
		/// Parses text, returning defValue when parsing fails.
		/// </summary>
		protected abstract T GetValue(string value, T defValue);

		#endregion Abstract Methods

		#region Protected Methods

		/// <summary>
		/// Resets per-edit message flags so each error box is shown at most once per ConvertBack; a
		/// leading '=' marks an expression and is stripped.
		/// </summary>
		protected void PrepereConvertBack(string value) {
			IsRangeMessageShown = false;
			IsErrNotNumberShown = false;
			CurValue = value;
			// Null or empty text is never an expression; for example "=2+3" sets IsExpression and
			// leaves CurValue as "2+3".
			if (string.IsNullOrEmpty(value))
				IsExpression = false;
			else
				IsExpression = value.Length > 0 && value[0] == '=';
			if (IsExpression)
				CurValue = CurValue.Substring(1);
		}

		protected void RangeMessageBeenShown(string message) {
			// The flag is set before the modal box opens, so later checks in the same ConvertBack
			// pass skip a second message.
			IsRangeMessageShown = true;
			MessageBox.Show(message);
		}

		protected void ErrNotNumberBeenShown(string message) {
			IsErrNotNumberShown = true;
			MessageBox.Show(message);
		}

		#endregion Protected Methods

		#region IValueConverter

		public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

		public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

		#endregion IValueConverter
	}

	public class IntValidationConverter : BaseValidationConverter<int> {
		#region Public Methods

		public IntValidationConverter() {
			// MinValue + 1 and MaxValue act as "no bound" markers for choosing which range message
			// to show.
			Min = int.MinValue + 1;
			Max = int.MaxValue;
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// For example, Min 0 with Max left at int.MaxValue shows ErrBig with 0, and both defaults
		/// show ErrSmall with int.MaxValue.
		/// </summary>
		protected void ShowRangeMessage() {
			// Both bounds set gives the range message; only Min set gives "greater than";
			// otherwise "less than".
			if (Min > int.MinValue + 1 && Max < int.MaxValue)
				RangeMessageBeenShown(string.Format(ErrRange, Min, Max));
			else if (Min > int.MinValue + 1)
				RangeMessageBeenShown(string.Format(ErrBig, Min));
			else
				RangeMessageBeenShown(string.Format(ErrSmall, Max));
		}

		#endregion Protected Methods

		#region Overrides of BaseValidationConverter<int>

		protected override int MakeInRange(int value) {
			// Min >= Max disables clamping, so equal bounds never clamp.
			if (Min >= Max)
				return value;
			if (value < Min) {
				value = Min;
				// Out-of-range values are clamped, e.g. 150 with Max 100 becomes 100, and the
				// message only appears for newly typed text.
				if (CurValue != OldValue && !IsRangeMessageShown)
					ShowRangeMessage();
			}
			else if (value > Max) {
				value = Max;
				if (CurValue != OldValue && !IsRangeMessageShown)
					ShowRangeMessage();
			}
			return value;
		}

		protected override int GetValue(string value, int defValue) {
			int i;
			try {
				// Under invariant culture, text like "12.5", "abc" or "3000000000" throws and
				// falls back, while null text yields 0 rather than the fallback.
				i = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			catch {
				// Unparsable text keeps the last stored value instead of failing the binding.
				i = defValue;
				if (CurValue != OldValue && !IsErrNotNumberShown)
					ErrNotNumberBeenShown(ErrNotNumber);
			}
			return i;
		}

		#region IValueConverter

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Recording exactly what is displayed lets ConvertBack treat untouched text as
			// unchanged and suppress repeat messages.
			OldValue = value.ToString();
			return OldValue;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// PrepereConvertBack must run first because it sets CurValue and clears the flags that
			// GetValue and MakeInRange check.
			PrepereConvertBack((string)value);

			var i = GetValue(CurValue, StoreValue);
			// The fallback value is clamped as well, so a stale StoreValue outside the bounds is
			// pulled back in.
			i = MakeInRange(i);
			// Stores the text without the '=' prefix.
			OldValue = CurValue;
			return i;
		}
		#endregion IValueConverter
		

		#endregion Overrides of BaseValidationConverter<int>
	}

	/// <summary>
	/// There is no constructor, so Min and Max both start at 0, and clamping stays off until the
	/// bounds are set with Min &lt; Max.
	/// </summary>
	public class DoubleValidationConverter : BaseValidationConverter<double> {
		#region Overrides of BaseValidationConverter<double>

		protected override double MakeInRange(double value) {
			if (Min >= Max)
				return value;
			if (value < Min) {
				value = Min;
				// Either side out of range shows the full ErrRange text, unlike the int
				// converter's one-sided messages.
				if (CurValue != OldValue && !IsRangeMessageShown)
					RangeMessageBeenShown(String.Format(ErrRange, Min, Max));
			}
			else if (value > Max) {
				value = Max;
				if (CurValue != OldValue && !IsRangeMessageShown)
					RangeMessageBeenShown(String.Format(ErrRange, Min, Max));
			}
			return value;
		}

		[Localizable(false)]
		public static double FromString(string value) {
			if (string.IsNullOrEmpty(value))
				return double.NaN;

			value = value.Trim();
			if (value == StringConst.Nan)
				return double.NaN;
			if (value == StringConst.NegativeInfinity)
				return double.NegativeInfinity;
			if (value == StringConst.PositiveInfinity)
				return double.PositiveInfinity;
			try {
			    // Commas become dots so "1,5" parses as 1.5 under invariant culture.
			    value = value.ReplaceEx(",", ".");
				return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch {
				return 0;
			}
		}

		[Localizable(false)]
		protected override double GetValue(string value, double defValue) {
			// Clearing the box stores NaN, not the fallback; trimming lets " +∞ " match the
			// special strings.
			if (string.IsNullOrEmpty(value))
				return double.NaN;

			value = value.Trim();
			if (value == StringConst.Nan)
				return double.NaN;
			if (value == StringConst.NegativeInfinity)
				return double.NegativeInfinity;
			if (value == StringConst.PositiveInfinity)
				return double.PositiveInfinity;
			double i;
			try {
                value = value.ReplaceEx(",", ".");
				i = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch {
				i = defValue;
				if (CurValue != OldValue && !IsErrNotNumberShown)
					ErrNotNumberBeenShown(ErrNotNumber);
			}
			return i;
		}

		protected double GetValueEx(string value, double defValue) {
			if (string.IsNullOrEmpty(value))
				return double.NaN;
			value = value.Trim();

			if (value == StringConst.Nan)
				return double.NaN;
			if (value == StringConst.NegativeInfinity)
				return double.NegativeInfinity;
			if (value == StringConst.PositiveInfinity)
				return double.PositiveInfinity;
			double i;
			// Only '=' input reaches here; the expression is evaluated and its error text is shown
			// on failure.
			if (!OpnStatic.Calc(value, out i)) {
				i = defValue;
				if (CurValue != OldValue && !IsErrNotNumberShown)
					ErrNotNumberBeenShown(OpnStatic.LastError);
			}
			return i;
		}

		public static string ToString(object value, object format = null) {
			try {
				return value.IsNull() ? null : ToString(System.Convert.ToDouble(value), format);
			}
			catch (Exception) {
				return null;
			}
		}

		public static bool IsSpecialValue(double value, out string sValue) {
			// When no special value matches, sValue stays empty and the caller formats the number
			// normally.
			sValue = string.Empty;
			if (double.IsNaN(value)) {
				sValue = StringConst.Nan;
				return true;
			}
			if (double.IsPositiveInfinity(value)) {
				sValue = StringConst.PositiveInfinity;
				return true;
			}
			if (double.IsNegativeInfinity(value)) {
				sValue = StringConst.NegativeInfinity;
				return true;
			}
			return false;
		}

		public static string ToString(double value, object format = null) {
			string result;
			if (IsSpecialValue(value, out result))
				return result;

			if (!format.IsNull())
				return string.Format(CultureInfo.InvariantCulture, "{0:" + format + "}", value);
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		#region IValueConverter

		[Localizable(false)]
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Null and collection values display as empty; a parameter such as 2 formats as "F2".
			var s = value.IsNull()
				? string.Empty
				: value is IEnumerable
					? string.Empty
					: ToString(System.Convert.ToDouble(value), parameter.IsNull() ? null : "F" + parameter);
			// Collections and null also reset OldValue to empty, so editing from an empty box
			// counts as new text.
			OldValue = s;
			return OldValue;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			PrepereConvertBack((string)value);

			// Text starting with '=' goes to the expression evaluator and other text to plain
			// parsing; both fall back to StoreValue.
			var d = IsExpression ? GetValueEx(CurValue, StoreValue) : GetValue(CurValue, StoreValue);
			d = MakeInRange(d);
			OldValue = CurValue;
			return d;
		}

		#endregion IValueConverter

		#endregion Overrides of BaseValidationConverter<double>
	}

	/// <summary>
	/// Min and Max start as null; lifted comparisons with null are false, so a null bound never
	/// clamps its side.
	/// </summary>
	public class NullDoubleValidationConverter : BaseValidationConverter<double?> {
		#region Overrides of BaseValidationConverter<double?>

		protected override double? MakeInRange(double? value) {
			// A null result, as from empty text, passes through unclamped.
			if (value == null)
				return null;

			if (Min >= Max)
				return value;
			if (value < Min) {
				value = Min;
				if (CurValue != OldValue && !IsRangeMessageShown)
					RangeMessageBeenShown(String.Format(ErrRange, Min, Max));
			}
			else if (value > Max) {
				value = Max;
				if (CurValue != OldValue && !IsRangeMessageShown)
					RangeMessageBeenShown(String.Format(ErrRange, Min, Max));
			}
			return value;
		}

		[Localizable(false)]
		protected override double? GetValue(string value, double? defValue) {
			// Empty text clears the value to null instead of falling back.
			if (string.IsNullOrEmpty(value))
				return null;

			// This path neither trims nor recognises the StringConst spellings, so text like "-"
			// fails to parse and shows the not-a-number message.
			double? i;
			try {
                value = value.ReplaceEx(",", ".");
				i = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch {
				i = defValue;
				if (CurValue != OldValue && !IsErrNotNumberShown)
					ErrNotNumberBeenShown(ErrNotNumber);
			}
			return i;
		}

		#region IValueConverter

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Convert.ToString turns null into an empty string, which GetValue maps back to null
			// on the return trip.
			OldValue = System.Convert.ToString(value, CultureInfo.InvariantCulture);
			return OldValue;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			PrepereConvertBack((string)value);

			var d = GetValue(CurValue, StoreValue);
			d = MakeInRange(d);
			// Saving the edited text means re-submitting the same text shows no further messages.
			OldValue = CurValue;
			return d;
		}

		#endregion IValueConverter

		#endregion Overrides of BaseValidationConverter<double?>
	}
}
