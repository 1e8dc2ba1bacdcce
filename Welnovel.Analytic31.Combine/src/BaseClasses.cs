/*
 * Plain data holders with no behavior; every class only has auto-properties that other code sets
 * and reads. Res groups a list of PeakWr and a list of PeakOxy, and each PeakWr pairs its
 * PeakWrapper list with matching mass and volume figures.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.Combine.Base;
namespace Welnovel.Analytic31.Combine.Calculations
{
    public class En13132Norm
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public double Norm { get; set; }
    }

    public class MessagesStDen
    {
        /// <summary>
        /// List properties have no initializer, so they stay null until a caller assigns a list.
        /// </summary>
        public List<string> Standards { get; set; }

        public List<string> Densities { get; set; }
    }

    public class Res
    {
        public List<PeakWr> PeaksWr { get; set; }

        public List<PeakOxy> PeaksOxy { get; set; }
    }

    public class PeakWr
    {
        public string Name { get; set; }

        public List<PeakWrapper> PeaksValues { get; set; }

        public double AverageMass { get; set; }

        public double AverageVolume { get; set; }

        public double RangeMass { get; set; }

        public double RangeVolume { get; set; }

        public double NormMass { get; set; }

        public double NormVolume { get; set; }

        /// <summary>
        /// Acceptability is stored as free text rather than a bool.
        /// </summary>
        public string AcceptabilityMass { get; set; }

        public string AcceptabilityVolume { get; set; }

        public bool Show { get; set; }
    }

    public class PeakOxy
    {
        public string Name { get; set; }

        public string ChromId { get; set; }

        public double OxygenPart { get; set; }
    }
}
