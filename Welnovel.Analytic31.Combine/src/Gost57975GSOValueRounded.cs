using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Аттестованное значение ГСО и его неопределенность, округленные как у ГОСТ 31371
    /// (Gost31371GSOValueRounded), и паспортное значение группы компонентов.
    /// </summary>
    public class Gost57975GSOValueRounded : Gost31371GSOValueRounded
    {
        public Gost57975GSOValueRounded(double conc, double uncert) : base(conc, uncert)
        {
        }

        /// <summary>
        /// Паспортное значение группы: сумма аттестованных значений ее компонентов, их
        /// неопределенности складываются квадратично (как Gost31371IndividualParametersInGroup.GetGroupStandard).
        /// </summary>
        public static Cell GetGroupConcGSO(List<DeltaValue> concs)
        {
            if (concs == null || !concs.Any())
                return new Cell("-", "R");
            var conc = concs.Sum(c => c.Value);
            var uncert = Math.Sqrt(concs.Sum(c => Math.Pow(c.Delta, 2)));
            var rounded = new Gost57975GSOValueRounded(conc, uncert);
            return new Cell(conc, "R") { ValueString = rounded.ConcString };
        }
    }
}
