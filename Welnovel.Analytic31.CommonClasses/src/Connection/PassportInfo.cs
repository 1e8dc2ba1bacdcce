/*
 * Plain property bag describing a sample, its sampling and its analyst, with two flags. It has no
 * logic and applies no validation or defaults beyond those of the language.
 */
namespace Welnovel.Analytic31.CommonClasses.Connection
{
    using System;

    public class PassportInfo
    {
        public string Analyst { get; set; }

        public bool ModifyChromatogramName { get; set; }

        public byte Purpose { get; set; }

        public double SampleDilution { get; set; }

        public string SampleName { get; set; }

        public double SampleVolume { get; set; }

        public DateTime SamplingDate { get; set; }

        public string SamplingPlace { get; set; }

        public bool ShouldBeApplied { get; set; }
    }
}
