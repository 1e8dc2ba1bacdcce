using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Коэффициент сжимаемости газа по ГОСТ 31369: Z = 1 - (Σ xi·√bi)², xi - средняя молярная доля
    /// компонента (ConcMolar2, %), √bi - коэффициент суммирования из эталона при 20 °C (температура
    /// молярного объема Vm расчета). Компонент без коэффициента суммирования берет коэффициент
    /// компонента своей группы (гомолога), у которого он есть; тогда отсутствие данных не учитывается
    /// (IsIgnoreMissingData), иначе массовая концентрация не рассчитывается.
    /// </summary>
    public class Gost57975CompressFactor
    {
        const double Temperature = 20.0;

        public double CompressFactor { get; private set; }

        /// <summary>
        /// Коэффициенты суммирования есть не у всех компонентов, но все взяты у компонентов их групп.
        /// </summary>
        public bool IsIgnoreMissingData { get; private set; }

        /// <summary>
        /// Компоненты без коэффициента суммирования в эталоне.
        /// </summary>
        public List<string> WithoutSumFactorPeaks { get; private set; }

        public Gost57975CompressFactor(List<PeakWrapper> peaks, string id)
        {
            WithoutSumFactorPeaks = new List<string>();
            var isAllFound = true;
            var sum = 0.0;
            foreach (var group in peaks.Where(p => !string.IsNullOrEmpty(p.Name)).GroupBy(p => p.Name))
            {
                var peak = group.First();
                var concMolar = peak.ConcMolar2.Value;
                if (!(concMolar > 0))
                    continue;
                var sumFactor = peak.SumFactor(id, Temperature).Value;
                if (double.IsNaN(sumFactor))
                {
                    WithoutSumFactorPeaks.Add(peak.Name);
                    var homologue = string.IsNullOrEmpty(peak.Group) ? null
                        : peaks.FirstOrDefault(p => p.Group == peak.Group && !double.IsNaN(p.SumFactor(id, Temperature).Value));
                    if (homologue == null)
                    {
                        isAllFound = false;
                        continue;
                    }
                    sumFactor = homologue.SumFactor(id, Temperature).Value;
                }
                sum += concMolar / 100.0 * sumFactor;
            }
            CompressFactor = 1 - sum * sum;
            IsIgnoreMissingData = WithoutSumFactorPeaks.Any() && isAllFound;
        }
    }
}
