/*
 * Adapts one peak, its channel and its package for the calibration plot. Points takes the tuples
 * PeakTuple.ParallelPeaks returns for calibration chromatograms and drops those with a
 * non-positive response or quantity. Then, when the switches apply, it divides by the internal
 * standard, takes base-10 logarithms and swaps the axes, in that order, each step a deferred query
 * over the previous one. CalibrationFunc and the axis labels follow the same logarithmic and
 * inverse switches, so the curve and labels match the transformed points. Without a channel
 * argument, the constructor finds the channel holding the peak in the package's chromatogram.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Properties;

namespace Welnovel.UI.Chart
{
    public class PeakWrapper : NotifyPropertyChanged, IPeakWrapper
    {
        private readonly Peak _peak;

        /// <summary>
        /// The wrapped objects are reachable only through IPeakWrapper, as explicit interface
        /// implementations.
        /// </summary>
        Peak IPeakWrapper.Peak
        {
            get { return _peak; }
        }

        private readonly Channel _channel;

        Channel IPeakWrapper.Channel
        {
            get { return _channel; }
        }

        private readonly ChromatogramPackage _package;

        ChromatogramPackage IPeakWrapper.Package
        {
            get { return _package; }
        }

        public bool IsLogarithmic
        {
            get
            {
                // Only a polynomial calibration function can be logarithmic; any other type, or a
                // null function, gives false.
                var polyFunc = _peak.CalibrationFunc as PolynomialCalibrationFunction;
                return polyFunc != null && polyFunc.IsLogarithmic;
            }
        }

        public bool IsInverse
        {
            get { return _peak.UseInverseRelation(); }
        }

        internal CalibrationFunction CalibrationFunc
        {
            get
            {
                // In the logarithmic case a new polynomial function carrying only K and Delta of
                // the stored one is returned; the plot evaluates it on axes where Points are
                // already Log10 values.
                if (IsLogarithmic)
                {
                    var func = (PolynomialCalibrationFunction) _peak.CalibrationFunc;

                    return new PolynomialCalibrationFunction
                    {
                        K = func.K,
                        Delta = func.Delta
                    };
                }
                return _peak.CalibrationFunc;
            }
        }

        /// <summary>
        /// 校正品だけ問わず全部取ってくる
        /// </summary>
        internal IEnumerable<CalibrationPoint> Points
        {
            get
            {
                // Response and quantity are read once per tuple into anonymous objects that the
                // filter and the new point share. Dropping values of zero or below keeps the later
                // ratios and logarithms defined. Each enumeration of the result re-runs all Select
                // and Where steps.
                var points = PeakTuple.ParallelPeaks(_peak, _channel, _package, ChromatogramPurpose.Calibration)
                    .Select(
                        tuple =>
                        new
                        {
                            tuple,
                            response = tuple.Response
                        })
                    .Select(
                        a =>
                        new
                        {
                            a.tuple,
                            a.response,
                            quantity = a.tuple.CalibrationQuantity
                        })
                    .Where(a => a.response > 0 && a.quantity.Value > 0)
						.Select(a => new CalibrationPoint(a.response, a.quantity, a.tuple.Peak, a.tuple.Chromatogram, a.tuple.IsReject));

                //比内標準法なら比を取る
                if (_peak.UseRelativeInternalStandard())
                {
                    // For the relative internal standard method, each point's response and
                    // quantity are divided by its standard's response and its calibration quantity
                    // for the point's sample. Points without a standard, or whose standard has a
                    // non-positive response or quantity, are dropped. For example a response of
                    // 200 against a standard response of 50 plots as 4.
                    points = points.Select(point => new
                    {
                        point,
                        standard = point.Peak.Standard(true)
                    })
                        .Where(a => a.standard != null)
                        .Select(a => new
                        {
                            a.point,
                            a.standard,
                            response = a.standard.Response()
                        })
                        .Select(a => new
                        {
                            a.point,
                            a.response,
                            quantity = a.standard.CalibrationQuantity(a.point.Chromatogram.Sample)
                        })
                        .Where(a => a.response > 0 && a.quantity.Value > 0)
                        .Select(a => new CalibrationPoint(
                                         a.point.Response/a.response,
                                         a.point.Quantity/a.quantity,
                                         a.point.Peak,
                                         a.point.Chromatogram,
                                         a.point.IsReject
                                     ));
                }

                //対数なら対数を取る
                if (IsLogarithmic)
                {
                    // The delta is carried into log space as delta/(value·ln 10), the slope of
                    // Log10. For example a quantity of 100 with delta 2 becomes 2 with delta about
                    // 0.0087.
                    points = points.Select(point => new CalibrationPoint(
                                                        Math.Log10(point.Response),
                                                        new DeltaValue
                                                        {
                                                            Value = Math.Log10(point.Quantity.Value),
                                                            Delta = point.Quantity.Delta/(point.Quantity.Value*Math.Log(10))
                                                        },
                                                        point.Peak,
                                                        point.Chromatogram,
                                                        point.IsReject
                                                        ));
                }
                //逆相関なら入れ替える
                if (IsInverse)
                {
                    // Axes are swapped: the quantity's value becomes the X response, and the old
                    // response becomes the Y quantity through the DeltaValue conversion; only the
                    // quantity's value is kept.
                    points = points.Select(point => new CalibrationPoint(
                                                        point.Quantity.Value,
                                                        (DeltaValue)point.Response,
                                                        point.Peak,
                                                        point.Chromatogram,
                                                        point.IsReject
                                                        ));
                }

                return points;
            }
        }

        /// <summary>
        /// isX XOR IsInverse picks the response name for an unswapped X axis or a swapped Y axis,
        /// and the quantity text otherwise. The relative prefix and then the Lg( ) wrapper are
        /// added in the same order Points applies its transforms.
        /// </summary>
        private string GetLabel(bool isX)
        {
            //isX XOR InvParam
            var param = (isX ^ IsInverse) ? TypeDescriptor.GetConverter(_peak.Response).ConvertToString(_peak.Response) : Resources.Msg_Quantity;
            //比内標準だったら相対を付け加える
            if (_peak.UseRelativeInternalStandard())
            {
                param = Resources.Msg_Relative + " " + param.ToLower();
            }
            //対数だったら頭にLogをつける
            if (IsLogarithmic)
            {
                param = "Lg(" + param + ")";
            }
            return param;
        }

        public string XLabel
        {
            get { return GetLabel(true); }
        }

        public string YLabel
        {
            get { return GetLabel(false); }
        }

        public PeakWrapper(Peak peak, ChromatogramPackage package, Channel channel = null)
        {
            _peak = peak;
            _package = package;
            // Without an explicit channel, the first channel whose Peaks contain this peak
            // (compared with ==) is used, or null if none does.
            _channel = channel ?? package.Chromatogram.Channels.SelectMany(c => c.Peaks, (c, p) => new { c, p }).Where(a => a.p == peak).Select(a => a.c).FirstOrDefault();
        }
    }
}
