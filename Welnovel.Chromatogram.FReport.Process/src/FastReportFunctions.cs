/*
 * Exposes helper functions to FastReport report expressions. Register uses reflection to find the
 * public static methods here that carry RegistrableAttribute and adds each one to FastReport under
 * its category, once per process and under a lock. The functions cover collection indexing,
 * rounding, enum text, channel rendering, chromatogram data read through ReportUtils, calibration
 * statistics, formatting and XPath evaluation. Format needs a delegate installed earlier with
 * SetFormatter.
 */
using FastReport;
using FastReport.Utils;
using Welnovel.Chromatogram.FReport.Process.Helpers;
using Welnovel.Chromatogram.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

using Welnovel.Panel.InstrumentInfo;

namespace Welnovel.Chromatogram.FReport.Process
{
	public static class FastReportFunctions
	{
		private const string CatArrays = "Arrays";
		private const string CatRound = "Rounding";
		private const string CatEnum = "Enums";
		private const string CatService = "Service";
        private const string CatCalFunction = "CalibrationFunction";
        private const string CatCalculation = "Calculation";
        private const string CatFormatting = "Format";

		private static bool _registered;
        private static Func<object, string, string, string> _formatter;
        


		public static void Register()
		{
			lock (Sync)
			{
				// The flag is set only after every method has been added, and it makes later calls
				// do nothing.
				if (_registered)
					return;

				foreach (var method in typeof(FastReportFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static))
				{
					var attr = method.GetCustomAttributes(false).FirstOrDefault(atr => atr is RegistrableAttribute) as RegistrableAttribute;
					if (attr == null)
						continue;
					// The category is added once per method, so a category shared by several
					// methods is passed in more than once.
					RegisteredObjects.AddFunctionCategory(attr.Category, attr.Category);
					RegisteredObjects.AddFunction(method, attr.Category);
				}
				_registered = true;
			}
		}

        public static void SetFormatter(Func<object, string, string, string> formatter)
        {
            _formatter = formatter;
            
        }


		#region Arrays

		[Registrable(CatArrays)]
		public static object Item(this object array, int index)
		{
			// Returns null for input that is not enumerable. Through ElementAtOrDefault it also
			// returns null for a negative or out-of-range index.
			var enumerable = array as IEnumerable;
			if (enumerable == null)
				return null;
			return enumerable.Cast<object>().ElementAtOrDefault(index);
		}

		#endregion

		#region Rounding

		[Registrable(CatRound)]
		public static double RoundToDigits(this double value, int dig)
		{
			return Math.Round(value, dig);
		}

		[Registrable(CatRound)]
		public static string RoundToSignificantDigits(this double value, int dig)
		{
			int digs;
			// Formats with exactly the number of decimals the rounding kept, so trailing zeros
			// remain: 0.5 with 2 digits gives 0.50, using the current culture's separator.
			return RoundToSignificantDigits(value, dig, out digs).ToString("f" + digs.ToString());
		}

		/// <summary>
		/// The decimal count is dig minus the truncated log10 minus one. The cast truncates toward
		/// zero, so values below 1 get one more. For 123.456 with dig 2: log 2, digits -1, 12.3456
		/// rounds to 12, result 120. For 0.0123 with dig 2: log -1, digits 2, plus one gives 3,
		/// result 0.012.
		/// </summary>
		private static double RoundToSignificantDigits(this double source, int dig, out int digits)
		{
			// Log10 of zero is infinite, so values this small are returned unchanged with no
			// decimals.
			if (Math.Abs(source) < double.Epsilon)
			{
				digits = 0;
				return source;
			}
			digits = dig - (int)Math.Log10(Math.Abs(source)) - 1;
			if (Math.Abs(source) < 1.0)
				digits += 1;
			var result = Math.Round(source * Math.Pow(10.0, digits), MidpointRounding.AwayFromZero) / Math.Pow(10.0, digits);

			// A negative count rounds to tens, hundreds and so on; for display it is clamped to
			// zero.
			if (digits < 0)
				digits = 0;
			return result;
		}

