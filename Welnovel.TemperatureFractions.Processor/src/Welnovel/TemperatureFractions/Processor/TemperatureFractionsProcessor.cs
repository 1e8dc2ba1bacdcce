/*
 * Splits chromatogram peaks into boiling-temperature fractions, then into one-degree slices whose
 * area-weighted temperatures are merged back onto each peak. Run first builds a
 * time-to-temperature scale for each integrable channel from the reference hydrocarbons found
 * among its peaks. CalcTimesToSplit turns fraction boundary temperatures into times, and
 * SplitAndRecalcPeaks cuts the peaks that cross those times and returns the channel's fractions. A
 * second pass labels each peak that falls in a fraction; CalcBoilingTemperature then slices those
 * peaks, runs the recognition process and merges the slices by original top time. The passes share
 * state only through peak Doubles and Strings slots, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Recognition.Process;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using ChemFormulaInfo = TemperatureFractions.ChemFormulaInfo;
using Extra = Welnovel.Chromatogram.Model.Extra;
using Extras = Welnovel.Chromatogram.Model.Extras;

namespace Welnovel.TemperatureFractions.Processor
{
    /// <summary>
    /// Stateless holder of the fraction pipeline. Peak slots are used as Doubles.Value0 fraction
    /// begin time, Value1 known boiling temperature, Value2 fraction begin temperature, Value3
    /// fraction end time, Value4 fraction end temperature, Value5 final boiling temperature, Value6
    /// slice centre temperature, Value7 original top time, and Strings.Value0 fraction name.
    /// </summary>
    public class TemperatureFractionsProcessor
    {
        /// <summary>
        /// Ключ дополнительного параметра пика с молярной массой
        /// </summary>
        private const string Gost57975_1_2017_MolarMass = "Gost57975_1_2017MolarMass";

        /// <summary>
        /// Width in degrees of one boiling-temperature slice in CalcBoilingTemperature; with 1, a
        /// fraction from 100 to 110 is cut into ten slices.
        /// </summary>
        private static double DeltaC = 1d;

        /// <summary>
        /// Расщебление пиков по температурам и пересчет площадей
        /// </summary>
        /// <param name="data">Данные хроматограммы</param>
        /// <param name="tfSettings">Настройки забивки фракций ТЯН</param>
        public static void Run(PluginData data, TemperatureFractionsProcessorSettings tfSettings)
        {
            // Name of the channel holding the last n-C5H12 peak; stays empty when the reference or
            // the peaks contain no pentane, so no channel is treated as the pentane column.
            string pentaneColumn = "";
            // Time of the last n-C5H12 peak seen; it bounds the light peaks that share a group
            // temperature and starts the inserted pentane fraction.
            double pentaneLastTime = double.NaN;
            // Begin temperature of the pentane fraction, taken from the reference pentane when it
            // has a boiling temperature and otherwise from the fixed fallback.
            double pentaneTemperature = 
                tfSettings.Reference.Components.FirstOrDefault(c => c.Names.Contains("n-C5H12"))?.BoilingTemperature
                ?? 36.09;

            // Fractions of all channels together; the second pass searches this list, and an empty
            // list ends Run early.
            var temperatureFractions = new List<TemperatureFraction>();

            // Разбивка фракций ДТ по времени, время рассчитывается по температурам, интерполяцией по двум рядом стоящим значениям
            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Stays set until the final pass clears it, across all splitting and merging
                // below.
                channel.IsPeakPointsEdited = true;

                // Scale points kept in time order with non-decreasing temperature, so
                // CalcTimeByTemperatures can bracket a temperature by searching from either end.
                var timeTemperatures = new List<TimeTemperature>(); // Столбец B (время) и S (температура) с постоянно растущей температурой Н.Т.К.
                // Starts at absolute zero so the first hydrocarbon with a boiling temperature is
                // always accepted onto the scale.
                double maxBoilingTemp = -273.15;
                // Time order matters: the scale accepts only temperatures at or above the last
                // accepted one, and pentaneLastTime ends as the latest pentane peak.
                foreach (var peak in channel.Peaks.OrderBy(p => p.Retention.Time.Value ?? p.Points?.Top?.Time ?? 0))
                {
                    // Clears results of any earlier run so that NaN reliably means "not yet
                    // assigned" in every later test.
                    peak.Doubles.Value0 = double.NaN; peak.Doubles.Value1 = double.NaN; peak.Doubles.Value2 = double.NaN;
                    peak.Doubles.Value3 = double.NaN; peak.Doubles.Value4 = double.NaN; peak.Doubles.Value5 = double.NaN;
                    peak.Strings.Value0 = "";
                    // Saves the area (Value9 wins when positive) and the height, so the final pass
                    // can restore peaks that ConvertOnce flagged rejected.
                    peak.FormulaResult.Value0 = peak.FormulaResult.Value9 > 0 ? peak.FormulaResult.Value9 : peak.Calculation.Area;
                    peak.FormulaResult.Value1 = peak.Calculation.Height;

                    // Stored as an extra only when the reference gives a mass; SplitAndRecalcPeaks
                    // copies this extra onto split pieces.
                    var molarMass = GetMolarMass(tfSettings.Reference, peak);
                    if (!double.IsNaN(molarMass))
                    {
                        peak.Extras.AddOrSet(new Extra {Key = Gost57975_1_2017_MolarMass, Value = molarMass});
                    }

                    // Peaks without a matching reference component keep NaN in Value1 and Value5
                    // and only later receive fraction data.
                    var c = GetRefComponent(tfSettings.Reference, peak.Name);
                    if (c != null)
                    {
                        if (c.Names.Contains("n-C5H12"))
                        {
                            pentaneColumn = channel.Name;
                            pentaneLastTime = peak.Points?.Top?.Time ?? peak.Retention.Time.Value ?? 0;
                        }

                        // ConvertOnce runs before the temperatures are written, and for Once
                        // components Value5 is set at once, so the second pass assigns such peaks
                        // by temperature rather than by time.
                        bool isOnce = IsOnce(c);
                        ConvertOnce(peak, c, isOnce);

                        if (c.BoilingTemperature.HasValue)
                        {
                            double t = c.BoilingTemperature ?? double.NaN;
                            if (!double.IsNaN(t))
                            {
                                peak.Doubles.Value1 = t;
                                if (isOnce)
                                {
                                    peak.Doubles.Value5 = t;
                                }

                                var chemFormulaInfo = new ChemFormulaInfo(c.Formula);
                                // Only hydrocarbons build the time-temperature scale; other
                                // components still get their boiling temperature in Value1.
                                if (chemFormulaInfo.IsHydrocarbon)
                                {
                                    double timeB = peak.Retention.Time.Value ?? double.NaN;
                                    if (!double.IsNaN(timeB))
                                    {
                                        // A hydrocarbon eluting later but boiling lower is
                                        // skipped, keeping the scale monotonic. Example: 98 then
                                        // 95 then 110 keeps 98 and 110.
                                        if (t >= maxBoilingTemp)
                                        {
                                            maxBoilingTemp = t;
                                            timeTemperatures.Add(new TimeTemperature{Time = timeB, Temperature = t});
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Для колонки, содержащей легкие фракции, бутаны и пентаны, трактуем время пентана как время их разрешения
                if (channel.Name == pentaneColumn)
                {
                    // Peaks at or before the last pentane time, by top time, else retention time,
                    // else 0.
                    var peaks = channel.Peaks.Where(p => (p.Points?.Top?.Time ?? p.Retention.Time.Value ?? 0) <= pentaneLastTime);
                    // Light peaks with no known boiling temperature but a non-empty group are
                    // candidates for inheriting a temperature.
                    var unknownBoilingPeaks = peaks.Where(p => double.IsNaN(p.Doubles.Value1) && !string.IsNullOrEmpty(p.Group));
                    var groups = unknownBoilingPeaks.GroupBy(p=> p.Group);
                    foreach (var group in groups)
                    {
                        // Это гомологи. Не важно сколько в них пиков. Если известен НТК первого, то НТК становится единым для всей группы.
                        var knownPeaks = peaks.Where(p => p.Group == group.Key && !double.IsNaN(p.Doubles.Value1));
                        // Only when exactly one peak of the group has a known temperature is that
                        // value copied; with none or several, the group stays unfilled.
                        if (knownPeaks != null && knownPeaks.Count() == 1)
                        {
                            var firstPeakInGroup = knownPeaks.FirstOrDefault();
                            var firstPeakBoilingTemp = firstPeakInGroup?.Doubles.Value1 ?? double.NaN;
                            var peaksToFill = unknownBoilingPeaks.Where(p => p.Group == group.Key);
                            foreach (var peak in peaksToFill)
                            {
                                // Writes both Value1 and Value5, so the second pass treats these
                                // peaks like reference peaks with a fixed boiling temperature.
                                peak.Doubles.Value1 = peak.Doubles.Value5 = firstPeakBoilingTemp;
                            }
                        }
                    }
                }

                timeTemperatures.OrderBy(t => t.Temperature);

                // Boundaries whose temperature lies outside the scale are dropped, so a channel
                // can yield fewer fractions than temperatures, or none.
                List<TimeTemperature> timesToSplit = CalcTimesToSplit(tfSettings, timeTemperatures);

                // Besides returning the fractions, this adds split pieces and zero-width marker
                // peaks to channel.Peaks.
                List<TemperatureFraction> temperatureFractionsOfChannel = 
                    SplitAndRecalcPeaks(channel, timesToSplit);

                // Null when the channel's scale covered none of the boundary temperatures; then no
                // pentane fraction is added.
                TemperatureFraction firstFraction = temperatureFractionsOfChannel.FirstOrDefault();

                // Добавли фракцию перед первой
                if (channel.Name == pentaneColumn && firstFraction != null)
                {
                    // The pentane fraction starts at the pentane temperature and at the last
                    // pentane time, and is linked before the first computed fraction.
                    var pentane = new TemperatureFraction(channel.Name, pentaneTemperature, pentaneLastTime);
                    firstFraction.SetPreviousFraction(pentane);
                    // The name is formed after SetPreviousFraction, so it reflects the pentane
                    // fraction's end temperature as it stands after linking.
                    pentane.Name = $"{pentaneTemperature}-{pentane.EndTemperature:F0}";
                    temperatureFractionsOfChannel.Insert(0, pentane);
                }

                // On the tail channel, the last fraction gets default boiling parameters from the
                // highest-temperature scale point; the second pass uses them for peaks of a
                // fraction named with "+".
                if (channel.Name == tfSettings.Tail)
                {
                    TemperatureFraction lastFraction = temperatureFractionsOfChannel.LastOrDefault();
                    TimeTemperature lastBoilingTemperature = timeTemperatures.LastOrDefault();
                    if (lastFraction != null && lastBoilingTemperature != null)
                    {
                        lastFraction.SetDefaultBoilingPatameters(lastBoilingTemperature.Temperature,  lastBoilingTemperature.Time);
                    }
                }

                temperatureFractions.AddRange(temperatureFractionsOfChannel);
            }

            // Without any fraction there is nothing to assign, and the peaks keep the state set
            // above, including the reject flags from ConvertOnce.
            if (temperatureFractions.Count() < 1)
            {
                return;
            }

            foreach (var channel in data.Package.Chromatogram.Channels.Where(c=>c.IsIntegrable))
            {
                // Flags computed once per channel; pentaneColumn holds its final value from the
                // first pass.
                bool isTail = channel.Name == tfSettings.Tail;
                bool isPentane = channel.Name == pentaneColumn;

                foreach (Peak peak in channel.Peaks)
                {
                    if (isPentane)
                    {
                        var refComponent = GetRefComponent(tfSettings.Reference, peak.Name);
                        // The n-C5H12 peaks themselves are left without fraction data.
                        if ( refComponent != null && refComponent.Names.Contains("n-C5H12"))
                        {
                            continue;
                        }
                    }

                    // A zero-width peak is either a collapsed reference peak or a marker added at
                    // a boundary.
                    bool isOnce = IsOnceByPoints(peak);
                    // Peaks without points or with a begin time not above zero fall back to
                    // retention time or 0. Zero-width peaks use their begin time, others the
                    // midpoint. Example: begin 2.0 and end 2.4 give 2.2.
                    double peakTime = peak.Points == null || !(peak.Points.Begin.Time > 0)
                        ? peak.Retention.Time?.Value ?? 0.0
                        : isOnce ? peak.Points.Begin.Time : ((peak.Points.Begin.Time + peak.Points.End.Time) / 2);

                    // Для фракции эталона все ясно
                    if (isOnce && !double.IsNaN(peak.Doubles.Value5))
                    {
                        // Matches by temperature across the fractions of all channels, with a
                        // half-open range whose NaN end temperature means no upper bound.
                        var fraction = temperatureFractions.FirstOrDefault(f =>
                            f.BeginTemperature <= peak.Doubles.Value5
                            && (double.IsNaN(f.EndTemperature) || peak.Doubles.Value5 < f.EndTemperature));
                        if (fraction != null)
                        {
                            if (double.IsNaN(peak.Doubles.Value1))
                            {
                                peak.Doubles.Value1 = fraction.BeginTemperature;
                            }

                            peak.Doubles.Value2 = fraction.BeginTemperature;
                            peak.Doubles.Value4 = fraction.EndTemperature;
                            peak.Strings.Value0 = fraction.Name;
                        }
                    }
                    else
                    {
                        // A piece from SplitAndRecalcPeaks already carries its fraction's begin
                        // temperature in Value2, so it is matched exactly. Other peaks are matched
                        // by time in the same channel, in a half-open range where a NaN end time
                        // is open.
                        TemperatureFraction fraction = !double.IsNaN(peak.Doubles.Value2)
                            ? temperatureFractions.FirstOrDefault(f => f.ChannelName == channel.Name && f.BeginTemperature.IsEqual(peak.Doubles.Value2))
                            : temperatureFractions.FirstOrDefault(f => f.ChannelName == channel.Name && f.BeginTime <= peakTime && (double.IsNaN(f.EndTime) || peakTime < f.EndTime));
                        if (fraction != null)
                        {
                            if (double.IsNaN(peak.Doubles.Value1))
                            {
                                peak.Doubles.Value1 = fraction.BeginTemperature;
                            }

                            peak.Doubles.Value0 = fraction.BeginTime;
                            peak.Doubles.Value2 = fraction.BeginTemperature;
                            peak.Doubles.Value3 = fraction.EndTime;
                            peak.Doubles.Value4 = fraction.EndTemperature;
                            peak.Strings.Value0 = fraction.Name;

                            // Only for peaks with width, or marked permanent, may the open tail
                            // fraction be capped.
                            if (!isOnce || peak.IsPermanent)
                            {
                                double timeTop = peak.Points?.Top?.Time ?? double.NaN;
                                double timeR = peak.Retention.Time?.Value ?? double.NaN;

                                // For a tail-channel peak in a fraction named with "+" and no
                                // boiling temperature, peaks at or after the default boiling time
                                // get the default temperature directly. Earlier peaks have their
                                // end time and temperature cut to the default values, which
                                // narrows their later slicing.
                                if (isTail && fraction.Name.Contains("+") && double.IsNaN(peak.Doubles.Value5))
                                {
                                    if (timeTop >= fraction.DefaultBoilingTime || timeR.IsEqual(fraction.DefaultBoilingTime))
                                    {
                                        peak.Doubles.Value5 = fraction.DefaultBoilingTemperature;
                                    }
                                    else
                                    {
                                        peak.Doubles.Value3 = fraction.DefaultBoilingTime;
                                        peak.Doubles.Value4 = fraction.DefaultBoilingTemperature;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Needs Value0 and Value2 through Value4 from the loop above; it slices and re-merges
            // the peaks and runs recognition.
            CalcBoilingTemperature(data);


            foreach (var channel in data.Package.Chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Rejected peaks are collapsed reference peaks from ConvertOnce; restoring the
                // saved area and height and clearing the flag returns them to the result set.
                channel.IsPeakPointsEdited = false;
                // На всякий случай, если на этапе Run что-то пошло не так
                foreach (var peak in channel.Peaks)
                {
                    if (peak.IsReject)
                    {
                        peak.Calculation.Area = peak.FormulaResult.Value0;
                        peak.Calculation.Height = peak.FormulaResult.Value1;
                        peak.IsReject = !peak.IsReject;
                    }
                }
            }
        }

        /// <summary>
        /// Получение компонента из эталонного набора
        /// </summary>
        /// <param name="reference">Эталонный набор</param>
        /// <param name="peakName">Имя пика</param>
        /// <returns></returns>
        public static Component GetRefComponent(ReferencePackage reference, string peakName)
        {
            // Matching compares ToSynonym forms of the peak name and of every reference name. The
            // first component in reference order with a matching name wins, and null means no
            // match.
            string peakSynonym = peakName.ToSynonym();
            foreach (var component in reference.Components)
            {
                foreach (var name in component.Names)
                {
                    string referenceName = name.ToSynonym();
                    if (peakSynonym == referenceName)
                    {
                        return component;
                    }
                }
            }

            return null;
        }

        private static double GetMolarMass(ReferencePackage reference, Peak peak)
        {
            // Falls back from name to standard to group; if all three are empty, the peak has no
            // molar mass (NaN).
            string peakName = !string.IsNullOrEmpty(peak.Name) ? peak.Name : !string.IsNullOrEmpty(peak.Standard) ? peak.Standard : (peak.Group ?? "");
            if (string.IsNullOrEmpty(peakName))
            {
                return double.NaN;
            }
            var refComponent = GetRefComponent(reference, peakName);
            return refComponent?.MolarMass ?? double.NaN;
        }

        /// <summary>
        /// Collapses a reference peak to zero width at its top time and flags it rejected. Nothing
        /// happens without a formula, without points, or unless the component is Once or
        /// Nonmonotonic.
        /// </summary>
        private static void ConvertOnce(Peak peak, Component refComponent, bool isOnce)
        {
            if (string.IsNullOrEmpty(refComponent.Formula))
            {
                return;
            }

            if (peak.Points == null)
            {
                return;
            }

            if (!isOnce && !IsNonmonotonic(refComponent))
            {
                return;
            }

            // New response for both ends: what Line.X2Y returns at the top time from the begin and
            // end points. Begin and end then sit at the top time, so IsOnceByPoints is true for
            // this peak later.
            var y = Line.X2Y(peak.Points.Begin.Time, peak.Points.Begin.Response, peak.Points.End.Time, peak.Points.End.Response, peak.Points.Top.Time);
            peak.Points.Begin.Time = peak.Points.Top.Time;
            peak.Points.Begin.Response = y;
            peak.Points.End.Time = peak.Points.Top.Time;
            peak.Points.End.Response = y;

            // The reject flag is cleared, and the saved area and height restored, in the last loop
            // of Run.
            peak.IsReject = true;
        }

        /// <summary>
        /// Builds boundary temperatures: the first fraction's begin, then its end and each further
        /// step below 190. Example: begin 36, end 70, step 10 give 36, 70, 80, …, 180. Each
        /// temperature is mapped to a time on the channel's scale.
        /// </summary>
        private static List<TimeTemperature> CalcTimesToSplit(TemperatureFractionsProcessorSettings tfSettings, IEnumerable<TimeTemperature> timeTemperaturesReper)
        {
            var temperatures = new List<double> { tfSettings.FirstFractionBegin };
            for (double t = tfSettings.FirstFractionEnd; t < 190; t += tfSettings.TemperatureStep)
            {
                temperatures.Add(t);
            }

            var timesToSplit = new List<TimeTemperature>();
            foreach (var temperature in temperatures)
            {
                var time = CalcTimeByTemperatures(timeTemperaturesReper, temperature);
                if (!double.IsNaN(time))
                {
                    timesToSplit.Add(new TimeTemperature { Time = time, Temperature = temperature });
                }
            }

            return timesToSplit;
        }

        /// <summary>
        /// Brackets the temperature by the last scale point not above it and the first not below
        /// it. Outside the scale range either bracket is null and NaN is returned. Example: (10
        /// min, 100) and (12 min, 110) map 105 to 11 min.
        /// </summary>
        private static double CalcTimeByTemperatures(IEnumerable<TimeTemperature> timeTemperaturesReper, double temperature)
        {
            TimeTemperature left = timeTemperaturesReper.LastOrDefault(t=>t.Temperature <= temperature);
            TimeTemperature right = timeTemperaturesReper.FirstOrDefault(t => t.Temperature >= temperature);
            if (left == null || right == null)
            {
                return double.NaN;
            }

            // When both brackets have equal temperatures (an exact match), the left time is used
            // directly.
            if (left.Temperature.IsEqual(right.Temperature))
            {
                return left.Time;
            }

            return CalcXByY(left.Time, right.Time, left.Temperature, right.Temperature, temperature);
        }

        /// <summary>
        /// Linear interpolation: returns x at y on the line through (x1, y1) and (x2, y2). Other
        /// callers swap the roles to get a response at a time, or a temperature at a time.
        /// </summary>
        private static double CalcXByY(double x1, double x2, double y1, double y2, double y)
        {
            return x1 + (x2 - x1) * (y - y1) / (y2 - y1);
        }

         /// <summary>
         /// For each boundary in order it creates a fraction linked to the previous one and cuts
         /// the peak spanning the boundary. If no peak spans it, a zero-width marker peak carrying
         /// the boundary temperature is added instead.
         /// </summary>
         private static List<TemperatureFraction> SplitAndRecalcPeaks(Channel channel, List<TimeTemperature> timesToSplit)
        {
            var temperatureFractions = new List<TemperatureFraction>();

            // Without samples, no fractions are made and the peaks are untouched.
            if (channel?.Samples?.Data == null)
            {
                return temperatureFractions;
            }

            TemperatureFraction previousFraction = null;
            foreach (var timeTemperature in timesToSplit)
            {
                channel.IsPeakPointsEdited = true;

                // Snaps the boundary to the sample grid, so fraction times and cut points coincide
                // with sample positions.
                double time = RoundTime(channel, timeTemperature.Time);

                var fraction = new TemperatureFraction(channel.Name, timeTemperature.Temperature, time);
                fraction.SetPreviousFraction(previousFraction);

                temperatureFractions.Add(fraction);

                // Strict inequalities: a boundary exactly at a peak edge does not cut it. Pieces
                // added earlier in this loop are in channel.Peaks, so a later boundary can cut
                // them again.
                var peak = channel.Peaks.FirstOrDefault(p=>p.Points != null && p.Points.Begin.Time < time && time < p.Points.End.Time);
                if (peak == null)
                {
                    var point = GetPoint(channel, timeTemperature.Time);
                    // Marker peak: zero width at the boundary, with the sample value as its top.
                    // Value1, Value2 and Value5 hold the boundary temperature, so it is assigned
                    // by temperature later.
                    var p = new Peak
                    {
                        Points = new PeakPoints
                        {
                            Begin = new TimeResponse { Time = time, Response = 0 },
                            Top = new TimeResponse { Time = time, Response = point },
                            End = new TimeResponse { Time = time, Response = 0 }
                        },
                        Doubles = new TenValues<double>
                        {
                            Value1 = timeTemperature.Temperature,
                            Value2 = timeTemperature.Temperature,
                            Value5 = timeTemperature.Temperature
                        }
                    };
                    channel.Peaks.Add(p);
                    previousFraction = fraction;
                }
                else
                {
                    // The new piece keeps the original name only as Strings.Value1 and Standard,
                    // so just the original peak remains named.
                    var peakA = NewPeak(peak);
                    peakA.Strings.Value1 = (string.IsNullOrEmpty(peakA.Name) ? "" : peakA.Name);
                    peakA.Name = "";
                    if (!string.IsNullOrEmpty(peakA.Strings.Value1))
                    {
                        peakA.Standard = peakA.Strings.Value1;
                    }
                    if (string.IsNullOrEmpty(peak.Name) && !string.IsNullOrEmpty(peak.Standard))
                    {
                        peakA.Standard = peak.Standard;
                    }

                    var extra = peak.Extras.FirstOrDefault(e=>e.Key == Gost57975_1_2017_MolarMass);
                    if (extra != null)
                    {
                        peakA.Extras.AddOrSet(new Extra {Key = Gost57975_1_2017_MolarMass, Value = extra.Value});
                    }

                    // A zero saved area means that restoring, if it happens, gives this piece no
                    // area of its own.
                    peakA.FormulaResult.Value0 = 0;
                    peakA.Doubles.Value1 = double.NaN;
                    peakA.Doubles.Value5 = double.NaN;

                    // Baseline response at the cut, interpolated between the peak's begin and end
                    // responses.
                    var y = CalcXByY(peak.Points.Begin.Response, peak.Points.End.Response, peak.Points.Begin.Time, peak.Points.End.Time, time);

                    var point = GetPoint(channel, time);
                    var peakEnd = new TimeResponse
                    {
                        Time = time,
                        Response = y
                    };

                    var peakBegin = new TimeResponse
                    {
                        Time = time,
                        Response = y
                    };

                    // The piece on the side of the old top keeps that top; the other piece's top
                    // becomes the sample value at the cut.
                    var topLeft = time > peak.Points.Top.Time
                        ? new TimeResponse
                        {
                            Time = peak.Points.Top.Time,
                            Response = peak.Points.Top.Response
                        }
                        : new TimeResponse
                        {
                            Time = time,
                            Response = point
                        };

                    var topRight = time > peak.Points.Top.Time
                        ? new TimeResponse
                        {
                            Time = time,
                            Response = point
                        }
                        : new TimeResponse
                        {
                            Time = peak.Points.Top.Time,
                            Response = peak.Points.Top.Response
                        };

                    // The left piece belongs to the previous fraction and takes its begin
                    // temperature (NaN before the first boundary); the right piece takes this
                    // boundary's temperature.
                    double pEnd = previousFraction?.BeginTemperature ?? double.NaN;
                    double pBegin = timeTemperature.Temperature;
                    var rt = peak.Retention.Time.Value ?? peak.Points.Top.Time;

                    // The original peak keeps the side nearer its retention time (or top time), so
                    // its identity stays with its main part.
                    if (Math.Abs(rt-topLeft.Time) < Math.Abs(rt - topRight.Time))
                    {
                        peak.Points.End = peakEnd;
                        peak.Points.Top = topLeft;
                        peakA.Points.Begin = peakBegin;
                        peakA.Points.Top = topRight;

                        peak.Doubles.Value2 = pEnd;
                        peakA.Doubles.Value2 = pBegin;
                    }
                    else
                    {
                        peakA.Points.Top = topLeft;
                        peakA.Points.End = peakEnd;
                        peak.Points.Begin = peakBegin;
                        peak.Points.Top = topRight;

                        peakA.Doubles.Value2 = pEnd;
                        peak.Doubles.Value2 = pBegin;
                    }

                    channel.Peaks.Add(peakA);
                    previousFraction = fraction;
                }
            }

            return temperatureFractions;
        }

        /// <summary>
        /// Carries over only the name, group, and deep copies of the points and retention. Doubles
        /// and Strings are fresh, so no slot value leaks from the source.
        /// </summary>
        private static Peak NewPeak(Peak peak)
        {
            return new Peak
            {
                Name = peak.Name,
                Group = peak.Group,
                Points = ChromatogramPackageSerializer.DeepCloneEx(peak.Points),
                Retention = ChromatogramPackageSerializer.DeepCloneEx(peak.Retention),
                Doubles = new TenValues<double>(),
                Strings = new TenValues<string>()
            };
        }

        /// <summary>
        /// Cuts each fraction-assigned peak without a final temperature into DeltaC-wide slices,
        /// adds the slices and runs recognition. It then merges slices of the same original peak
        /// into one with an area-weighted boiling temperature.
        /// </summary>
        private static void CalcBoilingTemperature(PluginData data)
        {
            var chromatogram = data.Package.Chromatogram;
            var integrableChannels = chromatogram.Channels.Where(c => c.IsIntegrable);

            foreach (var channel in integrableChannels)
            {
                // Slices are collected and added after the loop, because the query below
                // enumerates channel.Peaks and adding during enumeration would alter that
                // collection.
                var newPeaks = new List<Peak>();

                var peaks = channel.Peaks.Where(p=>p.Points != null && double.IsNaN(p.Doubles.Value5) && !double.IsNaN(p.Doubles.Value2));
                foreach (var peak in peaks)
                {
                    double timeA = peak.Doubles.Value0;
                    double timeB = peak.Doubles.Value3;
                    double tempA = peak.Doubles.Value2;
                    double tempB = peak.Doubles.Value4;

                    // Minutes per DeltaC degrees in this fraction. Example: 10 to 12 min over 100
                    // to 110 gives 0.2 min, so the first slice is 10 to 10.2 min, 100 to 101,
                    // centre 100.5.
                    var dTpointsCount = (timeB-timeA)/(tempB-tempA)*DeltaC;
                    var beginTime = timeA;
                    // The slice grid starts at the fraction's begin time, not at the peak's own
                    // begin; the last slice is clipped to the fraction's end.
                    var endTime = (timeA + dTpointsCount > timeB) ? timeB : timeA + dTpointsCount;
                    var timeForSplitting = RoundTime(channel, endTime);

                    double beginTemp = tempA;
                    double endTemp = (tempA + DeltaC > tempB) ? tempB : tempA + DeltaC;
                    var xCenter = (endTime + beginTime) / 2;
                    var tempCenter = CalcXByY(beginTemp, endTemp, beginTime, endTime, xCenter);

                    // The original edges are saved so every cut reads the baseline of the unsplit
                    // peak, not of the shrinking remainder.
                    var beginResponse = peak.Points.Begin.Response;
                    var endResponse = peak.Points.End.Response;
                    var peakBeginTime = peak.Points.Begin.Time;
                    var peakEndTime =  peak.Points.End.Time;
                    var topTime = peak.Points.Top.Time;

                    // The original top time is stored in Value7 on all pieces; the merge below
                    // groups the pieces by it.
                    peak.Doubles.Value7 = topTime;

                    var name = peak.Strings.Value0;

                    var remainder = peak;
                    // Every cut uses the distance from this one original retention time to decide
                    // which side keeps the top.
                    var rt = peak.Retention.Time.Value ?? topTime;
                    // Continues until the slice end reaches the peak's end; the tolerance keeps
                    // rounding noise from producing an empty final slice.
                    while (peakEndTime - endTime > 1e-10)
                    {
                        // Slices that end before the peak starts cut nothing, but the grid still
                        // advances.
                        if (remainder.Points.Begin.Time < endTime)
                        {
                            var p = NewPeak(remainder);
                            p.Standard = (string.IsNullOrEmpty(p.Name) ? remainder.Standard : p.Name) ?? "";
                            p.Name = "";
                            p.Strings.Value0 = name;
                            // Only the piece that stays the original peak keeps a non-NaN Value2;
                            // the merge picks it up as the surviving peak.
                            p.Doubles.Value2 = double.NaN;
                            p.Doubles.Value5 = double.NaN;
                            p.Doubles.Value7 = topTime;

                            var response = CalcXByY(beginResponse, endResponse, peakBeginTime, peakEndTime, timeForSplitting);

                            var point = GetPoint(channel, timeForSplitting);
                            var peakEnd = new TimeResponse
                            {
                                Time = timeForSplitting,
                                Response = response
                            };

                            var peakBegin = new TimeResponse
                            {
                                Time = timeForSplitting,
                                Response = response
                            };

                            var topLeft = timeForSplitting > remainder.Points.Top.Time
                                ? new TimeResponse
                                {
                                    Time = remainder.Points.Top.Time,
                                    Response = remainder.Points.Top.Response
                                }
                                : new TimeResponse
                                {
                                    Time = timeForSplitting,
                                    Response = point
                                };

                            var topRight = timeForSplitting > remainder.Points.Top.Time
                                ? new TimeResponse
                                {
                                    Time = timeForSplitting,
                                    Response = point
                                }
                                : new TimeResponse
                                {
                                    Time = remainder.Points.Top.Time,
                                    Response = remainder.Points.Top.Response
                                };

                            
                            // In both branches, the piece left of the cut receives the current
                            // slice's centre temperature in Value6.
                            if (Math.Abs(rt - topLeft.Time) < Math.Abs(rt - topRight.Time))
                            {
                                p.Points.Begin = peakBegin;
                                p.Points.Top = topRight;
                                remainder.Points.End = peakEnd;
                                remainder.Points.Top = topLeft;
                                remainder.Doubles.Value6 = tempCenter;
                                // The remainder must always be the right-hand piece, because the next
                                // slice boundary lies further right.
                                remainder = p;
                            }
                            else
                            {
                                remainder.Points.Begin = peakBegin;
                                remainder.Points.Top = topRight;
                                p.Points.End = peakEnd;
                                p.Points.Top = topLeft;
                                p.Doubles.Value6 = tempCenter;
                            }

                            newPeaks.Add(p);
                        }

                        // Moves to the next slice; both time and temperature are clipped at the
                        // fraction end.
                        beginTime = endTime;
                        endTime = (endTime + dTpointsCount > timeB) ? timeB : endTime + dTpointsCount;
                        timeForSplitting = RoundTime(channel, endTime);

                        beginTemp = endTemp;
                        endTemp = (endTemp + DeltaC > tempB) ? tempB : endTemp + DeltaC;
                        xCenter = (endTime + beginTime) / 2;
                        tempCenter = CalcXByY(beginTemp, endTemp, beginTime, endTime, xCenter);
                    }

                    // The last piece gets the final slice's centre. A zero-width remainder is
                    // finalised at once with Value5 and leaves merging.
                    remainder.Doubles.Value6 = tempCenter;
                    if (remainder.Points.Begin.Time == remainder.Points.End.Time)
                    {
                        remainder.Doubles.Value5 = tempCenter;
                        remainder.Doubles.Value6 = double.NaN;
                        remainder.Doubles.Value7 = double.NaN;
                    }
                }

                // Adding here, after the query has been fully enumerated, is what lets the pieces
                // join channel.Peaks.
                foreach (var peak in newPeaks)
                {
                    channel.Peaks.Add(peak);
                }
            }

            ((IProcessPlugin)new RecognitionProcess()).Run(data, new Extras(), new Log(), new ParallelOptions());

            // Recognition has run over the whole package with fresh Extras, Log and
            // ParallelOptions, so the merge reads Calculation.Area as that process leaves it.
            foreach (var channel in chromatogram.Channels.Where(c => c.IsIntegrable))
            {
                // Merge candidates: pieces with width and a fraction name, still lacking a final
                // temperature.
                var fractions =
                    channel.Peaks.Where(p =>
                    p.Points != null 
                    && double.IsNaN(p.Doubles.Value5) 
                    && !string.IsNullOrEmpty(p.Strings.Value0)
                    && p.Points.End.Time != p.Points.Begin.Time
                    );

                // GroupBy gathers NaN Value7 keys into one group. The re-filter uses ==, under
                // which NaN never matches, so that group has a count of zero and is skipped.
                foreach (var topTime in fractions.GroupBy(s => s.Doubles.Value7))
                {
                     var peaks = fractions.Where(s => s.Doubles.Value7 == topTime.Key).OrderBy(s=>s.Doubles.Value6);
                     var count = peaks.Count();
                     if (count < 1)
                     {
                        continue;
                     }

                     var peak = peaks.FirstOrDefault();
                     if (peak == null)
                     {
                        continue;
                     }

                     // A lone piece needs no merge; its slice centre becomes its boiling
                     // temperature.
                     if (count == 1)
                     {
                        peak.Doubles.Value5 = peak.Doubles.Value6;
                        peak.Doubles.Value6 = double.NaN;
                        peak.Doubles.Value7 = double.NaN;
                        continue;
                     }

                    // The survivor is the piece still holding Value2, the one split from the
                    // original peak. It takes the left edge of the lowest-temperature piece, the
                    // right edge of the last piece, and the top of the piece whose top time equals
                    // the original top.
                    var peakBegin = peaks.FirstOrDefault(s => !double.IsNaN(s.Doubles.Value2));
                    var peakEnd = peaks.LastOrDefault();
                    var peakTop = peaks.FirstOrDefault(s => s.Points.Top.Time.IsEqual(topTime.Key));
                    if (peakBegin == null || peakEnd == null || peakTop == null)
                    {
                        continue;
                    }

                    // weightedTemperatureSum sums area times centre temperature and areaSum sums area, so Value5 ends up as
                    // the area-weighted temperature. Example: areas 2 and 3 at 101.5 and 102.5
                    // give (203 + 307.5) / 5 = 102.1.
                    double weightedTemperatureSum = 0;
                    double areaSum = 0;
                    foreach(var p in peaks)
                    {
                        // Every piece is removed and only the survivor is re-added below; removal
                        // is done inside the loop over the ordered query, which is evaluated
                        // before the loop starts.
                        channel.Peaks.Remove(p);
                        weightedTemperatureSum += p.Calculation.Area * p.Doubles.Value6;
                        areaSum += p.Calculation.Area;
                    }

                    peakBegin.Points.Begin = peak.Points.Begin;
                    peakBegin.Points.End = peakEnd.Points.End;
                    peakBegin.Points.Top = peakTop.Points.Top;
                    peakBegin.Calculation.Area = areaSum;
                    // Zero total area gives NaN rather than dividing by zero.
                    peakBegin.Doubles.Value5 = areaSum.IsZero() ? double.NaN : weightedTemperatureSum / areaSum;
                    peakBegin.Doubles.Value6 = double.NaN;
                    peakBegin.Doubles.Value7 = double.NaN;
                    channel.Peaks.Add(peakBegin);
                }
            }
        }

        /// <summary>
        /// Признак немонотонности компонента
        /// </summary>
        /// <param name="refComponent"></param>
        /// <returns></returns>
        private static bool IsNonmonotonic(Component refComponent) {
            // Reads the component extra "Nonmonotonic"; only the exact value "1" counts, and
            // missing extras mean false.
            var extra = refComponent.Extras?.FirstOrDefault(e => e.Name == "Nonmonotonic");
            return extra != null && extra.Value == "1";
        }

        /// <summary>
        /// Нужно за один прием заменить, а фракции эталонного раствора заменить на один пик
        /// </summary>
        /// <param name="refComponent"></param>
        /// <returns></returns>
        private static bool IsOnce(Component refComponent)
        {
            // Same rule as IsNonmonotonic, for the extra "Once".
            var extra = refComponent.Extras?.FirstOrDefault(e => e.Name == "Once");
            return extra != null && extra.Value == "1";
        }

        private static bool IsOnceByPoints(Peak peak)
        {
            // Zero width: begin, top and end times all equal per IsEqual, as left by ConvertOnce
            // or by a boundary marker.
            return peak.Points != null && peak.Points.Begin.Time.IsEqual(peak.Points.Top.Time) && peak.Points.End.Time.IsEqual(peak.Points.Top.Time);
        }

        /// <summary>
        /// Returns the sample at time x on the channel, or NaN when there are no samples or the
        /// index falls outside the data.
        /// </summary>
        public static double GetPoint(Channel channel, double x)
        {
            if (channel?.Samples?.Data == null)
            {
                return double.NaN;
            }

            var index = GetDataIndex(channel, x);
            if (index >= 0 && index < channel.Samples.Data.Count)
            {
                return channel.Samples.Data[index];
            }

            return double.NaN;
        }

        private static int GetDataIndex(Channel channel, double x)
        {
            // Time x is multiplied by Frequency and by 60 and truncated toward zero. Example:
            // frequency 10 and x = 1.234 give index 740. Without sample data the index is 0.
            return (int)((channel?.Samples?.Data == null) ? 0 : x * channel.Samples.Frequency * 60d);
        }

        private static double RoundTime(Channel channel, double x)
        {
            // Converts the truncated index back to time, snapping down to the grid. Example: index
            // 740 at frequency 10 gives 1.2333.
            return GetDataIndex(channel, x) / (channel.Samples.Frequency * 60d);
        }
    }
}
