/*
 * Data holders for per-peak calculation state: a name with Cmin and Cmax bounds, and a large
 * mutable object carrying names, sample data, flags, coefficients, concentrations, uncertainties,
 * resolution and nested metrological tables.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakGradRelation_1
    {
        public string Name { get; set; }
        public double Cmin { get; set; }
        /// <summary>
        /// Nothing here enforces that Cmin does not exceed Cmax.
        /// </summary>
        public double Cmax { get; set; }
    }

    public class PeakObject_1
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public Samples SamplesData { get; set; }
        public bool PassportOrGradAcceptabilityError { get; set; }
        public double K { get; set; }
        /// <summary>
        /// Koeffs and every other list property in this class are auto-properties without
        /// initializers, so they are null until assigned and must be set before items are added.
        /// </summary>
        public List<double> Koeffs { get; set; }
        public bool artificial { get; set; }
        public bool noMercSUncert { get; set; }
        public bool noTotalSUncert { get; set; }
        public string noNoiseChromMessage { get; set; }

        /// <summary>
        /// needClone and IsClone are separate flags, and setting one does not change the other.
        /// </summary>
        public bool needClone { get; set; }

        public bool IsClone { get; set; }

        public string Formula { get; set; }

        public bool IsThiol { get; set; }

        public bool InTable1 { get; set; }

        public bool ConcLessThan1 { get; set; }

        public bool ConcMoreThan50 { get; set; }

        /// <summary>
        /// PeaksWrappers nests PeakWrapper lists two deep while PeaksWrappers2 is flat, and nothing
        /// here keeps the two in step.
        /// </summary>
        public List<List<PeakWrapper>> PeaksWrappers { get; set; }

        public List<PeakWrapper> PeaksWrappers2 { get; set; }

        public double Resolution { get; set; }

        public bool IsSulfur { get; set; }

        public bool IsMercaptan { get; set; }


        public double Cmid { get; set; }

        public double Cmax { get; set; }
        public double Cmin { get; set; }
        public double CmidMerc { get; set; }
        public double CmidMercAll { get; set; }
        public double CommonSulfar { get; set; }
        public double CommonSulfarAll { get; set; }
        public double Urel { get; set; }
        public double Uabs { get; set; }
        public double Rc { get; set; }
        public double Rlim { get; set; }
        /// <summary>
        /// Unlike the plain doubles around it, this value uses DeltaValueRounded from
        /// Welnovel.ReportHelper.
        /// </summary>
        public DeltaValueRounded CommonMercaptanSulfur123 { get; set; }
        public double sUrelM { get; set; }
        public double sUrel { get; set; }
        public double sUabsM { get; set; }
        public double sUabs { get; set; }
        public double Kmid { get; set; }
        public double MolarMassSulfar { get; set; }
        public bool InHandBook { get; set; }

        public double Conc { get; set; }

        /// <summary>
        /// These are three-level nested lists with no shape enforced, so code that indexes them
        /// must check the length at each level.
        /// </summary>
        public List<List<List<double>>> MetrologicalChMassConcTemp { get; set; }
        public List<List<List<double>>> MetrologicalChUoTemp { get; set; }
        public string Acceptability { get; set; }
    }
}
