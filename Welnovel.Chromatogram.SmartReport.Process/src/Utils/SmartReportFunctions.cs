/*
 * Provides helper functions that FastReport report expressions can call, grouped into the
 * categories named by the string constants. Register must run before these functions are
 * available. It reflects over this class and hands each attributed public static method to
 * RegisteredObjects under its category, and only the first call does that work. Format depends on
 * a delegate set earlier through SetFormatter. That delegate is shared static state, so the last
 * one set applies to every report. The service and calibration functions delegate to ReportUtils
 * and PluginHelper.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Welnovel.Chromatogram.FReport.Process;
using Welnovel.Chromatogram.Model;
using FastReport;
using FastReport.Utils;
using System.Collections.Generic;



namespace Welnovel.Chromatogram.SmartReport.Process.Utils
{

    /// <summary>
    /// Contains functions available during the report building. All methods must have <see cref="Welnovel.Chromatogram.FReport.Process.RegistrableAttribute"/>.
    /// </summary>
    public static class SmartReportFunctions
    {
        /// <summary>
        /// Guards Register so that concurrent first calls do not register the functions twice.
        /// </summary>
        private static readonly object Sync = new object();
        private const string CatArrays = "Arrays";
        private const string CatRound = "Rounding";
        private const string CatEnum = "Enums";
        private const string CatService = "Service";
        private const string CatCalFunction = "CalibrationFunction";
        private const string CatCalculation = "Calculation";
        private const string CatFormatting = "Format";

        #region Дополнительный функционал

        /// <summary>
        /// Признак того, что функции уже зарегистрированы.
        /// </summary>
        private static bool _registered;

        public static void Register()
        {
            lock (Sync)
            {
                // Repeated calls return here, so the same categories and methods are not added
                // again.
                if (_registered)
                {
                    return;
                }
                // Only public static methods of SmartReportFunctions are scanned, and only those
                // with the FReport RegistrableAttribute; the attribute declared next to this class
                // is not the one looked for.
                foreach (var methodInfo in typeof(SmartReportFunctions).GetMethods(BindingFlags.Static | BindingFlags.Public))
                {
                    var atr = methodInfo.GetCustomAttributes(false).FirstOrDefault(a => a is Welnovel.Chromatogram.FReport.Process.RegistrableAttribute);
                    if (atr == null) continue;
                    var ratr = (Welnovel.Chromatogram.FReport.Process.RegistrableAttribute)atr;
                    // The category is added before its functions, and the constant serves as both
                    // the category name and its text.
                    FastReport.Utils.RegisteredObjects.AddFunctionCategory(ratr.Category, ratr.Category);
                    FastReport.Utils.RegisteredObjects.AddFunction(methodInfo, ratr.Category);
                }
                // This is set only after the loop completes, so if registration throws, a later
                // call retries the whole scan.
                _registered = true;
            }
        }

        /// <summary>
        /// Takes source, path and default format. It stays null until SetFormatter is called, and
        /// Format then returns a fixed message.
        /// </summary>
        private static Func<object, string, string, string> _formatter;


        public static void SetFormatter(Func<object, string, string, string> formatter)
        {
            _formatter = formatter;
        }
        #endregion


        #region Функции обработки массивов

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatArrays)]
        public static object Item(this object array, int index)
        {
            // Any IEnumerable is accepted, including strings, which yield their characters. A null
            // or non-enumerable argument gives null.
            var enumArray = array as IEnumerable;
            if (enumArray == null) { return null; }
            // Gives null for a negative index or one past the end, for example index 5 of a
            // three-item list.
            return enumArray.Cast<object>().ElementAtOrDefault(index);
        }
        
        #endregion

        #region Функции округления

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatRound)]
        public static double RoundToDigits(this double value, int dig)
        {
            // Uses Math.Round's default rounding, which sends halves to even: 2.5 rounded to 0
            // digits gives 2.
            return Math.Round(value, dig);
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatRound)]
        public static string RoundToSignificantDigits(this double value, int dig)
        {
            int digits;
            double d = RoundToSignificantDigits(value, dig, out digits);
            // The fixed-point format keeps trailing zeros, so 0.5 with 3 significant digits prints
            // as 0.500 in a '.' culture.
            return d.ToString("f" + digits);
        }

        private static double RoundToSignificantDigits(this double source, int dig, out int digits)
        {
            // Zero is returned unchanged with zero decimals, so it prints as 0.
            if (Math.Abs(source) < Double.Epsilon)
            {
                digits = 0;
                return source;
            }

            // Counts the decimal places that leave dig significant digits. For 1234.5 and dig 3,
            // Log10 is 3.09, so digits is 3 - 3 - 1 = -1, which means rounding to tens.
            digits = dig - (int)Math.Log10(Math.Abs(source)) - 1;
            // The cast truncates toward zero, so below 1 it is one short. For 0.01234 and dig 3,
            // Log10 is -1.91, truncated to -1, which gives 3 places and then 4, and the result
            // 0.0123.
            if (Math.Abs(source) < 1) digits += 1;
            // Scales, rounds halves away from zero, then scales back: 1234.5 gives 123.45, then
            // 123, then 1230.
            double result = Math.Round(source * Math.Pow(10.0, digits), MidpointRounding.AwayFromZero) / Math.Pow(10.0, digits);
            // A negative place count is only meaningful for the scaling above. The format string
            // needs zero or more places, so 1230 prints as "1230".
            if (digits < 0)
            {
                digits = 0;
            }
            return result;
        }

        #endregion


        #region Функции для работы с enum'ами


        [Welnovel.Chromatogram.FReport.Process.Registrable(CatEnum)]
        public static string EnumToString(Enum value)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(value);
            return converter.ConvertToString(value);
        }


        #endregion

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatService)]
        public static bool RenderChannel(this FastReport.PictureObject sender)
        {
            return true;
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatService)]
        public static IList<Welnovel.Chromatogram.Model.Chromatogram> GetChromatograms(this Report report)
        {
            return ReportUtils.GetChromatograms(report);
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatService)]
        public static IList<Welnovel.Chromatogram.Model.Chromatogram> GetChromatograms(this Report report, Welnovel.Chromatogram.Model.ChromatogramPurpose chromatogramPurpose)
        {
            return ReportUtils.GetChromatograms(report, chromatogramPurpose);
        }
        
        [Welnovel.Chromatogram.FReport.Process.Registrable(CatService)]
        public static bool IsProcessEnabled(string processId)
        {
            Welnovel.Chromatogram.Model.Process proc = ReportUtils.GetProcess(processId);
            // Gives false both when no process is found for the id and when the process exists but
            // is disabled.
            return proc != null && proc.IsEnabled;
        }


        [Welnovel.Chromatogram.FReport.Process.Registrable(CatService)]
        public static ChromatogramPackage GetChromatogramPackage()
        {
            return ReportUtils.GetChromatogramPackage();
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatCalFunction)]
        public static string CalFuncToString(object func)
        {
            // Gives null when the conversion result is not a string.
            return PluginHelper.Convert(func) as string;
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(CatCalFunction)]
        public static double CalFuncStandardDeviation(object func)
        {
            // A null argument, or one without calibration statistics, gives NaN instead of
            // throwing.
            var funcStat = func as ICalibrationStatistics;
            if (funcStat != null)
            {
                return funcStat.Statistics.RelativeStandardDeviation;
            }
            return Double.NaN;
        }

        [Welnovel.Chromatogram.FReport.Process.Registrable(SmartReportFunctions.CatFormatting)]
        public static string Format(object source, string path, string defaultFormat)
        {
            // A null source gives null before the formatter is checked.
            if (source == null) return null;
            if (_formatter == null) return "Formatter not found!";
            // Every '.' and ',' in the formatted text becomes this culture's decimal separator,
            // not only the decimal point. Under a comma culture, "3.14" becomes "3,14" and
            // "1,234.5" becomes "1,234,5".
            var culture = CultureInfo.CurrentCulture;
            //Решение проблемы с разделением чисел. 
            //Проблема состоит в том, что компилятор FR неправильно подставляет разделитель при вычислениях, использую свой разделитель
            return _formatter(source, path, defaultFormat).Replace(".", culture.NumberFormat.NumberDecimalSeparator).Replace(",", culture.NumberFormat.NumberDecimalSeparator);
        }
    }
}
