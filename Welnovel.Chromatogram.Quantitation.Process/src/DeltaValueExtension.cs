/*
 * Provides helpers for values carried as Value±Delta: rescaling a set to a target total while
 * propagating errors, and an inverse-variance weighted average. CalcSKO gives a relative sample
 * deviation in percent, and SetExtra writes a keyed entry into an Extras collection with change
 * notifications suspended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Quantitation.Process
{
    internal static class DeltaValueExtension
    {
        /// <summary>
        /// 根据归一化的要求，重新计算一组数据的值和标准偏差
        /// </summary>
        /// <param name="items">要计算的数据</param>
        /// <param name="norm">归一化结果</param>
        public static void Normalize(this IEnumerable<DeltaValue> items, double norm)
        {
            // The first pass sums the values into S and the squared deltas into D; both passes
            // must yield the same item objects, because results are written back into them.
            var delta = new DeltaValue();
            foreach (var item in items)
            {
                delta.Value += item.Value;
                delta.Delta += item.Delta * item.Delta;
            }
            // Turns the target into a scale factor; a zero total gives infinite or NaN results.
            norm /= delta.Value;
            foreach (var item in items)
            {
                // Propagates every item's error into v/S, then scales; e.g. values 1 and 3 with
                // deltas 0.1 and norm 100 give 25±1.98 and 75±1.98.
                item.Delta = norm / delta.Value * Math.Sqrt(delta.Value * delta.Value * item.Delta * item.Delta - 2 * delta.Value * item.Value * item.Delta * item.Delta + delta.Delta * item.Value * item.Value);
                item.Value *= norm;
            }
        }
        /// <summary>
        /// 对于这样一组数据 Value±Delta 计算出最佳的平均值
        /// </summary>
        /// <param name="items">数据</param>
        /// <returns></returns>
        public static DeltaValue VaryingAccuracyAverage(this IEnumerable<DeltaValue> items)
        {
            // Weights each item by 1/Delta²; e.g. 2±1 and 4±1 give Value 3 and Delta sqrt(2/2)=1.
            var aa = items.Sum(item => 1 / (item.Delta * item.Delta));

            return new DeltaValue
            {
                Value = items.Sum(item => item.Value / (item.Delta * item.Delta)) / aa,
                Delta = Math.Sqrt((items.Count()) / aa)
            };
        }

    }

    internal static class SKOExtension
    {
        /// <summary>
        /// 计算标准偏差百分比
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static double CalcSKO<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            var n = 0;
            var average = .0;
            foreach (var x in source)
            {
                average += selector(x);
                ++n;
            }
            if (n <= 1)
                return double.NaN; //返回NAN，GPR里的GetSumOfSquares认为是无解。
            average = average / n;

            var sko = .0;
            foreach (var x in source)
            {
                var ko = selector(x) - average;
                sko += ko * ko;
            }


            // Sample deviation with n−1, relative to the mean; e.g. 9, 10, 11 give 10.
            return 100.0 * Math.Sqrt(sko / (n - 1)) / average;//统一改为百分比       
        }

        public static void SetExtra(this Extras extras, [Localizable(false)]string key, object value, string group = null)
        {
            try
            {
                if (extras == null)
                    return;
                // Creates the entry when the key is absent, so the lookup below finds it.
                if (extras[key] == null)
                    extras.Add(new Extra { Key = key });
                var item = extras[key];
                item.BlockPropertyChanged = true;
                try
                {
                    item.Value = value;
                    // A null or empty group falls back to the default name; the finally restores
                    // notifications even if a setter throws, and the outer catch discards any
                    // error.
                    item.Group = string.IsNullOrEmpty(group) ? "Mulder" : group;
                }
                finally
                {
                    item.BlockPropertyChanged = false;
                }
            }
            catch
            {
            }
        }
    }
}
