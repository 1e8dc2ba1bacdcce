/*
 * Holds the per-package state of an Astm5307 distillation. The package hands the estimated channel
 * to the base as its normalization channel, keeps the Istd channel and both weights it was built
 * with, and carries a settable Astm5307CalculationData that starts empty.
 */
using System.Collections.Generic;

using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
  internal class Astm5307DistillationPackage : DistillationPackage
  {
    public Astm5307DistillationPackage(string packageId, DistillationChannel estimatedChannel, Channel istdChannel, double weight, double totalWeight)
      : base(packageId, estimatedChannel, (IEnumerable<DistillationChannel>)null)
    {
      Weight = weight;
      TotalWeight = totalWeight;
      IstdChannel = istdChannel;
      Astm5307Result = new Astm5307CalculationData();
    }

    /// <summary>
    /// Reads the channel back through the base NormalizationChannel, which is where the constructor
    /// placed estimatedChannel.
    /// </summary>
    public Channel EstimatedChannel => NormalizationChannel.Channel;
    public Channel IstdChannel { get; }

    public double Weight { get; private set; }
    public double TotalWeight { get; private set; }

    public Astm5307CalculationData Astm5307Result { get; set; }
  }

  /// <summary>
  /// A plain holder of settable values with no checks. Every property stays 0 until it is assigned.
  /// </summary>
  internal class Astm5307CalculationData
  {
    public double Weight { get; set; }
    public double WeightStd { get; set; }
    public double TotalWeight { get; set; }
    public double RC { get; set; }
    public double RCOriginal { get; set; }
    public double BeginTime { get; set; }
    public double EndTime { get; set; }

    public double AIS { get; set; }
    public double A { get; set; }
    public double BIS { get; set; }
    public double B { get; set; }
    public double Residue { get; set; }
  }
}
