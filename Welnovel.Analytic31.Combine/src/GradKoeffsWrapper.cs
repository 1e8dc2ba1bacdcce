/*
 * Data holders for coefficient work: one maps a channel to peak names and sample data, another
 * groups named concentration, response and volume records with detector flags, coefficients and
 * equation text.
 */
using System.Collections.Generic;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class ChannelsPeaks_1
    {
        public string Channel { get; set; }
        public List<string> Peaks { get; set; }
        public Chromatogram.Model.Samples SamplesData { get; set; }
    }

    public class GradKoeffsWrapper_1
    {
        public string Name { get; set; }
        public List<GradKoeffsValuesWrapper_1> Values { get; set; }

        /// <summary>
        /// These two flags are set independently, and nothing here keeps them consistent with
        /// Values.
        /// </summary>
        public bool DetectorsAreNotEqual { get; set; }
        public bool DetectorsAreAllLinear { get; set; }
        public List<double> Koeffs { get; set; }
        public List<string> Equation { get; set; }
    }

    public class GradKoeffsValuesWrapper_1
    {
        public string Name { get; set; }

        public double Conc { get; set; }
        public double Resp { get; set; }
        public double Vol { get; set; }
        public string ChromId { get; set; }

        public string Detector { get; set; }
    }
}
