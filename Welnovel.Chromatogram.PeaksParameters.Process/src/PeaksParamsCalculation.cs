/*
 * Computes parameters for every peak and writes them into each peak's Calculation. Run builds the
 * settings and wrappers once, then runs three steps in order: signal-to-noise, then width,
 * asymmetry and resolution, then plate counts. The plate step reads the Width written by the
 * second step. The wrapper sequences are deferred queries, so each pass builds new wrappers, and
 * CutRiders' edits to Samples stay inside the one list that CalcPeaksParams works on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.PeaksParameters.Process.Helpers;
using Welnovel.Chromatogram.PeaksParameters.Process.Wrappers;

using System.Threading.Tasks;

namespace Welnovel.Chromatogram.PeaksParameters.Process
{
    public static class PeaksParamsCalculation
    {
        public static void Run(ChromatogramPackage package, Extras extras, ILog log, ParallelOptions parallel)
        {
            var settings = new PeaksParametersSettings(extras, package.Chromatogram);
            var chromatogram = new ChromatogramWrapper(package.Chromatogram);

            // The order matters: the half-height plate method uses the Width that CalcPeaksParams
            // stores.
            CalcSignalNoise(chromatogram, settings);
            CalcPeaksParams(chromatogram, settings);
            CalcPlates(chromatogram, settings);
        }
        private static void CalcSignalNoise(ChromatogramWrapper chromatogram, PeaksParametersSettings settings)
        {
            // Runs the checkup noise calculation over the same chromatogram with an empty
            // callback. Each channel's noise is then read back through a checkup ChannelWrapper.
            Checkup.Process.NoiseCalculation.Run(new Checkup.Process.ChromatogramWrapper(chromatogram.Chromatogram), settings.NoiseSettings, () => { });
            foreach (var peak in chromatogram.Channels.SelectMany(ch => ch.Peaks))
            {
                var channel = peak.Peak.FindOwner<Channel>();
                if (channel == null) return;

                var ch = new Checkup.Process.ChannelWrapper(channel);
                // S/N is the height divided by half the noise. For example, height 10 and noise 4
                // give 10 / 2 = 5.
                peak.Peak.Calculation.SignalNoise = peak.Peak.Calculation.Height / (ch.NoiseInMillivoltsOriginal / 2.0);
            }
        }

        private static void CalcPlates(ChromatogramWrapper chromatogram, PeaksParametersSettings settings)
        {
            var holdup = settings.HoldUpTime;
            

            foreach (var channel in chromatogram.Channels.Where(c => c.Channel.IsIntegrable))
            {
                if (!string.IsNullOrEmpty(settings.Detector) && settings.Detector != "–" &&
                    channel.Channel.Name != settings.Detector)
                        continue;

                foreach (var peak in channel.Peaks)
                {
                    var time = peak.Peak.Points.Top.Time;
                    var height = peak.Peak.Calculation.Height;
                    var area = peak.Peak.Calculation.Area;
                    var width = peak.Peak.Calculation.Width;

                    // Peaks with no positive area, or with an apex before the hold-up time, get no
                    // plate count.
                    if (!(area > 0 && time >= holdup)) continue;

                    switch (settings.PlatesCalcMethod)
                    {
                        case PlatesCalcMethod.AreaHeightMethod:
                            {
                                // N = 2π((t − t0)·60·h / A)². With t = 5, t0 = 1, h = 2 and A =
                                // 480 the term in brackets is 1, so N ≈ 6.28.
                                peak.Peak.Calculation.Plates = 2 * Math.PI * Math.Pow((time - holdup) * 60 * height / area, 2);
                            }
                            break;
                        case PlatesCalcMethod.HalfPeakHeightMethod:
                            {
                                // N = 5.54((t − t0) / w)², where w is the half-height width. A
                                // difference of 2 and w = 0.2 give 5.54·100 = 554.
                                peak.Peak.Calculation.Plates = 5.54 * Math.Pow((time - holdup) / width, 2);
                            }
                            break;
                        case PlatesCalcMethod.EmgMethod:
                            {
                                double fw010, x001;
                                    // bordersWidth is the full width at 10% height. The formula
                                    // divides by the right span over the left span plus 1.25, and
                                    // it uses the raw apex time without subtracting the hold-up
                                    // time.
                                    var bordersWidth = peak.WidthAtPercentsOfHeight(10.0, out fw010, out x001);
                                    peak.Peak.Calculation.Plates = 41.7 * Math.Pow(time / bordersWidth, 2) / ((x001 / fw010) + 1.25);
                            }
                            break;
                        case PlatesCalcMethod.TangentLineMethod:
                            {
                                double tlp10, tlx10;
                                    // Uses the full width at 13.4% height, with N = 16(t / W)².
                                    var bordersWidth = peak.WidthAtPercentsOfHeight(13.4, out tlp10, out tlx10);
                                    peak.Peak.Calculation.Plates = 16.0 * Math.Pow(time / bordersWidth, 2);
                            }
                            break;
                        default:
                            // A PlatesCalcMethod value outside the four cases throws, and the
                            // remaining peaks are left unprocessed.
                            throw new ArgumentOutOfRangeException();                            
                    }
                    // The column length is in cm per its label, so it is converted to metres
                    // here. A length of 0 gives infinity.
                    peak.Peak.Calculation.PlatesPerMeter = peak.Peak.Calculation.Plates / (settings.ColumnLength / 100.0);
                }
            }     
        }

        public static void CalcPeaksParams(ChromatogramWrapper chromatogram, PeaksParametersSettings settings)
        {
            foreach (var channel in chromatogram.Channels)
            {
                // The list is materialized so that CutRiders and both loops below work on the same
                // wrappers and the same edited Samples arrays.
                var peaks = channel.Peaks.ToList();

                CutRiders(peaks);

                foreach (var peak in peaks)
                {
                    peak.Peak.Calculation.Width = WidthAtHalfHeight(peak);
                    peak.Peak.Calculation.Asymmetry = Asymmetry(peak, settings.Asymmetry);
                }

                for (var i = 0; i < peaks.Count; i++)
                {
                    // Peaks are ordered by apex time, so the last one has no next peak and its
                    // resolution is NaN.
                    if (i == peaks.Count - 1)
                    {
                        peaks[i].Peak.Calculation.Resolution = double.NaN;
                        break;
                    }

                    // A summed width of zero gives NaN instead of a division by zero.
                    if (Math.Abs(peaks[i + 1].Peak.Calculation.Width + peaks[i].Peak.Calculation.Width - 0.0) < double.Epsilon)
                    {
                        peaks[i].Peak.Calculation.Resolution = double.NaN;
                    }
                    else
                    {
                        // Rs = 2(t2 − t1) / 1.699 / (w1 + w2), using half-height widths. Apexes at
                        // 5 and 6 with widths 0.5 each give 2 / 1.699 ≈ 1.18.
                        peaks[i].Peak.Calculation.Resolution = 2 * (
                            peaks[i + 1].Peak.Points.Top.Time - peaks[i].Peak.Points.Top.Time) /
                            1.699 / (peaks[i + 1].Peak.Calculation.Width + peaks[i].Peak.Calculation.Width);                        
                    }
                }
            }
        }

        /// <summary>
        /// For every pair where peak2 lies strictly inside peak1, the part of peak1's samples under
        /// peak2 is replaced by a straight line. The line joins peak1's values at peak2's start and
        /// at peak2's start plus its sample count, so peak1's width is measured without the smaller
        /// peak on top.
        /// </summary>
        private static void CutRiders(IList<PeakWrapper> peaks)
        {
            foreach (var peak1 in peaks)
                foreach (var peak2 in peaks)
                {
                    if (peak2.Peak.Points.Begin.Time <= peak1.Peak.Points.Begin.Time) continue;

                    if (peak2.Peak.Points.Begin.Time >= peak1.Peak.Points.End.Time) continue;

                    if (peak2.Peak.Points.End.Time <= peak1.Peak.Points.Begin.Time) continue;

                    if (peak2.Peak.Points.End.Time >= peak1.Peak.Points.End.Time) continue;

                    var p1 = new Point();
                    var p2 = new Point();

                    // pp is the sample offset of peak2's start inside peak1's Samples array.
                    var pp = peak2.Channel.Samples.TimeToIndex(peak2.Peak.Points.Begin.Time - peak1.Peak.Points.Begin.Time, true);

                    p1.X = pp;
                    p1.Y = peak1.Samples[p1.X];

                    p2.X = pp + peak2.Samples.Length;
                    p2.Y = peak1.Samples[p2.X];

                    var line1 = new Line(p1, p2);

                    for (var j = 0; j < peak2.Samples.Length; j++)
                    {
                        peak1.Samples[j + pp] = line1.K * (j + pp) + line1.B;
                    }
                }
        }


        #region PositionAtPercentsOfHeight
        /// <summary>
        /// Measures a peak's width at a given percentage of its height above a sloping baseline
        /// drawn from the begin response to the end response. left and right receive the time spans
        /// from the apex to the crossing on each side, and their sum is returned.
        /// </summary>
        private static double WidthAtPercentsOfHeight(this PeakWrapper peak, double percents, out double left, out double right)
        {
            left = 0;
            right = 0;

            // An empty sample array gives NaN, with both spans left at 0.
            if (!peak.Samples.Any()) return double.NaN;

            // The apex index is relative to the peak's first sample.
            var center = peak.Channel.Samples.TimeToIndex(peak.Peak.Points.Top.Time - peak.Peak.Points.Begin.Time, true);

            var topLine = new Line(
                new Point()
                    {
                        X = center,
                        Y = peak.Peak.Points.Top.Response,
                    },
                new Point()
                    {
                        X = center,
                        Y = 0
                    });

            var baseLine = new Line(
                new Point()
                    {
                        X = 0,
                        Y = peak.Peak.Points.Begin.Response,
                    },
                new Point()
                    {
                        X = peak.Samples.Length,
                        Y = peak.Peak.Points.End.Response
                    });

            Point tmp;
            Line.CrossCoordinates(topLine, baseLine, out tmp);
            // topLine is cut off at the baseline, so its Length is the apex height above the
            // baseline. An apex of 100 over a baseline value of 20 gives 80, and 10% of that puts
            // the level at 28.
            topLine = new Line(topLine.Point1, new Point() { X = topLine.Point2.X, Y = tmp.Y });

            var height = topLine.Length * percents / 100;

            var point1 = new Point(){X = 0};
            // Both points get the same Y below, so the level line is horizontal (K = 0, B =
            // level). The X value 100 only has to differ from 0.
            var point2 = new Point(){X = 100};

            if (peak.Peak.Points.IsNegative)
            {
                point1.Y = topLine.Point2.Y - height;
            }
            else
            {
                point1.Y = topLine.Point2.Y + height;
            }

            point2.Y = point1.Y;

            var line1 = new Line(point1, point2);

            for (var i = center; i >= 0; i--)
            {
                Point cross;
                // The crossing of the level with the baseline does not depend on i. When it lies
                // between 0 and the apex, it sets the left span on the first pass.
                if (Line.CrossCoordinates(baseLine, line1, out cross) && cross.X < center && cross.X > 0)
                {
                    left = peak.Channel.Samples.IndexToTime(center - cross.X, true);
                    break;
                }

                // Otherwise the first sample below the level (above it for negative peaks) marks
                // the left edge.
                if (peak.Peak.Points.IsNegative ? peak.Samples[i] > line1.Point1.Y : peak.Samples[i] < line1.Point1.Y)
                {
                    left = peak.Channel.Samples.IndexToTime(center - i, true);
                    break;
                }

                // When no sample crosses the level, the left span reaches back to the peak's first
                // sample.
                if (i == 0)
                {
                    left = peak.Channel.Samples.IndexToTime(center, true);
                    break;
                }
            }

            // The right side mirrors the left and walks forward from the apex to the last sample.
            for (var i = center; i < peak.Samples.Length; i++)
            {
                Point cross;
                if (Line.CrossCoordinates(baseLine, line1, out cross) && cross.X > center && cross.X < peak.Samples.Length - 1)
                {
                    right = peak.Channel.Samples.IndexToTime(cross.X - center, true);
                    break;
                }

                if (peak.Peak.Points.IsNegative ? peak.Samples[i] > line1.Point1.Y : peak.Samples[i] < line1.Point1.Y)
                {
                    right = peak.Channel.Samples.IndexToTime(i - center, true);
                    break;
                }

                if (i == peak.Samples.Length - 1)
                {
                    right = peak.Channel.Samples.IndexToTime(peak.Samples.Length - 1 - center, true);
                    break;
                }
            }

            return left + right;
        }
        #endregion


        #region Asymmetry
        /// <summary>
        /// Basic measures at 10% height and returns back over front, b / f. Every other formula
        /// measures at 5% and returns (f + b) / (2f). With f = 0.1 and b = 0.15 these give 1.5 and
        /// 1.25. If f is 0 the result is infinity, or NaN when b is 0 too.
        /// </summary>
        private static double Asymmetry(PeakWrapper peak, AsymmetryFormula asymmetry)
        {
            double f, b;
            var percentHeight = asymmetry == AsymmetryFormula.Basic ? 10 : 5;
            WidthAtPercentsOfHeight(peak, percentHeight, out f, out b);
            return asymmetry != AsymmetryFormula.Basic ? (f + b) / (2 * f) : b / f;
        }
        #endregion


        #region WidthAtHalfHeight
        /// <summary>
        /// The full width at 50% height, which is the sum of both spans.
        /// </summary>
        private static double WidthAtHalfHeight(PeakWrapper peak)
        {
            double f, b;
            return WidthAtPercentsOfHeight(peak, 50.0, out f, out b);
        }
        #endregion

    }
    #pragma warning restore 1591
}
