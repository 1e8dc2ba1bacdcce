/*
 * Carries the calculator's output: average tables, group tables, helium share, unnormalized
 * concentration sum, the common per-chromatogram result and any captured error messages. The
 * interface members expose the same lists as enumerables.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class RepeatabilityResult : IRepeatabilityResult
    {
        public DistillationCommonResult DistillationCommonResult;

        public string PackageId { get; set; }
        public string NormalizationChannelId { get; set; }

        public List<AverageTable<DistCommonFraction>> AverageTables { get; set; }
        public List<AverageTable<DistCommonFraction>> GroupAverageTables { get; set; }

        public double SumUnnormConcentrations { get; set; }
        /// <summary>
        /// NaN unless the calculation was for DG with a positive UGC volume.
        /// </summary>
        public double Helium { get; set; }

        /// <summary>
        /// Initialized once and get-only; the calculator appends messages when a
        /// DistillationException occurs.
        /// </summary>
        public List<string> ExceptionMessages { get; } = new List<string>();

        IEnumerable<AverageTable<DistCommonFraction>> IRepeatabilityResult.AverageTables => AverageTables;
        IEnumerable<string> IRepeatabilityResult.ExceptionMessages => ExceptionMessages;
    }
}
