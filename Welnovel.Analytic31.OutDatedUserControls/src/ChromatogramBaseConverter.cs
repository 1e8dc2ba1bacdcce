/*
 * Translates chromatogram paths between the prefixed form kept by bound sources and the unprefixed
 * form the selector works with. Convert removes the prefix with Utils.UnPrefix, and ConvertBack
 * adds it with Prefix(). ConvertBack also turns a ChromatogramBase sequence into prefixed path
 * strings or into ChromatogramInfo objects, depending on the requested target type. A single
 * shared instance, created the first time Instance is read, serves every binding that uses it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Analytic31.OutDatedUserControls
{
	public class ChromatogramBaseConverter : IValueConverter
	{
		/// <summary>
		/// Created on the first read of Instance and reused afterwards.
		/// </summary>
		private static ChromatogramBaseConverter _instance;

		public static List<string> UnPrefix(IEnumerable<string> list) {
			return list.Select(Welnovel.Analytic31.CommonClasses.Utils.UnPrefix).ToList();
		}

		public static ChromatogramBaseConverter Instance {
			get {
				return _instance ?? (_instance = new ChromatogramBaseConverter());
			}
		}

		/// <summary>
		/// Only string targets are converted; null, empty or other targets yield Binding.DoNothing,
		/// so the bound target keeps its current value.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (targetType == typeof(string)) {
				var providerPath = value as string;
				return !String.IsNullOrEmpty(providerPath)
							? Welnovel.Analytic31.CommonClasses.Utils.UnPrefix(providerPath) : Binding.DoNothing;
			}
			return Binding.DoNothing;
		}

		/// <summary>
		/// The branch depends only on targetType and ignores parameter. Input that is not an
		/// IEnumerable&lt;ChromatogramBase&gt; returns null. A target assignable to
		/// IEnumerable&lt;string&gt; gets a List of prefixed paths; any other target gets a
		/// deferred Select, so each enumeration builds new ChromatogramInfo objects.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			if (targetType == typeof(string)) {
				var providerPath = value as string;
				return !String.IsNullOrEmpty(providerPath) ? providerPath.Prefix() : Binding.DoNothing;
			}
			var chromatogram = value as IEnumerable<ChromatogramBase>;
			if (chromatogram == null) return null;
			if (typeof(IEnumerable<string>).IsAssignableFrom(targetType)) {
				return chromatogram.Select(a => a.Path.Prefix()).ToList();
			} else
				return chromatogram.Select(a => new ChromatogramInfo(a.Path.Prefix())
				{
					DateTime = a.Date,
					Number = a.Number.Value.ToInt(0),
					OperatorName = a.Analyst,
					Purpose = ToPurpose(a.Purpose),
					SampleName = a.Sample,
					SamplingPlace = a.SamplingPlace,
					Volume = a.Volume,
					IsAdditionInfoValid = true
				});
		}

		/// <summary>
		/// Compares the text with each enum member's string from Enums.ConvertToString, in
		/// Enum.GetValues order. When nothing matches, null included, it returns the member whose
		/// numeric value is 0.
		/// </summary>
		public ChromatogramPurpose ToPurpose(string value) {
			foreach (ChromatogramPurpose chrPurp in Enum.GetValues(typeof(ChromatogramPurpose))) {
				if (value == Welnovel.Controls.Common.Enums.ConvertToString(chrPurp)) return chrPurp;
			}
			return 0;
		}
	}
}
