/*
 * Orders CalcType objects by where their Id sits in a fixed list of six Ids, for use wherever an
 * IComparer<CalcType> is needed, such as List.Sort. Nulls sort first, and Ids missing from the
 * list sort before every listed Id.
 */
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// 色谱计算类型排序器
    /// </summary>
    public class ChromatogramCalcTypeComparer : IComparer<CalcType>
    {
        /// <summary>
        /// CalcType 类型Id 排序
        /// </summary>
        private static readonly string[] Ids = {
                                                   "SimDisSeparatedGas",
                                                   "SimDisStabilizedLiquid",
                                                   "SimDisCrude",
                                                   "SimDisStandard",
                                                   "SimDisDHA",
                                                   "SimDisHeavyPart"
                                               };

        /// <summary>
        /// 比较两个CalcType的排序顺序
        /// </summary>
        /// <param name="x">CalcType 对象</param>
        /// <param name="y">CalcType 对象</param>
        /// <returns>x 在 y 之前为-1， x 在 y 之后为 1，等于为0</returns>
        public int Compare(CalcType x, CalcType y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(y, null)) return 1;
            if (ReferenceEquals(x, null)) return -1;
            // IndexOf gives -1 for an Id not in Ids. So SimDisCrude (2) against SimDisSeparatedGas
            // (0) returns 1, and two unlisted Ids compare as equal.
            int px = System.Array.IndexOf(Ids, x.Id);
            int py = System.Array.IndexOf(Ids, y.Id);
            if (px > py) return 1;
            if (px < py) return -1;
            return 0;
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static ChromatogramCalcTypeComparer GetInstance()
        {
            // Each call creates a new comparer, which holds no state of its own.
            return new ChromatogramCalcTypeComparer();
        }
    }
}
