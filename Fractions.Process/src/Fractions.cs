/*
 * Marks up distillation-style fractions on one integrable chromatogram channel, using the
 * Doubles.Value4 and Doubles.Value5 values entered on permanent peaks. Run reads the settings,
 * picks the channel and checks the limits, which are converted through a LinearChange built from
 * the peaks when the unit is temperature. It then hands over to MarkupFractions, which rebuilds
 * channel.Peaks so that each complete permanent peak spans its computed fraction, and finally
 * reruns integration with IsPeakPointsEdited set. Recognition is rerun on deep-cloned channels in
 * ProhibitMarkup and ValleyDetection, with the shared ProcessIntegration.DisableEvents flag
 * switched off and then restored. SplitPeak cuts peaks at limit times, and the GetResponce
 * overloads and GetPoint read signal values by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Analytic3.SourceProcess;
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Recognition.Process;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Manager;

namespace Fractions
{
    /// <summary>
    /// Plugin exposed to the host under the export attribute; Init labels the peak table columns
    /// that Run later reads and writes.
    /// </summary>
    [PluginExport("Welnovel.Chromatogram.Fractions.Id")]
    public class Fractions : BaseProcess
    {
        public const string id = "Rennodex.Chromatogram.Fractions.Id";
        /// <summary>
        /// Order, Use, Icon, Group and Id are base-class plugin properties, filled from this
        /// assembly's resources and the id constant.
        /// </summary>
        public Fractions() : base(Properties.Resources.ProcessName)
        {
            Order = -150;
            Use = PluginUse.Table;
            Icon = Properties.Resources.Plugin_Icon;
            Group = Properties.Resources.ProcessGroup;
            Id = id;
        }

        /// <summary>
        /// Both limit checks run before any peak is touched, so a rejected setting leaves the
        /// channel unchanged and only logs an error.
        /// </summary>
        protected override void Run(PluginData data, Extras settings, ILog log, Action checkChancel)
        {
            // Settings are rebuilt on each run from the plugin id, the data package and the extras
            // passed in.
            var set = new FractionsSettings(Id, data, settings);
            // The limits must be ordered: an end before the begin, or a right markup limit before
            // the fractions begin, stops the run.
            if (set.FractionsEnd < set.FractionsBegin || set.ProhibitMarkupRight < set.FractionsBegin)
            {

                set.FractionsEnd = set.ProhibitMarkupRight;
                log.Error(Properties.Resources.ErrorFractionEnd);
                return;
            }
            // A null channel means either no integrable channel exists or none has the configured
            // name.
            var channel = GetChannelBasic(data, set);
            if (channel == null)
            {
                log.Error(string.Format(Properties.Resources.ErrorChannelNotFound, set.ChannelName));
                return;
            }
            // Builds the conversion scale from permanent peaks that have a positive top or
            // retention time and nonzero Value4 and Value5, paired as (Bp, TopX). The scale is
            // built on every run, but it is only applied when the unit is temperature.
            var scale = new LinearChange(GetPeaksOrderedByTime(channel)
                .Where(p => p.IsPermanent && (p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0) > 0 && !p.Doubles.Value4.IsZero(1e-15) && !p.Doubles.Value5.IsZero(1e-15))
                .Select(p => new Fraction(p.Name, p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0,
                                      p.Doubles.Value4, p.Doubles.Value5, p.Points != null ? p.Points.End.Time : double.NaN)).ToList()
                                      .Select(f => new KeyValuePair<double, double>(
                                          f.Bp,
                                          f.TopX
                                          )),
                0);
            // Local copies hold the limits on the time axis; the settings object keeps the values
            // as entered.
            var FractionsBegin = set.FractionsBegin;
            var FractionsEnd = set.FractionsEnd;
            var ProhibitMarkupLeft = set.ProhibitMarkupLeft;
            var ProhibitMarkupRight = set.ProhibitMarkupRight;
            // With the temperature unit, all four limits are passed through scale.Time2Value so
            // that they can be compared with peak times. With any other unit they are used as they
            // are.
            if (set.Unit == UnitEnum.Temperature)
            {
                ProhibitMarkupLeft = scale.Time2Value(set.ProhibitMarkupLeft);
                FractionsBegin = scale.Time2Value(set.FractionsBegin);
                FractionsEnd = scale.Time2Value(set.FractionsEnd);
                ProhibitMarkupRight = scale.Time2Value(set.ProhibitMarkupRight);
            }
            // The order check is repeated on the converted values, because the mapping through the
            // peaks may not keep the order of the entered values.
            if (FractionsEnd < FractionsBegin || ProhibitMarkupRight < FractionsBegin)
            {
                FractionsEnd = ProhibitMarkupRight;
                log.Error(Properties.Resources.ErrorFractionEnd);
                return;
            }
            // Requires at least one peak of any kind with both Value4 and Value5 nonzero; without
            // one, no fraction could be built.
            if (!channel.Peaks.Any(p => !p.Doubles.Value4.IsZero(1e-15) && !p.Doubles.Value5.IsZero(1e-15)))
            {
                log.Error(Properties.Resources.ErrorNoFractionData);
                return;
            }

            // MarkupFractions replaces channel.Peaks and may shift the local limits inside itself;
            // the copies here are passed by value.
            MarkupFractions(data.Package.Chromatogram, channel, set, log, FractionsBegin, FractionsEnd, ProhibitMarkupLeft, ProhibitMarkupRight);
            // The flag is raised only around the integration call and cleared right after it, so
            // it is true only while Integration.Run works on the marked-up peaks.
            channel.IsPeakPointsEdited = true;

            // Integration settings are read from the extras under the type's full name, falling
            // back to the chromatogram's own ProcessIntegration.
            var integrationSettings = settings.Value<ProcessIntegration>(typeof(ProcessIntegration).ToString(), data.Package.Chromatogram.ProcessIntegration);
            var integrationAlgSettings = new ExpertRecognitionSettings(settings);
            Welnovel.Chromatogram.Recognition.Process.Integration.Run(channel, integrationSettings, integrationAlgSettings, log, checkChancel);
            channel.IsPeakPointsEdited = false;
        }

        /// <summary>
        /// A channel name of "–" selects the first integrable channel. Any other name must match an
        /// integrable channel exactly, otherwise the result is null.
        /// </summary>
        private static Channel GetChannelBasic(PluginData data, FractionsSettings settings)
        {
            return settings.ChannelName != "–" ? data.Package.Chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable && c.Name == settings.ChannelName) : data.Package.Chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable);
        }
        private static void MarkupFractions(Chromatogram chromatogram, Channel channel, FractionsSettings settings, ILog log,
            double FractionsBegin, double FractionsEnd, double ProhibitMarkupLeft, double ProhibitMarkupRight)
        {
            // Value1 and Value6 are reset on every peak, so values from an earlier run don't
            // survive; Value6 is refilled below for permanent peaks pushed outside the limits.
            foreach (var p in channel.Peaks)
            {
                p.Strings.Value1 = "";
                p.Doubles.Value6 = 0;
            }


            // Drops the "par" copies that an earlier run appended at the end of this method, so
            // that repeated runs don't stack them.
            RemoveParffins(channel);
            // Without the baseline lock, the peak list is replaced by a fresh recognition result
            // limited to the no-markup window (see ProhibitMarkup).
            if (!settings.IsBaselineLock)
            {
                channel.Peaks = ProhibitMarkup(chromatogram, channel, settings,
                    ProhibitMarkupLeft, ProhibitMarkupRight);
                // For peaks that have points, the top time is aligned with the first peak of the
                // same name in the new list when the two differ.
                foreach (var peak in channel.Peaks.Where(p => p.Points != null))
                {
                    var peakPermanent = channel.Peaks.FirstOrDefault(p => p.Name == peak.Name);

                    if (peakPermanent != null && !string.IsNullOrEmpty(peakPermanent.Name) && peakPermanent.Points != null && peakPermanent.Points.Top != null && peak.Points.Top != null && peak.Points.Top.Time != peakPermanent.Points.Top.Time)
                    {
                        peak.Points.Top.Time = peakPermanent.Points.Top.Time;
                    }
                }
            }
            
            // Valley peaks are gathered only when paraffins are wanted; later they widen the "par"
            // copies toward their valley edges.
            var parffins = new List<Peak>();
            if (settings.IsNeedParaffines)
            {
                parffins.AddRange(ValleyDetection(chromatogram, channel, settings, FractionsBegin, FractionsEnd));
            }
            // Peaks are sorted by top time, falling back to retention time and then to 0, so peaks
            // with neither sort first.
            var peaksAll = GetPeaksOrderedByTime(channel);
            // The range is open at both ends: a peak whose top equals FractionsBegin or
            // FractionsEnd is not counted. The query is lazy, so later enumerations see the
            // current limit values.
            var peaksInRange = peaksAll.Where(p => (p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0) > FractionsBegin && (p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0) < FractionsEnd);
            // Permanent peaks in the range that lack either value are reported by name but stay in
            // the channel.
            var incompletePeaks = peaksInRange.Where(p => p.IsPermanent && (p.Doubles.Value4.IsZero(1e-15) || p.Doubles.Value5.IsZero(1e-15))).Select(p => p.Name).ToArray();
            if (incompletePeaks.Length != 0)
            {
                log.Warn(string.Format(Properties.Resources.ErrorIncompleteFractions, string.Join(", ", incompletePeaks)));
            }
            var permanentPeaksComplete = peaksInRange.Where(p => p.IsPermanent && !p.Doubles.Value4.IsZero(1e-15) && !p.Doubles.Value5.IsZero(1e-15));
            // A peak whose Value4 exceeds its Value5 is warned about and gets Value5 = Value4, so
            // its fraction ends where its own value lies.
            var warnBp = permanentPeaksComplete.Where(p => p.Doubles.Value4 > p.Doubles.Value5);
            if (warnBp.Count() > 0)
            {
                var permanentPeaksIncomplete = warnBp.Select(p => p.Name);
                log.Warn(string.Format(Properties.Resources.ErrorGrLessBp, string.Join(", ", permanentPeaksIncomplete)));
                foreach (var p1 in warnBp)
                {
                    p1.Doubles.Value5 = p1.Doubles.Value4;
                }
            }
            var enabledPeaks = new Peaks();
            // Walks the complete in-range peaks from the latest to the earliest, comparing each
            // with the later peak seen just before it. For example, with A (Value4 100, Value5
            // 150) followed by B (Value4 120), A's Value5 of 150 is above B's 120, so A's Value5
            // becomes 100.
            var reversedPeaks = permanentPeaksComplete.Reverse();
            var prevoiusPeak = reversedPeaks.FirstOrDefault();
            foreach (var p1 in reversedPeaks)
            {
                if (p1 == prevoiusPeak)
                {
                    continue;
                }
                // Only a Value5 reaching past the next peak's Value4 is clipped, and it is clipped
                // to the peak's own Value4, not to the neighbour's value.
                if (p1.Doubles.Value5 > prevoiusPeak.Doubles.Value4)
                {
                    p1.Doubles.Value5 = p1.Doubles.Value4;
                    enabledPeaks.Add(p1);
                }
                prevoiusPeak = p1;
            }
            // The names of clipped peaks are collected latest first, so they are reversed to be
            // reported in time order.
            if (enabledPeaks.Count() > 0)
            {
                var enabledPeaksStr = enabledPeaks.Reverse().Select(p => p.Name);
                log.Warn(string.Format(Properties.Resources.ErrorGrMore, string.Join(", ", enabledPeaksStr)));
            }
            // Fractions are built from all complete permanent peaks with a positive time, not only
            // those inside the limits, in time order. The neighbours outside the range still give
            // the scale its points and chain their ends.
            var peaksUnique = peaksAll.Where(p => p.IsPermanent && (p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0) > 0 && !p.Doubles.Value4.IsZero(1e-15) && !p.Doubles.Value5.IsZero(1e-15)).Select(p => new Fraction(p.Name, p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0, p.Doubles.Value4, p.Doubles.Value5, p.Points != null ? p.Points.End.Time : double.NaN)).ToList();
            // scaleBp maps the first value of each pair onto the peak's top time; below it turns
            // each fraction's BpGr into an end time.
            var scaleBp = new LinearChange(
                peaksUnique.Select(f => new KeyValuePair<double, double>(f.Bp, f.TopX)),
                0);
            var scaleGr = new LinearChange(
                peaksUnique.Select(f => new KeyValuePair<double, double>(f.TopX, f.Bp)),
                0);
            // Each fraction's EndX is computed and snapped to the sample grid. Every later
            // fraction then begins where the previous one ended, so consecutive fractions touch
            // without gaps. The first fraction gets no BeginX in this loop.
            var f1 = peaksUnique.FirstOrDefault();
            if (f1 != null)
            {
                foreach (var fraction in peaksUnique)
                {
                    var endTimeFraction = scaleBp.Time2Value(fraction.BpGr);
                    // RoundTime converts the time to a sample index and back, so EndX falls on the
                    // start of a sample slot.
                    endTimeFraction = RoundTime(channel, endTimeFraction);
                    fraction.EndX = endTimeFraction;
                    if (f1.Name != fraction.Name)
                    {
                        var bpBefore = f1.Bp;
                        var bpAfter = fraction.Bp;
                        // Two consecutive fractions with equal Bp (within 1e-15) would give the
                        // same boundary, so a warning is logged when both lie inside the fractions
                        // range.
                        if ((bpAfter - bpBefore).IsZero(1e-15) && f1.TopX > FractionsBegin && fraction.TopX < FractionsEnd)
                        {
                            log.Warn(string.Format(Properties.Resources.ErrorBpEqual, f1.Name, fraction.Name, bpAfter));
                        }

                        fraction.BeginX = f1.EndX;
                        f1 = fraction;
                    }
                }
            }
            // Only peaks that have points are used for the boundary work below; without any, the
            // method stops, with channel.Peaks already cleaned and possibly re-recognized.
            var peaks = GetPeaksOrderedByTime(channel, true);
            if (peaks.Count() < 1)
            {
                return;
            }
            // Makes a peak edge fall exactly on the left no-markup limit. A peak spanning the
            // limit is split there; otherwise an unnamed peak is inserted in the gap around it.
            var prohibitPeaksRightLeft = peaks.FirstOrDefault(p => p.Points.Begin.Time <= ProhibitMarkupLeft && ProhibitMarkupLeft <= p.Points.End.Time);
            if (prohibitPeaksRightLeft != null)
            {
                SplitPeak(channel, prohibitPeaksRightLeft, ProhibitMarkupLeft);
            }
            else
            {
                // The gap case needs a peak topping before the limit and one topping after it; if
                // the limit lies before the first peak or after the last one, nothing is added.
                var prohibitPeaksRightLeft2 = peaks.LastOrDefault(p => p.Points.Top.Time < ProhibitMarkupLeft);
                var prohibitPeaksRightLeft3 = peaks.FirstOrDefault(p => p.Points.Top.Time > ProhibitMarkupLeft);
                if (prohibitPeaksRightLeft2 != null && prohibitPeaksRightLeft3 != null)
                {
                    // The inserted peak's begin response lies on the straight line joining the
                    // previous peak's end and the next peak's begin, evaluated at the limit.
                    var baseline1 = new BaseLine(prohibitPeaksRightLeft2.Points.End.Time,
                        prohibitPeaksRightLeft2.Points.End.Response, prohibitPeaksRightLeft3.Points.Begin.Time,
                        prohibitPeaksRightLeft3.Points.Begin.Response);
                    var prohibitPeaksRightLeftResponce = baseline1.GetY(ProhibitMarkupLeft);
                    // The top takes the raw sample at the limit from GetPoint, which gives NaN
                    // when the index is outside the data.
                    var point = GetPoint(channel, ProhibitMarkupLeft);
                    var prohibitPeaksRightLeftPeak = new Peak
                    {
                        Name = "",
                        Points = new PeakPoints
                        {
                            Begin = new TimeResponse
                            {
                                Time = ProhibitMarkupLeft,
                                Response = prohibitPeaksRightLeftResponce
                            },
                            Top = new TimeResponse
                            {
                                Time = ProhibitMarkupLeft,
                                Response = point
                            },
                            End = new TimeResponse
                            {
                                Time = prohibitPeaksRightLeft3.Points.Begin.Time,
                                Response = prohibitPeaksRightLeft3.Points.Begin.Response
                            },
                        },

                    };
                    channel.Peaks.Add(prohibitPeaksRightLeftPeak);
                }

            }

            // Same treatment for the right limit, using the same earlier list, so a peak inserted
            // for the left limit is not seen here. SplitPeak gets isProhibit = true, so a limit
            // exactly at a top counts as being right of it.
            var prohibitPeaksRightRight = peaks.FirstOrDefault(p => p.Points.Begin.Time <= ProhibitMarkupRight && ProhibitMarkupRight <= p.Points.End.Time);
            
            if (prohibitPeaksRightRight != null)
            {
                SplitPeak(channel, prohibitPeaksRightRight, ProhibitMarkupRight, true);
            }
            else
            {
                var prohibitPeaksRightRight2 = peaks.LastOrDefault(p => p.Points.Top.Time < ProhibitMarkupRight);
                var prohibitPeaksRightRight3 = peaks.FirstOrDefault(p => p.Points.Top.Time > ProhibitMarkupRight);
                if (prohibitPeaksRightRight2 != null && prohibitPeaksRightRight3 != null)
                {
                    var baseline1 = new BaseLine(prohibitPeaksRightRight2.Points.End.Time,
                        prohibitPeaksRightRight2.Points.End.Response, prohibitPeaksRightRight3.Points.Begin.Time,
                        prohibitPeaksRightRight3.Points.Begin.Response);
                    var prohibitPeaksRightRightResponce = baseline1.GetY(ProhibitMarkupRight);
                    var point = GetPoint(channel, ProhibitMarkupRight);
                    // For the right limit, the inserted peak runs from the previous peak's end up
                    // to the limit, mirroring the left-side insertion.
                    var prohibitPeaksRightRightPeak = new Peak
                    {
                        Name = "",
                        Points = new PeakPoints
                        {
                            Begin = new TimeResponse
                            {
                                Time = prohibitPeaksRightRight2.Points.End.Time,
                                Response = prohibitPeaksRightRight2.Points.End.Response
                            },
                            Top = new TimeResponse
                            {
                                Time = ProhibitMarkupRight,
                                Response = point
                            },
                            End = new TimeResponse
                            {
                                Time = ProhibitMarkupRight,
                                Response = prohibitPeaksRightRightResponce
                            },
                        },

                    };
                    channel.Peaks.Add(prohibitPeaksRightRightPeak);
                }

            }
            // The list is re-read so that the split halves and inserted peaks are included.
            peaksAll = GetPeaksOrderedByTime(channel);
            // Any peak ending at or before the left limit, or beginning at or after the right
            // limit, loses its points and calculations. A peak without points is judged by its
            // retention time.
            foreach (var outsidePeak in peaksAll.Where(p => (p.Points?.End?.Time ?? p.Retention?.Time.Value ?? 0) <= ProhibitMarkupLeft || (p.Points?.Begin?.Time ?? p.Retention?.Time.Value ?? 0) >= ProhibitMarkupRight))
            {
                if (outsidePeak.IsPermanent)
                {
                    // A complete permanent peak pushed outside keeps its top time in Value6 before
                    // its points are cleared.
                    if (outsidePeak.Points?.Top?.Time > 0 && !outsidePeak.Doubles.Value4.IsZero(1e-15) && !outsidePeak.Doubles.Value5.IsZero(1e-15))
                    {
                        outsidePeak.Doubles.Value6 = outsidePeak.Points.Top.Time;
                    }
                }
                outsidePeak.Points = null;
                outsidePeak.Calculation = null;
                outsidePeak.Calculation2 = null;
            }
            // From here only peaks still holding points count.
            peaks = GetPeaksOrderedByTime(channel, true);
            double linePoint1 = double.NaN;
            var firstPeak = peaks.FirstOrDefault();
            // If the first remaining peak begins at or after FractionsBegin, the begin limit moves
            // forward to that peak's begin, so fractions never start in empty space.
            if (firstPeak != null && FractionsBegin <= firstPeak.Points.Begin.Time) 
            {
                FractionsBegin = firstPeak.Points.Begin.Time;
            }
            else
            {
                // Otherwise the begin limit is placed on a peak edge, as was done for the
                // no-markup limits. When a peak is split, linePoint1 records that peak's baseline
                // value at the limit.
                var fractionsBeginPeak = peaks.FirstOrDefault(p => p.Points.Begin.Time <= FractionsBegin && FractionsBegin <= p.Points.End.Time);
                if (fractionsBeginPeak != null)
                {
                    SplitPeak(channel, fractionsBeginPeak, FractionsBegin);
                    var peakBaseline = new BaseLine(fractionsBeginPeak.Points.Begin.Time, fractionsBeginPeak.Points.Begin.Response,
                        fractionsBeginPeak.Points.End.Time, fractionsBeginPeak.Points.End.Response);
                    // The split point lies on the original begin-to-end line, so evaluating the
                    // shortened peak's line at FractionsBegin gives the original baseline value
                    // there.
                    linePoint1 = peakBaseline.GetY(FractionsBegin);
                }
                else
                {
                    // In a gap, an unnamed peak is added from the previous peak's end to
                    // FractionsBegin. linePoint1 stays NaN, and the final baseline then starts
                    // from a peak's own begin response.
                    var previousPeak = peaks.LastOrDefault(p => p.Points.Top.Time < FractionsBegin);
                    var nextPeak = peaks.FirstOrDefault(p => p.Points.Top.Time > FractionsBegin);
                    if (previousPeak != null && nextPeak != null)
                    {
                        var baseline1 = new BaseLine(previousPeak.Points.End.Time,
                            previousPeak.Points.End.Response, nextPeak.Points.Begin.Time,
                            nextPeak.Points.Begin.Response);
                        var baseLineResponse = baseline1.GetY(FractionsBegin);
                        var point = GetPoint(channel, FractionsBegin);
                        var peakBegin = new Peak
                        {
                            Name = "",
                            Points = new PeakPoints
                            {
                                Begin = new TimeResponse
                                {
                                    Time = previousPeak.Points.End.Time,
                                    Response = previousPeak.Points.End.Response
                                },
                                Top = new TimeResponse
                                {
                                    Time = FractionsBegin,
                                    Response = point
                                },
                                End = new TimeResponse
                                {
                                    Time = FractionsBegin,
                                    Response = baseLineResponse
                                },
                            },

                        };
                        channel.Peaks.Add(peakBegin);
                    }
                }
            }

            double linePoint2 = double.NaN;
            // "Last" here means the peak with the latest top time; the second variable is the peak
            // before it in that order.
            var lastPeakEndTime = peaks.LastOrDefault();
            var permanentPeakEndRightCol = peaks.LastOrDefault(p => p != lastPeakEndTime);
            // If FractionsEnd reaches past the last peak's end, it is pulled back. With the
            // baseline lock it goes to that end. Otherwise, when the signal is higher at the last
            // peak's end than at its begin (for example 8 against 5), it goes to the preceding
            // peak's end instead.
            if (lastPeakEndTime != null && FractionsEnd >= lastPeakEndTime.Points.End.Time)
            {
                if (settings.IsBaselineLock)
                {
                    FractionsEnd = lastPeakEndTime.Points.End.Time;
                }
                else if (permanentPeakEndRightCol != null && GetResponce(channel, lastPeakEndTime.Points.End.Time, 0) > GetResponce(channel, lastPeakEndTime.Points.Begin.Time, 0))
                {
                    FractionsEnd = permanentPeakEndRightCol.Points.End.Time;
                }
                else
                FractionsEnd = lastPeakEndTime.Points.End.Time;
            }
            else
            {
                // Otherwise the end limit is split or bridged like the begin limit, with
                // linePoint2 recording the baseline value after a split.
                var fractionsEndPeak = peaks.FirstOrDefault(p => p.Points.Begin.Time <= FractionsEnd && FractionsEnd <= p.Points.End.Time);
                if (fractionsEndPeak != null)
                {
                    SplitPeak(channel, fractionsEndPeak, FractionsEnd);
                    var peakBaseline = new BaseLine(fractionsEndPeak.Points.Begin.Time, fractionsEndPeak.Points.Begin.Response,
                        fractionsEndPeak.Points.End.Time, fractionsEndPeak.Points.End.Response);
                    linePoint2 = peakBaseline.GetY(FractionsEnd);
                }
                else
                {
                    var previousPeak = peaks.LastOrDefault(p => p.Points.Top.Time < FractionsEnd);
                    var nextPeak = peaks.FirstOrDefault(p => p.Points.Top.Time > FractionsEnd);
                    if (previousPeak != null && nextPeak != null)
                    {
                        var baseline1 = new BaseLine(previousPeak.Points.End.Time,
                            previousPeak.Points.End.Response, nextPeak.Points.Begin.Time,
                            nextPeak.Points.Begin.Response);
                        var baseLineResponse = baseline1.GetY(FractionsEnd);
                        var point = GetPoint(channel, FractionsEnd);
                        // The gap peak for the end limit starts at FractionsEnd and runs to the
                        // next peak's begin, the mirror of the begin-side insertion.
                        var peakEnd = new Peak
                        {
                            Name = "",
                            Points = new PeakPoints
                            {
                                Begin = new TimeResponse
                                {
                                    Time = FractionsEnd,
                                    Response = baseLineResponse
                                },
                                Top = new TimeResponse
                                {
                                    Time = FractionsEnd,
                                    Response = point
                                },
                                End = new TimeResponse
                                {
                                    Time = nextPeak.Points.Begin.Time,
                                    Response = nextPeak.Points.Begin.Response
                                },
                            },

                        };
                        channel.Peaks.Add(peakEnd);
                    }
                }
            }
            // Selects the fractions whose top lies in (FractionsBegin, FractionsEnd]. The query is
            // lazy and captures the final limit values, and it is enumerated again inside the loop
            // below.
            var getPeakNameByTime = peaksUnique.Where(f => f.TopX > FractionsBegin && f.TopX <= FractionsEnd);
            var firstFraction = getPeakNameByTime.FirstOrDefault();
            if (firstFraction != null)
            {
                // The first fraction in range starts exactly at the (possibly moved) begin limit,
                // since the chaining loop gave it no BeginX.
                firstFraction.BeginX = FractionsBegin;
            }
            var lastFraction = getPeakNameByTime.LastOrDefault();
            // The last fraction is clipped so that it ends no later than FractionsEnd.
            if (lastFraction != null && lastFraction.EndX > FractionsEnd)
            {
                lastFraction.EndX = FractionsEnd;
            }

            // Rebuilds the peak list. Peaks outside the fractions range are kept as they are,
            // permanent peaks become fractions or lose their points, and any other peak that fits
            // neither branch is left out.
            peaks = GetPeaksOrderedByTime(channel);
            var peaksEnabled = new Peaks();
            var parffinsEnabled = new List<Peak>();
            var enabledGroups = new List<Peak>();

            // Starts as the first peak with points, so that the tail step below has an anchor even
            // when no fraction is built.
            var lastFractionPeak = peaks.FirstOrDefault(p => p.Points != null);
            foreach (var peak in peaks)
            {
                // A peak with points lying wholly outside [FractionsBegin, FractionsEnd] is kept,
                // unless its begin equals the last fraction's BeginX. Peaks without points never
                // pass this test.
                if (peak.Points?.Begin != null && lastFraction != null && lastFraction.BeginX != null && peak.Points.Begin.Time != lastFraction.BeginX
                    && ((peak.Points?.End?.Time ?? peak.Retention?.Time.Value ?? 0) <= FractionsBegin
                                    || (peak.Points?.Begin?.Time ?? peak.Retention?.Time.Value ?? 0) >= FractionsEnd))
                    peaksEnabled.Add(peak); 
                else if (peak.IsPermanent)
                {
                    var fraction = getPeakNameByTime.FirstOrDefault(f => f.Name == peak.Name);
                    // An incomplete permanent peak inside the no-markup limits keeps its
                    // own points, re-read from the signal. It is added back after the baseline
                    // step, so that step leaves it alone.
                    if ((peak.Doubles.Value4.IsZero(1e-15) || peak.Doubles.Value5.IsZero(1e-15)) && (peak.Points?.Top?.Time ?? peak.Retention?.Time.Value ?? 0) >= ProhibitMarkupLeft && (peak.Points?.Top?.Time ?? peak.Retention?.Time.Value ?? 0) <= ProhibitMarkupRight)
                    {
                        if (peak.Points != null)
                        {
                            peak.Points.Begin.Response = GetResponce(channel, peak.Points.Begin.Time, 0);
                            peak.Points.End.Response = GetResponce(channel, peak.Points.End.Time, 0);
                        }
                        else
                        {
                            // The half-width is the retention time times its percent over 100. For
                            // example, a time of 10 with 2 percent gives 0.2, so the window runs
                            // from 9.8 to 10.2. Without retention data all three times are NaN.
                            var lastBiologicalTime = (peak.Retention?.Time.Value * (peak.Retention?.Time.Percent)) / 100 ?? double.NaN;
                            var selectedRetentionTime = peak.Retention?.Time.Value ?? double.NaN;
                            var retentionTimeLeft = selectedRetentionTime - lastBiologicalTime;
                            var retentionTimeRight = selectedRetentionTime + lastBiologicalTime;
                            peak.Points = new PeakPoints()
                            {
                                Begin = new TimeResponse()
                                {
                                    Time = retentionTimeLeft,
                                    Response = GetResponce(channel, retentionTimeLeft, 0)
                                },
                                Top = new TimeResponse()
                                {
                                    Time = selectedRetentionTime,
                                    Response = GetResponce(channel, selectedRetentionTime, 0)
                                },
                                End = new TimeResponse()
                                {
                                    Time = retentionTimeRight,
                                    Response = GetResponce(channel, retentionTimeRight, 0)
                                },

                            };
                        }
                        enabledGroups.Add(peak);
                        continue;
                    }
                    // A complete permanent peak with no fraction in range stays in the table, but
                    // without points or calculations.
                    if (fraction == null)
                    {
                        peak.Points = null;
                        peak.Calculation = null;
                        peak.Calculation2 = null;
                        peaksEnabled.Add(peak);
                    }
                    else
                    {
                        // A fraction peak without points first gets a window built from its
                        // retention time, as above, so that its begin and end can be reset below.
                        if (peak.Points == null)
                        {
                            var lastBiologicalTime = (peak.Retention?.Time.Value * (peak.Retention?.Time.Percent)) / 100 ?? double.NaN;
                            var selectedRetentionTime = peak.Retention?.Time.Value ?? double.NaN;
                            var retentionTimeLeft = selectedRetentionTime - lastBiologicalTime;
                            var retentionTimeright = selectedRetentionTime + lastBiologicalTime;
                            peak.Points = new PeakPoints()
                            {
                                Begin = new TimeResponse()
                                {
                                    Time = retentionTimeLeft,
                                    Response = GetResponce(channel, retentionTimeLeft, 0)
                                },
                                Top = new TimeResponse()
                                {
                                    Time = selectedRetentionTime,
                                    Response = GetResponce(channel, selectedRetentionTime, 0)
                                },
                                End = new TimeResponse()
                                {
                                    Time = retentionTimeright,
                                    Response = GetResponce(channel, retentionTimeright, 0)
                                },

                            };
                        }
                        if (settings.IsNeedParaffines)
                        {
                            // When paraffins are wanted, a separate copy tagged "par" is built
                            // from the peak's current points before they are stretched to the
                            // fraction. The copy keeps the name and both values.
                            Peak parraffinPeak = new Peak();
                            if (peak.Points == null)
                                continue;
                            parraffinPeak.Points = new PeakPoints
                            {
                                Begin = new TimeResponse
                                {
                                    Time = peak.Points.Begin.Time,
                                    Response = peak.Points.Begin.Response
                                },
                                Top = new TimeResponse
                                {
                                    Time = peak.Points.Top.Time,
                                    Response = peak.Points.Top.Response
                                },
                                End = new TimeResponse
                                {
                                    Time = peak.Points.End.Time,
                                    Response = peak.Points.End.Response
                                }
                            };
                            parraffinPeak.Name = peak.Name;
                             parraffinPeak.Doubles.Value4 = peak.Doubles.Value4;
                             parraffinPeak.Doubles.Value5 = peak.Doubles.Value5;
                            parraffinPeak.Strings.Value0 = "par";
                            // The copy's end moves to the fraction's RealEndX when that is a
                            // number, and both edge responses are re-read from the signal.
                            var endXPeak = double.IsNaN(fraction.RealEndX) ? parraffinPeak.Points.End.Time : fraction.RealEndX;
                            parraffinPeak.Points.End.Time = endXPeak;
                            parraffinPeak.Points.Begin.Response = GetResponce(channel, parraffinPeak.Points.Begin.Time, 0);
                            parraffinPeak.Points.End.Response = GetResponce(channel, parraffinPeak.Points.End.Time, 0);
                            var parffinvalley = parffins.FirstOrDefault(a => a.Name == peak.Name && a.Points != null);

                            // If the copy's baseline rises (end response above begin), its begin
                            // is moved to the matching valley peak's begin. If it falls, its end
                            // is moved to that valley peak's end. Each move happens only when the
                            // valley edge stays on the correct side of the opposite edge.
                            if (parraffinPeak.Points.End.Response - parraffinPeak.Points.Begin.Response > 0 && parffinvalley != null && parffinvalley.Points.Begin.Time < parraffinPeak.Points.End.Time)
                            {
                                parraffinPeak.Points.Begin.Time = parffinvalley.Points.Begin.Time;
                                parraffinPeak.Points.Begin.Response = parffinvalley.Points.Begin.Response;
                            }
                            if (parraffinPeak.Points.Begin.Response - parraffinPeak.Points.End.Response > 0 && parffinvalley != null && parffinvalley.Points.End.Time > parraffinPeak.Points.Begin.Time)
                            {
                                parraffinPeak.Points.End.Time = parffinvalley.Points.End.Time;
                                parraffinPeak.Points.End.Response = parffinvalley.Points.End.Response;
                            }
                            // A copy reaching past the fraction's end is cut at EndX, with the
                            // response taken from the copy's own begin-to-end line. For example, a
                            // line from (10, 2) to (14, 6) cut at 12 gives 4.
                            if (parraffinPeak.Points.End.Time > fraction.EndX)
                            {
                                BaseLine baseLine = new BaseLine(parraffinPeak.Points.Begin.Time, parraffinPeak.Points.Begin.Response, parraffinPeak.Points.End.Time, parraffinPeak.Points.End.Response);
                                parraffinPeak.Points.End = new TimeResponse
                                {
                                    Time = fraction.EndX,
                                    Response = baseLine.GetY(fraction.EndX)
                                };
                            } 
                            parffinsEnabled.Add(parraffinPeak);
                        }
                        // The permanent peak now spans its fraction exactly, with edge responses
                        // read from the signal at BeginX and EndX.
                        peak.Points.Begin.Time = fraction.BeginX;
                        peak.Points.End.Time = fraction.EndX;
                        peak.Points.Begin.Response = GetResponce(channel, fraction.BeginX, 0);
                        peak.Points.End.Response = GetResponce(channel, fraction.EndX, 0);

                        // The top is clamped into [Begin, End], so a fraction that was narrowed
                        // away from the peak's apex still has a top inside it.
                        if (peak.Points.Top.Time < peak.Points.Begin.Time)
                        {
                            peak.Points.Top.Time = peak.Points.Begin.Time;
                        }
                        if (peak.Points.Top.Time > peak.Points.End.Time)
                        {
                            peak.Points.Top.Time = peak.Points.End.Time;
                        }
                        peaksEnabled.Add(peak);
                        lastFractionPeak = peak;
                        
                    }
                }
            }

            // If no permanent peak was turned into a fraction, this stays the first peak with
            // points, or null when there is none. The tail is added only when it still has points.
            if (lastFractionPeak?.Points != null && lastFractionPeak.Points.End.Time < FractionsEnd)
            {
                // The unfilled tail up to FractionsEnd becomes an unnamed peak with its top at the
                // midpoint. For example, an end at 20 with FractionsEnd 24 gives a top at 22.
                var middlePointForBaseline = lastFractionPeak.Points.End.Time + (FractionsEnd - lastFractionPeak.Points.End.Time) / 2;
                var lastPeakForBaseline = new Peak
                {
                    Points = new PeakPoints
                    {
                        Begin = new TimeResponse()
                        {
                            Time = lastFractionPeak.Points.End.Time,
                            Response = GetResponce(channel, lastFractionPeak.Points.End.Time, 0)
                        },
                        Top = new TimeResponse()
                        {
                            Time = middlePointForBaseline,
                            Response = GetResponce(channel, middlePointForBaseline, 0)
                        },
                        End = new TimeResponse()
                        {
                            Time = FractionsEnd,
                            Response = GetResponce(channel, FractionsEnd, 0)
                        },
                    },
                };
                // The tail is added to both lists, so the baseline search over peaks can pick it
                // as the last peak.
                peaksEnabled.Add(lastPeakForBaseline);
                peaks.Add(lastPeakForBaseline);
            }
            // The rebuilt list replaces channel.Peaks before the baseline step, so that step and
            // BaseLineLock work only on it.
            channel.Peaks = peaksEnabled;

            if (settings.IsBaselineLock)
            {
                BaseLineLock(channel, settings, log, FractionsBegin, FractionsEnd, ProhibitMarkupRight);
            }
            else
            {
                // Without the lock, a single straight baseline runs from the first peak beginning
                // at or after FractionsBegin to the last peak ending at or before FractionsEnd.
                var horizontalLinePeak1 = peaks.FirstOrDefault(p => p.Points != null && p.Points.Begin.Time >= FractionsBegin);
                var horizontalLinePeak2 = peaks.LastOrDefault(p => p.Points != null && p.Points.End.Time <= FractionsEnd);
                if (horizontalLinePeak1 != null && horizontalLinePeak2 != null)
                {
                    // Where a limit split a peak, the recorded linePoint value replaces that
                    // peak's own edge response, so the line passes through the original baseline
                    // at the limit.
                    var baseline1 = new BaseLine(horizontalLinePeak1.Points.Begin.Time,
                        double.IsNaN(linePoint1) ? horizontalLinePeak1.Points.Begin.Response : linePoint1,
                        horizontalLinePeak2.Points.End.Time,
                        double.IsNaN(linePoint2) ? horizontalLinePeak2.Points.End.Response : linePoint2);
                    // Every peak whose top lies strictly inside the limits gets both edge
                    // responses moved onto that line. For example, with a line from (5, 10) to
                    // (25, 30), an edge at 15 gets 20.
                    foreach (var peak in peaksEnabled.Where(p => p.Points != null && p.Points.Top.Time > FractionsBegin && p.Points?.Top?.Time < FractionsEnd))
                    {
                        peak.Points.Begin.Response = baseline1.GetY(peak.Points.Begin.Time);
                        peak.Points.End.Response = baseline1.GetY(peak.Points.End.Time);

                    }
                }
            }

            // Paraffin copies, like the held-back peaks, are appended only after the baseline
            // step, so their own edge responses stay as computed.
            enabledGroups.ForEach(p => channel.Peaks.Add(p));
            if (settings.IsNeedParaffines)
            {
                parffinsEnabled.ForEach(p => channel.Peaks.Add(p));
            }

        }

        /// <summary>
        /// Returns a fresh recognition result for the channel in which markup is confined to the
        /// window between the two limits; the real channel is not changed here.
        /// </summary>
        private static Peaks ProhibitMarkup(Chromatogram chromatogram, Channel channel, FractionsSettings settings,
            double ProhibitMarkupLeft, double ProhibitMarkupRight)
        {
            // Samples are shared with the real channel, while peaks and markers are deep clones,
            // so recognition can rewrite them freely.
            var channelClone = new Channel
            {
                Samples = channel.Samples,
                Peaks = channel.Peaks.DeepClone(),
                Markers = channel.Markers.DeepClone()
            };
            var processIntegration = chromatogram.ProcessIntegration;
            var processIter = chromatogram.ProcessIdentification;
            // When events are disabled in the integration settings, the clone gets an empty marker
            // list, so only the two markers added below are applied.
            var isEventsDisabled = chromatogram.ProcessIntegration.DisableEvents;
            if (isEventsDisabled)
            {
                channelClone.Markers = new Markers();
            }
            // DisableEvents is switched off so that the added markers take effect during
            // RunCustom. The chromatogram's shared settings object is changed, and it is restored
            // before returning.
            processIntegration.DisableEvents = false;
            // Recognition settings come from the recognition process found by its fixed id, or are
            // empty extras when that process is absent.
            var recognitionProcess = chromatogram.Processes.FirstOrDefault(a => a.Id == "Rennodex.Chromatogram.Recognition.Process");
            var recognitionSettings = recognitionProcess == null ? new Extras() : recognitionProcess.Extras;
            // Covers everything from before time zero up to the left limit with a Disable2Time
            // event.
            var marker1 = new Marker
            {
                Type = EventType.Disable2Time.ToString(),
                Time = -1.0d,
                Value = ProhibitMarkupLeft
            };
            channelClone.Markers.Add(marker1);
            // The second event runs from the right limit to beyond the data end, which is the
            // sample count over Frequency times 60, plus 1. For example, 36000 samples at 10 give
            // 60 + 1 = 61.
            var marker2 = new Marker
            {
                Type = EventType.Disable2Time.ToString(),
                Time = ProhibitMarkupRight,
                Value = channelClone.Samples.Data.Count() / (channelClone.Samples.Frequency * 60.0d) + 1.0d
            };
            channelClone.Markers.Add(marker2);
            // Messages from this internal run go to a FakeLog instead of the user's log.
            RecognitionProcess.RunCustom(chromatogram, new Channel[] { channelClone }, processIntegration, processIter, recognitionSettings, null, null, new FakeLog(), new ParallelOptions());
            var chanelPeaks = channelClone.Peaks;
            // The clone's peaks are copied into a new Peaks collection, which becomes
            // channel.Peaks in the caller.
            var fakePeaks = new Peaks();
            foreach (var peak in chanelPeaks)
            {
                fakePeaks.Add(peak);
            }

            processIntegration.DisableEvents = isEventsDisabled;
            return fakePeaks;
        }

        /// <summary>
        /// Reruns recognition on a clone with a single Valley2Time event spanning the fractions
        /// range. It returns the named peaks that overlap that range, and MarkupFractions matches
        /// them to the "par" copies by name.
        /// </summary>
        private static IEnumerable<Peak> ValleyDetection(Chromatogram chromatogram, Channel channel, FractionsSettings settings, double FractionsBegin, double FractionsEnd)
        {
            var channelClone = new Channel
            {
                Samples = channel.Samples,
                Peaks = channel.Peaks.DeepClone(),
                Markers = channel.Markers.DeepClone()
            };
            var processIntegration = chromatogram.ProcessIntegration;
            var processIter = chromatogram.ProcessIdentification;
            var isEventsDisabled = chromatogram.ProcessIntegration.DisableEvents;
            if (isEventsDisabled)
            {
                channelClone.Markers = new Markers();
            }
            processIntegration.DisableEvents = false;
            var recognitionProcess = chromatogram.Processes.FirstOrDefault(a => a.Id == "Rennodex.Chromatogram.Recognition.Process");
            var recognitionSettings = recognitionProcess == null ? new Extras() : recognitionProcess.Extras;
            var marker1 = new Marker
            {
                Type = EventType.Valley2Time.ToString(),
                Time = FractionsBegin,
                Value = FractionsEnd
            };
            channelClone.Markers.Add(marker1);
            RecognitionProcess.RunCustom(chromatogram, new Channel[] { channelClone }, processIntegration, processIter, recognitionSettings, null, null, new FakeLog(), new ParallelOptions());
            // The query is lazy but reads only the clone's peaks, so restoring DisableEvents
            // before it is enumerated does not change the result.
            var parffinsList = channelClone.Peaks.Where(p => !string.IsNullOrEmpty(p.Name) && p.Points != null && p.Points.End.Time >= FractionsBegin && p.Points.Begin.Time <= FractionsEnd);
            processIntegration.DisableEvents = isEventsDisabled;
            return parffinsList;
        }


        /// <summary>
        /// Flattens the baseline: every peak with points, except the "par" copies, gets both edge
        /// responses set to the signal level at HorizontalBaseLevel.
        /// </summary>
        private static void BaseLineLock(Channel channel, FractionsSettings settings, ILog log, double FractionsBegin, double FractionsEnd, double ProhibitMarkupRight)
        {
            if (!settings.IsBaselineLock)
                return;
            // Peaks are ordered by top time, and an empty list ends the method without changes.
            var peakListPermanent = channel.Peaks.Where(p => p.Points != null).OrderBy(p => p.Points.Top.Time);
            if (peakListPermanent.FirstOrDefault() == null)
            {
                return;
            }
            var zeine = 0.0;

            try
            {
                // The level is read at the configured time. If reading throws, a warning is logged
                // and the level stays 0.
                zeine = GetResponce(channel, settings.HorizontalBaseLevel, 0);
            }
            catch
            {
                log.Warn(Properties.Resources.ErrorHorizontal);
            }
            foreach (var p in peakListPermanent)
                {
                if (p.Strings.Value0 != "par")
                {
                    // A peak marked "notPar" whose begin lies within the fractions range keeps its
                    // own edge responses.
                    if (p.Strings.Value1 == "notPar")
                    {
                        if ((p.Points?.Begin?.Time ?? p.Retention?.Time.Value ?? 0) >= FractionsBegin && (p.Points?.Begin?.Time ?? p.Retention?.Time.Value ?? 0) <= FractionsEnd)
                            continue;
                    }
                    p.Points.Begin.Response = zeine;
                    p.Points.End.Response = zeine;
                }
            }

            // The last peak with points in list order, not in time order, is cut so that it ends
            // no later than the right no-markup limit.
            var lastPeak = channel.Peaks.LastOrDefault(p => p.Points != null);
            if (lastPeak != null && lastPeak.Points.End.Time > ProhibitMarkupRight)
            {
                lastPeak.Points.End.Time = ProhibitMarkupRight;
            }
            
        }
        
        /// <summary>
        /// Rebuilds channel.Peaks without the peaks whose Strings.Value0 is "par"; all other peaks
        /// keep their order.
        /// </summary>
        private static void RemoveParffins(Channel channel)
        {
            var Peakswithoutparffins = new Peaks();
            foreach (var p in channel.Peaks.Where(p => p.Strings.Value0 != "par"))
            {
                Peakswithoutparffins.Add(p);
            }
            channel.Peaks = Peakswithoutparffins;
        }

        /// <summary>
        /// Converts a time in minutes to a sample index as x × Frequency × 60, truncated toward
        /// zero. For example, 1.5 at Frequency 10 gives 900. It returns 0 when the channel or its
        /// samples are missing, and no range check is made.
        /// </summary>
        private static int GetDataIndex(Channel channel, double x)
        {
            if (channel != null && channel.Samples != null && channel.Samples.Data != null)
            {
                return (int)(x * channel.Samples.Frequency * 60);
            }

            return 0;
        }

        /// <summary>
        /// Snaps a time down to the start of its sample slot by going to an index and back; no
        /// StartTime shift is applied.
        /// </summary>
        private static double RoundTime(Channel channel, double x)
        {
            var index = GetDataIndex(channel, x);
            return (index / (channel.Samples.Frequency * 60));
        }

        /// <summary>
        /// Shifts x by the channel's StartTime before indexing. With halfWindow 0, begin equals
        /// end, so the single clamped sample is returned.
        /// </summary>
        static double GetResponce(Channel channel, double x, int halfWindow = 0)
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }

            x -= channel.Samples.StartTime;

            var index = GetDataIndex(channel, x);
            var indexBegin = index - halfWindow;
            var indexEnd = index + halfWindow;
            return GetResponce(channel, indexBegin, indexEnd);
        }

        /// <summary>
        /// Reads the response between two times, each shifted by StartTime. Equal indices give one
        /// sample; otherwise the result is the mean over the window.
        /// </summary>
        public static double GetResponce(Channel channel, double x1, double x2)
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }

            var indexBegin = GetDataIndex(channel, x1 - channel.Samples.StartTime);
            var indexEnd = GetDataIndex(channel, x2 - channel.Samples.StartTime);

            return GetResponce(channel, indexBegin, indexEnd);
        }

        /// <summary>
        /// The clamping order keeps both indices inside the data and keeps end from falling below
        /// begin, so GetRange below always gets a valid range.
        /// </summary>
        static double GetResponce(Channel channel, int indexBegin, int indexEnd)
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }

            if (indexBegin < 0)
            {
                indexBegin = 0;
            }

            if (indexEnd > channel.Samples.Data.Count - 1)
            {
                indexEnd = channel.Samples.Data.Count - 1;
            }

            if (indexBegin > channel.Samples.Data.Count - 1)
            {
                indexBegin = channel.Samples.Data.Count - 1;
            }

            if (indexEnd < indexBegin)
            {
                indexEnd = indexBegin;
            }

            // A window gives the mean of [begin, end), and a single index gives the sample itself.
            // An index outside the data is clamped to the nearest sample.
            if (indexBegin != indexEnd)
            {
                var listData = channel.Samples.Data.ToList();

                var data = listData.GetRange(indexBegin, indexEnd - indexBegin);

                if (data.Count < 1)
                {
                    return 0;
                }

                return data.Average();
            }

            return channel.Samples.Data[indexBegin];
        }
        /// <summary>
        /// Unlike GetResponce, this neither shifts x by StartTime nor clamps: an index outside the
        /// data gives NaN.
        /// </summary>
        private static double GetPoint(Channel channel, double x)
        {
            if (channel == null || channel.Samples == null || channel.Samples.Data == null)
            {
                return double.NaN;
            }


            var index = GetDataIndex(channel, x);
            if (index >= 0 && index < channel.Samples.Data.Count)
            {
                return channel.Samples.Data[index];
            }
            else
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Returns the raw samples from timeBegin up to, but not including, timeEnd's index, or
        /// null for an empty or reversed range. Indices are neither shifted nor clamped, so the
        /// range must lie inside the data, or GetRange throws.
        /// </summary>
        public static List<double> ValuesOnRange(Channel channel, double timeBegin, double timeEnd)
        {
            if (timeBegin >= timeEnd)
            {
                return null;
            }

            var indexBegin = GetDataIndex(channel, timeBegin);

            var indexEnd = GetDataIndex(channel, timeEnd);

            var listData = channel.Samples.Data.ToList();

            return listData.GetRange(indexBegin, indexEnd - indexBegin);
        }

        /// <summary>
        /// Splits a peak at a time that lies strictly between its begin and end, and adds the new
        /// unnamed piece to channel.Peaks. It returns null, changing nothing, when the peak has no
        /// points or the time equals an edge.
        /// </summary>
        private static Peak SplitPeak(Channel channel, Peak peak, double time, bool isProhibit = false)
        {
            if (peak.Points == null || peak.Points.Begin.Time == time || peak.Points.End.Time == time)
            {
                return null;
            }

            // The new piece starts as a deep copy of the peak's points and retention, with empty
            // strings, so editing one piece does not change the other.
            var peak2 = new Peak()
            {
                Name = "",
                Points = Welnovel.Chromatogram.Manager.ChromatogramPackageSerializer.DeepCloneEx<PeakPoints>(peak.Points),
                Retention = Welnovel.Chromatogram.Manager.ChromatogramPackageSerializer.DeepCloneEx<Welnovel.Chromatogram.Model.PeakRetention>(peak.Retention),
                Strings = new TenValues<string>()
            };
            // Both pieces meet at the value of the peak's begin-to-end line at the cut time; tr1
            // and tr2 are separate objects, so the two pieces don't share an edge point.
            var bl1 = new BaseLine(peak.Points.Begin.Time, peak.Points.Begin.Response, peak.Points.End.Time, peak.Points.End.Response);
            var linePoint = bl1.GetY(time);

            var nextResPoint = GetPoint(channel, time);
            var tr1 = new TimeResponse() { Time = time, Response = linePoint };
            var tr2 = new TimeResponse() { Time = time, Response = linePoint };
            // Decides which side of the top the cut lies on. A cut exactly at the top counts as
            // left, unless isProhibit is set.
            var isLeft = isProhibit ? time < peak.Points.Top.Time : time <= peak.Points.Top.Time;
            var createTopPoint = isLeft ? new TimeResponse() { Time = time, Response = nextResPoint } : new TimeResponse() { Time = peak.Points.Top.Time, Response = peak.Points.Top.Response };
            var createBeginPoint = isLeft ? new TimeResponse() { Time = peak.Points.Top.Time, Response = peak.Points.Top.Response } : new TimeResponse() { Time = time, Response = nextResPoint };

            // For a cut after the top, for example peak 2.0–3.0 with top 2.4 cut at 2.7: the
            // original keeps 2.0–2.7 and its top, and the new piece covers 2.7–3.0 with its top at
            // the sample at 2.7.
            if (!isLeft)
            {
                peak.Points.End = tr1;
                peak.Points.Top = createTopPoint;

                peak2.Points.Begin = tr2;
                peak2.Points.Top = createBeginPoint;
            }
            else
            {
                // For a cut before the top, for example at 2.2: the new piece covers 2.0–2.2 with
                // its top at 2.2, and the original keeps 2.2–3.0 and its top at 2.4.
                peak2.Points.Top = createTopPoint;
                peak2.Points.End = tr1;

                peak.Points.Begin = tr2;
                peak.Points.Top = createBeginPoint;
            }


            channel.Peaks.Add(peak2);
            return peak2;
        }

        /// <summary>
        /// Returns a new list sorted by top time, then retention time, then 0, so later changes to
        /// channel.Peaks don't reorder a list already taken. The peak objects themselves are
        /// shared.
        /// </summary>
        private static List<Peak> GetPeaksOrderedByTime(Channel channel, bool onlyWithPoints = false)
        {
            var peaks = onlyWithPoints ? channel.Peaks.Where(p => p.Points != null) : channel.Peaks;
            return peaks.OrderBy(p => p.Points?.Top?.Time ?? p.Retention?.Time.Value ?? 0).ToList();
        }

        /// <summary>
        /// Prepares the table: with no integrable channel it does nothing. Otherwise it fills an
        /// empty channel name with the first integrable channel and names and shows the four peak
        /// columns that Run reads and writes.
        /// </summary>
        public override void Init(PluginData data, Extras settings)
        {
            var set = new FractionsSettings(Id, data, settings);
            var chromatogram = data.Package.Chromatogram;
            var channel = chromatogram.Channels.FirstOrDefault(c => c.IsIntegrable);
            if (channel == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(set.ChannelName))
            {
                set.ChannelName = channel.Name;
            }
            SetColumnName("Doubles.Value4", Properties.Resources.BoilingPoint);
            SetColumnName("Doubles.Value5", Properties.Resources.FractionEnd);
            SetColumnName("Strings.Value0", Properties.Resources.Paraffin);
            SetColumnName("Strings.Value1", Properties.Resources.NotParaffin);

            SetColumnVisible("Doubles.Value4", true);
            SetColumnVisible("Doubles.Value5", true);
            SetColumnVisible("Strings.Value0", true);
            SetColumnVisible("Strings.Value1", true);
        }
    }
}
