/*
 * Describes an indexed mass range and treats two ranges as equal when each bound is within this
 * item's tolerance of the other item's bound.
 */
using System;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
	[System.Diagnostics.DebuggerDisplay("[{Index}] ({MinMass} - {MaxMass})")]
	internal class IdealMassItem : IEquatable<IdealMassItem>
		{
			public IdealMassItem(double minMass, double maxMass,int  index, double tolerance = 50.0)
			{
				MinMass = minMass;
				MaxMass = maxMass;
				Index = index;
				Tolerance = tolerance;
			}

			public double Tolerance { get; set; }
			public double MinMass { get; set; }
			public double MaxMass { get; set; }
			public int Index { get; set; }


			public bool Equals(IdealMassItem other)
			{
				// Only this item's Tolerance is used. With tolerance 50, ranges starting at 100
				// and 140 match but 100 and 160 do not, so the relation need not be transitive.
				return other != null && Math.Abs(MinMass - other.MinMass) <= Tolerance && Math.Abs(MaxMass - other.MaxMass) <= Tolerance;
			}

		}
}
