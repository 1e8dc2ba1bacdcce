/*
 * Shared helpers for distillation calculations on chromatograms. MakePackage collects every
 * integrable channel that has samples and peaks into a package built around one normalization
 * channel. CalcTimeResponses integrates peaks sample by sample above a straight baseline and
 * removes any rider peak nested inside, and SumAreas totals those responses into areas. Other
 * helpers read passport values from chromatogram extras, build and parse carbon-number names such
 * as C12 or C7+, and build interpolated curves from filtered peaks. DistillationHandleError runs a
 * calculation step and turns any DistillationException into error cells in a report section.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.ReportHelper;
using Welnovel.Reference;
using Welnovel.Analytic31.Combine;
using Welnovel.Reference.Helpers;
using Peak = Welnovel.Chromatogram.Model.Peak;
using OfficeOpenXml;

#endregion

namespace Welnovel.Analytic31.Combine.Calculations
{
    #region DistillationCommonFunctions

    public static class DistillationCommonFunctions
    {
        #region Constructor

        /// <summary>
        /// Both patterns are built once, before any member of the class runs, and every parse
        /// reuses them.
        /// </summary>
        static DistillationCommonFunctions()
        {       
            // Matches a whole name: C or c, digits captured as cn, then an optional + captured as
            // plus. For example "C7+" gives cn 7 and plus "+", while "C7a" does not match at all.
            ParaffinRegex = new Regex(@"^[Cc](?<cn>\d+)(?<plus>\+?)?$", RegexOptions.Compiled);

            // Captures only the first character, and only if it is a digit. So "3x" gives index 3,
            // "12" gives 1, and a leading non-digit gives no match.
            FormulaResultRegex = new Regex(@"^(?<index>\d)", RegexOptions.Compiled);
        }

        #endregion

        #region Functions (public)

        public static TItem IdentityFunction<TItem>(TItem item)
        {
            return item;
        }

        public static TItem[] AsArray<TItem>(this IEnumerable<TItem> item)
        {
            // When the sequence already is an array, the same instance comes back with no copy;
            // otherwise it is materialized with ToArray.
            return item as TItem[] ?? item.ToArray();
        }

        public static void DistillationHandleError(ReportSection reportSection, Action action)
        {
            // Wraps the action so the generic core overload can run it; the null result is thrown
            // away.
            DistillationHandleError<object>(reportSection, () =>
            {
                action();
                return null;
            });
        }

        public static void DistillationHandleError(this ReportSection reportSection, Action<object[]> action, params object[] args)
        {
            DistillationHandleError<object>(reportSection, (object[] args2) =>
            {
                action(args2);
                return null;
            }, args);
        }

        public static TResult DistillationHandleError<TResult>(ReportSection reportSection, Func<TResult> action)
        {
            // Adapts a parameterless function to the core overload, passing null as the argument
            // array.
            return DistillationHandleError(reportSection, (object[] args) => action(), null);
        }

        /// <summary>
        /// All the other overloads end up here. The action runs, and a DistillationException
        /// becomes error cells in the section instead of propagating, while other exception types
        /// still propagate. When an error was caught, the result is default(TResult).
        /// </summary>
        public static TResult DistillationHandleError<TResult>(this ReportSection reportSection, Func<object[], TResult> action, params object[] args)
        {
            var result = default(TResult);
            try
            {
                result = action(args);
            }
            catch (DistillationException ex)
            {
                if (reportSection.Messages == null)
                {
                    // Messages can be null on a fresh section, so it is created before the first
                    // error cell is added.
                    reportSection.Messages = new Cells();
                }

                var setEx = ex as DistillationSetException;
                // A set exception contributes each of its messages as a separate error cell; any
                // other DistillationException contributes only its single Message.
                var messages = setEx == null ? new[] {ex.Message} : setEx.Messages;

                foreach (var message in messages)
                {
                    reportSection.Messages.AddCellError(message);
                }
            }

            return result;
        }

        public static List<DistComponent> GetDistillationComponents(this CombineSettings combineSettings, string id, string calcName, double measurementTemperature = 20, double combustionTemperature = 25)
        {
            // Looks up the reference by id and calculation name, then wraps each component with
            // the given measurement and combustion temperatures, which default to 20 and 25.
            return CombineHelper.GetReference(combineSettings.Calculations, id, calcName)
                .Components.Select(c => DistComponent.Create(c, measurementTemperature, combustionTemperature)).ToList();

        }

        /// <summary>
        /// Fails by filling errors and returning null. On success, the first channel flagged as
        /// normalization becomes the package's normalization channel, and all filtered channels go
        /// into the package.
        /// </summary>
        public static DistillationPackage MakePackage(ICollection<Chromatogram.Model.Chromatogram> chromatograms, string normChannelId, out List<string> errors)
        {
            errors = new List<string>();

            // isExistNormDetector is worked out once per chromatogram: it is true when any process
            // id contains "Fractions.Id", and it is passed on to every channel of that
            // chromatogram. The third constructor argument marks a channel whose name equals
            // normChannelId, ignoring case.
            var channels = chromatograms
                .Select(chromatogram => new 
                {
                    chromatogram,
                    isExistNormDetector = chromatogram.Processes.Any(p => p.Id.Contains("Fractions.Id"))
                })
                .SelectMany(t => t.chromatogram.Channels, (t, channel) => new DistillationChannel(channel, t.chromatogram.Number, channel.Name.Equals(normChannelId, StringComparison.OrdinalIgnoreCase), t.isExistNormDetector))
                .Where(t => t.Channel.IsIntegrable && IsValidChannel(t.Channel, out string _)).ToList();

            // If more than one channel qualifies, the first one in chromatogram-then-channel order
            // wins.
            var normChannel = channels.FirstOrDefault(channel => channel.IsNormalization);
            if (normChannel == null)
            {
                // There are two failure cases. If some channel reports HasNormalizationChannelName
                // but none reports IsNormalization, a single markup error is added. Otherwise one
                // not-found error is added per chromatogram, prefixed with that chromatogram's
                // number.
                if (channels.Any(channel => channel.HasNormalizationChannelName))
                {
                    errors.Add(Resources.DistillationErrorCheckSimDisMarkup);
                }
                else
                {
                    var msg = string.Format(Resources.DistillationErrorNormalizationChannelNotFound, normChannelId);
                    foreach (var chromatogram in chromatograms)
                    {
                        errors.Add($"#{chromatogram.Number} {msg}");
                    }
                }

                return null;
            }

            // The label is "#" plus the normalization channel's chromatogram number, for example
            // "#3".
            return new DistillationPackage($"#{normChannel.ChromatogramNumber}", normChannel, channels);
        }

        public static DistillationPackage MakePackage(Chromatogram.Model.Chromatogram chromatogram, string normChannelId, out List<string> errors)
        {
            return MakePackage(new[] { chromatogram }, normChannelId, out errors);
        }

        public static bool IsValidChannel(Channel channel, out string errorMsg)
        {
            // Empty sample data is checked first, so a channel with neither data nor peaks reports
            // only the data error. A null message means the channel is valid.
            errorMsg = channel.Samples.Data.Count <= 0 ?
                string.Format(Resources.DistillationErrorChannelDataEmpty, channel.Name) :
                channel.Peaks.Count <= 0 ?
                    string.Format(Resources.DistillationErrorChannelPeaksEmpty, channel.Name) :
                    null;

            return errorMsg == null;
        }

        /// <summary>
        /// Uses the leading digit of formula as an index into peak.FormulaResult; a formula
        /// starting with "2" reads FormulaResult[2]. If there is no leading digit, the result is
        /// NaN.
        /// </summary>
        public static double ValueByFormulaResult(Peak peak, string formula)
        {
            var match = FormulaResultRegex.Match(formula);
            if (!int.TryParse(match.Groups["index"].Value, out var index))
            {
                return double.NaN;
            }

            return peak.FormulaResult[index];
        }

        public static double GetDoubleValueFromPassport(Chromatogram.Model.Chromatogram chromatogram, string key, double defValue = 0)
        {
            // Keys are matched ignoring culture-invariant case, but an exact-case match is
            // preferred; among several matches, the last one wins.
            var extras = chromatogram.Extras.Where(e => e.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            var extra = (extras.LastOrDefault(e => e.Key.Equals(key)) ??
                        extras.LastOrDefault());

            // A missing extra, a null value, or a value whose string form does not parse as a
            // double in the current culture all give defValue.
            return extra == null || extra.Value == null || !double.TryParse(extra.Value.ToString(), out double result) ?
                defValue :
                result;
        }

        public static double GetVolumeFromPassport(Chromatogram.Model.Chromatogram chromatogram, double defValue = 0)
        {
            // These four wrappers each read one fixed passport key through
            // GetDoubleValueFromPassport and keep its default fallback.
            return GetDoubleValueFromPassport(chromatogram, "315Volume", defValue);
        }

        public static double GetWeightFromPassport(Chromatogram.Model.Chromatogram chromatogram, double defValue = 0)
        {
            return GetDoubleValueFromPassport(chromatogram, "315Weight", defValue);
        }

        public static double GetTotalWeightFromPassport(Chromatogram.Model.Chromatogram chromatogram, double defValue = 0)
        {
            return GetDoubleValueFromPassport(chromatogram, "315TotalWeight", defValue);
        }

        public static double GetDensityFromPassport(Chromatogram.Model.Chromatogram chromatogram, double defValue = 0)
        {
            return GetDoubleValueFromPassport(chromatogram, "315Density", defValue);
        }

        /// <summary>
        /// For example cn 7 with plus set gives "C7+".
        /// </summary>
        public static string MakeNameByCn(int cn, bool plus = false)
        {
            var result = $"C{cn}";
            if (plus)
            {
                result += "+";
            }

            return result;
        }

        /// <summary>
        /// Looser than TryParseCnName: it trims, accepts a leading C in either case, and parses the
        /// rest as an int. Anything unparsable, including "C7+", returns 0, so 0 also stands for
        /// "no carbon number".
        /// </summary>
        public static int ParseCnName(string value)
        {
            var result = 0;

            if (string.IsNullOrEmpty(value))
            {
                return result;
            }

            value = value.Trim();
            if (value.Length <= 0)
            {
                return result;
            }

            var c = char.ToUpper(value[0]);
            switch (c)
            {
                case 'C':
                // The second label is the Cyrillic capital Es, which looks like the Latin C;
                // char.ToUpper has already folded the lowercase forms of both letters.
                case 'С':
                    return int.TryParse(value.Substring(1), out result) ? result : 0;
            }

            return 0;
        }

        public static bool TryParseCnName(string name, out int cn, out bool hasPlus)
        {
            // The name is first mapped through ToSynonym. On no match the cn group is empty, so
            // parsing fails: the method returns false, cn becomes 0 and hasPlus is false.
            var match = ParaffinRegex.Match(Reference.Helpers.StringExtension.ToSynonym(name));
            var result = int.TryParse(match.Groups["cn"].Value, out cn);
            hasPlus = match.Groups["plus"].Value.Length > 0;

            return result;
        }

        public static bool IsCnName(string name)
        {
            return TryParseCnName(name, out int _, out bool _);
        }

        public static bool HasParaffin(this IEnumerable<string> enumerable)
        {
            // True when any name is a carbon-number name; an empty sequence gives false.
            return enumerable.Any(IsCnName);
        }

        public static bool IsParaffinComponent(this Component component)
        {
            // Both IsParaffinComponent overloads test the component's Names in the same way.
            return HasParaffin(component.Names);
        }

        public static bool IsParaffinComponent(this DistComponent component)
        {
            return HasParaffin(component.Names);
        }

        /// <summary>
        /// Integrates every peak with points except "par" peaks. Peaks whose synonym name equals
        /// standardName are also dropped, unless no standard is given or the standard is a
        /// paraffin. Each sample response inside the QF coefficient's [BeginTime, EndTime] is
        /// multiplied by its Value, and every other sample by 1. The total is divided by
        /// Samples.Frequency, and a null Samples gives NaN.
        /// </summary>
        public static double SumAreas(Channel channel, DistillationQfCoefficient qfCoefficient = default(DistillationQfCoefficient),
            string standardName = "", bool standardIsParaffin = false)
        {
            // When this is true, no peak is excluded by name.
            var isNotFindStandard = string.IsNullOrEmpty(standardName) || standardIsParaffin;

            var peakInterval = channel.Peaks
                .Where(item => item.Points != null && item.Strings.Value0 != "par" && (isNotFindStandard ||
                    !string.Equals(Chromatogram.Model.Helpers.StringExtension.ToSynonym(item.Name), standardName, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(item => item.Points.Top.Time).ToList();

            // With no qualifying peak the result is 0, not NaN.
            if (peakInterval.Count() < 1)
            {
                return 0;
            }

            // Peaks are ordered by apex time, so the window runs from the begin of the first peak
            // by apex to the end of the last peak by apex.
            var fromTime = peakInterval.FirstOrDefault()?.Points.Begin.Time ?? double.NegativeInfinity;
            var toTime = peakInterval.LastOrDefault()?.Points.End.Time ?? double.PositiveInfinity;

            // For example, samples with responses 4 and 6, where the 6 lies inside the QF window
            // with Value 2, at Frequency 10 give (4 + 12) / 10 = 1.6.
            var result = peakInterval.Sum(peak =>
                CalcTimeResponses(channel, peak.Points, standardName, fromTime, toTime)
                    .Sum(item => item.Response *
                    (item.Time >= qfCoefficient.BeginTime && item.Time <= qfCoefficient.EndTime ?
                     qfCoefficient.Value : 1))) / (channel.Samples?.Frequency ?? double.NaN);

            return result;
        }

        public static double SumAreas(Channel channel, double fromTime, double toTime, DistillationQfCoefficient qfCoefficient = default(DistillationQfCoefficient))
        {
            // Same integration, but with an explicit window and no exclusion of a standard;
            // CalcTimeResponses treats fromTime as inclusive and toTime as exclusive.
            var result = channel.Peaks.Where(item => item.Points != null && item.Strings.Value0 != "par")
                .OrderBy(item => item.Points.Top.Time).Sum(peak =>
                CalcTimeResponses(channel, peak.Points, "", fromTime, toTime)
                .Sum(item => item.Response * (item.Time >= qfCoefficient.BeginTime && item.Time <= qfCoefficient.EndTime ? qfCoefficient.Value : 1))) / (channel.Samples?.Frequency ?? double.NaN);

            return result;
        }

        public static Peak GetCnPeak(Channel channel, int cn)
        {
            // Returns the earliest peak by apex time whose name ParseCnName reads as cn, or null
            // if there is none. A cn of 0 also matches names that ParseCnName cannot read.
            return channel.Peaks.Where(item => item.Points != null).OrderBy(item => item.Points.Top.Time).FirstOrDefault(p => ParseCnName(p.Name) == cn);
        }

        /// <summary>
        /// Lazily yields, for each sample, its height above a straight baseline drawn from the
        /// peak's begin point to its end point in sample-index coordinates. Over a nested rider
        /// peak, the rider's own height above its baseline is subtracted. What remains is the
        /// host's part below the rider's baseline.
        /// </summary>
        public static IEnumerable<TimeResponse> CalcTimeResponses(Channel channel, PeakPoints peakPoints, string standardName = "", double fromTime = double.NegativeInfinity, double toTime = double.PositiveInfinity)
        {
            var vsamples = channel.Samples;
            var beginIndex = vsamples.TimeToIndex(peakPoints.Begin.Time, false);
            var endIndex = vsamples.TimeToIndex(peakPoints.End.Time, false);
            // X2Y(i) gives the baseline response at sample index i.
            var line = new Line(beginIndex / 1.0, peakPoints.Begin.Response, endIndex / 1.0, peakPoints.End.Response);

            var isStandardExist = !string.IsNullOrEmpty(standardName);
            double riderBeginIndex = double.NaN, riderEndIndex = double.NaN;
            Peak rider;
            // Any exception while finding the owning peak or its rider is swallowed and treated as
            // no rider.
            try
            {
                rider = GetRider(peakPoints.FindOwner<Peak>(), channel, isStandardExist, standardName);
            }
            catch
            {
                rider = null;
            }

            var isExistRider = rider != null;
            if (isExistRider)
            {
                riderBeginIndex = vsamples.TimeToIndex(rider.Points.Begin.Time, false);
                riderEndIndex = vsamples.TimeToIndex(rider.Points.End.Time, false);
            }

            // With no rider every coordinate is NaN, and since NaN comparisons are false, the
            // in-rider test below fails for every i.
            var riderLine = new Line(riderBeginIndex, isExistRider ? rider.Points.Begin.Response : double.NaN, riderEndIndex, isExistRider ? rider.Points.End.Response : double.NaN);

            // endIndex is exclusive. Indexes outside the data are skipped instead of causing an
            // exception.
            for (var i = beginIndex; i < endIndex; i++)
            {
                if (i < 0 || i >= vsamples.Data.Count)
                {
                    continue;
                }

                var timeX = vsamples.IndexToTime(i, false);

                if (timeX < fromTime)
                {
                    continue;
                }

                // Stops at the first sample at or past toTime; later samples are not visited.
                if (timeX >= toTime)
                {
                    break;
                }

                var lineValue = line.X2Y(i);
                var value = vsamples.Data[i] - lineValue;
                // Samples at or below the baseline contribute nothing.
                if (value <= 0)
                {
                    continue;
                }

                var isInRider = riderBeginIndex <= i && i <= riderEndIndex;
                if (isInRider)
                {
                    // For example, data 10, host baseline 2 and rider baseline 7 give 8 - 3 = 5.
                    var riderValue = vsamples.Data[i] - riderLine.X2Y(i);
                    value -= riderValue;
                }

                // Only the rider subtraction can make the value negative, which happens when the
                // rider's baseline lies below the host's; such samples are dropped.
                if (value < 0)
                {
                    continue;
                }

                yield return new TimeResponse {Time = timeX, Response = value};
            }
        }

        /// <summary>
        /// Returns the first other peak lying wholly within this peak's [begin, end] that has a
        /// different calculated area. It must also have a different name, or be the named standard
        /// when a standard exists. Returns null if the channel has no peaks, the peak has no
        /// points, or its interval is empty or inverted.
        /// </summary>
        private static Peak GetRider(Peak peak, Channel channel, bool isStandardExist, string standardName)
        {
            var peaks = channel.Peaks;
            if (peaks.Count < 1)
            {
                return null;
            }

            var points = peak.Points;

            if (points == null)
            {
                return null;
            }

            var peakBeginTime = points.Begin.Time;
            var peakEndTime = points.End.Time;
            if (peakBeginTime >= peakEndTime)
            {
                return null;
            }

            var rider = peaks.FirstOrDefault(p => (p != peak &&
                                                  (p.Name != peak.Name ||
                                                  isStandardExist &&
                                                  string.Equals(Chromatogram.Model.Helpers.StringExtension.ToSynonym(p.Name), standardName, StringComparison.OrdinalIgnoreCase)) &&
                                                  p.Points != null &&
                                                  peakBeginTime <= p.Points.Begin.Time && p.Points.End.Time <= peakEndTime &&
                                                  p.Calculation.Area != peak.Calculation.Area));

            return rider;
        }

        /// <summary>
        /// Product-weighted mean of Item1 using Item2 as the weight, returned as (mean, total
        /// weight); (10,1) and (20,3) give (70/4 = 17.5, 4). If the total weight is 0, it falls
        /// back to the plain mean of Item1, enumerating the pairs again; empty input therefore
        /// gives NaN.
        /// </summary>
        public static Tuple<double, double> WeightedAverageByProduct(this IEnumerable<Tuple<double, double>> pairs)
        {
            var p = 0.0;
            var w = 0.0;
            foreach (var tuple in pairs)
            {
                p += tuple.Item1 * tuple.Item2;
                w += tuple.Item2;
            }


            var average = w == 0 ? pairs.Sum(pair => pair.Item1) / pairs.Count() : p / w;

            return Tuple.Create(average, w);
        }

        /// <summary>
        /// Harmonic weighted mean: total weight divided by the sum of weight/value. (10,1) and
        /// (20,3) give 4 / (0.1 + 0.15) = 16, returned together with the total weight 4.
        /// </summary>
        public static Tuple<double, double> WeightedAverageByDivision(IEnumerable<Tuple<double, double>> valueWeightPairs)
        {
            var p = 0.0;
            var w = 0.0;
            foreach (var tuple in valueWeightPairs)
            {
                p += tuple.Item2 / tuple.Item1;
                w += tuple.Item2;
            }

            var average = w / p;
            return Tuple.Create(average, w);
        }

        public static Tuple<double, double> WeightedAverageByUnits(IEnumerable<Tuple<double, double>> data, DistillationCalibrationUnits units)
        {
            // Mass units use the harmonic form and molar units use the product form; any other
            // value throws.
            switch (units)
            {
                case DistillationCalibrationUnits.Mass:
                    return WeightedAverageByDivision(data);
                case DistillationCalibrationUnits.Molar:
                    return WeightedAverageByProduct(data);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The three chart filters share one gate: the peak must be on the normalization or
        /// hydrocarbon-composition channel, identified, and not a paraffin. The temperature filter
        /// also rejects non-monotonic peaks and then needs a boiling temperature.
        /// </summary>
        public static bool IsPeakForTemperatureChart(DistPeak peak)
        {
            if (!peak.OnNormalizationChannel && !peak.OnChannelForHydrocarbonComposition)
            {
                return false;
            }

            if (!peak.IsIdentified || peak.IsParaffin || peak.IsNonMonotonic)
            {
                return false;
            }

            return peak.HasBoilingTemperature;
        }

        /// <summary>
        /// Same as the temperature filter, except the last test requires a non-absolute peak
        /// instead of a boiling temperature.
        /// </summary>
        public static bool IsPeakForK1Chart(DistPeak peak)
        {
            if (!peak.OnNormalizationChannel && !peak.OnChannelForHydrocarbonComposition)
            {
                return false;
            }

            if (!peak.IsIdentified || peak.IsParaffin || peak.IsNonMonotonic)
            {
                return false;
            }

            return !peak.IsAbsolute;
        }

        /// <summary>
        /// Accepts the same peaks as the K1 filter, but without the IsAbsolute test.
        /// </summary>
        public static bool IsPeakForMrChart(DistPeak peak)
        {
            if (!peak.OnNormalizationChannel && !peak.OnChannelForHydrocarbonComposition)
            {
                return false;
            }

            if (!peak.IsIdentified || peak.IsParaffin)
            {
                return false;
            }

            return !peak.IsNonMonotonic;
        }

        /// <summary>
        /// Points are (apex time, boiling temperature) in time order. Ribbon-temperature peaks are
        /// included even when the chart filter rejects them. existPairs tells whether any point
        /// exists, and a LinearChange is built even when there is none.
        /// </summary>
        public static LinearChange Time2Temperature(this IEnumerable<DistPeak> peaks, out bool existPairs)
        {
            var pairs = peaks.Where(dp => IsPeakForTemperatureChart(dp)|| dp.IsOnlyForRibbonTemperatures || dp.IsUseForRibbonTemperatures).OrderBy(dp => dp.Points.Top.Time)
                .Select(dp => new KeyValuePair<double, double>(dp.Points.Top.Time, dp.BoilingTemperature));

            existPairs = pairs.Count() > 0;

            return new LinearChange(pairs);
        }

        /// <summary>
        /// Points are (apex time, K1). Of these curves, only this one takes an extrapolation mode,
        /// which defaults to Const.
        /// </summary>
        public static LinearChange Time2Coefficient(this IEnumerable<DistPeak> peaks, out bool existPairs, Extrapolation extrapolation = Extrapolation.Const)
        {
            var pairs = peaks.Where(dp => IsPeakForK1Chart(dp)).OrderBy(dp => dp.Points.Top.Time)
                .Select(dp => new KeyValuePair<double, double>(dp.Points.Top.Time, dp.K1));

            existPairs = pairs.Count() > 0;

            return new LinearChange(pairs, extrapolation);
        }

        /// <summary>
        /// Points are (apex time, Mr), using the Mr chart filter.
        /// </summary>
        public static LinearChange Time2MolarMass(IEnumerable<DistPeak> peaks, out bool existPairs)
        {
            var pairs = peaks.Where(dp => IsPeakForMrChart(dp)).OrderBy(dp => dp.Points.Top.Time)
                .Select(dp => new KeyValuePair<double, double>(dp.Points.Top.Time, dp.Mr));

            existPairs = pairs.Count() > 0;

            return new LinearChange(pairs);
        }

        /// <summary>
        /// Uses the same peaks as Time2MolarMass, but keyed and sorted by boiling temperature
        /// instead of time.
        /// </summary>
        public static LinearChange Temperature2MolarMass(this IEnumerable<DistPeak> peaks, out bool existPairs)
        {
            var pairs = peaks.Where(dp => IsPeakForMrChart(dp)).OrderBy(dp => dp.BoilingTemperature)
                .Select(dp => new KeyValuePair<double, double>(dp.BoilingTemperature, dp.Mr));

            existPairs = pairs.Count() > 0;

            return new LinearChange(pairs);
        }
        
        /// <summary>
        /// Steps from min to max by step. Values at or below ibp are skipped, the loop stops at
        /// fbp, and ibp and fbp become the first and last items when given. For example min 0, max
        /// 100, step 25, ibp 10, fbp 80 gives 10, 25, 50, 75, 80.
        /// </summary>
        public static List<double> GetSequence(double min, double max, double step, double ibp = double.NaN, double fbp = double.NaN)
        {
            var result = new List<double>();

            // NaN bounds or an empty or inverted range give an empty list, even when ibp or fbp
            // are set.
            if (double.IsNaN(min) || double.IsNaN(max) || max <= min)
            {
                return result;
            }

            if (!double.IsNaN(ibp))
            {
                result.Add(ibp);
            }

            // If ibp or fbp is NaN, the comparison against it is always false, so that bound never
            // skips or stops anything.
            for (var i = min; i <= max; )
            {
                if (i >= fbp)
                {
                    break;
                }

                if (i <= ibp)
                {
                    i += step;
                    continue;
                }

                result.Add(i);

                i += step;
            }

            if (!double.IsNaN(fbp))
            {
                result.Add(fbp);
            }

            return result;
        }

        /// <summary>
        /// Starts with minT, then adds multiples of step from the one at or below minT upward,
        /// finishing at the first multiple above maxT. For example minT 12, maxT 40, step 10 gives
        /// 12, 20, 30, 40, 50. A negative minT starts from -step, so the first multiple added is 0.
        /// </summary>
        public static List<double> GetRoundedSequence(double minT, double maxT, double step)
        {
            var result = new List<double>();

            if (double.IsNaN(minT))
            {
                return result;
            }

            result.Add(minT);

            // A NaN or smaller maxT, or a NaN or non-positive step, leaves only minT in the list.
            if (double.IsNaN(maxT) || maxT < minT || double.IsNaN(step) || step <= 0)
            {
                return result;
            }

            var value = minT < 0 ? -step : Math.Floor(minT / step) * step;
            while (value <= maxT)
            {
                value += step;

                result.Add(value);
            }

            return result;
        }

        /// <summary>
        /// Reads column 1 of the first worksheet from row 1 to the last used row and returns the
        /// numbers in row order. Backquotes are removed before parsing in the current culture, and
        /// cells that do not parse are skipped. error stays empty on success; after an exception it
        /// holds the message, and the points read so far are still returned.
        /// </summary>
        public static List<double> GetCustomTemperaturePointsFromFile(string xlsxFile, out string error)
        {
            error = "";
            var temperaturePoints = new List<double>();
            if (string.IsNullOrEmpty(xlsxFile))
            {
                // A null or empty path gives an empty list without any error.
                return temperaturePoints;
            }
            // Проверяем существует ли файл
            if (!File.Exists(xlsxFile))
            {
                error = "The file does not exist.";
                return temperaturePoints;
            }
            var inputFile = new ExcelPackage();
            try
            {
                inputFile = new ExcelPackage(new FileInfo(xlsxFile));
                var worksheet = inputFile.Workbook.Worksheets.FirstOrDefault();
                if (worksheet == null)
                {
                    // A workbook with no worksheet gives an empty list and leaves error empty.
                    return temperaturePoints;
                }
                // Dimension is null for a sheet without cells, which makes the row count 0.
                var rowsCount = worksheet.Dimension?.End?.Row ?? 0;
                if (rowsCount < 1)
                {
                    error = "The file does not contain data.";
                    return temperaturePoints;
                }
                for (var rowIndex = 1; rowIndex <= rowsCount; rowIndex++)
                {
                    var value = string.Empty;
                    try
                    {
                        value = (worksheet.Cells[rowIndex, 1].Value?.ToString() ?? string.Empty).Replace("`", string.Empty);
                    }
                    catch
                    {
                        // A cell that throws while being read is skipped, and the remaining rows
                        // are still read.
                        continue;
                    }

                    if (double.TryParse(value, out var thisLinePoints))
                    {
                        temperaturePoints.Add(thisLinePoints);
                    }
                }

                // если нет ни одного числа - то и файл не годится
                if (temperaturePoints.Count() < 1)
                {
                    error = "The file does not contain data";
                }
            }
            catch (Exception e)
            {
                error = string.IsNullOrEmpty(e?.Message) ? "Error reading file." : e.Message;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns.
                inputFile.Dispose();
            }

            return temperaturePoints;
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// Used by TryParseCnName.
        /// </summary>
        static readonly Regex ParaffinRegex;

        /// <summary>
        /// Used by ValueByFormulaResult.
        /// </summary>
        static readonly Regex FormulaResultRegex;

        #endregion
    }

    #endregion
}
