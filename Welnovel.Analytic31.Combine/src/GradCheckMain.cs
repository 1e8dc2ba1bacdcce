/*
 * Data holders pair a numeric Chrom value with per-component entries, each holding a name, a
 * polynomial calibration function and a coefficient list.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class GradCheckMain
    {
        public double Chrom { get; set; }
        public List<GradCheckComponents> GradCheckComponents { get; set; }
    }

    public class GradCheckComponents
    {
        public string Name { get; set; }
        public Chromatogram.Model.PolynomialCalibrationFunction Function { get; set; }
        public List<double> Coeffs { get; set; }
    }
}
