/*
 * Renders a calibration function as a readable formula or caption for WPF display, either as a
 * binding converter or through the Convert overloads that take a DigitFormat. Polynomials are
 * written term by term from the highest power down. Each term goes through MakeString, and
 * MakeIndex supplies the superscript exponents and subscript coefficient indices. Other function
 * kinds map to a resource caption or a formatted number. The shared instance keeps the chosen
 * format and a symbolic-coefficient flag in fields, so each Convert call depends on the values
 * left by the one before it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using System.Windows.Data;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class FunctionToStr: IValueConverter
    {
        /// <summary>
        /// Created on first read of Instance and then reused by every caller, so _format and
        /// _commonMode are shared between them.
        /// </summary>
        private static FunctionToStr _instance;

        public static FunctionToStr Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FunctionToStr();
                return _instance;
            }
        }

        /// <summary>
        /// Set by the polynomial and average branches of Convert and read by MakeString; when true,
        /// coefficients are printed as K-names instead of numbers.
        /// </summary>
        private bool _commonMode;

    	/// <summary>
    	/// Writes the absolute value of value in decimal, taking each digit glyph from the
    	/// 10-character table digits. For example, 12 with the superscript table gives degree 1:
    	/// first 12/10 = 1 writes "¹" and leaves 2, then 2/1 writes "²".
    	/// </summary>
    	private static string MakeIndex(int value, string digits)
    	{
			var sb = new StringBuilder();
			// The table must hold exactly one glyph per decimal digit; any other length gives a
			// marker string and no digits.
			if (digits.Length != 10) return "!10";
            value = Math.Abs(value);
            // Zero is special-cased because Log10(0) is negative infinity; it still writes one
            // digit through the loop.
            double degree = (value == 0) ? 0.0: Math.Truncate(Math.Log10(System.Convert.ToDouble(value)));
			do
			{
				int space = (int)Math.Pow(10, degree);
				int temp1 = value / space;
				value -= temp1 * space;
				sb.Append(digits[temp1]);
				--degree;
			} while (degree >= 0);
			return sb.ToString();
		}

		/// <summary>
		/// Set only by Convert(CalibrationFunction, DigitFormat) and then kept, so a later binding
		/// call uses the last format passed in.
		/// </summary>
		private DigitFormat _format;

		/// <summary>
		/// Builds one term without its sign, because Convert writes the signs. addOn is the
		/// variable part, such as "X" or "X²".
		/// </summary>
		private string MakeString(double value, int i, string addOn = null)
    	{
    		string add = addOn ?? string.Empty;
			value = Math.Abs(value);
			// Symbolic form, for example i = 2 with add "X²" gives "K₂∙X²", and i = 0 gives "K₀".
			if (_commonMode)
				return "K" + MakeIndex(i, "₀₁₂₃₄₅₆₇₈₉") + (add == string.Empty ? string.Empty : ("∙" + add));
			if (value == 0.0) return string.Empty;
			// A unit coefficient on a variable term prints only the variable, so "X" rather than
			// "1∙X".
			if (value == 1.0 && i != 0) return add;
			if (!string.IsNullOrEmpty(add))
				add = "∙" + add;
			return _format.ToString(value, null) + add;
		}


        /// <summary>
        /// For K = [2, -3, 0.5], not logarithmic, the loop runs i = 2, 1, 0 and builds "Y = 0.5∙X²
        /// - 3∙X + 2", with the numbers shaped by _format.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var poly = value as PolynomialCalibrationFunction;
            if (poly != null)
            {
                bool flgStarted = false;
                const string commonString = "";

            	var sb = new StringBuilder(
                    poly.IsLogarithmic ? string.Format("Lg(Y){0} = ", commonString) : string.Format("Y{0} = ", commonString));
                int startIdx = sb.Length;
                string xStr = poly.IsLogarithmic ? "Lg(X)" : "X";

            	var koltz = poly.K;
                _commonMode = false;

                // With no coefficients, Degree + 1 NaN slots are made in common mode. NaN is
                // neither zero nor negative, so every slot prints joined by " + ", giving "Y =
                // K₁∙X + K₀" for degree 1.
                if (Utils.IsNull(koltz))
                    koltz = new Doubles();
                if (koltz.Count == 0)
                {
                    _commonMode = true;
                    koltz = new Doubles(new double[poly.Degree + 1]);
                    for (int j = 0; j < koltz.Count(); j++)
                        koltz[j] = double.NaN;
                }
                // Zero coefficients are skipped. The constant term is left out when IsK0Zero or
                // IsAddition is set.
                for (int i = koltz.Count() - 1; i >= ((poly.IsK0Zero || poly.IsAddition) ? 1 : 0); --i)
                    if (koltz[i] != 0)
                    {
                        if (!flgStarted)
                        {
                            flgStarted = true;
                            // A leading minus is written when the first printed term is negative.
                            if (koltz[i] < 0)
								sb.Append("-");
                        }
                        else if (koltz[i] < 0) sb.Append(" - ");
                        else sb.Append(" + ");
                        switch (i)
                        {
                            case 0: // Чистый коэффициент
                                sb.Append(MakeString(koltz[i], i));
                                break;
							case 1: // первый коэффициент
								sb.Append(MakeString(koltz[i], i, xStr));
                                break;
                            default:
                                sb.Append(MakeString(koltz[i], i, xStr + MakeIndex(i, "⁰¹²³⁴⁵⁶⁷⁸⁹")));
                                break;
                        }
                    }

                // If no term was written, for example when all coefficients are zero, the formula
                // ends in "0.0".
                if (startIdx == sb.Length)
                    sb.Append("0.0");
                return sb.ToString();
            }

            var piece = value as PiecewiseCalibrationFunction;
            // A finite ZeroQuantity adds a down-arrow prefix to the piecewise caption.
            if (piece != null)
                return (piece.ZeroQuantity.IsFinite() ? "↓" : "") + Welnovel.Analytic31.UserControls.Properties.Resources.FunctionToStr_Convert_Кусочно___линейная;

            var average = value as AverageCalibrationFunction;
            if (average != null)
            {
                _commonMode = false;
                // A zero K gives the bare caption. Otherwise K is formatted through MakeString
                // with index 1, so a K of exactly 1 yields an empty coefficient.
                if (average.K == 0)
                    return Properties.Resources.FunctionSelect_FunctionSelect_YKmidX;
                else
                    return string.Format(Properties.Resources.FunctionToStr_Convert_YKmidX, MakeString(average.K, 1));
            }

            var tab = value as TabularCalibrationFunction;
            if (tab != null)
                return _format.ToString(tab.K, null);

            return Properties.Resources.FunctionToStr_Convert_Функция_не_задана;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion is one-way.
            throw new NotSupportedException();
        }

        public string Convert(CalibrationFunction function, object digitFormat)
        {
            // The object is cast to DigitFormat, so any other non-null type throws an
            // InvalidCastException.
            return Convert(function, (DigitFormat)digitFormat);
        }

		public string Convert(CalibrationFunction function, DigitFormat format)
		{
			// Without a format the result is an empty string and _format is left unchanged.
			if (format == null) return string.Empty;
			_format = format;
			return Convert(function, typeof(string), null, CultureInfo.InvariantCulture) as string;
		}
	}
}