		#endregion

		#region Enums

		[Registrable(CatEnum)]
		public static string EnumToString(Enum value)
		{
            return TypeDescriptor.GetConverter(value).ConvertToString(value);
		}

		#endregion

		#region Service

		[Registrable(CatService)]
		public static bool RenderChannel(this FastReport.PictureObject sender)
		{
			if (sender == null)
				return false;
			// Works only on a picture placed directly in a DataBand whose current data row is a
			// Channel. In every other case it returns false and leaves the image as it is.
			var parent = sender.Parent as DataBand;
			if (parent == null)
				return false;

			//get acctual value from data source
			var ch = parent.DataSource.CurrentRow as Welnovel.Chromatogram.Model.Channel;
			if (ch == null)
				return false;

			var bitmap = Helpers.RenderHelper.RenderChannelEx((int)sender.Width, (int)sender.Height, double.NaN, double.NaN, double.NaN, double.NaN, ch, false);
			sender.Image = bitmap;
			return true;
		}

		[Registrable(CatService)]
		public static IList<Welnovel.Chromatogram.Model.Chromatogram> GetChromatograms(this FastReport.Report report)
		{
			return ReportUtils.GetChromatograms(report);
		}
        [Registrable(CatService)]
        public static IList<Welnovel.Chromatogram.Model.Chromatogram> GetChromatograms(this FastReport.Report report, ChromatogramPurpose chromatogramPurpose)
        {
            return ReportUtils.GetChromatograms(report, chromatogramPurpose);
        }


		[Registrable(CatService)]
		public static bool IsProcessEnabled(string processId)
		{
			var process = ReportUtils.GetProcess(processId);
			// GetProcess returns a new Process instead of null when nothing matches, so the result
			// then comes from that object's IsEnabled.
			return process != null && process.IsEnabled;
		}

		[Registrable(CatService)]
		public static ChromatogramPackage GetChromatogramPackage()
		{
			return ReportUtils.GetChromatogramPackage();
		}

        [Registrable(CatCalFunction)]
        public static string CalFuncToString(object func)
        {
            return PluginHelper.Convert(func) as string;
        }

        [Registrable(CatCalFunction)]
        public static double CalFuncStandardDeviation(object func)
        {
            var stat = func as ICalibrationStatistics;
            if (stat != null)
                return stat.Statistics.RelativeStandardDeviation;
            return double.NaN;
        }

        [Registrable(CatFormatting)]
        public static string Format(object source, string path, string defaultFormat)
        {
            if (source == null)
                return null;
            // Returns a fixed message instead of throwing when SetFormatter was never called.
            if (_formatter == null)
                return "Formatter not found!";

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Both periods and commas in the formatted text become the current culture's decimal
            // separator.
            return _formatter(source, path, defaultFormat).Replace(".", culture.NumberFormat.NumberDecimalSeparator).Replace(",", culture.NumberFormat.NumberDecimalSeparator);
        }

        [Registrable(CatService)]
        public static InstrumentInfo GetInstrumentInfo(string source)
        {
            return InstrumentInfo.FromString(source);
        }


        [Registrable(CatService)]
        public static object EvaluateXPath(string xml, string xpath)
        {
            try
            {
                // DTDs are refused and no resolver is set while the input is parsed.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                var document = new XPathDocument(XmlReader.Create(new StringReader(xml), settings));
                var navigator = document.CreateNavigator();

                var result = navigator.Evaluate(xpath);
                var iterator = result as XPathNodeIterator;
                // A node-set result is returned as its node values joined by new lines. Numbers,
                // strings and booleans are returned as XPath evaluated them.
                return iterator != null ? string.Join(Environment.NewLine, iterator.OfType<XPathItem>().Select(item => item.Value)) : result;
            }
            catch (Exception e)
            {
                // Any failure, such as malformed XML or a bad expression, returns the exception
                // text instead of throwing.
                return e.ToString();
            }
        }


		#endregion

		private static readonly object Sync = new object();
	}
}
