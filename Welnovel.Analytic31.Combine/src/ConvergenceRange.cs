namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 收敛子项模型，包括最大值，最小值，线性关系系数，二次方系数，以及是否包含子项，及运算方式 
    /// </summary>
    public class ConvergenceRange
    {
        /// <summary>
        /// 最小值是否包含
        /// </summary>
        public bool IsMinInclude { get; set; }

        /// <summary>
        /// 最大值是否包含
        /// </summary>
        public bool IsMaxInclude { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min { set; get; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double Max { set; get; }

        /// <summary>
        /// 线性关系系数
        /// </summary>
        public double A { set; get; }

        /// <summary>
        /// 二次方系数
        /// </summary>
        public double B { set; get; }

        /// <summary>
        ///  常量
        /// </summary>
        public double D { get; set; }

        /// <summary>
        /// 索引项,组份
        /// </summary>
        public string Component { get; set; }

        /// <summary>
        /// 轮数
        /// </summary>
        public string Round
        {
            get;
            set;
        }

        /// <summary>
        /// 收敛函数
        /// </summary>
        public ConvergenceFunction Function
        {
            get;
            set;
        }

        /// <summary>
        /// The defaults set here apply to every range built without an initializer.
        /// </summary>
        public ConvergenceRange()
        {
            // Function starts as Linear, so a new range always has a defined function even if it
            // is never set.
            this.Function = Calculations.ConvergenceFunction.Linear;
            // Only the minimum bound starts included. IsMaxInclude keeps the bool default of
            // false, so a new range with Min 0 and Max 10 covers 0 but not 10.
            IsMinInclude = true;
        }
    }
}
