/*
 * Shared report formatting helpers: rounding doubles to fixed, significant or exponent notation
 * driven by a format code such as "F2", writing calibration functions as readable equations, and
 * converting images, paths and units. The format code is parsed by Round(double, string), which
 * delegates to Round(double, int, RoundType), which in turn uses RoundToSignificantDigits for "G".
 * The static IsNotRound switch makes the format-code rounding return round-trip text instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Text.RegularExpressions;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper.Properties;

using MessagingToolkit.QRCode.Codec;

namespace Welnovel.ReportHelper
{
    public static class ReportExt
    {
        public static NumberFormatInfo NumberFormat { get; set; }
        public static bool IsCallFromAverages { get; set; } = false;

        /// <summary>
        /// Encodes the text as UTF-8 into a QR image, then scales that image to the requested width
        /// and height.
        /// </summary>
        public static Bitmap GetQrCode(this string text, int width, int heigth)
        {
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeVersion = 0;

            Bitmap img = encoder.Encode(text, Encoding.UTF8);
            return new Bitmap(img, new System.Drawing.Size(width, heigth));
        }

        /// <summary>
        /// Copies the image into a new Bitmap and saves it as PNG before encoding it as Base64. Any
        /// failure returns an empty string instead of throwing.
        /// </summary>
        public static string Bitmap2Base64(this System.Drawing.Image bitmap)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    var image = new Bitmap(bitmap);
                    image.Save(memoryStream, ImageFormat.Png);
                    byte[] imageBytes = memoryStream.ToArray();

                    return Convert.ToBase64String(imageBytes);
                }
            }
            catch
            {
                return ("");
            }
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that is not valid Base64. The
        /// true flag makes GDI+ use the image's embedded colour management data.
        /// </summary>
        public static System.Drawing.Image Base64ToImage(this string base64String)
        {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream is left open: GDI+ reads it again while the image is saved or drawn.
            var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            return System.Drawing.Image.FromStream(ms, true);
        }

        public static double ConvertCm2Px(this double cm, byte dpi = 72)
        {
            // dpi / 2.54 is pixels per centimetre, so 2.54 cm at 72 dpi gives 72 px. The byte
            // parameter caps dpi at 255.
            double inch = dpi / 2.54;
            return cm = cm * inch;
        }

        /// <summary>
        /// When true, Round(double, string) ignores the format code and returns round-trip text;
        /// DeltaValueRounded also copies this value.
        /// </summary>
        public static bool IsNotRound { get; set; } = false;

        public static double Round(this double value, int digits)
        {
            return Math.Round(value, digits);
        }

        /// <summary>
        /// NaN becomes an empty string and zero becomes "0" before the format is used, so zero
        /// never shows padded decimals.
        /// </summary>
        public static string Round(this double value, int digits, RoundType round)
        {
            if (double.IsNaN(value))
            {
                return "";
            }

            if (value.IsZero())
            {
                return "0";
            }

            switch (round)
            {
                case RoundType.F:
                    return value.ToString("F" + digits);

                case RoundType.G:
                    return value.RoundToSignificantDigits(digits);

                case RoundType.E:
                    // Only exponents with two leading zeros are shortened: 1234.5 with digits 2
                    // becomes "1.23E+003" and then "1.23e+3", while "E+010" stays as it is.
                    return value.ToString("E" + digits)
                        .Replace("E-00", "e‑")
                        .Replace("E+00", "e+");

                default:
                    return value.ToString("G" + digits);
            }
        }

        /// <summary>
        /// The first letter of the code picks the notation (G, E, or F for any other letter), and
        /// the rest is the digit count. If that count does not parse, 3 is used, so "X" acts as
        /// "F3". A null, empty or "R" code gives round-trip text.
        /// </summary>
        public static string Round(this double value, string round)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }

            // Round off
            if (IsNotRound || String.IsNullOrEmpty(round) || round == "R")
            {
                return value.ToString("R");
            }

            string roundType = char.ToUpper(round[0]).ToString();
            var type = string.Equals(roundType, "G", StringComparison.InvariantCultureIgnoreCase)
                ? RoundType.G
                : string.Equals(roundType, "E", StringComparison.InvariantCultureIgnoreCase)
                    ? RoundType.E
                    : RoundType.F;

            string digitsString = round.Substring(1);

            int digits;
            return value.Round(int.TryParse(digitsString, out digits) ? digits : 3, type);
        }

        /// <summary>
        /// The object's text is parsed; when the parsed value is NaN, the original text is returned
        /// unrounded.
        /// </summary>
        public static string Round(object value, string round)
        {
            string valueString = value.ToString();
            double valueDouble = valueString.ToDouble();

            if (!double.IsNaN(valueDouble))
            {
                return Round(valueDouble, round);
            }

            return valueString;
        }

        /// <summary>
        /// The number is formatted with exactly the decimals the rounding reported, so 0.5 with 2
        /// significant digits prints "0.50".
        /// </summary>
        public static string RoundToSignificantDigits(this double value, int digits)
        {
            double rounded;
            int digitsFormat;

            rounded = value.RoundToSignificantDigits(digits, out digitsFormat);

            return rounded.ToString("F" + digitsFormat);
        }

        /// <summary>
        /// Digits is the count of decimals needed for dig significant digits. For example, 123.456
        /// with dig 3 gives log10 2.09, digits 3 - 2 = 1, then minus 1 because |value| &gt; 1, so 0
        /// decimals and the result is 123.
        /// </summary>
        public static double RoundToSignificantDigits(this double value, int dig, out int digits)
        {
            if (value.IsZero())
            {
                digits = 0;
                return value;
            }

            var numDigits = Math.Log10(Math.Abs(value));
            // An exact power of ten has one digit fewer than its logarithm suggests: 1 with dig 2
            // gives digits 1 and prints 1.0.
            int sub = (numDigits - (int)numDigits).IsZero() ? 1 : 0;

            digits = dig - (int)numDigits - sub;
            // Values above 1 have an integer part of (int)log10 + 1 digits, so one more decimal is
            // removed; 5 with dig 2 gives digits 1 and 5.0.
            if (Math.Abs(value) > 1)
            {
                digits = digits - 1;
            }

            // округляем до digits значащих цифр.
            var ret = Math.Round(value * Math.Pow(10, digits), MidpointRounding.AwayFromZero) / Math.Pow(10, digits);

            // A negative digits value has already rounded to tens or hundreds (100 with dig 2 uses
            // -2). The reported value is clamped to 0 because a format string cannot take negative
            // decimals.
            if (digits < 0)
            {
                digits = 0;
            }

            return ret;
        }

        /// <summary>
        /// The value is formatted with the given .NET format string and parsed back with a default
        /// NumberFormatInfo, which uses '.' as the decimal separator. If the parse fails, the
        /// unrounded value is returned.
        /// </summary>
        public static double RoundedDouble(this double value, string round)
        {
            double result;
            if (!double.TryParse(value.ToString(round), NumberStyles.Any, new NumberFormatInfo(), out result))
            {
                return value;
            }

            return result;
        }

        public static double RoundedDouble(this double value, int dig)
        {
            var s = value.RoundToSignificantDigits(dig);

            double result;
            if (!double.TryParse(s, NumberStyles.Any, new NumberFormatInfo(), out result))
            {
                return value;
            }

            return result;
        }

        /// <summary>
        /// Tabular, piecewise and average functions are handled first, and any other non-polynomial
        /// type reports "not set". Polynomials are written from the highest degree down, with each
        /// sign placed between terms and each magnitude from MakeString.
        /// </summary>
        public static string FuncToString(this CalibrationFunction function, string round)
        {
            var tableFunc = function as TabularCalibrationFunction;
            if (tableFunc != null)
            {
                return tableFunc.K.Round(round);
            }

            var funcPieceWise = function as PiecewiseCalibrationFunction;
            if (funcPieceWise != null)
            {
                return Resources.FunctionPiecewise;
            }

            // Среднего калибр. множителя
            var funcMid = function as AverageCalibrationFunction;
            if (funcMid != null)
            {
                return funcMid.K == 0  
                    ? Resources.FunctionYKmidX
                    : string.Format(Resources.FunctionYKmidXCalculated, MakeString(false, funcMid.K, round, 1));
            }

            var polynomFunc = function as PolynomialCalibrationFunction;
            if (polynomFunc == null)
            {
                return Resources.FunctionNotSet; 
            }

            bool first = false;
            string answer = polynomFunc.IsLogarithmic ? "Lg(Y) = " : "Y = ";
            int shift = answer.Length;
            string x = polynomFunc.IsLogarithmic ? "Lg(X)" : "X";

            var koefs = polynomFunc.K;
            var fakekoefs = false;

            if (koefs == null)
                koefs = new Doubles();

            // With no coefficients, Degree + 1 NaN placeholders are made. NaN is not equal to 0
            // and not below 0, so every term prints as a symbol, for example "Y = K₂∙X² + K₁∙X +
            // K₀".
            if (koefs.Count == 0)
            {
                fakekoefs = true;  
                koefs = new Doubles(new double[polynomFunc.Degree + 1]);
                for (int i = 0; i < koefs.Count(); i++)
                    koefs[i] = double.NaN;
            }
            int end = koefs.Count() - 1;
            // K0 is left out when it is fixed at zero or flagged as additive. Zero coefficients
            // are skipped inside the loop.
            for (int i = end; i >= (polynomFunc.IsK0Zero || polynomFunc.IsAddition ? 1 : 0); i--)
            {
                if (koefs[i] != 0)
                {
                    if (first)
                    {
                        if (koefs[i] < 0)
                        {
                            answer += " - ";
                        }
                        else
                        {
                            answer += " + ";
                        }
                    }
                    else
                    {
                        first = true;
                        // A leading minus is written when the first printed term is negative.
                        if (koefs[i] < 0)
                        {
                            answer += "-";
                        }
                    }

                    // Coefficients [3, -1, 2] with "F1" give "Y = 2.0∙X² - X + 3.0": the sign
                    // comes from the code above, and the magnitude of 1 prints as the bare term.
                    switch (i)
                    {
                        case 0: answer += MakeString(fakekoefs, koefs[i], round, i);
                            break;
                        case 1: answer += MakeString(fakekoefs, koefs[i], round, i, x);
                            break;
                        default: answer += MakeString(fakekoefs, koefs[i], round, i, x + MakePolynomialDegree(i, "⁰¹²³⁴⁵⁶⁷⁸⁹"));
                            break;
                    }
                }
            }

            // When no term was written, a rounded zero is appended, so the equation reads "Y = 0"
            // rather than ending after the equals sign.
            if (shift == answer.Length)
            {
                answer += Round(0, round);
            }

            return answer;
        }
            
        /// <summary>
        /// The coefficient is made absolute because the caller has already written its sign.
        /// </summary>
        private static string MakeString(bool isCommonMode, double value, string round, int i, string addOn = null)
        {
            string onn = addOn?? string.Empty;
            value = Math.Abs(value);

            // только K0, K1....
            if (isCommonMode)
            {
                return "K" + MakePolynomialDegree(i, "₀₁₂₃₄₅₆₇₈₉") + (onn == string.Empty ? string.Empty : "∙" + onn);
            }

            if (value == 0)
            {
                return "";
            }

            // если равно 1
            if (value.IsEqual(1) && i != 0)
            {
                return onn;
            }

            if (!string.IsNullOrEmpty(onn))
            {
                onn = "∙" + onn;
            }

           return value.Round(round) + onn;
        }

        /// <summary>
        /// Each decimal digit of value is mapped through a ten-character lookup string. For
        /// example, 12 with superscripts gives step 1, then '¹', then '²'. Zero gives the first
        /// character, and a lookup string of the wrong length returns the marker "!10".
        /// </summary>
        private static string MakePolynomialDegree(int value, string digits)
        {
            var sb = new StringBuilder();

            if (digits.Length != 10)
            {
                return "!10";
            }

            value = Math.Abs(value);
            double step = value == 0 ? 0 : Math.Truncate(Math.Log10(value));
            do
            {
                int rst = (int)Math.Pow(10, step);
                int count = value / rst;
                value -= count * rst;
                sb.Append(digits[count]);
                step--;
            } 
            while (step >= 0);

            return sb.ToString();
        }

        // extract app name and parameters from cmd string 
        public static string[] ParseAppPath(this string path)
        {
            string appName = "";
            string parameters = "";

            // The lazy match ends at the first ".exe" (case sensitive). So "C:\Tools\app.exe -x 1"
            // gives "C:\Tools\app.exe" and "-x 1", and a path with no ".exe" gives two empty
            // strings.
            if(Regex.Match(path, @"^(.*?\.exe)").Success)
            {
                appName = Regex.Match(path, @"^(.*?\.exe)")
                    .Groups[1].Value.Trim();
            }

            if (!string.IsNullOrEmpty(appName))
                parameters = path?
                    .Replace(appName, "").Trim();

            return new string[] { appName, parameters };
        }

        /// <summary>
        /// Only positive values count. The result is the sample standard deviation (divided by n -
        /// 1) as a percentage of the mean: {2, 4} gives mean 3, deviation √2 ≈ 1.414, and about
        /// 47.1. No positive values return 0, and a single positive value gives 0 / 0, which is
        /// NaN.
        /// </summary>
        public static double CalcRsd(this IEnumerable<double> values)
        {
            var vals = values.Where(v => v > 0); 
            if (vals.Any() == false) 
            { 
                return 0; 
            }

            var average = vals.Average();
            return Math.Sqrt(vals.Sum(v => Math.Pow(v - average, 2)) / (vals.Count() - 1)) * 100 / average;
        }

        public static string ConvertInvalidPathChar(this string path)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            for (int i = 0; i < invalidChars.Length; i++)
            {
                var ch = invalidChars[i];
                // Backslashes and the system's folder separator are kept, and a colon is kept only
                // when it is the second entry of the invalid-character list, so folder separators
                // survive.
                if (ch == '\\' || ch == Path.DirectorySeparatorChar || (ch == ':' && i != 1))
                {
                    continue;
                }
                // Every other character that is invalid in file names, such as '*' or '?', becomes
                // an underscore.
                path = path.Replace(ch, '_');
            }

            return path;
        }
    }
}
