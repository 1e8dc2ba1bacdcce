/*
 * Converts a measured peak response into a quantity with an uncertainty, returned as a DeltaValue,
 * through four interchangeable calibration models. The abstract base fixes the ResponseToQuantity
 * signature and orders models by type name. The XmlInclude list lets an XmlSerializer handle any
 * of the four subclasses through a base-typed reference. A polynomial model applies coefficients K
 * and error terms Delta, optionally in log10 space; a piecewise model interpolates a point table
 * anchored at the origin; the tabular and average models scale by a single factor. Except in the
 * tabular model, a null inverse argument makes the function look up its owning Peak to choose the
 * direction, so such calls need the function to be attached to a Peak.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// 定标函数的计算方式
    /// </summary>
    [Serializable, DataContract, XmlInclude(typeof(PolynomialCalibrationFunction)), XmlInclude(typeof(PiecewiseCalibrationFunction)), XmlInclude(typeof(TabularCalibrationFunction)), XmlInclude(typeof(AverageCalibrationFunction))]
    public abstract class CalibrationFunction : Item, IComparable
    {
        /// <summary>
        /// 将响应值转换为量
        /// </summary>
        /// <param name="response"></param>
        /// <param name="inverse"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public abstract DeltaValue ResponseToQuantity(Double response, Boolean? inverse = default(Boolean?), Int32 count = 1);

        /// <summary>
        /// Orders calibration functions by concrete type name alone, so two instances of the same
        /// subclass compare as equal whatever their parameters, and a null obj throws at
        /// obj.GetType().
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            // Invariant culture keeps the order independent of the current culture; for example
            // Average sorts before Piecewise, which sorts before Polynomial, then Tabular.
            return string.Compare(GetType().Name, obj.GetType().Name, StringComparison.InvariantCulture);
        }
    }

    #region PolynomialCalibrationFunction
    /// <summary>
    /// 定标函数的计算方式
    /// </summary>
    [Serializable, DataContract]
    public partial class PolynomialCalibrationFunction : CalibrationFunction, ICalibrationStatistics
    {
        /// <summary>
        /// Degree的相关描述
        /// </summary>
        internal const String DegreeProp = "Degree";
        /// <summary>
        /// 多项式次数
        /// </summary>
        [DataMember]
        private Int32 _degree = 1;
        /// <summary>
        /// 多项式次数
        /// </summary>
        public Int32 Degree
        {
            // The initializer values (1 here, true for IsK0Zero) apply only to objects built with
            // new: DataContractSerializer does not run field initializers, so a deserialized
            // object lacking these members gets 0 and false.
            get { return _degree; }

            set { this.SetProperty(ref _degree, value, DegreeProp); }
        }
        /// <summary>
        /// IsK0Zero的相关描述
        /// </summary>
        internal const String IsK0ZeroProp = "IsK0Zero";
        /// <summary>
        /// 强制常数项为0
        /// </summary>
        [DataMember]
        private Boolean _isK0Zero = true;
        /// <summary>
        /// 强制常数项为0
        /// </summary>
        public Boolean IsK0Zero
        {
            get { return _isK0Zero; }

            set { this.SetProperty(ref _isK0Zero, value, IsK0ZeroProp); }
        }
        /// <summary>
        /// IsAddition的相关描述
        /// </summary>
        internal const String IsAdditionProp = "IsAddition";
        /// <summary>
        /// 允许计算为负值
        /// </summary>
        [DataMember]
        private Boolean _isAddition;
        /// <summary>
        /// 允许计算为负值
        /// </summary>
        public Boolean IsAddition
        {
            // Degree, IsK0Zero, IsAddition and IsShift are only stored and serialized in this
            // class; its ResponseToQuantity reads none of them, only IsLogarithmic.
            get { return _isAddition; }

            set { this.SetProperty(ref _isAddition, value, IsAdditionProp); }
        }
        /// <summary>
        /// IsLogarithmic的相关描述
        /// </summary>
        internal const String IsLogarithmicProp = "IsLogarithmic";
        /// <summary>
        /// 对数坐标
        /// </summary>
        [DataMember]
        private Boolean _isLogarithmic;
        /// <summary>
        /// 对数坐标
        /// </summary>
        public Boolean IsLogarithmic
        {
            // When true, ResponseToQuantity takes log10 of the response before applying K and
            // raises 10 to the result afterwards, so K works on log10 values on both axes.
            get { return _isLogarithmic; }

            set { this.SetProperty(ref _isLogarithmic, value, IsLogarithmicProp); }
        }
        /// <summary>
        /// IsShift的相关描述
        /// </summary>
        internal const String IsShiftProp = "IsShift";
        /// <summary>
        /// 强制平移XY坐标使最低点为零
        /// </summary>
        [DataMember]
        private Boolean _isShift;
        /// <summary>
        /// 强制平移XY坐标使最低点为零
        /// </summary>
        public Boolean IsShift
        {
            get { return _isShift; }

            set { this.SetProperty(ref _isShift, value, IsShiftProp); }
        }
        /// <summary>
        /// K的相关描述
        /// </summary>
        internal const String KProp = "K";
        /// <summary>
        /// 标定参数
        /// </summary>
        [DataMember]
        private Doubles _k;
        /// <summary>
        /// 标定参数
        /// </summary>
        public Doubles K
        {
            // The first read creates an empty Doubles through SetProperty and keeps it, and the
            // setter swaps null for an empty list, so K is never null, even when deserialization
            // leaves the field unset.
            get { return _k ?? (_k = this.SetProperty(new Doubles())); }

            set { this.SetProperty(ref _k, value ?? new Doubles(), KProp); }
        }
        /// <summary>
        /// Delta的相关描述
        /// </summary>
        internal const String DeltaProp = "Delta";
        /// <summary>
        /// 标定参数扰动值
        /// </summary>
        [DataMember]
        private Doubles _delta;
        /// <summary>
        /// 标定参数扰动值
        /// </summary>
        public Doubles Delta
        {
            // ResponseToQuantity uses the last element as a scale factor and passes all earlier
            // elements to X2Y as coefficients evaluated at the response.
            get { return _delta ?? (_delta = this.SetProperty(new Doubles())); }

            set { this.SetProperty(ref _delta, value ?? new Doubles(), DeltaProp); }
        }
        /// <summary>
        /// Statistics的相关描述
        /// </summary>
        internal const String StatisticsProp = "Statistics";
        /// <summary>
        /// 标定统计量
        /// </summary>
        [DataMember]
        private CalibrationStatistics _statistics;
        /// <summary>
        /// 标定统计量
        /// </summary>
        public CalibrationStatistics Statistics
        {
            // Created lazily like K, so readers of the statistics never see null.
            get { return _statistics ?? (_statistics = this.SetProperty(new CalibrationStatistics())); }

            set { this.SetProperty(ref _statistics, value ?? new CalibrationStatistics(), StatisticsProp); }
        }
    }

    public partial class PolynomialCalibrationFunction
    {
        /// <summary>
        /// Value comes from K and Delta from the Delta terms; in inverse mode Delta is always
        /// reported as 0.
        /// </summary>
        public override DeltaValue ResponseToQuantity(double response, bool? inverse = null, int count = 1)
        {
            // 对数坐标斜率计算
            if (IsLogarithmic)
            {
                // Log10 is undefined for zero or negative responses, so those return a newly
                // constructed DeltaValue instead of NaN.
                if (response > 0)
                {
                    // For example a response of 1000 becomes 3 before K is applied.
                    response = Math.Log10(response);
                }
                else
                {
                    return new DeltaValue();
                }
            }
            // A null inverse defers to the owning Peak's UseInverseRelation; an explicit true or
            // false skips the owner lookup entirely.
            bool x = inverse ?? OwnedExtension.FindOwner<Peak>(this).UseInverseRelation();
            // Inverse mode passes K to Y2X, forward mode to X2Y; both receive the response after
            // any log10 transform.
            double y = x ? PolynomialCalibration.Y2X(K, response) : PolynomialCalibration.X2Y(K, response);
            // d = last Delta × √(1/count + X2Y(other Delta terms, response)); count 4 contributes
            // 0.25 inside the root, larger counts shrink that term, and count 0 makes 1.0/count
            // positive infinity. With an empty Delta, LastOrDefault yields 0 and Take(-1) yields
            // no terms.
            double d = Delta.LastOrDefault() * Math.Sqrt(1.0/count + PolynomialCalibration.X2Y(Delta.Take(Delta.Count - 1), response));
            if (IsLogarithmic)
            {
                // Maps the result back from log10 space and scales d by y·ln 10, the derivative of
                // 10^u, to carry the uncertainty over; for instance u 2 becomes y 100 and d 0.01
                // becomes about 2.30.
                y = Math.Pow(10, y);
                d = d * y * Math.Log(10);
            }
            // Delta is computed in both modes but reported only in forward mode.
            return new DeltaValue { Value = y, Delta = x ? 0 : d };
        }
    }
    #endregion

    #region PiecewiseCalibrationFunction
    /// <summary>
    /// 插值点组：非插值点位取零，使用线性插值和线性外插值
    /// </summary>
    [Serializable, DataContract]
    public partial class PiecewiseCalibrationFunction : CalibrationFunction
    {
        /// <summary>
        /// Points的相关描述
        /// </summary>
        internal const String PointsProp = "Points";
        /// <summary>
        /// 插值点组
        /// </summary>
        [DataMember]
        private Helpers.LinearChange _points;
        /// <summary>
        /// 插值点组
        /// </summary>
        public CalibrationPoint[] Points
        {
            get
            {
                // A missing table, as when deserialization finds no points, is replaced by an
                // empty one with line extrapolation before projecting.
                if (_points == null)
                {
                    _points = new Helpers.LinearChange(null, Helpers.Extrapolation.Line);
                }
                // Returns fresh CalibrationPoint copies on each read, keys as Response and values
                // as Quantity, so editing the returned array or its elements leaves the function
                // unchanged; assign Points again to apply edits.
                return (from p in _points select new CalibrationPoint { Response = p.Key, Quantity = p.Value }).ToArray();
            }

            // Always stores a new LinearChange built from the given points, or from null when
            // value is null, which matches the empty table the getter creates.
            set { this.SetProperty(ref _points, new Helpers.LinearChange(value == null ? null : from p in value select new KeyValuePair<Double, Double>(p.Response, p.Quantity), Helpers.Extrapolation.Line), PointsProp); }
        }
        /// <summary>
        /// ZeroQuantity的相关描述
        /// </summary>
        internal const String ZeroQuantityProp = "ZeroQuantity";
        /// <summary>
        /// 零量
        /// </summary>
        [DataMember]
        private Double _zeroQuantity = Double.NaN;
        /// <summary>
        /// 零量
        /// </summary>
        public Double ZeroQuantity
        {
            // NaN only for objects built with new; ResponseToQuantity below does not read it.
            get { return _zeroQuantity; }

            set { this.SetProperty(ref _zeroQuantity, value, ZeroQuantityProp); }
        }
    }

    public partial class PiecewiseCalibrationFunction
    {
        /// <summary>
        /// 将响应值转换为量
        /// </summary>
        /// <param name="response"></param>
        /// <param name="inverse"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override DeltaValue ResponseToQuantity(Double response, Boolean? inverse = null, Int32 count = 1)
        {
            // An empty or missing table yields a newly constructed DeltaValue rather than an
            // interpolated value.
            if (_points == null || !_points.Any())
            {
                return new DeltaValue();
            }
            // Parsed as (inverse ?? owner's UseInverseRelation()) ? swapped : _points, because ??
            // binds tighter than ?:; inverse mode builds a copy with keys and values swapped so
            // the lookup runs from quantity back to response.
            Helpers.LinearChange points = inverse ?? OwnedExtension.FindOwner<Peak>(this).UseInverseRelation() ? new Helpers.LinearChange(from p in _points select new KeyValuePair<Double, Double>(p.Value, p.Key), Helpers.Extrapolation.Line) : _points;
            // Prepends the point (0, 0) on every call, so a table holding only (100, 5) becomes
            // the segment from the origin to (100, 5) rather than a lone point; _points itself is
            // left unchanged.
            points = new Helpers.LinearChange(new[] { new KeyValuePair<Double, Double>(0, 0) }.Concat(points), Helpers.Extrapolation.Line);
            // Negative interpolated or extrapolated values clamp to 0, and no Delta is set, so the
            // uncertainty stays at DeltaValue's default.
            return new DeltaValue { Value = Math.Max(points.Time2Value(response), 0) };
        }
    }
    #endregion

    #region TabularCalibrationFunction
    /// <summary>
    /// 乘法响应系数
    /// </summary>
    [Serializable, DataContract]
    public partial class TabularCalibrationFunction : CalibrationFunction
    {
        /// <summary>
        /// K的相关描述
        /// </summary>
        internal const String KProp = "K";
        /// <summary>
        /// 乘法响应系数
        /// </summary>
        [DataMember]
        private Double _k;
        /// <summary>
        /// 乘法响应系数
        /// </summary>
        public Double K
        {
            get { return _k; }

            set { this.SetProperty(ref _k, value, KProp); }
        }
    }

    public partial class TabularCalibrationFunction
    {
        /// <summary>
        /// 将响应值转换为量
        /// </summary>
        /// <param name="response"></param>
        /// <param name="inverse"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override DeltaValue ResponseToQuantity(Double response, Boolean? inverse = default(Boolean?), Int32 count = 1)
        {
            // Ignores inverse and count: response 200 with K 0.05 gives 10, and any negative
            // product, such as from a negative K, gives 0.
            return new DeltaValue { Value = Math.Max(response * K, 0) };
        }
    }
    #endregion

    #region AverageCalibrationFunction
    /// <summary>
    /// 计算平均量方式的标定
    /// </summary>
    [Serializable, DataContract]
    public partial class AverageCalibrationFunction : CalibrationFunction, ICalibrationStatistics
    {
        /// <summary>
        /// K的相关描述
        /// </summary>
        internal const String KProp = "K";
        /// <summary>
        /// 乘法响应系数
        /// </summary>
        [DataMember]
        private Double _k;
        /// <summary>
        /// 乘法响应系数
        /// </summary>
        public Double K
        {
            // K defaults to 0, so an unset K gives 0 in forward mode.
            get { return _k; }

            set { this.SetProperty(ref _k, value, KProp); }
        }
        /// <summary>
        /// Statistics的相关描述
        /// </summary>
        internal const String StatisticsProp = "Statistics";
        /// <summary>
        /// 标定统计量
        /// </summary>
        [DataMember]
        private CalibrationStatistics _statistics;
        /// <summary>
        /// 标定统计量
        /// </summary>
        public CalibrationStatistics Statistics
        {
            // Created lazily so Statistics is never null.
            get { return _statistics ?? (_statistics = this.SetProperty(new CalibrationStatistics())); }

            set { this.SetProperty(ref _statistics, value ?? new CalibrationStatistics(), StatisticsProp); }
        }
    }

    public partial class AverageCalibrationFunction
    {
        /// <summary>
        /// 将响应值转换为量
        /// </summary>
        /// <param name="response"></param>
        /// <param name="inverse"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override DeltaValue ResponseToQuantity(Double response, Boolean? inverse = default(Boolean?), Int32 count = 1)
        {
            // Inverse mode divides by K and forward mode multiplies, e.g. response 50 with K 2
            // gives 25 or 100; the result clamps at 0, but inverse with K 0 gives positive
            // infinity for a positive response and NaN for a zero one, because Math.Max passes NaN
            // through.
            return new DeltaValue { Value = Math.Max(inverse ?? OwnedExtension.FindOwner<Peak>(this).UseInverseRelation() ? response / K : response * K, 0) };
        }
    }
    #endregion
}
